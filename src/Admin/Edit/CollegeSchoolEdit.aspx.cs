/*
 * Creates or updates a college record from an admin form holding its name, three uploaded images
 * (logo, banner and EWM image), WeChat name and link, and status. The hidden field hidID carries
 * the record key across postbacks: Page_Load sets it to the query-string id or to "0", and
 * btnSubmit_Click sends "0" to AddData and any other value to EditData. Both methods report back a
 * positive number, -2 for a duplicate name, or 0. Uploads pass through UploadImgFile, which checks
 * size and extension and returns a generated file name that the record stores. A newly added
 * college is then seeded with default grades, required-field flags and interview questions, and
 * each image's delete button removes the file from disk and blanks its field.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Commons;
using System.IO;
using Commons.Model;
using Commons.BLL;
using Web.Framework;

namespace RegistrationSystem.Admin.Edit
{
    /// <summary>
    /// 编辑学院
    /// </summary>
    public partial class CollegeSchoolEdit : MyPage
    {
        /// <summary>
        /// 学校BLL
        /// </summary>
        CollegeBLL _collegeBLL = new CollegeBLL();
        /// <summary>
        /// 年级BLL
        /// </summary>
        CollegeGradeBLL _collegeGradeBLL = new CollegeGradeBLL();
        /// <summary>
        /// 入团信息BLL
        /// </summary>
        CollegeRegisterInfoBLL _collegeRegisterInfoBLL = new CollegeRegisterInfoBLL();
        /// <summary>
        /// 入团问题，最多8条
        /// </summary>
        CollegeRegisterQuestionBLL _collegeRegisterQuestionBLL = new CollegeRegisterQuestionBLL();

        /// <summary>
        /// 页面加载触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Form fields are filled only on the first request; on a postback the controls already
            // hold the posted values, and rebinding here would overwrite what the admin typed.
            if (!IsPostBack)
            {
                if (!string.IsNullOrWhiteSpace(Request.QueryString["id"]))
                {
                    hidID.Value = Request.QueryString["id"];
                    BindData();
                }
                else
                {
                    // "0" marks a new college, which btnSubmit_Click sends to AddData.
                    hidID.Value = "0";
                }
            }
        }
        /// <summary>
        /// 绑定数据
        /// </summary>
        protected void BindData()
        {
            int id = Convert.ToInt32(hidID.Value);
            // If no row matches the id, the form stays empty but hidID keeps the id, so a later
            // submit goes to EditData, finds nothing and shows the failure message.
            var model = _collegeBLL.GetModel(id);
            if (model != null)
            {
                this.txtName.Text = model.Name;
                // The preview and its delete button are turned on only when a file name is stored;
                // the folder name passed to ShowImg is the same one UploadImgFile saves that image
                // into.
                if (!string.IsNullOrWhiteSpace(model.Logo))
                {
                    /* 新增加后修改的情况 */
                    this.imgLogo.ImageUrl = Web.Framework.Html.WebUrls.Instance().ShowImg("Logo", model.Logo);
                    this.imgLogo.Visible = true;
                    this.btnLogo.Visible = true;
                }
                if (!string.IsNullOrWhiteSpace(model.Banner))
                {
                    /* 新增加后修改的情况 */
                    this.imgBanner.ImageUrl = Web.Framework.Html.WebUrls.Instance().ShowImg("Banner", model.Banner);
                    this.imgBanner.Visible = true;
                    this.btnBanner.Visible = true;
                }
                this.txtWeiXin.Text = model.WeiXin;
                if (!string.IsNullOrWhiteSpace(model.EwmImg))
                {
                    /* 新增加后修改的情况 */
                    this.imgEwmImg.ImageUrl = Web.Framework.Html.WebUrls.Instance().ShowImg("EWM", model.EwmImg);
                    this.imgEwmImg.Visible = true;
                    this.btnEwmImg.Visible = true;
                }
                this.txtWeiXinUrl.Text = model.WeiXinUrl;
                // Status is stored as an integer, so its string form must equal one of the radio
                // list's item values; setting a SelectedValue that matches no item throws.
                this.rdStatus.SelectedValue = model.Status.ToString();
                // Both dates are display only: neither AddData nor EditData reads these text
                // boxes, so edits to them are not saved.
                this.txtCreateDate.Text = model.CreateDate.ToString("yyyy-MM-dd HH:mm:ss");
                this.txtUpdateDate.Text = model.UpdateDate.ToString("yyyy-MM-dd HH:mm:ss");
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
                // Result codes from AddData and EditData: positive means saved (the new key or 1
                // from an update), -2 means another college has the same name, and any other value
                // is a failed save.
                int id = Convert.ToInt32(hidID.Value);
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
                    ShowMessageBoxCloseWindow(this.Page, "提示", "提交成功！", "/Admin/Content/CollegeSchoolList.aspx", 100, 100, 1);
                }
                else if (result==-2)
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
                // Any exception, such as a non-numeric hidID or a failed file save, ends here with
                // the generic failure message.
                ShowMsg("提交失败!", false);
            }

        }
        /// <summary>
        /// 新增数据
        /// </summary>
        /// <param name="id"></param>
        private int AddData(int id)
        {
            CollegeDto model = new CollegeDto();
            model.CreateDate = DateTime.Now;
            model.UpdateDate = DateTime.Now;
            model.Name = this.txtName.Text.Trim();
            // The duplicate check runs before any upload, so a rejected name leaves no file on
            // disk; single quotes are doubled in the filter, so a name like O'Neil becomes
            // 'O''Neil'.
            var checklist = _collegeBLL.GetList(null, "Name='" + model.Name.Replace("'", "''") +"'","");
            if (checklist!=null&&checklist.Count>0)
            {
                return -2;
            }
            // These text fields are not on this form, so a new college starts with them empty.
            model.Abstract = "";
            // An empty or rejected upload returns "", which is stored as is, so BindData later
            // keeps the preview hidden.
            model.Logo = UploadImgFile(fileLogo.PostedFile, "Logo");
            model.Banner = UploadImgFile(fileBanner.PostedFile, "Banner");
            model.Circumstances = "";
            model.RecruitStudents = "";
            model.Status =Commons.TypeConverter.StrToInt( this.rdStatus.SelectedValue);
            model.WeiXin = this.txtWeiXin.Text.Trim();
            model.EwmImg = UploadImgFile(fileEwmImg.PostedFile, "EWM");
            model.WeiXinUrl = this.txtWeiXinUrl.Text.Trim();
            // Add returns the new key; grades, the required-field row and the questions are
            // created only when it is positive, and their own results are not checked, so the key
            // is returned even if seeding stops partway.
            int collegeid = _collegeBLL.Add(model);/* 返回新增项 */
            if (collegeid > 0)
            {
                 /* 新增成功，设置默认年级 */
                 AddGrade(collegeid);
                /* 设置学校的入团资料及问题 */
                AddRegInfo(collegeid);
                AddRegQues(collegeid);

            }
            return collegeid;
        }
        /// <summary>
        ///  修改数据
        /// </summary>
        private int EditData(int id)
        {
            int result=0;
            var model = _collegeBLL.GetModel(id);
            if (model != null)  /*修改*/
            {
                model.UpdateDate = DateTime.Now;
                model.Name = this.txtName.Text.Trim();
                // Excluding the row's own ID lets a college be saved under its unchanged name
                // without counting as a duplicate.
                var checklist = _collegeBLL.GetList(null, "Name='" + model.Name.Replace("'", "''") + "' AND ID != '"+id+"'", "");
                if (checklist != null && checklist.Count > 0)
                {
                    return -2;/* 学校存在 */
                }
                // An empty result means no new or valid file, so the stored name is kept; a new
                // upload replaces only the stored name, and files leave the disk only through the
                // delete buttons.
                string uploadLogo = UploadImgFile(fileLogo.PostedFile, "Logo");/* 上传的图片 */
                if (!string.IsNullOrWhiteSpace(uploadLogo))
                {
                    model.Logo = uploadLogo;/* 覆盖旧图片 */
                }
                string uploadBanner = UploadImgFile(fileBanner.PostedFile, "Banner");/* 上传的图片 */
                if (!string.IsNullOrWhiteSpace(uploadBanner))
                {
                    model.Banner = uploadBanner;/* 覆盖旧图片 */
                }
                model.Status = Commons.TypeConverter.StrToInt(this.rdStatus.SelectedValue);
                model.WeiXin = this.txtWeiXin.Text.Trim();
                string uploadEwmImg = UploadImgFile(fileEwmImg.PostedFile, "EWM");/* 上传的图片 */
                if (!string.IsNullOrWhiteSpace(uploadEwmImg))
                {
                    model.EwmImg = uploadEwmImg;/* 覆盖旧图片 */
                }
                model.WeiXinUrl = this.txtWeiXinUrl.Text.Trim();
                result = _collegeBLL.Update(model) ? 1 : 0;
            }
            return result;
        }
        /// <summary>
        /// 上传图片
        /// </summary>
        private string UploadImgFile(System.Web.HttpPostedFile hpf,string path)
        {
            // A missing file input yields "", which callers read as no upload.
            if (hpf==null)
            {
                return "";
            }
            // GetFileName drops any client path; when the result is empty no file was chosen, and
            // the method falls through and returns that empty name.
            string tempFileName = System.IO.Path.GetFileName(hpf.FileName);
            if (!String.IsNullOrEmpty(tempFileName))
            {
                // Files with zero bytes, or with 315000000 bytes or more, are rejected.
                if (hpf.ContentLength == 0 || hpf.ContentLength >= 315000000)
                {
                    return "";
                }
                //文件命名
                string fileExtension = System.IO.Path.GetExtension(tempFileName);
                // Only extensions claimed by an installed image decoder are accepted; any other
                // upload is ignored rather than reported.
                if (!IsImageExtension(fileExtension))
                {
                    return "";
                }
                // The name joins year, month, day, hour, second, minute and millisecond without
                // zero padding, then a random number from 0 to 999 and the original extension; the
                // file is saved under ~/Upload/img/<path>/ and only the bare name is returned,
                // which ShowImg later joins with the same folder name.
                tempFileName = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString() + DateTime.Now.Hour.ToString() + DateTime.Now.Second.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Millisecond.ToString() + new Random().Next(1000).ToString() + fileExtension;
                //绝对路径
                string fileuploadUrl = Server.MapPath("~/Upload/img/" + path + "/") + tempFileName;
                //保存到服务器
                hpf.SaveAs(fileuploadUrl);//保存到硬盘
            }
            return tempFileName;
        }
        /// <summary>
        /// 扩展名是否为系统图片解码器支持的格式
        /// </summary>
        private static bool IsImageExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }
            // Decoder lists hold patterns such as "*.JPG;*.JPEG", so ".jpg" becomes "*.jpg" and is
            // compared with each pattern ignoring case.
            string pattern = "*" + extension;
            foreach (var codec in System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders())
            {
                if (string.IsNullOrEmpty(codec.FilenameExtension))
                {
                    continue;
                }
                foreach (string ext in codec.FilenameExtension.Split(';'))
                {
                    if (string.Equals(ext.Trim(), pattern, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 为该学院默认添加年级
        /// </summary>
        /// <param name="collegeid">学院ID</param>
        private void AddGrade(int collegeid)
        {
            // Seeds five fixed grade labels for the new college; the result of each Add is
            // ignored.
            _collegeGradeBLL.Add(new CollegeGradeDto() { CollegeID = collegeid, Grade = "2020级" });
            _collegeGradeBLL.Add(new CollegeGradeDto() { CollegeID = collegeid, Grade = "2019级" });
            _collegeGradeBLL.Add(new CollegeGradeDto() { CollegeID = collegeid, Grade = "2018级" });
            _collegeGradeBLL.Add(new CollegeGradeDto() { CollegeID = collegeid, Grade = "2017级" });
            _collegeGradeBLL.Add(new CollegeGradeDto() { CollegeID = collegeid, Grade = "2016级" });
        }
        /// <summary>
        /// 新增的学院，设置默认的入团必要资料
        /// </summary>
        /// <param name="collegeid">学院编号</param>
        private void AddRegInfo(int collegeid)
        {
            // Every flag starts at 1, Status included; CollegeSchoolResInfo later reads and edits
            // these same flags through its radio lists.
            CollegeRegisterInfoDto model = new CollegeRegisterInfoDto();
            model.Area =1;
            model.Captain = 1;
            model.CardID = 1;
            model.CollegeID = collegeid;
            model.Email = 1;
            model.HighSchool = 1;
            model.Name = 1;
            model.Phone = 1;
            model.QQ = 1;
            model.Status = 1;
            model.StudentCode = 1;
            model.WeiXin = 1;
            _collegeRegisterInfoBLL.Add(model);
        }

        /// <summary>
        /// 新增的学院，设置默认的面试问题
        /// </summary>
        /// <param name="collegeid">学院编号</param>
        private void AddRegQues(int collegeid)
        {
            // Four default questions, within the limit of eight that CollegeSchoolResInfo applies
            // when questions are added there.
            _collegeRegisterQuestionBLL.Add(new CollegeRegisterQuestionDto() { CollegeID = collegeid, Question = "个人简介" });
            _collegeRegisterQuestionBLL.Add(new CollegeRegisterQuestionDto() { CollegeID = collegeid, Question = "志愿服务经历" });
            _collegeRegisterQuestionBLL.Add(new CollegeRegisterQuestionDto() { CollegeID = collegeid, Question = "活动策划或团队合作经历" });
            _collegeRegisterQuestionBLL.Add(new CollegeRegisterQuestionDto() { CollegeID = collegeid, Question = "骨干工作构想" });
           
        }
        /// <summary>
        /// 点击Logo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnLogo_Click(object sender, EventArgs e)
        {
            try
            {
                // The image URL set in BindData is kept in view state across the postback and
                // mapped back to a physical path; the file is deleted before the record changes,
                // so if deletion throws, the record is left as it was.
                System.IO.File.Delete(System.Web.HttpContext.Current.Server.MapPath(this.imgLogo.ImageUrl));//删除物理路径加文件名
                // A failure from here on, such as no row for the id, shows the failure message
                // even though the file is already gone.
                var model = _collegeBLL.GetModel(Convert.ToInt32(hidID.Value));
                model.Logo = "";
                // The bool from Update is not read; only an exception leads to the failure
                // message.
                _collegeBLL.Update(model);
                this.imgLogo.Visible = false;
                this.btnLogo.Visible = false;
                ShowMsg("删除成功!", true);
            }
            catch
            {
                ShowMsg("删除失败!", false);                
            }
        }
        /// <summary>
        /// 点击Banner
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnBanner_Click(object sender, EventArgs e)
        {
            try
            {
                // Same sequence as btnLogo_Click, applied to the banner file and field.
                System.IO.File.Delete(System.Web.HttpContext.Current.Server.MapPath(this.imgBanner.ImageUrl));//删除物理路径加文件名
                var model = _collegeBLL.GetModel(Convert.ToInt32(hidID.Value));
                model.Banner = "";
                _collegeBLL.Update(model);
                this.imgBanner.Visible = false;
                this.btnBanner.Visible = false;
                ShowMsg("删除成功!", true);
            }
            catch
            {
                ShowMsg("删除失败!", false);
            }
        }
        /// <summary>
        /// 点击公众号二维码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnEwmImg_Click(object sender, EventArgs e)
        {
            try
            {
                // Same sequence as btnLogo_Click, applied to the EWM image file and field.
                System.IO.File.Delete(System.Web.HttpContext.Current.Server.MapPath(this.imgEwmImg.ImageUrl));//删除物理路径加文件名
                var model = _collegeBLL.GetModel(Convert.ToInt32(hidID.Value));
                model.EwmImg = "";
                _collegeBLL.Update(model);
                this.imgEwmImg.Visible = false;
                this.btnEwmImg.Visible = false;
                ShowMsg("删除成功!", true);
            }
            catch
            {
                ShowMsg("删除失败!", false);
            }
        }
    }
}
