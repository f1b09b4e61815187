/*
 * Serves the volunteer REST endpoints: binding a volunteer record to a user by phone, registering
 * or updating for the configured year, saving question answers, checking registration, listing
 * teammates and captains, producing a mini-program code image, and listing withdrawal amounts.
 * Each endpoint reads its JSON body into a request object with HelperMethod.StreamToMethod,
 * queries the BLL objects with SQL filter strings built by interpolation, and returns a wrapper
 * carrying status "ok" or "error" and a message. The register, isreg, teammate and team endpoints
 * take the year filter from the site configuration model, so they all work on the same year. Any
 * exception is logged and the response is replaced by a fresh error response.
 */
using Commons;
using Commons.BLL;
using Commons.Model;
using Newtonsoft.Json;
using RegistrationSystem.REST.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Text;
using System.Web;
using Wshelper.Logging;

namespace RegistrationSystem.REST
{
    /// <summary>
    /// 志愿者相关接口
    /// </summary>
    [ServiceContract]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [REST.ErrorHandlers.ApplicationErrorHandler]
    public class VolunteerMothed
    {
        /// <summary>
        /// With PerCall instancing a new service object, and so a new set of these BLL instances,
        /// is created for each request, so nothing held here carries over between requests.
        /// </summary>
        private VolunteerBLL _volunteerBLL = new VolunteerBLL();
        private VolunteerQuestionBLL _volunteerQuestionBLL = new VolunteerQuestionBLL();
        private CollegeBLL _collegeBLL = new CollegeBLL();
        private UserBLL _userBLL = new UserBLL();
        private SiteConfigBLL _configBLL = new SiteConfigBLL();

        /// <summary>
        /// Doubles each single quote so that an interpolated value stays inside one quoted SQL
        /// literal; for example O'Neil becomes O''Neil. A null input returns null through the ?.
        /// operator.
        /// </summary>
        private static string SqlSafe(string value)
        {
            return value?.Replace("'", "''");
        }


        #region 会员绑定初始信息
        /// <summary>
        /// Looks up volunteer records by phone and binds the newest one that is not yet linked to a
        /// user, recognised by UserID '0', to the caller's userid.
        /// </summary>
        [WebInvoke(Method = "POST", UriTemplate = "phone")]
        public ResponseResultData VolunteerBindByPhone(Stream stream)
        {
            ResponseResultData resdata = new ResponseResultData();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                VolunteerPhoneRequest data = new VolunteerPhoneRequest();
                HelperMethod.StreamToMethod(stream, data);
                // Only records still carrying UserID '0' qualify. The CreateDate DESC order makes
                // list[0] the newest when several records share the phone.
                List<VolunteerDto> list = _volunteerBLL.GetList(null, $"Phone='{SqlSafe(data.Phone)}' and UserID='0'", "CreateDate DESC");
                if (list == null || list.Count == 0)
                {
                    // This second lookup drops the UserID filter so the two failure cases can be
                    // told apart. A match here means the phone exists but every record for it is
                    // already bound, so the already-registered message is returned. No match means
                    // the phone is unknown.
                    list = _volunteerBLL.GetList(null, $"Phone='{SqlSafe(data.Phone)}'", "CreateDate DESC");
                    if (list != null && list.Count > 0)
                    {
                        resdata.status = "error";
                        resdata.message = "你已报名成功!";
                        return resdata;
                    }
                    resdata.status = "error";
                    resdata.message = "没有该志愿者信息";
                    return resdata;
                }
                // Only the newest unbound record is bound. Older unbound records with the same
                // phone keep UserID 0 and would be found by a later call.
                VolunteerDto vdto = list[0];
                vdto.UserID = data.userid;
                // Setting IsRegister to 1 marks the record as registered as well as bound, the
                // same value RegisterVolunteer writes.
                vdto.IsRegister = 1;
                _volunteerBLL.Update(vdto);
                resdata.status = "ok";
                resdata.message = "绑定成功!";
            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("VolunteerMothed_phone", ex);
                // A new response object is built so that no field set before the exception reaches
                // the client.
                resdata = new ResponseResultData();
                resdata.status = "error";
                resdata.message = "提交数据失败,请稍后再试!";
            }
            return resdata;
        }


        #endregion




        #region 志愿者报名

