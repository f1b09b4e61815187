/*
 * Checks a login name and password against the stored hash and refuses locked accounts. It then
 * issues a session-only forms cookie and redirects to a local ReturnUrl or the default page.
 */
using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Commons.BLL;
using Commons.Model;
using Web.Framework;

namespace RegistrationSystem.Admin
{
    /// <summary>
    /// 后台登录：表单验证票据的名称为用户 ID，MyPage 由此取当前管理员
    /// </summary>
    public class Login : Page
    {
        protected Literal litMsg;
        protected TextBox txtUserName;
        protected TextBox txtPassWord;
        protected Button btnLogin;

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            UserDto user = new UserBLL().GetModelByLoginName(txtUserName.Text.Trim());
            // An unknown name and a wrong password get the same message; the password itself is
            // not trimmed.
            if (user == null || user.Password != MyPrincipal.EncryptPassword(txtPassWord.Text))
            {
                litMsg.Text = "用户名或密码错误";
                return;
            }
            if (user.IsLocked == 1)
            {
                litMsg.Text = "您的帐号已经被系统禁用，请联系管理员。";
                return;
            }
            FormsAuthentication.SetAuthCookie(user.ID.ToString(), false);
            string returnUrl = Request.QueryString["ReturnUrl"];
            // Only a path starting with exactly one slash counts as local, because //host would be
            // read as another host.
            bool local = returnUrl != null && returnUrl.StartsWith("/") && !returnUrl.StartsWith("//");
            Response.Redirect(local ? returnUrl : FormsAuthentication.DefaultUrl);
        }
    }
}
