using System.Collections.Generic;
using System.Data;
using System.Linq;
using CMSImportLibrary.Helpers;
using CMSImport.Extensions.TypeExtensions;
using System.Data.SqlClient;
using CMSImportLibrary.DAL.Types;
using CMSImport.UmbracoDataProvider.Helper;

namespace CMSImport.UmbracoDataProvider.Export.ExportEntities.Content
{
    /// <summary>
    /// The content type entities class.
    /// </summary>
    public class ContentTypeEntities
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContentTypeEntities"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        internal ContentTypeEntities(string connectionString)
        {
            // The constructor queries the database right away, and each content type it creates
            // then runs its own property queries.
            SetConnectionString(connectionString);
            SetupContentTypes();
        }

        /// <summary>
        /// Sets up the content types.
        /// </summary>
        private void SetupContentTypes()
        {
            // GetList is keyed by the node text, with the alias as the value, so the name and
            // alias swap places in the next line.
            var rows = SqlServerHelper.GetList("SELECT DocTypes.alias, Node.text FROM cmsContentType AS DocTypes INNER JOIN umbracoNode AS Node ON Node.id = DocTypes.nodeId", "text", "alias", ConnectionString);
            // GetValues(i)[0] supplies the alias and GetKey(i) supplies the display name, matching
            // the constructor's parameter order.
            List<ContentTypeEntity> contentTypes = rows.Cast<object>().Select((t, i) => new ContentTypeEntity(ConnectionString, rows.GetValues(i)[0], rows.GetKey(i))).ToList();

            SetContentTypes(contentTypes);
        }

        #region Properties

        /// <summary>
        /// Gets the content types.
        /// </summary>
        /// <value>The content types.</value>
        public List<ContentTypeEntity> ContentTypes { get; private set; }
        private void SetContentTypes(List<ContentTypeEntity> value) { ContentTypes = value; }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString { get; private set; }

        /// <summary>
        /// Sets the connection string.
        /// </summary>
        /// <param name="value">The value.</param>
        private void SetConnectionString(string value) { ConnectionString = value; }

