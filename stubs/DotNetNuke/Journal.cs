// Stand-in for the host (DNN): journal types and items, kept in its tables (DotNetNuke.sql).
using System;
using System.Data;
using System.Web.Script.Serialization;
using DotNetNuke.ComponentModel;
using DotNetNuke.Data;

namespace DotNetNuke.Services.Journal
{
    public class JournalTypeInfo
    {
        public int JournalTypeId { get; set; }
        public string JournalType { get; set; }
    }

    public class ItemData
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
    }

    public class JournalItem
    {
        public int PortalId { get; set; }
        public int ProfileId { get; set; }
        public int UserId { get; set; }
        public int SocialGroupId { get; set; }
        public int JournalTypeId { get; set; }
        public string AccessKey { get; set; }
        public string ObjectKey { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public string Body { get; set; }
        public ItemData ItemData { get; set; }
        public DateTime DateCreated { get; set; }
    }

    public class JournalController : ComponentBase<JournalController, JournalController>
    {
        public JournalTypeInfo GetJournalType(string journalType)
        {
            using (IDataReader dr = DataProvider.Instance().ExecuteReader("GetJournalType", journalType))
                return dr.Read() ? new JournalTypeInfo { JournalTypeId = dr.GetInt32(0), JournalType = dr.GetString(1) } : null;
        }

        // Stores the item dated now.
        public void SaveJournalItem(JournalItem item, int tabId)
        {
            var itemData = item.ItemData == null ? null : new JavaScriptSerializer().Serialize(item.ItemData);
            DataProvider.Instance().ExecuteNonQuery("SaveJournalItem", item.PortalId, item.JournalTypeId, item.UserId, item.ProfileId, item.SocialGroupId, item.ObjectKey, item.AccessKey, item.Title, item.Summary, item.Body, itemData);
        }
    }
}
