<%@ Control Language="C#" AutoEventWireup="false" Inherits="Resin.footer" %>
<hr />
<small>Resource Inventory</small>
