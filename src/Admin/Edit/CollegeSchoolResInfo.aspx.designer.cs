namespace RegistrationSystem.Admin.Edit
{
    public partial class CollegeSchoolResInfo
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::Web.Framework.Controls.StatusMessage Status;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.RadioButtonList rdName;
        protected global::System.Web.UI.WebControls.RadioButtonList rdStudentCode;
        protected global::System.Web.UI.WebControls.RadioButtonList rdPhone;
        protected global::System.Web.UI.WebControls.RadioButtonList rdQQ;
        protected global::System.Web.UI.WebControls.RadioButtonList rdWeiXin;
        protected global::System.Web.UI.WebControls.RadioButtonList rdEmail;
        protected global::System.Web.UI.WebControls.RadioButtonList rdCardID;
        protected global::System.Web.UI.WebControls.RadioButtonList rdArea;
        protected global::System.Web.UI.WebControls.RadioButtonList rdHighSchool;
        protected global::System.Web.UI.WebControls.RadioButtonList rdCaptain;
        protected global::System.Web.UI.WebControls.RadioButtonList rdStatus;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Button btnAddQuestion;
        protected global::System.Web.UI.WebControls.Repeater rt_List;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.WebControls.HiddenField hidID;
    }
}
