/*
 * Provides the base for site tests and a small HTTP browser that posts ASP.NET Web Forms pages
 * back. SiteTest's constructor points the static DbHelper at the site's database and rebuilds its
 * public schema, and since xUnit constructs the class anew for each test, every test starts from
 * schema.sql. Browser.Get and PostBack each return a WebPage, and the Browser's cookie container
 * carries the session between calls. PostBack reads a page's hidden fields, maps control IDs to
 * full names through WebPage.Name, and posts to the form's action URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Npgsql;
using Wshelper;
using Xunit;

namespace RegistrationSystem.Tests
{
    /// <summary>
    /// Tests that drive the running site (start.sh: nginx on 127.0.0.1:8088). Each test class starts
    /// with the site's database "registration" laid anew from db/schema.sql.
    /// </summary>
    public abstract class SiteTest
    {
        public const string Site = "http://127.0.0.1:8088";

        protected SiteTest()
        {
            // Reuses DatabaseTest's port; DbHelper.ConnectionString is static and shared by all
            // tests, which is why parallel test runs are disabled for the assembly.
            DbHelper.ConnectionString = "Host=127.0.0.1;Port=" + DatabaseTest.Port + ";Username=postgres;Database=registration;Pooling=false";
            // Dropping the schema with CASCADE removes every table and its rows, so the next
            // statement recreates everything from schema.sql.
            DbHelper.ExecuteNonQuery("DROP SCHEMA public CASCADE; CREATE SCHEMA public;");
            DbHelper.ExecuteNonQuery(File.ReadAllText(Path.Combine(DatabaseTest.RepoRoot, "db", "schema.sql")));
        }

        protected static object Sql(string sql)
        {
            return DbHelper.ExecuteScalar(sql);
        }

        /// <summary>Posts the sign-in form; returns the page the site answers with.</summary>
        protected static WebPage TrySignIn(Browser browser, string user, string password)
        {
            WebPage login = browser.Get("/Admin/Login.aspx");
            return browser.PostBack(login, "btnLogin", new Dictionary<string, string> { { "txtUserName", user }, { "txtPassWord", password } });
        }

        /// <summary>Signs in a new admin "yi" (password admin888) tied to the given college.</summary>
        protected static Browser CollegeAdmin(int college, string collegeName)
        {
            // Copies the stored password of user ID 1 so that signing in with the default password
            // works for the new account; the college ID and name are written into the SQL text,
            // and no role row is added.
            Sql("INSERT INTO mem_User (LoginName, Password, CollegeId, CollegeName) SELECT 'yi', Password, " + college + ", '" + collegeName + "' FROM mem_User WHERE ID = 1");
            return SignIn("yi");
        }

        protected static Browser SignIn(string user = "admin", string password = "admin888")
        {
            var browser = new Browser();
            // A successful sign-in ends, after redirects, on the college school list; any other
            // landing URL fails the test here.
            Assert.Contains("/Admin/Content/CollegeSchoolList.aspx", TrySignIn(browser, user, password).Url.AbsolutePath);
            return browser;
        }
    }

    public class WebPage
    {
        public Uri Url;
        public string Html;
        public byte[] Body;
        public string ContentType;

        /// <summary>The full name of the control whose ID is the given one (e.g. ctl00$Main$txtName).</summary>
        public string Name(string id)
        {
            // Matches the ID standing alone or after a $-separated prefix, but never inside a
            // longer name: 'txtName' finds 'ctl00$Main$txtName' but not 'txtNameX' or
            // 'ctl00_Main_txtName', since _ counts as a word character. The first match in the
            // HTML wins.
            Match m = Regex.Match(Html, @"(?<![\w$])([\w$]*\$)?" + Regex.Escape(id) + @"(?![\w$])");
            Assert.True(m.Success, "no control " + id);
            return m.Value;
        }

        public Dictionary<string, string> HiddenFields()
        {
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
            {
                // Only double-quoted attributes are read; attribute names are lower-cased and
                // values HTML-decoded, so &amp; in a value becomes &.
                var attributes = Regex.Matches(input.Value, "(\\w+)=\"([^\"]*)\"").Cast<Match>()
                    .ToDictionary(a => a.Groups[1].Value.ToLower(), a => HttpUtility.HtmlDecode(a.Groups[2].Value));
                if (attributes.ContainsKey("name") && attributes.TryGetValue("type", out string type) && type == "hidden")
                {
                    // A later input with the same name overwrites an earlier one, and a hidden
                    // input without a value posts an empty string.
                    fields[attributes["name"]] = attributes.TryGetValue("value", out string value) ? value : "";
                }
            }
            return fields;
        }

        /// <summary>The text of the page with the tags left out.</summary>
        public string Text
        {
            // Each tag becomes a space so text from adjacent cells stays apart; entities are
            // decoded afterwards.
            get { return HttpUtility.HtmlDecode(Regex.Replace(Html, "<[^>]*>", " ")); }
        }
    }

    /// <summary>A browser: keeps its cookies, follows redirects, posts forms back.</summary>
    public class Browser
    {
        private readonly HttpClient _client;

        public Browser()
        {
            // The cookie container keeps the session cookie across requests, and the handler
            // follows redirects by default, which is how sign-in lands on its target page.
            _client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(SiteTest.Site) };
        }

        public WebPage Get(string url)
        {
            return Read(_client.GetAsync(url).Result);
        }

        /// <summary>
        /// Posts the page back: its hidden fields, the given fields (by control ID), and either the
        /// clicked button or a __doPostBack target with its argument. Files go as multipart.
        /// </summary>
        public WebPage PostBack(WebPage page, string button, Dictionary<string, string> fields = null,
            string eventTarget = null, string eventArgument = null, Dictionary<string, Tuple<string, byte[]>> files = null)
        {
            // Starting from the hidden fields carries __VIEWSTATE and the other state fields the
            // server needs to rebuild the page.
            var form = page.HiddenFields();
            foreach (var kv in fields ?? new Dictionary<string, string>())
            {
                form[page.Name(kv.Key)] = kv.Value;
            }
            if (button != null)
            {
                // Web Forms recognises the clicked submit button by its name being present in the
                // form, so any value does.
                form[page.Name(button)] = "x";
            }
            if (eventTarget != null)
            {
                // LinkButtons and similar controls post through __doPostBack, which the server
                // reads from __EVENTTARGET as the control's full name.
                form["__EVENTTARGET"] = page.Name(eventTarget);
                form["__EVENTARGUMENT"] = eventArgument ?? "";
            }
            string action = Regex.Match(page.Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
            // The action is HTML-encoded in the markup and may be relative, so it is decoded and
            // then resolved against the page's own URL.
            var url = new Uri(page.Url, HttpUtility.HtmlDecode(action));
            HttpContent content;
            if (files == null)
            {
                content = new FormUrlEncodedContent(form);
            }
            else
            {
                var multipart = new MultipartFormDataContent();
                foreach (var kv in form)
                {
                    multipart.Add(new StringContent(kv.Value, Encoding.UTF8), kv.Key);
                }
                foreach (var kv in files)
                {
                    // Each file entry's key is a control ID; Item1 is the file name sent and Item2
                    // the bytes.
                    multipart.Add(new ByteArrayContent(kv.Value.Item2), page.Name(kv.Key), kv.Value.Item1);
                }
                content = multipart;
            }
            return Read(_client.PostAsync(url, content).Result);
        }

        private static WebPage Read(HttpResponseMessage response)
        {
            // Any status other than 200 after redirects fails the test, so callers never get an
            // error page back.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            byte[] body = response.Content.ReadAsByteArrayAsync().Result;
            return new WebPage
            {
                Url = response.RequestMessage.RequestUri,
                Body = body,
                Html = Encoding.UTF8.GetString(body),
                ContentType = response.Content.Headers.ContentType?.MediaType
            };
        }
    }
}
