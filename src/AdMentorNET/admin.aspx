<%@ Page language="c#" Codebehind="admin.aspx.cs" AutoEventWireup="false" Inherits="AdMentorNET.admin" %>
<html>
<head><title>Ad server admin</title></head>
<body>
	<form id="Form1" method="post" runat="server">
		<table width="100%">
			<tr>
				<td valign="top" width="180"><asp:PlaceHolder id="m_Menu" runat="server" /></td>
				<td valign="top">
					<h2><asp:Label id="lblHeader" runat="server" /></h2>
					<asp:PlaceHolder id="m_Content" runat="server" />
				</td>
			</tr>
		</table>
		<asp:Label id="Label1" runat="server">Ad server</asp:Label>
		<asp:HyperLink id="HyperLink1" runat="server" NavigateUrl="default.aspx">Home</asp:HyperLink>
	</form>
</body>
</html>
