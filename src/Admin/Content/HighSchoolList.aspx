<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.Content.HighSchoolList" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <wf:StatusMessage ID="Status" runat="server" />
    <a href="/Admin/Edit/HighSchoolEdit.aspx">新增高中</a>
    <asp:GridView ID="gvList" runat="server" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="ID" HeaderText="编号" />
            <asp:BoundField DataField="SchoolName" HeaderText="高中名称" />
            <asp:BoundField DataField="Province" HeaderText="省份" />
            <asp:BoundField DataField="City" HeaderText="城市" />
            <asp:BoundField DataField="Area" HeaderText="区县" />
            <asp:HyperLinkField Text="编辑" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="/Admin/Edit/HighSchoolEdit.aspx?id={0}" />
        </Columns>
    </asp:GridView>
    <webdiyer:AspNetPager ID="aspNetPager" runat="server" OnPageChanging="aspNetPager_PageChanging" />
</asp:Content>
