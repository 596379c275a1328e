/*
 * Runs the stored procedure ActiveSocialMigrator_MoveFriends with no arguments and reads nothing
 * back.
 */
using DotNetNuke.Data;

namespace DotNetNuke.Modules.ActiveSocialMigrator.Data
{
    public class FriendsDB
    {
        public void MoveFriends()
        {
            DataProvider.Instance().ExecuteNonQuery("ActiveSocialMigrator_MoveFriends");
        }
    }
}
