/*
 * Lists one school's volunteer registrations for review, page by page, each with its answers to
 * the school's registration questions. An admin can delete a registration or set Status on every
 * checked item with one submit. School, year filter, question headers and answer fallback are
 * chosen as on the result list, but there is no IsResult condition here. Deleting calls the BLL's
 * Delete rather than changing Status. The college ID is looked up once on the first load and read
 * back from view state by later binds.
 */
using Commons;
using Commons.Model;
using Commons.Query;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Web.Framework;
using Wshelper;

namespace RegistrationSystem.Admin.Content
{
    public partial class VolunteerReviewList : MyPage
    {
        private Commons.BLL.VolunteerBLL _volunteerBLL = new Commons.BLL.VolunteerBLL();
        private Commons.BLL.CollegeBLL _collegeBLL = new Commons.BLL.CollegeBLL();
        private Commons.BLL.CollegeRegisterQuestionBLL _collegeRegisterQuestionBLL = new Commons.BLL.CollegeRegisterQuestionBLL();
        private Commons.BLL.VolunteerQuestionBLL _volunteerQuestionBLL = new Commons.BLL.VolunteerQuestionBLL();
        /// <summary>
        /// Kept in view state, so each user's page keeps the college its first load found (0 for
        /// none) across postbacks.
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

        private void BindGridView()
        {
            VolunteerQuery query = new VolunteerQuery();
            query.PageIndex = aspNetPager.CurrentPageIndex;
            query.PageSize = PageSize;
            query.School = MyContext.Current.Config.CollegeName;
            // A user with a college ID above 0 is limited to that college's name; others see the
            // configured college name.
            if (CurrentUserCollegeId > 0)
            {
                query.School = CurrentUserCollegeName;
            }
            // Unless the filter type is "Year", the configured volunteer year is applied in
            // addition to the filter.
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

        private void BindQuestion()
        {
            string name = MyContext.Current.Config.CollegeName;
            if (CurrentUserCollegeId > 0) 
            {
                name = CurrentUserCollegeName;
            }
            // Single quotes in the name are doubled so it stays inside the quoted literal. Only
            // the first matching college is used; with no match, CollegeId stays 0 and the header
            // repeater is not bound.
            List<CollegeDto> list = _collegeBLL.GetList(null, string.Format("Name='{0}'", name == null ? null : name.Replace("'", "''")), "");
            if (list != null && list.Count > 0)
            {
                CollegeId = list[0].ID;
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
        /// Binds each data item's nested rpQuestion to the volunteer's answers to this college's
        /// questions in QuestionID order. With none, it falls back to all of the volunteer's
        /// answers, which also covers a CollegeId of 0.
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

        /// <summary>
        /// Handles only the "Delete" command, with the volunteer ID in CommandArgument. Any
        /// exception shows the failure message, and the list is rebound only on success.
        /// </summary>
        protected void rpList_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                try
                {
                    int id = Convert.ToInt32(e.CommandArgument);
                    _volunteerBLL.Delete(id);
                    BindGridView();
                    ShowMsg("删除成功!", true);
                }
                catch
                {
                    ShowMsg("删除失败!", false);
                }
            }
        }

        protected void gvList_Sorting(object sender, GridViewSortEventArgs e)
        {
            // A second click on the same column stores it with " DESC", and a third click stores
            // it plain again. Paging restarts at 1.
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
        /// Walks the items on the current page only. For each checked item it reads the ID from
        /// hidden field hidID, loads the record, and sets Status to 1 if chkIsActive is ticked or 0
        /// if not, then saves. Unchecked items are untouched, and a record that GetModel does not
        /// return is skipped.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            int id = 0;
            foreach (RepeaterItem item in rpList.Items)
            {
                if (((CheckBox)item.FindControl("ckSelItem")).Checked)//被复选中
                {
                    id = int.Parse(((HiddenField)item.FindControl("hidID")).Value);
                    VolunteerDto model = _volunteerBLL.GetModel(id);
                    if (model != null)
                    {
                        CheckBox ckEdit = item.FindControl("chkIsActive") as CheckBox;
                        model.Status = ckEdit.Checked ? 1 : 0;
                        _volunteerBLL.Update(model);
                    }
                }
            }
            // id is still 0 when no item was checked, so nothing was saved and the user is asked
            // to select a record. Otherwise the list is rebound to show the new states.
            if (id == 0)
            {
                ShowMsg("请先选择要操作的记录", false);
                return;
            }

            BindGridView();
            ShowMsg("提交成功", true);
        }
    }
}
