/*
 * Lists majors for the current user's college in a paged, sortable grid that can be filtered by
 * major, faculty and college name, with a delete action on each row. Every handler ends in
 * BindGridView. It turns the pager's page, the three trimmed text boxes, the user's college id and
 * the sort expression held in view state into one query. It then binds the returned page of rows
 * and passes the total count to the pager.
 */
using System;
using System.Data;
using Commons.BLL;
using Commons.Model;
using Commons.Query;
using Web.Framework;
using Web.Framework.Controls;

namespace RegistrationSystem.Admin.CollegeBase
{
    public class CollegeMajorList : MyPage
    {
        protected StatusMessage Status;
        protected System.Web.UI.WebControls.TextBox txtCollegeName;
        protected System.Web.UI.WebControls.TextBox txtFacultyName;
        protected System.Web.UI.WebControls.TextBox txtName;
        protected System.Web.UI.WebControls.Button btnSearch;
        protected System.Web.UI.WebControls.GridView gvList;
        protected Wuqi.Webdiyer.AspNetPager aspNetPager;

        /// <summary>
        /// The same business-layer instance handles both the paged read and the delete for this
        /// request.
        /// </summary>
        private readonly CollegeMajorBLL _collegeMajorBLL = new CollegeMajorBLL();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binds only on the first load; on postbacks, binding happens in the handlers below
            // once they have changed the page or sort.
            if (!IsPostBack)
            {
                BindGridView();
            }
        }

        private void BindGridView()
        {
            var query = new CollegeMajorQuery();
            query.PageIndex = aspNetPager.CurrentPageIndex;
            query.PageSize = PageSize;
            query.CollegeID = CurrentUserCollegeId;
            // All three filters are trimmed, so a box holding only spaces is sent as an empty
            // string.
            query.Name = txtName.Text.Trim();
            query.FacultyName = txtFacultyName.Text.Trim();
            query.CollegeName = txtCollegeName.Text.Trim();
            query.FieldOrder = GetViewStateTypeString("DataSortExpression");

            PagingDataSet<CollegeMajorDto> ps = _collegeMajorBLL.GetPageView(query);
            aspNetPager.PageSize = query.PageSize;
            // RecordCount takes the total across all pages, and with PageSize it decides how many
            // pages the pager offers.
            aspNetPager.RecordCount = ps.TotalRecords;

            gvList.DataSource = ps.Records;
            gvList.DataBind();
        }

        protected void aspNetPager_PageChanging(object src, Wuqi.Webdiyer.PageChangingEventArgs e)
        {
            // Stores the requested page first, because BindGridView takes its page index from the
            // pager.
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
            // A second click on the same column appends " DESC"; a third click no longer matches
            // the stored "Field DESC", so the plain field is stored again and the order goes back
            // to ascending.
            if (sortExpression.Equals(GetViewStateTypeString("DataSortExpression")))
            {
                SetViewStateTypeString("DataSortExpression", sortExpression + " DESC");
            }
            else
            {
                SetViewStateTypeString("DataSortExpression", sortExpression);
            }
            // Resets to the first page so the new order is shown from its start.
            aspNetPager.CurrentPageIndex = 1;
            BindGridView();
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            // Reruns the query with the current text boxes, the pager's current page and the
            // stored sort.
            BindGridView();
        }

        protected void gvList_RowDeleting(object sender, System.Web.UI.WebControls.GridViewDeleteEventArgs e)
        {
            try
            {
                // The key comes from DataKeys at the deleted row's index, so the grid needs its
                // key field configured.
                int id = Convert.ToInt32(gvList.DataKeys[e.RowIndex].Value);
                _collegeMajorBLL.Delete(id);

                BindGridView();
                ShowMsg("删除成功!", true);
            }
            catch
            {
                // Reached on any exception in the try block, including a failed rebind after a
                // successful delete.
                ShowMsg("删除失败!", false);
            }
        }
    }
}
