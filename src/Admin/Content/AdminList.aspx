<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.Content.AdminList" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <wf:StatusMessage ID="Status" runat="server" />
    <a href="/Admin/Edit/AdminEdit.aspx">新增管理员</a>
    <asp:GridView ID="gvList" runat="server" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="ID" HeaderText="编号" />
            <asp:BoundField DataField="LoginName" HeaderText="用户名" />
            <asp:BoundField DataField="RealName" HeaderText="姓名" />
            <asp:BoundField DataField="Phone" HeaderText="手机号" />
            <asp:BoundField DataField="CollegeName" HeaderText="学校" />
            <asp:HyperLinkField Text="编辑" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="/Admin/Edit/AdminEdit.aspx?id={0}" />
        </Columns>
    </asp:GridView>
    <webdiyer:AspNetPager ID="aspNetPager" runat="server" OnPageChanging="aspNetPager_PageChanging" />
</asp:Content>
