<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.manager.home" %>
<%@ Register TagPrefix="resin" TagName="header" Src="../header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="../footer.ascx" %>
<html>
<head><title>Resin - Data Manager</title></head>
<body>
<resin:header runat="server" />
<h2>Data Manager</h2>
<ul>
  <li><a href="../Locations.aspx">Locations and their inventory</a></li>
  <li><a href="../Users.aspx">Users of your organization</a></li>
</ul>
<resin:footer runat="server" />
</body>
</html>
