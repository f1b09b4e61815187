<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.Content.CollegeSchoolList" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <wf:StatusMessage ID="Status" runat="server" />
    学校：<asp:TextBox ID="txtName" runat="server" />
    <asp:Button ID="btnSearch" runat="server" Text="搜索" OnClick="btnSearch_Click" />
    <a href="/Admin/Edit/CollegeSchoolEdit.aspx">新增学校</a>
    <div class="import-pop">
        导入（Excel，列：学校名称、校区、院系、专业）：<asp:FileUpload ID="uploadFile" runat="server" />
        <asp:Button ID="btnImport" runat="server" Text="导入" OnClick="btnImport_Click" />
    </div>
    <asp:GridView ID="gvList" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowSorting="true"
        OnSorting="gvList_Sorting" OnRowDataBound="gvList_RowDataBound" OnRowDeleting="gvList_RowDeleting">
        <Columns>
            <asp:BoundField DataField="ID" HeaderText="编号" SortExpression="ID" />
            <asp:BoundField DataField="Name" HeaderText="学校名称" SortExpression="Name" />
            <asp:BoundField DataField="Status" HeaderText="状态" SortExpression="Status" />
            <asp:BoundField DataField="CreateDate" HeaderText="创建时间" SortExpression="CreateDate" />
            <asp:HyperLinkField Text="编辑" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="/Admin/Edit/CollegeSchoolEdit.aspx?id={0}" />
            <asp:HyperLinkField Text="必要资料" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="/Admin/Edit/CollegeSchoolResInfo.aspx?id={0}" />
            <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
        </Columns>
    </asp:GridView>
    <webdiyer:AspNetPager ID="aspNetPager" runat="server" OnPageChanging="aspNetPager_PageChanging" />
</asp:Content>
