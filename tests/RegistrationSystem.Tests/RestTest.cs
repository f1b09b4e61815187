using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RegistrationSystem.Tests
{
    /// <summary>Posts to the REST services through nginx, as the mini-program does.</summary>
    public abstract class RestTest : SiteTest
    {
        /// <summary>A short timeout, so that a service that hangs fails the test.</summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        protected static JObject Post(string path, string json = "", HttpStatusCode status = HttpStatusCode.OK)
        {
            HttpResponseMessage response = Client.PostAsync(Site + path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
            Assert.Equal(status, response.StatusCode);
            Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Signs a member in with a mini-program code; returns the member's id.</summary>
        protected static int Member(string code)
        {
            JObject answer = Post("/reg/v1.0/login", "{\"code\":\"" + code + "\",\"name\":\"小明\",\"logo\":\"http://img/1.png\",\"gender\":1}");
            Assert.Equal("ok", (string)answer["status"]);
            return (int)answer["data"]["userid"];
        }
    }
}
