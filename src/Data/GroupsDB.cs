/*
 * Reads and writes Active Social group data through stored procedures on DataProvider. It can load
 * one group as a GroupInfo, record which role a group became, look that role up, and load a
 * group's members into a DataTable. Each call gets its own connection from the provider. Readers
 * are disposed by their using blocks, and because the provider opens them with
 * CommandBehavior.CloseConnection, disposing a reader also closes its connection.
 */
using System;
using System.Data;
using Active.Modules.Social;
using DotNetNuke.Data;
using DotNetNuke.Entities.Users;

namespace DotNetNuke.Modules.ActiveSocialMigrator.Data
{
    public class GroupsDB
    {
        public GroupInfo Group_Get(int GroupId, int PortalId)
        {
            using (IDataReader dr = DataProvider.Instance().ExecuteReader("ActiveSocialMigrator_Group_Get", GroupId, PortalId))
            {
                // A missing group gives null, so callers must check for it. Only the first row is
                // read, even if the procedure returns more.
                if (!dr.Read())
                {
                    return null;
                }
                // Text columns read with "as string" become null when the column holds DBNull.
                // Convert.ToInt32 throws on DBNull, so GroupId, AccessType and GroupOwnerId must
                // be set. The owner is a partial UserInfo that carries only its id and display
                // name.
                return new GroupInfo
                {
                    GroupId = Convert.ToInt32(dr["GroupId"]),
                    GroupName = dr["GroupName"] as string,
                    GroupDescription = dr["GroupDescription"] as string,
                    AccessType = (GroupAccessTypes)Convert.ToInt32(dr["AccessType"]),
                    GroupOwner = new UserInfo { UserID = Convert.ToInt32(dr["GroupOwnerId"]), DisplayName = dr["OwnerDisplayName"] as string },
                    City = dr["City"] as string,
                    Country = dr["Country"] as string,
                    Region = dr["Region"] as string,
                    Street = dr["Street"] as string,
                    WebSiteURL = dr["WebSiteURL"] as string,
                    GroupIcon = dr["GroupIcon"] as string
                };
            }
        }

        public void CreateGroupMap(int GroupId, int RoleId)
        {
            // Stores the pair GroupId and RoleId, which GetGroupId reads back later.
            DataProvider.Instance().ExecuteNonQuery("ActiveSocialMigrator_CreateGroupMap", GroupId, RoleId);
        }

        // The role made for the group, -1 when it has none.
        public int GetGroupId(int GroupId)
        {
            return DataProvider.Instance().ExecuteScalar<int>("ActiveSocialMigrator_GetGroupId", GroupId);
        }

        public DataTable Groups_Members_List(int GroupId, int PortalId, int MemberStatus, int RowIndex, int MaxRows, bool Flag)
        {
            var dt = new DataTable();
            // Arguments go to the procedure by position, so their order must match its parameter
            // list.
            using (IDataReader dr = DataProvider.Instance().ExecuteReader("ActiveSocialMigrator_Groups_Members_List", GroupId, PortalId, MemberStatus, RowIndex, MaxRows))
            {
                // DataTable.Load reads the whole result, with the reader's columns becoming the
                // table's columns, before the reader is disposed.
                dt.Load(dr);
            }
            return dt;
        }
    }
}
