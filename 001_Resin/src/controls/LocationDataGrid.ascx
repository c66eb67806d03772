<%@ Control Language="C#" AutoEventWireup="false" Inherits="Resin.controls.LocationDataGrid" %>
<asp:DataGrid id="_dg" runat="server" CellPadding="4" />
