using System.Data;
using System.Data.SqlClient;
using CMSImportLibrary.Helpers;
using CMSImport.Extensions.TypeExtensions;

namespace CMSImport.UmbracoDataProvider.Export.ExportEntities.Nodes
{
    /// <summary>
    /// The export node entity.
    /// </summary>
    public class ExportNodeEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportNodeEntity"/> class.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="connectionString">The connection string.</param>
        public ExportNodeEntity(int nodeId, string connectionString)
        {
            SetConnectionString(connectionString);
            // Both constructors query umbracoNode immediately, by id or by uniqueID.
            SetupNode(nodeId, connectionString);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportNodeEntity"/> class.
        /// </summary>
        /// <param name="guid">The node uniqueID GUID.</param>
        /// <param name="connectionString">The connection string.</param>
        public ExportNodeEntity(string guid, string connectionString)
        {
            SetConnectionString(connectionString);
            SetupNode(guid, connectionString);
        }

        /// <summary>
        /// Sets up the node.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="connectionString">The connection string.</param>
        private void SetupNode(int nodeId, string connectionString)
        {
            DataTable dtNode = SqlServerHelper.GetData("SELECT * FROM umbracoNode WHERE id = @nodeId", connectionString, new SqlParameter("@nodeId", nodeId));

            // Exists must be set before SetDataTable is called, because SetDataTable reads it.
            SetExists(dtNode.Rows.Count > 0);
            SetDataTable(dtNode);
        }

        /// <summary>
        /// Sets up the node.
        /// </summary>
        /// <param name="guid">The node uniqueID GUID.</param>
        /// <param name="connectionString">The connection string.</param>
        private void SetupNode(string guid, string connectionString)
        {
            DataTable dtNode = SqlServerHelper.GetData("SELECT * FROM umbracoNode WHERE uniqueID = @uniqueID", connectionString, new SqlParameter("@uniqueID", guid));

            SetExists(dtNode.Rows.Count > 0);
            SetDataTable(dtNode);
        }

        /// <summary>
        /// Sets the data table.
        /// </summary>
        /// <param name="dtNode">The node datatable.</param>
        private void SetDataTable(DataTable dtNode)
        {
            if (Exists)
            {
                // Only the first row is used. When no row matches, Id stays 0 and Name and Path
                // stay null.
                DataRow dr = dtNode.Rows[0];

                SetId(dr["id"].ToInt());
                SetName(dr["text"].AsString());
                SetPath(dr["path"].AsString());
            }
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        private string ConnectionString { get; set; }
        private void SetConnectionString(string value) { ConnectionString = value; }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        public int Id { get; private set; }
        private void SetId(int value) { Id = value; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }
        private void SetName(string value) { Name = value; }

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <value>The path.</value>
        public string Path { get; private set; }
        private void SetPath(string value) { Path = value; }

        /// <summary>
        /// Gets a value indicating whether this instance exists.
        /// </summary>
        /// <value><c>true</c> if this instance exists; otherwise, <c>false</c>.</value>
        public bool Exists { get; private set; }
        private void SetExists(bool value) { Exists = value; }
    }
}
