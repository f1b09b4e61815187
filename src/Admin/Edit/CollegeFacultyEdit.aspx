<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.Edit.CollegeFacultyEdit" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <wf:StatusMessage ID="Status" runat="server" />
    <table class="form">
        <tr><td>学校：</td><td><asp:DropDownList ID="ddlSchool" runat="server" /></td></tr>
        <tr><td>院系名称：</td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnSubmit" runat="server" Text="提交" OnClick="btnSubmit_Click" /></td></tr>
    </table>
    <asp:HiddenField ID="hidID" runat="server" />
</asp:Content>
