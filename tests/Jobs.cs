using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Example;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job through the example's start (Example.exe in the site root's bin/), on the MariaDB of .ci/run.
public class Jobs
{
    static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../site"));
    static readonly string Exe = Path.Combine(Root, "bin/Example.exe");

    static Jobs()
    {
        if (Directory.Exists(Path.Combine(Root, "Portals")))
            Directory.Delete(Path.Combine(Root, "Portals"), true);
    }

    static string Run(params string[] args)
    {
        var start = new ProcessStartInfo("mono", Exe + " " + string.Join(" ", args)) { UseShellExecute = false, RedirectStandardOutput = true };
        using (var process = Process.Start(start))
            return process.StandardOutput.ReadToEnd().Trim();
    }

    static DataTable Sql(string sql)
    {
        using (var connection = new MySqlConnection(ConfigurationManager.OpenExeConfiguration(Exe).ConnectionStrings.ConnectionStrings["SiteSqlServer"].ConnectionString))
        {
            connection.Open();
            var table = new DataTable();
            table.Load(new MySqlCommand(sql, connection).ExecuteReader());
            return table;
        }
    }

    static object Value(string sql)
    {
        return Sql(sql).Rows[0][0];
    }

    static void Write(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, path)));
        File.WriteAllText(Path.Combine(Root, path), path);
    }

    [Fact]
    public void RoutesLeadToTheModulesControllers()
    {
        var route = Program.Resolve("GroupService.ashx/ConvertGroup");
        Assert.Equal("GroupService", route.Values["controller"]);
        Assert.Equal("ConvertGroup", route.Values["action"]);
        Assert.Equal(new[] { "DotNetNuke.Modules.ActiveSocialMigrator" }, route.DataTokens["Namespaces"]);
    }

    [Fact]
    public void ViewAndSettingsRender()
    {
        var page = Program.Render(Root);
        Assert.Contains("value=\"Convert Group\"", page);
        Assert.Contains("value=\"Move Friends\"", page);
        Assert.Contains("name=\"__RequestVerificationToken\"", page);
        Assert.Contains("<a href=\"/Default.aspx?mid=1&ctl=Edit\">Edit Module</a>", page);
        Assert.DoesNotContain("class=\"error\"", page);
    }

    [Fact]
    public void ConvertGroupMakesItsRole()
    {
        Sql("REPLACE INTO Users VALUES (11, 0, 'Owner', NULL), (12, 0, 'A', NULL), (13, 0, 'B', NULL);"
            + "REPLACE INTO activesocial_Groups VALUES (5, 0, 'Walkers', 'About', 1, 11, 'City', 'Country', 'Region', 'Street', 'http://walk', 'gp_5.png'), (6, 0, 'Closed', '', 2, 11, '', '', '', '', '', NULL);"
            + "REPLACE INTO activesocial_GroupMembers VALUES (5, 12, 1), (5, 13, 1), (5, 14, 0)");
        Write("Portals/0/activesocial/groups/_icons/gp_5.png");
        Assert.Equal("{\"success\":\"success\"}", Run("GroupService.ashx/ConvertGroup", "GroupId=5", "RoleGroupId=3"));
        Run("GroupService.ashx/ConvertGroup", "GroupId=6", "RoleGroupId=3");

        var role = Sql("SELECT r.* FROM Roles r JOIN ActiveSocialMigrator_GroupMap m ON m.RoleId = r.RoleID WHERE m.GroupId = 5").Rows[0];
        var id = role["RoleID"];
        Assert.Equal(new object[] { "Walkers", "About", 3, 1, 1, true }, new[] { role["RoleName"], role["Description"], role["RoleGroupID"], role["SecurityMode"], role["Status"], role["IsPublic"] });
        Assert.Equal("FileID=" + Value("SELECT FileID FROM Files WHERE FolderPath = 'Groups/" + id + "/' AND FileName = 'gp_5.png'"), role["IconFile"]);
        Assert.True(File.Exists(Path.Combine(Root, "Portals/0/Groups/" + id + "/gp_5.png")));
        Assert.Equal("GroupCreatorName=Owner ReviewMembers=True City=City Country=Country Region=Region Street=Street WebSite=http://walk",
            string.Join(" ", Sql("SELECT CONCAT(SettingName, '=', SettingValue) FROM RoleSettings WHERE RoleID = " + id + " ORDER BY FIELD(SettingName, 'GroupCreatorName', 'ReviewMembers', 'City', 'Country', 'Region', 'Street', 'WebSite')").Rows.Cast<DataRow>().Select(r => r[0])));
        Assert.Equal("11:True 12:False 13:False", string.Join(" ", Sql("SELECT UserID, IsOwner FROM UserRoles WHERE RoleID = " + id + " ORDER BY UserID").Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1])));

        var closed = Sql("SELECT r.IsPublic, r.IconFile, s.SettingValue FROM Roles r JOIN ActiveSocialMigrator_GroupMap m ON m.RoleId = r.RoleID JOIN RoleSettings s ON s.RoleID = r.RoleID AND s.SettingName = 'ReviewMembers' WHERE m.GroupId = 6").Rows[0];
        Assert.Equal(new object[] { false, DBNull.Value, "False" }, closed.ItemArray);
    }
}
