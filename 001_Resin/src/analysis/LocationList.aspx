<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.analysis.LocationList" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<html>
<head><title>Resin - Location List</title></head>
<body>
<form id="WebForm1" runat="server">
<resin:header runat="server" />
<h2>Location List</h2>
<p>Check the locations to report on, then view their inventory.</p>
<p><asp:Label id="message" runat="server" /></p>
<asp:DataGrid id="dg" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="25" CellPadding="3">
  <PagerStyle Mode="NumericPages" />
  <HeaderStyle Font-Bold="true" />
  <Columns>
    <asp:BoundColumn DataField="id" HeaderText="Id" />
    <asp:TemplateColumn HeaderText="Report">
      <ItemTemplate><asp:CheckBox id="locationId" runat="server" /></ItemTemplate>
    </asp:TemplateColumn>
    <asp:BoundColumn DataField="name" HeaderText="Location" />
    <asp:BoundColumn DataField="locationTypeName" HeaderText="Type" />
    <asp:BoundColumn DataField="address" HeaderText="Address" />
    <asp:BoundColumn DataField="cityName" HeaderText="City/Town" />
    <asp:BoundColumn DataField="countyName" HeaderText="County" />
    <asp:BoundColumn DataField="resourceOwnerOrganizationName" HeaderText="Resource owner" />
  </Columns>
</asp:DataGrid>
<p><asp:CheckBox id="CheckBox1" runat="server" Text="Include emergency data" /></p>
<p><asp:Button id="viewReportButton" runat="server" Text="View report" /></p>
<resin:footer runat="server" />
</form>
</body>
</html>
