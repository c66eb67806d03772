<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.analysis.Directions" %>
<html>
<head><title>Resin - Directions</title></head>
<body>
<form runat="server">
<h2>Directions to <asp:Label id="locationName" runat="server" /></h2>
<p><asp:Label id="totalDescription" runat="server" /></p>
<asp:DataGrid id="dgDescription" runat="server" AutoGenerateColumns="false" ShowHeader="false" CellPadding="3">
  <Columns><asp:TemplateColumn /><asp:TemplateColumn /></Columns>
</asp:DataGrid>
<p><asp:Image id="imgMap" runat="server" AlternateText="route map" /></p>
<% if (showEndPointCloseUp) { %><p><asp:Image id="imgEndMap" runat="server" AlternateText="close-up of the location" /></p><% } %>
</form>
</body>
</html>
