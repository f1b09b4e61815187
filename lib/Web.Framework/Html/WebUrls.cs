/*
 * Builds upload paths of the form /Upload/img or /Upload/file, then an optional folder, then the
 * file name; the full-address variants prefix the configured site address with its trailing
 * slashes removed. Every caller of Instance gets the same shared object.
 */
using System.Configuration;

namespace Web.Framework.Html
{
    /// <summary>
    /// 上传文件的地址：Show* 给小程序的完整地址（以 appSettings["sitewww"] 开头），ShowImg / ShowFile 给后台的站内路径
    /// </summary>
    public class WebUrls
    {
        private static readonly WebUrls _instance = new WebUrls();

        public static WebUrls Instance()
        {
            return _instance;
        }

        /// <summary>头像：微信头像本身就是完整地址</summary>
        public string ShowLogo(string logo)
        {
            // An empty logo or one starting with "http" is returned unchanged; otherwise "a.png"
            // becomes the site address plus /Upload/img/Logo/a.png.
            return string.IsNullOrEmpty(logo) || logo.StartsWith("http") ? logo : Site(ShowImg("Logo", logo));
        }

        public string ShowPicture(string folder, string file)
        {
            return Site(ShowImg(folder, file));
        }

        public string ShowFilePath(string folder, string file)
        {
            return Site(ShowFile(folder, file));
        }

        public string ShowImg(string folder, string file)
        {
            return Upload("img", folder, file);
        }

        public string ShowFile(string folder, string file)
        {
            return Upload("file", folder, file);
        }

        private static string Upload(string kind, string folder, string file)
        {
            // An empty folder drops that segment: ("img", "", "a.png") gives /Upload/img/a.png.
            return "/Upload/" + kind + "/" + (string.IsNullOrEmpty(folder) ? "" : folder + "/") + file;
        }

        private static string Site(string path)
        {
            // TrimEnd prevents a doubled slash when the configured address ends with '/'.
            return ConfigurationManager.AppSettings["sitewww"].TrimEnd('/') + path;
        }
    }
}
