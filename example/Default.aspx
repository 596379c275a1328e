<%@ Page Language="C#" Inherits="Example.DefaultPage" %>
<html>
<body>
<form runat="server"></form>
</body>
</html>
