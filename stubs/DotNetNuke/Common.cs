// Stand-in for the host (DNN): paths, URLs, icons and the data provider, the members the module calls.
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using DotNetNuke.ComponentModel;
using MySqlConnector;

namespace DotNetNuke.Common
{
    public static class Globals
    {
        public static string ApplicationPath = (HttpRuntime.AppDomainAppVirtualPath ?? "").TrimEnd('/');

        // The site's root folder; a host outside ASP.NET sets it.
        public static string ApplicationMapPath = HostingEnvironment.ApplicationPhysicalPath;
    }
}

namespace DotNetNuke.Common.Utilities
{
    public interface IPathUtils
    {
        string FormatFolderPath(string folderPath);
        string MapPath(string path);
    }

    public class PathUtils : ComponentBase<IPathUtils, PathUtils>, IPathUtils
    {
        public string FormatFolderPath(string folderPath)
        {
            return folderPath.EndsWith("/") ? folderPath : folderPath + "/";
        }

        public string MapPath(string path)
        {
            return Path.Combine(Globals.ApplicationMapPath, path.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));
        }
    }

    public static class Null
    {
        public static readonly DateTime NullDate = DateTime.MinValue;
    }

    public static class UrlUtils
    {
        public static string GetParameterValue(string parameter)
        {
            return parameter.Substring(parameter.IndexOf('=') + 1);
        }

        // The stand-in has no portal key: it encodes the value for a URL instead of encrypting it.
        public static string EncryptParameter(string value)
        {
            return HttpServerUtility.UrlTokenEncode(Encoding.UTF8.GetBytes(value));
        }
    }
}

namespace DotNetNuke.Entities.Icons
{
    public static class IconController
    {
        public static string IconURL(string key, string size)
        {
            return Common.Globals.ApplicationPath + "/Icons/" + key + "_" + size + ".png";
        }
    }
}

namespace DotNetNuke.Data
{
    // Runs "CALL name(@p0, @p1, ...)" on MariaDB with the connection string SiteSqlServer.
    public class DataProvider
    {
        static readonly DataProvider provider = new DataProvider();

        public static DataProvider Instance()
        {
            return provider;
        }

        MySqlCommand Command(string procedureName, object[] values)
        {
            var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["SiteSqlServer"].ConnectionString);
            // The procedure name is used exactly as given. DNN's SQL Server provider instead puts
            // its database owner and object qualifier in front of the name.
            var command = new MySqlCommand("CALL " + procedureName + "(" + string.Join(", ", values.Select((v, i) => "@p" + i)) + ")", connection);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i]);
            connection.Open();
            return command;
        }

        public IDataReader ExecuteReader(string procedureName, params object[] values)
        {
            return Command(procedureName, values).ExecuteReader(CommandBehavior.CloseConnection);
        }

        public void ExecuteNonQuery(string procedureName, params object[] values)
        {
            using (var command = Command(procedureName, values))
            using (command.Connection)
                command.ExecuteNonQuery();
        }

        public T ExecuteScalar<T>(string procedureName, params object[] values)
        {
            using (var command = Command(procedureName, values))
            using (command.Connection)
                return (T)Convert.ChangeType(command.ExecuteScalar(), typeof(T));
        }
    }
}
