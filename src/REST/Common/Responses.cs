/*
 * Reply shapes for the REST services. Every reply carries status and message from
 * ResponseResultData. The generic subclasses add a data member, either a single value or a list
 * wrapped in a results object. The error handler sends the bare base type with status error.
 */
using System.Collections.Generic;

namespace RegistrationSystem.REST.Common
{
    public class ResponseResultData
    {
        public string status { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// For T = UserIdItem with userid 7, the JSON is {status, message, data:{userid:7}}.
    /// </summary>
    public class ResponseResultData<T> : ResponseResultData
    {
        public T data { get; set; }
    }

    /// <summary>
    /// The list sits one level down: data is {results:[...]}, not the list itself.
    /// </summary>
    public class ResponseResultList<T> : ResponseResultData
    {
        public ResponseResults<T> data { get; set; }
    }

    public class ResponseResults<T>
    {
        public List<T> results { get; set; }
    }

    /// <summary>
    /// Non-generic counterparts: results is a string here, an int in ResponseIntItem, and a string
    /// again in ResponseItem.
    /// </summary>
    public class ResponseResults
    {
        public string results { get; set; }
    }

    public class ResponseIntItem
    {
        public int results { get; set; }
    }

    public class ResponseItem
    {
        public string results { get; set; }
    }

    public class UserIdItem
    {
        public int userid { get; set; }
    }

    public class UserItem
    {
        public int userid { get; set; }
        public string head { get; set; }
        public string name { get; set; }
        public string username { get; set; }
        public string phone { get; set; }
        public string sex { get; set; }
    }

    public class CareerPlanItem
    {
        public string results { get; set; }
        public string gzhurl { get; set; }
    }

    public class VolunteerItem
    {
        public int volunteerid { get; set; }
    }

    /// <summary>
    /// isCaptain and status are ints, so a client reads these flags as numbers, not booleans.
    /// </summary>
    public class TeammateItem
    {
        public string logo { get; set; }
        public string name { get; set; }
        public string weixin { get; set; }
        public string phone { get; set; }
        public string cardstr { get; set; }
        public int isCaptain { get; set; }
        public int status { get; set; }
    }

    /// <summary>
    /// Same contact fields as TeammateItem without the two flags, plus schoolname.
    /// </summary>
    public class TeamItem
    {
        public string logo { get; set; }
        public string name { get; set; }
        public string weixin { get; set; }
        public string phone { get; set; }
        public string cardstr { get; set; }
        public string schoolname { get; set; }
    }

    /// <summary>
    /// Money fields are decimal, so an amount such as 0.10 keeps its exact value instead of a
    /// binary approximation.
    /// </summary>
    public class DivideCash
    {
        public decimal money { get; set; }
        public string desc { get; set; }
        public List<DivideCashItem> results { get; set; }
    }

    public class DivideCashItem
    {
        public int id { get; set; }
        public decimal money { get; set; }
        public string desc { get; set; }
    }

    public class MaterialListItem
    {
        public int id { get; set; }
        public string title { get; set; }
        public string pathurl { get; set; }
    }

    public class ProductListItem
    {
        public int id { get; set; }
        public string title { get; set; }
        public int type { get; set; }
        public string imgurl { get; set; }
        public decimal price { get; set; }
        public int isgoods { get; set; }
        public string profile { get; set; }
        public string describe { get; set; }
    }

    /// <summary>
    /// Adds priceorg and a list of descimg strings to the product list fields, but has no profile
    /// or describe.
    /// </summary>
    public class ProductDetailItem
    {
        public int id { get; set; }
        public string title { get; set; }
        public int type { get; set; }
        public string imgurl { get; set; }
        public decimal price { get; set; }
        public decimal priceorg { get; set; }
        public int isgoods { get; set; }
        public List<string> descimg { get; set; }
    }

    /// <summary>
    /// Pairs the string orderid with the product fields, phone and an isuse int flag.
    /// </summary>
    public class MyOrderListItem
    {
        public string orderid { get; set; }
        public int id { get; set; }
        public string title { get; set; }
        public int type { get; set; }
        public string imgurl { get; set; }
        public decimal price { get; set; }
        public int isgoods { get; set; }
        public string phone { get; set; }
        public int isuse { get; set; }
    }

    /// <summary>
    /// time_stamp and nonce_str are strings, the forms that TenpayUtil.GetTimestamp and GetNoncestr
    /// return; prepay_id takes the string that GetBytePrepay_id returns.
    /// </summary>
    public class OrderItem
    {
        public string order_id { get; set; }
        public string app_id { get; set; }
        public string prepay_id { get; set; }
        public string nonce_str { get; set; }
        public string time_stamp { get; set; }
        public string partner_id { get; set; }
        public string sign { get; set; }
    }
}
