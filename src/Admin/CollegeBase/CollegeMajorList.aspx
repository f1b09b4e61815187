<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.CollegeBase.CollegeMajorList" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <wf:StatusMessage ID="Status" runat="server" />
    学校：<asp:TextBox ID="txtCollegeName" runat="server" />
    院系：<asp:TextBox ID="txtFacultyName" runat="server" />
    专业：<asp:TextBox ID="txtName" runat="server" />
    <asp:Button ID="btnSearch" runat="server" Text="搜索" OnClick="btnSearch_Click" />
    <a href="/Admin/Edit/CollegeMajorEdit.aspx">新增专业</a>
    <asp:GridView ID="gvList" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowSorting="true"
        OnSorting="gvList_Sorting" OnRowDataBound="gvList_RowDataBound" OnRowDeleting="gvList_RowDeleting">
        <Columns>
            <asp:BoundField DataField="ID" HeaderText="编号" SortExpression="ID" />
            <asp:BoundField DataField="CollegeID" HeaderText="学校编号" SortExpression="CollegeID" />
            <asp:BoundField DataField="CollegeFacultyID" HeaderText="院系编号" SortExpression="CollegeFacultyID" />
            <asp:BoundField DataField="MajorName" HeaderText="专业" SortExpression="MajorName" />
            <asp:HyperLinkField Text="编辑" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="/Admin/Edit/CollegeMajorEdit.aspx?id={0}" />
            <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
        </Columns>
    </asp:GridView>
    <webdiyer:AspNetPager ID="aspNetPager" runat="server" OnPageChanging="aspNetPager_PageChanging" />
</asp:Content>
