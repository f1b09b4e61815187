namespace RegistrationSystem.Admin.Content
{
    public partial class VolunteerResultList
    {
        protected global::Web.Framework.Controls.StatusMessage Status;
        protected global::System.Web.UI.WebControls.DropDownList ddlFilterType;
        protected global::System.Web.UI.WebControls.TextBox txtFilterValue;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.WebControls.Button btnImport;
        protected global::System.Web.UI.WebControls.GridView gvList;
        protected global::System.Web.UI.WebControls.Repeater rpHearder;
        protected global::System.Web.UI.WebControls.Repeater rpList;
        protected global::Wuqi.Webdiyer.AspNetPager aspNetPager;
    }
}
