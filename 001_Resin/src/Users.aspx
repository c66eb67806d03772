<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.Users" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<html>
<head><title>Resin - Users</title></head>
<body>
<form id="WebForm1" runat="server">
<resin:header runat="server" />
<h2>Users</h2>
<asp:Panel id="listPanel" runat="server">
<asp:Label id="listMessage" runat="server" Visible="false" />
<asp:DataGrid id="DataGrid1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" CellPadding="3"
  OnPageIndexChanged="dg_PageIndexChanged">
  <HeaderStyle Font-Bold="true" />
  <PagerStyle Mode="NumericPages" />
  <Columns>
    <asp:BoundColumn DataField="id" HeaderText="Id" />
    <asp:BoundColumn DataField="name" HeaderText="Name" />
    <asp:BoundColumn DataField="organizationName" HeaderText="Organization" />
    <asp:BoundColumn DataField="telephone" HeaderText="Telephone" />
    <asp:BoundColumn DataField="email" HeaderText="Email" />
    <asp:BoundColumn DataField="roleName" HeaderText="Input role" />
    <asp:BoundColumn DataField="outputRoleName" HeaderText="Output role" />
    <asp:ButtonColumn CommandName="edit" Text="edit" />
    <asp:ButtonColumn CommandName="delete" Text="deactivate" />
  </Columns>
</asp:DataGrid>
<asp:Button id="addNewButton" runat="server" Text="Add new user" CausesValidation="false" />
</asp:Panel>
<asp:Panel id="detailPanel" runat="server" Visible="false">
<h3><asp:Label id="actionLabel" runat="server" /></h3>
<asp:Label id="message" runat="server" Visible="false" />
<asp:ValidationSummary id="valSum" runat="server" Visible="false" ForeColor="Red" />
<input type="hidden" id="id" runat="server" />
<table>
  <tr><td>Name:</td><td><asp:TextBox id="name" runat="server" />
    <asp:RequiredFieldValidator id="nameReqVal" runat="server" ControlToValidate="name" ErrorMessage="Please enter the user's name." Text="*" /></td></tr>
  <tr><td>Email:</td><td><asp:TextBox id="email" runat="server" />
    <asp:RegularExpressionValidator id="emailRegVal" runat="server" ControlToValidate="email" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Please enter a valid email address." Text="*" /></td></tr>
  <tr><td>Telephone:</td><td><asp:TextBox id="telephone" runat="server" /></td></tr>
  <tr><td>Fax:</td><td><asp:TextBox id="fax" runat="server" /></td></tr>
  <tr><td>Mailing address:</td><td><asp:TextBox id="mailingAddress" runat="server" /></td></tr>
  <tr><td></td><td><asp:TextBox id="mailingAddress2" runat="server" /></td></tr>
  <tr><td>City:</td><td><asp:TextBox id="mailingCity" runat="server" /></td></tr>
  <tr><td>State:</td><td><asp:TextBox id="mailingState" runat="server" /></td></tr>
  <tr><td>Zip:</td><td><asp:TextBox id="mailingZip" runat="server" /></td></tr>
  <tr><td><asp:Label id="Label10" runat="server" Text="Organization:" /></td><td><asp:ListBox id="organizationId" runat="server" Rows="1" /></td></tr>
  <tr><td id="inputRoleCell" runat="server" colspan="2">Input role: <asp:ListBox id="roleId" runat="server" Rows="3" SelectionMode="Multiple" /></td></tr>
  <tr><td id="outputRoleCell" runat="server" colspan="2">Output role: <asp:ListBox id="outputRoleId" runat="server" Rows="4" SelectionMode="Multiple" /></td></tr>
  <tr><td>User name:</td><td><asp:TextBox id="credName" runat="server" />
    <asp:RequiredFieldValidator id="credNameReqVal" runat="server" ControlToValidate="credName" ErrorMessage="Please enter a user name." Text="*" /></td></tr>
  <tr><td>Password:</td><td id="credPassCell" runat="server"><asp:TextBox id="credPass" runat="server" TextMode="Password" />
    <asp:CompareValidator id="credPassCompVal" runat="server" ControlToValidate="credPass" ControlToCompare="credPass2" ErrorMessage="The password does not match the password typed again." Text="*" /></td></tr>
  <tr><td>Password again:</td><td id="credPass2Cell" runat="server"><asp:TextBox id="credPass2" runat="server" TextMode="Password" />
    <asp:CompareValidator id="credPass2CompVal" runat="server" ControlToValidate="credPass2" ControlToCompare="credPass" ErrorMessage="The password typed again does not match the password." Text="*" /></td></tr>
  <tr><td></td><td><asp:Label id="passwordMessage" runat="server" Text="Leave the password blank to keep the current one." /></td></tr>
  <tr><td></td><td><asp:Button id="Button1" runat="server" Text="Save" /> <asp:Button id="cancelButton" runat="server" Text="Cancel" CausesValidation="false" /></td></tr>
</table>
</asp:Panel>
<resin:footer runat="server" />
</form>
</body>
</html>
