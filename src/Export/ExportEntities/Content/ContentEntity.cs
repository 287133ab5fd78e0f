/*
 * Exports the content nodes of one content type as a DataTable, one row per node, whose XmlData
 * column holds that node's property values as XML. GetAllContent builds a ContentTypeEntity for
 * the type and picks one of two queries depending on whether the start node itself is wanted. It
 * filters nodes by the comma-wrapped path that GetPath returns, then hands the raw table and the
 * type description to DataTableHelper.ParseXmlValues. Both queries UNION ALL two node subqueries
 * and attach each node's property XML by id. All settings are stored by the constructor and read
 * again on every call, so the public setters can change the next export.
 */
using System.Data;
using System.Data.SqlClient;
using CMSImportLibrary.Helpers;
using CMSImport.UmbracoDataProvider.Export.Helpers;

namespace CMSImport.UmbracoDataProvider.Export.ExportEntities.Content
{
    /// <summary>
    /// The content entity class.
    /// </summary>
    public class ContentEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContentEntity" /> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="contentTypeAlias">The document type alias.</param>
        /// <param name="startNodeId">The start node id.</param>
        /// <param name="startNodeAlso">if set to <c>true</c> the start node also gets exported.</param>
        public ContentEntity(string connectionString, string contentTypeAlias, int startNodeId, bool startNodeAlso)
        {
            // The connection string is stored once through a private setter and cannot be changed
            // from outside afterwards. Every query in GetAllContent and GetPath, and the
            // ContentTypeEntity built there, use it.
            SetConnectionString(connectionString);
            // The alias is bound to the @contentType parameter of the second subquery in both
            // branches. It is also passed to ContentTypeEntity, so it chooses both the rows
            // returned and the property list used to read their XML.
            ContentTypeAlias = contentTypeAlias;
            // A value of 0 or less means no start node: GetPath then returns the root filter
            // ",-1," and the query without the node.id test runs.
            StartNodeId = startNodeId;
            // This only has an effect together with a StartNodeId above 0. For example,
            // StartNodeAlso = true with StartNodeId = 0 still takes the else branch and exports
            // every node under the root.
            StartNodeAlso = startNodeAlso;
        }

