// Stand-in for the import wizard host's provider API (data providers, their settings forms and
// confirm options). The real host is not available here; only the members the plug-in uses exist.
using System;
using System.Collections.Generic;
using System.Data;

namespace CMSImport.Extensions.Providers
{
    /// <summary>
    /// Marks a class as a data provider the wizard offers; the alias joins it to its settings form.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataProviderAttribute : Attribute
    {
        public string Alias { get; set; }

        /// <summary>
        /// Comma-separated aliases of import providers (Content, Member, ...) this provider is not
        /// offered for.
        /// </summary>
        public string ExcludeForImportProviders { get; set; }
    }

    /// <summary>
    /// One line of the confirm step: a label and the chosen value.
    /// </summary>
    [Serializable]
    public class ProviderConfirmOption
    {
        public ProviderConfirmOption(string label, string value)
        {
            Label = label;
            Value = value;
        }

        public string Label { get; private set; }

        public string Value { get; private set; }
    }
}

namespace CMSImport.Extensions.Providers.DataProviders
{
    /// <summary>
    /// Base of every data provider: the wizard stores its settings and reads its data.
    /// </summary>
    [Serializable]
    public abstract class DataProvider
    {
        /// <summary>
        /// The source the provider reads from (for the Umbraco providers: a connection string).
        /// </summary>
        public string DataSource { get; set; }

        public abstract IDataReader GetData();

        public abstract List<ProviderConfirmOption> GetConfirmOptions();

        /// <summary>
        /// Whether the wizard offers this provider.
        /// </summary>
        public virtual bool IsSupported
        {
            get { return true; }
        }

        public virtual bool StoreImportStateGuidOnDataSourceKey
        {
            get { return true; }
        }

        public virtual string DefaultPrimaryKeyField
        {
            get { return string.Empty; }
        }

        public virtual string DefaultForeignKeyField
        {
            get { return string.Empty; }
        }

        public virtual string DefaultRecursiveForeignKeyField
        {
            get { return string.Empty; }
        }
    }

    /// <summary>
    /// Marks a settings form and names the data provider it configures.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataProviderFormAttribute : Attribute
    {
        public string DataProviderAlias { get; set; }
    }

    /// <summary>
    /// The settings step of a data provider, a Web Forms control the wizard places on its page.
    /// </summary>
    public abstract class DataProviderForm : System.Web.UI.Control
    {
        public abstract bool Validate();

        public abstract void Initialize(DataProvider dataProvider);

        public abstract DataProvider GetProviderOptions();

        public virtual string ImportStepIntroText
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Set by Validate when it fails; a text key the wizard shows.
        /// </summary>
        public string ValidationErrorMessage { get; set; }
    }

    /// <summary>
    /// A settings form that decides whether the wizard's next button moves on.
    /// </summary>
    public interface IWizardNextButtonHandler
    {
        bool GotoNextStep();
    }
}
