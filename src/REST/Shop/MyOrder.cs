/*
 * Returns a user's paid orders together with the product each one bought, as JSON. The user id
 * from the request body selects that user's orders with Status '1', newest first. Each order's
 * product is then loaded one at a time to fill the list item, so the work grows by one product
 * lookup per order. Orders whose product can no longer be found are left out rather than failing
 * the whole request.
 */
using Commons.Model;
using RegistrationSystem.REST.Common;
using RegistrationSystem.REST.ErrorHandlers;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using Web.Framework.Html;
using Web.Framework.WxPay;
using Wshelper.Logging;

namespace RegistrationSystem.REST.Shop
{
    [ApplicationErrorHandler]
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class MyOrder
    {
        Commons.BLL.ProductBLL _productBLL = new Commons.BLL.ProductBLL();
        Commons.BLL.OrderBLL _orderBLL = new Commons.BLL.OrderBLL();

        [WebInvoke(Method = "POST", UriTemplate = "viplist")]
        public ResponseResultList<MyOrderListItem> GetVipList(Stream stream)
        {
            ResponseResultList<MyOrderListItem> result = new ResponseResultList<MyOrderListItem>();
            // This is set before the try so the success reply and the error reply both go out as
            // JSON.
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                UserRequest tr = new UserRequest();
                HelperMethod.StreamToMethod<UserRequest>(stream, tr);
                // Only orders with Status '1' are listed. Orders made by Order.Create start at
                // Status 0, so they stay out of this list until that status changes.
                List<OrderDto> list = _orderBLL.GetList(null, string.Format("UserID='{0}' AND Status='1'", Convert.ToString(tr.userid).Replace("'", "''")), "CreateDate DESC");
                result.data = new ResponseResults<MyOrderListItem>();
                result.data.results = new List<MyOrderListItem>();
                result.status = "ok";
                result.message = "获取成功!";
                foreach (OrderDto q in list)
                {
                    Commons.Model.ProductDto product = _productBLL.GetModel(q.ProductID);
                    // When the product is missing, the order is skipped, so the number of results
                    // can be lower than the number of matching orders.
                    if (product == null)
                    {
                        continue;
                    }
                    // Title, type, image, price and isgoods come from the current product record,
                    // not from the order, so a later price change shows up here. Only orderid,
                    // phone (read from the order's Remarks) and isuse come from the order.
                    MyOrderListItem mli = new MyOrderListItem();
                    mli.orderid = q.OrderID;
                    mli.id = product.ID;
                    mli.title = product.Title;
                    mli.type = product.Type;
                    mli.imgurl = WebUrls.Instance().ShowPicture("Product", product.Img);
                    mli.price = product.Price;
                    mli.isgoods = product.IsGoods;
                    mli.phone = q.Remarks;
                    mli.isuse = q.IsUse;
                    result.data.results.Add(mli);
                }

            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("MyOrder_viplist", ex);
                // The reply is rebuilt so no partial list is returned with the error.
                result = new ResponseResultList<MyOrderListItem>();
                result.status = "error";
                result.message = "获取数据失败,请稍后再试!";
            }

            return result;
        }
    }
}