        /// <summary>
        /// 志愿者报名
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        [WebInvoke(Method = "POST", UriTemplate = "register")]
        public ResponseResultData<VolunteerItem> RegisterVolunteer(Stream stream)
        {
           
            // Creates the caller's volunteer record for the configured year, or updates it in
            // place if one exists, and returns its ID in data.volunteerid.
            ResponseResultData<VolunteerItem> resdata = new ResponseResultData<VolunteerItem>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                VolunteerRegRequest data = new VolunteerRegRequest();
                HelperMethod.StreamToMethod(stream, data);

                // Records a performance entry tagged with the userid before any validation, so
                // failed calls are logged as well.
                LoggerFactory.CreateLog().Perf(DateTime.Now, "VolunteerMothed_register" + data.userid + ";");
                // VolunteerYear from this configuration model decides which year's record is
                // looked up and which year a new record gets.
                var svc = _configBLL.GetModel(1);

                // Looks for an existing record of this user in the current year whose Status is
                // not '3'. IsRegistered uses the same filter, so isreg returns 1 exactly when this
                // call would update rather than add. A user whose only records have Status '3'
                // gets a new record.
                List<VolunteerDto> list = _volunteerBLL.GetList(null, $"UserID='{SqlSafe(data.userid)}' and Status <> '3' and Year='{svc.VolunteerYear}'", "");
                VolunteerDto model = new VolunteerDto();
                int volunteerid = 0;
                if (list != null && list.Count > 0)
                {
                    // The order argument is empty, so when several records match, the first one
                    // the query returns is reused.
                    volunteerid = list[0].ID;
                    model = list[0];
                }
                // The user check runs after the lookup above, but nothing is written before it
                // passes, so an unknown user changes no data.
                if (_userBLL.GetModel(TypeConverter.StrToInt(data.userid)) == null)
                {
                    resdata.status = "error";
                    resdata.message = "没有找到该用户!";
                    return resdata;
                }

                // The college ID must resolve to a college, whose Name is copied into School
                // below; the request does not carry the school name.
                CollegeDto cdto = _collegeBLL.GetModel(TypeConverter.StrToInt(data.collegeid));
                if (cdto == null)
                {
                    resdata.status = "error";
                    resdata.message = "没有找到该学校!";
                    return resdata;
                }
                 

                model.CardID = data.cardid;
                model.CollegeArea = data.collegearea;
                model.CollegeFaculty = data.faculty;
                model.CollegeGrade = data.grade;
                model.CollegeMajor = data.major;
                // A new record gets the current time. An existing one keeps its original
                // CreateDate, while UpdateDate below always becomes now.
                model.CreateDate = volunteerid == 0 ? DateTime.Now : model.CreateDate;
                model.Email = data.email;
                model.HighSchool = data.highschool;
                // IsAdjustment, IsCaptain, IsRegister, Remarks, Sex and Status are fixed values,
                // so submitting again resets them on an existing record. For example, a record
                // with IsCaptain 1 and Status 1 returns to IsCaptain 0 and Status 0, and the
                // teammate and team endpoints, which require Status '1', then no longer list it.
                model.IsAdjustment = 1;
                model.IsApplyCaptain = TypeConverter.StrToInt(data.isapplycaptain);
                model.IsCaptain = 0;
                model.IsRegister = 1;
                model.Name = data.name;
                model.Phone = data.phone;
                model.QQ = data.qq;
                model.Remarks = "";
                model.School = cdto.Name;
                model.Sex = 0;
                model.Status = 0;
                model.StudentCode = data.studentcode;
                model.TargetArea = data.area;
                model.TargetCity = data.city;
                model.TargetProvince = data.province;
                model.UpdateDate = DateTime.Now;
                model.UserID = TypeConverter.StrToInt(data.userid);
                model.WeiXin = data.weixin;
                model.Year = svc.VolunteerYear;
                 
                // For a new record the ID returned by Add becomes volunteerid. For an update the
                // ID found by the lookup is kept. Either way that ID is sent back to the client.
                if (volunteerid == 0)
                {
                    volunteerid = _volunteerBLL.Add(model);
                }
                else
                {
                    _volunteerBLL.Update(model);
                }
                resdata.status = "ok";
                resdata.message = "报名成功!";
                resdata.data = new VolunteerItem();
                resdata.data.volunteerid = volunteerid;
            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("VolunteerMothed_register", ex);
                resdata = new ResponseResultData<VolunteerItem>();
                resdata.status = "error";
                resdata.message = "报名失败,请稍后再试!";
            }
            return resdata;
        }




        #endregion

        #region 志愿者题目

        /// <summary>
        /// 志愿者题目
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        [WebInvoke(Method = "POST", UriTemplate = "question")]
        public ResponseResultData VolunteerQuestion(Stream stream)
        {
            // Replaces all stored question answers of one volunteer with the submitted list.
            ResponseResultData resdata = new ResponseResultData();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                //问题[{"id":1,"answer":"我的答案是"}]
                VolunteerQuestionRequest data = new VolunteerQuestionRequest();
                HelperMethod.StreamToMethod(stream, data);
                // The question field holds a JSON array as text. Each element provides id,
                // question and answer, which map to QuestionID, Question and Answer.
                List<QustionAnswer> qustion = JsonConvert.DeserializeObject<List<QustionAnswer>>(data.question);
                // An empty or null list is rejected before anything is deleted, so the answers
                // already stored survive such a submission.
                if (qustion == null || qustion.Count == 0)
                {
                    resdata.status = "error";
                    resdata.message = "提交的题目列表不能为空";
                    return resdata;
                }
                // Replacement works by deleting every answer row of this volunteer ID and then
                // adding one row per submitted item. Repeated ids in the list therefore become
                // separate rows.
                _volunteerQuestionBLL.DeleteByVolId(data.volunteerid);
                foreach(QustionAnswer qa in qustion)
                {
                    VolunteerQuestionDto model = new VolunteerQuestionDto();
                    model.Answer = qa.answer;
                    model.Question = qa.question;
                    model.QuestionID = qa.id;
                    // The volunteer ID comes straight from the request; this method does not check
                    // that a volunteer with that ID exists.
                    model.VolunteerID = data.volunteerid;
                    _volunteerQuestionBLL.Add(model);
                }
                resdata.status = "ok";
                resdata.message = "提交成功!";
            }
            catch (Exception ex)
            {
               
                LoggerFactory.CreateLog().Error("VolunteerMothed_question", ex);
                resdata = new ResponseResultData();
                resdata.status = "error";
                resdata.message = "提交数据失败,请稍后再试!";
            }
            return resdata;
        }




        #endregion


        #region 志愿者是否报名

        /// <summary>
        /// 志愿者是否报名
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        [WebInvoke(Method = "POST", UriTemplate = "isreg")]
        public ResponseResultData<ResponseIntItem> IsRegistered(Stream stream)
        {
            // Reports in data.results whether the user has a current-year registration: 1 if they
            // do, 0 if they do not.
            ResponseResultData<ResponseIntItem> resdata = new ResponseResultData<ResponseIntItem>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                UserRequest data = new UserRequest();
                HelperMethod.StreamToMethod(stream, data);

                // The success fields and results = 0 are filled in before the lookup, so the
                // response says "not registered" unless a matching record raises results to 1.
                resdata.status = "ok";
                resdata.message = "获取数据成功";
                resdata.data = new ResponseIntItem();
                resdata.data.results = 0;
                var svc = _configBLL.GetModel(1);

                // Uses the same user, Status <> '3' and year filter as RegisterVolunteer's lookup.
                List<VolunteerDto> list = _volunteerBLL.GetList(null, $"UserID='{SqlSafe(Convert.ToString(data.userid))}' and Status <> '3' and Year='{svc.VolunteerYear}'", "");
                if (list != null && list.Count > 0)
                {
                    resdata.data.results = 1;
                }

            }
            catch (Exception ex)
            {
                
                LoggerFactory.CreateLog().Error("VolunteerMothed_isreg", ex);
                resdata = new ResponseResultData<ResponseIntItem>();
                resdata.status = "error";
                resdata.message = "报名失败,请稍后再试!";
            }
            return resdata;
        }




        #endregion


        #region 志愿者队友列表

        /// <summary>
        /// Lists the volunteers grouped with the caller: everyone with Status 1 in the same year
        /// who shares the caller's school and target province, city, area and high school.
        /// </summary>
        [WebInvoke(Method = "POST", UriTemplate = "teammate")]
        public ResponseResultList<TeammateItem> Teammate(Stream stream)
        {
            ResponseResultList<TeammateItem> resdata = new ResponseResultList<TeammateItem>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                UserRequest data = new UserRequest();
                HelperMethod.StreamToMethod(stream, data);
                var svc = _configBLL.GetModel(1);

                // The caller must have a record with Status '1' in the configured year. When there
                // are several, the newest is used to find the group.
                List<VolunteerDto> mylist = _volunteerBLL.GetList(null, $"UserID='{SqlSafe(Convert.ToString(data.userid))}' and Status = '1' and Year='{svc.VolunteerYear}'", "CreateDate DESC");
                // The results list is created before branching, so every non-exception path
                // returns an empty list rather than null when there is no one to show.
                resdata.data = new ResponseResults<TeammateItem>();
                resdata.data.results = new List<TeammateItem>();
                if (mylist != null && mylist.Count > 0)
                {
                    VolunteerDto myvdto = mylist[0];

                    resdata.status = "ok";
                    resdata.message = "获取数据成功";
                    // All group values come from the caller's own record. That record matches
                    // these values itself, so the caller normally appears in their own teammate
                    // list.
                    List<VolunteerDto> list = _volunteerBLL.GetList(null, $"Status='1' and Year='{myvdto.Year}' and School='{SqlSafe(myvdto.School)}' and TargetProvince='{SqlSafe(myvdto.TargetProvince)}' and TargetCity='{SqlSafe(myvdto.TargetCity)}' and TargetArea='{SqlSafe(myvdto.TargetArea)}' and HighSchool='{SqlSafe(myvdto.HighSchool)}'", "");
                    if (list != null && list.Count > 0)
                    {
                        foreach (VolunteerDto vdto in list)
                        {

                            // A user lookup is made for each member only to fetch the logo. A
                            // member without a user row gets a null logo instead of failing.
                            UserDto udto = _userBLL.GetModel(vdto.UserID);
                            TeammateItem item = new TeammateItem();
                            item.logo = udto?.Logo;
                            item.name = vdto.Name;
                            item.isCaptain = vdto.IsCaptain;
                            item.weixin = vdto.WeiXin;
                            item.phone = vdto.Phone;
                            // The label defaults to the member text and changes to the captain
                            // text when IsCaptain is 1.
                            item.cardstr = "队员";
                            if (vdto.IsCaptain == 1)
                            {
                                item.cardstr = "队长";
                            }
                            item.status = vdto.Status;
                            resdata.data.results.Add(item);
                        }
                    }
                    else
                    {
                        resdata.status = "ok";
                        resdata.message = "您没有队友信息";
                    }
                }
                else
                {
                    // A caller without a Status 1 record for the year gets "ok" with the empty
                    // list and the no-teammates message, not an error.
                    resdata.status = "ok";
                    resdata.message = "您没有队友信息";
                }

            }
            catch (Exception ex)
            {
               
                LoggerFactory.CreateLog().Error("VolunteerMothed_teammate", ex);
                resdata = new ResponseResultList<TeammateItem>();
                resdata.status = "error";
                resdata.message = "获取数据失败,请稍后再试!";
            }
            return resdata;
        }




        #endregion



        #region 我的队伍

        /// <summary>
        /// Lets a captain list the captains of a target region. The caller's record only grants
        /// access and gives the year; the region and high school come from the request.
        /// </summary>
        [WebInvoke(Method = "POST", UriTemplate = "team")]
        public ResponseResultList<TeamItem> TeamList(Stream stream)
        {
            ResponseResultList<TeamItem> resdata = new ResponseResultList<TeamItem>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                TeamRequest data = new TeamRequest();
                HelperMethod.StreamToMethod(stream, data);
                var svc = _configBLL.GetModel(1);

                List<VolunteerDto> mylist = _volunteerBLL.GetList(null, $"UserID='{SqlSafe(Convert.ToString(data.userid))}' and Status = '1' and Year='{svc.VolunteerYear}'", "CreateDate DESC");
                resdata.data = new ResponseResults<TeamItem>();
                resdata.data.results = new List<TeamItem>();
                if (mylist != null && mylist.Count > 0)
                {
                    // The newest Status 1 record of the caller for the configured year is the one
                    // checked for IsCaptain.
                    VolunteerDto myvdto = mylist[0];
                    //判断是否是队长
                    if (myvdto.IsCaptain == 1)
                    {

                        resdata.status = "ok";
                        resdata.message = "获取数据成功";
                        // Filters on captains with Status '1' in the caller's record year and on
                        // the requested province, city, area and high school. School is not
                        // filtered, so the results can span schools, which is why schoolname is
                        // sent.
                        List<VolunteerDto> list = _volunteerBLL.GetList(null, $"Status = '1' and Year='{myvdto.Year}' and IsCaptain='1' and TargetProvince='{SqlSafe(data.province)}' and TargetCity='{SqlSafe(data.city)}' and TargetArea='{SqlSafe(data.area)}' and HighSchool='{SqlSafe(data.highschool)}'", "");
                        if (list != null && list.Count > 0)
                        {
                            foreach (VolunteerDto vdto in list)
                            {

                                UserDto udto = _userBLL.GetModel(vdto.UserID);
                                TeamItem item = new TeamItem();
                                item.logo = udto?.Logo;
                                item.name = vdto.Name;
                                item.weixin = vdto.WeiXin;
                                item.phone = vdto.Phone;
                                // The filter already requires IsCaptain '1', so every item ends up
                                // with the captain label.
                                item.cardstr = "队员";
                                if (vdto.IsCaptain == 1)
                                {
                                    item.cardstr = "队长";
                                }
                                item.schoolname = vdto.School;
                                resdata.data.results.Add(item);
                            }
                        }
                        else
                        {
                            resdata.status = "ok";
                            resdata.message = "您没有队友信息";
                        }
                    }
                    else
                    {
                        // A caller who has a record but is not a captain gets status "error". A
                        // caller without any record gets "ok" with an empty list instead.
                        resdata.status = "error";
                        resdata.message = "您没有查询权限";
                    }
                }
                else
                {
                    resdata.status = "ok";
                    resdata.message = "您没有队友信息";
                }

            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("VolunteerMothed_team", ex);
                resdata = new ResponseResultList<TeamItem>();
                resdata.status = "error";
                resdata.message = "获取数据失败,请稍后再试!";
            }
            return resdata;
        }




        #endregion



        #region 我的二维码

        /// <summary>
        /// Returns the public URL of the caller's mini-program code image and creates the image
        /// file first if it is not on disk.
        /// </summary>
        [WebInvoke(Method = "POST", UriTemplate = "mycode")]
        public ResponseResultData<ResponseItem> MyCode(Stream stream)
        {
            ResponseResultData<ResponseItem> resdata = new ResponseResultData<ResponseItem>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                UserRequest data = new UserRequest();
                HelperMethod.StreamToMethod(stream, data);
                UserDto udto = _userBLL.GetModel(data.userid);
                resdata.status = "ok";
                resdata.message = "获取数据成功!";
                resdata.data = new ResponseItem();
                if (udto != null)
                {
                    // The file name is built from the user ID; user 42, for example, maps to
                    // Upload/img/MyCode/wxcode42.PNG under the application base directory. An
                    // existing file is reused, so the WeChat API is called only the first time.
                    string url = "/Upload/img/MyCode/";
                    string path = AppDomain.CurrentDomain.BaseDirectory + url + "wxcode" + udto.ID.ToString() + ".PNG";
                    if (!File.Exists(path))
                    {
                        // CreateCodePicture can return without writing the file when the token or
                        // image request fails. The URL below is built whether or not the file now
                        // exists.
                        CreateCodePicture(udto.ID.ToString(), path);
                    }
                    // The URL is the sitewww setting followed by the relative path without its
                    // leading slash and the file name, so for user 42 it ends in
                    // Upload/img/MyCode/wxcode42.PNG. The setting therefore has to end with a
                    // slash.
                    resdata.data.results = System.Configuration.ConfigurationSettings.AppSettings["sitewww"] + url.TrimStart('/') + "wxcode" + udto.ID.ToString() + ".PNG";
                }
                else
                {
                    // No user row still gives status "ok", with data present but results unset.
                    resdata.status = "ok";
                    resdata.message = "没有找到您的信息";
                }

            }
            catch (Exception ex)
            {


                LoggerFactory.CreateLog().Error("VolunteerMothed_teammate", ex);
                resdata = new ResponseResultData<ResponseItem>();
                resdata.status = "error";
                resdata.message = "获取数据失败,请稍后再试!";
            }
            return resdata;
        }


        /// <summary>
        /// Fetches an access token with the client-credential grant, then requests an unlimited
        /// mini-program code whose scene is usercode, and writes the returned image bytes to path.
        /// On each failure it logs and returns without throwing.
        /// </summary>
        public static void CreateCodePicture(string usercode,string path)
        {
            // The app ID, secret and API base address are all read from appSettings. The base
            // address must end with a slash, because the API paths are appended directly to it.
            string appid= System.Configuration.ConfigurationSettings.AppSettings["XCXAPPIDTwo"];
            string appsecret = System.Configuration.ConfigurationSettings.AppSettings["XCXAppSecretTwo"];
            string url2 = System.Configuration.ConfigurationSettings.AppSettings["WeiXinApi"] + "cgi-bin/token?grant_type=client_credential&appid=" + appid + "&secret=" + appsecret+"";
            // A null response means the request threw and CreatePostHttpResponse has already
            // logged it, so the method simply ends.
            HttpWebResponse response = CreatePostHttpResponse("GET", url2, null, null, Encoding.GetEncoding("utf-8"), false);
            if (response != null)
            {
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string result = reader.ReadToEnd();
                response.Close();

                #region 获取Token
                WXAccessTokenItem wxdto = JsonConvert.DeserializeObject<WXAccessTokenItem>(result);
                // The token endpoint reports failure through errcode, so a non-blank errcode stops
                // the method before an image is requested.
                if (!string.IsNullOrWhiteSpace(wxdto.errcode))
                {
                    LoggerFactory.CreateLog().Debug($"wxtoken:errcode={wxdto.errcode}，errmsg={wxdto.errmsg}");
                    return;
                }
                string access_token = wxdto.access_token;
                #endregion

                #region 获取二维码图片
                // page   否   'pages/index/index'   必须是已经发布的小程序存在的页面（否则报错），例如 "pages/index/index" ,根路径前不要填加'/',不能携带参数（参数请放在scene字段里），如果不填写这个字段，默认跳主页面
                // scene  是   'a=1'                 最大32个可见字符，只支持数字，大小写英文以及部分特殊字符：!#$&'()*+,/:;=?@-._~，其它字符请自行编码为合法字符（因不支持%，中文无法使用 urlencode 处理，请使用其他编码方式）
                //  width 否                        二维码的宽度，单位 px，最小 280px，最大 1280px
                //  auto_color 否                   自动配置线条颜色，如果颜色依然是黑色，则说明不建议配置主色调，默认 false
                //  line_color 否                   auto_color 为 false 时生效，使用 rgb 设置颜色 例如 {"r":0,"g":0,"b":0} 十进制表示
                //  is_hyaline 否                   是否需要透明底色，为 true 时，生成透明底色的小程序码
                string url = System.Configuration.ConfigurationSettings.AppSettings["WeiXinApi"] + "wxa/getwxacodeunlimit?access_token=" + access_token;
                Dictionary<string, object> values = new Dictionary<string, object>();
                // usercode is the user ID as decimal text, which fits the character set allowed
                // for scene. The MyCode endpoint decodes nothing from it; it only names the file.
                values.Add("scene", usercode);
                values.Add("width", 150);
                values.Add("is_hyaline", true);
                // The dictionary is serialized as a JSON object body by CreatePostHttpResponse.
                HttpWebResponse response2 = CreatePostHttpResponse("POST", url, values, null, Encoding.GetEncoding("utf-8"), false);
                if (response2 != null)
                {
                    // WeChat answers an error as JSON with status 200; only a picture is saved.
                    if (response2.StatusCode != System.Net.HttpStatusCode.OK || response2.ContentType.Contains("json"))
                    {
                        string msg = new StreamReader(response2.GetResponseStream()).ReadToEnd();
                        response2.Close();
                        LoggerFactory.CreateLog().Debug($"wxcodepicture:result={msg}");
                        return;
                    }
                    byte[] bdata = StreamToBytes(response2.GetResponseStream());
                    response2.Close();
                    // WriteAllBytes creates the file or overwrites it. The MyCode folder must
                    // already exist, otherwise the write throws to the caller.
                    File.WriteAllBytes(path, bdata);
                    #endregion
                }
            }
        }

        /// <summary>  
        /// Stream转byte[] 
        /// </summary>  
        public static byte[] StreamToBytes(Stream stream)
        {
            // Reads one byte at a time until ReadByte returns -1, so the stream's Length is never
            // needed; network response streams often cannot report it. A 3-byte stream takes four
            // ReadByte calls, the last one returning -1.
            List<byte> bytes = new List<byte>();
            int temp = stream.ReadByte();
            while (temp != -1)
            {
                bytes.Add((byte)temp);
                temp = stream.ReadByte();
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Sends a request with an optional JSON body and returns the response, or returns null
        /// after logging if anything throws.
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string Method, string url, IDictionary<string, object> parameters, string authorization, Encoding charset, bool IsImg = false)
        {
            try
            {
                HttpWebRequest request = null;
                request = WebRequest.Create(url) as HttpWebRequest;
                request.Timeout = 60000;//60s  
                request.Method = Method;
                // The JSON content type is set for every call, including the body-less GET used
                // for the token.
                request.ContentType = "application/json;charset=UTF-8";
                // An Authorization header is added only when a non-blank value is passed;
                // CreateCodePicture passes null.
                if (!string.IsNullOrWhiteSpace(authorization))
                {
                    request.Headers.Add("Authorization", authorization);
                }
                // A body is written only when there are parameters. ContentLength is the byte
                // count in the given charset, not the character count, so non-ASCII text is
                // measured correctly.
                if (parameters != null && parameters.Count > 0)
                {
                    byte[] data = charset.GetBytes(JsonConvert.SerializeObject(parameters));
                    request.ContentLength = data.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
                // GetResponse throws a WebException for HTTP error statuses. Those end in the
                // catch and return null, so callers see null rather than an error response.
                return request.GetResponse() as HttpWebResponse;
            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("CreatePostHttpResponse", ex);
                return null;
            }
        }
        #endregion

        #region 提现选项列表
        /// <summary>
        /// Returns the user's withdrawable DivideMoney, with null treated as 0, together with a
        /// fixed list of amounts that can be withdrawn.
        /// </summary>
        [WebInvoke(Method = "POST", UriTemplate = "dividelist")]
        public ResponseResultData<DivideCash> GetDivideList(Stream stream)
        {
            ResponseResultData<DivideCash> resdata = new ResponseResultData<DivideCash>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;
            try
            {
                UserRequest data = new UserRequest();
                HelperMethod.StreamToMethod(stream, data);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.OK;
                resdata.data = new DivideCash();
                // The user lookup's result is used directly; DivideMoney is nullable, and a
                // missing value is shown as 0.
                UserDto user = _userBLL.GetModel(data.userid);
                if (user.DivideMoney.HasValue)
                {
                    resdata.data.money = user.DivideMoney.Value;
                }
                else
                {
                    resdata.data.money =  0;
                }
                // The minimum text matches the smallest option below, 100.
                resdata.data.desc = "最低提现额度为100元";
                resdata.data.results = new List<DivideCashItem>();

                // The option IDs are 1, 3, 4, 5 and 6, so clients have to send an option's id as
                // given rather than its position; position 2 holds id 3, which means 200.
                resdata.data.results.Add(new DivideCashItem()
                {
                    id = 1,
                    money = 100,
                    desc = "100元"
                });
                resdata.data.results.Add(new DivideCashItem()
                {
                    id = 3,
                    money = 200,
                    desc = "200元"
                });
                resdata.data.results.Add(new DivideCashItem()
                {
                    id = 4,
                    money = 300,
                    desc = "300元"
                });
                resdata.data.results.Add(new DivideCashItem()
                {
                    id = 5,
                    money = 500,
                    desc = "500元"
                });
                resdata.data.results.Add(new DivideCashItem()
                {
                    id = 6,
                    money = 1000,
                    desc = "1000元"
                });

                resdata.status = "ok";
                resdata.message = "获取成功!";
            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("VolunteerMothed_dividelist", ex);
                resdata = new  ResponseResultData<DivideCash>();
                resdata.status = "error";
                resdata.message = "获取数据失败,请稍后!";
            }
            return resdata;
        }
        #endregion
    }
}
