<%@ Control Language="C#" AutoEventWireup="false" Inherits="Resin.reportFooter" %>
<p><small>Printed <%= DateTime.Now %></small></p>
