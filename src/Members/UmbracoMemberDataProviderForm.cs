using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CMSImport.Extensions.Providers.DataProviders;
using CMSImport.Extensions.State;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Members;
using CMSImportLibrary.Helpers;
using umbraco.uicontrols;

namespace CMSImport.UmbracoDataProvider.Members
{
    [DataProviderForm(DataProviderAlias = "Umbraco members")]
    public class UmbracoMemberDataProviderForm : DataProviderForm, IWizardNextButtonHandler
    {
        private readonly TextBox _dataSourceTextBox = new TextBox();
        private readonly DropDownList _memberTypesList = new DropDownList();

        private readonly PropertyPanel _memberTypePropertyPanel = new PropertyPanel();

        public UmbracoMemberDataProviderForm()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            _dataSourceTextBox.ID = "dsTextBoxbx";
            _dataSourceTextBox.CssClass = "guiInputText";

            var dataSourcePropertyPanel = new PropertyPanel
            {
                ID = "dataSourcePP",
                Text = TextHelper.GetText("dpDatabase")
            };
            dataSourcePropertyPanel.Controls.Add(_dataSourceTextBox);

            _memberTypePropertyPanel.ID = "memberTypePanel";
            _memberTypePropertyPanel.Text = TextHelper.GetTextWithDescrtiptionforPropertyPanel("dpMemberType", "dpMemberTypeDescription");

            _memberTypesList.ID = "umbracoMemberTypesDL";
            _memberTypePropertyPanel.Controls.Add(_memberTypesList);

            Controls.Add(dataSourcePropertyPanel);
            Controls.Add(_memberTypePropertyPanel);

            // Child controls must exist before the member types are bound into the list.
            EnsureChildControls();

            // Binds the list on init when a valid connection string is already present, so posted
            // selections can be restored.
            InitializeMemberTypes();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Called again here because the connection string may only have been entered on this
            // postback; the flag keeps it to a single bind.
            InitializeMemberTypes();

            // The member type picker is shown only while the connection string opens a SQL
            // connection.
            _memberTypePropertyPanel.Visible = SqlServerHelper.ValidateSqlConnection(_dataSourceTextBox.Text);
        }

        public override bool Validate()
        {
            var dataConnectionIsValid = SqlServerHelper.ValidateSqlConnection(_dataSourceTextBox.Text);
            if (dataConnectionIsValid)
            {
                // CanGoNext is set only when the list is visible; a valid connection with a hidden
                // list still returns true without enabling the next step.
                if (_memberTypesList.Visible)
                {
                    CanGoNext = true;
                    return dataConnectionIsValid;
                }
            }
            else
            {
                // A resource key, not display text.
                ValidationErrorMessage = "dpConnectionNotValid";
            }
            return dataConnectionIsValid;
        }

        /// <summary>
        /// Set once the member type list has been bound, so later calls and postbacks do not rebind
        /// it and lose the selection; kept in view state with the connection string it was bound
        /// from, and unset for another one.
        /// </summary>
        public bool MemberTypesInitialized
        {
            get { return _dataSourceTextBox.Text.Equals(ViewState["MemberTypesSource"]); }
            set { ViewState["MemberTypesSource"] = value ? _dataSourceTextBox.Text : null; }
        }

        /// <summary>
        ///     Restores a provider configuration from saved state.
        /// </summary>
        /// <param name="dataProvider">State to restore.</param>
        public override void Initialize(DataProvider dataProvider)
        {
            var umbracoMemberDataProvider = dataProvider as UmbracoMemberDataProvider;
            if (umbracoMemberDataProvider != null)
            {
                _dataSourceTextBox.Text = umbracoMemberDataProvider.DataSource;
                // The list must be bound before the saved alias can be selected in it.
                InitializeMemberTypes();
                // A blank alias leaves the first bound member type selected and the next step
                // disabled.
                if (!string.IsNullOrWhiteSpace(umbracoMemberDataProvider.MemberTypeAlias))
                {
                    SelectControlsHelper.SetSelectedValue(_memberTypesList, umbracoMemberDataProvider.MemberTypeAlias);
                    _memberTypePropertyPanel.Visible = true;
                    CanGoNext = true;
                }
            }
        }

        /// <summary>
        ///     Get provider configuration based on form control values.
        /// </summary>
        /// <returns>Provider configuration.</returns>
        public override DataProvider GetProviderOptions()
        {
            return new UmbracoMemberDataProvider
            {
                DataSource = _dataSourceTextBox.Text,
                MemberTypeAlias = _memberTypesList.SelectedValue
            };
        }

        /// <summary>
        ///     Intro text for Import content page.
        /// </summary>
        public override string ImportStepIntroText
        {
            get { return TextHelper.GetText("dpMemberTypeConfirm"); }
        }

        private void InitializeMemberTypes()
        {
            // Skips binding when the connection is invalid or the list is already bound from this
            // connection string; another connection string reloads the types.
            if (SqlServerHelper.ValidateSqlConnection(_dataSourceTextBox.Text) && !MemberTypesInitialized)
            {
                _memberTypesList.DataSource =
                    new MemberTypeEntities(_dataSourceTextBox.Text).MemberTypes;
                // Each member type shows its name and posts back its alias, which becomes
                // MemberTypeAlias.
                _memberTypesList.DataTextField = "MemberTypeName";
                _memberTypesList.DataValueField = "MemberTypeAlias";
                _memberTypesList.DataBind();

                MemberTypesInitialized = true;
            }
        }

        public bool GotoNextStep()
        {
            return CanGoNext;
        }


        public bool CanGoNext { get; set; }
    }
}
