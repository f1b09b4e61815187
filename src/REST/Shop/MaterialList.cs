/*
 * Serves JSON endpoints for downloadable materials. They list a college's active materials, record
 * that a user downloaded one, and list the materials a user has download records for. Each request
 * body is read into a small request object by HelperMethod.StreamToMethod, and a business-layer
 * object then runs the query or the insert. The two list methods map results into MaterialListItem
 * entries the same way and share one error shape: on any exception the partly built reply is
 * thrown away and a bare error is returned.
 */
using Wshelper.Logging;

namespace RegistrationSystem.REST.Shop
{
    using Commons;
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

    [ApplicationErrorHandler]
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class MaterialList
    {
        /// <summary>
        /// The service is created per call, so each request gets its own pair of business-layer
        /// objects and no state carries over between requests.
        /// </summary>
        Commons.BLL.MaterialBLL _materialBLL = new Commons.BLL.MaterialBLL();
        Commons.BLL.MaterialUserDownBLL _materialUserDownBLL = new Commons.BLL.MaterialUserDownBLL();

        [WebInvoke(Method = "POST", UriTemplate = "materiallist")]
        public ResponseResultList<MaterialListItem> GetMaterialList(Stream stream)
        {
            ResponseResultList<MaterialListItem> result = new ResponseResultList<MaterialListItem>();
            // This is set before the try so the error reply built in the catch is also serialized
            // as JSON.
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                CollegeInfoRequest tr = new CollegeInfoRequest();
                HelperMethod.StreamToMethod<CollegeInfoRequest>(stream, tr);
                // Only materials with Status '1' for the requested college are selected, highest
                // Sort first. Single quotes in the id are doubled so the value stays inside the
                // quoted SQL literal, e.g. a'b becomes a''b.
                System.Collections.Generic.List<MaterialDto> list = _materialBLL.GetList(null, string.Format("Status='1' and CollegeID='{0}'", Convert.ToString(tr.collegeid).Replace("'", "''")), "Sort DESC");
                result.data = new ResponseResults<MaterialListItem>();
                result.data.results = new List<MaterialListItem>();
                // Status is set to ok before mapping, but if mapping throws, the catch replaces
                // the whole result so this ok never reaches the client.
                result.status = "ok";
                result.message = "获取成功!";
                foreach(Commons.Model.MaterialDto q in list)
                {
                    MaterialListItem mli = new MaterialListItem();
                    mli.id = q.ID;
                    mli.title = q.Title;
                    // The stored relative path is turned into a public URL under the Material
                    // folder.
                    mli.pathurl = WebUrls.Instance().ShowFilePath("Material", q.PathUrl);
                    
                    result.data.results.Add(mli);
                }

            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("MaterailList_materiallist", ex);
                // A new object is built rather than editing the old one, so no partly filled
                // results list goes out with the error.
                result = new ResponseResultList<MaterialListItem>();
                result.status = "error";
                result.message = "获取数据失败,请稍后再试!";
            }

            return result;
        }

        [WebInvoke(Method = "POST", UriTemplate = "materialdown")]
        public ResponseResultData GetMaterialDown(Stream stream)
        {
            ResponseResultData result = new ResponseResultData();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                ThreadRequest tr = new ThreadRequest();
                HelperMethod.StreamToMethod<ThreadRequest>(stream, tr);
                
                // Each call passes a new record to Add, so downloading the same item twice
                // produces two records. The time is server local time.
                MaterialUserDownDto mddto = new MaterialUserDownDto();
                mddto.CreateDate = DateTime.Now;
                // The request's thread value becomes ItemID, the column that the mymateriallist
                // subquery compares with material IDs.
                mddto.ItemID = tr.thread;
                mddto.Remarks = "";
                mddto.UserID = tr.userid;

                _materialUserDownBLL.Add(mddto);

                result.status = "ok";
                result.message = "提交成功!";

            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("MaterailList_materialdown", ex);
                // The reply is rebuilt so only the error status and message are returned.
                result = new ResponseResultData();
                result.status = "error";
                result.message = "提交失败,请稍后再试!";
            }

            return result;
        }

        [WebInvoke(Method = "POST", UriTemplate = "mymateriallist")]
        public ResponseResultList<MaterialListItem> GetMyMaterialList(Stream stream)
        {
            ResponseResultList<MaterialListItem> result = new ResponseResultList<MaterialListItem>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                UserRequest tr = new UserRequest();
                HelperMethod.StreamToMethod<UserRequest>(stream, tr);
                // This selects materials whose ID appears as an ItemID for this user in
                // mem_MaterialUserDown. Because IN is used, an item recorded several times is
                // listed once. Unlike materiallist, no Status filter is applied, so inactive
                // materials a user downloaded still appear.
                System.Collections.Generic.List<MaterialDto> list = _materialBLL.GetList(null, string.Format("ID in (select ItemID from mem_MaterialUserDown where UserID='{0}')", Convert.ToString(tr.userid).Replace("'", "''")), "Sort DESC");
                result.data = new ResponseResults<MaterialListItem>();
                result.data.results = new List<MaterialListItem>();
                result.status = "ok";
                result.message = "获取成功!";
                foreach (Commons.Model.MaterialDto q in list)
                {
                    MaterialListItem mli = new MaterialListItem();
                    mli.id = q.ID;
                    mli.title = q.Title;
                    // This uses the same URL mapping as materiallist, so both lists return paths
                    // in one form.
                    mli.pathurl = WebUrls.Instance().ShowFilePath("Material", q.PathUrl);

                    result.data.results.Add(mli);
                }

            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("MaterailList_mymateriallist", ex);
                // The partly filled list is discarded so the client sees only the error.
                result = new ResponseResultList<MaterialListItem>();
                result.status = "error";
                result.message = "获取数据失败,请稍后再试!";
            }

            return result;
        }

    }
}
