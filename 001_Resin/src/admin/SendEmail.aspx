<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.admin.SendEmail" %>
<%@ Register TagPrefix="resin" TagName="header" Src="../header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="../footer.ascx" %>
<html>
<head><title>Resin - Send E-mail</title></head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2>Send e-mail to location contacts</h2>
<asp:Label id="result" runat="server" Visible="false" Text="No locations were chosen: choose them on the Locations page first." />
<asp:ValidationSummary id="valSum" runat="server" />
<table id="tblEmailForm" runat="server">
  <tr><td><asp:Label id="Label6" runat="server" Text="From:" /></td><td><asp:Label id="fromEmail" runat="server" /></td></tr>
  <tr><td valign="top"><asp:Label id="Label1" runat="server" Text="Locations:" /></td><td>
    <asp:DataGrid id="MyDataGrid" runat="server" AutoGenerateColumns="false" ShowHeader="false">
      <Columns><asp:BoundColumn DataField="name" /></Columns>
    </asp:DataGrid></td></tr>
  <tr><td valign="top"><asp:Label id="Label3" runat="server" Text="Send to:" /></td><td>
    <table id="Table2" runat="server">
      <tr><td><asp:RadioButton id="emergencyContactRadioButton" runat="server" GroupName="recipients" Text="emergency contacts" /></td></tr>
      <tr><td><asp:RadioButton id="dataManagerRadioButton" runat="server" GroupName="recipients" Text="data managers" /></td></tr>
      <tr><td><asp:RadioButton id="bothRadioButton" runat="server" GroupName="recipients" Text="both" Checked="true" /></td></tr>
    </table></td></tr>
  <tr><td><asp:Label id="Label4" runat="server" Text="Subject:" /></td><td><asp:TextBox id="subject" runat="server" Columns="60" />
    <asp:RequiredFieldValidator id="RequiredFieldValidator3" runat="server" ControlToValidate="subject" ErrorMessage="Please enter a subject." Text="*" /></td></tr>
  <tr><td valign="top"><asp:Label id="Label5" runat="server" Text="Message:" /></td><td><asp:TextBox id="message" runat="server" TextMode="MultiLine" Rows="10" Columns="60" />
    <asp:RequiredFieldValidator id="RequiredFieldValidator4" runat="server" ControlToValidate="message" ErrorMessage="Please enter a message." Text="*" /></td></tr>
  <tr><td></td><td><asp:CheckBox id="includeLoginInfo" runat="server" Text="include login information" /></td></tr>
  <tr><td></td><td><asp:Button id="btnSend" runat="server" Text="Send" />
    <asp:Button id="btnCancel" runat="server" Text="Cancel" CausesValidation="false" PostBackUrl="~/Locations.aspx" /></td></tr>
</table>
<div id="sendResults" runat="server" visible="false">
  <p>The message was sent to:</p>
  <asp:DataGrid id="ResultGrid" runat="server" AutoGenerateColumns="false">
    <Columns>
      <asp:BoundColumn DataField="Contact Email" HeaderText="E-mail" />
      <asp:BoundColumn DataField="contactName" HeaderText="Name" />
      <asp:BoundColumn DataField="Send Status" HeaderText="Status" />
    </Columns>
  </asp:DataGrid>
  <p><a href="../Locations.aspx">Back to locations</a></p>
</div>
<resin:footer runat="server" />
</form>
</body>
</html>
