<%@ Application Inherits="Resin.Global" Language="C#" %>
