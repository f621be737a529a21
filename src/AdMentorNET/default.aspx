<%@ Page language="c#" Codebehind="default.aspx.cs" AutoEventWireup="false" Inherits="AdMentorNET._default" %>
<html>
<head><title>Ad server</title></head>
<body>
	<form id="Form1" method="post" runat="server">
		<h2><asp:Label id="lblHeader" runat="server">Ad server</asp:Label></h2>
		<p><asp:Label id="Label1" runat="server">Banners are served by admentorserve.aspx; manage them in the admin interface.</asp:Label></p>
		<asp:HyperLink id="HyperLink1" runat="server" NavigateUrl="admin.aspx">Go to the admin interface</asp:HyperLink>
	</form>
</body>
</html>
