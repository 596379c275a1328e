// Stand-in for the host (DNN): roles, role settings and user roles, kept in its tables (DotNetNuke.sql).
using System;
using System.Collections.Generic;
using DotNetNuke.ComponentModel;
using DotNetNuke.Data;

namespace DotNetNuke.Security.Roles
{
    public enum RoleStatus
    {
        Approved = 1
    }

    public enum SecurityMode
    {
        SocialGroup = 1
    }

    public class RoleInfo
    {
        public int PortalID { get; set; }
        public int RoleID { get; set; } = -1;
        public string RoleName { get; set; }
        public string Description { get; set; }
        public int RoleGroupID { get; set; }
        public SecurityMode SecurityMode { get; set; }
        public RoleStatus Status { get; set; }
        public bool IsPublic { get; set; }
        public string IconFile { get; set; }
        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();
    }

    public class RoleController
    {
        public int AddRole(RoleInfo role)
        {
            return DataProvider.Instance().ExecuteScalar<int>("SaveRole", role.RoleID, role.PortalID, role.RoleName, role.Description, role.RoleGroupID, (int)role.SecurityMode, (int)role.Status, role.IsPublic, role.IconFile);
        }

        public void UpdateRole(RoleInfo role)
        {
            AddRole(role);
        }

        public void AddUserRole(int portalId, int userId, int roleId, RoleStatus status, bool isOwner, DateTime effectiveDate, DateTime expiryDate)
        {
            // Drops effectiveDate and expiryDate, which DNN stores on the user role.
            DataProvider.Instance().ExecuteNonQuery("AddUserRole", userId, roleId, (int)status, isOwner);
        }
    }
}

namespace DotNetNuke.Security.Roles.Internal
{
    public class TestableRoleController : ComponentBase<TestableRoleController, TestableRoleController>
    {
        public void UpdateRoleSettings(RoleInfo role, bool clearCache)
        {
            foreach (var setting in role.Settings)
                DataProvider.Instance().ExecuteNonQuery("UpdateRoleSetting", role.RoleID, setting.Key, setting.Value);
        }
    }
}
