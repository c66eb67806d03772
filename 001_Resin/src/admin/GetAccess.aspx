<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.admin.GetAccess" %>
