/*
 * Exposes career-plan registration as a JSON-over-HTTP WCF service with three POST operations:
 * submitting a registration form, uploading a file, and asking whether a user is already
 * registered. Each operation switches the response to JSON and reads its input from the raw
 * request body. On any exception it logs the error under an operation-specific tag and returns a
 * fresh error result. A record that RegisterCareerPlan adds with Status 0 is later counted by
 * IsRegistered, which ignores only rows with Status 2. The upload operation parses a multipart
 * body by hand and writes the file under Upload/file.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web.Hosting;

using RegistrationSystem.REST.Common;
using Commons;
using Commons.BLL;
using Commons.Model;

using Wshelper;
using Wshelper.Logging;
using Wshelper.Caching;

using Web.Framework.Html;


namespace RegistrationSystem.REST
{
    /// <summary>
    /// PerCall gives each request its own instance, so the BLL field below is created anew for
    /// every call.
    /// </summary>
    [ServiceContract]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    [RegistrationSystem.REST.ErrorHandlers.ApplicationErrorHandlerAttribute]
    public class CareerPlanSign
    {
        CareerPlanStudentBLL _careerPlanStudentBLL = new CareerPlanStudentBLL();

        /// <summary>
        /// 生涯规划报名
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        [WebInvoke(UriTemplate = "", Method = "POST")]
        public ResponseResultData<CareerPlanItem> RegisterCareerPlan(Stream stream)
        {
            ResponseResultData<CareerPlanItem> responseResultData = new ResponseResultData<CareerPlanItem>();
            // This is set before the try block, so the error result built in the catch block is
            // also written as JSON.
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;

            try
            {
                CareerPlanSignRegRequest request = new CareerPlanSignRegRequest();
                // The request fields read below come from this call, which receives the raw body
                // and the empty request object.
                HelperMethod.StreamToMethod<CareerPlanSignRegRequest>(stream, request);
                //判断是否已报名

                List<CareerPlanStudentDto> ds = null;
                if (ds != null && ds.Count > 0)
                {
                    responseResultData.status = "error";
                    responseResultData.message = "请勿重复提交!";
                    return responseResultData;
                }

                // Server-side defaults: CreateDate is the server clock, Sex and Status start at 0,
                // and FZPerson and Remarks are empty. Status 0 makes IsRegistered report this user
                // as registered.
                var model = new CareerPlanStudentDto();
                model.Area = request.area;
                model.CardID = request.cardId;
                model.City = request.city;
                model.Class = request.classname;
                model.CreateDate = DateTime.Now;
                model.EmergencyName = request.emergencyname;
                model.EmergencyPhone = request.emergencyphone;
                model.FZPerson = "";
                model.Grade = request.grade;
                model.Name = request.name;
                model.Phone = request.phone;
                model.Province = request.province;
                model.QQ = request.qq;
                model.Remarks = "";
                model.School = request.school;
                model.Sex = 0;
                model.Status = 0;
                model.UserID = request.userid;
                model.WeiXin = request.weixin;

                _careerPlanStudentBLL.Add(model);

                responseResultData.status = "ok";
                responseResultData.message = "报名成功，请耐心等待审核结果";
                responseResultData.data = new CareerPlanItem();
                // results carries the location of the success image here, not a count or an id.
                responseResultData.data.results = WebUrls.Instance().ShowPicture("", "success_img.png");
                responseResultData.data.gzhurl = "https://mp.weixin.qq.com/mp/profile_ext?action=home&__biz=YOUR_ACCOUNT_BIZ_ID&scene=124#wechat_redirect";

                return responseResultData;
            } catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("CareerPlanSign_Register", ex);
                // A fresh result replaces the partly filled one, so no success data ends up in the
                // error response.
                responseResultData = new ResponseResultData<CareerPlanItem>();
                responseResultData.status = "error";
                responseResultData.message = "报名失败,请稍后再试!";
                return responseResultData;
            }

        }

        /// <summary>
        /// 文件报名
        /// </summary>
        /// <param name="img_file"></param>
        /// <returns></returns>
        [WebInvoke(UriTemplate = "file", Method = "POST")]
        public ResponseResultData RegisterByFile(Stream img_file)
        {
            ResponseResultData responseResultData = new ResponseResultData();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;

            try
            {
                #region 文件上传

                // 将前端提交的文件读取成一个内存流
                using (MemoryStream ms = new MemoryStream())
                {
                    // The whole body is copied into a seekable buffer because the parsing below
                    // repositions and truncates it.
                    img_file.CopyTo(ms);
                    ms.Position = 0;
                    Encoding encoding = Encoding.GetEncoding("utf-8");
                    StreamReader sr = new StreamReader(ms, encoding);// 处理这个流
                    // filelength adds up the byte length of each consumed header line plus 2 for
                    // its CRLF, which gives the offset where the file content starts. Bytes are
                    // counted instead of using the reader's position because StreamReader reads
                    // ahead in blocks.
                    long filelength = 0;
                    string firstLine = sr.ReadLine();
                    filelength += encoding.GetBytes(firstLine).Length + 2;
                    string secondLine = sr.ReadLine();
                    filelength += encoding.GetBytes(secondLine).Length + 2;
                    // The second line is the part's Content-Disposition header. The greedy group
                    // takes everything between filename=" and the last quote on that line.
                    string filename = new
                    Regex("filename=\"(?<fn>.*)\"").Match(secondLine).Groups["fn"].Value; // 解析文件名
                    string extension = Path.GetExtension(filename);// 获取后缀
                    if (!Commons.Helpers.Assistant.IsUploadExtension(extension))
                    {
                        responseResultData.status = "error";
                        responseResultData.message = "不支持该文件类型!";
                        return responseResultData;
                    }
                    // The stored name replaces the client's name. It is the year, month, day,
                    // hour, second, minute and millisecond, then a random number below 1000, each
                    // appended without padding or separators, followed by the original extension.
                    filename = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString()
                    + DateTime.Now.Hour.ToString() + DateTime.Now.Second.ToString() + DateTime.Now.Minute.ToString()
                    + DateTime.Now.Millisecond.ToString() + new Random().Next(1000).ToString()
                    + extension;
                    // Skips the remaining part headers, such as Content-Type. The blank line that
                    // ends them is the last line counted, so filelength then points at the first
                    // content byte.
                    while (true)// 循环定位
                    {
                        string thirdLine = sr.ReadLine(); // 读第三行（或第四行，不一定）
                        if (thirdLine == null) // 如果没有第四行
                            break;
                        filelength += encoding.GetBytes(thirdLine).Length + 2;
                        if (thirdLine == "") // 如果是到boundary结尾的空行的话，实际文件内容开始的下一行就是。
                            break;
                    }
                    // Worked case: a 40-byte boundary line, a 60-byte disposition line, a 30-byte
                    // Content-Type line and the blank line give 42 + 62 + 32 + 2 = 138, the offset
                    // of the first file byte.
                    ms.Position = filelength;
                    // Trims the closing delimiter, which is CRLF, the boundary line, "--" and
                    // CRLF, or the first line's length plus 6. With a 40-byte boundary line, 46
                    // bytes are dropped.
                    ms.SetLength(ms.Length - encoding.GetBytes(firstLine).Length - 6);
                    // When MapPath yields null, Path.GetFullPath resolves the literal relative
                    // string against the process's current directory and treats "~" as an ordinary
                    // folder name. FileMode.Create overwrites any file that already has the
                    // generated name.
                    using (FileStream fs = new FileStream(Path.Combine
            (HostingEnvironment.MapPath("~/Upload/file/") ?? Path.GetFullPath("~/Upload/file/"), filename), FileMode.Create))
                    {
                        ms.CopyTo(fs);
                        fs.Close();
                        fs.Dispose();
                    }
                }
                #endregion
                // On success this method sets no status or message of its own.
                return responseResultData;
            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("CareerPlanSign_file", ex);
                responseResultData = new ResponseResultData();
                responseResultData.status = "error";
                responseResultData.message = "报名失败,请稍后再试!";
                return responseResultData;
            }

        }
        /// <summary>
        /// 是否报名 0：否 1：是
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        [WebInvoke(UriTemplate = "isreg", Method = "POST")]
        public ResponseResultData<ResponseIntItem> IsRegistered(Stream stream)
        {
            ResponseResultData<ResponseIntItem> responseResultData = new ResponseResultData<ResponseIntItem>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;

            try
            {
                UserRequest request = new UserRequest();
                HelperMethod.StreamToMethod<UserRequest>(stream, request);
                responseResultData.status = "ok";
                responseResultData.message = "获取数据成功";
                responseResultData.data = new ResponseIntItem();
                // results defaults to 0 and is raised to 1 only when the lookup below finds a
                // matching row.
                responseResultData.data.results = 0;
                //判断是否已报名

                string userid = (request.userid + "").Replace("'", "''");
                // Any row for this user whose Status is not 2 counts, so a registration just added
                // with Status 0 yields 1.
                List<CareerPlanStudentDto> ds = _careerPlanStudentBLL.GetList(null, string.Format("UserID='{0}' and Status <> '2'", userid), "");
                if (ds != null && ds.Count > 0)
                {
                    responseResultData.data.results = 1;
                }               
                return responseResultData;
            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("CareerPlanSign_isreg", ex);
                responseResultData = new ResponseResultData<ResponseIntItem>();
                responseResultData.status = "error";
                responseResultData.message = "报名失败,请稍后再试!";
                return responseResultData;
            }

        }
    }
}
