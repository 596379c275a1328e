/*
 * Registers one route so each migrator controller is reached at {controller}.ashx/{action}.
 */
#region Usings


using DotNetNuke.Web.Services;

#endregion

namespace DotNetNuke.Modules.ActiveSocialMigrator.Services
{
    public class ServiceRouteMapper : IServiceRouteMapper
    {
        #region Public Methods

        public void RegisterRoutes(IMapRoute mapRouteManager)
        {
            // For example, GroupService.ashx/ConvertGroup resolves to
            // GroupServiceController.ConvertGroup.
            mapRouteManager.MapRoute("ActiveSocialMigrator", "{controller}.ashx/{action}", new[] { "DotNetNuke.Modules.ActiveSocialMigrator" });
        }

        #endregion
    }
}
