<%@ Control Language="c#" AutoEventWireup="false" Codebehind="ucgenhtml.ascx.cs" Inherits="AdMentorNET.ucgenhtml" %>
<table>
	<tr><td valign="top">Zones</td><td><asp:ListBox id="lbZones" runat="server" SelectionMode="Multiple" Rows="5" /></td></tr>
	<tr><td>Ad position</td><td><asp:DropDownList id="ddlAdPos" runat="server" /></td></tr>
	<tr><td></td><td><asp:Button id="btnGenerate" runat="server" Text="Generate" /></td></tr>
</table>
<p>Image with click link:<br><asp:TextBox id="txtImage" runat="server" TextMode="MultiLine" Rows="4" Columns="80" /></p>
<p>IFrame:<br><asp:TextBox id="txtIFrame" runat="server" TextMode="MultiLine" Rows="4" Columns="80" /></p>
<p>JavaScript:<br><asp:TextBox id="txtJS" runat="server" TextMode="MultiLine" Rows="4" Columns="80" /></p>
