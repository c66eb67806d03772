<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.admin.NewLocationWizard" %>
<%@ Register TagPrefix="resin" TagName="header" Src="../header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="../footer.ascx" %>
<html>
<head><title>Resin - New Location Wizard</title>
<script type="text/javascript">
function confirmaddress(entered, found, x, y) {
  if (confirm('You entered:\n' + entered + '\n\nESRI found:\n' + found + '\n\nUse its coordinates?')) {
    document.forms[0].latitude.value = y; document.forms[0].longitude.value = x;
  }
}
</script>
</head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2>New Location Wizard</h2>
<asp:ValidationSummary id="valSum" runat="server" />
<asp:Panel id="locationPanel" runat="server">
<h3>Step 1: the location</h3>
<table>
  <tr><td>Name:</td><td><asp:TextBox id="locationName" runat="server" />
    <asp:RequiredFieldValidator id="locationNameReqVal" runat="server" ControlToValidate="locationName" ErrorMessage="Please enter the location's name." Text="*" /></td></tr>
  <tr><td>Type:</td><td><asp:ListBox id="locationTypeId" runat="server" Rows="1" />
    <asp:RequiredFieldValidator id="locationTypeIdReqVal" runat="server" ControlToValidate="locationTypeId" ErrorMessage="Please choose the location type." Text="*" /></td></tr>
  <tr><td>Address:</td><td><asp:TextBox id="address" runat="server" /></td></tr>
  <tr><td>City:</td><td><asp:ListBox id="cityId" runat="server" Rows="1" /></td></tr>
  <tr><td>State:</td><td><asp:ListBox id="stateId" runat="server" Rows="1" /></td></tr>
  <tr><td>Zip code:</td><td><asp:ListBox id="zipCode" runat="server" Rows="1" AutoPostBack="true" /></td></tr>
  <tr><td>County:</td><td><asp:ListBox id="countyId" runat="server" Rows="1" /></td></tr>
  <tr><td>Latitude:</td><td><asp:TextBox id="latitude" runat="server" /></td></tr>
  <tr><td>Longitude:</td><td><asp:TextBox id="longitude" runat="server" />
    <asp:Button id="getCoordsButton" runat="server" Text="get coordinates" CausesValidation="false" /></td></tr>
  <tr><td>Contact name:</td><td><asp:TextBox id="contactName" runat="server" /></td></tr>
  <tr><td>Contact phone:</td><td><asp:TextBox id="contactPhoneNumber" runat="server" /></td></tr>
  <tr><td>Contact fax:</td><td><asp:TextBox id="contactFaxNumber" runat="server" /></td></tr>
  <tr><td>Contact e-mail:</td><td><asp:TextBox id="contactEmail" runat="server" /></td></tr>
  <tr><td>Active:</td><td><asp:ListBox id="isActive" runat="server" Rows="1">
    <asp:ListItem Value="1" Selected="True">yes</asp:ListItem><asp:ListItem Value="0">no</asp:ListItem></asp:ListBox></td></tr>
</table>
<input type="hidden" id="id" runat="server" />
<input type="hidden" id="coordFlag" runat="server" />
</asp:Panel>
<asp:Panel id="orgPanel" runat="server" Visible="false">
<h3>Step 2: the organization</h3>
<asp:Panel id="existingOrgPanel" runat="server">
  Organization: <asp:ListBox id="existingOrganizationId" runat="server" Rows="1" />
  <asp:RequiredFieldValidator id="Requiredfieldvalidator1" runat="server" ControlToValidate="existingOrganizationId" ErrorMessage="Please choose an organization." Text="*" />
  <asp:RegularExpressionValidator id="existingOrganizationIdRegVal" runat="server" ControlToValidate="existingOrganizationId" ValidationExpression="\d+" ErrorMessage="Please choose an organization." Text="*" />
