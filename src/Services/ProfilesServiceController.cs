/*
 * Two POST actions that only administrators can call move legacy profile data into the platform.
 * MoveProfilePics scans the legacy profile icon folder for pp_{userId}.png files, uploads each
 * into that user's folder and points the user's profile photo at the new file. MoveFriends hands
 * the whole friends move to FriendsDB.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using Active.Modules.Social;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Users;
using DotNetNuke.Modules.ActiveSocialMigrator.Data;
using DotNetNuke.Security;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Web.Services;
using DotNetNuke.ComponentModel;
using DotNetNuke.Services.FileSystem;

namespace DotNetNuke.Modules.ActiveSocialMigrator.Services
{
    [DnnAuthorize(StaticRoles = "Administrators")]
    public class ProfilesServiceController : DnnController
    {
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateAntiForgeryToken]
        public ActionResult MoveProfilePics()
        {
            IFileManager fileManager = FileManager.Instance;
            IFolderManager folderManager = FolderManager.Instance;
            string ProfilePicPath = PathUtils.Instance.FormatFolderPath(PortalSettings.HomeDirectory + "/activesocial/profiles/_icons");
            string userIdText;
            int userid;
            #region Copy Profile Pictures
            // When the icon folder under the portal home directory is missing, the action stops
            // with a message and changes nothing.
            if (!Directory.Exists(PathUtils.Instance.MapPath(ProfilePicPath)))
            {
                return Json(new { success = "No profile pictures found." });
            }
            DirectoryInfo dir = new DirectoryInfo(PathUtils.Instance.MapPath(ProfilePicPath));
            // The name pp_42.png yields 42 and is used. The name pp_42_sm.png yields 42_sm, which
            // still contains an underscore, so that file is skipped.
            foreach (System.IO.FileInfo f1 in dir.GetFiles("pp_*.png"))
            {
                // A failure for one file, such as a name that is not a number, is swallowed and
                // the next file is tried.
                try
                {
                    userIdText = f1.Name.Replace("pp_", "").Replace(".png", "");
                    if (!userIdText.Contains("_")) 
                    {
                        userid = Convert.ToInt32(userIdText);
                        var user = UserController.GetUser(PortalSettings.PortalId, userid, true);
                        var folder = folderManager.GetUserFolder(user);
                        using var stream = File.Open(f1.FullName, FileMode.Open);
                        // With overwrite set to true, a repeated run replaces the file in the user
                        // folder instead of failing; Photo then stores the new file id as text.
                        var file = fileManager.AddFile(folder, f1.Name, stream, overwrite: true);
                        stream.Close();
                        stream.Dispose();
                        user.Profile.Photo = file.FileId.ToString();
                        UserController.UpdateUser(PortalSettings.PortalId, user);
                    }
                }
                catch {}
            }
            #endregion
            return Json(new { success = "success" });
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateAntiForgeryToken]
        public ActionResult MoveFriends()
        {
            DotNetNuke.Modules.ActiveSocialMigrator.Data.FriendsDB objFriends = new DotNetNuke.Modules.ActiveSocialMigrator.Data.FriendsDB();

            objFriends.MoveFriends();

            return Json(new { success = "success" });
        }

    }
}
