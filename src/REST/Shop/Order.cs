/*
 * Creates shop orders, optionally preparing a WeChat Pay JSAPI payment for them, and returns the
 * exchange code held by a paid order. Create reads an OrderRequest, checks that the user and
 * product exist, checks the product's purchase limit and builds an OrderDto priced from the
 * product. When pay is 1, it gets a prepay id from TenpayUtil and signs the parameters the client
 * needs to start payment. The order is stored with Status 0 only after these steps pass.
 * GetExchangeCode reads an order by id and returns its ExchangeCode once the status is no longer 0
 * and the product type is 1. GenerateOrderId and ExchangeCode produce random identifiers, and
 * AddExchangeCode stores a new exchange-code record.
 */
using Commons.BLL;
using Commons.Model;
using RegistrationSystem.REST.Common;
using RegistrationSystem.REST.ErrorHandlers;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using Web.Framework.WxPay;
using Wshelper.Logging;

namespace RegistrationSystem.REST.Shop
{
    [ApplicationErrorHandler]
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class Order
    {
        Commons.BLL.UserBLL _userBLL = new Commons.BLL.UserBLL();
        Commons.BLL.OrderBLL _orderBLL = new Commons.BLL.OrderBLL();
        Commons.BLL.ProductBLL _productBLL = new Commons.BLL.ProductBLL();
        Commons.BLL.OauthBLL _oauthBLL = new Commons.BLL.OauthBLL();
        TenpayUtil _tenpay = new TenpayUtil();
        Commons.BLL.ExchangeCodeBLL _exchangecodeBLL = new Commons.BLL.ExchangeCodeBLL();

        [WebInvoke(Method = "POST", UriTemplate = "")]
        public ResponseResultData<OrderItem> Create(Stream stream)
        {
            ResponseResultData<OrderItem> result = new ResponseResultData<OrderItem>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                OrderRequest tr = new OrderRequest();
                HelperMethod.StreamToMethod<OrderRequest>(stream, tr);
                UserDto user = _userBLL.GetUserByID(tr.userid);
                // An unknown user ends the call before any product or order work is done.
                if (user == null)
                {
                    result.status = "error";
                    result.message = "无法确认会员";
                    return result;
                }
                ProductDto p = _productBLL.GetModel(tr.productid);
                if (p == null)
                {
                    result.status = "error";
                    result.message = "该购买产品不存在";
                    return result;
                }
                // LimitCount 0 means no limit. Otherwise the user's Status '1' orders for this
                // product are counted: with LimitCount 1 and one such order, 1 >= 1 and the
                // purchase is refused. Orders still at Status 0 are not counted.
                if (p.LimitCount != 0)
                {
                    List<OrderDto> list = _orderBLL.GetList(null, string.Format("UserID='{0}' AND Status='1' AND ProductID='{1}'", Convert.ToString(tr.userid).Replace("'", "''"), p.ID), "CreateDate DESC");
                    if (list != null && list.Count >= p.LimitCount)
                    {
                        result.status = "error";
                        result.message = "您没有购买该产品的权限";
                        return result;
                    }
                }
                result.data = new OrderItem();
                // Only a pay value that converts to 1 takes the payment branch below. Any other
                // value stores the order with no payment fields in the reply.
                int pay = Commons.TypeConverter.ObjectToInt(tr.pay);
                // The same id goes into the reply, the stored order and, in the payment branch,
                // out_trade_no, which ties the payment to the order.
                string orderid = GenerateOrderId();
                result.data.order_id = orderid;
                OrderDto model = new OrderDto();
                model.OrderID = orderid;
                model.UserID = user.ID;
                model.UserName = user.LoginName;
                model.Money = p.Price;
                model.Remarks = "";
                model.Pay = pay;
                // New orders start at Status 0. GetExchangeCode treats 0 as not yet paid, and the
                // limit query above counts only Status '1'.
                model.Status = 0;
                model.CreateDate = DateTime.Now;
                model.OrderType = p.Type;
                // Each divide amount is the product price times a rate, e.g. price 100 and
                // Commission 0.1 give DivideMoney 10. CommissionLM gives DivideMoneyLM the same
                // way.
                model.DivideMoney = p.Price * p.Commission;
                model.IsDivide = 0;
                model.IsUse = 0;
                model.IsDivideLM = 0;
                model.DivideMoneyLM = p.Price * p.CommissionLM;
                model.Number = p.Number;
                model.IsGoods = p.IsGoods;
                model.ProductID = p.ID;
                model.ProductType = p.Type;

                if (pay == 1)
                {
                    //微信支付
                    OauthDto oauth = _oauthBLL.GetModelByUserID(user.ID, "24");
                    // The payer's openid comes from the user's oauth record. Without it the call
                    // returns and no order is stored.
                    if (oauth == null)
                    {
                        result.status = "error";
                        result.message = "获取openid出现异常";
                        return result;
                    }
                    // The app id, merchant id and API key come from appSettings. The key is used
                    // both for the unified order request and for signing the client parameters.
                    string appid = ConfigurationSettings.AppSettings["XCXAPPIDTwo"];
                    string mch_id = ConfigurationSettings.AppSettings["CMCHID"];
                    string key = ConfigurationSettings.AppSettings["CAPIKEY"];
                    // The same timestamp and nonce are signed below and returned to the client, so
                    // they must stay the same values throughout.
                    string time_stamp = TenpayUtil.GetTimestamp();//时间戳
                    string nonce_str = TenpayUtil.GetNoncestr();//随机字符串
                    UnifiedOrder or = new UnifiedOrder();
                    or.appid = appid;
                    or.attach = "";
                    or.body = "test";
                    or.device_info = "";
                    or.mch_id = mch_id;
                    or.nonce_str = nonce_str;
                    // Payment notifications go to pay/wx_notifyv.aspx under the configured site
                    // root. The root must end with a slash for the joined string to form the right
                    // URL.
                    or.notify_url = ConfigurationSettings.AppSettings["sitewww"] + "pay/wx_notifyv.aspx";
                    or.out_trade_no = orderid;
                    or.trade_type = "JSAPI";
                    or.spbill_create_ip = "203.0.113.26";
                    // total_fee is in the smallest currency unit, so Money 12.50 becomes 1250.
                    // Convert.ToInt32 rounds any fraction left after multiplying.
                    or.total_fee = Convert.ToInt32(model.Money * 100);
                    or.openid = oauth.OpenID;
                    string prepay_id = _tenpay.GetBytePrepay_id(or, key);
                    // A null or empty prepay id means the unified order failed. The call returns
                    // here, before the order is stored.
                    if (string.IsNullOrEmpty(prepay_id))
                    {
                        result.status = "error";
                        result.message = "获取prepay_id出现异常";
                        return result;
                    }
                    // SortedDictionary enumerates the five client parameters in key order. The
                    // signed package value is prepay_id= plus the id, while the reply carries the
                    // bare prepay_id, so the client has to rebuild that same package string.
                    SortedDictionary<string, string> spara = new SortedDictionary<string, string>();
                    spara.Add("appId", appid);
                    spara.Add("nonceStr", nonce_str);
                    spara.Add("package", "prepay_id=" + prepay_id);
                    spara.Add("signType", "MD5");
                    spara.Add("timeStamp", time_stamp);
                    string sign = _tenpay.Getsign(spara, key);
                    LoggerFactory.CreateLog().Debug(string.Format("results:prepay_id={0}，sign={1}", prepay_id, sign));
                    // Together with sign, these are the values the client uses to start payment.
                    // partner_id carries the merchant id.
                    result.data.app_id = appid;
                    result.data.prepay_id = prepay_id;
                    result.data.nonce_str = nonce_str;
                    result.data.time_stamp = time_stamp;
                    result.data.partner_id = mch_id;
                    result.data.sign = sign;
                }
                // The order is stored only once the payment branch has succeeded or been skipped.
                // Any early return above leaves no order behind.
                _orderBLL.Add(model);
                result.status = "ok";
                result.message = "操作成功";

            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("Order_create", ex);
                // The reply is rebuilt so none of the payment fields filled above go out with the
                // error.
                result = new ResponseResultData<OrderItem>();
                result.status = "error";
                result.message = "获取数据失败,请稍后!";
            }

            return result;
        }

