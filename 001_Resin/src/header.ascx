<%@ Control Language="C#" AutoEventWireup="false" Inherits="Resin.header" %>
<table width="100%" cellpadding="4">
  <tr>
    <td><b>Resource Inventory</b></td>
    <td align="right">
      <asp:HyperLink id="homeLink" runat="server" Text="Home" />
      <% if (ShowLocationLink()) { %> | <a href="<%= Application["appPath"] %>Locations.aspx">Locations</a><% } %>
      <% if (ShowUserLink()) { %> | <a href="<%= Application["appPath"] %>Users.aspx">Users</a><% } %>
      <% if (ShowReportsLink()) { %> | <a href="<%= Application["appPath"] %>common/Reports.aspx">Reports</a><% } %>
      | <a href="<%= Application["appPath"] %>logout.aspx">Sign out</a>
    </td>
  </tr>
</table>
<hr />
