/*
 * Creates or edits a user account: txtTitle holds the login name, along with real name, phone,
 * password, school and one role. The id from the query string is stored in hidID, where "0" means
 * a new account and any other value loads that user into the form. On submit, AddData creates the
 * user and links the chosen role, while EditData updates the user and syncs every listed role. A
 * positive result leads to the admin list page, and anything else shows a failure message.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Web.Framework;
using System.Data.SqlClient;
using Commons.Model;
using Commons;
using System.Security.Cryptography;

namespace RegistrationSystem.Admin.Shop.Edit
{
    public partial class ProductEdit : MyPage
    {
        private Commons.BLL.UserBLL _userBLL = new Commons.BLL.UserBLL();
        private Commons.BLL.RoleBLL _roleBLL = new Commons.BLL.RoleBLL();
        private Commons.BLL.CollegeBLL _collegeBLL = new Commons.BLL.CollegeBLL();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                this.BindCollege();
                if (!string.IsNullOrWhiteSpace(Request.QueryString["id"]))
                {
                    this.hidID.Value = Request.QueryString["id"];
                    BindData();
                }
                else
                {
                    this.hidID.Value = "0";
                }
            }
        }

        protected void BindCollege()
        {
            var schoolList = _collegeBLL.GetList(null, "1=1","");
            ddlSchool.DataSource = schoolList;
            ddlSchool.DataTextField = "Name";
            ddlSchool.DataValueField = "ID";
            ddlSchool.DataBind();
            // The placeholder item has value "0", which the save methods read as a user with no
            // school.
            ddlSchool.Items.Insert(0, new ListItem() { Value = "0", Text = "选择学校" });
        }

        protected void BindData()
        {
            int id = Convert.ToInt32(hidID.Value);
            var model = _userBLL.GetModel(id);
            if (model != null)
            {
                this.txtTitle.Text = model.LoginName;
                this.txtRealName.Text = model.RealName;
                this.txtPhone.Text = model.Phone;
                // Works because BindCollege has already filled the dropdown before BindData runs.
                ddlSchool.SelectedValue = model.CollegeId.ToString();

                var roleList = _roleBLL.GetUserRoles(model.ID);
                // Only one radio button can be selected, so a user with several roles shows the
                // last role returned.
                foreach (var temp in roleList)
                {
                    rdRole.SelectedValue = temp.ID.ToString();
                }
            }
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                int id = Convert.ToInt32(hidID.Value);
                int ret = 1;
                if (id == 0)
                {
                    ret = AddData(id);
                }
                else
                {
                    ret = EditData(id);
                }
                // Success is a positive id from AddData or 1 from EditData.
                if (ret > 0)
                {
                    this.ShowMessageBoxCloseWindow(this.Page, "提示", "提交成功！", "/Admin/Content/AdminList.aspx", 100, 100, 1);
                }
                else
                {
                    ShowMsg("提交失败!", false);
                }
            }
            catch
            {
                ShowMsg("提交失败!", false);
            }
        }

        private int AddData(int id)
        {
            UserDto item = new UserDto();
            item.CreateDate=DateTime.Now;
            item.IsLocked=0;
            item.LoginCount=0;
            item.LoginDate=DateTime.Now;
            item.LoginName=this.txtTitle.Text.Trim();
            // The typed password is stored only after MyPrincipal.EncryptPassword.
            item.Password=MyPrincipal.EncryptPassword(this.txtPassWord.Text);
            item.Phone = this.txtPhone.Text.Trim();
            item.RealName=this.txtRealName.Text.Trim();
            item.Sex=0;
            item.Status=1;
            item.CollegeId =Commons.TypeConverter.StrToInt(ddlSchool.SelectedValue);
            // A school id of 0 leaves CollegeName empty; any other id stores the school's
            // displayed name too.
            if (item.CollegeId != 0)
            {
                item.CollegeName = ddlSchool.SelectedItem.Text;
            }
            // A positive return value is the new user's id and is used directly to link the
            // selected role.
            int ret = _userBLL.Add(item);
            if (ret > 0)
            {
                _roleBLL.AddUserRole(ret, Commons.TypeConverter.StrToInt(rdRole.SelectedValue));
            }
            return ret;
        }

        private int EditData(int id)
        {
            // When the user is not found, ret remains 1 and no update is made.
            int ret = 1;
            UserDto item = _userBLL.GetModel(id);
            if (item != null)
            {
                item.LoginName = this.txtTitle.Text.Trim();
                item.Phone = this.txtPhone.Text.Trim();
                item.RealName = this.txtRealName.Text.Trim();
                // Leaving the password box blank keeps the current stored password.
                if (!string.IsNullOrWhiteSpace(txtPassWord.Text))
                {
                    item.Password = MyPrincipal.EncryptPassword(txtPassWord.Text);
                }
                item.CollegeId = Commons.TypeConverter.StrToInt(ddlSchool.SelectedValue);
                // Reset so that choosing the placeholder removes the old school name.
                item.CollegeName = null;
                if (item.CollegeId != 0)
                {
                    item.CollegeName = ddlSchool.SelectedItem.Text;
                }
                ret = _userBLL.Update(item) ? 1 : 0;
                if (ret == 1)
                {
                    // Runs only after a successful update and walks every role item, adding the
                    // selected role and removing the rest; with roles 1, 2 and 3 and role 3
                    // picked, role 3 is added and roles 1 and 2 are removed.
                    for (int i = 0; i < rdRole.Items.Count; i++)
                    {
                        int roleId = Commons.TypeConverter.StrToInt(rdRole.Items[i].Value);
                        if (rdRole.Items[i].Selected)
                        {
                            _roleBLL.AddUserRole(id, roleId);
                        }
                        else
                        {
                            _roleBLL.RemoveUserRole(id, roleId);
                        }
                    }
                }
            }
            return ret;
        }

    }
}
