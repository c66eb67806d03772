<%@ Control Language="C#" AutoEventWireup="false" Inherits="Resin.analysis.InventoryAggregateParameterControl" %>
<%@ Register TagPrefix="jalsano" Namespace="Jalsano.Web.UI.WebControls" Assembly="Jalsano.Web.UI.WebControls" %>
<asp:ValidationSummary id="valSum" runat="server" Visible="false" HeaderText="Please correct the following:" />
<h3>Resource types</h3>
<p>Choose the resource types to report on (none chosen: all). Type in the box to filter the list.</p>
<jalsano:DoubleList id="resourceTypeDoubleList" runat="server" ShowAvailableFilterTextBox="true" ShowMoveAllButtons="true" AutoSort="true" />
<h3>Counties</h3>
<p>Choose the counties to report on (none chosen: all).</p>
<jalsano:DoubleList id="countyDoubleList" runat="server" ShowMoveAllButtons="true" AutoSort="true" />
<asp:Panel id="radiusPanel" runat="server">
<h3>Radius from City/Town</h3>
<p>City/town: <asp:ListBox id="cityId" runat="server" Rows="1" />
  Distance: <asp:TextBox id="distance" runat="server" Columns="5" /> miles
  <asp:RangeValidator id="distanceRangeVal" runat="server" ControlToValidate="distance" Type="Double" MinimumValue="0" MaximumValue="500"
    ErrorMessage="The distance from a city/town must be a number from 0 to 500 miles." Text="*" Display="Dynamic" />
  <input type="hidden" id="cityName" runat="server" /></p>
<h3>Radius from Point</h3>
<p>Latitude: <asp:TextBox id="lat" runat="server" Columns="10" />
  <asp:RangeValidator id="latRangeVal" runat="server" ControlToValidate="lat" Type="Double" MinimumValue="-90" MaximumValue="90"
    ErrorMessage="The latitude must be a number from -90 to 90." Text="*" Display="Dynamic" />
  Longitude: <asp:TextBox id="longitude" runat="server" Columns="10" />
  <asp:RangeValidator id="longRangeVal" runat="server" ControlToValidate="longitude" Type="Double" MinimumValue="-180" MaximumValue="180"
    ErrorMessage="The longitude must be a number from -180 to 180." Text="*" Display="Dynamic" />
  Distance: <asp:TextBox id="distance2" runat="server" Columns="5" /> miles
  <asp:RangeValidator id="Rangevalidator1" runat="server" ControlToValidate="distance2" Type="Double" MinimumValue="0" MaximumValue="500"
    ErrorMessage="The distance from a point must be a number from 0 to 500 miles." Text="*" Display="Dynamic" /></p>
</asp:Panel>
<p><asp:Button id="submitButton" runat="server" Text="View report" />
  <asp:Button id="cancelButton" runat="server" Text="Cancel" CausesValidation="false" /></p>
