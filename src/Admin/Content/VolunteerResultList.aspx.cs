/*
 * Shows one school's volunteer registrations for a year, each with its answers to the school's
 * registration questions, and exports them to Excel. The school is the configured college name,
 * unless the user belongs to a college, in which case it is that college's name. BindQuestion
 * turns the name into a college ID once on the first load and keeps it in CollegeId. The answer
 * lookups of later binds reuse that ID. BindGridView fills the outer repeater page by page, and
 * rpList_ItemDataBound fills each item's nested answer list. The two export buttons read straight
 * from the database with raw SQL and add up to eight answer columns.
 */
using Commons;
using Commons.Model;
using Commons.Query;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using Web.Framework;
using Wshelper;

namespace RegistrationSystem.Admin.Content
{
    public partial class VolunteerResultList : MyPage
    {
        private Commons.BLL.VolunteerBLL _volunteerBLL = new Commons.BLL.VolunteerBLL();
        private Commons.BLL.CollegeBLL _collegeBLL = new Commons.BLL.CollegeBLL();
        private Commons.BLL.CollegeRegisterQuestionBLL _collegeRegisterQuestionBLL = new Commons.BLL.CollegeRegisterQuestionBLL();
        private Commons.BLL.VolunteerQuestionBLL _volunteerQuestionBLL = new Commons.BLL.VolunteerQuestionBLL();
        /// <summary>
        /// Kept in view state, so each user's page keeps its own college across postbacks; it is
        /// set when the first (non-postback) load finds the college, and is 0 when none matched.
        /// </summary>
        public int CollegeId
        {
            get { return Convert.ToInt32(ViewState["CollegeId"]); }
            set { ViewState["CollegeId"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindQuestion();
                BindGridView();
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal without
        /// ending it, e.g. O'Neil becomes O''Neil. Null stays null, and string.Format and
        /// concatenation then write it as an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private void BindGridView()
        {
            VolunteerQuery query = new VolunteerQuery();
            query.PageIndex = aspNetPager.CurrentPageIndex;
            query.PageSize = PageSize;
            query.School = MyContext.Current.Config.CollegeName;
            // A user tied to a college (ID above 0) sees only that college's name; everyone else
            // sees the configured name.
            if (CurrentUserCollegeId > 0)
            {
                query.School = CurrentUserCollegeName;
            }
            // The listing is limited to the IsResult = 1 set; the exports below do not apply this
            // condition.
            query.IsResult = 1;
            // With the "Year" filter type the configured year is not applied; in that case the
            // exports take the year from the filter text.
            if (ddlFilterType.SelectedValue != "Year")
            {
                query.Year = MyContext.Current.Config.VolunteerYear;
            }
            query.FilterType = ddlFilterType.SelectedValue;
            query.FilterValue = txtFilterValue.Text.Trim();
            query.FieldOrder = GetViewStateTypeString("DataSortExpression");

            PagingDataSet<VolunteerDto> ps = _volunteerBLL.GetPageView(query);
            aspNetPager.PageSize = query.PageSize;
            aspNetPager.RecordCount = ps.TotalRecords;
            rpList.DataSource = ps.Records;
            rpList.DataBind();
        }

        /// <summary>
        /// Runs only on the first load; later postbacks read the college ID back from view state
        /// through CollegeId instead of looking it up again.
        /// </summary>
        private void BindQuestion()
        {
            string name = MyContext.Current.Config.CollegeName;
            if (CurrentUserCollegeId > 0)
            {
                name = CurrentUserCollegeName;
            }
            // Only the first college matching the name is used; if none matches, CollegeId stays 0
            // and the header repeater is not bound.
            List<CollegeDto> list = _collegeBLL.GetList(null, string.Format("Name='{0}'", SqlText(name)), "");
            if (list != null && list.Count > 0)
            {
                CollegeId = list[0].ID;
                // Headers follow question ID order, the same order in which answers are read by
                // QuestionID in rpList_ItemDataBound and in the exports.
                List<CollegeRegisterQuestionDto> qlist = _collegeRegisterQuestionBLL.GetList(null, string.Format("CollegeID='{0}'", CollegeId), "ID ASC");
                rpHearder.DataSource = qlist;
                rpHearder.DataBind();
            }
        }

        protected void aspNetPager_PageChanging(object src, Wuqi.Webdiyer.PageChangingEventArgs e)
        {
            aspNetPager.CurrentPageIndex = e.NewPageIndex;
            BindGridView();
        }

        protected void gvList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseout", "javascript:this.style.backgroundColor='';");
                e.Row.Attributes.Add("onmouseover", "javascript:this.style.backgroundColor='#EFF3F7';cursor='hand';");
            }
        }

        /// <summary>
        /// For each data item (header and footer skipped), binds the nested rpQuestion repeater to
        /// the volunteer's answers to this college's questions, in QuestionID order. If there are
        /// none, it falls back to all of the volunteer's answers. An applicant whose answers belong
        /// to another college, or a page whose CollegeId is 0, still shows answers. Each item costs
        /// one or two queries.
        /// </summary>
        protected void rpList_ItemDataBound(Object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Repeater rp = (Repeater)e.Item.FindControl("rpQuestion");
                VolunteerDto model = (VolunteerDto)e.Item.DataItem;
                List<VolunteerQuestionDto> list = _volunteerQuestionBLL.GetList(null, string.Format("VolunteerID='{0}' and QuestionID in (select ID from edu_CollegeRegisterQuestion where CollegeID ='{1}')", model.ID, CollegeId), "QuestionID asc");
                if (list == null || list.Count == 0)
                {
                    list = _volunteerQuestionBLL.GetList(null, string.Format("VolunteerID='{0}'", model.ID), "QuestionID asc");
                }
                rp.DataSource = list;
                rp.DataBind();

            }
        }

