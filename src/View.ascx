<%@ Control Language="C#" Inherits="DotNetNuke.Modules.ActiveSocialMigrator.View" %>
<div>
    <label>Group Id <input type="text" name="GroupId" /></label>
    <label>Role Group Id <input type="text" name="RoleGroupId" /></label>
    <input type="button" value="Convert Group" onclick="asmPost(this, 'GroupService.ashx/ConvertGroup', true)" />
    <input type="button" value="Convert Journal" onclick="asmPost(this, 'JournalService.ashx/ConvertJournal')" />
    <input type="button" value="Move Profile Pictures" onclick="asmPost(this, 'ProfilesService.ashx/MoveProfilePics')" />
    <input type="button" value="Move Friends" onclick="asmPost(this, 'ProfilesService.ashx/MoveFriends')" />
    <pre class="asmResult"></pre>
</div>
<script type="text/javascript">
    function asmPost(button, path, group) {
        var root = button.parentNode, request = new XMLHttpRequest();
        var data = '__RequestVerificationToken=' + encodeURIComponent(document.querySelector('[name=__RequestVerificationToken]').value);
        if (group) {
            data += '&GroupId=' + root.querySelector('[name=GroupId]').value + '&RoleGroupId=' + root.querySelector('[name=RoleGroupId]').value;
        }
        request.open('POST', '<%= ResolveUrl("~/DesktopModules/ActiveSocialMigrator/API/") %>' + path);
        request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
        request.setRequestHeader('ModuleId', '<%= ModuleId %>');
        request.onload = function () { root.querySelector('.asmResult').textContent = request.responseText; };
        request.send(data);
    }
</script>
