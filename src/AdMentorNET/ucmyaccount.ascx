<%@ Control Language="c#" AutoEventWireup="false" Codebehind="ucmyaccount.ascx.cs" Inherits="AdMentorNET.ucmyaccount" %>
<table>
	<tr><td>Login name</td><td><asp:Label id="lblName" runat="server" /></td></tr>
	<tr><td>Full name</td><td><asp:TextBox id="txtFullName" runat="server" /></td></tr>
	<tr><td>E-mail address</td><td><asp:TextBox id="txtEmailAddress" runat="server" /></td></tr>
	<tr><td>New password</td><td><asp:TextBox id="txtPassword" runat="server" TextMode="Password" /> (empty keeps the current one)</td></tr>
	<tr><td></td><td><asp:Button id="btnSave" runat="server" Text="Save" /></td></tr>
</table>
<asp:Label id="lblMessage" runat="server" />
