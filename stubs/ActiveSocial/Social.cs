// Replacement for Active Social (Active.Modules.Social): the types and members the module reads.
using System;
using System.Collections.Generic;
using DotNetNuke.Entities.Users;

namespace Active.Modules.Social
{
    public enum GroupAccessTypes
    {
        Public,
        PublicMember,
        Private
    }

    public class GroupInfo
    {
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public string GroupDescription { get; set; }
        public GroupAccessTypes AccessType { get; set; }
        public UserInfo GroupOwner { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Region { get; set; }
        public string Street { get; set; }
        public string WebSiteURL { get; set; }
        public string GroupIcon { get; set; }
    }

    public class JournalInfo
    {
        public int JournalId { get; set; }
        public int PortalId { get; set; }
        public int UserId { get; set; }
        public int ProfileUserId { get; set; }
        public int GroupId { get; set; }
        public string JournalType { get; set; }
        public string AccessKey { get; set; }
        public string Subject { get; set; }
        public string Summary { get; set; }
        public DateTime DateCreated { get; set; }
        public int ItemCount { get; set; }
        public List<JournalDataItem> JournalDataItems { get; } = new List<JournalDataItem>();
    }

    public class JournalDataItem
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string Summary { get; set; }
        public string Body { get; set; }
        public string ImgUrl { get; set; }
    }
}
