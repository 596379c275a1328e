// Stand-in for the host (DNN): its services framework, portal settings and component model, the members the module calls.
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.UI;
using DotNetNuke.ComponentModel;
using DotNetNuke.Entities.Portals;

namespace DotNetNuke.ComponentModel
{
    public abstract class ComponentBase<TContract, TType> where TType : class, TContract, new()
    {
        public static TContract Instance { get; } = new TType();
    }
}

namespace DotNetNuke.Entities.Portals
{
    public class PortalSettings
    {
        public int PortalId { get; set; }
        public string HomeDirectory { get; set; }
        public int UserId { get; set; }
    }
}

namespace DotNetNuke.Web.Services
{
    // The host sets the current portal's settings when it creates the controller.
    public abstract class DnnController : Controller
    {
        public PortalSettings PortalSettings { get; set; }

        // Hides Controller's File(...) results: in the module's controllers File.Exists and File.Open are System.IO.File's.
        protected new static class File
        {
            public static bool Exists(string path)
            {
                return System.IO.File.Exists(path);
            }

            public static FileStream Open(string path, FileMode mode)
            {
                return System.IO.File.Open(path, mode);
            }
        }
    }

    // Sign-in is not rebuilt: the attribute only marks the controllers and the roles the host would let in.
    public class DnnAuthorizeAttribute : Attribute
    {
        public string StaticRoles { get; set; }
    }

    public interface IMapRoute
    {
        void MapRoute(string moduleFolderName, string url, string[] namespaces);
    }

    public interface IServiceRouteMapper
    {
        void RegisterRoutes(IMapRoute mapRouteManager);
    }

    // The host's route manager: each module's service routes go under DesktopModules/{folder}/API/.
    public class ServicesRoutingManager : IMapRoute
    {
        public void MapRoute(string moduleFolderName, string url, string[] namespaces)
        {
            RouteTable.Routes.MapRoute(moduleFolderName + "-" + url, "DesktopModules/" + moduleFolderName + "/API/" + url, null, namespaces);
        }
    }
}

namespace DotNetNuke.Framework
{
    public class ServicesFramework : ComponentBase<ServicesFramework, ServicesFramework>
    {
        // Puts MVC's anti-forgery token (field and cookie) on the current page for the module's AJAX posts.
        public void RequestAjaxAntiForgerySupport()
        {
            var context = new HttpContextWrapper(HttpContext.Current);
            var token = new HtmlHelper(new ViewContext { HttpContext = context }, new ViewPage()).AntiForgeryToken();
            ((Page)HttpContext.Current.Handler).ClientScript.RegisterClientScriptBlock(typeof(ServicesFramework), "AntiForgery", token.ToString(), false);
        }
    }
}