</asp:Panel>
<asp:Panel id="newOrgPanel" runat="server" Visible="false">
  New organization's name: <asp:TextBox id="newOrganzationName" runat="server" />
  <asp:RequiredFieldValidator id="newOrganzationNameReqVal" runat="server" ControlToValidate="newOrganzationName" ErrorMessage="Please enter the new organization's name." Text="*" />
</asp:Panel>
<p><asp:LinkButton id="toggleOrgPanel" runat="server" CausesValidation="false" Text="or add a new organization" /></p>
</asp:Panel>
<asp:Panel id="userPanel" runat="server" Visible="false">
<h3>Step 3: the user</h3>
<table>
  <tr><td>Name:</td><td><asp:TextBox id="username" runat="server" />
    <asp:RequiredFieldValidator id="nameReqVal" runat="server" ControlToValidate="username" ErrorMessage="Please enter the user's name." Text="*" /></td></tr>
  <tr><td>E-mail:</td><td><asp:TextBox id="email" runat="server" />
    <asp:RegularExpressionValidator id="emailRegVal" runat="server" ControlToValidate="email" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Please enter a valid e-mail address." Text="*" /></td></tr>
  <tr><td>Telephone:</td><td><asp:TextBox id="telephone" runat="server" /></td></tr>
  <tr><td>Fax:</td><td><asp:TextBox id="fax" runat="server" /></td></tr>
  <tr><td>Mailing address:</td><td><asp:TextBox id="mailingAddress" runat="server" /><br /><asp:TextBox id="mailingAddress2" runat="server" /></td></tr>
  <tr><td>City, state, zip:</td><td><asp:TextBox id="mailingCity" runat="server" /> <asp:TextBox id="mailingState" runat="server" Columns="2" /> <asp:TextBox id="mailingZip" runat="server" Columns="10" /></td></tr>
  <tr><td>Login name:</td><td><asp:TextBox id="credName" runat="server" />
    <asp:RequiredFieldValidator id="credNameReqVal" runat="server" ControlToValidate="credName" ErrorMessage="Please enter a login name." Text="*" /></td></tr>
  <tr><td>Password:</td><td><asp:TextBox id="credPass" runat="server" TextMode="Password" />
    <asp:RequiredFieldValidator id="credPassReqVal" runat="server" ControlToValidate="credPass" ErrorMessage="Please enter a password." Text="*" />
    <asp:CompareValidator id="credPassCompVal" runat="server" ControlToValidate="credPass" ControlToCompare="credPass2" ErrorMessage="The passwords do not match." Text="*" /></td></tr>
  <tr><td>Password again:</td><td><asp:TextBox id="credPass2" runat="server" TextMode="Password" />
    <asp:CompareValidator id="credPass2CompVal" runat="server" ControlToValidate="credPass2" ControlToCompare="credPass" ErrorMessage="Please type the same password twice." Text="*" />
    <asp:Label id="passwordMessage" runat="server" Text="(type the password twice)" /></td></tr>
  <tr><td>Input role:</td><td><asp:ListBox id="roleId" runat="server" Rows="1" /></td></tr>
  <tr><td>Output role:</td><td><asp:ListBox id="outputRoleId" runat="server" Rows="1" /></td></tr>
</table>
<input type="hidden" id="userId" runat="server" />
</asp:Panel>
<asp:Panel id="thanksPanel" runat="server" Visible="false">
<p><asp:Label id="thanksMessageLabel" runat="server" Text="Your new location and user have been added." /></p>
<p><a href="home.aspx">Back to administration</a> | <a href="NewLocationWizard.aspx">Add another location</a></p>
</asp:Panel>
<p>
<asp:Button id="backButton" runat="server" Text="< back" Enabled="false" CausesValidation="false" />
<asp:Button id="continueButton" runat="server" Text="continue >" />
<asp:Button id="cancelButton" runat="server" Text="cancel" CausesValidation="false" PostBackUrl="home.aspx" />
</p>
<resin:footer runat="server" />
</form>
</body>
</html>
