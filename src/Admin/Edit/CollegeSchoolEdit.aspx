<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.Edit.CollegeSchoolEdit" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <wf:StatusMessage ID="Status" runat="server" />
    <table class="form">
        <tr><td>学校名称：</td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
        <tr><td>Logo：</td><td><asp:FileUpload ID="fileLogo" runat="server" />
            <asp:Image ID="imgLogo" runat="server" Visible="false" Height="60" /><asp:Button ID="btnLogo" runat="server" Text="删除" Visible="false" OnClick="btnLogo_Click" /></td></tr>
        <tr><td>Banner：</td><td><asp:FileUpload ID="fileBanner" runat="server" />
            <asp:Image ID="imgBanner" runat="server" Visible="false" Height="60" /><asp:Button ID="btnBanner" runat="server" Text="删除" Visible="false" OnClick="btnBanner_Click" /></td></tr>
        <tr><td>公众号：</td><td><asp:TextBox ID="txtWeiXin" runat="server" /></td></tr>
        <tr><td>公众号二维码：</td><td><asp:FileUpload ID="fileEwmImg" runat="server" />
            <asp:Image ID="imgEwmImg" runat="server" Visible="false" Height="60" /><asp:Button ID="btnEwmImg" runat="server" Text="删除" Visible="false" OnClick="btnEwmImg_Click" /></td></tr>
        <tr><td>公众号链接：</td><td><asp:TextBox ID="txtWeiXinUrl" runat="server" /></td></tr>
        <tr><td>状态：</td><td>
            <asp:RadioButtonList ID="rdStatus" runat="server" RepeatDirection="Horizontal">
                <asp:ListItem Value="1" Selected="True">启用</asp:ListItem>
                <asp:ListItem Value="0">禁用</asp:ListItem>
            </asp:RadioButtonList></td></tr>
        <tr><td>创建时间：</td><td><asp:TextBox ID="txtCreateDate" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>修改时间：</td><td><asp:TextBox ID="txtUpdateDate" runat="server" ReadOnly="true" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnSubmit" runat="server" Text="提交" OnClick="btnSubmit_Click" /></td></tr>
    </table>
    <asp:HiddenField ID="hidID" runat="server" />
</asp:Content>
