<%@ Page Language="C#" AutoEventWireup="false" Inherits="Resin.error" %>
<%@ Register TagPrefix="resin" TagName="header" Src="header.ascx" %>
<%@ Register TagPrefix="resin" TagName="footer" Src="footer.ascx" %>
<html>
<head><title>Resin - Error</title></head>
<body>
<resin:header runat="server" />
<h2>An error occurred</h2>
<p>The page could not complete your request. Please go back and try again.</p>
<resin:footer runat="server" />
</body>
</html>
