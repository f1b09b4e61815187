/*
 * Checks the /shop REST services: products and their images, materials and downloads, orders with
 * payment and exchange codes, and SMS verification limits. It also checks which routes answer 404
 * or 500. Rows the services need are seeded through the business-layer classes or raw SQL. States
 * such as a paid order or an aged verification code are forced with Sql between calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Commons.BLL;
using Commons.Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RegistrationSystem.Tests
{
    public class ShopTests : RestTest
    {
        /// <summary>
        /// Inserts a product priced 9.9, originally 19.9, with commission 0.1, and returns the new
        /// ID from the RETURNING clause. limitCount, status and sort vary per test.
        /// </summary>
        private static int Product(string title, int limitCount, int status = 1, int sort = 0)
        {
            return Convert.ToInt32(Sql("INSERT INTO shop_Product (Title, Img, Type, Price, PriceOrg, Commission, LimitCount, Status, Sort) VALUES ('"
                + title + "', 'p.png', 1, 9.9, 19.9, 0.1, " + limitCount + ", " + status + ", " + sort + ") RETURNING ID"));
        }

        [Fact]
        public void ProductListAndDetail()
        {
            // The list keeps only status 1 products, higher Sort first, so 会员卡 (2) comes before
            // 资料包 (1) and 下架 is left out.
            int once = Product("会员卡", 1, sort: 2);
            Product("资料包", 0, sort: 1);
            Product("下架", 0, status: 0);
            // Detail images come back in ascending Sort, d1 before d2, although d2 was inserted
            // first.
            Sql("INSERT INTO shop_ProductImg (ItemID, ImgUrl, Sort) VALUES (" + once + ", 'd2.png', 2), (" + once + ", 'd1.png', 1)");

            var list = (JArray)Post("/shop/v1.0/product/productlist", "{\"userid\":1}")["data"]["results"];
            Assert.Equal(new[] { "会员卡", "资料包" }, list.Select(p => (string)p["title"]));
            Assert.Equal("http://127.0.0.1:8088/Upload/img/Product/p.png", (string)list[0]["imgurl"]);

            JObject detail = Post("/shop/v1.0/product/productdetail", "{\"thread\":" + once + "}");
            // A LimitCount of 1 adds the once-per-person note to the title.
            Assert.Equal("会员卡(每人限购一次)", (string)detail["data"]["title"]);
            Assert.Equal(19.9m, (decimal)detail["data"]["priceorg"]);
            Assert.Equal(new[] { "http://127.0.0.1:8088/Upload/img/Product/d1.png", "http://127.0.0.1:8088/Upload/img/Product/d2.png" },
                detail["data"]["descimg"].Select(d => (string)d));
            Assert.Equal("没有找到该产品!", (string)Post("/shop/v1.0/product/productdetail", "{\"thread\":999}")["message"]);
        }

        [Fact]
        public void MaterialListDownloadAndMine()
        {
            int guide = new MaterialBLL().Add(new MaterialDto { Title = "指南", PathUrl = "g.pdf", CollegeID = 1, Status = 1, Sort = 1 });
            new MaterialBLL().Add(new MaterialDto { Title = "别校的", PathUrl = "x.pdf", CollegeID = 2, Status = 1 });
            // Only college 1's material is listed, with its path made a full URL under
            // /Upload/file/Material.
            var list = (JArray)Post("/shop/v1.0/material/materiallist", "{\"collegeid\":1}")["data"]["results"];
            Assert.Equal("http://127.0.0.1:8088/Upload/file/Material/g.pdf", (string)list.Single()["pathurl"]);

            // A material shows up in the user's own list only after materialdown is called for it.
            Assert.Empty((JArray)Post("/shop/v1.0/material/mymateriallist", "{\"userid\":7}")["data"]["results"]);
            Assert.Equal("ok", (string)Post("/shop/v1.0/material/materialdown", "{\"thread\":" + guide + ",\"userid\":7}")["status"]);
            Assert.Equal(guide, (int)Post("/shop/v1.0/material/mymateriallist", "{\"userid\":7}")["data"]["results"].Single()["id"]);
        }

        [Fact]
        public void OrdersPayAndExchangeCodes()
        {
            int member = Member("code1234");
            int card = Product("会员卡", 1);
            // An unpaid order (pay 0) is saved with Status 0, and its DivideMoney is 9.9 × 0.1 =
            // 0.99.
            JObject order = Post("/shop/v1.0/order", "{\"userid\":" + member + ",\"productid\":" + card + ",\"pay\":0}");
            Assert.Equal("ok", (string)order["status"]);
            OrderDto saved = new OrderBLL().GetModel((string)order["data"]["order_id"]);
            Assert.Equal(0, saved.Status);
            Assert.Equal(9.9m, saved.Money);
            Assert.Equal(0.99m, saved.DivideMoney);
            Assert.Equal("无法确认会员", (string)Post("/shop/v1.0/order", "{\"userid\":999,\"productid\":" + card + "}")["message"]);

            // With pay 1 the service needs an OpenID under server "24". The member only has the
            // one from login under "22", so the call fails until such a row is added. Even after
            // the prepay answer, the order is still Status 0.
            string pay = "{\"userid\":" + member + ",\"productid\":" + card + ",\"pay\":1}";
            Assert.Equal("获取openid出现异常", (string)Post("/shop/v1.0/order", pay)["message"]);
            new OauthBLL().Add(new OauthDto { UserID = member, OpenID = "open24", Server = "24" });
            JObject paid = Post("/shop/v1.0/order", pay);
            Assert.StartsWith("wx", (string)paid["data"]["prepay_id"]);
            Assert.Equal(32, ((string)paid["data"]["sign"]).Length);
            Assert.Equal(0, new OrderBLL().GetModel((string)paid["data"]["order_id"]).Status);

            string exchange = "{\"orderId\":\"" + saved.OrderID + "\"}";
            // While the order is unpaid, exchangecode gives no code and viplist lists no order.
            Assert.Equal("该订单还没支付成功,请稍后再试!", (string)Post("/shop/v1.0/order/exchangecode", exchange)["message"]);
            Assert.Empty((JArray)Post("/shop/v1.0/myorder/viplist", "{\"userid\":" + member + "}")["data"]["results"]);

            // Marking the order paid with a code makes exchangecode return it and viplist show the
            // order. A new order for this limit-1 product is then refused.
            Sql("UPDATE shop_Order SET Status = 1, ExchangeCode = 'V123456789', Remarks = '13800000000' WHERE OrderID = '" + saved.OrderID + "'");
            Assert.Equal("V123456789", (string)Post("/shop/v1.0/order/exchangecode", exchange)["data"]["results"]);
            JToken mine = Post("/shop/v1.0/myorder/viplist", "{\"userid\":" + member + "}")["data"]["results"].Single();
            Assert.Equal(saved.OrderID, (string)mine["orderid"]);
            Assert.Equal("会员卡", (string)mine["title"]);
            Assert.Equal("您没有购买该产品的权限", (string)Post("/shop/v1.0/order", "{\"userid\":" + member + ",\"productid\":" + card + ",\"pay\":0}")["message"]);
        }

        [Fact]
        public void SendPhoneSendsAndLimits()
        {
            string log = Path.Combine(DatabaseTest.RepoRoot, ".data", "run", "sms.log");
            JObject sent = Post("/shop/v1.0/sendphone/13800000001");
            Assert.Equal("ok", (string)sent["status"]);
            PhoneVerifyDto verify = new PhoneVerifyBLL().GetList(null, "Phone='13800000001'", "")[0];
            Assert.Equal(1, verify.Status);
            // The last line of sms.log ends with the phone and the stored code.
            Assert.EndsWith("13800000001 " + verify.Code, File.ReadAllLines(log).Last());
            // A second request made right away is answered that a code was already sent.
            Assert.Equal("验证码已发送", (string)Post("/shop/v1.0/sendphone/13800000001")["message"]);

            // After backdating, the phone has codes 30 minutes and 1 hour old inside two hours and
            // one 3 hours old outside, so a third send passes. Backdating that newest code to 30
            // minutes makes three within two hours, so the next request hits the limit.
            Sql("UPDATE mem_PhoneVerify SET CreateDate = now() - interval '30 minutes'");
            Sql("INSERT INTO mem_PhoneVerify (Phone, Code, Status, CreateDate) VALUES ('13800000001', '1', 1, now() - interval '1 hour'), ('13800000001', '2', 1, now() - interval '3 hours')");
            Assert.Equal("ok", (string)Post("/shop/v1.0/sendphone/13800000001")["status"]);
            Sql("UPDATE mem_PhoneVerify SET CreateDate = now() - interval '30 minutes' WHERE CreateDate > now() - interval '1 minute'");
            Assert.Equal("两小时之内之能发送三次短信，请稍后再进行操作", (string)Post("/shop/v1.0/sendphone/13800000001")["message"]);

            // A number the sender rejects fails, and its record is kept with Status 0.
            Assert.Equal("验证码发送失败", (string)Post("/shop/v1.0/sendphone/123")["message"]);
            Assert.Equal(0, new PhoneVerifyBLL().GetList(null, "Phone='123'", "")[0].Status);
        }

        [Fact]
        public void RoutesWithoutOperationsAnswerNotFoundAndErrorsAnswer500()
        {
            // Routes with no operation, and an unknown operation under product, answer 404.
            Post("/reg/v1.0/collegebaseinfo", "{}", HttpStatusCode.NotFound);
            Post("/shop/v1.0/login", "{}", HttpStatusCode.NotFound);
            Post("/shop/v1.0/address", "{}", HttpStatusCode.NotFound);
            Post("/shop/v1.0/product/nothing", "{}", HttpStatusCode.NotFound);

            // A number too long for its column fails in the database after the gateway's answer.
            JObject error = Post("/shop/v1.0/sendphone/1380000000100000000000", "", HttpStatusCode.InternalServerError);
            Assert.Equal("error", (string)error["status"]);
            // A normal request made after the 500 still succeeds.
            Assert.Equal("ok", (string)Post("/shop/v1.0/sendphone/13800000002")["status"]);
        }
    }
}
