<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.Organizations" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<html>
<head><title>Resin - Organizations</title></head>
<body>
<form runat="server">
<resin:header runat="server" />
<h2>Organizations</h2>
<asp:Label id="message" runat="server" />
<asp:Panel id="listPanel" runat="server">
<asp:DataGrid id="DataGrid1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" CellPadding="3"
  OnItemDataBound="dg_ItemDataBound" OnEditCommand="dg_EditCommand" OnCancelCommand="dg_CancelCommand"
  OnUpdateCommand="dg_Update" OnPageIndexChanged="dg_PageIndexChanged">
  <HeaderStyle Font-Bold="true" />
  <PagerStyle Mode="NumericPages" />
  <Columns>
    <asp:EditCommandColumn EditText="edit" UpdateText="update" CancelText="cancel" />
    <asp:BoundColumn DataField="id" HeaderText="Id" ReadOnly="true" />
    <asp:TemplateColumn HeaderText="Name">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "name") %></ItemTemplate>
      <EditItemTemplate>
        <asp:TextBox id="name" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>' />
      </EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Data enterer">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "isDataEnterer") %></ItemTemplate>
      <EditItemTemplate>
        <asp:ListBox id="isDataEnterer" runat="server" Rows="1"><asp:ListItem Value="True" /><asp:ListItem Value="False" /></asp:ListBox>
      </EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Resource owner">
      <ItemTemplate><%# DataBinder.Eval(Container.DataItem, "isResourceOwner") %></ItemTemplate>
      <EditItemTemplate>
        <asp:ListBox id="isResourceOwner" runat="server" Rows="1"><asp:ListItem Value="True" /><asp:ListItem Value="False" /></asp:ListBox>
      </EditItemTemplate>
    </asp:TemplateColumn>
    <asp:ButtonColumn CommandName="delete" Text="delete" />
    <asp:ButtonColumn CommandName="edit" Text="edit below" />
  </Columns>
</asp:DataGrid>
<asp:Button id="addNewButton" runat="server" Text="Add new" />
</asp:Panel>
<asp:Panel id="detailPanel" runat="server">
<h3><asp:Label id="actionLabel" runat="server" Text="Add Organization" /></h3>
<input type="hidden" id="id" runat="server" />
<table>
  <tr><td>Name:</td><td><asp:TextBox id="name" runat="server" /></td></tr>
  <tr><td>Data enterer:</td><td><asp:ListBox id="isDataEnterer" runat="server" Rows="1"><asp:ListItem Value="True" /><asp:ListItem Value="False" /></asp:ListBox></td></tr>
  <tr><td>Resource owner:</td><td><asp:ListBox id="isResourceOwner" runat="server" Rows="1"><asp:ListItem Value="True" /><asp:ListItem Value="False" /></asp:ListBox></td></tr>
  <tr><td></td><td><asp:Button id="Button1" runat="server" Text="Save" /></td></tr>
</table>
</asp:Panel>
<resin:footer runat="server" />
</form>
</body>
</html>
