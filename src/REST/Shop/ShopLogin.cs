namespace RegistrationSystem.REST.Shop
{
    using RegistrationSystem.REST.ErrorHandlers;
    using System.ServiceModel;
    using System.ServiceModel.Activation;

    /// <summary>
    /// 商城登录接口（shop/v1.0/login），尚无操作
    /// </summary>
    [ApplicationErrorHandler]
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class ShopLogin
    {
    }
}
