<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.Shop.Edit.ProductEdit" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <wf:StatusMessage ID="Status" runat="server" />
    <table class="form">
        <tr><td>用户名：</td><td><asp:TextBox ID="txtTitle" runat="server" /></td></tr>
        <tr><td>类型：</td><td><asp:DropDownList ID="ddlType" runat="server" /><asp:RadioButtonList ID="RadioButtonList1" runat="server" /></td></tr>
        <tr><td>姓名：</td><td><asp:TextBox ID="txtRealName" runat="server" /></td></tr>
        <tr><td>密码：</td><td><asp:TextBox ID="txtPassWord" runat="server" TextMode="Password" /></td></tr>
        <tr><td>手机号：</td><td><asp:TextBox ID="txtPhone" runat="server" /></td></tr>
        <tr><td>角色：</td><td>
            <asp:RadioButtonList ID="rdRole" runat="server" RepeatDirection="Horizontal">
                <asp:ListItem Value="1" Selected="True">管理员</asp:ListItem>
                <asp:ListItem Value="2">会员</asp:ListItem>
            </asp:RadioButtonList></td></tr>
        <tr><td>学校：</td><td><asp:DropDownList ID="ddlSchool" runat="server" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnSubmit" runat="server" Text="提交" OnClick="btnSubmit_Click" /></td></tr>
    </table>
    <asp:HiddenField ID="hidID" runat="server" />
</asp:Content>
