/*
 * Creates or updates a high school record holding a name, province, city and area from an admin
 * form. As on the college page, hidID holds "0" for a new record or the query-string id, and
 * btnSubmit_Click picks AddData or EditData by that value. Both refuse a record whose four fields
 * all match an existing one, and both report a positive number on success, -2 for a duplicate, or
 * 0.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Commons;
using System.Web.Security;
using Commons.Model;
using Commons.SQLServerDAL;
using Commons.BLL;
using Web.Framework;

namespace RegistrationSystem.Admin.Edit
{
    /// <summary>
    /// 编辑高校
    /// </summary>
    public partial class HighSchoolEdit : MyPage
    {
        readonly HighSchoolBLL _highSchoolBLL = new HighSchoolBLL();
        /// <summary>
        /// 页面加载触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Fields are filled only on the first request, so a postback keeps what the admin
            // typed.
            if (!IsPostBack)
            {
                if (!string.IsNullOrWhiteSpace(Request.QueryString["id"]))
                {
                    hidID.Value = Request.QueryString["id"];
                    BindData();
                }
                else
                {
                    hidID.Value = "0";
                }
            }
        }
        /// <summary>
        /// 绑定数据
        /// </summary>
        protected void BindData()
        {
            int id = Convert.ToInt32(hidID.Value);   /* 主键 */
            var model = _highSchoolBLL.GetModel(id);  /* 查询对象 */ 
            // If no row matches, the form stays empty and a later submit gets 0 from EditData.
            if (model != null)
            {
                this.txtName.Text = model.SchoolName;
                this.txtProvince.Text = model.Province;
                this.txtCity.Text = model.City;
                this.txtArea.Text = model.Area;
                
            }
        }
        /// <summary>
        /// 点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                int id = Convert.ToInt32(hidID.Value);
                // Positive means saved, -2 means duplicate, and any other value is a failed save;
                // both branches below replace the starting 1.
                int result=1;
                if (id==0)
                {
                    result = AddData(id);
                }
                else
                {
                    result= EditData(id);
                }
                if (result>0)
                {
                    ShowMessageBoxCloseWindow(this.Page, "提示", "提交成功！", "/Admin/Content/HighSchoolList.aspx", 100, 100, 1);
                }else if (result==-2)
                {
                    ShowMsg("该学校存在!", false);
                }
                else
                {
                    ShowMsg("提交失败!", false);
                }
            }
            catch
            {
                // Any exception, such as a non-numeric hidID, ends with the generic failure
                // message.
                ShowMsg("提交失败!", false);
            }

        }
        /// <summary>
        /// 新增数据
        /// </summary>
        /// <param name="id"></param>
        private int AddData(int id)
        {
            HighSchoolDto model = new HighSchoolDto();
            model.SchoolName = this.txtName.Text.Trim();
            model.Province = this.txtProvince.Text.Trim();
            model.City = this.txtCity.Text.Trim();
            model.Area = this.txtArea.Text.Trim();
            // A duplicate needs all four fields to match, so the same name in another city is
            // allowed; single quotes are doubled before each value goes into the filter.
            var checklist = _highSchoolBLL.GetList(null, "Province='" + model.Province.Replace("'", "''") +"' \r\nAND City='"+model.City.Replace("'", "''")+"' AND Area='"+model.Area.Replace("'", "''")+"' AND SchoolName='"+model.SchoolName.Replace("'", "''")+"'", "");
            if (checklist!=null&&checklist.Count>0)
            {
                return -2;
            }
            // The value from Add is passed through, and only a positive value counts as success.
            return _highSchoolBLL.Add(model) ;
        }
        /// <summary>
        ///  修改数据
        /// </summary>
        private int EditData(int id)
        {
            int result=0;
            var model = _highSchoolBLL.GetModel(id);  /* 查询对象 */ 
            if (model != null)    /* 修改 */
            {
                model.SchoolName = this.txtName.Text.Trim();
                model.Province = this.txtProvince.Text.Trim();
                model.City = this.txtCity.Text.Trim();
                model.Area = this.txtArea.Text.Trim();
                // Excluding the record's own ID lets it be saved unchanged without counting as a
                // duplicate.
                var checklist = _highSchoolBLL.GetList(null, "Province='" + model.Province.Replace("'", "''") + "' \r\nAND City='" + model.City.Replace("'", "''") + "' AND Area='" + model.Area.Replace("'", "''") + "' AND SchoolName='" + model.SchoolName.Replace("'", "''") + "' AND ID != '"+model.ID+"'", "");
                if (checklist != null && checklist.Count > 0)
                {
                    return -2;
                }
                // The bool from Update becomes 1 or 0.
                result = _highSchoolBLL.Update(model) ? 1 : 0;

            }

            return result;
        }

        
    }
}
