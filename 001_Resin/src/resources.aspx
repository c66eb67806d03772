<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.resources" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<html>
<head><title>Resin - Resources</title></head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2>Resources</h2>
<p><asp:Label id="Label1" runat="server" Text="Resource type:" />
  <asp:DropDownList id="lstResourceTypeID" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lstResourceTypeID_SelectedIndexChanged" /></p>
<p><asp:Label id="message" runat="server" /></p>
<asp:DataGrid id="MyDataGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" CellPadding="3"
  OnEditCommand="MyDataGrid_Edit" OnCancelCommand="MyDataGrid_Cancel" OnUpdateCommand="MyDataGrid_Update"
  OnDeleteCommand="MyDataGrid_Delete" OnPageIndexChanged="MyDataGrid_PageIndexChanged">
  <Columns>
    <asp:EditCommandColumn EditText="edit" CancelText="cancel" UpdateText="update" />
    <asp:BoundColumn DataField="id" HeaderText="Id" ReadOnly="true" />
    <asp:TemplateColumn HeaderText="Name">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "name") %></ItemTemplate>
      <EditItemTemplate><asp:TextBox id="name" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>' /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Unit">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "unitAbbreviation") %></ItemTemplate>
      <EditItemTemplate> <asp:ListBox id="unitCode" runat="server" Rows="1" /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Active">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "isActive") %></ItemTemplate>
      <EditItemTemplate> <asp:ListBox id="isActive" runat="server" Rows="1"><asp:ListItem Value="True" /><asp:ListItem Value="False" /></asp:ListBox></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:BoundColumn DataField="resourceTypeName" HeaderText="Resource type" ReadOnly="true" />
    <asp:ButtonColumn Text="delete" CommandName="Delete" />
  </Columns>
</asp:DataGrid>
<p><asp:Button id="btnAddNew" runat="server" Text="Add new resource" />
  <asp:Label id="lblNewResource" runat="server" Text="(of the resource type chosen above)" /></p>
<resin:footer runat="server" />
</form>
</body>
</html>
