<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.admin.home" %>
<%@ Register TagPrefix="resin" TagName="header" Src="../header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="../footer.ascx" %>
<html>
<head><title>Resin - Administration</title></head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2>Administration</h2>
<p>Welcome, <asp:Label id="userName" runat="server" />.</p>
<table>
  <tr id="adminEsriMessagesRow" runat="server" visible="false">
    <td><b>ESRI messages:</b><ul id="esriErrorList" runat="server"></ul></td>
  </tr>
  <tr><td>
    <ul>
      <li><a href="../Organizations.aspx">Organizations</a></li>
      <li><a href="../Users.aspx">Users</a></li>
      <li><a href="../Locations.aspx">Locations</a></li>
      <li><a href="NewLocationWizard.aspx">New location wizard</a></li>
      <li><a href="LocationTypes.aspx">Location types</a></li>
      <li><a href="../resourcetypes.aspx">Resource types</a></li>
      <li><a href="../resources.aspx">Resources</a></li>
      <li><a href="Units.aspx">Units</a></li>
      <li><a href="SystemParameters.aspx">System parameters</a></li>
      <li><a href="Access.aspx">Export to Access</a></li>
      <li><a href="EsriTest.aspx">ESRI test</a></li>
      <li><a href="../common/Reports.aspx">Reports</a></li>
    </ul>
  </td></tr>
</table>
<resin:footer runat="server" />
</form>
</body>
</html>
