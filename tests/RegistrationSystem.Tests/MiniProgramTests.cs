/*
 * Exercises the mini-program's /reg REST services end to end through the site. Each test signs a
 * member in with Member, posts JSON with Post, and checks both the JSON answer and the rows that
 * the business-layer classes read back from the database. Sql forces states the services cannot
 * reach by themselves, such as a locked member, approved volunteers or a captain. The upload and
 * QR-code tests also inspect files under src/Upload in the repository, comparing the folder before
 * and after the call.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Commons.BLL;
using Commons.Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RegistrationSystem.Tests
{
    public class MiniProgramTests : RestTest
    {
        [Fact]
        public void LoginRegistersAMemberThenCountsLogins()
        {
            // A new code signs up a member named 小明 with the logo that Member sends, and that
            // first sign-in already counts as one login.
            int id = Member("code1234");
            UserDto user = new UserBLL().GetModel(id);
            Assert.Equal("小明", user.RealName);
            Assert.Equal(1, user.LoginCount);
            // A new member gets exactly one role, the one with ID 2.
            Assert.Equal(new[] { 2 }, new RoleBLL().GetUserRoles(id).Select(r => r.ID));
            // The login stores an oauth row under server "22", and its OpenID and UnionID are
            // expected to begin with "o" and "u".
            OauthDto oauth = new OauthBLL().GetModelByUserID(id, "22");
            Assert.StartsWith("o", oauth.OpenID);
            Assert.StartsWith("u", oauth.UnionID);

            // Signing in again with the same code finds the same member and raises the count from
            // 1 to 2, while a different code makes a different member.
            Assert.Equal(id, Member("code1234"));
            Assert.Equal(2, new UserBLL().GetModel(id).LoginCount);
            Assert.NotEqual(id, Member("other999"));

            // Once the member is locked, the same code is refused with a message containing 禁用. An
            // empty code is refused with a message that starts with error code 40029.
            Sql("UPDATE mem_User SET IsLocked = 1 WHERE ID = " + id);
            JObject locked = Post("/reg/v1.0/login", "{\"code\":\"code1234\"}");
            Assert.Equal("error", (string)locked["status"]);
            Assert.Contains("禁用", (string)locked["message"]);
            JObject empty = Post("/reg/v1.0/login", "{\"code\":\"\"}");
            Assert.Equal("error", (string)empty["status"]);
            Assert.StartsWith("错误码：40029", (string)empty["message"]);
        }

        /// <summary>Each sign-in calls the WeChat API; more of them than Web.config's connection limit all answer.</summary>
        [Fact]
        public void SignInsBeyondTheConnectionLimitAllAnswer()
        {
            // Each pass uses a new code and Member asserts an "ok" answer, so any single sign-in
            // that fails or outlasts the client's 30-second timeout fails the test.
            for (int i = 0; i < 120; i++)
            {
                Member("many" + i);
            }
        }

        [Fact]
        public void LoginInfoUpdatesTheProfile()
        {
            int id = Member("code1234");
            // sex 2 comes back as 女, and the bare logo name a.png is turned into a full URL under
            // /Upload/img/Logo.
            JObject answer = Post("/reg/v1.0/login/Info", "{\"userid\":" + id + ",\"name\":\"小红\",\"logo\":\"a.png\",\"phone\":\"13800000000\",\"sex\":2}");
            Assert.Equal("ok", (string)answer["status"]);
            Assert.Equal("女", (string)answer["data"]["sex"]);
            Assert.Equal("http://127.0.0.1:8088/Upload/img/Logo/a.png", (string)answer["data"]["head"]);
            Assert.Equal("13800000000", new UserBLL().GetModel(id).Phone);
            // An unknown user id (999) is answered with status error.
            Assert.Equal("error", (string)Post("/reg/v1.0/login/Info", "{\"userid\":999}")["status"]);
        }

        [Fact]
        public void CareerPlanSignUp()
        {
            int id = Member("code1234");
            string user = "{\"userid\":" + id + "}";
            // isreg answers 0 before the sign-up and 1 after it.
            Assert.Equal(0, (int)Post("/reg/v1.0/careerplansign/isreg", user)["data"]["results"]);
            JObject answer = Post("/reg/v1.0/careerplansign", "{\"userid\":" + id + ",\"name\":\"小明\",\"cardId\":\"510000200001010000\",\"classname\":\"三班\",\"school\":\"一中\"}");
            Assert.Equal("ok", (string)answer["status"]);
            // results holds the URL of a success image, not a record id.
            Assert.Equal("http://127.0.0.1:8088/Upload/img/success_img.png", (string)answer["data"]["results"]);
            // The stored student is looked up by UserID, and cardId and classname are expected in
            // CardID and Class.
            CareerPlanStudentDto student = new CareerPlanStudentBLL().GetList(null, "UserID='" + id + "'", "")[0];
            Assert.Equal("510000200001010000", student.CardID);
            Assert.Equal("三班", student.Class);
            Assert.Equal(1, (int)Post("/reg/v1.0/careerplansign/isreg", user)["data"]["results"]);
        }

        [Fact]
        public void CareerPlanFileUploadLandsInUploadFile()
        {
            // The folder's .csv files are listed first, so the one file the upload adds can be
            // picked out with Except and Single.
            string folder = Path.Combine(DatabaseTest.RepoRoot, "src", "Upload", "file");
            string[] before = Directory.GetFiles(folder, "*.csv");
            // A hand-written multipart body with boundary xyz carries one file part, img_file,
            // whose content is 姓名,电话. The CRLF before the closing boundary belongs to the
            // delimiter, so the saved file holds only that text.
            string body = "--xyz\r\nContent-Disposition: form-data; name=\"img_file\"; filename=\"名单.csv\"\r\nContent-Type: text/csv\r\n\r\n姓名,电话\r\n--xyz--\r\n";
            var content = new ByteArrayContent(Encoding.UTF8.GetBytes(body));
            // TryAddWithoutValidation sets the header exactly as written, so the boundary it names
            // matches the one used in the body.
            content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=xyz");
            // Only status 200 is checked for the .csv upload; its answer body is not read.
            HttpResponseMessage response = new HttpClient().PostAsync(Site + "/reg/v1.0/careerplansign/file", content).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string saved = Directory.GetFiles(folder, "*.csv").Except(before).Single();
            Assert.Equal("姓名,电话", File.ReadAllText(saved));

            // A page the server would run is not kept.
            before = Directory.GetFiles(folder, "*.aspx");
            content = new ByteArrayContent(Encoding.UTF8.GetBytes(body.Replace("名单.csv", "名单.aspx")));
            content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=xyz");
            Assert.Contains("\"status\":\"error\"", new HttpClient().PostAsync(Site + "/reg/v1.0/careerplansign/file", content).Result.Content.ReadAsStringAsync().Result);
            // The .aspx listing must be unchanged, meaning no file of that kind was written.
            Assert.Equal(before, Directory.GetFiles(folder, "*.aspx"));
        }

        /// <summary>
        /// Builds a register body in which every value is a JSON string, the ids included, with
        /// isapplycaptain set to "1". The name is the only field callers vary.
        /// </summary>
        private static string Register(int user, int college, string name = "小明")
        {
            return "{\"userid\":\"" + user + "\",\"collegeid\":\"" + college + "\",\"isapplycaptain\":\"1\",\"name\":\"" + name
                + "\",\"phone\":\"13800000000\",\"province\":\"四川\",\"city\":\"成都\",\"area\":\"武侯\",\"highschool\":\"一中\"}";
        }

        [Fact]
        public void VolunteerRegistersAnswersAndChecks()
        {
            int id = Member("code1234");
            string user = "{\"userid\":" + id + "}";
            Assert.Equal(0, (int)Post("/reg/v1.0/volunteermothed/isreg", user)["data"]["results"]);
            // An unknown college (99) and an unknown user (999) are each refused with their own
            // message.
            Assert.Equal("没有找到该学校!", (string)Post("/reg/v1.0/volunteermothed/register", Register(id, 99))["message"]);
            Assert.Equal("没有找到该用户!", (string)Post("/reg/v1.0/volunteermothed/register", Register(999, 1))["message"]);

            // College 1 fills in the volunteer's School as 示范大学, and Year comes back as 2026.
            int volunteer = (int)Post("/reg/v1.0/volunteermothed/register", Register(id, 1))["data"]["volunteerid"];
            VolunteerDto model = new VolunteerBLL().GetModel(volunteer);
            Assert.Equal("示范大学", model.School);
            Assert.Equal("2026", model.Year);
            Assert.Equal(1, model.IsApplyCaptain);
            Assert.Equal(1, (int)Post("/reg/v1.0/volunteermothed/isreg", user)["data"]["results"]);
            // Registering again for the same member returns the same volunteer id and overwrites
            // the name instead of adding a row.
            Assert.Equal(volunteer, (int)Post("/reg/v1.0/volunteermothed/register", Register(id, 1, "小刚"))["data"]["volunteerid"]);
            Assert.Equal("小刚", new VolunteerBLL().GetModel(volunteer).Name);

            // question is itself a JSON array sent as a string, hence the double escaping.
            string question = "{\"volunteerid\":" + volunteer + ",\"question\":\"[{\\\"id\\\":1,\\\"answer\\\":\\\"甲\\\"}]\"}";
            Assert.Equal("ok", (string)Post("/reg/v1.0/volunteermothed/question", question)["status"]);
            // The second submission replaces the answer to question 1 and adds question 2. The
            // list ordered by QuestionID shows 乙 and 丙, with no leftover 甲.
            question = "{\"volunteerid\":" + volunteer + ",\"question\":\"[{\\\"id\\\":1,\\\"answer\\\":\\\"乙\\\"},{\\\"id\\\":2,\\\"answer\\\":\\\"丙\\\"}]\"}";
            Assert.Equal("ok", (string)Post("/reg/v1.0/volunteermothed/question", question)["status"]);
            Assert.Equal(new[] { "乙", "丙" }, new VolunteerQuestionBLL().GetList(null, "VolunteerID='" + volunteer + "'", "QuestionID asc").Select(q => q.Answer));
            // An empty question array is refused with a message.
            JObject empty = Post("/reg/v1.0/volunteermothed/question", "{\"volunteerid\":" + volunteer + ",\"question\":\"[]\"}");
            Assert.Equal("提交的题目列表不能为空", (string)empty["message"]);
        }

        [Fact]
        public void VolunteerBindsByPhone()
        {
            int id = Member("code1234");
            // This volunteer has a phone but UserID 0, so no member is tied to it yet.
            int volunteer = new VolunteerBLL().Add(new VolunteerDto { Name = "导入的", Phone = "13900000000", UserID = 0, CreateDate = DateTime.Now });
            string bind = "{\"Phone\":\"13900000000\",\"userid\":" + id + "}";
            // Binding by phone sets the volunteer's UserID to the member. The same request then
            // reports that the member is already registered, and an unknown phone gets 没有该志愿者信息.
            Assert.Equal("绑定成功!", (string)Post("/reg/v1.0/volunteermothed/phone", bind)["message"]);
            Assert.Equal(id, new VolunteerBLL().GetModel(volunteer).UserID);
            Assert.Equal("你已报名成功!", (string)Post("/reg/v1.0/volunteermothed/phone", bind)["message"]);
            Assert.Equal("没有该志愿者信息", (string)Post("/reg/v1.0/volunteermothed/phone", "{\"Phone\":\"13700000000\",\"userid\":" + id + "}")["message"]);
        }

        [Fact]
        public void TeammatesAndTheCaptainsTeam()
        {
            // Both members register at college 1 with the same province, city, area and high
            // school. Status is then set to 1 on every volunteer row, and the mate becomes
            // captain.
            int me = Member("code1234"), mate = Member("mate5678");
            int mine = (int)Post("/reg/v1.0/volunteermothed/register", Register(me, 1))["data"]["volunteerid"];
            int theirs = (int)Post("/reg/v1.0/volunteermothed/register", Register(mate, 1, "队友"))["data"]["volunteerid"];
            Sql("UPDATE mem_Volunteer SET Status = 1");
            Sql("UPDATE mem_Volunteer SET IsCaptain = 1 WHERE ID = " + theirs);
            // A captain not yet bound to a member (user 0) is listed with the others.
            new VolunteerBLL().Add(new VolunteerDto { Name = "未绑定", Status = 1, IsCaptain = 1, School = "示范大学", Year = "2026",
                TargetProvince = "四川", TargetCity = "成都", TargetArea = "武侯", HighSchool = "一中" });

            JObject mates = Post("/reg/v1.0/volunteermothed/teammate", "{\"userid\":" + me + "}");
            var results = (JArray)mates["data"]["results"];
            Assert.Equal(3, results.Count);
            Assert.Equal("队长", (string)results.Single(r => (string)r["name"] == "队友")["cardstr"]);
            Assert.Equal("http://img/1.png", (string)results[0]["logo"]);

            string team = ",\"province\":\"四川\",\"city\":\"成都\",\"area\":\"武侯\",\"highschool\":\"一中\"}";
            // Only a captain may ask for the team. The caller is refused, while the mate gets both
            // captains, each from 示范大学.
            Assert.Equal("您没有查询权限", (string)Post("/reg/v1.0/volunteermothed/team", "{\"userid\":" + me + team)["message"]);
            JObject captains = Post("/reg/v1.0/volunteermothed/team", "{\"userid\":" + mate + team);
            Assert.Equal(new[] { "示范大学", "示范大学" }, captains["data"]["results"].Select(r => (string)r["schoolname"]));
        }

        [Fact]
        public void MyCodeWritesThePngAndDivideListShowsTheMoney()
        {
            int id = Member("code1234");
            string path = Path.Combine(DatabaseTest.RepoRoot, "src", "Upload", "img", "MyCode", "wxcode" + id + ".PNG");
            // Deleting the file first means the PNG checked below can only have been written by
            // this call.
            File.Delete(path);
            JObject code = Post("/reg/v1.0/volunteermothed/mycode", "{\"userid\":" + id + "}");
            Assert.Equal(Site + "/Upload/img/MyCode/wxcode" + id + ".PNG", (string)code["data"]["results"]);
            // The first four bytes must be the PNG signature, and the site must serve exactly the
            // bytes on disk at the returned URL.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(path).Take(4));
            Assert.Equal(File.ReadAllBytes(path), new HttpClient().GetByteArrayAsync((string)code["data"]["results"]).Result);

            // money echoes the member's DivideMoney of 12.5, and results lists the fixed amounts
            // 100, 200, 300, 500 and 1000.
            Sql("UPDATE mem_User SET DivideMoney = 12.5 WHERE ID = " + id);
            JObject divide = Post("/reg/v1.0/volunteermothed/dividelist", "{\"userid\":" + id + "}");
            Assert.Equal(12.5m, (decimal)divide["data"]["money"]);
            Assert.Equal(new[] { 100, 200, 300, 500, 1000 }, divide["data"]["results"].Select(r => (int)r["money"]));
        }
    }
}
