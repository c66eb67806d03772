<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.defaultPage" %>
<html>
<head><title>Resin - Login</title></head>
<body>
<form id="loginForm" runat="server">
<h1>Resource Inventory</h1>
<table>
  <tr><td>User name:</td><td><input type="text" id="username" runat="server" /></td></tr>
  <tr><td>Password:</td><td><input type="password" id="password" runat="server" /></td></tr>
  <tr><td></td><td><asp:Button id="loginButton" runat="server" Text="Login" /></td></tr>
</table>
<asp:Label id="errorMessageLabel" runat="server" ForeColor="Red" Visible="false" />
</form>
</body>
</html>
