<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.common.Reports" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<html>
<head><title>Resin - Reports</title></head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2>Reports</h2>
<asp:DataGrid id="dg" runat="server" AutoGenerateColumns="false" CellPadding="3">
  <HeaderStyle Font-Bold="true" />
  <Columns>
    <asp:TemplateColumn HeaderText="Report">
      <ItemTemplate><b><%# DataBinder.Eval(Container.DataItem, "name") %></b></ItemTemplate>
      <EditItemTemplate><asp:TextBox id="name" runat="server" Columns="30" /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Description">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "description") %></ItemTemplate>
      <EditItemTemplate><asp:TextBox id="description" runat="server" Columns="50" /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:HyperLinkColumn HeaderText="HTML" SortExpression="htmlLink" />
    <asp:HyperLinkColumn HeaderText="Excel" SortExpression="excelLink" />
    <asp:TemplateColumn HeaderText="Minimum role" SortExpression="roleName">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "roleName") %></ItemTemplate>
      <EditItemTemplate><asp:ListBox id="minimumRoleId" runat="server" Rows="1" /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Category" SortExpression="categoryName">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "categoryName") %></ItemTemplate>
      <EditItemTemplate><asp:ListBox id="reportCategoryId" runat="server" Rows="1" /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Display order" SortExpression="displayOrder">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "displayOrder") %></ItemTemplate>
      <EditItemTemplate><asp:TextBox id="displayOrder" runat="server" Columns="4" /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:EditCommandColumn EditText="edit" UpdateText="update" CancelText="cancel" />
  </Columns>
</asp:DataGrid>
<resin:footer runat="server" />
</form>
</body>
</html>
