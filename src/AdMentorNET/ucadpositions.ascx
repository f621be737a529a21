<%@ Control Language="c#" AutoEventWireup="false" Codebehind="ucadpositions.ascx.cs" Inherits="AdMentorNET.ucadpositions" %>
<asp:PlaceHolder id="PlaceHolderBefore" runat="server" />
<asp:DataGrid id="oDataGrid" runat="server" AutoGenerateColumns="False" CellPadding="3">
	<Columns>
		<asp:TemplateColumn>
			<ItemTemplate><%# DataBinder.Eval(Container.DataItem, "name") %></ItemTemplate>
			<EditItemTemplate><asp:TextBox id="txtEditName" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>' /></EditItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Default banner">
			<ItemTemplate><%# GetDefaultBanners().Rows[GetSelectedDefaultBanner(DataBinder.Eval(Container.DataItem, "defaultbanner").ToString())]["name"] %></ItemTemplate>
			<EditItemTemplate><asp:DropDownList id="ddlEditDefaultBanner" runat="server" DataSource='<%# GetDefaultBanners() %>' DataValueField="bannerid" DataTextField="name" SelectedIndex='<%# GetSelectedDefaultBanner(DataBinder.Eval(Container.DataItem, "defaultbanner").ToString()) %>' /></EditItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Active banners">
			<ItemTemplate><%# GetInformation("active", DataBinder.Eval(Container.DataItem, "adposid").ToString()) %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Non-active banners">
			<ItemTemplate><%# GetInformation("nonactive", DataBinder.Eval(Container.DataItem, "adposid").ToString()) %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn />
		<asp:TemplateColumn />
	</Columns>
</asp:DataGrid>
<asp:PlaceHolder id="PlaceHolderAfter" runat="server" />
