<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.analysis.InventoryWithinRadius" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<%@ Register TagPrefix="resin" TagName="reportHeader" Src="~/reportHeader.ascx" %>
<%@ Register TagPrefix="resin" TagName="reportFooter" Src="~/reportFooter.ascx" %>
<%@ Register TagPrefix="jalsano" Namespace="Jalsano.Web.UI.WebControls" Assembly="Jalsano.Web.UI.WebControls" %>
<html>
<head><title>Resin - Inventory within Radius</title></head>
<body>
<form id="form" runat="server">
<resin:header id="Header1" runat="server" />
<asp:Panel id="selectPanel" runat="server">
<h2>Inventory within Radius</h2>
<asp:ValidationSummary id="valSum" runat="server" Visible="false" HeaderText="Please correct the following:" />
<h3>Resources</h3>
<p>Choose the resources to report on (none chosen: all). Type in the box to filter the list.</p>
<jalsano:DoubleList id="resourceDoubleList" runat="server" ShowAvailableFilterTextBox="true" ShowMoveAllButtons="true" AutoSort="true" />
<h3>Counties</h3>
<p>Choose the counties to report on (none chosen: all).</p>
<jalsano:DoubleList id="countyDoubleList" runat="server" ShowMoveAllButtons="true" AutoSort="true" />
<h3>Centre and distance</h3>
<p>City/town: <asp:ListBox id="cityId" runat="server" Rows="1" /> or
  latitude: <asp:TextBox id="lat" runat="server" Columns="10" />
  <asp:RangeValidator id="latRangeVal" runat="server" ControlToValidate="lat" Type="Double" MinimumValue="-90" MaximumValue="90"
    ErrorMessage="The latitude must be a number from -90 to 90." Text="*" Display="Dynamic" />
  longitude: <asp:TextBox id="longitude" runat="server" Columns="10" />
  <asp:RangeValidator id="longRangeVal" runat="server" ControlToValidate="longitude" Type="Double" MinimumValue="-180" MaximumValue="180"
    ErrorMessage="The longitude must be a number from -180 to 180." Text="*" Display="Dynamic" /></p>
<p>Distance: <asp:TextBox id="distance" runat="server" Columns="5" /> miles
  <asp:RangeValidator id="distanceRangeVal" runat="server" ControlToValidate="distance" Type="Double" MinimumValue="0" MaximumValue="500"
    ErrorMessage="The distance must be a number from 0 to 500 miles." Text="*" Display="Dynamic" />
  <%-- Rangevalidator1 is named by the code but has no field of its own on this page. --%>
  <asp:RangeValidator id="Rangevalidator1" runat="server" ControlToValidate="distance" Type="Double" MinimumValue="0" MaximumValue="500" Enabled="false" /></p>
<p><asp:Button id="submitButton" runat="server" Text="View report" />
  <asp:Button id="cancelButton" runat="server" Text="Cancel" CausesValidation="false" /></p>
</asp:Panel>
<asp:Panel id="displayPanel" runat="server">
<resin:reportHeader runat="server" ReportTitle="Inventory within Radius" />
<p>Counties: <asp:Label id="countyNames" runat="server" /><br />
Radius: <asp:Label id="radiusLabel" runat="server" /></p>
<asp:Repeater id="resourceRepeater" runat="server">
<ItemTemplate>
  <h3 id="resourceLabel" runat="server"></h3>
  <asp:DataGrid id="dg" runat="server" AutoGenerateColumns="false" CellPadding="3" AllowSorting="true" OnSortCommand="dg_SortCommand">
    <HeaderStyle Font-Bold="true" />
    <Columns>
      <asp:BoundColumn DataField="locationName" SortExpression="locationName" HeaderText="Location" />
      <asp:BoundColumn DataField="countyName" SortExpression="countyName" HeaderText="County" />
      <asp:BoundColumn DataField="cityName" SortExpression="cityName" HeaderText="City/Town" />
      <asp:BoundColumn DataField="address" SortExpression="address" HeaderText="Address" />
      <asp:BoundColumn DataField="distance" SortExpression="distance" HeaderText="Miles" DataFormatString="{0:0.0}" ItemStyle-HorizontalAlign="Right" />
    </Columns>
  </asp:DataGrid>
</ItemTemplate>
</asp:Repeater>
<resin:reportFooter runat="server" />
</asp:Panel>
<resin:footer id="Footer1" runat="server" />
</form>
</body>
</html>
