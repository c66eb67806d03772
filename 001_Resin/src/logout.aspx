<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.logout" %>
