/*
 * Keeps one MyContext per HTTP request in HttpContext.Items, so every call to Current in that
 * request shares it and its site config, which is loaded at most once.
 */
using System.Web;
using Commons.BLL;
using Commons.Model;

namespace Web.Framework
{
    /// <summary>本次请求的上下文：站点配置为 sys_SiteConfig 第 1 行</summary>
    public class MyContext
    {
        private SiteConfigDto _config;

        public static MyContext Current
        {
            get
            {
                var items = HttpContext.Current.Items;
                return (MyContext)(items["MyContext"] ?? (items["MyContext"] = new MyContext()));
            }
        }

        public SiteConfigDto Config
        {
            get { return _config ?? (_config = new SiteConfigBLL().GetModel(1)); }
        }
    }
}
