namespace RegistrationSystem.Admin.CollegeBase
{
    public partial class CollegeFacultyList
    {
        protected global::Web.Framework.Controls.StatusMessage Status;
        protected global::System.Web.UI.WebControls.TextBox txtCollegeName;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.GridView gvList;
        protected global::Wuqi.Webdiyer.AspNetPager aspNetPager;
    }
}
