/*
 * Posts phone and code as form fields to the configured gateway address and returns the gateway's
 * reply decoded as UTF-8 text.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Net;
using System.Text;

namespace Commons
{
    /// <summary>短信网关，地址取自 appSettings["SmsUrl"]</summary>
    public static class SmsHelper
    {
        /// <summary>发送验证码，网关返回 OK 为成功，否则为错误码</summary>
        public static string SendSms(string phone, string code)
        {
            using (var client = new WebClient())
            {
                // UploadValues sends a POST; a network or HTTP failure surfaces as a WebException
                // instead of a return value.
                byte[] answer = client.UploadValues(ConfigurationManager.AppSettings["SmsUrl"], new NameValueCollection { { "phone", phone }, { "code", code } });
                return Encoding.UTF8.GetString(answer);
            }
        }
    }
}
