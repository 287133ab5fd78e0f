/*
 * Exports all members of one member type as a DataTable with one row per member. GetAllMembers
 * loads the type's property list through MemberTypeEntity. Two SetCols overloads then build three
 * SQL fragments: the outer select list, the property pivot IN list and the member group pivot IN
 * list. These are formatted into one query that pivots property values by property type id, joins
 * login name, email and password, and left-joins group names pivoted by group id. The property
 * overload must run before the group overload, because the group overload writes the end of the
 * select list without a trailing comma.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using CMSImport.UmbracoDataProvider.Export.Helpers;
using CMSImportLibrary.Helpers;
using CMSImportLibrary.DAL.Types;
using CMSImport.Extensions.TypeExtensions;
using CMSImport.UmbracoDataProvider.Helper;

namespace CMSImport.UmbracoDataProvider.Export.ExportEntities.Members
{
    /// <summary>
    /// The members entity class.
    /// </summary>
    public class MembersEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MembersEntity" /> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="memberTypeAlias">The member type alias.</param>
        public MembersEntity(string connectionString, string memberTypeAlias)
        {
            // The connection string is fixed after construction. It is used for the member type,
            // member group and main queries.
            this.SetConnectionString(connectionString);
            // The alias is read when GetAllMembers runs. It is used both for MemberTypeEntity and
            // for the @memberTypeAlias parameter, so the property list and the data rows come from
            // the same type.
            MemberTypeAlias = memberTypeAlias;
        }

        /// <summary>
        /// Gets all members.
        /// </summary>
        /// <returns>All excisting members on the environment.</returns>
        public DataTable GetAllMembers()
        {
            // MemberTypeEntity queries the properties in its constructor. Its list ends with a
            // fixed memberGroups entry, which the property SetCols skips.
            MemberTypeEntity entity = new MemberTypeEntity(ConnectionString, MemberTypeAlias, string.Empty);

            // This holds the outer select list, which fills slot {0}. Both SetCols overloads
            // append to it, in that order.
            StringBuilder cols = new StringBuilder();
            // This holds the property pivot IN list, which fills slot {1}. Its trailing comma is
            // trimmed when the query is formatted.
            StringBuilder mNcols = new StringBuilder();
            // This holds the member group id list, which fills slot {2}. That slot appears twice:
            // in the GROUPS select list and in its PIVOT IN list.
            StringBuilder inString = new StringBuilder();

            // The IN list starts with these two entries ahead of the property ids. For example,
            // properties 12 and 15 give "[id],[loginName],[12],[15]" after trimming.
            mNcols.Append("[id],");
            mNcols.Append("[loginName],");

            /// Add cols and merge statement
            SetCols(entity.Properties, cols, mNcols);
            /// Add memberGroups
            this.SetCols(cols, inString);
            
            // BASE picks each member's login name, email and password with MAX over CASE, one
            // group of rows per member id. The inner join drops members that have no property rows
            // of this type. The left join keeps members who are in no group.
            return DataTableHelper.ParseValues(SqlServerHelper.GetData(string.Format(@"
                        SELECT
			                BASE.id
			                ,BASE.loginName
			                ,BASE.email
			                ,BASE.password
			                ,{0}
                        FROM 
                        (
	                        SELECT *
	                        FROM 
		                        (
			                        SELECT
				                        m.nodeId AS id,
                                        m.propertytypeid,
				                        xmlValue
			                        FROM 
				                        [cmsPropertyData] m
			                        WHERE propertytypeid IN (
				                        SELECT pt.id FROM cmsPropertyType AS pt 
				                        INNER JOIN cmsContentType AS ct ON pt.contentTypeId = ct.nodeId
				                        WHERE ct.alias = @memberTypeAlias
			                        )
		                        ) AS Source_Table
		                        PIVOT (	min(xmlValue) FOR [propertytypeid] IN ({1}) ) AS AvgGradeName
                        ) AS PVT

                        INNER JOIN
	                        (
    	                        select 
		                        mem.id,
		                        max(case when (prop.alias='umbracoMemberLoginName') then (case when pd.dataInt is null then pd.datanvarchar else convert(nvarchar, pd.dataInt) end) else '' end)  as 'loginName',
		                        max(case when (prop.alias='umbracoMemberEmail') then (case when pd.dataInt is null then pd.datanvarchar else convert(nvarchar, pd.dataInt) end) else '' end)  as 'email',
		                        max(case when (prop.alias='umbracoMemberPassword') then (case when pd.dataInt is null then pd.datanvarchar else convert(nvarchar, pd.dataInt) end) else '' end)  as 'password'
	                        from umbracoNode as mem
	                        inner join cmsMember as m
	                        on mem.id = m.nodeId
	                        inner join cmsPropertyData as pd
	                        on m.nodeId = pd.contentNodeId
	                        inner join cmsPropertyType as prop
	                        on pd.propertytypeId = prop.id
	                        group by mem.id
	                        ) as BASE
                        ON BASE.id = PVT.id

                        LEFT JOIN
	                        (
		                        SELECT
			                        memberID AS id
			                        ,{2}
		                        FROM
			                        (
				                        SELECT
					                        mg.memberId,
					                        mg.Member2MemberGroup,
					                        MG2.text
				                        FROM
					                        [umbracoNode] mg
				                        INNER JOIN
					                        [cmsMember2MemberGroup] M2MG
				                        ON
					                        mg.[id] = M2MG.[MemberGroup]
				                        INNER JOIN
					                        [umbracoNode] MG2
				                        ON 
					                        M2MG.Member2MemberGroup = MG2.id
				                        WHERE 
					                        mg.[nodeObjectType] = 'A2CB7800-F571-4787-9638-BC48539A0EFB'
			                        ) AS memGroup 			
			                        PIVOT
			                        (
				                        MAX(text)
				                        FOR Member2MemberGroup IN ({2})
			                        ) AS PVT_MemGroup
	                        ) as GROUPS
                        ON GROUPS.id = PVT.id
                        ", cols, mNcols.ToString().TrimEnd(','), inString),
             ConnectionString,
             new SqlParameter("@memberTypeAlias", MemberTypeAlias)
             ),
             entity,
             ConnectionString);
        }

        /// <summary>
        /// Sets the cols.
        /// </summary>
        /// <param name="properties">The collection of properties.</param>
        /// <param name="cols">The columns.</param>
        /// <param name="mNcols">The merge statement columns.</param>
        private static void SetCols(IEnumerable<UmbracoPropertyInfo> properties, StringBuilder cols, StringBuilder mNcols)
        {
            // Fixed properties such as memberGroups have no property type row to pivot on, so only
            // real properties become columns.
            foreach (UmbracoPropertyInfo current in properties.Where(q => !q.FixedProperty))
            {
                // Ntext columns need a conversion, and only these are renamed to their bare alias.
                if (current.DBType == DBType.DataNtext)
                {
                    // The value goes through TEXT to NVARCHAR(4000), so anything longer than 4000
                    // characters is cut. The column is then named by the bare alias alone.
                    cols.AppendFormat("CONVERT(NVARCHAR(4000),CONVERT(TEXT,[{0}|{1}|{2}]))AS[{2}],", current.PropertyID, current.DBType, current.Alias);
                }
                else
                {
                    // The column reference joins PropertyID, DBType and Alias with '|'. For
                    // example, id 15 and alias bio give [15|…|bio], with the DBType value in the
                    // middle.
                    cols.AppendFormat("[{0}|{1}|{2}],", current.PropertyID, current.DBType, current.Alias);
                }

                // Only the property id goes into the pivot IN list. The trailing comma left here
                // is trimmed in GetAllMembers.
                mNcols.AppendFormat("[{0}],", current.PropertyID);
            }
        }

        /// <summary>
        /// Sets the cols.
        /// </summary>
        /// <param name="cols">The columns.</param>
        /// <param name="outCols">The out cols: the group pivot's IN list.</param>
        private void SetCols(StringBuilder cols, StringBuilder outCols)
        {
            /// Add memberGroups
            StringBuilder iNString = new StringBuilder();
            // MemberGroupsInfo runs its own query in its constructor. It lists nodes whose object
            // type matches that of node -3.
            MemberGroupsInfo groups = new MemberGroupsInfo(ConnectionString);

            foreach (var mg in groups.MemberGroups)
            {
                // The comma goes before every entry except the first, so this list never ends with
                // a comma and can be used in slot {2} without trimming.
                if (iNString.Length > 0)
                {
                    iNString.Append(",");
                }

                // For example, groups 1100 and 1101 give "[1100],[1101]".
                iNString.AppendFormat("[{0}]", mg.GroupId);

                // ISNULL turns a missing pivot value, meaning the member is not in that group,
                // into an empty string. Each entry keeps a trailing comma because more text
                // follows.
                cols.AppendFormat("ISNULL([{0}], '') AS [{0}],", mg.GroupId);
            }

            // The same id list is handed back for slot {2}, so the GROUPS select list and its
            // pivot IN list always name the same groups.
            outCols.Append(iNString);

            // This closes the select list without a comma. With groups 1100 and 1101, cols ends
            // "ISNULL([1101], '') AS [1101],[1100],[1101] AS [memberGroups]".
            cols.AppendFormat("{0} AS [memberGroups]", iNString);
        }

        #region Properties

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString { get; private set; }
        /// <summary>
        /// Only the constructor calls this, so the connection string cannot change after
        /// construction.
        /// </summary>
        private void SetConnectionString(string value) { ConnectionString = value; }

        /// <summary>
        /// Gets or sets the member type alias.
        /// </summary>
        /// <value>The member type alias.</value>
        public string MemberTypeAlias { get; set; }

        #endregion
    }
}
