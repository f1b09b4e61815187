<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.Edit.CollegeMajorEdit" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <wf:StatusMessage ID="Status" runat="server" />
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <table class="form">
                <tr><td>学校：</td><td><asp:DropDownList ID="ddlSchool" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSchool_SelectedIndexChanged" /></td></tr>
                <tr><td>院系：</td><td><asp:DropDownList ID="ddlFaculty" runat="server" /></td></tr>
            </table>
        </ContentTemplate>
    </asp:UpdatePanel>
    <table class="form">
        <tr><td>专业名称：</td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnSubmit" runat="server" Text="提交" OnClick="btnSubmit_Click" /></td></tr>
    </table>
    <asp:HiddenField ID="hidID" runat="server" />
</asp:Content>
