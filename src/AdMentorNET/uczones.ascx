<%@ Control Language="c#" AutoEventWireup="false" Codebehind="uczones.ascx.cs" Inherits="AdMentorNET.uczones" %>
<asp:PlaceHolder id="PlaceHolderBefore" runat="server" />
<asp:DataGrid id="oDataGrid" runat="server" AutoGenerateColumns="False" CellPadding="3">
	<Columns>
		<asp:TemplateColumn>
			<ItemTemplate><%# DataBinder.Eval(Container.DataItem, "zonename") %></ItemTemplate>
			<EditItemTemplate><asp:TextBox id="txtEditName" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "zonename") %>' /></EditItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Description">
			<ItemTemplate><%# DataBinder.Eval(Container.DataItem, "descr") %></ItemTemplate>
			<EditItemTemplate><asp:TextBox id="txtEditDescr" runat="server" Columns="50" Text='<%# DataBinder.Eval(Container.DataItem, "descr") %>' /></EditItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Active banners">
			<ItemTemplate><%# GetInformation("active", DataBinder.Eval(Container.DataItem, "zoneid").ToString()) %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Non-active banners">
			<ItemTemplate><%# GetInformation("nonactive", DataBinder.Eval(Container.DataItem, "zoneid").ToString()) %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn />
		<asp:TemplateColumn />
	</Columns>
</asp:DataGrid>
<asp:PlaceHolder id="PlaceHolderAfter" runat="server" />
