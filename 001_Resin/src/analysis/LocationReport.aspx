<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.analysis.LocationReport" %>
<%@ Register TagPrefix="resin" TagName="reportHeader" Src="~/reportHeader.ascx" %>
<%@ Register TagPrefix="resin" TagName="reportFooter" Src="~/reportFooter.ascx" %>
<html>
<head><title>Resin - Location Report</title></head>
<body>
<form runat="server">
<resin:reportHeader runat="server" ReportTitle="Location Report" />
<p><asp:Label id="message" runat="server" /></p>
<p>Values marked *like this* are older than their resource type's report frequency.</p>
<table border="1" cellpadding="3" cellspacing="0">
<asp:Repeater id="locationRepeater" runat="server">
<ItemTemplate>
  <tr><th colspan="9" align="left"><%# DataBinder.Eval(Container.DataItem, "name") %> (<%# DataBinder.Eval(Container.DataItem, "locationTypeName") %>)</th></tr>
  <tr><td colspan="9"><%# DataBinder.Eval(Container.DataItem, "address") %>, <%# DataBinder.Eval(Container.DataItem, "cityName") %>,
    <%# DataBinder.Eval(Container.DataItem, "countyName") %> County. Contact: <%# DataBinder.Eval(Container.DataItem, "contactName") %>
    <%# DataBinder.Eval(Container.DataItem, "contactPhoneNumber") %> <%# DataBinder.Eval(Container.DataItem, "contactEmail") %></td></tr>
  <asp:Repeater id="resourceTypeRepeater" runat="server">
  <ItemTemplate>
    <tr><th align="left"><%# DataBinder.Eval(Container.DataItem, "name") %></th>
    <asp:Repeater id="headerRepeater" runat="server"><ItemTemplate><th><%# DataBinder.Eval(Container.DataItem, "outputLabel") %></th></ItemTemplate></asp:Repeater></tr>
    <asp:Repeater id="resourceRepeater" runat="server">
    <ItemTemplate>
      <tr><td><%# DataBinder.Eval(Container.DataItem, "name") %> (<%# DataBinder.Eval(Container.DataItem, "unitAbbreviation") %>)</td>
      <asp:Repeater id="inventoryRepeater" runat="server"><ItemTemplate><td id="valueCell" runat="server" align="right"></td></ItemTemplate></asp:Repeater></tr>
    </ItemTemplate>
    </asp:Repeater>
  </ItemTemplate>
  </asp:Repeater>
</ItemTemplate>
</asp:Repeater>
</table>
<resin:reportFooter runat="server" />
</form>
</body>
</html>
