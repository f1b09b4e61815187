<%@ Page Language="C#" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>后台登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>后台登录</h3>
        <p><asp:Literal ID="litMsg" runat="server" /></p>
        <p>用户名：<asp:TextBox ID="txtUserName" runat="server" /></p>
        <p>密码：<asp:TextBox ID="txtPassWord" runat="server" TextMode="Password" /></p>
        <asp:Button ID="btnLogin" runat="server" Text="登录" OnClick="btnLogin_Click" />
    </form>
</body>
</html>
