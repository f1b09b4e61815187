namespace RegistrationSystem.Admin.Edit {
    
    public partial class CollegeMajorEdit {
        
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        
        protected global::Web.Framework.Controls.StatusMessage Status;
        
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlFaculty;
        
        protected global::System.Web.UI.WebControls.TextBox txtName;
        
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        
        protected global::System.Web.UI.WebControls.HiddenField hidID;
    }
}
