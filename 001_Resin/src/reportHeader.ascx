<%@ Control Language="C#" AutoEventWireup="false" Inherits="Resin.reportHeader" %>
<h2><%= ReportTitle %></h2>
