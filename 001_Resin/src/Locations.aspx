<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.Locations" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<html>
<head><title>Resin - Locations</title>
<script type="text/javascript">
function confirmaddress(entered, found, x, y) {
  if (confirm('You entered:\n' + entered + '\n\nESRI found:\n' + found + '\n\nUse its coordinates?')) {
    document.forms[0].latitude.value = y; document.forms[0].longitude.value = x;
  }
}
</script>
</head>
<body>
<form id="WebForm1" runat="server">
<resin:header runat="server" />
<table><tr><td id="headerCell" runat="server" style="font-size:x-large;font-weight:bold">Locations</td></tr></table>
<asp:Label id="message" runat="server" />
<asp:ValidationSummary id="valSum" runat="server" Visible="false" ForeColor="Red" />
<asp:Panel id="listPanel" runat="server">
<p>Location type: <asp:ListBox id="locationTypeIdFilter" runat="server" Rows="1" />
  County: <asp:ListBox id="countyIdFilter" runat="server" Rows="1" />
  Results per page: <asp:ListBox id="resultsPerPage" runat="server" Rows="1">
    <asp:ListItem Value="10" Selected="true" /><asp:ListItem Value="25" /><asp:ListItem Value="50" /><asp:ListItem Value="-1" Text="All" />
  </asp:ListBox>
  <asp:Button id="filterButton" runat="server" Text="Filter" /></p>
<p id="percentMessage" runat="server">"Answered" is the share of the location's inventory questions that have been answered.</p>
<asp:DataGrid id="DataGrid1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" AllowSorting="true" CellPadding="3"
  OnDataBinding="dg_DataBinding" OnPageIndexChanged="dg_PageIndexChanged">
  <HeaderStyle Font-Bold="true" />
  <PagerStyle Mode="NumericPages" />
  <Columns>
    <asp:BoundColumn DataField="id" Visible="false" />
    <asp:BoundColumn DataField="locationTypeName" HeaderText="Type" SortExpression="locationTypeName" />
    <asp:ButtonColumn CommandName="inventory" DataTextField="name" HeaderText="Name" SortExpression="name" />
    <asp:BoundColumn DataField="name" HeaderText="Name" SortExpression="name" />
    <asp:BoundColumn DataField="resourceOwnerOrganizationName" HeaderText="Resource owner" SortExpression="resourceOwnerOrganizationName" />
    <asp:BoundColumn DataField="dataEntryOrganizationName" HeaderText="Data entry" SortExpression="dataEntryOrganizationName" />
    <asp:BoundColumn DataField="countyName" HeaderText="County" SortExpression="countyName" />
    <asp:BoundColumn DataField="contactName" HeaderText="Contact" SortExpression="contactName" />
    <asp:ButtonColumn CommandName="inventory" Text="inventory" />
    <asp:BoundColumn DataField="percentAnswered" HeaderText="Answered" SortExpression="percentAnswered" />
    <asp:TemplateColumn HeaderText="Email">
      <ItemTemplate><input type="checkbox" id="emailLocationId" runat="server" value='<%# DataBinder.Eval(Container.DataItem, "id") %>' /></ItemTemplate>
    </asp:TemplateColumn>
    <asp:ButtonColumn CommandName="edit" Text="edit" />
    <asp:ButtonColumn CommandName="delete" Text="delete" />
  </Columns>
</asp:DataGrid>
<asp:Button id="addNewButton" runat="server" Text="Add new location" />
<asp:Button id="sendEmailButton" runat="server" Text="Send email to checked locations" />
<asp:Button id="reportButton" runat="server" Text="Location report" Visible="false" />
</asp:Panel>
<asp:Panel id="detailPanel" runat="server" Visible="false">
<h3><asp:Label id="actionLabel" runat="server" /></h3>
<input type="hidden" id="id" runat="server" />
<table>
  <tr><td>Name:</td><td><asp:TextBox id="name" runat="server" /></td></tr>
  <tr><td>Location type:</td><td><asp:ListBox id="locationTypeId" runat="server" Rows="1" /></td></tr>
  <tr><td>Address:</td><td><asp:TextBox id="address" runat="server" /></td></tr>
  <tr><td>City:</td><td><asp:ListBox id="cityId" runat="server" Rows="1" /></td></tr>
  <tr><td>County:</td><td><asp:ListBox id="countyId" runat="server" Rows="1" /></td></tr>
  <tr><td>State:</td><td><asp:ListBox id="stateId" runat="server" Rows="1" /></td></tr>
  <tr><td>Zip code:</td><td><asp:ListBox id="zipCode" runat="server" Rows="1" /></td></tr>
  <tr><td>Latitude:</td><td><asp:TextBox id="latitude" runat="server" /></td></tr>
  <tr><td>Longitude:</td><td><asp:TextBox id="longitude" runat="server" /> <asp:Button id="getCoordsButton" runat="server" Text="Get coordinates" /></td></tr>
  <tr><td>Contact name:</td><td><asp:TextBox id="contactName" runat="server" /></td></tr>
  <tr><td>Contact phone:</td><td><asp:TextBox id="contactPhoneNumber" runat="server" /></td></tr>
  <tr><td>Contact fax:</td><td><asp:TextBox id="contactFaxNUmber" runat="server" /></td></tr>
  <tr><td>Contact email:</td><td><asp:TextBox id="contactEmail" runat="server" /></td></tr>
  <tr><td>Data entry organization:</td><td><asp:ListBox id="dataEntryOrganizationId" runat="server" Rows="1" /></td></tr>
  <tr><td>Resource owner organization:</td><td><asp:ListBox id="resourceOwnerOrganizationId" runat="server" Rows="1" /></td></tr>
  <tr><td>Active:</td><td><asp:ListBox id="isActive" runat="server" Rows="1"><asp:ListItem Value="True" /><asp:ListItem Value="False" /></asp:ListBox></td></tr>
  <tr><td></td><td><asp:Button id="Button1" runat="server" Text="Save" /> <asp:Button id="cancelButton" runat="server" Text="Cancel" /></td></tr>
</table>
</asp:Panel>
<resin:footer runat="server" />
</form>
</body>
</html>