        protected void gvList_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Sorting uses the same toggle as the other lists. A repeated column appends " DESC",
            // and the next click on it clears that again. The pager returns to page 1.
            string lastFieldOrder = e.SortExpression;      //获得排序字段
            if (lastFieldOrder.Equals(this.GetViewStateTypeString("DataSortExpression")))
            {
                this.SetViewStateTypeString("DataSortExpression", lastFieldOrder + " DESC");
            }
            else
            {
                this.SetViewStateTypeString("DataSortExpression", lastFieldOrder);
            }
            this.aspNetPager.CurrentPageIndex = 1;
            this.BindGridView();
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            BindGridView();
        }

        /// <summary>
        /// School and year are chosen as in the listing, except that the "Year" filter type puts
        /// the trimmed filter text itself into the year. Other filter types and values are ignored.
        /// The export covers every row of that school and year whose Status is not '0', not only
        /// the current page.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            string school = MyContext.Current.Config.CollegeName;
            if (CurrentUserCollegeId > 0) { school = CurrentUserCollegeName; }

            string year = MyContext.Current.Config.VolunteerYear.ToString();
            if (ddlFilterType.SelectedValue == "Year")
            {
                year = txtFilterValue.Text.Trim();
            }

            StringBuilder sbRawSql = new StringBuilder();
            // The CASE adds IsApplyCaptainN, which holds one label for 0 and the other for any
            // other value; the export shows it in place of the raw flag.
            sbRawSql.Append("SELECT *, (case when IsApplyCaptain = 0 then '否' else '是' end) as IsApplyCaptainN FROM mem_Volunteer WHERE 1=1 AND School='" + SqlText(school) 
                + "' AND Year='" + SqlText(year) + "' AND Status!='0' ORDER BY School asc,CollegeArea asc,CollegeFaculty asc, CreateDate DESC");

            DataTable dt = DbHelper.ExecuteDataset(sbRawSql.ToString()).Tables[0];

            // The questions come from the same college as the rows; with no college of that name
            // there are no questions and each applicant's answers are all exported.
            CollegeDto modelCollege = _collegeBLL.GetList(null, string.Format("Name='{0}'", SqlText(school)), "").FirstOrDefault() ?? new CollegeDto();
            List<CollegeRegisterQuestionDto> qlist = _collegeRegisterQuestionBLL.GetList(null, string.Format("CollegeID='{0}'", modelCollege.ID), "ID ASC");
            int index = 1;
            // Eight string columns, Qusetion1 to Qusetion8, are added whatever the question count.
            // The names must match the ones used when filling rows and when adding export headings
            // below.
            for (index = 1; index <= 8; index++)
            {
                dt.Columns.Add("Qusetion" + index.ToString(), System.Type.GetType("System.String"));
            }

