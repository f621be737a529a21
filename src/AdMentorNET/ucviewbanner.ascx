<%@ Control Language="c#" AutoEventWireup="false" Codebehind="ucviewbanner.ascx.cs" Inherits="AdMentorNET.ucviewbanner" %>
<table>
	<tr><td>Valid from</td><td><asp:Label id="lblStartDate" runat="server" /></td></tr>
	<tr><td>Valid to</td><td><asp:Label id="lblEndDate" runat="server" /></td></tr>
	<tr><td>Weight</td><td><asp:Label id="lblWeight" runat="server" /></td></tr>
	<tr><td>Shows</td><td><asp:Label id="lblExposures" runat="server" /></td></tr>
	<tr><td>Clicks</td><td><asp:Label id="lblClicks" runat="server" /></td></tr>
	<tr><td>Shows per day</td><td><asp:Label id="lblExpPerDay" runat="server" /></td></tr>
	<tr><td>Ratio</td><td><asp:Label id="lblRatio" runat="server" /></td></tr>
	<tr><td><asp:Label id="lblDestination" runat="server">Destination</asp:Label></td><td><asp:HyperLink id="lblRedirUrl" runat="server" Target="_blank" /></td></tr>
</table>
<p><asp:PlaceHolder id="PlaceHolder1" runat="server" /></p>
<asp:DataGrid id="oDataGrid" runat="server" AutoGenerateColumns="False" CellPadding="3">
	<Columns>
		<asp:BoundColumn DataField="dt" HeaderText="Time" />
		<asp:BoundColumn DataField="page" HeaderText="Page" />
		<asp:BoundColumn DataField="ip" HeaderText="IP" />
	</Columns>
</asp:DataGrid>
