/*
 * StreamToMethod fills an existing object from a JSON body and leaves it untouched when the body
 * is blank. GetUserCode makes a 34-character login name: wx plus 32 hex digits.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace RegistrationSystem.REST.Common
{
    public static class HelperMethod
    {
        /// <summary>把请求体的 JSON 填进已建好的对象</summary>
        public static void StreamToMethod<T>(Stream stream, T target)
        {
            string json = new StreamReader(stream).ReadToEnd();
            if (!string.IsNullOrWhiteSpace(json))
            {
                JsonConvert.PopulateObject(json, target);
            }
        }

        /// <summary>新会员的登录名</summary>
        public static string GetUserCode()
        {
            return "wx" + Guid.NewGuid().ToString("N");
        }
    }
}