        /// <summary>
        /// Builds an id from the local date as yyyyMMdd followed by seven random digits, 15
        /// characters in all. Each digit uses one random byte. Bytes 250 to 255 are drawn again, so
        /// the 250 accepted values split evenly over the ten digits. 48 plus the remainder is the
        /// character code of '0' to '9', e.g. byte 137 gives 7. Nothing here compares the id with
        /// existing orders.
        /// </summary>
        public static string GenerateOrderId()
        {
            string subStr = string.Empty;
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[1];
                for (int i = 0; i < 7; i++)
                {
                    do
                    {
                        rng.GetBytes(buffer);
                    } while (buffer[0] >= 250);
                    int n = buffer[0];
                    subStr = subStr + Convert.ToChar(48 + (n % 10)).ToString();
                }
            }
            return DateTime.Now.ToString("yyyyMMdd") + subStr;
        }

        [WebInvoke(Method = "POST", UriTemplate = "exchangecode")]
        public ResponseResultData<ResponseResults> GetExchangeCode(Stream stream)
        {
            ResponseResultData<ResponseResults> result = new ResponseResultData<ResponseResults>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                ExchangeCodeRequest tr = new ExchangeCodeRequest();
                HelperMethod.StreamToMethod<ExchangeCodeRequest>(stream, tr);
                // The checks run in order: missing order, then unpaid (Status 0), then a product
                // type other than 1. The first one that applies decides the message.
                OrderDto order = _orderBLL.GetModel(tr.orderId);
                if(order == null)
                {
                    result.status = "error";
                    result.message = "没有找到该订单!";
                    return result;
                }
                if(order.Status == 0)
                {
                    result.status = "error";
                    result.message = "该订单还没支付成功,请稍后再试!";
                    return result;
                }
                if(order.ProductType != 1)
                {
                    result.status = "error";
                    result.message = "该订单不是兑换码购买订单!";
                    return result;
                }
                result.status = "ok";
                result.message = "获取成功!";
                result.data = new ResponseResults();
                // This returns the code string already stored on the order; this method neither
                // creates nor assigns one.
                result.data.results = order.ExchangeCode;
            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("Order_exchangecode", ex);
                result = new ResponseResultData<ResponseResults>();
                result.status = "error";
                result.message = "获取失败,请稍后再试!";
            }

            return result;
        }

        /// <summary>
        /// Stores one exchange-code record valid from now for three years, with Content holding the
        /// given number, and returns its code. The code comes from ExchangeCode, so it is not
        /// already stored.
        /// </summary>
        private string AddExchangeCode(int number)
        {
            ExchangeCodeDto model = new ExchangeCodeDto();
            //获取数据后进行赋值
            model.Batch = "ZSLM01";
            model.Content = number.ToString();
            model.CreateName = "招商联盟";
            model.EndTime = DateTime.Now.AddYears(3);
            model.Number = 1;
            model.StartTime = DateTime.Now;
            model.Status = false;
            model.Type = 6;
            model.UseName = "招商联盟";
            model.IsHandle = false;
            model.ChargeType = 2;
            model.DealerCode = "";
            model.CollarUser = "";
            model.UseTime = null;
            model.MinMoney = Convert.ToDecimal("0.00");
            model.SendMoney = Convert.ToDecimal("0.00");
            model.ExchangeCode = ExchangeCode();
            model.Sequence = 1;
            model.CreateTime = DateTime.Now;

            _exchangecodeBLL.Add_Att(model);
            return model.ExchangeCode;
        }

        private string ExchangeCode()
        {
            // The code is a V followed by the output of GetRandomCode(9).
            string exchangeCode = "V" + Commons.Helpers.Assistant.GetRandomCode(9);

            // On a clash the method calls itself for a fresh code, and it repeats until the lookup
            // finds no existing record. Each attempt costs one lookup.
            if (_exchangecodeBLL.GetInfoByExchangeCode_Att(exchangeCode) != null)
            {
              exchangeCode = ExchangeCode();
            }
            return exchangeCode;
        }
    }
}
