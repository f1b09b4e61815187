/*
 * Request and reply shapes for the REST services and WeChat calls, as plain property bags bound by
 * name from JSON. When Json.NET fills them, a key missing from the body leaves an int at 0 and a
 * string at null. So 0 and null are what callers see for absent fields.
 */
namespace RegistrationSystem.REST.Common
{
    /// <summary>jscode2session 的返回</summary>
    public class WXXCXItem
    {
        /// <summary>
        /// errcode is a string here, so a numeric code in the reply is read as its text.
        /// </summary>
        public string errcode { get; set; }
        public string errmsg { get; set; }
        public string unionid { get; set; }
        public string session_key { get; set; }
        public string openid { get; set; }
    }

    /// <summary>cgi-bin/token 的返回</summary>
    public class WXAccessTokenItem
    {
        public string errcode { get; set; }
        public string errmsg { get; set; }
        public string access_token { get; set; }
    }

    /// <summary>
    /// One question with its answer, keyed by id.
    /// </summary>
    public class QustionAnswer
    {
        public int id { get; set; }
        public string question { get; set; }
        public string answer { get; set; }
    }

    public class UserRequest
    {
        public int userid { get; set; }
    }

    public class UserInfoRequest
    {
        public int userid { get; set; }
        public string logo { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public int sex { get; set; }
    }

    /// <summary>
    /// Carries code and session data plus profile fields; gender is an int while every other field
    /// is a string.
    /// </summary>
    public class WXXCXRequest
    {
        public string code { get; set; }
        public string type { get; set; }
        public string uid { get; set; }
        public string session { get; set; }
        public string openid { get; set; }
        public string name { get; set; }
        public string logo { get; set; }
        public int gender { get; set; }
    }

    /// <summary>
    /// Every field except userid is free text, including cardId, so no format is enforced when it
    /// is bound.
    /// </summary>
    public class CareerPlanSignRegRequest
    {
        public int userid { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public string cardId { get; set; }
        public string qq { get; set; }
        public string weixin { get; set; }
        public string school { get; set; }
        public string grade { get; set; }
        public string classname { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string area { get; set; }
        public string emergencyname { get; set; }
        public string emergencyphone { get; set; }
    }

    /// <summary>
    /// Phone is capitalised unlike the other keys. Json.NET matches names case-insensitively by
    /// default, so phone in the body still binds.
    /// </summary>
    public class VolunteerPhoneRequest
    {
        public string Phone { get; set; }
        public int userid { get; set; }
    }

    /// <summary>
    /// Unlike the other request types, userid and collegeid are strings here, so callers must parse
    /// them; a non-numeric value binds without error.
    /// </summary>
    public class VolunteerRegRequest
    {
        public string userid { get; set; }
        public string collegeid { get; set; }
        public string isapplycaptain { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public string cardid { get; set; }
        public string studentcode { get; set; }
        public string collegearea { get; set; }
        public string faculty { get; set; }
        public string major { get; set; }
        public string grade { get; set; }
        public string email { get; set; }
        public string qq { get; set; }
        public string weixin { get; set; }
        public string highschool { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string area { get; set; }
    }

    public class VolunteerQuestionRequest
    {
        public int volunteerid { get; set; }
        public string question { get; set; }
    }

    public class TeamRequest
    {
        public int userid { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string area { get; set; }
        public string highschool { get; set; }
    }

    /// <summary>
    /// thread is an int, so a non-numeric JSON value fails to bind rather than becoming 0.
    /// </summary>
    public class ThreadRequest
    {
        public int thread { get; set; }
        public int userid { get; set; }
    }

    public class CollegeInfoRequest
    {
        public int collegeid { get; set; }
    }

    public class OrderRequest
    {
        public int userid { get; set; }
        public int productid { get; set; }
        public int pay { get; set; }
    }

    /// <summary>
    /// orderId is a string, matching the string orderid and order_id in the reply types.
    /// </summary>
    public class ExchangeCodeRequest
    {
        public string orderId { get; set; }
    }
}
