<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.Edit.HighSchoolEdit" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <wf:StatusMessage ID="Status" runat="server" />
    <table class="form">
        <tr><td>省份：</td><td><asp:TextBox ID="txtProvince" runat="server" /></td></tr>
        <tr><td>城市：</td><td><asp:TextBox ID="txtCity" runat="server" /></td></tr>
        <tr><td>区县：</td><td><asp:TextBox ID="txtArea" runat="server" /></td></tr>
        <tr><td>高中名称：</td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnSubmit" runat="server" Text="提交" OnClick="btnSubmit_Click" /></td></tr>
    </table>
    <asp:HiddenField ID="hidID" runat="server" />
</asp:Content>
