<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.analysis.InventoryAggregateByCountyMap" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<script runat="server">
protected override void OnInit(EventArgs e) { mapWidth = 500; mapHeight = 400; decimalPlaces = 2; base.OnInit(e); }
</script>
<html>
<head><title>Resin - Inventory by County Map</title></head>
<body>
<form id="Form1" runat="server">
<resin:header runat="server" />
<h2>Inventory by County Map</h2>
<asp:Panel id="selectionControls" runat="server">
<table>
  <tr><td valign="top">Resource:</td><td><asp:ListBox id="resourceId" runat="server" Rows="6" AutoPostBack="true" /></td>
    <td valign="top">Data:</td><td valign="top"><asp:ListBox id="dataDescriptorId" runat="server" Rows="6" /></td>
    <td valign="top">Layers:</td><td valign="top"><asp:CheckBoxList id="layers" runat="server" /></td></tr>
</table>
<asp:Button id="getMapButton" runat="server" Text="get map" />
</asp:Panel>
<table><tr>
  <td valign="top"><asp:Image id="imgMap" runat="server" AlternateText="map" Visible="false" /></td>
  <td valign="top"><table id="legendTable" runat="server" visible="false" cellpadding="3"><tr><td colspan="2"><b>Legend</b></td></tr></table></td>
</tr></table>
<asp:Label id="redLabel2" runat="server" /><asp:Label id="orangeLabel1" runat="server" /><asp:Label id="orangeLabel2" runat="server" /><asp:Label id="yellowLabel1" runat="server" /><asp:Label id="yellowLabel2" runat="server" /><asp:Label id="greenLabel1" runat="server" /><asp:Label id="greenLabel2" runat="server" />
<asp:DataGrid id="dg" runat="server" AutoGenerateColumns="false" CellPadding="3">
  <HeaderStyle Font-Bold="true" />
  <Columns>
    <asp:BoundColumn DataField="countyName" HeaderText="County" />
    <asp:BoundColumn DataField="value" ItemStyle-HorizontalAlign="Right" />
  </Columns>
</asp:DataGrid>
<asp:DataGrid id="dgPerCapita" runat="server" AutoGenerateColumns="false" CellPadding="3">
  <HeaderStyle Font-Bold="true" />
  <Columns>
    <asp:BoundColumn DataField="countyName" HeaderText="County" />
    <asp:BoundColumn DataField="population" HeaderText="Population" DataFormatString="{0:#,##0}" ItemStyle-HorizontalAlign="Right" />
    <asp:BoundColumn DataField="value" ItemStyle-HorizontalAlign="Right" />
  </Columns>
</asp:DataGrid>
<resin:footer runat="server" />
</form>
</body>
</html>
