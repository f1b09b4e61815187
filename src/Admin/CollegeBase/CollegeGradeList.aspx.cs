/*
 * Lists grade records for the current user's college in a paged, sortable grid, with a
 * college-name filter and a delete action on each row. Every handler ends by calling BindGridView.
 * It builds a query from the pager's current page, the trimmed search text, the user's college id
 * and the sort expression kept in view state. It then gives the returned rows to the grid and the
 * total count to the pager.
 */
using System;
using System.Data;
using System.Web.UI;
using Commons.BLL;
using Commons.Model;
using Commons.Query;
using Web.Framework;
using Web.Framework.Controls;

namespace RegistrationSystem.Admin.CollegeBase
{
    public class CollegeGradeList : MyPage
    {
        protected StatusMessage Status;
        protected System.Web.UI.WebControls.TextBox txtCollegeName;
        protected System.Web.UI.WebControls.Button btnSearch;
        protected System.Web.UI.WebControls.GridView gvList;
        protected Wuqi.Webdiyer.AspNetPager aspNetPager;

        /// <summary>
        /// One business-layer instance per page object serves both the paged read and the delete.
        /// </summary>
        private readonly CollegeGradeBLL _collegeGradeBLL = new CollegeGradeBLL();

        protected void Page_Load(object sender, EventArgs e)
        {
            // The grid is bound only on the first request; on postbacks the event handlers bind it
            // after they have updated the page index or sort.
            if (!IsPostBack)
            {
                BindGridView();
            }
        }

        private void BindGridView()
        {
            var query = new CollegeBaseQuery();
            query.PageIndex = aspNetPager.CurrentPageIndex;
            query.PageSize = PageSize;
            query.CollegeID = CurrentUserCollegeId;
            query.CollegeName = txtCollegeName.Text.Trim();
            // This is empty until a column header has been clicked, and holds either a bare field
            // or a field followed by " DESC".
            query.FieldOrder = GetViewStateTypeString("DataSortExpression");

            PagingDataSet<CollegeGradeDto> ps = _collegeGradeBLL.GetPageView(query);
            aspNetPager.PageSize = query.PageSize;
            // The pager needs the total record count, not the number of rows on this page, to work
            // out how many page links to show.
            aspNetPager.RecordCount = ps.TotalRecords;

            gvList.DataSource = ps.Records;
            gvList.DataBind();
        }

        protected void aspNetPager_PageChanging(object src, Wuqi.Webdiyer.PageChangingEventArgs e)
        {
            // The new index must be stored before binding, because BindGridView reads the page
            // from the pager.
            aspNetPager.CurrentPageIndex = e.NewPageIndex;
            BindGridView();
        }

        protected void gvList_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                e.Row.Attributes["onmouseout"] = "javascript:this.style.backgroundColor='';";
                e.Row.Attributes["onmouseover"] = "javascript:this.style.backgroundColor='#EFF3F7';cursor='hand';";
            }
        }

        protected void gvList_Sorting(object sender, System.Web.UI.WebControls.GridViewSortEventArgs e)
        {
            string sortExpression = e.SortExpression;
            // Toggles the direction: clicking "Name" stores "Name", clicking again stores "Name
            // DESC", and a third click compares "Name" with "Name DESC", finds no match and stores
            // "Name" again.
            if (sortExpression.Equals(GetViewStateTypeString("DataSortExpression")))
            {
                SetViewStateTypeString("DataSortExpression", sortExpression + " DESC");
            }
            else
            {
                SetViewStateTypeString("DataSortExpression", sortExpression);
            }
            // A changed sort order starts again from the first page.
            aspNetPager.CurrentPageIndex = 1;
            BindGridView();
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            BindGridView();
        }

        protected void gvList_RowDeleting(object sender, System.Web.UI.WebControls.GridViewDeleteEventArgs e)
        {
            try
            {
                // The id is read from DataKeys by row index, so the grid's key field must be set
                // in the markup.
                int id = Convert.ToInt32(gvList.DataKeys[e.RowIndex].Value);
                _collegeGradeBLL.Delete(id);

                BindGridView();
                ShowMsg("删除成功!", true);
            }
            catch
            {
                // Any exception from the id conversion, the delete or the rebind ends up here and
                // shows the message flagged as a failure.
                ShowMsg("删除失败!", false);
            }
        }
    }
}
