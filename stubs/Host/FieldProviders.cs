// Stand-in for the import wizard host's field provider API and import state.
using System;

namespace CMSImport.Extensions.Providers.FieldProviders
{
    public enum FieldProviderPrio
    {
        Optional
    }

    /// <summary>
    /// Registers a field provider for a property editor alias; one attribute per alias.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class FieldProviderAttribute : Attribute
    {
        public string PropertyEditorAlias { get; set; }

        public FieldProviderPrio Priority { get; set; }
    }

    /// <summary>
    /// The target property a value is imported into.
    /// </summary>
    public class PropertyInfo
    {
    }

    public class FieldProviderOptions
    {
        public CMSImport.Extensions.State.ImportState ImportState { get; set; }

        /// <summary>
        /// Set by a provider to stop the providers after it.
        /// </summary>
        public bool Break { get; set; }
    }

    /// <summary>
    /// Converts a value before it is stored in a property of the registered editor.
    /// </summary>
    public interface IFieldProvider
    {
        object Parse(object value, PropertyInfo property, FieldProviderOptions fieldProviderOptions);
    }
}

namespace CMSImport.Extensions.Providers.ImportProviders
{
    /// <summary>
    /// The kind of import that runs (content, members, ...), known by its alias.
    /// </summary>
    public class ImportProvider
    {
        public string Alias { get; set; }
    }
}

namespace CMSImport.Extensions.State
{
    /// <summary>
    /// The state of the running import.
    /// </summary>
    public class ImportState
    {
        public CMSImport.Extensions.Providers.ImportProviders.ImportProvider ImportProvider { get; set; }

        /// <summary>
        /// The value under which a relation of an imported item is recorded: the data source's key
        /// column and the item's value in it, without the import definition that recorded it.
        /// </summary>
        public string FormatRelationValueWithoutParentIdentifier(string keyField, object value)
        {
            return string.Format("{0}|{1}", keyField, value);
        }
    }
}
