namespace CMSImport.UmbracoDataProvider
{
    /// <summary>
    /// Queries on the source database.
    /// </summary>
    public class Queries
    {
        /// <summary>
        /// Data type queries.
        /// </summary>
        public class DataType
        {
            /// <summary>
            /// Id and value of the prevalues of the data type whose property editor alias is
            /// @dataTypePropertyEditor.
            /// </summary>
            public const string GetAllPrevaluesForDataTypeV6 = "SELECT pv.id, pv.value FROM cmsDataTypePreValues AS pv INNER JOIN cmsDataType AS dt ON dt.nodeId = pv.datatypeNodeId WHERE dt.propertyEditorAlias = @dataTypePropertyEditor";

            /// <summary>
            /// Id and value of the prevalues of the data type whose control id is
            /// @dataTypePropertyEditor.
            /// </summary>
            public const string GetAllPrevaluesForDataTypeV4 = "SELECT pv.id, pv.value FROM cmsDataTypePreValues AS pv INNER JOIN cmsDataType AS dt ON dt.nodeId = pv.datatypeNodeId WHERE dt.controlId = @dataTypePropertyEditor";
        }
    }
}
