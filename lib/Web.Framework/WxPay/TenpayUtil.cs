/*
 * Builds and sends a WeChat Pay unified order. GetBytePrepay_id reads every UnifiedOrder property
 * by reflection and signs them with Getsign. It posts them as XML to the configured URL and
 * returns the prepay_id from the reply. GetTimestamp gives Unix seconds and GetNoncestr gives a
 * 32-character random hex string.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Web.Framework.WxPay
{
    /// <summary>微信支付统一下单的参数</summary>
    public class UnifiedOrder
    {
        public string appid { get; set; }
        public string attach { get; set; }
        public string body { get; set; }
        public string device_info { get; set; }
        public string mch_id { get; set; }
        public string nonce_str { get; set; }
        public string notify_url { get; set; }
        public string openid { get; set; }
        public string out_trade_no { get; set; }
        public string spbill_create_ip { get; set; }
        public int total_fee { get; set; }
        public string trade_type { get; set; }
    }

    /// <summary>微信支付：签名与统一下单（地址取自 appSettings["WxPayUnifiedOrderUrl"]）</summary>
    public class TenpayUtil
    {
        public static string GetTimestamp()
        {
            // Whole seconds since the Unix epoch in UTC, with the fraction dropped: 90.7 seconds
            // after it gives "90".
            return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
        }

        public static string GetNoncestr()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>非空参数按参数名 ASCII 排序拼成 k=v&amp;…&amp;key=KEY，取 MD5 大写</summary>
        public string Getsign(SortedDictionary<string, string> parameters, string key)
        {
            var sb = new StringBuilder();
            // Re-sorted with an ordinal comparer whatever order the caller's dictionary uses, so
            // keys sort by ASCII code.
            foreach (var kv in new SortedDictionary<string, string>(parameters, StringComparer.Ordinal))
            {
                // For {b=2, a=1, c=} and key K, the signed string is a=1&b=2&key=K; empty values
                // and any existing sign entry are left out.
                if (!string.IsNullOrEmpty(kv.Value) && kv.Key != "sign")
                {
                    sb.Append(kv.Key + "=" + kv.Value + "&");
                }
            }
            sb.Append("key=" + key);
            using (var md5 = MD5.Create())
            {
                // BitConverter gives dash-separated uppercase pairs; removing the dashes leaves 32
                // uppercase hex characters.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()))).Replace("-", "");
            }
        }

        /// <summary>统一下单，返回 prepay_id；失败为空</summary>
        public string GetBytePrepay_id(UnifiedOrder order, string key)
        {
            var parameters = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (var p in typeof(UnifiedOrder).GetProperties())
            {
                // Null properties become empty strings and drop out of the signature. total_fee is
                // an int, so it always takes part, even when 0.
                parameters[p.Name] = Convert.ToString(p.GetValue(order));
            }
            // The signature is computed before sign is added, and Getsign skips sign in any case.
            parameters["sign"] = Getsign(parameters, key);
            var xml = new StringBuilder("<xml>");
            foreach (var kv in parameters)
            {
                xml.Append("<" + kv.Key + "><![CDATA[" + kv.Value + "]]></" + kv.Key + ">");
            }
            xml.Append("</xml>");
            try
            {
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    var answer = new XmlDocument();
                    answer.LoadXml(client.UploadString(ConfigurationManager.AppSettings["WxPayUnifiedOrderUrl"], xml.ToString()));
                    if (answer.SelectSingleNode("xml/return_code")?.InnerText == "SUCCESS" && answer.SelectSingleNode("xml/result_code")?.InnerText == "SUCCESS")
                    {
                        return answer.SelectSingleNode("xml/prepay_id").InnerText;
                    }
                }
            }
            catch (WebException)
            {
            }
            // Reached on a transport failure or when either code is not SUCCESS. Only WebException
            // is caught, so a malformed reply still throws.
            return "";
        }
    }
}
