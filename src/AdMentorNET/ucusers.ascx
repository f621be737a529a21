<%@ Control Language="c#" AutoEventWireup="false" Codebehind="ucusers.ascx.cs" Inherits="AdMentorNET.ucusers" %>
<asp:PlaceHolder id="PlaceHolderBefore" runat="server" />
<asp:DataGrid id="oDataGrid" runat="server" AutoGenerateColumns="False" CellPadding="3">
	<Columns>
		<asp:TemplateColumn>
			<ItemTemplate><%# DataBinder.Eval(Container.DataItem, "fullname") %></ItemTemplate>
			<EditItemTemplate><asp:TextBox id="txtEditFullName" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "fullname") %>' /></EditItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Login name">
			<ItemTemplate><%# DataBinder.Eval(Container.DataItem, "name") %></ItemTemplate>
			<EditItemTemplate><asp:TextBox id="txtEditName" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>' /></EditItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Password">
			<ItemTemplate>***</ItemTemplate>
			<EditItemTemplate><asp:TextBox id="txtEditPwd" runat="server" /> (empty keeps the current one)</EditItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="E-mail address">
			<ItemTemplate><%# DataBinder.Eval(Container.DataItem, "emailaddress") %></ItemTemplate>
			<EditItemTemplate><asp:TextBox id="txtEditEmailAddress" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "emailaddress") %>' /></EditItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Admin">
			<ItemTemplate><%# FixBool2(DataBinder.Eval(Container.DataItem, "admin").ToString()) ? "Yes" : "No" %></ItemTemplate>
			<EditItemTemplate><asp:CheckBox id="cbEditAdmin" runat="server" Checked='<%# FixBool2(DataBinder.Eval(Container.DataItem, "admin").ToString()) %>' /></EditItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Active banners">
			<ItemTemplate><%# GetInformation("active", DataBinder.Eval(Container.DataItem, "fldAuto").ToString()) %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Non-active banners">
			<ItemTemplate><%# GetInformation("nonactive", DataBinder.Eval(Container.DataItem, "fldAuto").ToString()) %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn />
		<asp:TemplateColumn />
	</Columns>
</asp:DataGrid>
<asp:PlaceHolder id="PlaceHolderAfter" runat="server" />
