<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.admin.ResourcesByLocationType" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<%@ Register TagPrefix="jalsano" Namespace="Jalsano.Web.UI.WebControls" Assembly="Jalsano.Web.UI.WebControls" %>
<html>
<head><title>Resin - Resources by Location Type</title></head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2>Resources held by location type <%= Server.HtmlEncode(so.LocationTypeName) %></h2>
<p><a href="LocationTypes.aspx">Back to location types</a></p>
<asp:DataGrid id="dg" runat="server" AutoGenerateColumns="false" CellPadding="3">
  <Columns>
    <asp:BoundColumn DataField="id" HeaderText="Id" />
    <asp:ButtonColumn Text="expand" CommandName="expand" />
    <asp:TemplateColumn HeaderText="Resource type">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "name") %></ItemTemplate>
      <EditItemTemplate>
        <jalsano:DataGridPlus id="dgResources" runat="server" AutoGenerateColumns="false" CellPadding="3"
          OnItemCommand="dgResources_ItemCommand" OnItemDataBound="dgResources_ItemDataBound">
          <Columns>
            <asp:BoundColumn DataField="id" />
            <asp:BoundColumn DataField="name" />
            <asp:TemplateColumn>
              <HeaderTemplate><asp:Button runat="server" CommandName="submit" Text="save" /> <asp:Button runat="server" CommandName="cancel" Text="cancel" /></HeaderTemplate>
              <ItemTemplate> <asp:CheckBox runat="server" Text="held" /></ItemTemplate>
            </asp:TemplateColumn>
          </Columns>
        </jalsano:DataGridPlus>
      </EditItemTemplate>
    </asp:TemplateColumn>
    <asp:BoundColumn DataField="resourceCount" HeaderText="Resources held" />
    <asp:ButtonColumn Text="remove" CommandName="deleteResourceType" />
  </Columns>
</asp:DataGrid>
<p>Add a resource type: <asp:ListBox id="nonRelatedResourceTypeId" runat="server" Rows="1" />
  <asp:Button id="addNewResourceTypeId" runat="server" Text="Add" /></p>
<resin:footer runat="server" />
</form>
</body>
</html>
