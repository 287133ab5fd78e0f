using System.Collections.Generic;
using CMSImportLibrary.Helpers;
using System.Data.SqlClient;
using CMSImport.Extensions.TypeExtensions;

namespace CMSImport.UmbracoDataProvider.Export.ExportEntities.Members
{
    /// <summary>
    /// The member group info class.
    /// </summary>
    public class MemberGroupInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemberGroupInfo" /> class.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <param name="groupName">The group name.</param>
        public MemberGroupInfo(int groupId, string groupName)
        {
            this.SetGroupId(groupId);
            this.SetGroupName(groupName);
        }

        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        /// <value>The name of the group.</value>
        public string GroupName { get; private set; }
        private void SetGroupName(string value) { GroupName = value; }

        /// <summary>
        /// Gets the group id.
        /// </summary>
        /// <value>The group id.</value>
        public int GroupId { get; private set; }
        private void SetGroupId(int value) { GroupId = value; }
    }

    /// <summary>
    /// The member groups info class.
    /// </summary>
    public class MemberGroupsInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemberGroupsInfo" /> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        internal MemberGroupsInfo(string connectionString)
        {
            SetConnectionString(connectionString);
            SetupMemberGroups();
        }

        /// <summary>
        /// Sets up the member groups.
        /// </summary>
        private void SetupMemberGroups()
        {
            List<MemberGroupInfo> groups = new List<MemberGroupInfo>();

            // Member groups are taken to be the nodes that share the nodeObjectType of node -3. If
            // node -3 is absent, the list is empty.
            System.Data.DataTable dtGroups = SqlServerHelper.GetData("SELECT id, text FROM umbracoNode WHERE nodeObjectType IN (SELECT nodeObjectType FROM umbracoNode WHERE id =-3)", ConnectionString);

            foreach (System.Data.DataRow dr in dtGroups.Rows)
            {
                // Each row becomes one group, holding the node id and its text as the group name.
                groups.Add(new MemberGroupInfo(dr["id"].ToInt(), dr["text"].AsString()));
            }

            SetMemberGroups(groups);
        }

        /// <summary>
        /// Gets the member groups.
        /// </summary>
        /// <value>The member groups.</value>
        public List<MemberGroupInfo> MemberGroups { get; private set; }
        private void SetMemberGroups(List<MemberGroupInfo> value) { MemberGroups = value; }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString { get; private set; }
        private void SetConnectionString(string value) { ConnectionString = value; }
    }
}
