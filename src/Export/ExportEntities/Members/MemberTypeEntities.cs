using System.Collections.Generic;
using System.Linq;
using CMSImportLibrary.Helpers;
using CMSImport.Extensions.TypeExtensions;
using System.Data;
using CMSImportLibrary.DAL.Types;
using System.Data.SqlClient;
using CMSImport.UmbracoDataProvider.Helper;

namespace CMSImport.UmbracoDataProvider.Export.ExportEntities.Members
{
    /// <summary>
    /// The member types entity.
    /// </summary>
    public class MemberTypeEntities
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemberTypeEntities"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        internal MemberTypeEntities(string connectionString)
        {
            SetConnectionString(connectionString);
            SetupMemberTypes();
        }

        /// <summary>
        /// Sets up the member types.
        /// </summary>
        private void SetupMemberTypes()
        {
            // Only types linked to node -2 through cmsContentType2ContentType are listed. A type
            // with several such links appears once per link.
            var rows = SqlServerHelper.GetList("SELECT MemberTypes.alias, Node.text FROM cmsContentType AS MemberTypes INNER JOIN umbracoNode AS Node ON Node.id = MemberTypes.nodeId INNER JOIN cmsContentType2ContentType AS CToCT ON CToCT.childContentTypeId = MemberTypes.nodeId WHERE parentContentTypeId =-2 OR childContentTypeId =-2", "text", "alias", ConnectionString);
            // As with content types, the key is the node text (the name) and the first value is
            // the alias.
            List<MemberTypeEntity> memberTypes = rows.Cast<object>().Select((t, i) => new MemberTypeEntity(ConnectionString, rows.GetValues(i)[0], rows.GetKey(i))).ToList();

            SetMemberTypes(memberTypes);
        }

        #region Properties

        /// <summary>
        /// Gets the member types.
        /// </summary>
        /// <value>The member types.</value>
        public List<MemberTypeEntity> MemberTypes { get; private set; }
        private void SetMemberTypes(List<MemberTypeEntity> value) { MemberTypes = value; }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString { get; private set; }
        private void SetConnectionString(string value) { ConnectionString = value; }

        #endregion
    }

    /// <summary>
    /// The member type entity class.
    /// </summary>
    public class MemberTypeEntity : IExportTypeInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemberTypeEntity" /> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="memberTypeAlias">The member type alias.</param>
        /// <param name="memberTypeName">The member type name.</param>
        internal MemberTypeEntity(string connectionString, string memberTypeAlias, string memberTypeName)
        {
            SetConnectionString(connectionString);
            SetMemberTypeAlias(memberTypeAlias);
            SetMemberTypeName(memberTypeName);

            SetupProperties();
        }

        /// <summary>
        /// Sets up the properties.
        /// </summary>
        private void SetupProperties()
        {
            /// Get all the properties of the membertype
            string aliasColumn = EnvironmentHelper.SupportsPropertyEditorAliasColumn(ConnectionString) ? "propertyEditorAlias" : "controlId";
            // An unknown alias makes the subquery NULL, which leaves the property list with only
            // the member groups entry.
            DataTable dtProperties = SqlServerHelper.GetData(string.Format(@"
                                                                SELECT
                                                                    pt.id AS propertyTypeId,
                                                                    pt.alias,
                                                                    pt.{0},
                                                                    dt.dbType
                                                                FROM
                                                                    cmsPropertyType AS pt
                                                                    LEFT JOIN cmsDataType AS dt ON dt.nodeId = pt.dataTypeId
                                                                WHERE
                                                                    contentTypeId = (
                                                                        SELECT nodeId FROM cmsContentType WHERE alias = @memberTypeAlias
                                                                    )
                                                                ", aliasColumn),
                                                                ConnectionString,
                                                                new SqlParameter("@memberTypeAlias", MemberTypeAlias));
            /// Create list and add all the properties
            List<UmbracoPropertyInfo> properties = new List<UmbracoPropertyInfo>();

            foreach (DataRow dr in dtProperties.Rows)
            {
                properties.Add(new UmbracoPropertyInfo(dr["propertyTypeId"].ToInt(), dr["alias"].AsString(), dr["dbType"].AsString(), dr[aliasColumn].AsString(), false));
            }

            /// Add memberGroups to the list
            properties.Add(new UmbracoPropertyInfo(0, ExportConstants.Members.MemberGroupName, DBType.DataNvarchar, ExportConstants.Members.MemberGroupPropertyAlias, true));

            SetProperties(properties);
        }

        #region Properties

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>The properties.</value>
        public List<UmbracoPropertyInfo> Properties { get; private set; }
        private void SetProperties(List<UmbracoPropertyInfo> value) { Properties = value; }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString { get; private set; }
        private void SetConnectionString(string value) { ConnectionString = value; }

        /// <summary>
        /// Gets the member type alias.
        /// </summary>
        /// <value>The member type alias.</value>
        public string MemberTypeAlias { get; private set; }
        private void SetMemberTypeAlias(string value) { MemberTypeAlias = value; }

        /// <summary>
        /// Gets the member type name.
        /// </summary>
        /// <value>The member type name.</value>
        public string MemberTypeName { get; private set; }
        private void SetMemberTypeName(string value) { MemberTypeName = value; }

        #endregion
    }
}
