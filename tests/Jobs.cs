/*
 * Tests the module end to end. Most tests seed MariaDB tables and files under the site root, then
 * run Example.exe under mono with a service path and Name=value arguments. They then check the
 * printed JSON and the rows and files the call left behind. The route and page tests call Program
 * inside the test process instead. All tests share one database and one site folder, so parallel
 * runs are turned off, and the static constructor deletes Portals/ once so that files from earlier
 * runs cannot satisfy a check.
 */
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
    /// <summary>
    /// Three levels above the test assembly's folder, then into site.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../site"));
    static readonly string Exe = Path.Combine(Root, "bin/Example.exe");

    static Jobs()
    {
        // Runs once before the first test touches Jobs, so each test run starts without copied or
        // seeded files.
        if (Directory.Exists(Path.Combine(Root, "Portals")))
            Directory.Delete(Path.Combine(Root, "Portals"), true);
    }

    static string Run(params string[] args)
    {
        // Arguments are joined with spaces and not quoted, so a value that contains a space would
        // split into two arguments. mono must be on the PATH.
        var start = new ProcessStartInfo("mono", Exe + " " + string.Join(" ", args)) { UseShellExecute = false, RedirectStandardOutput = true };
        // ReadToEnd waits until the process closes its output. The exit code is not checked, so a
        // failure shows up only as unexpected output.
        using (var process = Process.Start(start))
            return process.StandardOutput.ReadToEnd().Trim();
    }

    static DataTable Sql(string sql)
    {
        // Reads the connection string from Example.exe's own config, so the tests hit the same
        // database as the program they run.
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
        // Gives the first column of the first row, and throws when the query returns no rows.
        return Sql(sql).Rows[0][0];
    }

    /// <summary>
    /// Creates the folders as needed, then writes the file with its own relative path as its
    /// content, which is enough for the existence checks.
    /// </summary>
    static void Write(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, path)));
        File.WriteAllText(Path.Combine(Root, path), path);
    }

    [Fact]
    public void RoutesLeadToTheModulesControllers()
    {
        // Works in-process because touching Program runs its static constructor, which registers
        // the routes.
        var route = Program.Resolve("GroupService.ashx/ConvertGroup");
        Assert.Equal("GroupService", route.Values["controller"]);
        Assert.Equal("ConvertGroup", route.Values["action"]);
        Assert.Equal(new[] { "DotNetNuke.Modules.ActiveSocialMigrator" }, route.DataTokens["Namespaces"]);
    }

    [Fact]
    public void ViewAndSettingsRender()
    {
        // Besides the button labels, the page must carry the anti-forgery field and an edit link
        // with mid=1. It must also have no error div, which would mean a control had failed to
        // load.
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
        // REPLACE lets the test run again on the same database. Member 14 has status 0 and no
        // Users row; the role's users checked below are only owner 11 and members 12 and 13.
        Sql("REPLACE INTO Users VALUES (11, 0, 'Owner', NULL), (12, 0, 'A', NULL), (13, 0, 'B', NULL);"
            + "REPLACE INTO activesocial_Groups VALUES (5, 0, 'Walkers', 'About', 1, 11, 'City', 'Country', 'Region', 'Street', 'http://walk', 'gp_5.png'), (6, 0, 'Closed', '', 2, 11, '', '', '', '', '', NULL);"
            + "REPLACE INTO activesocial_GroupMembers VALUES (5, 12, 1), (5, 13, 1), (5, 14, 0)");
        // The icon sits where group 5's GroupIcon gp_5.png is expected under the old groups
        // folder.
        Write("Portals/0/activesocial/groups/_icons/gp_5.png");
        Assert.Equal("{\"success\":\"success\"}", Run("GroupService.ashx/ConvertGroup", "GroupId=5", "RoleGroupId=3"));
        // Group 6 is converted only so that its role can be compared below; its output is not
        // checked.
        Run("GroupService.ashx/ConvertGroup", "GroupId=6", "RoleGroupId=3");

        // The role is found through the group map written by the conversion.
        var role = Sql("SELECT r.* FROM Roles r JOIN ActiveSocialMigrator_GroupMap m ON m.RoleId = r.RoleID WHERE m.GroupId = 5").Rows[0];
        var id = role["RoleID"];
        // RoleGroupID 3 comes from the argument, and SecurityMode 1 and Status 1 are the stub
        // enums' SocialGroup and Approved.
        Assert.Equal(new object[] { "Walkers", "About", 3, 1, 1, true }, new[] { role["RoleName"], role["Description"], role["RoleGroupID"], role["SecurityMode"], role["Status"], role["IsPublic"] });
        // IconFile holds "FileID=" followed by the id of the icon's copy, which is added to the
        // Files table under the role's Groups folder.
        Assert.Equal("FileID=" + Value("SELECT FileID FROM Files WHERE FolderPath = 'Groups/" + id + "/' AND FileName = 'gp_5.png'"), role["IconFile"]);
        Assert.True(File.Exists(Path.Combine(Root, "Portals/0/Groups/" + id + "/gp_5.png")));
        // FIELD fixes the order of the setting names, so the joined string can be compared as a
        // whole.
        Assert.Equal("GroupCreatorName=Owner ReviewMembers=True City=City Country=Country Region=Region Street=Street WebSite=http://walk",
            string.Join(" ", Sql("SELECT CONCAT(SettingName, '=', SettingValue) FROM RoleSettings WHERE RoleID = " + id + " ORDER BY FIELD(SettingName, 'GroupCreatorName', 'ReviewMembers', 'City', 'Country', 'Region', 'Street', 'WebSite')").Rows.Cast<DataRow>().Select(r => r[0])));
        Assert.Equal("11:True 12:False 13:False", string.Join(" ", Sql("SELECT UserID, IsOwner FROM UserRoles WHERE RoleID = " + id + " ORDER BY UserID").Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1])));

        var closed = Sql("SELECT r.IsPublic, r.IconFile, s.SettingValue FROM Roles r JOIN ActiveSocialMigrator_GroupMap m ON m.RoleId = r.RoleID JOIN RoleSettings s ON s.RoleID = r.RoleID AND s.SettingName = 'ReviewMembers' WHERE m.GroupId = 6").Rows[0];
        // The closed group, with AccessType 2 and no icon, gets a role that is not public, has a
        // null IconFile and has ReviewMembers set to False.
        Assert.Equal(new object[] { false, DBNull.Value, "False" }, closed.ItemArray);
    }

    [Fact]
    public void ConvertJournalTakesEachEntryOnceOldestFirst()
    {
        // Seeds 42 posts from MariaDB's seq_1_to_42 table, dated one day apart from 2020-01-02.
        // Then come a link, a document and a photo in group 7, each with one item, and two
        // comments on entry 43, with group 7 mapped to role 99.
        Sql("INSERT INTO activesocial_Journal SELECT seq, 0, 11, 11, 0, 'post', 'k', CONCAT('Post ', seq), 'S', '2020-01-01' + INTERVAL seq DAY FROM seq_1_to_42;"
            + "INSERT INTO activesocial_Journal VALUES (43, 0, 11, 11, 7, 'link', 'k', 'Link', 'S', '2021-01-01'), (44, 0, 11, 11, 7, 'document', 'k', 'Doc', 'S', '2021-01-02'), (45, 0, 11, 11, 7, 'uploadphoto', 'k', 'Photo', 'S', '2021-01-03');"
            + "INSERT INTO activesocial_JournalItems (JournalId, Title, Url, Summary, Body, ImgUrl) VALUES (43, 'Site', 'http://site', 'S', 'B', 'pic.png'), (44, 'doc.pdf', '', 'S', '', NULL), (45, 'photo.jpg', '', 'S', '', 'Portals/0/activesocial/groups/7/photos/');"
            + "INSERT INTO activesocial_JournalComments (JournalId, UserId, Comment, DateCreated) VALUES (43, 12, 'a', NOW()), (43, 13, 'b', NOW());"
            + "REPLACE INTO ActiveSocialMigrator_GroupMap VALUES (7, 99)");
        Write("Portals/0/activesocial/groups/7/gallery/pic.png");
        Write("Portals/0/activesocial/groups/7/files/doc.pdf");
        Write("Portals/0/activesocial/groups/7/photos/lg/photo.jpg");
        // This job reports success as an empty string.
        Assert.Equal("{\"success\":\"\"}", Run("JournalService.ashx/ConvertJournal"));

        // The result must be one row with 45 items, 45 distinct keys (so each entry was taken
        // once), 45 matching dates, and the same key order by JournalID as by original date (so
        // oldest first). In MariaDB, SUM of comparisons gives a decimal and COUNT gives a long.
        Assert.Equal(new object[] { 45L, 45L, 45m, 1 }, Sql("SELECT COUNT(*), COUNT(DISTINCT j.ObjectKey), SUM(j.DateCreated = a.DateCreated), GROUP_CONCAT(j.ObjectKey ORDER BY j.JournalID) = GROUP_CONCAT(j.ObjectKey ORDER BY a.DateCreated)"
            + " FROM Journal j JOIN activesocial_Journal a ON j.ObjectKey = CONCAT('AS', a.JournalId)").Rows[0].ItemArray);
        var items = Sql("SELECT t.JournalType, j.GroupID, j.ItemData FROM Journal j JOIN JournalTypes t USING (JournalTypeID) WHERE j.ObjectKey IN ('AS43', 'AS44', 'AS45') ORDER BY j.ObjectKey").Rows;
        // Items are ordered by key AS43, AS44, AS45, and their types come out as link, file and
        // photo, all in group 99 through the map.
        Assert.Equal("link 99 file 99 photo 99", string.Join(" ", items.Cast<DataRow>().Select(r => r[0] + " " + r[1])));
        // The link's image is copied and linked through LinkClick.aspx; the '?' is escaped because
        // Matches takes a regular expression.
        Assert.Matches("\"Url\":\"http://site\",\"Description\":\"B\",\"ImageUrl\":\"/LinkClick.aspx\\?fileticket=", (string)items[0][2]);
        // The document's URL goes through LinkClick.aspx, and its image is the 32x32 file icon.
        Assert.Matches("\"Url\":\"/LinkClick.aspx\\?fileticket=.*\"ImageUrl\":\"/Icons/File_32x32.png\"", (string)items[1][2]);
        // The photo is linked directly at its copy in the role's Groups folder.
        Assert.Contains("\"ImageUrl\":\"/Portals/0/Groups/99/photo.jpg\"", (string)items[2][2]);
        // Each of the three source files is copied into Portals/0/Groups/99.
        Assert.All(new[] { "pic.png", "doc.pdf", "photo.jpg" }, f => Assert.True(File.Exists(Path.Combine(Root, "Portals/0/Groups/99", f))));
        // Both comments on entry 43 are moved to its new journal item.
        Assert.Equal(2L, Value("SELECT COUNT(*) FROM JournalComments c JOIN Journal j USING (JournalID) WHERE j.ObjectKey = 'AS43'"));
    }

    [Fact]
    public void MoveProfilePicsMakesProfilePhotos()
    {
        // Runs before any profile icons exist, so this message is the expected result.
        Assert.Equal("{\"success\":\"No profile pictures found.\"}", Run("ProfilesService.ashx/MoveProfilePics"));
        Sql("REPLACE INTO Users VALUES (21, 0, 'C', NULL), (22, 0, 'D', NULL)");
        // pp_22_32.png is a sized variant and user 29 has no Users row, so neither may become a
        // photo.
        foreach (var name in new[] { "pp_21.png", "pp_22.png", "pp_22_32.png", "pp_29.png" })
            Write("Portals/0/activesocial/profiles/_icons/" + name);
        Assert.Equal("{\"success\":\"success\"}", Run("ProfilesService.ashx/MoveProfilePics"));
        // Each user's Photo holds the FileID of a file copied into that user's own Users/{id}/
        // folder.
        Assert.Equal("21:pp_21.png 22:pp_22.png", string.Join(" ", Sql("SELECT u.UserID, f.FileName FROM Users u JOIN Files f ON f.FileID = u.Photo AND f.FolderPath = CONCAT('Users/', u.UserID, '/') ORDER BY u.UserID").Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1])));
        Assert.True(File.Exists(Path.Combine(Root, "Portals/0/Users/22/pp_22.png")));
    }

    [Fact]
    public void MoveFriendsMakesFriendRelationships()
    {
        Sql("REPLACE INTO activesocial_Friends VALUES (31, 32), (31, 33)");
        Assert.Equal("{\"success\":\"success\"}", Run("ProfilesService.ashx/MoveFriends"));
        // Both friendships of user 31 become rows with RelationshipID 1 and Status 2, joined into
        // one string by GROUP_CONCAT's comma.
        Assert.Equal("32 1 2,33 1 2", Value("SELECT GROUP_CONCAT(RelatedUserID, ' ', RelationshipID, ' ', Status ORDER BY RelatedUserID) FROM UserRelationships WHERE UserID = 31"));
    }
}
