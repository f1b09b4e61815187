/*
 * Lists college areas in a paged, sortable grid and deletes an area by its row key. Results are
 * narrowed to the current user's college and to the two search boxes. Every handler ends in
 * BindGridView, which rebuilds the query on each call from three sources: the pager's current
 * page, the trimmed search text, and the sort expression kept in view state. Binding happens on
 * the first load and afterwards only when a handler calls it.
 */
using Commons;
using Commons.Model;
using Commons.Query;
using System;
using System.Web.UI.WebControls;
using Web.Framework;

namespace RegistrationSystem.Admin.CollegeBase
{
    public partial class CollegeAreaList : MyPage
    {
        private Commons.BLL.CollegeAreaBLL _collegeAreaBLL = new Commons.BLL.CollegeAreaBLL();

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

            PagingDataSet<CollegeAreaDto> ps = _collegeAreaBLL.GetPageView(query);
            aspNetPager.PageSize = query.PageSize;
            // RecordCount takes the total from the query, not the size of ps.Records, so the pager
            // can work out the page count beyond the current page.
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
            // The same column clicked again toggles direction. With "Name" stored, a click on Name
            // stores "Name DESC"; a third click no longer matches and stores "Name" again. Paging
            // restarts at 1.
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
                // Any exception, from reading the key to the delete, only shows the failure
                // message; the grid is rebound only on success.
                int id = Convert.ToInt32(gvList.DataKeys[e.RowIndex].Value);
                _collegeAreaBLL.Delete(id);
                BindGridView();
                ShowMsg("删除成功!", true);
            }
            catch
            {
                ShowMsg("删除失败!", false);
            }
        }
    }
}
