<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.dataentry.ResourceTypesByLocation2" %>
<%@ Register TagPrefix="resin" TagName="header" Src="~/header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="~/footer.ascx" %>
<html>
<head><title>Resin - Inventory</title>
<style>.EmergencyDataGridHeader { background-color: <%= System.Drawing.ColorTranslator.ToHtml((System.Drawing.Color)Application["emergencyColor"]) %>; }</style>
</head>
<body>
<form id="ResourceTypesByLocation" runat="server">
<resin:header runat="server" />
<h2>Inventory of <%= Server.HtmlEncode(so.SelectedLocationName) %></h2>
<asp:DataGrid id="dg" runat="server" AutoGenerateColumns="false" CellPadding="4" BorderWidth="1">
  <HeaderStyle Font-Bold="true" />
  <Columns>
    <asp:ButtonColumn HeaderText="Resource type" DataTextField="name" CommandName="expand" />
    <asp:TemplateColumn HeaderText="Entered">
      <EditItemTemplate>
        <asp:Repeater id="resourceRepeater" runat="server" OnItemDataBound="rp_DataItemBound" OnItemCommand="rp_ItemCommand">
          <HeaderTemplate><table cellpadding="3"><tr><th>Resource</th>
            <asp:Repeater id="headerRepeater" runat="server" OnItemDataBound="headerRepeater_ItemDataBound">
              <ItemTemplate><th id="ddHeaderCell" runat="server" colspan="2"><%# DataBinder.Eval(Container.DataItem, "inputLabel") %></th></ItemTemplate>
            </asp:Repeater></tr>
          </HeaderTemplate>
          <ItemTemplate><tr><td><%# DataBinder.Eval(Container.DataItem, "name") %> (<%# DataBinder.Eval(Container.DataItem, "unitAbbreviation") %>)</td>
            <asp:Repeater id="inventoryRepeater" runat="server">
              <ItemTemplate><td id="valueCell" runat="server" EnableViewState="false"><input type="hidden" id="id" runat="server" value='<%# DataBinder.Eval(Container.DataItem, "id") %>' /><input type="hidden" id="resourceId" runat="server" value='<%# DataBinder.Eval(Container.DataItem, "resourceId") %>' /><input type="hidden" id="dataDescriptorId" runat="server" value='<%# DataBinder.Eval(Container.DataItem, "dataDescriptorId") %>' /><input type="hidden" id="originalValue" runat="server" value='<%# DataBinder.Eval(Container.DataItem, "value") %>' /><asp:TextBox id="value" runat="server" Columns="6" Text='<%# DataBinder.Eval(Container.DataItem, "value") %>' /></td><td id="validatorCell" runat="server"><asp:CompareValidator runat="server" ControlToValidate="value" Operator="DataTypeCheck" Type="Integer" Display="Dynamic" Text="*" ErrorMessage="Values must be whole numbers." /></td></ItemTemplate>
            </asp:Repeater></tr>
          </ItemTemplate>
          <FooterTemplate>
            <tr><td id="valSumCell" runat="server" colspan='<%# cols %>'><asp:ValidationSummary runat="server" /></td></tr>
            <tr><td id="submitCell" runat="server" colspan='<%# cols %>'><input type="checkbox" name="all" id="all" /><label for="all">Save every value again, also the unchanged ones</label> <asp:Button id="submitButton" runat="server" Text="Submit" CommandName="submit" /> <asp:Button id="cancelButton" runat="server" Text="Cancel" CommandName="cancel" CausesValidation="false" /></td></tr>
            </table>
          </FooterTemplate>
        </asp:Repeater>
      </EditItemTemplate>
    </asp:TemplateColumn>
    <asp:TemplateColumn HeaderText="Emergency data entered" HeaderStyle-CssClass="EmergencyDataGridHeader" />
  </Columns>
</asp:DataGrid>
<resin:footer runat="server" />
</form>
</body>
</html>
