<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.resourcetypes" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<%@ Register TagPrefix="jalsano" Namespace="Jalsano.Web.UI.WebControls" Assembly="Jalsano.Web.UI.WebControls" %>
<html>
<head><title>Resin - Resource Types</title></head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2><asp:Label id="Label1" runat="server" Text="Resource Types" /></h2>
<p><asp:Label id="Label2" runat="server" Text="Changing the inventory class of a type deletes its inventory." /></p>
<p><asp:Label id="message" runat="server" /></p>
<jalsano:DataGridPlus id="MyDataGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" CellPadding="3"
  OnEditCommand="MyDataGrid_Edit" OnCancelCommand="MyDataGrid_Cancel" OnUpdateCommand="MyDataGrid_Update" OnDeleteCommand="MyDataGrid_Delete">
  <Columns>
    <asp:EditCommandColumn EditText="edit" CancelText="cancel" UpdateText="update" />
    <asp:BoundColumn DataField="id" HeaderText="Id" ReadOnly="true" />
    <asp:TemplateColumn HeaderText="Name">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "name") %></ItemTemplate>
      <EditItemTemplate><asp:TextBox id="name" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>' /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Inventory class">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "inventoryClassName") %></ItemTemplate>
      <EditItemTemplate> <asp:ListBox id="inventoryClassId" runat="server" Rows="1" /><input type="hidden" id="origInventoryClassId" runat="server" value='<%# DataBinder.Eval(Container.DataItem, "inventoryClassId") %>' /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Report frequency">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "reportFrequency") %></ItemTemplate>
      <EditItemTemplate><asp:TextBox id="reportFrequency" runat="server" Columns="4" Text='<%# DataBinder.Eval(Container.DataItem, "reportFrequency") %>' /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Display order">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "displayOrder") %></ItemTemplate>
      <EditItemTemplate><asp:TextBox id="displayOrder" runat="server" Columns="4" Text='<%# DataBinder.Eval(Container.DataItem, "displayOrder") %>' /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:ButtonColumn Text="delete" CommandName="Delete" />
  </Columns>
</jalsano:DataGridPlus>
<p><asp:Button id="btnAddNew" runat="server" Text="Add new resource type" /></p>
<resin:footer runat="server" />
</form>
</body>
</html>
