/*
 * Settings control for the module; its load and save hooks store no values and pass any exception
 * to the platform's module-load exception handler.
 */
using System;
using System.Xml.XPath;

using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using DotNetNuke.Services.FileSystem;
using DotNetNuke.Common.Utilities;
using System.Xml.Serialization;

namespace DotNetNuke.Modules.ActiveSocialMigrator
{
    /// <summary>
    /// Empty base shared by the module's settings controls; it adds nothing to the platform's
    /// module settings behaviour.
    /// </summary>
    public class ActiveSocialMigratorSettingsBase : ModuleSettingsBase
    {
    }

    public class Settings : ActiveSocialMigratorSettingsBase
    {
        #region Base Method Implementations

        public override void LoadSettings()
        {
            try
            {
                // Limits loading to the first request, so values edited on the form are not
                // reloaded over on postback.
                if (Page.IsPostBack == false)
                {
                    //Load Module Settings
                }
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        public override void UpdateSettings()
        {
            try
            {
                var controller = new ModuleController();
            }
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion
    }
}
