<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.Access" %>
<%@ Register TagPrefix="resin" TagName="header" Src="../header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="../footer.ascx" %>
<html>
<head><title>Resin - Export to Access</title></head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2>Export to Access</h2>
<asp:Panel id="instructionsPanel" runat="server">
<p>The export copies the inventory data into a new Microsoft Access database. Click Export and
wait: the page lists the tables as they are copied and ends with a Download link to the
database. Exported files are deleted after five minutes.</p>
<asp:Button id="exportButton" runat="server" Text="Export" />
</asp:Panel>
<resin:footer runat="server" />
</form>
</body>
</html>
