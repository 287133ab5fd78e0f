namespace CMSImport.UmbracoDataProvider.Export
{
    /// <summary>
    /// The export constants class.
    /// </summary>
    public class ExportConstants
    {
        /// <summary>
        /// Content constants.
        /// </summary>
        public class Content
        {
            /// <summary>
            /// The ID constant.
            /// </summary>
            public const string Id = "@id";

            /// <summary>
            /// The parent ID constant.
            /// </summary>
            public const string ParentId = "@parentID";

            /// <summary>
            /// The node name constant.
            /// </summary>
            public const string NodeName = "@nodeName";

            /// <summary>
            /// The created date constant.
            /// </summary>
            public const string CreateDate = "@createDate";

            /// <summary>
            /// The update date constant.
            /// </summary>
            public const string UpdateDate = "@updateDate";

            /// <summary>
            /// The publish date constant.
            /// </summary>
            public const string PublishDate = "@publishDate";

            /// <summary>
            /// The expire date constant.
            /// </summary>
            public const string ExpireDate = "@expireDate";

            /// <summary>
            /// The fixed alias GUID constant.
            /// </summary>
            public const string FixedAlias = "e0d06add-9ede-42ca-9a3b-a76ecb973362";

            /// <summary>
            /// The fixed database alias GUID constant.
            /// </summary>
            public const string FixedDBAlias = "38d5c705-e5c4-4e68-ba51-14c042d16a10";
        }

        /// <summary>
        /// General constants.
        /// </summary>
        public class General
        {
            /// <summary>
            /// The legacy checkbox property editor alias GUID constant.
            /// </summary>
            public const string LegacyCheckboxPropertyEditorAlias = "b4471851-82b6-4c75-afa4-39fa9c6a75e9";

            /// <summary>
            /// The checkbox property editor alias.
            /// </summary>
            public const string CheckboxPropertyEditorAlias = "Umbraco.CheckBoxList";

            /// <summary>
            /// The multi dropdown alias.
            /// </summary>
            public const string MultiDropdownAlias = "Umbraco.DropDownMultiple";

            /// <summary>
            /// The legacy multi dropdown alias GUID constant.
            /// </summary>
            public const string LegacyMultiDropdownAlias = "928639ed-9c73-4028-920c-1e55dbb68783";

            /// <summary>
            /// The legacy xPath dropdown alias GUID constant.
            /// </summary>
            public const string LegacyxPathDropdownAlias = "173a96ae-00ed-4a7c-9f76-4b53d4a0a1b9";

            /// <summary>
            /// The legacy dropdown property editor alias GUID constant.
            /// </summary>
            public const string LegacyDropdownPropertyEditorAlias = "a74ea9c9-8e18-4d2a-8cf6-73c6206c5da6";

            /// <summary>
            /// The dropdown propertyeditor alias.
            /// </summary>
            public const string DropDownPropertyEditorAlias = "Umbraco.DropDown";

            /// <summary>
            /// The legacy radiolist editor alias GUID constant.
            /// </summary>
            public const string LegacyRadioListEditorAlias = "a52c7c1c-c330-476e-8605-d63d3b84b6a6";

            /// <summary>
            /// The radiolist editor alias.
            /// </summary>
            public const string RadioListEditorAlias = "Umbraco.RadioButtonList";

            /// <summary>
            /// The ucomponents multi node tree picker alias GUID constant.
            /// </summary>
            public const string UcomponentsMNTPAlias = "c2d6894b-e788-4425-bcf2-308568e3d38b";

            /// <summary>
            /// The legacy multi node tree picker alias GUID constant.
            /// </summary>
            public const string LegacyMNTPAlias = "7e062c13-7c41-4ad9-b389-41d88aeef87c";
            
            /// <summary>
            /// The multi node tree picker alias.
            /// </summary>
            public const string MNTPAlias = "Umbraco.MultiNodeTreePicker";

            /// <summary>
            /// The ucomponents dynamic ancestor multi node picker alias
            /// </summary>
            public const string DAMPAlias = "ef94c406-9e83-4058-a780-0375624ba7ca";

            /// <summary>
            /// The media picker alias
            /// </summary>
            public const string MediaPickerAlias = "ead69342-f06d-4253-83ac-28000225583b";

            /// <summary>
            /// The image cropper alias
            /// </summary>
            public const string ImageCropperAlias = "Umbraco.ImageCropper";
        }

        /// <summary>
        /// Members constants.
        /// </summary>
        public class Members
        {
            /// <summary>
            /// The member picker alias.
            /// </summary>
            public const string MemberPickerAlias = "39F533E4-0551-4505-A64B-E0425C5CE775";

            /// <summary>
            /// The member group property alias.
            /// </summary>
            public const string MemberGroupPropertyAlias = "f885ed54-29a9-4522-b3c5-7f0d8d82ce7e";

            /// <summary>
            /// The member group name.
            /// </summary>
            public const string MemberGroupName = "@memberGroups";
        }
    }
}
