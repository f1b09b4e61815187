/*
 * Adds or edits a material record with a title, remarks, school and an optional uploaded file. On
 * first load it binds the active schools, and an id query value loads the record and shows a link
 * to its stored file; hidID keeps the id, with "0" meaning a new record. On submit, UploadFile
 * saves any valid file under a generated name, and the returned name is kept in PathUrl. On an
 * edit, PathUrl changes only when a new file is accepted.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Web.Framework;
using System.Data.SqlClient;
using Commons.Model;
using System.IO;
using Commons;
using System.Security.Cryptography;

namespace RegistrationSystem.Admin.Shop.Edit
{
    public partial class MaterialEdit : MyPage
    {
        private Commons.BLL.MaterialBLL _materialBLL = new Commons.BLL.MaterialBLL();
        private Commons.BLL.CollegeBLL _collegeBLL = new Commons.BLL.CollegeBLL();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                this.BindSchool();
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

        protected void BindSchool()
        {
            // Only colleges whose Status is '1' are listed, so a material whose school is not
            // active needs the extra item that BindData adds.
            var schoolList = _collegeBLL.GetList(null, string.Format("Status='1'"),"");
            ddlCollege.DataSource = schoolList;
            ddlCollege.DataTextField = "Name";
            ddlCollege.DataValueField = "ID";
            ddlCollege.DataBind();
        }

        protected void BindData()
        {
            int id = Convert.ToInt32(hidID.Value);
            var model=_materialBLL.GetModel(id);
            if (model != null)
            {
                this.txtTitle.Text = model.Title;
                if (!string.IsNullOrWhiteSpace(model.PathUrl))
                {
                    // The link uses the stored file name with ShowFile under the "Material"
                    // folder, and the material title is shown as its text.
                    litMaterialFile.Text = "<a target='_blank' href='" + Web.Framework.Html.WebUrls.Instance().ShowFile("Material", model.PathUrl) + "'>" + model.Title + "</a>";
                }
                // If the saved school is not among the listed ones, it is added, named after the
                // school or, if the school no longer exists, after its id, so that setting
                // SelectedValue finds a matching item.
                if (ddlCollege.Items.FindByValue(model.CollegeID.ToString()) == null)
                {
                    CollegeDto college = _collegeBLL.GetModel(model.CollegeID);
                    ddlCollege.Items.Add(new ListItem(college == null ? model.CollegeID.ToString() : college.Name, model.CollegeID.ToString()));
                }
                ddlCollege.SelectedValue = model.CollegeID.ToString();
                txtRemarks.Text = model.Remarks;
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
                if (ret > 0)
                {
                    this.ShowMessageBoxCloseWindow(this.Page, "提示", "提交成功！", "/Admin/Shop/MaterialList.aspx", 100, 100, 1);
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
            MaterialDto item = new MaterialDto();
            item.CreateDate = DateTime.Now;
            item.Title = txtTitle.Text.Trim();
            item.Remarks = txtRemarks.Text.Trim();
            item.CollegeID = Commons.TypeConverter.StrToInt(ddlCollege.SelectedValue);
            item.Sort = 0;
            item.Status = 1;
            // Whatever UploadFile returns is stored, so a missing or rejected file saves an empty
            // PathUrl and BindData then shows no link.
            item.PathUrl = UploadFile(fileMaterial.PostedFile, "Material");
            return _materialBLL.Add(item);
        }

        private int EditData(int id)
        {
            int ret = 0;
            MaterialDto item = _materialBLL.GetModel(id);
            if (item != null)
            {
                item.Title = txtTitle.Text.Trim();
                item.Remarks = txtRemarks.Text.Trim();
                item.CollegeID = Commons.TypeConverter.StrToInt(ddlCollege.SelectedValue);
                // An empty name from UploadFile means no file was accepted, and the existing
                // PathUrl is kept.
                string fileName = UploadFile(fileMaterial.PostedFile, "Material");
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    item.PathUrl = fileName;
                }
                ret = _materialBLL.Update(item) ? 1 : 0;
            }
            return ret;
        }

        private string UploadFile(HttpPostedFile hpf, string path)
        {
            // A request without a posted file yields an empty name.
            if (hpf == null)
            {
                return "";
            }
            // GetFileName keeps only the file part of the name the client sent; if no file was
            // chosen it is empty and falls through to be returned as is.
            string hpfName = System.IO.Path.GetFileName(hpf.FileName);
            if (!string.IsNullOrEmpty(hpfName))
            {
                // Empty files and files of 315000000 bytes or more are rejected.
                if (hpf.ContentLength == 0 || hpf.ContentLength >= 315000000)
                {
                    return "";
                }
                string fileExtension = System.IO.Path.GetExtension(hpfName);
                if (!Commons.Helpers.Assistant.IsUploadExtension(fileExtension))
                {
                    return "";
                }
                // The stored name is year, month, day, hour, second and minute joined without
                // padding (month 3 gives "3"), then milliseconds, a random 0 to 999 and the
                // original extension.
                hpfName = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString() + DateTime.Now.Hour.ToString() + DateTime.Now.Second.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Millisecond.ToString() + new Random().Next(1000).ToString() + fileExtension;
                // The file goes under ~/Upload/file/<path>/, but only the bare name is returned
                // for storage in PathUrl.
                string savepath = Server.MapPath("~/Upload/file/" + path + "/") + hpfName;
                hpf.SaveAs(savepath);
            }
            return hpfName;
        }

    }
}
