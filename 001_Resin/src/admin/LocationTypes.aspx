<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.LocationTypes" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<html>
<head><title>Resin - Location Types</title></head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2><asp:Label id="Label1" runat="server" Text="Location Types" /></h2>
<p><asp:Label id="Label2" runat="server" Text="Choose resources to set which resources a location type holds." /></p>
<p><asp:Label id="message" runat="server" /></p>
<asp:DataGrid id="MyDataGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" CellPadding="3"
  OnEditCommand="MyDataGrid_Edit" OnCancelCommand="MyDataGrid_Cancel" OnUpdateCommand="MyDataGrid_Update"
  OnDeleteCommand="MyDataGrid_Delete" OnItemCommand="MyDataGrid_ItemCommand" OnPageIndexChanged="MyDataGrid_PageIndexChanged">
  <Columns>
    <asp:EditCommandColumn EditText="edit" CancelText="cancel" UpdateText="update" />
    <asp:BoundColumn DataField="id" HeaderText="Id" ReadOnly="true" />
    <asp:ButtonColumn Text="resources" CommandName="resources" />
    <asp:TemplateColumn HeaderText="Name">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "name") %></ItemTemplate>
      <EditItemTemplate><asp:TextBox id="name" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>' /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:ButtonColumn Text="delete" CommandName="Delete" />
  </Columns>
</asp:DataGrid>
<p><asp:Button id="btnAddNew" runat="server" Text="Add new location type" /></p>
<resin:footer runat="server" />
</form>
</body>
</html>
