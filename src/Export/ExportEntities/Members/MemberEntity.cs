using System.Data;
using System.Data.SqlClient;
using CMSImportLibrary.Helpers;
using CMSImport.Extensions.TypeExtensions;

namespace CMSImport.UmbracoDataProvider.Export.ExportEntities.Members
{
    /// <summary>
    /// The member entity class.
    /// </summary>
    public class MemberEntity
    {
        private readonly bool _exists;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberEntity" /> class.
        /// </summary>
        /// <param name="memberId">The member id.</param>
        /// <param name="connectionString">The connection string.</param>
        public MemberEntity(int memberId, string connectionString)
        {
            DataTable dtMember = SqlServerHelper.GetData("SELECT LoginName FROM cmsMember WHERE nodeId = @nodeId", connectionString, new SqlParameter("@nodeId", memberId));

            _exists = dtMember.Rows.Count > 0;
            if (_exists)
                UserLoginName = dtMember.Rows[0]["LoginName"].AsString();
        }

        /// <summary>
        /// Whether the member exists in the source database.
        /// </summary>
        public bool Exists()
        {
            return _exists;
        }

        /// <summary>
        /// Gets the member's login name.
        /// </summary>
        public string UserLoginName { get; private set; }
    }
}
