<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.analysis.InventoryAggregate" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<%@ Register TagPrefix="resin" TagName="reportHeader" Src="~/reportHeader.ascx" %>
<%@ Register TagPrefix="resin" TagName="reportFooter" Src="~/reportFooter.ascx" %>
<%@ Register TagPrefix="resin" TagName="parameters" Src="InventoryAggregateParameterControl.ascx" %>
<html>
<head><title>Resin - Inventory Aggregate</title></head>
<body>
<form id="LocationReport" runat="server">
<asp:Panel id="configurePanel" runat="server">
<resin:header runat="server" />
<h2>Inventory Aggregate</h2>
<resin:parameters id="iapc" runat="server" />
<resin:footer runat="server" />
</asp:Panel>
<asp:Panel id="displayPanel" runat="server" Visible="false">
<resin:reportHeader runat="server" ReportTitle="Inventory Aggregate" />
<p>Counties: <asp:Label id="countyNames" runat="server" /><br />
Radius from city/town: <asp:Label id="radiusLabel" runat="server" /><br />
Radius from point: <asp:Label id="radius2Label" runat="server" /></p>
<table border="1" cellpadding="3" cellspacing="0">
<asp:Repeater id="resourceTypeRepeater" runat="server">
<ItemTemplate>
  <tr><th align="left"><%# DataBinder.Eval(Container.DataItem, "name") %></th>
  <asp:Repeater id="headerRepeater" runat="server"><ItemTemplate><th><%# DataBinder.Eval(Container.DataItem, "aggregateLabel") %></th></ItemTemplate></asp:Repeater></tr>
  <asp:Repeater id="resourceRepeater" runat="server">
  <ItemTemplate>
    <tr><td><%# DataBinder.Eval(Container.DataItem, "name") %> (<%# DataBinder.Eval(Container.DataItem, "unitAbbreviation") %>)</td>
    <asp:Repeater id="inventoryRepeater" runat="server"><ItemTemplate><td align="right"><%# DataBinder.Eval(Container.DataItem, "value", "{0:#,##0}") %></td></ItemTemplate></asp:Repeater></tr>
  </ItemTemplate>
  </asp:Repeater>
</ItemTemplate>
</asp:Repeater>
</table>
<resin:reportFooter runat="server" />
</asp:Panel>
</form>
</body>
</html>
