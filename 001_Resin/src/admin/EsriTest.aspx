<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.admin.EsriTest" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<html>
<head><title>Resin - ESRI test</title></head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2>ESRI test</h2>
<table>
  <tr><td valign="top">Location:</td><td><asp:ListBox id="location" runat="server" Rows="8" AutoPostBack="true" /></td></tr>
  <tr><td>Street:</td><td><asp:TextBox id="street" runat="server" /></td></tr>
  <tr><td>City:</td><td><asp:TextBox id="city" runat="server" /></td></tr>
  <tr><td>State:</td><td><asp:TextBox id="state" runat="server" /></td></tr>
  <tr><td>Zip code:</td><td><asp:TextBox id="zip" runat="server" /></td></tr>
  <tr><td></td><td><asp:Button id="getCoordsButton" runat="server" Text="get coordinates" /></td></tr>
  <tr><td>ESRI x, y:</td><td><asp:Label id="esriX" runat="server" />, <asp:Label id="esriY" runat="server" /></td></tr>
</table>
<asp:DataGrid id="dgLocationInfo" runat="server" AutoGenerateColumns="false" CellPadding="3">
  <HeaderStyle Font-Bold="true" />
  <Columns>
    <asp:TemplateColumn HeaderText="Address found"><ItemTemplate><%# ((Resin.ArcWeb_AddressFinder.Location)Container.DataItem).description1 %></ItemTemplate></asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="x"><ItemTemplate><%# ((Resin.ArcWeb_AddressFinder.Location)Container.DataItem).point.x %></ItemTemplate></asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="y"><ItemTemplate><%# ((Resin.ArcWeb_AddressFinder.Location)Container.DataItem).point.y %></ItemTemplate></asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Score"><ItemTemplate><%# ((Resin.ArcWeb_AddressFinder.Location)Container.DataItem).score %></ItemTemplate></asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Match"><ItemTemplate><%# ((Resin.ArcWeb_AddressFinder.Location)Container.DataItem).matchType %></ItemTemplate></asp:TemplateColumn>
  </Columns>
</asp:DataGrid>
<p><asp:Image id="mapImage" runat="server" AlternateText="map" /></p>
<resin:footer runat="server" />
</form>
</body>
</html>
