<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.Shop.Edit.MaterialEdit" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <wf:StatusMessage ID="Status" runat="server" />
    <table class="form">
        <tr><td>标题：</td><td><asp:TextBox ID="txtTitle" runat="server" /></td></tr>
        <tr><td>学校：</td><td><asp:DropDownList ID="ddlCollege" runat="server" /></td></tr>
        <tr><td>文件：</td><td><asp:FileUpload ID="fileMaterial" runat="server" /> <asp:Literal ID="litMaterialFile" runat="server" /></td></tr>
        <tr><td>备注：</td><td><asp:TextBox ID="txtRemarks" runat="server" TextMode="MultiLine" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnSubmit" runat="server" Text="提交" OnClick="btnSubmit_Click" /></td></tr>
    </table>
    <asp:HiddenField ID="hidID" runat="server" />
</asp:Content>
