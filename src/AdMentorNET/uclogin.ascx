<%@ Control Language="c#" AutoEventWireup="false" Codebehind="uclogin.ascx.cs" Inherits="AdMentorNET.uclogin" %>
<table>
	<tr><td>Login name</td><td><asp:TextBox id="txtLogin" runat="server" /></td></tr>
	<tr><td>Password</td><td><asp:TextBox id="txtPassword" runat="server" TextMode="Password" /></td></tr>
	<tr><td></td><td><asp:Button id="btnLogin" runat="server" Text="Login" /></td></tr>
</table>
<asp:Label id="lblMessage" runat="server" />
