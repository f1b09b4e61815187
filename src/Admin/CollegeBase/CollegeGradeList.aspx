<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.CollegeBase.CollegeGradeList" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <wf:StatusMessage ID="Status" runat="server" />
    学校：<asp:TextBox ID="txtCollegeName" runat="server" />
    <asp:Button ID="btnSearch" runat="server" Text="搜索" OnClick="btnSearch_Click" />
    <a href="/Admin/Edit/CollegeGradeEdit.aspx">新增年级</a>
    <asp:GridView ID="gvList" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowSorting="true"
        OnSorting="gvList_Sorting" OnRowDataBound="gvList_RowDataBound" OnRowDeleting="gvList_RowDeleting">
        <Columns>
            <asp:BoundField DataField="ID" HeaderText="编号" SortExpression="ID" />
            <asp:BoundField DataField="CollegeID" HeaderText="学校编号" SortExpression="CollegeID" />
            <asp:BoundField DataField="Grade" HeaderText="年级" SortExpression="Grade" />
            <asp:HyperLinkField Text="编辑" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="/Admin/Edit/CollegeGradeEdit.aspx?id={0}" />
            <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
        </Columns>
    </asp:GridView>
    <webdiyer:AspNetPager ID="aspNetPager" runat="server" OnPageChanging="aspNetPager_PageChanging" />
</asp:Content>
