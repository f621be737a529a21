<%@ Control Language="c#" AutoEventWireup="false" Codebehind="ucstats.ascx.cs" Inherits="AdMentorNET.ucstats" %>
<asp:PlaceHolder id="PlaceHolderBefore" runat="server" />
<asp:Panel id="Panel1" runat="server">
	<table>
		<tr>
			<td valign="top"><asp:Label id="Label1" runat="server">Zones</asp:Label><br><asp:ListBox id="lbFilterZones" runat="server" SelectionMode="Multiple" Rows="5" /></td>
			<td valign="top"><asp:Label id="Label3" runat="server">Advertisers</asp:Label><br><asp:ListBox id="lblAdvertisers" runat="server" SelectionMode="Multiple" Rows="5" /></td>
			<td valign="top"><asp:Label id="Label2" runat="server">Ad positions</asp:Label><br><asp:ListBox id="lblAdPositions" runat="server" SelectionMode="Multiple" Rows="5" /></td>
		</tr>
	</table>
	<asp:Label id="Label4" runat="server">From</asp:Label>
	<asp:DropDownList id="ddlYearStart" runat="server" DataSource='<%# GetYears() %>' SelectedIndex='<%# GetYear("start") %>' />
	<asp:DropDownList id="ddlMonthStart" runat="server" DataSource='<%# GetMonths() %>' SelectedIndex='<%# GetMonth("start") %>' />
	<asp:DropDownList id="ddlDayStart" runat="server" DataSource='<%# GetDays() %>' SelectedIndex='<%# GetDay("start") %>' />
	<asp:Label id="Label5" runat="server">to</asp:Label>
	<asp:DropDownList id="ddlYearEnd" runat="server" DataSource='<%# GetYears() %>' SelectedIndex='<%# GetYear("end") %>' />
	<asp:DropDownList id="ddlMonthEnd" runat="server" DataSource='<%# GetMonths() %>' SelectedIndex='<%# GetMonth("end") %>' />
	<asp:DropDownList id="ddlDayEnd" runat="server" DataSource='<%# GetDays() %>' SelectedIndex='<%# GetDay("end") %>' />
	<br>
	<asp:Button id="Button1" runat="server" Text="Totals" />
	<asp:Button id="Button2" runat="server" Text="Per day/banner" />
	<asp:Button id="Button3" runat="server" Text="Per day" />
</asp:Panel>
<h3><asp:Label id="lblReportName" runat="server" /></h3>
<asp:DataGrid id="oDataGrid" runat="server" AutoGenerateColumns="False" AllowSorting="True" ShowFooter="True" CellPadding="3">
	<Columns>
		<asp:BoundColumn DataField="bname" HeaderText="Banner" SortExpression="bname" />
		<asp:BoundColumn DataField="pname" HeaderText="Ad position" SortExpression="pname" />
		<asp:BoundColumn DataField="bshowcount" HeaderText="Shows" />
		<asp:BoundColumn DataField="bclickcount" HeaderText="Clicks" />
		<asp:TemplateColumn HeaderText="Ratio">
			<ItemTemplate><%# ClickRatio(DataBinder.Eval(Container.DataItem, "bshowcount").ToString(), DataBinder.Eval(Container.DataItem, "bclickcount").ToString(), DataBinder.Eval(Container.DataItem, "bishtml").ToString(), DataBinder.Eval(Container.DataItem, "bcantrackclicks").ToString()) %></ItemTemplate>
		</asp:TemplateColumn>
	</Columns>
</asp:DataGrid>
<asp:DataGrid id="oDataGrid2" runat="server" AutoGenerateColumns="False" CellPadding="3">
	<Columns>
		<asp:BoundColumn DataField="datum" HeaderText="Date" />
		<asp:BoundColumn DataField="bname" HeaderText="Banner" />
		<asp:BoundColumn DataField="pname" HeaderText="Ad position" />
		<asp:BoundColumn DataField="bshowcount" HeaderText="Shows" />
		<asp:BoundColumn DataField="bclickcount" HeaderText="Clicks" />
	</Columns>
</asp:DataGrid>
<asp:DataGrid id="oDataGrid3" runat="server" AutoGenerateColumns="False" CellPadding="3">
	<Columns>
		<asp:BoundColumn DataField="datum" HeaderText="Date" />
		<asp:BoundColumn DataField="bshowcount" HeaderText="Shows" />
		<asp:BoundColumn DataField="bclickcount" HeaderText="Clicks" />
	</Columns>
</asp:DataGrid>
<asp:PlaceHolder id="PlaceHolderAfter" runat="server" />
