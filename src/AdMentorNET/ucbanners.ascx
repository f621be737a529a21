<%@ Control Language="c#" AutoEventWireup="false" Codebehind="ucbanners.ascx.cs" Inherits="AdMentorNET.ucbanners" %>
<asp:PlaceHolder id="PlaceHolderBefore" runat="server" />
<asp:Panel id="Panel1" runat="server">
	<table>
		<tr>
			<td valign="top"><asp:Label id="Label1" runat="server">Zones</asp:Label><br><asp:ListBox id="lbFilterZones" runat="server" SelectionMode="Multiple" Rows="5" /></td>
			<td valign="top"><asp:Label id="Label3" runat="server">Advertisers</asp:Label><br><asp:ListBox id="lblAdvertisers" runat="server" SelectionMode="Multiple" Rows="5" /></td>
			<td valign="top"><asp:Label id="Label2" runat="server">Ad positions</asp:Label><br><asp:ListBox id="lblAdPositions" runat="server" SelectionMode="Multiple" Rows="5" /></td>
			<td valign="top"><asp:Label id="Label4" runat="server">Status</asp:Label><br><asp:ListBox id="lblActiveStatus" runat="server" SelectionMode="Multiple" Rows="2" /></td>
			<td valign="bottom"><asp:Button id="Button1" runat="server" Text="Filter" CausesValidation="False" /></td>
		</tr>
	</table>
</asp:Panel>
<asp:DataGrid id="oDataGrid" runat="server" AutoGenerateColumns="False" DataKeyField="bbannerid" AllowSorting="True" CellPadding="3">
	<Columns>
		<asp:TemplateColumn HeaderText="Name" SortExpression="bname">
			<ItemTemplate>
				<asp:HyperLink runat="server" NavigateUrl='<%# "admin.aspx?what=viewbanner&bid=" + DataBinder.Eval(Container.DataItem, "bbannerid") %>' Text='<%# DataBinder.Eval(Container.DataItem, "bname") %>' />
			</ItemTemplate>
			<EditItemTemplate>
				<table>
					<tr><td>Name</td><td><asp:TextBox id="txtEditName" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>' /></td></tr>
				</table>
				<asp:Panel id="panelRegular" runat="server"><table>
					<tr><td>Redirect URL</td><td><asp:TextBox id="txtEditRedirUrl" runat="server" Columns="60" Text='<%# DataBinder.Eval(Container.DataItem, "redirurl") %>' /></td></tr>
					<tr><td>Image URL</td><td><asp:TextBox id="txtEditGifUrl" runat="server" Columns="60" Text='<%# DataBinder.Eval(Container.DataItem, "gifurl") %>' /></td></tr>
					<tr><td>Alt text</td><td><asp:TextBox id="txtEditAlttext" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "alttext") %>' /></td></tr>
				</table></asp:Panel>
				<asp:Panel id="panelHTML" runat="server"><table>
					<tr><td>HTML code</td><td><asp:TextBox id="txtEditHTMLCode" runat="server" TextMode="MultiLine" Rows="6" Columns="60" Text='<%# DataBinder.Eval(Container.DataItem, "htmlcode") %>' /></td></tr>
				</table></asp:Panel>
				<table>
					<tr><td>Weight</td><td><asp:TextBox id="txtEditWeight" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "weight") %>' /></td></tr>
					<tr><td>Ad position</td><td><asp:DropDownList id="lbEditAdPosition" runat="server" DataSource='<%# GetAdpos() %>' DataValueField="adposid" DataTextField="name" SelectedIndex='<%# GetSelectedAdpos(DataBinder.Eval(Container.DataItem, "adpos_id").ToString()) %>' /></td></tr>
					<tr><td>Valid from</td><td>
						<asp:DropDownList id="lblDayStart" runat="server" DataSource='<%# Cal_GetDays() %>' SelectedIndex='<%# Cal_GetDay(DataBinder.Eval(Container.DataItem, "validfromdate").ToString(), "start") %>' />
						<asp:DropDownList id="lblMonthStart" runat="server" DataSource='<%# Cal_GetMonths() %>' SelectedIndex='<%# Cal_GetMonth(DataBinder.Eval(Container.DataItem, "validfromdate").ToString(), "start") %>' />
						<asp:DropDownList id="lblYearStart" runat="server" DataSource='<%# Cal_GetYears() %>' SelectedIndex='<%# Cal_GetYear(DataBinder.Eval(Container.DataItem, "validfromdate").ToString(), "start") %>' />
					</td></tr>
					<tr><td>Valid to</td><td>
						<asp:DropDownList id="lblDayEnd" runat="server" DataSource='<%# Cal_GetDays() %>' SelectedIndex='<%# Cal_GetDay(DataBinder.Eval(Container.DataItem, "validtodate").ToString(), "end") %>' />
						<asp:DropDownList id="lblMonthEnd" runat="server" DataSource='<%# Cal_GetMonths() %>' SelectedIndex='<%# Cal_GetMonth(DataBinder.Eval(Container.DataItem, "validtodate").ToString(), "end") %>' />
						<asp:DropDownList id="lblYearEnd" runat="server" DataSource='<%# Cal_GetYears() %>' SelectedIndex='<%# Cal_GetYear(DataBinder.Eval(Container.DataItem, "validtodate").ToString(), "end") %>' />
					</td></tr>
					<tr><td><asp:Label id="lblEditMaxClicks" runat="server">Max clicks (0 = no limit)</asp:Label></td><td>
						<asp:TextBox id="txtEditMaxClicks" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "maxclicks") %>' />
						<asp:RangeValidator id="RangevalidatorEditMaxClicks" runat="server" ControlToValidate="txtEditMaxClicks" Type="Integer" MinimumValue="0" MaximumValue="2147483647" ErrorMessage="A whole number, 0 or more" />
					</td></tr>
					<tr><td>Max impressions (0 = no limit)</td><td><asp:TextBox id="txtEditMaxImpressions" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "maximpressions") %>' /></td></tr>
					<tr><td>Advertiser</td><td><asp:DropDownList id="lblAdvertiser" runat="server" DataSource='<%# GetAdvertisers() %>' DataValueField="fldAuto" DataTextField="fullname" SelectedIndex='<%# GetSelectedAdvertiser(DataBinder.Eval(Container.DataItem, "advid").ToString()) %>' /></td></tr>
					<tr><td valign="top">Zones</td><td><asp:ListBox id="lbEditZones" runat="server" SelectionMode="Multiple" Rows="5" DataSource='<%# GetZones() %>' DataValueField="zoneid" DataTextField="zonename" /></td></tr>
				</table>
			</EditItemTemplate>
		</asp:TemplateColumn>
		<asp:BoundColumn DataField="zones" HeaderText="Zones" ReadOnly="True" />
		<asp:BoundColumn DataField="pname" HeaderText="Ad position" SortExpression="pname" ReadOnly="True" />
		<asp:BoundColumn DataField="bweight" HeaderText="Weight" SortExpression="bweight" ReadOnly="True" />
		<asp:BoundColumn DataField="bshowcount" HeaderText="Shows" SortExpression="bshowcount" ReadOnly="True" />
		<asp:BoundColumn DataField="bclickcount" HeaderText="Clicks" SortExpression="bclickcount" ReadOnly="True" />
		<asp:TemplateColumn />
		<asp:TemplateColumn />
	</Columns>
</asp:DataGrid>
<asp:PlaceHolder id="PlaceHolderAfter" runat="server" />
