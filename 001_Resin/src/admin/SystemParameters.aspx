<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.admin.SystemParameters" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<html>
<head><title>Resin - System Parameters</title></head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2>System Parameters</h2>
<p>Emergency inventory: <asp:Button id="deleteEmergencyRecordsButton" runat="server" Text="Delete all emergency inventory" /></p>
<resin:footer runat="server" />
</form>
</body>
</html>
