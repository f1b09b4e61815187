/*
 * Lists college faculties in a paged, sortable grid filtered by the user's college and two search
 * boxes, and deletes a faculty only when no major refers to it. BindGridView rebuilds the query on
 * every call from the pager's current page, the trimmed search text and the sort expression kept
 * in view state. Each handler changes one of these and then rebinds.
 */
using Commons;
using Commons.Model;
using Commons.Query;
using System;
using System.Web.UI.WebControls;
using Web.Framework;

namespace RegistrationSystem.Admin.CollegeBase
{
    public partial class CollegeFacultyList : MyPage
    {
        private Commons.BLL.CollegeFacultyBLL _collegeFacultyBLL = new Commons.BLL.CollegeFacultyBLL();
        private Commons.BLL.CollegeMajorBLL _collegeMajorBLL = new Commons.BLL.CollegeMajorBLL();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindGridView();
            }
        }

        private void BindGridView()
        {
            CollegeBaseQuery query = new CollegeBaseQuery();
            query.PageIndex = aspNetPager.CurrentPageIndex;
            query.PageSize = PageSize;
            query.CollegeID = CurrentUserCollegeId;
            query.Name = txtName.Text.Trim();
            query.CollegeName = txtCollegeName.Text.Trim();
            query.FieldOrder = GetViewStateTypeString("DataSortExpression");

            PagingDataSet<CollegeFacultyDto> ps = _collegeFacultyBLL.GetPageView(query);
            // The pager receives the total record count so it can size its page links, while the
            // grid gets only this page's records.
            aspNetPager.PageSize = query.PageSize;
            aspNetPager.RecordCount = ps.TotalRecords;
            gvList.DataSource = ps.Records;
            gvList.DataBind();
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

        protected void gvList_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Clicking the same column twice toggles direction. With "Name" stored, a second click
            // stores "Name DESC", and a third stores "Name" again because "Name DESC" no longer
            // matches. The pager returns to page 1.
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

        protected void gvList_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                int id = Convert.ToInt32(gvList.DataKeys[e.RowIndex].Value);
                // A faculty is deleted only when no major has CollegeFacultyID equal to its key; a
                // null or empty list counts as none. Otherwise the delete is refused with a
                // message and the grid is not rebound.
                System.Collections.Generic.List<CollegeMajorDto> list = _collegeMajorBLL.GetList(null, "CollegeFacultyID='" + id.ToString() + "'", "");
                if (list == null || list.Count == 0)
                {
                    _collegeFacultyBLL.Delete(id);
                    BindGridView();
                    ShowMsg("删除成功!", true);
                }
                else
                {
                    ShowMsg("该学院下面还有专业信息，不能删除!", false);
                }
            }
            catch
            {
                ShowMsg("删除失败!", false);
            }
        }

    }
}