            foreach (DataRow dr in dt.Rows)
            {
                // Same two-step answer lookup as rpList_ItemDataBound. Here it is keyed by
                // modelCollege.ID from the lookup above rather than by the view-state CollegeId.
                List<VolunteerQuestionDto> list = _volunteerQuestionBLL.GetList(null, string.Format("VolunteerID='{0}' and QuestionID in (select ID from edu_CollegeRegisterQuestion where CollegeID ='{1}')", dr["ID"], modelCollege.ID), "QuestionID asc");
                if (list == null || list.Count == 0)
                {
                    list = _volunteerQuestionBLL.GetList(null, string.Format("VolunteerID='{0}'", dr["ID"]), "QuestionID asc");
                }

                // Answers fill Qusetion1 onward in QuestionID order. A volunteer with 3 answers
                // gets Qusetion1 to Qusetion3 and leaves Qusetion4 to Qusetion8 empty; answers
                // past the eighth are dropped.
                dr.BeginEdit();
                index = 1;
                foreach (VolunteerQuestionDto model in list)
                {
                    if (index > 8) { break; }

                    dr["Qusetion" + index.ToString()] = model.Answer;
                    index++;
                }
                dr.EndEdit();
                dt.AcceptChanges();

            }

            MyExport exp = new MyExport();
            exp.AddColumn("Year", "年份");
            exp.AddColumn("School", "学校名称");
            exp.AddColumn("CollegeArea", "校区");
            exp.AddColumn("CollegeFaculty", "学院");
            exp.AddColumn("CollegeMajor", "专业");
            exp.AddColumn("CollegeGrade", "年级");
            exp.AddColumn("Name", "名称");
            exp.AddColumn("StudentCode", "学号");
            exp.AddColumn("CardID", "身份证");
            exp.AddColumn("Phone", "手机号");
            exp.AddColumn("WeiXin", "微信");
            exp.AddColumn("QQ", "QQ");
            exp.AddColumn("Email", "邮箱");
            exp.AddColumn("TargetProvince", "目标省份");
            exp.AddColumn("TargetCity", "目标城市");
            exp.AddColumn("TargetArea", "目标区");
            exp.AddColumn("HighSchool", "目标高中");
            exp.AddColumn("IsApplyCaptainN", "是否申请队长");
            exp.AddColumn("CreateDate", "报名时间");

            // Question texts become headings of Qusetion1 onward in ID order. With 3 questions the
            // loop ends at index 4, so the block below adds blank headings for Qusetion4 to
            // Qusetion8.
            index = 1;
            foreach (CollegeRegisterQuestionDto model in qlist)
            {
                exp.AddColumn("Qusetion"+index.ToString(), model.Question);
                index++;
            }

            if (index < 9)
            {
                index = qlist.Count + 1;
                for (; index < 9;index++ )
                {
                    exp.AddColumn("Qusetion" + index.ToString(), "");
                }
            }

