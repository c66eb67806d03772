<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.analysis.ResourceList" %>
<%@ Register TagPrefix="resin" TagName="reportHeader" Src="~/reportHeader.ascx" %>
<%@ Register TagPrefix="resin" TagName="reportFooter" Src="~/reportFooter.ascx" %>
<html>
<head><title>Resin - Resource List</title></head>
<body>
<form runat="server">
<resin:reportHeader runat="server" ReportTitle="Resource List" />
<p><asp:Label id="message" runat="server" /> <asp:HyperLink id="downloadLink" runat="server" NavigateUrl="ResourceList.aspx?reporttype=excel" Text="Download as Excel" /></p>
<table border="1" cellpadding="3" cellspacing="0">
<asp:Repeater id="rtRepeater" runat="server">
<ItemTemplate>
  <tr><th colspan="4" align="left"><%# DataBinder.Eval(Container.DataItem, "resourceTypeName") %></th></tr>
  <tr><td colspan="4">Inventory class: <%# DataBinder.Eval(Container.DataItem, "inventoryClassName") %>;
    report every <%# DataBinder.Eval(Container.DataItem, "reportFrequency") %> days; data:
    <asp:Repeater id="ddRepeater" runat="server"><ItemTemplate><asp:Label id="ddLabel" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "outputLabel") %>' /></ItemTemplate></asp:Repeater></td></tr>
  <tr><th>Resource</th><th>Unit</th><th>Abbreviation</th><th>Active</th></tr>
  <asp:Repeater id="rRepeater" runat="server">
  <ItemTemplate>
    <tr><td><%# DataBinder.Eval(Container.DataItem, "resourceName") %></td><td><%# DataBinder.Eval(Container.DataItem, "unitName") %></td>
      <td><%# DataBinder.Eval(Container.DataItem, "unitAbbreviation") %></td><td><asp:Literal id="isActiveLabel" runat="server" /></td></tr>
  </ItemTemplate>
  </asp:Repeater>
</ItemTemplate>
</asp:Repeater>
</table>
<resin:reportFooter runat="server" />
</form>
</body>
</html>
