<%@ Control Language="C#" Inherits="DotNetNuke.Modules.ActiveSocialMigrator.Settings" %>
