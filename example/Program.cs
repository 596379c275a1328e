// The host's part: starts the module as DNN does (its service routes), dispatches a service call to its controller,
// or hosts ASP.NET in-process to render Default.aspx with the module's controls.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Script.Serialization;
using System.Web.UI;
using DotNetNuke.Common;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Modules.ActiveSocialMigrator.Services;
using DotNetNuke.Web.Services;

namespace Example
{
    public class Program
    {
        /// <summary>
        /// Registers the module's service routes in RouteTable.Routes once. As a static
        /// constructor, it runs before Main or any other first use of Program, so a test that only
        /// calls Resolve still finds the routes.
        /// </summary>
        static Program()
        {
            new ServiceRouteMapper().RegisterRoutes(new ServicesRoutingManager());
        }

        // Example.exe <path> [Name=value ...] | Example.exe Default.aspx
        public static void Main(string[] args)
        {
            // BaseDirectory is the bin folder that holds the exe. Trimming the final slash makes
            // GetDirectoryName return its parent, the site root, so "/x/site/bin/" gives
            // "/x/site".
            var siteRoot = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            // Globals.ApplicationMapPath defaults to HostingEnvironment.ApplicationPhysicalPath,
            // which is null outside ASP.NET. It must be set here, before any path is mapped under
            // the site root.
            Globals.ApplicationMapPath = siteRoot;
            // With no arguments, args[0] throws. Any first argument other than Default.aspx is
            // taken as a service path, and the rest are taken as Name=value pairs.
            Console.WriteLine(args[0] == "Default.aspx" ? Render(siteRoot) : Invoke(args[0], args.Skip(1).ToArray()));
        }

        /// <summary>
        /// Matches a path below the module's API folder against the registered routes and gives
        /// null when none matches. For example, "GroupService.ashx/ConvertGroup" yields controller
        /// GroupService and action ConvertGroup.
        /// </summary>
        public static RouteData Resolve(string path)
        {
            return RouteTable.Routes.GetRouteData(new Context("~/DesktopModules/ActiveSocialMigrator/API/" + path));
        }

        // Creates the routed controller with the portal's settings, binds Name=value pairs to the action's parameters and returns its JSON.
        public static string Invoke(string path, params string[] args)
        {
            var route = Resolve(path);
            var namespaces = (string[])route.DataTokens["Namespaces"];
            // Searches the module's assembly for a type named after the route's controller plus
            // "Controller" that sits in one of the route's namespaces. Single throws when no type,
            // or more than one, matches.
            var type = typeof(ServiceRouteMapper).Assembly.GetTypes().Single(t => t.Name == route.Values["controller"] + "Controller" && namespaces.Any(n => t.Namespace.StartsWith(n)));
            var controller = (DnnController)Activator.CreateInstance(type);
            // Every call runs as portal 0, with the user taken from the UserId app setting.
            // int.Parse throws if that setting is missing.
            controller.PortalSettings = new PortalSettings { PortalId = 0, HomeDirectory = "Portals/0/", UserId = int.Parse(ConfigurationManager.AppSettings["UserId"]) };
            // Splits on the first '=' only, so "Url=a=b" gives the name Url and the value "a=b".
            // An argument without '=' throws, and so does a name repeated in any letter case.
            var values = args.Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a[1], StringComparer.OrdinalIgnoreCase);
            // An overloaded action name makes this throw, and an unknown name gives null.
            var action = type.GetMethod((string)route.Values["action"]);
            // Each given value is converted to its parameter's type, so "5" becomes 5 for an int.
            // A parameter that was left out gets null, which reflection passes as the type's
            // default, 0 for an int.
            var parameters = action.GetParameters().Select(p => values.ContainsKey(p.Name) ? Convert.ChangeType(values[p.Name], p.ParameterType) : null);
            // The action must return a JsonResult. Only its Data is serialized, for example
            // {"success":"success"}.
            var result = (JsonResult)action.Invoke(controller, parameters.ToArray());
            return new JavaScriptSerializer().Serialize(result.Data);
        }

        public static string Render(string siteRoot)
        {
            // Creates a separate ASP.NET app domain rooted at siteRoot with the virtual path "/",
            // and returns a proxy to a Host running inside it.
            return ((Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", siteRoot)).Render("Default.aspx");
        }
    }

    /// <summary>
    /// Derives from MarshalByRefObject so that Render is called through the proxy, across the app
    /// domain boundary.
    /// </summary>
    public class Host : MarshalByRefObject
    {
        public string Render(string page)
        {
            var writer = new StringWriter();
            // Runs the request with an empty query string and writes the response into writer.
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, "", writer));
            return writer.ToString();
        }
    }

    // The page DNN builds around a module: View with its action menu, then Settings as the settings page loads and saves it.
    public class DefaultPage : Page
    {
        /// <summary>
        /// Loaded in OnInit and used in OnLoad, which comes later in the page life cycle.
        /// </summary>
        ModuleSettingsBase settings;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            var view = (PortalModuleBase)LoadControl("~/DesktopModules/ActiveSocialMigrator/View.ascx");
            // A fixed module id of 1, which appears as mid=1 in the module's edit URL.
            view.ModuleId = 1;
            Form.Controls.Add(view);
            // The view must implement IActionable, or this cast throws. Each of its actions is
            // rendered as a plain link with its URL and title.
            foreach (ModuleAction action in ((IActionable)view).ModuleActions)
                Form.Controls.Add(new LiteralControl(string.Format("<a href=\"{0}\">{1}</a>", action.Url, action.Title)));
            settings = (ModuleSettingsBase)LoadControl("~/DesktopModules/ActiveSocialMigrator/Settings.ascx");
            Form.Controls.Add(settings);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Both calls run on every request, on the first load and on postbacks alike.
            settings.LoadSettings();
            settings.UpdateSettings();
        }
    }

    /// <summary>
    /// Just enough of an HTTP context for route matching. Only Request is overridden; every other
    /// member keeps HttpContextBase's behaviour of throwing NotImplementedException.
    /// </summary>
    class Context : HttpContextBase
    {
        readonly HttpRequestBase request;

        public Context(string path)
        {
            request = new Request(path);
        }

        public override HttpRequestBase Request
        {
            get { return request; }
        }
    }

    /// <summary>
    /// Route matching reads AppRelativeCurrentExecutionFilePath and PathInfo, so both are supplied.
    /// The empty PathInfo leaves the path exactly as it was passed in.
    /// </summary>
    class Request : HttpRequestBase
    {
        readonly string path;

        public Request(string path)
        {
            this.path = path;
        }

        public override string AppRelativeCurrentExecutionFilePath
        {
            get { return path; }
        }

        public override string PathInfo
        {
            get { return ""; }
        }
    }
}
