// Stand-in for the host (DNN): module controls, their actions, localization and error display, the members the module calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Xml.Linq;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Security;

namespace DotNetNuke.Security
{
    public enum SecurityAccessLevel
    {
        Edit
    }
}

namespace DotNetNuke.Entities.Modules
{
    public class PortalModuleBase : UserControl
    {
        int actionId;

        public int ModuleId { get; set; }

        public string LocalResourceFile
        {
            get { return TemplateSourceDirectory + "/App_LocalResources/" + Path.GetFileName(AppRelativeVirtualPath); }
        }

        public int GetNextActionID()
        {
            return ++actionId;
        }

        public string EditUrl()
        {
            return Globals.ApplicationPath + "/Default.aspx?mid=" + ModuleId + "&ctl=Edit";
        }
    }

    public class ModuleSettingsBase : PortalModuleBase
    {
        public virtual void LoadSettings()
        {
        }

        public virtual void UpdateSettings()
        {
        }
    }

    public class ModuleController
    {
    }

    public interface IActionable
    {
        ModuleActionCollection ModuleActions { get; }
    }
}

namespace DotNetNuke.Entities.Modules.Actions
{
    public class ModuleAction
    {
        public string Title { get; set; }
        public string Url { get; set; }
    }

    public class ModuleActionCollection : List<ModuleAction>
    {
        public void Add(int id, string title, string cmdName, string cmdArg, string icon, string url, bool useActionEvent, SecurityAccessLevel secure, bool visible, bool newWindow)
        {
            // Keeps only the title and the URL. DNN's ModuleAction also keeps the id, command,
            // icon, security level and visibility passed here.
            Add(new ModuleAction { Title = title, Url = url });
        }
    }
}

namespace DotNetNuke.Services.Exceptions
{
    public static class Exceptions
    {
        // Shows the error in place of the module's content.
        public static void ProcessModuleLoadException(Control ctrl, Exception exc)
        {
            ctrl.Controls.Add(new LiteralControl("<div class=\"error\">" + HttpUtility.HtmlEncode(exc.Message) + "</div>"));
        }
    }
}

namespace DotNetNuke.Services.Localization
{
    public class Localization
    {
        // The value of "{key}.Text" in the resource file ({resourceFile}.resx).
        public static string GetString(string key, string resourceFile)
        {
            var name = key.Contains(".") ? key : key + ".Text";
            var data = XDocument.Load(PathUtils.Instance.MapPath(resourceFile + ".resx")).Root.Elements("data").FirstOrDefault(d => (string)d.Attribute("name") == name);
            return data == null ? null : data.Element("value").Value;
        }
    }
}
