// Stand-in for the host (DNN): users and their profile photo, kept in its Users table (DotNetNuke.sql).
using System.Data;
using DotNetNuke.Data;

namespace DotNetNuke.Entities.Users
{
    public class UserProfile
    {
        public string Photo { get; set; }
    }

    public class UserInfo
    {
        public int PortalID { get; set; }
        public int UserID { get; set; }
        public string DisplayName { get; set; }
        public UserProfile Profile { get; } = new UserProfile();
    }

    public class UserController
    {
        public static UserInfo GetUser(int portalId, int userId, bool disableCache)
        {
            using (IDataReader dr = DataProvider.Instance().ExecuteReader("GetUser", portalId, userId))
                return dr.Read() ? new UserInfo { PortalID = portalId, UserID = userId, DisplayName = dr["DisplayName"] as string, Profile = { Photo = dr["Photo"] as string } } : null;
        }

        public static void UpdateUser(int portalId, UserInfo user)
        {
            DataProvider.Instance().ExecuteNonQuery("UpdateUser", portalId, user.UserID, user.DisplayName, user.Profile.Photo);
        }
    }
}
