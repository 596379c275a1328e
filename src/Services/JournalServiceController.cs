/*
 * Copies the portal's legacy journal entries into the platform journal in one POST that only
 * administrators can call. ConvertJournal first reads the total entry count, then pulls entries in
 * windows of at most 40, working backward from the end of the list. It builds a journal item for
 * each entry and maps its type through JournalTypeMapping; for group entries of type link, file or
 * photo it also copies the referenced file into a Groups/{id} folder. After each successful save
 * it updates dates and moves comments for the source entry, and failed saves are collected into
 * the returned message instead of stopping the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Active.Modules.Social;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Icons;
using DotNetNuke.Modules.ActiveSocialMigrator.Utilities;
using DotNetNuke.Security;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Journal;
using DotNetNuke.Services.Localization;
using DotNetNuke.Framework;
using DotNetNuke.Web.Services;
using System.Security.Authentication;
using DotNetNuke.ComponentModel;
using DotNetNuke.Services.FileSystem;
using System.Web.Mvc;
using DotNetNuke.Modules.ActiveSocialMigrator.Data;


namespace DotNetNuke.Modules.ActiveSocialMigrator.Services
{
    [DnnAuthorize(StaticRoles = "Administrators")]
    public class JournalServiceController : DnnController
    {
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateAntiForgeryToken]
        public ActionResult ConvertJournal(string JournalTypes)
        {
            DotNetNuke.Modules.ActiveSocialMigrator.Data.JournalDB objJournal = new Data.JournalDB();

            int MaxJournal = 0;
            List<JournalInfo> journalInfo = null ;

            try
            {
                // This first call only learns the total: it asks for up to 20 entries and takes
                // ItemCount from the first one, so an empty list leaves MaxJournal at 0 and the
                // loop below never runs.
                journalInfo = objJournal.JournalList(PortalSettings.PortalId, PortalSettings.UserId, -1, -1, -1, 0, 20, string.Empty, 2, string.Empty);
                if (journalInfo.Count > 0)
                {
                    MaxJournal = journalInfo[0].ItemCount;
                }
            }
            catch (Exception ex)
            {
                // A failure here returns its message in the same success field that normally
                // carries error text, and nothing is converted.
                return Json(new { success = ex.Message });
            }

            int Start = 0;
            #region Import Files
            IFileManager fileManager = FileManager.Instance;
            IFolderManager folderManager = FolderManager.Instance;
            string homeDir = PathUtils.Instance.FormatFolderPath(this.PortalSettings.HomeDirectory);
            #endregion Import Files
            // Collects one message per entry whose save fails; an empty string in the result means
            // every fetched entry was saved.
            string sOut = "";
            if (MaxJournal > 0)
            {
                // Walks the list backward in windows of 40. With 95 entries the windows start at
                // 55 (40 entries), 15 (40 entries) and 0 (15 entries), and the loop stops once a
                // window starts at 0. MaxJournal is moved to each window's start, so the next
                // window ends where this one began.
                do
                {
                    Start = MaxJournal - 40;
                    if (Start < 0)
                    {
                        Start = 0;
                    }
                    //get journals
                    journalInfo = objJournal.JournalList(PortalSettings.PortalId, PortalSettings.UserId, -1, -1, -1, Start, MaxJournal - Start, string.Empty, 2, string.Empty);
                    MaxJournal = Start;
                    JournalTypeMapping TypeMapping = new JournalTypeMapping();
                    DotNetNuke.Modules.ActiveSocialMigrator.Data.GroupsDB objGroup = new GroupsDB();

                    // Counts i down from the last index to 0, so each window is handled from its
                    // last entry to its first and the whole list is handled in reverse of its
                    // returned order.
                    for (int i = journalInfo.Count; i-- > 0; )
                    {
                        //Convert Journal
                        JournalInfo oResult = journalInfo[i];
                        JournalItem jItem = new JournalItem();
                        int userid = oResult.UserId;
                        // Entries with a negative UserId fall back to the profile user, and that
                        // one id becomes both the owner and the profile of the new item.
                        if (userid < 0) userid = oResult.ProfileUserId;

                        // The source type name is translated, for example uploadphoto to photo.
                        // The platform type with that name supplies the JournalTypeId and decides
                        // which of the link, file or photo branches below applies.
                        JournalTypeInfo jInfo = JournalController.Instance.GetJournalType(TypeMapping.MapJournalType(oResult.JournalType));
                        jItem.PortalId = oResult.PortalId;
                        jItem.ProfileId = userid;
                        jItem.UserId = userid;
                        // Non-group entries keep SocialGroupId -1; for group entries the value
                        // comes from GetGroupId and also names the Groups/ folder that receives
                        // copied files.
                        jItem.SocialGroupId = -1;
                        if (oResult.GroupId > 0) jItem.SocialGroupId = objGroup.GetGroupId(oResult.GroupId);
                        jItem.AccessKey = oResult.AccessKey;
                        jItem.Summary = oResult.Summary;

                        jItem.Title = oResult.Subject;
                        jItem.DateCreated = oResult.DateCreated;
                        jItem.JournalTypeId = jInfo.JournalTypeId;

                        // The source journal id, prefixed with AS, is kept as the object key, so
                        // entry 314 becomes AS314.
                        jItem.ObjectKey = "AS" + oResult.JournalId.ToString();

                        // Each type-specific block is guarded separately. If one throws, for
                        // example on an entry with no data items, the fields set so far are kept
                        // and the entry is still saved below.
                        try
                        {
                            if (jInfo.JournalType == "link")
                            {
                                //Url
                                jItem.ItemData = new ItemData();
                                // Only the first data item is read: its Summary replaces the entry
                                // summary and its Body becomes the link description, while the
                                // journal body is cleared.
                                jItem.ItemData.Title = oResult.JournalDataItems[0].Title;
                                jItem.ItemData.Url = oResult.JournalDataItems[0].Url;
                                jItem.Body = null;
                                jItem.Summary = oResult.JournalDataItems[0].Summary;
                                jItem.ItemData.Description = oResult.JournalDataItems[0].Body;

                                if (oResult.JournalDataItems[0].ImgUrl != null)
                                {
                                    var sFolder = "";
                                    if (oResult.GroupId > 0)
                                    {
                                        sFolder = PathUtils.Instance.MapPath(string.Format("~/Portals/{0}/activesocial/groups/{1}/gallery", this.PortalSettings.PortalId, oResult.GroupId));
                                    }
                                    else
                                    {
                                        sFolder = PathUtils.Instance.MapPath(string.Format("~/Portals/{0}/activesocial/profiles/{1}/gallery", this.PortalSettings.PortalId, oResult.UserId));
                                    }

                                    // Only group entries get their link image copied; for a
                                    // profile entry ImageUrl stays unset.
                                    if (oResult.GroupId > 0)
                                        if (File.Exists(sFolder + "\\" + oResult.JournalDataItems[0].ImgUrl))
                                        {
                                            var linkPath = sFolder + "\\" + oResult.JournalDataItems[0].ImgUrl;
                                            // The folder name is Groups/ plus the SocialGroupId
                                            // set above, and the folder is created on first use;
                                            // the file and photo branches use the same folder.
                                            IFolderInfo folder = folderManager.GetFolder(this.PortalSettings.PortalId, "Groups/" + jItem.SocialGroupId);
                                            if (folder == null)
                                            {
                                                folder = folderManager.AddFolder(this.PortalSettings.PortalId, "Groups/" + jItem.SocialGroupId);
                                            }
                                            if (folder != null)
                                            {
                                                var fileName = Path.GetFileName(linkPath);
                                                try
                                                {
                                                    using var fileStream = File.Open(linkPath, FileMode.Open);
                                                    var file = fileManager.AddFile(folder, fileName, fileStream);
                                                    var rawUrl = "fileid=" + file.FileId;
                                                    // The image is exposed through LinkClick.aspx, with
                                                    // the file id encrypted as a file ticket instead of
                                                    // a direct path; a copy failure leaves ImageUrl
                                                    // unset but keeps the rest of the link data.
                                                    jItem.ItemData.ImageUrl = string.Format("{0}/LinkClick.aspx?fileticket={1}", Globals.ApplicationPath, UrlUtils.EncryptParameter(UrlUtils.GetParameterValue(rawUrl)));
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                }
                            }
                        }
                        catch
                        {
                        }
                        #region "File"
                        try
                        {
                            // For file entries the data item's Title is both the displayed title
                            // and the file name looked up in the group's files folder; as with
                            // link images, only group entries are copied.
                            if (jInfo.JournalType == "file")
                            {
                                //Url
                                jItem.ItemData = new ItemData();
                                jItem.ItemData.Title = oResult.JournalDataItems[0].Title;
                                jItem.Body = null;
                                jItem.Summary = oResult.JournalDataItems[0].Summary;
                                var sFolder = "";
                                if (oResult.GroupId > 0)
                                {
                                    sFolder = PathUtils.Instance.MapPath(string.Format("~/Portals/{0}/activesocial/groups/{1}/files", this.PortalSettings.PortalId, oResult.GroupId));
                                }
                                else
                                {
                                    sFolder = PathUtils.Instance.MapPath(string.Format("~/Portals/{0}/activesocial/profiles/{1}/files", this.PortalSettings.PortalId, oResult.UserId));
                                }

                                if (oResult.GroupId > 0)
                                    if (File.Exists(sFolder + "\\" + oResult.JournalDataItems[0].Title))
                                    {
                                        var linkPath = sFolder + "\\" + oResult.JournalDataItems[0].Title;
                                        IFolderInfo folder = folderManager.GetFolder(this.PortalSettings.PortalId, "Groups/" + jItem.SocialGroupId);
                                        if (folder == null)
                                        {
                                            folder = folderManager.AddFolder(this.PortalSettings.PortalId, "Groups/" + jItem.SocialGroupId);
                                        }
                                        if (folder != null)
                                        {
                                            var fileName = Path.GetFileName(linkPath);
                                            // The stream is disposed when this block ends. An open
                                            // or upload failure here is caught by the outer
                                            // handler, so the URL and icon steps are skipped as
                                            // well.
                                            using var fileStream = File.Open(linkPath, FileMode.Open);
                                            var file = fileManager.AddFile(folder, fileName, fileStream);
                                            var rawUrl = "fileid=" + file.FileId;
                                            // The download URL uses the same encrypted LinkClick
                                            // ticket form as link images.
                                            jItem.ItemData.Url = string.Format("{0}/LinkClick.aspx?fileticket={1}", Globals.ApplicationPath, UrlUtils.EncryptParameter(UrlUtils.GetParameterValue(rawUrl)));

                                            // This will set the to the icon based on the local file extension of where we are coming from
                                            var imageUrl = IconController.IconURL("Ext" + file.Extension, "32x32");
                                            // The icon named Ext plus the copied file's extension
                                            // is tried first at 32x32, and the generic File icon
                                            // is used when no icon file exists at that mapped
                                            // path.
                                            if (!File.Exists(PathUtils.Instance.MapPath(imageUrl)))
                                            {
                                                // If the icon doesn't exist for this type of filem then use this blank File icon. (IF you uploaded docx, dotx, ppt, or other office file types, you will get a non existant icon & get an ugly box icon instead)
                                                imageUrl = IconController.IconURL("File", "32x32");
                                            }
                                            if (!string.IsNullOrEmpty(imageUrl))
                                            {
                                                jItem.ItemData.ImageUrl = imageUrl;
                                            }
                                        }
                                    }
                            }
                        }
                        catch
                        {
                        }
                        #endregion
                        #region "photo"
                        try
                        {
                            if (jInfo.JournalType == "photo")
                            {
                                //Url
                                jItem.ItemData = new ItemData();
                                jItem.ItemData.Title = oResult.JournalDataItems[0].Title;
                                jItem.Body = null;
                                jItem.Summary = oResult.JournalDataItems[0].Summary;
                                // ImgUrl is mapped to a physical path and lg\ plus the title is
                                // appended directly, so the mapped path must end in a separator.
                                // For a path ending in gallery\ and the title a.jpg, the file read
                                // is gallery\lg\a.jpg.
                                var sFile = PathUtils.Instance.MapPath(oResult.JournalDataItems[0].ImgUrl);
                                if (oResult.GroupId > 0)
                                    if (File.Exists(sFile + "lg\\" + oResult.JournalDataItems[0].Title))
                                    {
                                        var linkPath = sFile + "lg\\" + oResult.JournalDataItems[0].Title;
                                        IFolderInfo folder = folderManager.GetFolder(this.PortalSettings.PortalId, "Groups/" + jItem.SocialGroupId);
                                        if (folder == null)
                                        {
                                            folder = folderManager.AddFolder(this.PortalSettings.PortalId, "Groups/" + jItem.SocialGroupId);
                                        }
                                        if (folder != null)
                                        {
                                            var fileName = Path.GetFileName(linkPath);
                                            try
                                            {
                                                using var fileStream = File.Open(linkPath, FileMode.Open);
                                                var file = fileManager.AddFile(folder, fileName, fileStream);
                                                var rawUrl = "fileid=" + file.FileId;
                                                // Url opens the file through an encrypted LinkClick
                                                // ticket, while ImageUrl points straight at the
                                                // file's own URL; failures are swallowed and leave
                                                // both unset.
                                                jItem.ItemData.Url = string.Format("{0}/LinkClick.aspx?fileticket={1}", Globals.ApplicationPath, UrlUtils.EncryptParameter(UrlUtils.GetParameterValue(rawUrl)));
                                                jItem.ItemData.ImageUrl = FileManager.Instance.GetUrl(file);
                                            }
                                            catch { }
                                        }
                                    }
                            }
                        }
                        catch
                        {
                        }
                        #endregion "photo"
                        // Save to the Journal
                        try
                        {
                            // A save failure records the source id and message, then skips this
                            // entry's date update and comment move.
                            JournalController.Instance.SaveJournalItem(jItem, 1);
                        }
                        catch (Exception exc)
                        {
                            sOut += "Journal " + oResult.JournalId + ": " + exc.Message + " ";
                            continue;
                        }
                        // Runs only after a successful save and is not guarded, so an exception
                        // here ends the whole request; entries saved before it stay converted.
                        objJournal.UpdateJournalDates(oResult.JournalId, oResult.DateCreated);

                        try
                        {
                            // Comment moves are best effort; a failure is ignored and the loop
                            // goes on to the next entry.
                            objJournal.MoveComments(oResult.JournalId);
                        }
                        catch
                        {
                        }
                    }
                }
                while (Start > 0);
            }

            // The result field is named success even when it carries failure text, so callers must
            // treat a non-empty value as a list of per-entry errors.
            return Json(new { success = sOut });
        }


    }
}
