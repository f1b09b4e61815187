namespace RegistrationSystem.Admin.Shop.Edit {
    
    public partial class ProductEdit {
        
        protected global::Web.Framework.Controls.StatusMessage Status;
        
        protected global::System.Web.UI.WebControls.TextBox txtTitle;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlType;
        
        protected global::System.Web.UI.WebControls.RadioButtonList RadioButtonList1;
        
        protected global::System.Web.UI.WebControls.TextBox txtRealName;
        
        protected global::System.Web.UI.WebControls.TextBox txtPassWord;
        
        protected global::System.Web.UI.WebControls.TextBox txtPhone;
        
        protected global::System.Web.UI.WebControls.RadioButtonList rdRole;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        
        protected global::System.Web.UI.WebControls.HiddenField hidID;
    }
}
