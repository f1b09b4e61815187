/*
 * Declares a per-call service contract with the same error-handler and ASP.NET compatibility
 * attributes as the other shop services. It holds a phone-verification business object and defines
 * no operations.
 */
namespace RegistrationSystem.REST.Shop
{
    using Commons;
    using RegistrationSystem.REST.Common;
    using RegistrationSystem.REST.ErrorHandlers;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.ServiceModel.Web;

    [ApplicationErrorHandler]
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class Register_Att
    {
        Commons.BLL.PhoneVerifyBLL _verifyBLL = new Commons.BLL.PhoneVerifyBLL();
        
    }
}
