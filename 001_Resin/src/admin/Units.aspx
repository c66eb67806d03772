<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.admin.Units" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<html>
<head><title>Resin - Units</title></head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2>Units</h2>
<p><asp:Label id="message" runat="server" EnableViewState="false" /></p>
<asp:DataGrid id="dg" runat="server" AutoGenerateColumns="false" CellPadding="3"
  OnDataBinding="dg_DataBinding" OnItemDataBound="dg_ItemDataBound" OnItemCommand="dg_ItemCommand">
  <Columns>
    <asp:EditCommandColumn EditText="edit" CancelText="cancel" UpdateText="update" />
    <asp:TemplateColumn HeaderText="Code">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "code") %></ItemTemplate>
      <EditItemTemplate> <asp:TextBox id="code" runat="server" ReadOnly="true" Text='<%# DataBinder.Eval(Container.DataItem, "code") %>' /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Name">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "name") %></ItemTemplate>
      <EditItemTemplate><asp:TextBox id="name" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>' /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Abbreviation">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "abbreviation") %></ItemTemplate>
      <EditItemTemplate><asp:TextBox id="abbreviation" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "abbreviation") %>' /></EditItemTemplate>
    </asp:TemplateColumn>
    <asp:ButtonColumn Text="delete" CommandName="delete" />
  </Columns>
</asp:DataGrid>
<p><asp:Button id="addNewButton" runat="server" Text="Add new unit" OnClick="addNewButton_Click" /></p>
<resin:footer runat="server" />
</form>
</body>
</html>