            exp.AddDataTable(dt, "寒宣志愿者报名信息");
            exp.WriteToClient(Response, "VolunteerInfo.xls");
        }

        /// <summary>
        /// Sets Status to 0 instead of removing the record; rows with Status '0' are left out of
        /// both exports. If GetModel returns null, the resulting exception is caught and shows the
        /// failure message.
        /// </summary>
        protected void gvList_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                int id = Convert.ToInt32(gvList.DataKeys[e.RowIndex].Value);
                VolunteerDto model = _volunteerBLL.GetModel(id);
                model.Status = 0;
                _volunteerBLL.Update(model);
                BindGridView();
                ShowMsg("删除成功!", true);
            }
            catch
            {
                ShowMsg("删除失败!", false);
            }

        }

        /// <summary>
        /// Same Status-0 update as gvList_RowDeleting, driven by a repeater item's "Delete" command
        /// whose CommandArgument holds the volunteer ID. Other command names do nothing.
        /// </summary>
        protected void rpList_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                try
                {
                    int id = Convert.ToInt32(e.CommandArgument);
                    VolunteerDto model = _volunteerBLL.GetModel(id);
                    model.Status = 0;
                    _volunteerBLL.Update(model);
                    BindGridView();
                    ShowMsg("删除成功!", true);
                }
                catch
                {
                    ShowMsg("删除失败!", false);
                }
            }
        }

        /// <summary>
        /// Builds the same export as btnSubmit_Click, but keeps only rows with IsCaptain='1' and
        /// sends the file under a different name.
        /// </summary>
        protected void btnImport_Click(object sender, EventArgs e)
        {
            string school = MyContext.Current.Config.CollegeName;
            if (CurrentUserCollegeId > 0) { school = CurrentUserCollegeName; }

            string year = MyContext.Current.Config.VolunteerYear.ToString();
            if (ddlFilterType.SelectedValue == "Year")
            {
                year = txtFilterValue.Text.Trim();
            }

            StringBuilder sbRawSql = new StringBuilder();
            // The year and school pass through SqlText so that a quote in the filter text stays
            // inside the literal.
            sbRawSql.Append("SELECT *, (case when IsApplyCaptain = 0 then '否' else '是' end) as IsApplyCaptainN FROM mem_Volunteer WHERE 1=1 AND School='" + SqlText(school)
                + "' AND Year='" + SqlText(year) + "' AND Status!='0' and IsCaptain='1' ORDER BY School asc,CollegeArea asc,CollegeFaculty asc, CreateDate DESC");

            DataTable dt = DbHelper.ExecuteDataset(sbRawSql.ToString()).Tables[0];

            CollegeDto modelCollege = _collegeBLL.GetList(null, string.Format("Name='{0}'", SqlText(school)), "").FirstOrDefault() ?? new CollegeDto();
            List<CollegeRegisterQuestionDto> qlist = _collegeRegisterQuestionBLL.GetList(null, string.Format("CollegeID='{0}'", modelCollege.ID), "ID ASC");
            int index = 1;
            for (index = 1; index <= 8; index++)
            {
                dt.Columns.Add("Qusetion" + index.ToString(), System.Type.GetType("System.String"));
            }

            foreach (DataRow dr in dt.Rows)
            {
                List<VolunteerQuestionDto> list = _volunteerQuestionBLL.GetList(null, string.Format("VolunteerID='{0}' and QuestionID in (select ID from edu_CollegeRegisterQuestion where CollegeID ='{1}')", dr["ID"], modelCollege.ID), "QuestionID asc");
                if (list == null || list.Count == 0)
                {
                    list = _volunteerQuestionBLL.GetList(null, string.Format("VolunteerID='{0}'", dr["ID"]), "QuestionID asc");
                }

                dr.BeginEdit();
                index = 1;
                foreach (VolunteerQuestionDto model in list)
                {
                    if (index > 8) { break; }

                    dr["Qusetion" + index.ToString()] = model.Answer;
                    index++;
                }
                dr.EndEdit();
                dt.AcceptChanges();

            }

            MyExport exp = new MyExport();
            exp.AddColumn("Year", "年份");
            exp.AddColumn("School", "学校名称");
            exp.AddColumn("CollegeArea", "校区");
            exp.AddColumn("CollegeFaculty", "学院");
            exp.AddColumn("CollegeMajor", "专业");
            exp.AddColumn("CollegeGrade", "年级");

            exp.AddColumn("Name", "名称");
            exp.AddColumn("StudentCode", "学号");
            exp.AddColumn("CardID", "身份证");
            exp.AddColumn("Phone", "手机号");
            exp.AddColumn("WeiXin", "微信");
            exp.AddColumn("QQ", "QQ");
            exp.AddColumn("Email", "邮箱");
            exp.AddColumn("TargetProvince", "目标省份");
            exp.AddColumn("TargetCity", "目标城市");
            exp.AddColumn("TargetArea", "目标区");
            exp.AddColumn("HighSchool", "目标高中");
            exp.AddColumn("IsApplyCaptainN", "是否申请队长");
            exp.AddColumn("CreateDate", "报名时间");

            index = 1;
            foreach (CollegeRegisterQuestionDto model in qlist)
            {
                exp.AddColumn("Qusetion" + index.ToString(), model.Question);
                index++;
            }

            if (index < 9)
            {
                index = qlist.Count + 1;
                for (; index < 9; index++)
                {
                    exp.AddColumn("Qusetion" + index.ToString(), "");
                }
            }

            exp.AddDataTable(dt, "寒宣志愿者报名信息");
            exp.WriteToClient(Response, "寒宣志愿者报名信息.xls");
        }
    }
}
