using Commons.Query;
using System;
using Web.Framework;

namespace RegistrationSystem.Admin
{
    /// <summary>
    /// A plain list page: one page of rows in gvList and the pager below it; a user tied to a
    /// college sees only that college's rows where the table has a college.
    /// </summary>
    public abstract class ListPage<T> : MyPage
    {
        protected global::Web.Framework.Controls.StatusMessage Status;
        protected global::System.Web.UI.WebControls.GridView gvList;
        protected global::Wuqi.Webdiyer.AspNetPager aspNetPager;

        protected abstract PagingDataSet<T> GetPageView(CollegeBaseQuery query);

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
            PagingDataSet<T> ps = GetPageView(query);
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
    }
}
