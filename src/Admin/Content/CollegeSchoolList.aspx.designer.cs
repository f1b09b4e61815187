namespace RegistrationSystem.Admin.Content
{
	public partial class CollegeSchoolList
	{
		protected global::Web.Framework.Controls.StatusMessage Status;

		protected global::System.Web.UI.WebControls.TextBox txtName;

		protected global::System.Web.UI.WebControls.Button btnSearch;

		protected global::System.Web.UI.WebControls.GridView gvList;

		protected global::Wuqi.Webdiyer.AspNetPager aspNetPager;

		protected global::System.Web.UI.WebControls.FileUpload uploadFile;

		protected global::System.Web.UI.WebControls.Button btnImport;
	}
}