        /// <summary>
        /// Gets all content.
        /// </summary>
        /// <returns>All of the content, based on the <see cref="ContentTypeEntity"/> input.</returns>
        public DataTable GetAllContent()
        {
            // Each branch assigns this exactly once, so it is always set by the time
            // ParseXmlValues is called.
            DataTable dtData;
            // Building ContentTypeEntity runs its own queries right away. These collect the seven
            // fixed fields plus the type's own, master and composition properties. The name is
            // left empty because only the property list is passed on. This happens before the main
            // query, so a failing type lookup stops the export before any content is read.
            ContentTypeEntity cte = new ContentTypeEntity(ConnectionString, ContentTypeAlias, string.Empty);

            /// Check with startnode
            if (StartNodeAlso && StartNodeId > 0)
            {
                // With a start node the query also takes node.id = @nodeId in both halves, so the
                // result holds the start node itself beside its descendants.
                dtData = SqlServerHelper.GetData(@"
                                                SELECT [id]
		                                                ,[parentID]
		                                                ,[nodeName]
		                                                ,[@updateDate] = convert(VARCHAR, getdate(), 104) + ' ' + substring(convert(VARCHAR, getdate(), 108), 0, 9)
		                                                ,[@createDate] = convert(VARCHAR, getdate(), 104) + ' ' + substring(convert(VARCHAR, getdate(), 108), 0, 9)
		                                                ,[@expireDate]
		                                                ,[@without]
		                                                ,[@template]
		                                                ,[XmlData] = ( SELECT 
                                                                            A.alias
				                                                            ,B.xmlValue
                                                                        FROM cmsPropertytype AS A 
				                                                            INNER JOIN cmsPropertyData AS B ON B.propertytypeid = A.id 
                                                                        WHERE contentnodeid = N.id 
                                                                        FOR XML PATH (@nodeName), TYPE)

                                                    FROM
		                                                (
			                                                SELECT 
				                                                [id] = node.id, 
				                                                [parentID] = node.parentID, 
				                                                [nodeName] = node.text, 
				                                                [@updateDate] = convert(VARCHAR, node.createDate, 104) + ' ' + substring(convert(VARCHAR, node.createDate, 108), 0, 9), 
				                                                [@createDate] = convert(VARCHAR, node.createDate, 104) + ' ' + substring(convert(VARCHAR, node.createDate, 108), 0, 9), 
				                                                [@expireDate] = NULL,
                                                                [@without] = content.contentType, 
				                                                [@template] = content.templateId
			                                                FROM [umbracoNode] AS node WITH (UPDLOCK)
				                                                INNER JOIN [cmsContent] AS content WITH (UPDLOCK) ON content.nodeid = node.id 
			                                                WHERE 
				                                                node.nodeObjectType = N'C66BA18E-EAF3-4CFF-8A22-41B16D66A972' 
				                                                AND content.contentType = N'MemberState'
                                                                AND (N',' + node.path LIKE N'%' + @nodeName + N'%'
                                                                OR node.id = @nodeId)

			                                                UNION ALL
			                                                SELECT 
				                                                [id] = node.id, 
				                                                [parentID] = node.parentID, 
				                                                [nodeName] = node.text, 
				                                                [@updateDate] = convert(VARCHAR, node.createDate, 104) + ' ' + substring(convert(VARCHAR, node.createDate, 108), 0, 9), 
				                                                [@createDate] = convert(VARCHAR, node.createDate, 104) + ' ' + substring(convert(VARCHAR, node.createDate, 108), 0, 9), 
				                                                [@expireDate] = (SELECT convert(VARCHAR, cver.versionDate, 104) + ' ' + substring(convert(VARCHAR, cver.versionDate, 108), 0, 9) FROM cmsContentVersion AS cver WHERE cver.versionId = docVer.versionId), 
                                                                [@without] = (SELECT alias FROM cmsPropertytype AS pty WHERE pty.id = doc.templateId),
				                                                [@template] = (SELECT alias FROM cmsPropertytype AS pty WHERE pty.id = doc.templateId)
			                                                FROM
				                                                [umbracoNode] node WITH (UPDLOCK),
				                                                [cmsDocument] doc WITH (UPDLOCK),
				                                                [cmsContent] content WITH (UPDLOCK),
				                                                [cmsContentVersion] contentVer WITH (UPDLOCK),
				                                                [cmsDocumentVersion] docVer WITH (UPDLOCK),
								                                [umbracoNode] pNode
			                                                WHERE 
				                                                doc.nodeId = node.id AND 
				                                                content.nodeId = node.id AND 
				                                                contentVer.contentId = node.id AND
				                                                docVer.id = contentVer.id AND 
				                                                docVer.versionId = doc.versionId AND 
				                                                node.nodeObjectType = N'C66BA18E-EAF3-4CFF-8A22-41B16D66A972' AND 
				                                                contentVer.[current] = 1 AND 
				                                                pNode.nodeObjectType <> N'C66BA18E-EAF3-4CFF-8A22-41B16D66A972' AND 
				                                                (doc.published = 1 OR doc.newest = 1) AND 
				                                                content.contentType = @contentType
                                                                AND (N',' + node.path LIKE N'%' + @nodeName + N'%'
                                                                OR node.id = @nodeId)
		                                                ) AS N
                                                FOR XML PATH (@fixedRootItem)
                                                ",
                    ConnectionString,
                    new SqlParameter("@contentType", ContentTypeAlias),
                    new SqlParameter("@nodeName", GetPath()),
                    new SqlParameter("@nodeId", StartNodeId));
            }
            /// Check without startnode
            else
            {
                // Every node whose path, with a leading comma, contains the value from GetPath is
                // returned: the start node's descendants, or with no start node every node under
                // the root (",-1,").
                dtData = SqlServerHelper.GetData(@"
                                                SELECT [id]
		                                                ,[parentID]
		                                                ,[nodeName]
		                                                ,[@updateDate] = convert(VARCHAR, getdate(), 104) + ' ' + substring(convert(VARCHAR, getdate(), 108), 0, 9)
		                                                ,[@createDate] = convert(VARCHAR, getdate(), 104) + ' ' + substring(convert(VARCHAR, getdate(), 108), 0, 9)
		                                                ,[@expireDate]
		                                                ,[@without]
		                                                ,[@template]
		                                                ,[XmlData] = ( SELECT 
                                                                            A.alias
				                                                            ,B.xmlValue
                                                                        FROM cmsPropertytype AS A 
				                                                            INNER JOIN cmsPropertyData AS B ON B.propertytypeid = A.id 
                                                                        WHERE contentnodeid = N.id 
                                                                        FOR XML PATH (@nodeName), TYPE)

                                                    FROM
		                                                (
			                                                SELECT 
				                                                [id] = node.id, 
				                                                [parentID] = node.parentID, 
				                                                [nodeName] = node.text, 
				                                                [@updateDate] = convert(VARCHAR, node.createDate, 104) + ' ' + substring(convert(VARCHAR, node.createDate, 108), 0, 9), 
				                                                [@createDate] = convert(VARCHAR, node.createDate, 104) + ' ' + substring(convert(VARCHAR, node.createDate, 108), 0, 9), 
				                                                [@expireDate] = NULL,
                                                                [@without] = content.contentType,
				                                                [@template] = content.templateId
			                                                FROM [umbracoNode] AS node WITH (UPDLOCK)
				                                                INNER JOIN [cmsContent] AS content WITH (UPDLOCK) ON content.nodeid = node.id 
			                                                WHERE 
				                                                node.nodeObjectType = N'C66BA18E-EAF3-4CFF-8A22-41B16D66A972' 
				                                                AND content.contentType = N'MemberState'
                                                                AND N',' + node.path LIKE N'%' + @nodeName + N'%'

			                                                UNION ALL
			                                                SELECT 
				                                                [id] = node.id, 
				                                                [parentID] = node.parentID, 
				                                                [nodeName] = node.text, 
				                                                [@updateDate] = convert(VARCHAR, node.createDate, 104) + ' ' + substring(convert(VARCHAR, node.createDate, 108), 0, 9), 
				                                                [@createDate] = convert(VARCHAR, node.createDate, 104) + ' ' + substring(convert(VARCHAR, node.createDate, 108), 0, 9), 
				                                                [@expireDate] = (SELECT convert(VARCHAR, cver.versionDate, 104) + ' ' + substring(convert(VARCHAR, cver.versionDate, 108), 0, 9) FROM cmsContentVersion AS cver WHERE cver.versionId = docVer.versionId), 
                                                                [@without] = (SELECT alias FROM cmsPropertytype AS pty WHERE pty.id = doc.templateId),
				                                                [@template] = (SELECT alias FROM cmsPropertytype AS pty WHERE pty.id = doc.templateId)
			                                                FROM
				                                                [umbracoNode] node WITH (UPDLOCK),
				                                                [cmsDocument] doc WITH (UPDLOCK),
				                                                [cmsContent] content WITH (UPDLOCK),
				                                                [cmsContentVersion] contentVer WITH (UPDLOCK),
				                                                [cmsDocumentVersion] docVer WITH (UPDLOCK),
								                                [umbracoNode] pNode
			                                                WHERE 
				                                                doc.nodeId = node.id AND 
				                                                content.nodeId = node.id AND 
				                                                contentVer.contentId = node.id AND
				                                                docVer.id = contentVer.id AND 
				                                                docVer.versionId = doc.versionId AND 
				                                                node.nodeObjectType = N'C66BA18E-EAF3-4CFF-8A22-41B16D66A972' AND 
				                                                contentVer.[current] = 1 AND 
				                                                pNode.nodeObjectType <> N'C66BA18E-EAF3-4CFF-8A22-41B16D66A972' AND 
				                                                (doc.published = 1 OR doc.newest = 1) AND 
				                                                content.contentType = @contentType AND N',' + node.path LIKE N'%' + @nodeName + N'%'
		                                                ) AS N
                                                FOR XML PATH (@fixedRootItem)
                                                ",
                    ConnectionString,
                    new SqlParameter("@contentType", ContentTypeAlias),
                    new SqlParameter("@nodeName", GetPath()));
            }

            // The strings "XmlData" and "id" must match the column names produced by the SELECT
            // lists above. Renaming either column in the SQL requires changing it here too, or
            // ParseXmlValues gets a name that the table does not have. The ContentTypeEntity and
            // the connection string are passed along so that the helper has the property
            // descriptions and database access it needs for this table.
            return DataTableHelper.ParseXmlValues(dtData, cte, ConnectionString, "XmlData", "id");
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <returns>The path.</returns>
        public string GetPath()
        {
            // GetPath wraps the stored path in commas so the LIKE filter, which puts a comma before
            // each stored path, compares whole ids; for example, a path of "-1,1050" becomes
            // ",-1,1050,", which ",-1,1050,1060" contains.
            if (StartNodeId > 0)
            {
                // The stored path lists the ids from the root down to the node, separated by
                // commas. For example, start node 1060 under 1050 has the path "-1,1050,1060". The
                // returned filter is then ",-1,1050,1060,", which a child path
                // ",-1,1050,1060,1075" contains. A sibling path ",-1,1050,10601" does not contain
                // it. The start node's own prefixed path ",-1,1050,1060" lacks the trailing comma
                // and so never matches. This is why the StartNodeAlso branch adds node.id =
                // @nodeId.
                string path = SqlServerHelper.ExecuteScalar<string>("SELECT path FROM umbracoNode WHERE id = @nodeId", ConnectionString, new SqlParameter("@nodeId", StartNodeId));

                // A null, empty or whitespace path is not wrapped. Wrapping it would give ",," or
                // ",  ," and match almost nothing, so the root filter is used instead.
                if (!string.IsNullOrWhiteSpace(path))
                {
                    // The commas on both sides make the match stop at id boundaries. For example,
                    // "-1,1050,1060" becomes ",-1,1050,1060,".
                    return string.Format(",{0},", path);
                }
                else
                {
                    // With no usable path for the start node, the filter widens to every node
                    // under the root instead of returning an empty export.
                    return ",-1,";
                }
            }
            else
            {
                // ",-1," is contained in every prefixed path that starts at the root, such as
                // ",-1,1050". It is not contained in the root's own path ",-1", so the root row
                // itself never matches.
                return ",-1,";
            }
        }

        #region Properties

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString { get; private set; }
        /// <summary>
        /// Only the constructor calls this, which keeps ConnectionString fixed for the lifetime of
        /// the instance.
        /// </summary>
        private void SetConnectionString(string value) { ConnectionString = value; }

        /// <summary>
        /// Gets or sets the content type alias.
        /// </summary>
        /// <value>The content type alias.</value>
        public string ContentTypeAlias { get; set; }

        /// <summary>
        /// Gets or sets the start node id.
        /// </summary>
        /// <value>The start node id.</value>
        public int StartNodeId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [start node also].
        /// </summary>
        /// <value><c>true</c> if [start node also]; otherwise, <c>false</c>.</value>
        public bool StartNodeAlso { get; set; }

        #endregion
    }
}
