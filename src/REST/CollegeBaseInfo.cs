namespace RegistrationSystem.REST
{
    using RegistrationSystem.REST.ErrorHandlers;
    using System.ServiceModel;
    using System.ServiceModel.Activation;

    /// <summary>
    /// 学校基础信息接口（reg/v1.0/collegebaseinfo），尚无操作
    /// </summary>
    [ApplicationErrorHandler]
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class CollegeBaseInfo
    {
    }
}
