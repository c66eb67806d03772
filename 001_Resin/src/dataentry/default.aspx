<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.dataentry.home" %>
<%@ Register TagPrefix="resin" TagName="header" Src="../header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="../footer.ascx" %>
<html>
<head><title>Resin - Data Entry</title></head>
<body>
<resin:header runat="server" />
<h2>Data Entry</h2>
<ul>
  <li><a href="../Locations.aspx">Locations and their inventory</a></li>
</ul>
<resin:footer runat="server" />
</body>
</html>
