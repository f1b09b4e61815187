<%@ Page Language="C#" MasterPageFile="~/Admin/MasterPage/Site.Master" AutoEventWireup="true" Inherits="RegistrationSystem.Admin.Edit.CollegeSchoolResInfo" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <wf:StatusMessage ID="Status" runat="server" />
    <table class="form">
        <tr><td>学校：</td><td><asp:TextBox ID="txtName" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>姓名：</td><td><asp:RadioButtonList ID="rdName" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1">必填</asp:ListItem><asp:ListItem Value="0">不填</asp:ListItem></asp:RadioButtonList></td></tr>
        <tr><td>学号：</td><td><asp:RadioButtonList ID="rdStudentCode" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1">必填</asp:ListItem><asp:ListItem Value="0">不填</asp:ListItem></asp:RadioButtonList></td></tr>
        <tr><td>手机号：</td><td><asp:RadioButtonList ID="rdPhone" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1">必填</asp:ListItem><asp:ListItem Value="0">不填</asp:ListItem></asp:RadioButtonList></td></tr>
        <tr><td>QQ：</td><td><asp:RadioButtonList ID="rdQQ" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1">必填</asp:ListItem><asp:ListItem Value="0">不填</asp:ListItem></asp:RadioButtonList></td></tr>
        <tr><td>微信：</td><td><asp:RadioButtonList ID="rdWeiXin" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1">必填</asp:ListItem><asp:ListItem Value="0">不填</asp:ListItem></asp:RadioButtonList></td></tr>
        <tr><td>邮箱：</td><td><asp:RadioButtonList ID="rdEmail" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1">必填</asp:ListItem><asp:ListItem Value="0">不填</asp:ListItem></asp:RadioButtonList></td></tr>
        <tr><td>身份证：</td><td><asp:RadioButtonList ID="rdCardID" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1">必填</asp:ListItem><asp:ListItem Value="0">不填</asp:ListItem></asp:RadioButtonList></td></tr>
        <tr><td>目标地区：</td><td><asp:RadioButtonList ID="rdArea" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1">必填</asp:ListItem><asp:ListItem Value="0">不填</asp:ListItem></asp:RadioButtonList></td></tr>
        <tr><td>目标高中：</td><td><asp:RadioButtonList ID="rdHighSchool" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1">必填</asp:ListItem><asp:ListItem Value="0">不填</asp:ListItem></asp:RadioButtonList></td></tr>
        <tr><td>申请队长：</td><td><asp:RadioButtonList ID="rdCaptain" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1">必填</asp:ListItem><asp:ListItem Value="0">不填</asp:ListItem></asp:RadioButtonList></td></tr>
        <tr><td>状态：</td><td><asp:RadioButtonList ID="rdStatus" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1">启用</asp:ListItem><asp:ListItem Value="0">禁用</asp:ListItem></asp:RadioButtonList></td></tr>
    </table>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <p>面试问题（最多 8 个）：<asp:Button ID="btnAddQuestion" runat="server" Text="添加问题" OnClick="btnAddQuestion_Click" /></p>
            <asp:Repeater ID="rt_List" runat="server" OnItemCommand="rt_List_ItemCommand">
                <ItemTemplate>
                    <p><asp:TextBox ID="txtQues" runat="server" Text='<%# Eval("Question") %>' Width="400" />
                        <asp:LinkButton ID="btnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Container.ItemIndex %>' Text="删除" /></p>
                </ItemTemplate>
            </asp:Repeater>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Button ID="btnSubmit" runat="server" Text="提交" OnClick="btnSubmit_Click" />
    <asp:HiddenField ID="hidID" runat="server" />
</asp:Content>
