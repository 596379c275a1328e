/*
 * Translates legacy journal type names into the platform journal type names that ConvertJournal
 * looks up.
 */
namespace DotNetNuke.Modules.ActiveSocialMigrator.Utilities
{
    public class JournalTypeMapping
    {
        public string MapJournalType(string ActiveSocialJournalType)
        {
            switch (ActiveSocialJournalType)
            {
                case "post":
                    return "status";
                case "document":
                    return "file";
                case "note":
                    return "blog";
                case "forumtopic":
                    return "forum_topic";
                case "forumreply":
                    return "forum_reply";
                case "video":
                    return "videoadd";
                case "createevent":
                    return "eventcreate";
                case "attendevent":
                    return "eventattend";
                case "uploadphoto":
                    return "photo";
            }
            // Matching is exact and case-sensitive. Unlisted names such as link pass through
            // unchanged, and null returns null.
            return ActiveSocialJournalType;
        }
    }
}
