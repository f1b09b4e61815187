/*
 * Adds or renames an area record that belongs to one school. Page_Load binds the school list and,
 * when an id query value is present, pre-fills the name; hidID holds that id, and "0" means a new
 * record. A user with a positive CurrentUserCollegeId gets the school fixed to their own. Both
 * BindData and EditData check CanEditCollege, and an edit changes only the name, never the school.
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

namespace RegistrationSystem.Admin.Edit
{
    public partial class CollegeAreaEdit : MyPage
    {
        private Commons.BLL.CollegeBLL _collegeBLL = new Commons.BLL.CollegeBLL();
        private Commons.BLL.CollegeAreaBLL _collegeAreaBLL = new Commons.BLL.CollegeAreaBLL();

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

            // A positive CurrentUserCollegeId pins the dropdown to that school and disables it, so
            // new areas can only go under the user's own school.
            if (this.CurrentUserCollegeId > 0)
            {
                ddlSchool.SelectedValue = this.CurrentUserCollegeId.ToString();
                ddlSchool.Enabled = false;
            }
        }

        protected void BindData()
        {
            int id = Convert.ToInt32(hidID.Value);
            var model = _collegeAreaBLL.GetModel(id);
            // A record the current user may not edit leaves the form empty, and EditData repeats
            // this check when the form is submitted.
            if (model != null && this.CanEditCollege(model.CollegeID))
            {
                this.txtName.Text = model.CollegeAreaName;
                ddlSchool.SelectedValue = model.CollegeID.ToString();
                // The school is locked while editing because EditData never writes CollegeID.
                ddlSchool.Enabled = false;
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
                // Success sends the user to the area list; a zero result or an exception stays on
                // the page with a failure message.
                if (ret > 0)
                {
                    this.ShowMessageBoxCloseWindow(this.Page, "提示", "提交成功！", "/Admin/CollegeBase/CollegeAreaList.aspx", 100, 100, 1);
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
            CollegeAreaDto item = new CollegeAreaDto();
            item.CollegeAreaName = this.txtName.Text.Trim();
            // The school id is read from the dropdown, which is the user's own school whenever
            // CurrentUserCollegeId is positive.
            item.CollegeID = Commons.TypeConverter.StrToInt(ddlSchool.SelectedValue);
            return _collegeAreaBLL.Add(item);
        }

        private int EditData(int id)
        {
            // ret starts at 0, so a missing record or a failed CanEditCollege check is reported as
            // failure.
            int ret = 0;
            CollegeAreaDto item = _collegeAreaBLL.GetModel(id);
            if (item != null && this.CanEditCollege(item.CollegeID))
            {
                item.CollegeAreaName = this.txtName.Text.Trim();
                ret = _collegeAreaBLL.Update(item) ? 1 : 0;
            }
            return ret;
        }

    }
}
