/*
 * Serves the shop catalogue as JSON in two forms: a list of every product with Status '1', ordered
 * by Sort descending, and the detail of one product with its description images. Both methods read
 * the request body into a request object and query ProductBLL. They copy each ProductDto field by
 * field into a reply item and turn stored image paths into public URLs with WebUrls under the
 * Product folder. On any exception the reply is rebuilt as a bare error, so no partial data is
 * sent.
 */
using Wshelper.Logging;

namespace RegistrationSystem.REST.Shop
{
    using RegistrationSystem.REST.Common;
    using RegistrationSystem.REST.ErrorHandlers;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.ServiceModel.Web;
    using Web.Framework.Html;

    [ApplicationErrorHandler]
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class ProductList
    {
        Commons.BLL.ProductBLL _productBLL = new Commons.BLL.ProductBLL();
        Commons.BLL.ProductImgBLL _productImgBLL = new Commons.BLL.ProductImgBLL();

        [WebInvoke(Method = "POST", UriTemplate = "productlist")]
        public ResponseResultList<ProductListItem> GetProductList(Stream stream)
        {
            ResponseResultList<ProductListItem> result = new ResponseResultList<ProductListItem>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                UserRequest tr = new UserRequest();
                HelperMethod.StreamToMethod<UserRequest>(stream, tr);
                // The query has no user or college filter, so every caller gets the same list.
                List<Commons.Model.ProductDto> list = _productBLL.GetList(null, string.Format("Status='1'"), "Sort DESC");
                result.data = new ResponseResults<ProductListItem>();
                result.data.results = new List<ProductListItem>();
                result.status = "ok";
                result.message = "获取成功!";
                foreach (Commons.Model.ProductDto q in list)
                {
                    // profile and describe appear only in the list item. The detail reply carries
                    // priceorg and the description images instead.
                    ProductListItem bli= new ProductListItem();
                    bli.id = q.ID;
                    bli.title = q.Title;
                    bli.type = q.Type;
                    bli.imgurl = WebUrls.Instance().ShowPicture("Product", q.Img);
                    bli.price = q.Price;
                    bli.isgoods = q.IsGoods;
                    bli.profile = q.Profile;
                    bli.describe = q.Describe;
                    result.data.results.Add(bli);
                }

            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("ProductList_productlist", ex);
                result = new ResponseResultList<ProductListItem>();
                result.status = "error";
                result.message = "获取数据失败,请稍后再试!";
            }

            return result;
        }

        [WebInvoke(Method = "POST", UriTemplate = "productdetail")]
        public ResponseResultData<ProductDetailItem> GetProductDetail(Stream stream)
        {
            ResponseResultData<ProductDetailItem> result = new ResponseResultData<ProductDetailItem>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                ThreadRequest tr = new ThreadRequest();
                HelperMethod.StreamToMethod<ThreadRequest>(stream, tr);

                // The request's thread value is looked up as the product id.
                Commons.Model.ProductDto model = _productBLL.GetModel(tr.thread);
                // A missing product gives an error status with data left null. Nothing is thrown,
                // so the catch is not involved.
                if(model == null)
                {
                    result.status = "error";
                    result.message = "没有找到该产品!";
                }
                else
                {
                    result.status = "ok";
                    result.message = "获取成功!";
                    result.data = new ProductDetailItem();
                    result.data.id = model.ID;
                    result.data.title = model.Title;
                    // Only a limit of exactly 1 adds the once-per-person note to the title. Other
                    // non-zero limits still restrict purchases in Order.Create but show no note.
                    if(model.LimitCount == 1)
                    {
                        result.data.title = model.Title + "(每人限购一次)";
                    }
                    result.data.type = model.Type;
                    result.data.imgurl = WebUrls.Instance().ShowPicture("Product", model.Img);
                    result.data.price = model.Price;
                    result.data.priceorg = model.PriceOrg;
                    result.data.isgoods = model.IsGoods;
                    // descimg is created before the query, so a product with no image rows gets an
                    // empty list rather than null.
                    result.data.descimg = new List<string>();
                    // Description images for this product are read by Sort ascending and then by
                    // ID, so rows with equal Sort keep a fixed order.
                    List <Commons.Model.ProductImgDto> list = _productImgBLL.GetList(null, string.Format("ItemID='{0}'",model.ID), "Sort asc,ID asc");
                    foreach(Commons.Model.ProductImgDto img in list)
                    {
                        result.data.descimg.Add(WebUrls.Instance().ShowPicture("Product", img.ImgUrl));
                    }

                }


            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("ProductList_productdetail", ex);
                result = new ResponseResultData<ProductDetailItem>();
                result.status = "error";
                result.message = "获取数据失败,请稍后再试!";
            }

            return result;
        }
    }
}
