<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin._default" %>
