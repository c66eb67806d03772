<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.analysis.ResourceLocationAssignments" %>
<%@ Register TagPrefix="resin" TagName="reportHeader" Src="~/reportHeader.ascx" %>
<%@ Register TagPrefix="resin" TagName="reportFooter" Src="~/reportFooter.ascx" %>
<html>
<head><title>Resin - Resource Location Assignments</title></head>
<body>
<form id="ResourceList" runat="server">
<resin:reportHeader runat="server" ReportTitle="Resource Location Assignments" />
<p><asp:Label id="message" runat="server" /></p>
<table border="1" cellpadding="3" cellspacing="0">
<asp:Repeater id="ltRepeater" runat="server">
<ItemTemplate>
  <tr><th colspan="4" align="left"><%# DataBinder.Eval(Container.DataItem, "name") %></th></tr>
  <asp:Repeater id="rtRepeater" runat="server">
  <ItemTemplate>
    <tr><th align="left"><%# DataBinder.Eval(Container.DataItem, "resourceTypeName") %></th><th>Unit</th><th>Active</th><th>Assigned</th></tr>
    <asp:Repeater id="rRepeater" runat="server">
    <ItemTemplate>
      <tr><td><%# DataBinder.Eval(Container.DataItem, "name") %></td><td><%# DataBinder.Eval(Container.DataItem, "unitAbbreviation") %></td>
        <td id="isActiveCell" runat="server" align="center"></td><td id="isAssignedCell" runat="server" align="center"></td></tr>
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
