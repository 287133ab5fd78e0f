namespace CMSImport.UmbracoDataProvider
{
    /// <summary>
    /// The constants of the Umbraco data providers.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The key under which relations of imported content are recorded: the primary key column
        /// of the content rows.
        /// </summary>
        public const string ImportStateKey = Export.ExportConstants.Content.Id;

        /// <summary>
        /// The SQL the helpers run on the source database.
        /// </summary>
        public class DataHelper
        {
            /// <summary>
            /// Fails when cmsContentType has no masterContentType column.
            /// </summary>
            public const string SqlGetCmsDocumentTypeMasterContentTypeColumn = "SELECT TOP 1 masterContentType FROM cmsContentType";

            /// <summary>
            /// Fails when cmsDataType has no propertyEditorAlias column.
            /// </summary>
            public const string SqlGetDataTypePropertyEditorAliasColumn = "SELECT TOP 1 propertyEditorAlias FROM cmsDataType";

            /// <summary>
            /// The path (a CSV of ids) of the media item whose file matches @path.
            /// </summary>
            public const string SqlGetMediaParentIdList = "SELECT TOP 1 node.path FROM umbracoNode AS node INNER JOIN cmsPropertyData AS pd ON pd.contentNodeId = node.id INNER JOIN cmsPropertyType AS pt ON pt.id = pd.propertytypeid WHERE pt.alias = 'umbracoFile' AND (pd.dataNvarchar LIKE @path OR pd.dataNtext LIKE @path)";

            /// <summary>
            /// The id of the media item whose crop data (image cropper JSON) holds a url matching @path.
            /// </summary>
            public const string FindMediaByCropDataUrlTable = "SELECT TOP 1 pd.contentNodeId FROM cmsPropertyData AS pd INNER JOIN cmsPropertyType AS pt ON pt.id = pd.propertytypeid WHERE pt.alias = 'umbracoFile' AND pd.dataNtext LIKE @path";

            /// <summary>
            /// The id of the media item whose file matches @path.
            /// </summary>
            public const string FindMediaByUmbracoFileTable = "SELECT TOP 1 pd.contentNodeId FROM cmsPropertyData AS pd INNER JOIN cmsPropertyType AS pt ON pt.id = pd.propertytypeid WHERE pt.alias = 'umbracoFile' AND pd.dataNvarchar LIKE @path";

            /// <summary>
            /// The stored file (a path or crop data) of media item @nodeid.
            /// </summary>
            public const string SqlGetFileFromNodeId = "SELECT TOP 1 COALESCE(pd.dataNvarchar, pd.dataNtext) FROM cmsPropertyData AS pd INNER JOIN cmsPropertyType AS pt ON pt.id = pd.propertytypeid WHERE pt.alias = 'umbracoFile' AND pd.contentNodeId = @nodeid";

            /// <summary>
            /// The file an earlier import recorded in the relation of media item @nodeid.
            /// </summary>
            public const string SqlGetRelationFromNodeId = "SELECT TOP 1 comment FROM umbracoRelation WHERE parentId = @nodeid";

            /// <summary>
            /// The name of media item @nodeId.
            /// </summary>
            public const string SqlGetMediaName = "SELECT text FROM umbracoNode WHERE id = @nodeId";
        }

        /// <summary>
        /// How the node XML is read.
        /// </summary>
        public class Xml
        {
            /// <summary>
            /// Marks an alias that is read from an attribute of the node element.
            /// </summary>
            public const string NodeIndicator = "@";

            /// <summary>
            /// The node element of the generic XML form.
            /// </summary>
            public const string GenericNode = "/node";

            /// <summary>
            /// A property value in the generic XML form; {0} is the alias.
            /// </summary>
            public const string GenericNodePath = "/node/data[@alias='{0}']";

            /// <summary>
            /// A property value as an element named by its alias; {0} is the alias.
            /// </summary>
            public const string NodePath = "/*/{0}";
        }

        /// <summary>
        /// Umbraco node types.
        /// </summary>
        public class UmbracoNodeTypes
        {
            /// <summary>
            /// The entity type of a content UDI.
            /// </summary>
            public const string GenericContentUDI = "document";
        }
    }
}
