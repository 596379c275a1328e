/*
 * Gives the module's controls a common base: a PortalModuleBase that adds no members.
 */
using DotNetNuke.Entities.Modules;

namespace DotNetNuke.Modules.ActiveSocialMigrator
{
    public class ActiveSocialMigratorModuleBase : PortalModuleBase
    {
    }
}
