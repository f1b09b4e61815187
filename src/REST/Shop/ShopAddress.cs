namespace RegistrationSystem.REST.Shop
{
    using RegistrationSystem.REST.ErrorHandlers;
    using System.ServiceModel;
    using System.ServiceModel.Activation;

    /// <summary>
    /// 收货地址接口（shop/v1.0/address），尚无操作
    /// </summary>
    [ApplicationErrorHandler]
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class ShopAddress
    {
    }
}