        #endregion
    }

    /// <summary>
    /// The document type entity class.
    /// </summary>
    public class ContentTypeEntity : IExportTypeInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContentTypeEntity" /> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="contentTypeAlias">The document type alias.</param>
        /// <param name="contentTypeName">The document type name.</param>
        public ContentTypeEntity(string connectionString, string contentTypeAlias, string contentTypeName)
        {
            SetConnectionString(connectionString);
            SetContentTypeAlias(contentTypeAlias);
            SetContentTypeName(contentTypeName);

            SetupProperties();
        }

        /// <summary>
        /// Sets up the properties.
        /// </summary>
        private void SetupProperties()
        {
            // The fixed properties always come first, with id 0 and the fixed flag set;
            // PublishDate and ExpireDate use FixedAlias, while the others use FixedDBAlias.
            List<UmbracoPropertyInfo> properties = new List<UmbracoPropertyInfo>
                                                {
                                                    // Default Umbraco properties
                                                    new UmbracoPropertyInfo(0, ExportConstants.Content.Id, DBType.DataInt, ExportConstants.Content.FixedDBAlias, true),
                                                    new UmbracoPropertyInfo(0, ExportConstants.Content.ParentId, DBType.DataInt, ExportConstants.Content.FixedDBAlias, true),
                                                    new UmbracoPropertyInfo(0, ExportConstants.Content.NodeName, DBType.DataNvarchar, ExportConstants.Content.FixedDBAlias, true),
                                                    new UmbracoPropertyInfo(0, ExportConstants.Content.CreateDate, DBType.DataDate, ExportConstants.Content.FixedDBAlias, true),
                                                    new UmbracoPropertyInfo(0, ExportConstants.Content.UpdateDate, DBType.DataDate, ExportConstants.Content.FixedDBAlias, true),
                                                    new UmbracoPropertyInfo(0, ExportConstants.Content.PublishDate, DBType.DataDate, ExportConstants.Content.FixedAlias, true),
                                                    new UmbracoPropertyInfo(0, ExportConstants.Content.ExpireDate, DBType.DataDate, ExportConstants.Content.FixedAlias, true)
                                                };

            // Get the 'normal' document propertys
            properties.AddRange(GetDocumentProperties(ContentTypeAlias));

            SetProperties(properties);
        }

        /// <summary>
        /// Gets the document type properties.
        /// </summary>
        /// <param name="docTypeAlias">The document type alias.</param>
        /// <returns>The document type properties.</returns>
        private IEnumerable<UmbracoPropertyInfo> GetDocumentProperties(string docTypeAlias)
        {
            List<UmbracoPropertyInfo> properties = new List<UmbracoPropertyInfo>();

            // Get property types
            string aliasColumn = EnvironmentHelper.SupportsPropertyEditorAliasColumn(ConnectionString) ? "propertyEditorAlias" : "controlId";
            // Only one of the two literal column names is formatted into the SQL. If the alias
            // matches no content type, the subquery yields NULL and no rows come back.
            DataTable dtPropertyTypes = SqlServerHelper.GetData(string.Format(@"SELECT pt.id AS propertyTypeId, pt.alias, pt.{0}, dt.dbType FROM cmsPropertyType AS pt LEFT JOIN cmsDataType AS dt ON dt.nodeId = pt.dataTypeId WHERE contentTypeId = (SELECT nodeId FROM cmsContentType WHERE alias = @contentType)", aliasColumn),
                                                                    ConnectionString,
                                                                    new SqlParameter("@contentType", docTypeAlias));

            foreach (DataRow dr in dtPropertyTypes.Rows)
            {
                // The database type is the one of the property's data type.
                properties.Add(new UmbracoPropertyInfo(dr["propertyTypeId"].ToInt(), dr["alias"].AsString(), dr["dbType"].AsString(), dr[aliasColumn].AsString(), false));
            }

            #region Get properties from the masterdoctype
            // The properties of the master type are added recursively and without a duplicate
            // check. Recursion stops once the lookup returns an empty alias.
            string masterDocTypeAlias = GetContentTypeMasterContentTypeAlias(docTypeAlias);

            if (!string.IsNullOrWhiteSpace(masterDocTypeAlias))
            {
                properties.AddRange(GetDocumentProperties(masterDocTypeAlias));
            }
            #endregion

            #region Get properties from the compositions
            List<string> compositions = GetContentTypeCompositionAliases(docTypeAlias);

            // Composition properties are added only when no property with the same alias is
            // already in the list, so the type's own and master properties take precedence.
            foreach (string composition in compositions)
            {
                // Properties from composition, may be overruled by the masterdoctype
                IEnumerable<UmbracoPropertyInfo> compositionPropertyInfo = GetDocumentProperties(composition);
                foreach (UmbracoPropertyInfo item in compositionPropertyInfo)
                {
                    // Check if it does not already exist
                    if (!properties.Any(q => q.Alias == item.Alias)) properties.Add(item);
                }
            }
            #endregion

            return properties;
        }

        /// <summary>
        /// Gets the master content type alias.
        /// </summary>
        /// <param name="contentTypeAlias">The content type alias.</param>
        /// <returns>The master content type alias.</returns>
        private string GetContentTypeMasterContentTypeAlias(string contentTypeAlias)
        {
            // The schema decides where the parent link lives: in the masterContentType column when
            // it exists, otherwise in cmsContentTypeAllowedContentType.
            if (EnvironmentHelper.SupportsMasterDocumentType(ConnectionString))
            {
                return SqlServerHelper.ExecuteScalar<string>("SELECT alias FROM cmsContentType WHERE nodeId = (SELECT masterContentType FROM cmsContentType WHERE alias = @alias)",
                    ConnectionString,
                    new SqlParameter("@alias", contentTypeAlias)).AsString();
            }
            else
            {
                // ExecuteScalar's result goes through AsString, so a missing parent comes back as
                // a string that the caller checks with IsNullOrWhiteSpace.
                return SqlServerHelper.ExecuteScalar<string>("SELECT alias FROM cmsContentType WHERE nodeId = (SELECT parentContentTypeId FROM cmsContentTypeAllowedContentType WHERE nodeId = (SELECT nodeId FROM cmsContentType WHERE alias = @alias))",
                    ConnectionString,
                    new SqlParameter("@alias", contentTypeAlias)).AsString();
            }
        }

        /// <summary>
        /// Gets the content type compositions.
        /// </summary>
        /// <param name="contentTypeAlias">The content type alias.</param>
        /// <returns>A list of content type compositions.</returns>
        private List<string> GetContentTypeCompositionAliases(string contentTypeAlias)
        {
            List<string> compositions = new List<string>();

            // Any failure of this query is swallowed and an empty list is returned, so the type is
            // treated as having no compositions.
            try
            {
                compositions.AddRange(SqlServerHelper.GetStringList(@"
                            SELECT ct.alias 
                            FROM cmsContentType2ContentType AS c2ct
                            INNER JOIN cmsContentType AS ct ON c2ct.parentContentTypeId = ct.nodeId
                            WHERE childContentTypeId IN (
                                SELECT nodeId FROM cmsContentType WHERE alias = @alias
                            )",
                    ConnectionString,
                    new SqlParameter("@alias", contentTypeAlias)));
            }
            catch
            {
                // Ignore for v4
            }

            return compositions;
        }

        #region Properties

        /// <summary>
        /// Gets the content type properties.
        /// </summary>
        /// <value>The document type properties.</value>
        public List<UmbracoPropertyInfo> Properties { get; private set; }
        private void SetProperties(List<UmbracoPropertyInfo> value) { Properties = value; }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString { get; private set; }
        private void SetConnectionString(string value) { ConnectionString = value; }

        /// <summary>
        /// Gets the document type alias.
        /// </summary>
        /// <value>The document type alias.</value>
        public string ContentTypeAlias { get; private set; }
        private void SetContentTypeAlias(string value) { ContentTypeAlias = value; }

        /// <summary>
        /// Gets the content type name.
        /// </summary>
        /// <value>The document type name.</value>
        public string ContentTypeName { get; private set; }
        private void SetContentTypeName(string value) { ContentTypeName = value; }

        #endregion
    }
}
