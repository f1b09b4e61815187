<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.Content.VolunteerResultList" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <wf:StatusMessage ID="Status" runat="server" />
    <asp:DropDownList ID="ddlFilterType" runat="server">
        <asp:ListItem Value="Name">姓名</asp:ListItem>
        <asp:ListItem Value="Phone">手机号</asp:ListItem>
        <asp:ListItem Value="Year">年份</asp:ListItem>
        <asp:ListItem Value="CollegeArea">校区</asp:ListItem>
        <asp:ListItem Value="CollegeFaculty">学院</asp:ListItem>
        <asp:ListItem Value="CollegeMajor">专业</asp:ListItem>
        <asp:ListItem Value="HighSchool">目标高中</asp:ListItem>
    </asp:DropDownList>
    <asp:TextBox ID="txtFilterValue" runat="server" />
    <asp:Button ID="btnSearch" runat="server" Text="搜索" OnClick="btnSearch_Click" />
    <asp:Button ID="btnSubmit" runat="server" Text="导出全部" OnClick="btnSubmit_Click" />
    <asp:Button ID="btnImport" runat="server" Text="导出队长" OnClick="btnImport_Click" />
    <asp:GridView ID="gvList" runat="server" DataKeyNames="ID" AllowSorting="true" OnRowDeleting="gvList_RowDeleting" OnSorting="gvList_Sorting" OnRowDataBound="gvList_RowDataBound" />
    <table>
        <tr>
            <th>姓名</th><th>手机号</th><th>学校</th><th>校区</th><th>学院</th><th>专业</th><th>年级</th>
            <th>目标省份</th><th>目标城市</th><th>目标区</th><th>目标高中</th><th>状态</th><th>报名时间</th>
            <asp:Repeater ID="rpHearder" runat="server"><ItemTemplate><th><%# Eval("Question") %></th></ItemTemplate></asp:Repeater>
            <th>操作</th>
        </tr>
        <asp:Repeater ID="rpList" runat="server" OnItemDataBound="rpList_ItemDataBound" OnItemCommand="rpList_ItemCommand">
            <ItemTemplate>
                <tr>
                    <td><%# Eval("Name") %></td><td><%# Eval("Phone") %></td><td><%# Eval("School") %></td>
                    <td><%# Eval("CollegeArea") %></td><td><%# Eval("CollegeFaculty") %></td><td><%# Eval("CollegeMajor") %></td>
                    <td><%# Eval("CollegeGrade") %></td><td><%# Eval("TargetProvince") %></td><td><%# Eval("TargetCity") %></td>
                    <td><%# Eval("TargetArea") %></td><td><%# Eval("HighSchool") %></td><td><%# Eval("Status") %></td><td><%# Eval("CreateDate") %></td>
                    <asp:Repeater ID="rpQuestion" runat="server"><ItemTemplate><td><%# Eval("Answer") %></td></ItemTemplate></asp:Repeater>
                    <td><asp:LinkButton ID="btnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("ID") %>' Text="删除" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <webdiyer:AspNetPager ID="aspNetPager" runat="server" OnPageChanging="aspNetPager_PageChanging" />
</asp:Content>
