// Stand-in for the host (DNN): folders on disk under Portals/{portal}/, files there with their ids in its Files table.
using System.IO;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.ComponentModel;
using DotNetNuke.Data;
using DotNetNuke.Entities.Users;

namespace DotNetNuke.Services.FileSystem
{
    public interface IFolderInfo
    {
        int PortalID { get; }
        string FolderPath { get; }
    }

    public interface IFileInfo
    {
        int FileId { get; }
        string Extension { get; }
        string RelativePath { get; }
    }

    class FolderInfo : IFolderInfo
    {
        public int PortalID { get; set; }
        public string FolderPath { get; set; }
    }

    class FileInfo : IFileInfo
    {
        public int FileId { get; set; }
        public string Extension { get; set; }
        public string RelativePath { get; set; }
    }

    public interface IFolderManager
    {
        IFolderInfo GetFolder(int portalId, string folderPath);
        IFolderInfo AddFolder(int portalId, string folderPath);
        IFolderInfo GetUserFolder(UserInfo user);
    }

    public class FolderManager : ComponentBase<IFolderManager, FolderManager>, IFolderManager
    {
        internal static string PhysicalPath(int portalId, string folderPath)
        {
            return PathUtils.Instance.MapPath("Portals/" + portalId + "/" + folderPath);
        }

        public IFolderInfo GetFolder(int portalId, string folderPath)
        {
            folderPath = PathUtils.Instance.FormatFolderPath(folderPath);
            // This checks only the disk, not a folders table as DNN does, and gives null when the
            // directory is missing.
            return Directory.Exists(PhysicalPath(portalId, folderPath)) ? new FolderInfo { PortalID = portalId, FolderPath = folderPath } : null;
        }

        public IFolderInfo AddFolder(int portalId, string folderPath)
        {
            Directory.CreateDirectory(PhysicalPath(portalId, folderPath));
            return GetFolder(portalId, folderPath);
        }

        public IFolderInfo GetUserFolder(UserInfo user)
        {
            return AddFolder(user.PortalID, "Users/" + user.UserID);
        }
    }

    public interface IFileManager
    {
        IFileInfo AddFile(IFolderInfo folder, string fileName, Stream fileContent);
        IFileInfo AddFile(IFolderInfo folder, string fileName, Stream fileContent, bool overwrite);
        string GetUrl(IFileInfo file);
    }

    public class FileManager : ComponentBase<IFileManager, FileManager>, IFileManager
    {
        public IFileInfo AddFile(IFolderInfo folder, string fileName, Stream fileContent)
        {
            return AddFile(folder, fileName, fileContent, false);
        }

        public IFileInfo AddFile(IFolderInfo folder, string fileName, Stream fileContent, bool overwrite)
        {
            var path = Path.Combine(FolderManager.PhysicalPath(folder.PortalID, folder.FolderPath), fileName);
            if (File.Exists(path) && !overwrite)
                throw new IOException("The file exists: " + path);
            using (var file = File.Create(path))
                fileContent.CopyTo(file);
            return new FileInfo
            {
                FileId = DataProvider.Instance().ExecuteScalar<int>("AddFile", folder.PortalID, folder.FolderPath, fileName),
                Extension = Path.GetExtension(fileName).TrimStart('.'),
                RelativePath = "Portals/" + folder.PortalID + "/" + folder.FolderPath + fileName
            };
        }

        public string GetUrl(IFileInfo file)
        {
            return Globals.ApplicationPath + "/" + file.RelativePath;
        }
    }
}
