<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.analysis.InventoryWithinRadiusMap" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<script runat="server">
protected override void OnInit(EventArgs e) { mapWidth = 500; mapHeight = 400; legendWidth = 150; demographicColorScheme = "blue"; base.OnInit(e); }
</script>
<html>
<head><title>Resin - Inventory within Radius Map</title>
<script type="text/javascript">
function OpenDirectionsWindow(locationId, latitude, longitude) {
  window.open('Directions.aspx?locationId=' + locationId + '&x=' + longitude + '&y=' + latitude, 'directions', 'width=700,height=700,scrollbars=yes,resizable=yes');
}
</script>
</head>
<body>
<form id="Form1" runat="server">
<resin:header runat="server" />
<h2>Inventory within Radius Map</h2>
<div id="masterDiv" runat="server">
<asp:Panel id="selectionControls" runat="server">
<table>
  <tr><td valign="top">Resource:</td><td><asp:ListBox id="resourceId" runat="server" Rows="6" AutoPostBack="true" /></td>
    <td valign="top">Data:</td><td valign="top"><asp:ListBox id="dataDescriptorId" runat="server" Rows="6" /></td></tr>
  <tr><td valign="top">Centre:</td><td colspan="3">
    <asp:Panel id="citySpan" runat="server">City: <asp:ListBox id="cityId" runat="server" Rows="1" /></asp:Panel>
    <asp:Panel id="pointSpan" runat="server" Visible="false">
      Latitude: <asp:TextBox id="latitude" runat="server" Columns="10" />
      <asp:RangeValidator id="latRangeVal" runat="server" ControlToValidate="latitude" Type="Double" MinimumValue="-90" MaximumValue="90" ErrorMessage="The latitude must be between -90 and 90." />
      Longitude: <asp:TextBox id="longitude" runat="server" Columns="10" />
      <asp:RangeValidator id="longRangeVal" runat="server" ControlToValidate="longitude" Type="Double" MinimumValue="-180" MaximumValue="180" ErrorMessage="The longitude must be between -180 and 180." />
    </asp:Panel>
    <asp:LinkButton id="switchLocationTypeButton" runat="server" Text="switch to point" CausesValidation="false" /></td></tr>
  <tr><td>Distance (miles):</td><td colspan="3"><asp:TextBox id="distance" runat="server" Text="25" Columns="5" />
    <asp:RangeValidator id="distanceRangeVal" runat="server" ControlToValidate="distance" Type="Double" MinimumValue="0" MaximumValue="1000" ErrorMessage="The distance must be a number of miles from 0 to 1000." /></td></tr>
  <tr><td>Demographics:</td><td colspan="3"><asp:ListBox id="demographicVariable" runat="server" Rows="1">
    <asp:ListItem Value="" Selected="True">none</asp:ListItem>
    <asp:ListItem Value="POP2000">Population (2000)</asp:ListItem>
    <asp:ListItem Value="POP_DENSITY">Population density</asp:ListItem>
    <asp:ListItem Value="MEDIAN_AGE">Median age</asp:ListItem>
    <asp:ListItem Value="MEDIAN_HH_INCOME">Median household income</asp:ListItem>
  </asp:ListBox></td></tr>
</table>
<asp:Button id="getMapButton" runat="server" Text="get map" />
<asp:TextBox id="lat" runat="server" Visible="false" />
</asp:Panel>
<div id="outputDiv" runat="server">
<p><asp:Label id="centerPointLabel" runat="server" /></p>
<table><tr>
  <td valign="top"><asp:Image id="imgMap" runat="server" AlternateText="map" /><asp:ImageButton id="imgMapButton" runat="server" Visible="false" /></td>
  <td valign="top"><asp:Image id="imgLegend" runat="server" AlternateText="legend" />
    <div id="layersDiv" runat="server" visible="false">Layers:<asp:CheckBoxList id="layers" runat="server" /></div></td>
</tr></table>
<asp:Label id="redLabel2" runat="server" /><asp:Label id="orangeLabel1" runat="server" /><asp:Label id="orangeLabel2" runat="server" /><asp:Label id="yellowLabel1" runat="server" /><asp:Label id="yellowLabel2" runat="server" /><asp:Label id="greenLabel1" runat="server" /><asp:Label id="greenLabel2" runat="server" />
<asp:DataGrid id="dg" runat="server" AutoGenerateColumns="false" CellPadding="3">
  <HeaderStyle Font-Bold="true" />
  <Columns>
    <asp:BoundColumn DataField="distance" HeaderText="Miles" DataFormatString="{0:0.0}" />
    <asp:TemplateColumn HeaderText="#" />
    <asp:HyperLinkColumn DataTextField="locationName" HeaderText="Location (directions)" />
    <asp:BoundColumn DataField="address" HeaderText="Address" />
    <asp:BoundColumn DataField="cityName" HeaderText="City" />
    <asp:BoundColumn DataField="countyName" HeaderText="County" />
  </Columns>
</asp:DataGrid>
<asp:DataGrid id="dgPerCapita" runat="server" Visible="false" />
</div>
</div>
<resin:footer runat="server" />
</form>
</body>
</html>
