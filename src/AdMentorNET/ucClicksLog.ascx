<%@ Control Language="c#" AutoEventWireup="false" Codebehind="ucClicksLog.ascx.cs" Inherits="AdMentorNET.ucClicksLog" %>
<asp:DataGrid id="oDataGrid" runat="server" AutoGenerateColumns="False" CellPadding="3">
	<Columns>
		<asp:BoundColumn DataField="dt" HeaderText="Time" />
		<asp:BoundColumn DataField="name" HeaderText="Banner" />
		<asp:BoundColumn DataField="page" HeaderText="Page" />
		<asp:BoundColumn DataField="ip" HeaderText="IP" />
	</Columns>
</asp:DataGrid>
