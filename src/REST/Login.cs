/*
 * Provides a per-call REST service for third-party mini-program login and profile editing. Create
 * reads a JSON body holding a login code and sends it to the jscode2session endpoint through
 * CreatePostHttpResponse, which returns the openid, unionid and session key. It then updates the
 * user already linked to that openid, or registers a new user along with a role and an oauth link.
 * UpdateInfo loads a user by id, overwrites profile fields and returns a formatted view. Both
 * endpoints reply in JSON and turn any exception into a generic error result, and AESDecrypt is a
 * standalone static decryptor that returns null on failure.
 */
namespace RegistrationSystem.REST
{
    using System;
    using System.IO;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using System.Security.Cryptography;
    using System.Net;
    using System.Text;
    using System.ServiceModel.Activation;
    using Web.Framework;
    using System.Configuration;
    using System.Collections.Generic;
    using RegistrationSystem.REST.ErrorHandlers;
    using Wshelper.Logging;
    using RegistrationSystem.REST.Common;
    using Commons.Model;
    using Newtonsoft.Json;
    using Web.Framework.Html;
    /// <summary>
    /// 第三方登录接口
    /// </summary>
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ApplicationErrorHandler()]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class Login
    {

        /// <summary>
        /// These business-layer objects are built with each service instance, and PerCall
        /// instancing means every request gets its own set.
        /// </summary>
        private Commons.BLL.OauthBLL _oauthBLL = new Commons.BLL.OauthBLL();
        private Commons.BLL.UserBLL _userBLL = new Commons.BLL.UserBLL();
        private Commons.BLL.RoleBLL _roleBLL = new Commons.BLL.RoleBLL();

        /// <summary>
        /// 第三方登录或注册
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        [WebInvoke(Method = "POST", UriTemplate = "")]
        public ResponseResultData<UserIdItem> Create(Stream stream)
        {
            LoggerFactory.CreateLog().Error("第三方登录错误：1");
            ResponseResultData<UserIdItem> result = new ResponseResultData<UserIdItem>();

            // The format is set before the try block so that early error returns and the catch
            // result are also serialized as JSON.
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;

            try
            {
                LoggerFactory.CreateLog().Error("第三方登录错误：2");
                WXXCXRequest request = new WXXCXRequest();
                // The request instance is passed with the body stream to
                // HelperMethod.StreamToMethod, and later steps read code, name, logo and gender
                // from it.
                HelperMethod.StreamToMethod<WXXCXRequest>(stream, request);
                // The type is fixed after parsing and overrides any value the client sent. It is
                // the server key for both the oauth lookup and the oauth row stored at
                // registration.
                request.type = "22";
                LoggerFactory.CreateLog().Error("第三方登录错误：3");
                string appid = System.Configuration.ConfigurationSettings.AppSettings["XCXAPPID"];
                string appScret = System.Configuration.ConfigurationSettings.AppSettings["XCXAppSecret"];

                // The app id and secret come from appSettings, and request.code is the only
                // client-supplied part of this query.
                string url = System.Configuration.ConfigurationSettings.AppSettings["WeiXinApi"] + "sns/jscode2session?appid=" + appid + "&secret=" + appScret + "&js_code=" + request.code + "&grant_type=authorization_code";
                HttpWebResponse response = CreatePostHttpResponse("GET", url, null, null, Encoding.GetEncoding("utf-8"));
                // A null response means the HTTP call threw and was logged inside
                // CreatePostHttpResponse. request.openid then keeps whatever parsing left in it,
                // and the blank check below rejects it if empty.
                if (response != null)
                {
                    string responseJson = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    response.Close();
                    WXXCXItem item = JsonConvert.DeserializeObject<WXXCXItem>(responseJson);
                    // A non-blank errcode marks a failed exchange, and its code and message are
                    // passed back to the client and logged.
                    if (!string.IsNullOrWhiteSpace(item.errcode))
                    {
                        result.status = "error";
                        result.message = "错误码：" + item.errcode + ";" + item.errmsg;
                        LoggerFactory.CreateLog().Error("第三方登录错误：" + item.errcode + "；" + item.errmsg);
                        return result;
                    }
                    // These values overwrite the parsed request, so the lookup and registration
                    // below use the identities returned by the endpoint.
                    request.uid = item.unionid;
                    request.session = item.session_key;
                    request.openid = item.openid;
                    LoggerFactory.CreateLog().Info(string.Format("results:uid={0}&&openid={1}", request.uid, request.openid));

                }

                if (string.IsNullOrWhiteSpace(request.openid))
                {
                    result.status = "error";
                    result.message = "无效openid";
                    LoggerFactory.CreateLog().Error("第三方登录错误：无效openid");
                    return result;
                }

                //检查是否已注册
                int uid = _oauthBLL.GetUidByOpenIDAndServer(request.openid, request.type);
                UserDto user;
                // A positive uid means this openid and type are already linked, so the existing
                // account is updated. Otherwise a new account is registered.
                if (uid > 0)
                {
                    //更新
                    user = _userBLL.GetModel(uid);
                    // A link that points to a missing user returns an error instead of registering
                    // again.
                    if (user == null)
                    {
                        result.status = "error";
                        result.message = "无效uid";
                        return result;
                    }

                    // A locked account is rejected before its login date and count change.
                    if (user.IsLocked == 1)
                    {
                        result.status = "error";
                        result.message = "您的帐号已经被系统禁用，请联系管理员。";
                        return result;
                    }

                    user.LoginDate = DateTime.Now;
                    user.LoginCount++;
                    _userBLL.Update(user);
                }
                else
                {
                    //注册
                    user = new UserDto();
                    try
                    {
                        string code = HelperMethod.GetUserCode();
                        user.LoginName = code;
                        byte[] randomBytes = new byte[4];
                        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                        {
                            rng.GetBytes(randomBytes);
                        }
                        // Maps four random bytes to a six-digit number. The uint modulo 899999
                        // lies in 0..899998, so the result lies in 100000..999998. For example,
                        // 1000000 % 899999 = 100001, which gives 200001. Only the encrypted form
                        // is stored.
                        string xiaomimi = (100000 + (int)(BitConverter.ToUInt32(randomBytes, 0) % 899999)).ToString();
                        user.Password = MyPrincipal.EncryptPassword(xiaomimi);
                        user.RealName = request.name;
                        user.Logo = request.logo;
                        user.IsLocked = 0;
                        user.CreateDate = DateTime.Now;
                        user.LoginDate = DateTime.Now;
                        user.LoginCount = 1;
                        user.Status = 1;
                        user.Phone = "";
                        user.Sex = request.gender;

                        // If Add returns zero or less, no role or oauth row is written, and the
                        // method still reaches the ok result with user.ID never assigned here.
                        int userid = _userBLL.Add(user);
                        if (userid > 0)
                        {
                            user.ID = userid;
                            _roleBLL.AddUserRole(userid, 2);
                            OauthDto oauth = new OauthDto();
                            oauth.UserID = userid;
                            oauth.UnionID = request.uid;
                            oauth.OpenID = request.openid;
                            // Storing the fixed type as Server lets the GetUidByOpenIDAndServer
                            // lookup above find this user on the next login.
                            oauth.Server = request.type;
                            _oauthBLL.Add(oauth);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and rethrown, so the outer catch still turns it
                        // into the generic error result.
                        LoggerFactory.CreateLog().Debug(string.Format("第三方注册异常：user_id={0},---{1}", user.ID, ex.Message));
                        throw;
                    }
                    finally
                    {
                        // A finally block runs on failure too, so this entry is written even when
                        // registration threw.
                        LoggerFactory.CreateLog().Perf(DateTime.Now, string.Format("第三方注册成功：user_id={0}", user.ID));
                    }
                }

                // Both branches meet here, and the client receives only the user id, not the
                // session key.
                UserIdItem userItem = new UserIdItem() { userid = user.ID };
                LoggerFactory.CreateLog().Error("Login： 用户登录id" + user.ID.ToString() + "openid:" + request.openid);
                result.status = "ok";
                result.data = userItem;
            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("Login_Create", ex);
                // A fresh result drops any status or data set before the exception.
                result = new ResponseResultData<UserIdItem>();
                result.status = "error";
                result.message = "登录失败,请稍后再试!";
            }
            return result;
        }


        /// <summary>
        /// 更改个人资料
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        [WebInvoke(Method = "POST", UriTemplate = "Info")]
        public ResponseResultData<UserItem> UpdateInfo(Stream stream)
        {
            ResponseResultData<UserItem> result = new ResponseResultData<UserItem>();
            WebOperationContext.Current.OutgoingResponse.Format = WebMessageFormat.Json;

            try
            {
                UserInfoRequest request = new UserInfoRequest();
                HelperMethod.StreamToMethod<UserInfoRequest>(stream, request);

                // The user is looked up by the id in the body, and missing or locked users are
                // rejected before anything is written.
                UserDto user = _userBLL.GetModel(request.userid);

                if (user == null)
                {
                    LoggerFactory.CreateLog().Error("Login_Info： 用户id" + request.userid.ToString());
                    result.status = "error";
                    result.message = "无效userid";
                    return result;
                }
                if (user.IsLocked == 1)
                {
                    result.status = "error";
                    result.message = "您的帐号已经被系统禁用，请联系管理员。";
                    return result;
                }

                // Logo, name and sex are always overwritten, even with empty values, while phone
                // changes only when a non-blank value is sent.
                user.Logo = request.logo;
                user.RealName = request.name;
                user.Sex = request.sex;
                if (!string.IsNullOrWhiteSpace(request.phone))
                {
                    user.Phone = request.phone;
                }

                _userBLL.Update(user);

                // Sex 0 maps to unknown, 1 to male and any other value to female. The head URL is
                // built from the stored logo through WebUrls.
                UserItem item = new UserItem()
                {
                    userid = user.ID,
                    head = WebUrls.Instance().ShowLogo(user.Logo),
                    name = user.RealName,
                    username = user.LoginName,
                    phone = user.Phone,
                    sex = user.Sex == 0 ? "未知" : user.Sex == 1 ? "男" : "女",
                };
                result.status = "ok";
                result.data = item;
            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("Login_Info", ex);
                result = new ResponseResultData<UserItem>();
                result.status = "error";
                result.message = "登录失败,请稍后再试!";
            }
            return result;

        }
        /// <summary>
        /// Decrypts Base64 ciphertext with AES in CBC mode and PKCS7 padding, where the key and IV
        /// are Base64 too. Any failure, such as bad Base64, a wrong key or IV size, or a padding
        /// mismatch, returns null instead of throwing.
        /// </summary>
        public static string AESDecrypt(string text, string AesKey, string AesIV)
        {
            try
            {
                byte[] _bytes = Convert.FromBase64String(text);
                byte[] _aesKey = Convert.FromBase64String(AesKey);
                // Whatever its name, this array is the decoded IV and is assigned to IV below.
                byte[] encryptedData = Convert.FromBase64String(AesIV);
                RijndaelManaged decryptor = new RijndaelManaged()
                {
                    Key = _aesKey,
                    IV = encryptedData,
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7
                };

                ICryptoTransform transform = decryptor.CreateDecryptor();
                byte[] resultArray = transform.TransformFinalBlock(_bytes, 0, _bytes.Length);
                return Encoding.UTF8.GetString(resultArray);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="Method">请求方式</param>
        /// <param name="url">url</param>
        /// <param name="parameters">参数</param>
        public static HttpWebResponse CreatePostHttpResponse(string Method, string url, IDictionary<string, string> parameters, string authorization, Encoding charset)
        {
            try
            {
                HttpWebRequest request = null;
                // The as cast yields null for non-HTTP URLs, so the property set below throws into
                // the catch and the method returns null.
                request = WebRequest.Create(url) as HttpWebRequest;

                // Sixty-second timeout; a timeout surfaces as an exception and therefore as a null
                // return.
                request.Timeout = 60000;
                request.Method = Method;
                request.ContentType = "application/json";

                if (!string.IsNullOrWhiteSpace(authorization))
                {
                    request.Headers.Add("Authorization", authorization);
                }
                //如果需要POST数据
                if (!(parameters == null || parameters.Count == 0))
                {
                    // Builds a flat JSON object by hand, with the counter deciding where commas
                    // go. Values are inserted unescaped, so keys and values must not contain
                    // quotes or backslashes. For example, a=1 and b=2 become {"a":"1","b":"2"}.
                    StringBuilder buffer = new StringBuilder();
                    int i = 0;
                    foreach (string key in parameters.Keys)
                    {
                        if (i > 0)
                        {
                            buffer.AppendFormat(",\"{0}\":\"{1}\"", key, parameters[key]);
                        }
                        else
                        {
                            buffer.AppendFormat("\"{0}\":\"{1}\"", key, parameters[key]);
                        }
                        i++;
                    }
                    // The body is encoded with the given charset, and ContentLength is set to its
                    // byte count before the request stream is opened.
                    byte[] data = charset.GetBytes("{" + buffer.ToString() + "}");
                    request.ContentLength = data.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);

                    }
                }
                // GetResponse throws a WebException for error statuses, so those also come back as
                // null rather than as a response object.
                return request.GetResponse() as HttpWebResponse;
            }
            catch (Exception ex)
            {
                LoggerFactory.CreateLog().Error("CreatePostHttpResponse", ex);
                return null;
            }
        }
    }
}
