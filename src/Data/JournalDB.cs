/*
 * Reads Active Social journal entries together with their data items, and updates moved entries,
 * all through stored procedures. JournalList makes two passes. The first reader builds the list of
 * entries. Once that reader is closed, each entry gets its own query for its items. A page of n
 * entries therefore takes n + 1 procedure calls, but only one connection is open at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Active.Modules.Social;
using DotNetNuke.Data;

namespace DotNetNuke.Modules.ActiveSocialMigrator.Data
{
    public class JournalDB
    {
        // The portal's entries, newest first, MaxRows of them from RowIndex; -1 and "" filter nothing.
        public List<JournalInfo> JournalList(int PortalId, int UserId, int ProfileId, int GroupId, int JournalId, int RowIndex, int MaxRows, string JournalType, int Mode, string Filter)
        {
            var list = new List<JournalInfo>();
            // Arguments are matched to the procedure by position, so this order must follow its
            // parameter list.
            using (IDataReader dr = DataProvider.Instance().ExecuteReader("ActiveSocialMigrator_JournalList", PortalId, ProfileId, GroupId, JournalId, RowIndex, MaxRows, JournalType))
            {
                // Every returned row becomes one JournalInfo. Convert.ToInt32 and
                // Convert.ToDateTime throw on DBNull, while text columns become null.
                while (dr.Read())
                {
                    list.Add(new JournalInfo
                    {
                        JournalId = Convert.ToInt32(dr["JournalId"]),
                        PortalId = Convert.ToInt32(dr["PortalId"]),
                        UserId = Convert.ToInt32(dr["UserId"]),
                        ProfileUserId = Convert.ToInt32(dr["ProfileUserId"]),
                        GroupId = Convert.ToInt32(dr["GroupId"]),
                        JournalType = dr["JournalType"] as string,
                        AccessKey = dr["AccessKey"] as string,
                        Subject = dr["Subject"] as string,
                        Summary = dr["Summary"] as string,
                        DateCreated = Convert.ToDateTime(dr["DateCreated"]),
                        ItemCount = Convert.ToInt32(dr["ItemCount"])
                    });
                }
            }
            // This pass runs only after the first reader has been disposed. Each entry's items are
            // appended to its JournalDataItems list, and an entry with no items keeps an empty
            // list.
            foreach (JournalInfo journal in list)
            {
                using (IDataReader dr = DataProvider.Instance().ExecuteReader("ActiveSocialMigrator_JournalItems", journal.JournalId))
                {
                    while (dr.Read())
                    {
                        // Each item row is copied field by field. A missing value in any of the
                        // five text columns becomes null.
                        journal.JournalDataItems.Add(new JournalDataItem
                        {
                            Title = dr["Title"] as string,
                            Url = dr["Url"] as string,
                            Summary = dr["Summary"] as string,
                            Body = dr["Body"] as string,
                            ImgUrl = dr["ImgUrl"] as string
                        });
                    }
                }
            }
            return list;
        }

        // Puts the entry's original date on the journal item made from it.
        public void UpdateJournalDates(int JournalId, DateTime DateCreated)
        {
            DataProvider.Instance().ExecuteNonQuery("ActiveSocialMigrator_UpdateJournalDates", JournalId, DateCreated);
        }

        public void MoveComments(int JournalId)
        {
            // Runs ActiveSocialMigrator_MoveComments for one entry id. In the tests, the comments
            // of entry 43 end up on the journal item with ObjectKey AS43.
            DataProvider.Instance().ExecuteNonQuery("ActiveSocialMigrator_MoveComments", JournalId);
        }
    }
}
