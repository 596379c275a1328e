/*
 * Converts one legacy social group into a platform social-group role in a single POST that only
 * administrators can call. ConvertGroup reads the group and creates a role whose visibility comes
 * from the group's access type. It then maps the group to the new role, stores the group's details
 * as role settings, may copy the group icon into a Groups/{roleId} folder, and adds the owner and
 * the listed members to the role. The RoleID returned by AddRole is used by every later step, so
 * that call must come first.
 */
using System;
using Active.Modules.Social;
using DotNetNuke.Security.Roles;
using DotNetNuke.Security.Roles.Internal;
using DotNetNuke.Services.FileSystem;
using DotNetNuke.Modules.ActiveSocialMigrator.Data;
using DotNetNuke.Security;
using DotNetNuke.Common.Utilities;
using System.Data;
using System.IO;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Web.Services;
using DotNetNuke.ComponentModel;
using System.Web.Mvc;

namespace DotNetNuke.Modules.ActiveSocialMigrator.Services
{
    /// <summary>
    /// Only users in the Administrators role can reach this controller's actions; the other
    /// migrator controllers carry the same restriction.
    /// </summary>
    [DnnAuthorize(StaticRoles = "Administrators")]
    public class GroupServiceController : DnnController
    {

        /// <summary>
        /// Accepts only POST requests that carry a valid anti-forgery token, which the module's
        /// View enables for its AJAX calls by requesting anti-forgery support on load.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateAntiForgeryToken]
        public ActionResult ConvertGroup(int GroupId, int RoleGroupId)
        {
            var objRole = new RoleController();
            var objGroup = new GroupsDB();

            // Loads the source group for the current portal; every field of the new role and of
            // its settings is read from this object.
            GroupInfo oGroup = objGroup.Group_Get(GroupId, PortalSettings.PortalId);

            var role = new RoleInfo()
            {
                PortalID = PortalSettings.PortalId,
                RoleName = oGroup.GroupName,
                Description = oGroup.GroupDescription,
                SecurityMode = SecurityMode.SocialGroup,
                Status = RoleStatus.Approved
            };

            // Maps access type to visibility. Public gives a public role with member review off,
            // PublicMember gives a public role with ReviewMembers set to True, and any other
            // access type gives a private role. The review flag is stored as a role setting below,
            // not on the role itself.
            var bReviewMembers = false;
            switch (oGroup.AccessType)
            {
                case GroupAccessTypes.Public:
                    {
                        role.IsPublic = true;
                        break;
                    }
                case GroupAccessTypes.PublicMember:
                    {
                        role.IsPublic = true;
                        bReviewMembers = true;
                        break;
                    }
                default:
                    {
                        role.IsPublic = false;
                        break;
                    }
            }

            role.RoleGroupID = RoleGroupId;
            // AddRole returns the new role id, which is written back onto the role so that the
            // group map, settings, icon folder name and user-role assignments below all refer to
            // it.
            role.RoleID = objRole.AddRole(role);

            //Add role map
            objGroup.CreateGroupMap(oGroup.GroupId, role.RoleID);

            // Settings are added only after the role exists, because the update below needs the
            // saved role id; the review flag is written as the text True or False.
            role.Settings.Add("GroupCreatorName", oGroup.GroupOwner.DisplayName);
            role.Settings.Add("ReviewMembers", bReviewMembers.ToString());
            role.Settings.Add("City", oGroup.City);
            role.Settings.Add("Country", oGroup.Country);
            role.Settings.Add("Region", oGroup.Region);
            role.Settings.Add("Street", oGroup.Street);
            role.Settings.Add("WebSite", oGroup.WebSiteURL);

            // Persists the seven settings added above in one call.
            TestableRoleController.Instance.UpdateRoleSettings(role, true);


            #region Copy Avatar
            IFileManager fileManager = FileManager.Instance;
            IFolderManager folderManager = FolderManager.Instance;
            string homeDir = PathUtils.Instance.FormatFolderPath(this.PortalSettings.HomeDirectory);
            try
            {
                // The icon is copied only when the group records an icon and a file named after
                // the group id exists. For group 12 in portal 0 the source is
                // ~/Portals/0/activesocial/groups/_icons/gp_12.png, so GroupIcon is only tested
                // for emptiness and not used as a file name.
                if (!string.IsNullOrEmpty(oGroup.GroupIcon))
                {
                    var iconPath = PathUtils.Instance.MapPath(string.Format("~/Portals/{0}/activesocial/groups/_icons/gp_{1}.png", this.PortalSettings.PortalId, oGroup.GroupId));
                    if (File.Exists(iconPath))
                    {
                        // The target folder is Groups/ followed by the new role id, for example
                        // Groups/57, and it is created on first use.
                        IFolderInfo folder = folderManager.GetFolder(this.PortalSettings.PortalId, "Groups/" + role.RoleID);
                        if (folder == null)
                        {
                            folder = folderManager.AddFolder(this.PortalSettings.PortalId, "Groups/" + role.RoleID);
                        }
                        if (folder != null)
                        {
                            var fileName = Path.GetFileName(iconPath);
                            using var fileStream = File.Open(iconPath, FileMode.Open);
                            var file = fileManager.AddFile(folder, fileName, fileStream);
                            // IconFile takes the form FileID={id}, and the role is saved again to
                            // store it; any exception in this block is swallowed, so a failed copy
                            // leaves the role without an icon but the conversion goes on.
                            role.IconFile = "FileID=" + file.FileId;
                            objRole.UpdateRole(role);
                            fileStream.Close();
                        }
                    }
                }
            }

            catch { }
            #endregion


            // The owner is added first, with the owner flag set to true; the two null dates mean
            // no effective date and no expiry date.
            objRole.AddUserRole(PortalSettings.PortalId, oGroup.GroupOwner.UserID, role.RoleID, RoleStatus.Approved, true, Null.NullDate, Null.NullDate);

            // Reads the source group's member list in one call; each row must carry a UserId
            // column that converts to an integer.
            DataTable objGroupMembers = objGroup.Groups_Members_List(oGroup.GroupId, PortalSettings.PortalId, 1, 0, Int32.MaxValue, false);
            foreach (DataRow row in objGroupMembers.Rows)
            {
                // Each member is added as approved and not as owner; an exception for one row,
                // such as a UserId that is not numeric, is ignored so the remaining members are
                // still added.
                try
                {
                    objRole.AddUserRole(PortalSettings.PortalId, Convert.ToInt32(row["UserId"].ToString()), role.RoleID, RoleStatus.Approved, false, Null.NullDate, Null.NullDate);
                }
                catch
                {
                }
            }

            // Exceptions thrown outside the guarded blocks propagate instead of reaching this
            // result, so a returned success means the role, map, settings and owner were all
            // written.
            return Json(new { success = "success" });
        }



    }
}
