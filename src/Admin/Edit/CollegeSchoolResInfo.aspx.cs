/*
 * Lets an admin choose which registration fields a college requires and edit that college's list
 * of at most eight questions. The college key sits in hidID, and on the first request BindData
 * loads the required-field row and the stored questions into the radio lists and repeater. On a
 * postback Page_Load rebuilds queslist and quesnum from the repeater's text boxes; because
 * Page_Load runs before click and command events, adding or deleting a question keeps the text
 * already typed. Submitting saves the flags, then replaces the college's questions with the
 * non-blank boxes in screen order.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Commons;
using Commons.BLL;
using Commons.Model;
using Web.Framework;

namespace RegistrationSystem.Admin.Edit
{
    /// <summary>
    /// 编辑必要资料
    /// </summary>
    public partial class CollegeSchoolResInfo : MyPage
    {
         /// <summary>
        /// 入团信息BLL
        /// </summary>
        CollegeRegisterInfoBLL _collegeRegisterInfoBLL = new CollegeRegisterInfoBLL();
        /// <summary>
        /// Used only to show the college name.
        /// </summary>
        CollegeBLL _collegeBLL = new CollegeBLL();
        /// <summary>
        /// 入团问题BLL
        /// </summary>
        CollegeRegisterQuestionBLL _collegeRegisterQuestionBLL = new CollegeRegisterQuestionBLL();
        /// <summary>
        /// 本页的问题框、学校与问题数；回发时由页面上的学校编号和问题框（含已输入的文字）重建
        /// </summary>
        List<CollegeRegisterQuestionDto> queslist = new List<CollegeRegisterQuestionDto>();
        int Id =0;
        /// <summary>
        /// Kept equal to queslist.Count and compared with 8 in btnAddQuestion_Click.
        /// </summary>
        private int quesnum = 1;
        /// <summary>
        /// 页面加载触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Without an id nothing is bound, and the question list starts empty.
                if (!string.IsNullOrWhiteSpace(Request.QueryString["id"]))
                {
                    quesnum = 1;
                    queslist = new List<CollegeRegisterQuestionDto>();
                    hidID.Value = Request.QueryString["id"];
                    Id = Convert.ToInt32(hidID.Value);
                    BindData();
                } 
            }
            else
            {
                Id = TypeConverter.StrToInt(hidID.Value);
                foreach (RepeaterItem item in rt_List.Items)
                {
                    TextBox txtQues = item.FindControl("txtQues") as TextBox;
                    // Renumbers the rebuilt entries 1 to n by position; stored question keys are
                    // not carried over, since submitting re-inserts every question.
                    queslist.Add(new CollegeRegisterQuestionDto() { CollegeID = Id, ID = item.ItemIndex + 1, Question = txtQues.Text });
                }
                quesnum = queslist.Count;
            }
        }
        /// <summary>
        /// 绑定数据
        /// </summary>
        protected void BindData()
        {
            // Without a required-field row the radio lists and name stay unset, but the questions
            // are still bound.
            var model = _collegeRegisterInfoBLL.GetModelByCollegeId(Id);
            if (model!=null)
            {
                var college = _collegeBLL.GetModel(Id);
                this.txtName.Text = college.Name;
                this.rdName.SelectedValue = model.Name.ToString();
                this.rdStudentCode.SelectedValue = model.StudentCode.ToString();
                this.rdPhone.SelectedValue = model.Phone.ToString();
                this.rdQQ.SelectedValue = model.QQ.ToString();
                this.rdWeiXin.SelectedValue = model.WeiXin.ToString();
                this.rdEmail.SelectedValue = model.Email.ToString();
                this.rdCardID.SelectedValue = model.CardID.ToString();
                this.rdArea.SelectedValue = model.Area.ToString();
                this.rdHighSchool.SelectedValue = model.HighSchool.ToString();
                this.rdCaptain.SelectedValue = model.Captain.ToString();
                this.rdStatus.SelectedValue = model.Status.ToString();
            }
            queslist = _collegeRegisterQuestionBLL.GetList(null, "CollegeID='" + Id + "'", "ID ASC");
            if (queslist==null || queslist.Count==0)
            {
                // An empty stored list shows one blank box, with ID 1 taken from the starting
                // quesnum.
                queslist.Add(new CollegeRegisterQuestionDto() { CollegeID = Id, ID = quesnum, Question = "" });
            }
            quesnum = queslist.Count;
            rt_List.DataSource = queslist;
            rt_List.DataBind();

        }
        /// <summary>
        /// 点击问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnAddQuestion_Click(object sender, EventArgs e)
        {
            // With seven boxes a click makes eight; the next click shows the message and leaves
            // the list unchanged.
            if (quesnum==8)
            {
                ShowMessageBoxNORefresh(this.Page, "提示", "问题不能超过8个", 100, 100, 1);
                return;
            }
            quesnum += 1;
            queslist.Add(new CollegeRegisterQuestionDto() { CollegeID=Id, ID = quesnum, Question = "" });
            rt_List.DataSource = queslist;
            rt_List.DataBind();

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
                /* 修改入团必要资料 */
                var model = _collegeRegisterInfoBLL.GetModelByCollegeId(Id);/* 为学院设置的默认信息 */
                // If no required-field row exists, this throws before anything is saved, and the
                // catch reports failure.
                model.Name = TypeConverter.StrToInt(this.rdName.SelectedValue);
                model.StudentCode = TypeConverter.StrToInt(this.rdStudentCode.SelectedValue);
                model.Phone = TypeConverter.StrToInt(this.rdPhone.SelectedValue);
                model.QQ = TypeConverter.StrToInt(this.rdQQ.SelectedValue);
                model.WeiXin = TypeConverter.StrToInt(this.rdWeiXin.SelectedValue);
                model.Email = TypeConverter.StrToInt(this.rdEmail.SelectedValue);
                model.CardID = TypeConverter.StrToInt(this.rdCardID.SelectedValue);
                model.Area = TypeConverter.StrToInt(this.rdArea.SelectedValue);
                model.HighSchool = TypeConverter.StrToInt(this.rdHighSchool.SelectedValue);
                model.Captain = TypeConverter.StrToInt(this.rdCaptain.SelectedValue);
                model.Status = TypeConverter.StrToInt(this.rdStatus.SelectedValue);
                _collegeRegisterInfoBLL.Update(model);/* 修改 */
                /** 入团问题设置 **/
                /*先清除所有旧数据*/
                _collegeRegisterQuestionBLL.DeleteByCollegeId(Id);
                // All stored questions were deleted just above, so the non-blank boxes are
                // re-added in screen order with new keys; three boxes with the middle one blank
                // save two questions, and an exception partway leaves only those added before it.
                foreach (RepeaterItem item in rt_List.Items)
                {
                    /* 遍历问题 */
                    TextBox txtQues = item.FindControl("txtQues") as TextBox;
                    if (!string.IsNullOrWhiteSpace(txtQues.Text))
                    {
                        CollegeRegisterQuestionDto model1 = new CollegeRegisterQuestionDto();
                        model1.CollegeID = Id;
                        model1.Question = txtQues.Text.Trim();
                        _collegeRegisterQuestionBLL.Add(model1);

                    }
                }
                
                ShowMessageBoxCloseWindow(this.Page, "提示", "提交成功！", "/Admin/Content/CollegeSchoolList.aspx", 100, 100, 1);
            }
            catch (Exception)
            {
                ShowMsg("提交失败!", false);
            }

        }
        /// <summary>
        /// 删除问题
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        protected void rt_List_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName=="Delete")
            {
                // CommandArgument is used as a zero-based position in queslist, whose order
                // follows the repeater items it was rebuilt from; deleting at position 1 of three
                // boxes removes the second.
                var id = Convert.ToInt32(e.CommandArgument);
                queslist.Remove(queslist[id]);
                // Recounts so the eight-question limit sees the smaller list.
                quesnum = queslist.Count;
                rt_List.DataSource = queslist;
                rt_List.DataBind();
            }
        }
    }
}
