/*
 * Base class for admin pages. It finds the signed-in administrator from the forms ticket name and
 * limits data to that administrator's college. It shows feedback either in a StatusMessage control
 * or as a browser alert. The administrator record is loaded lazily and kept for the life of the
 * page instance, and the college checks read it through CurrentUserCollegeId.
 */
using System.Web;
using System.Web.UI;
using Commons.BLL;
using Commons.Model;
using Web.Framework.Controls;

namespace Web.Framework
{
    /// <summary>
    /// 后台页面基类：当前登录的管理员（表单验证票据的名称为用户 ID）、排序状态与提示信息
    /// </summary>
    public class MyPage : Page
    {
        private UserDto _currentUser;

        public int PageSize
        {
            get { return 10; }
        }

        /// <summary>当前管理员所属学校，0 为不限学校</summary>
        public int CurrentUserCollegeId
        {
            get { return CurrentUser == null ? 0 : CurrentUser.CollegeId; }
        }

        public string CurrentUserCollegeName
        {
            get { return CurrentUser == null ? null : CurrentUser.CollegeName; }
        }

        /// <summary>当前管理员能否管理该校的数据：不限学校，或正是所属学校</summary>
        public bool CanEditCollege(int collegeId)
        {
            // A college ID of 0 or less means no limit. With 0 any collegeId passes; with 3, only
            // 3 passes and 5 does not.
            return CurrentUserCollegeId <= 0 || collegeId == CurrentUserCollegeId;
        }

        private UserDto CurrentUser
        {
            get
            {
                int id;
                // A name that does not parse as an int leaves the cache null, so each later access
                // tries again.
                if (_currentUser == null && User != null && int.TryParse(User.Identity.Name, out id))
                {
                    _currentUser = new UserBLL().GetModel(id);
                }
                return _currentUser;
            }
        }

        public string GetViewStateTypeString(string key)
        {
            return ViewState[key] as string ?? "";
        }

        public void SetViewStateTypeString(string key, string value)
        {
            ViewState[key] = value;
        }

        /// <summary>在页面的 StatusMessage 控件里显示提示</summary>
        public void ShowMsg(string message, bool success)
        {
            // Searches depth-first; if the page has no StatusMessage, the message is dropped
            // without any error.
            StatusMessage status = FindStatus(this);
            if (status != null)
            {
                status.Text = message;
                status.Success = success;
            }
        }

        /// <summary>弹出提示后转到 url</summary>
        public void ShowMessageBoxCloseWindow(Page page, string title, string message, string url, int width, int height, int type)
        {
            // JavaScriptStringEncode escapes quotes and line breaks, so the text cannot end the
            // single-quoted literals early.
            StartupScript(page, "alert('" + HttpUtility.JavaScriptStringEncode(message) + "');location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';");
        }

        /// <summary>弹出提示，页面不变</summary>
        public void ShowMessageBoxNORefresh(Page page, string title, string message, int width, int height, int type)
        {
            StartupScript(page, "alert('" + HttpUtility.JavaScriptStringEncode(message) + "');");
        }

        /// <summary>A page with a ScriptManager (UpdatePanel) needs it for partial post-backs.</summary>
        private static void StartupScript(Page page, string script)
        {
            // When a ScriptManager is present, the script must be registered through it to run
            // after an UpdatePanel partial post-back.
            if (ScriptManager.GetCurrent(page) != null)
            {
                // Both branches use the key MessageBox, so only the first message registered in a
                // request is emitted.
                ScriptManager.RegisterStartupScript(page, page.GetType(), "MessageBox", script, true);
            }
            else
            {
                page.ClientScript.RegisterStartupScript(page.GetType(), "MessageBox", script, true);
            }
        }

        private static StatusMessage FindStatus(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                StatusMessage found = child as StatusMessage ?? FindStatus(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
