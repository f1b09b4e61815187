/*
 * Sends an SMS verification code to the phone number given in the URL and records each attempt.
 * Before sending it applies two limits, both counted only from stored attempts with Status '1'.
 * There can be no new code while an unused one is under ten minutes old, and no more than three
 * successful sends in two hours. The attempt is saved whatever the SMS helper returns, with Status
 * 1 only when the reply is OK.
 */
using Commons;
using RegistrationSystem.REST.Common;
using RegistrationSystem.REST.ErrorHandlers;
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace RegistrationSystem.REST.Shop
{
    [ApplicationErrorHandler]
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class SendPhone
    {
        Commons.BLL.PhoneVerifyBLL _verifyBLL = new Commons.BLL.PhoneVerifyBLL();
        Commons.BLL.UserBLL _userBLL = new Commons.BLL.UserBLL();

        [WebInvoke(Method = "POST", UriTemplate = "{phone}")]
        public ResponseResultData<ResponseResults> Post(string phone)
        {
            ResponseResultData<ResponseResults> result = new ResponseResultData<ResponseResults>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            string code = Commons.Helpers.Assistant.GetRandomCode(6);
            string safePhone = Convert.ToString(phone).Replace("'", "''");
            // First limit: any successfully sent code that is still unused and less than ten
            // minutes old means a code is already out, so no new SMS is sent.
            if (_verifyBLL.GetList(1, string.Format("Phone='{0}' and CreateDate>'{1}' and IsUse=0 AND Status='1'", safePhone, DateTime.Now.AddMinutes(-10)), "CreateDate DESC").Count > 0)
            {
                result.status = "error";
                result.message = "验证码已发送";
                return result;
            }
            // Second limit: this counts successful sends in the last two hours whether or not the
            // code was used. For example, used codes sent 20, 50 and 80 minutes ago block a fourth
            // send until the oldest is two hours old. Failed sends have Status 0 and count toward
            // neither limit.
            var reslist= _verifyBLL.GetList(null, string.Format("Phone='{0}' and CreateDate>'{1}' AND Status='1'", safePhone, DateTime.Now.AddHours(-2)), "");
            if (reslist != null && reslist.Count>= 3)
            {
                result.status = "error";
                result.message = "两小时之内之能发送三次短信，请稍后再进行操作";
                return result;
            }
            Commons.Model.PhoneVerifyDto model = new Commons.Model.PhoneVerifyDto();
            model.Phone = phone;
            model.Code = code;
            model.IsUse = 0;
            model.CreateDate = DateTime.Now;
            model.ItemType = 0;
            // There is no try/catch here, so an exception from the SMS helper or from a query
            // leaves the method before the record is saved.
            string res=SmsHelper.SendSms(phone, code);
            if(res=="OK")
            {
                model.Status = 1;
                result.status = "ok";
                result.message = "发送成功!";
            }
            else
            {
                model.Status = 0;
                result.status = "error";
                result.message = "验证码发送失败";
                Wshelper.Logging.LoggerFactory.CreateLog().Error("SendPhoneVerify_AppV3", res);
            }
            // The record is saved after sending in both outcomes. A failed attempt keeps its code
            // with Status 0.
            _verifyBLL.Add(model);
            return result;
        }
    }
}
