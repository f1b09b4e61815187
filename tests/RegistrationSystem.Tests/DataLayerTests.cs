/*
 * Drives the BLL classes straight against the database, without the web pages. The tests cover an
 * add, read, update and delete round trip, GetList with its where and order text run as SQL, the
 * filtered, sorted and paged GetPageView queries, and single-purpose lookups. GetList's first
 * argument is a row limit, with null for all rows, as the Single and Count checks show. Several
 * assertions lean on rows the database already holds, such as user 1, site config 1 and one
 * college, so counts are of those seeded rows plus the rows a test adds.
 */
using System;
using System.Linq;
using Commons.BLL;
using Commons.Model;
using Commons.Query;
using Xunit;

namespace RegistrationSystem.Tests
{
    public class DataLayerTests : DatabaseTest
    {
        [Fact]
        public void AddGetUpdateDeleteRoundTrip()
        {
            var bll = new UserBLL();
            // Whole seconds, so the equality check on the read-back date does not depend on the
            // sub-second precision the database keeps.
            var created = new DateTime(2026, 1, 2, 3, 4, 5);
            int id = bll.Add(new UserDto { LoginName = "u1", CreateDate = created, LoginDate = created, DivideMoney = 12.5m, CollegeId = 3 });
            // ID 1 is the admin user that SpecialLookups reads, so a new user must get a higher
            // ID.
            Assert.True(id > 1);

            UserDto user = bll.GetModel(id);
            Assert.Equal("u1", user.LoginName);
            Assert.Equal(created, user.CreateDate);
            Assert.Equal(12.5m, user.DivideMoney);
            // A field left unset comes back as null, not as an empty string.
            Assert.Null(user.Phone);

            // Clearing the nullable money and raising LoginCount from 0 to 1 checks that Update
            // writes both a null and a changed value.
            user.DivideMoney = null;
            user.LoginCount++;
            Assert.True(bll.Update(user));
            user = bll.GetModel(id);
            Assert.False(user.DivideMoney.HasValue);
            Assert.Equal(1, user.LoginCount);

            Assert.True(bll.Delete(id));
            Assert.Null(bll.GetModel(id));
            // Update on a deleted ID reports false, so its result tells whether a row matched.
            Assert.False(bll.Update(user));
        }

        [Fact]
        public void GetListRunsTheWhereAndOrderTextAsGiven()
        {
            var volunteers = new VolunteerBLL();
            volunteers.Add(new VolunteerDto { Name = "a", Phone = "138", UserID = 0, Year = "2026", CreateDate = DateTime.Now.AddHours(-1) });
            volunteers.Add(new VolunteerDto { Name = "b", Phone = "138", UserID = 7, Year = "2026", CreateDate = DateTime.Now });
            // Quoted numbers such as UserID='0' are part of the text run as given; only a, with
            // user 0, passes, and DESC on CreateDate puts b, the newer, first in the next query.
            Assert.Equal("a", volunteers.GetList(null, "Phone='138' and UserID='0'", "CreateDate DESC").Single().Name);
            Assert.Equal("b", volunteers.GetList(null, "Phone='138'", "CreateDate DESC")[0].Name);
            // A doubled quote is the SQL escape inside the literal; no volunteer has that phone,
            // so the list is empty rather than null.
            Assert.Empty(volunteers.GetList(null, "Phone='O''Neil'", ""));

            var verify = new PhoneVerifyBLL();
            verify.Add(new PhoneVerifyDto { Phone = "139", Code = "old", Status = 1, CreateDate = DateTime.Now.AddMinutes(-30) });
            verify.Add(new PhoneVerifyDto { Phone = "139", Code = "new", Status = 1, CreateDate = DateTime.Now });
            // The cutoff is formatted with the current culture's default DateTime text and
            // compared in SQL; ten minutes back, it excludes old, made thirty minutes back, and
            // leaves new as the only row.
            string since = string.Format("Phone='139' and CreateDate>'{0}' and IsUse=0 AND Status='1'", DateTime.Now.AddMinutes(-10));
            Assert.Equal("new", verify.GetList(1, since, "CreateDate DESC").Single().Code);
            // Limit 1 with CreateDate DESC keeps the newer of the two codes.
            Assert.Equal("new", verify.GetList(1, "Phone='139'", "CreateDate DESC").Single().Code);
            Assert.Equal(2, verify.GetList(null, "Phone='139'", "").Count);

            var materials = new MaterialBLL();
            int m1 = materials.Add(new MaterialDto { Title = "m1", Status = 1, Sort = 1 });
            materials.Add(new MaterialDto { Title = "m2", Status = 1, Sort = 2 });
            new MaterialUserDownBLL().Add(new MaterialUserDownDto { ItemID = m1, UserID = 5 });
            // A subquery in the where text works: only m1 was downloaded by user 5.
            Assert.Equal("m1", materials.GetList(null, "ID in (select ItemID from mem_MaterialUserDown where UserID='5')", "Sort DESC").Single().Title);
            // Sort DESC puts m2, with Sort 2, ahead of m1.
            Assert.Equal("m2", materials.GetList(null, "Status='1'", "Sort DESC")[0].Title);
        }

        [Fact]
        public void CollegePageFiltersSortsAndPages()
        {
            var colleges = new CollegeBLL();
            for (int i = 1; i <= 5; i++)
            {
                colleges.Add(new CollegeDto { Name = "测试校" + i, CreateDate = DateTime.Now, UpdateDate = DateTime.Now });
            }
            // Name matches all five, ordered by Name ascending; page 2 of size 2 skips 测试校1 and
            // 测试校2 and holds 测试校3 and 测试校4, while TotalRecords counts all five.
            var page = colleges.GetPageView(new CollegeQuery { PageIndex = 2, PageSize = 2, Name = "测试校", FieldOrder = "Name" });
            Assert.Equal(5, page.TotalRecords);
            Assert.Equal(new[] { "测试校3", "测试校4" }, page.Records.Select(c => c.Name));
            // Descending order puts 测试校5 first on page 1.
            page = colleges.GetPageView(new CollegeQuery { PageIndex = 1, PageSize = 2, Name = "测试校", FieldOrder = "Name DESC" });
            Assert.Equal("测试校5", page.Records.First().Name);

            int id = colleges.GetList(null, "Name='测试校2'", "")[0].ID;
            // An ID filter with an empty Name returns that one row.
            page = colleges.GetPageView(new CollegeQuery { PageIndex = 1, PageSize = 10, ID = id, Name = "" });
            Assert.Equal("测试校2", page.Records.Single().Name);
            // An order that is not one of the DTO's columns falls back to the newest first.
            page = colleges.GetPageView(new CollegeQuery { PageIndex = 1, PageSize = 10, FieldOrder = "1; DROP TABLE edu_College" });
            // Without a name filter the count is every college, the five added plus one already
            // present, and the newest-first fallback puts 测试校5, added last, at the top.
            Assert.Equal(6, page.TotalRecords);
            Assert.Equal("测试校5", page.Records.First().Name);
        }

        [Fact]
        public void CollegeBasePagesFilterByCollegeNameAndFaculty()
        {
            var colleges = new CollegeBLL();
            int a = colleges.Add(new CollegeDto { Name = "甲大学" });
            int b = colleges.Add(new CollegeDto { Name = "乙大学" });
            var areas = new CollegeAreaBLL();
            areas.Add(new CollegeAreaDto { CollegeID = a, CollegeAreaName = "东校区" });
            areas.Add(new CollegeAreaDto { CollegeID = b, CollegeAreaName = "东校区" });
            areas.Add(new CollegeAreaDto { CollegeID = b, CollegeAreaName = "西校区" });
            // CollegeName 乙 matches 乙大学's two areas and leaves out 甲大学's.
            Assert.Equal(2, areas.GetPageView(new CollegeBaseQuery { PageIndex = 1, PageSize = 10, CollegeName = "乙" }).TotalRecords);
            // Both filters together leave 乙大学's 东校区 alone.
            Assert.Equal(b, areas.GetPageView(new CollegeBaseQuery { PageIndex = 1, PageSize = 10, Name = "东", CollegeName = "乙" }).Records.Single().CollegeID);
            Assert.Equal(1, areas.GetPageView(new CollegeBaseQuery { PageIndex = 1, PageSize = 10, CollegeID = a }).TotalRecords);

            var faculties = new CollegeFacultyBLL();
            int f1 = faculties.Add(new CollegeFacultyDto { CollegeID = a, CollegeFacultyName = "数学学院" });
            int f2 = faculties.Add(new CollegeFacultyDto { CollegeID = a, CollegeFacultyName = "文学院" });
            var majors = new CollegeMajorBLL();
            majors.Add(new CollegeMajorDto { CollegeID = a, CollegeFacultyID = f1, MajorName = "统计" });
            majors.Add(new CollegeMajorDto { CollegeID = a, CollegeFacultyID = f2, MajorName = "汉语言" });
            // Faculty 数学 within college 甲 picks only 统计; the empty Name adds no filter.
            var major = majors.GetPageView(new CollegeMajorQuery { PageIndex = 1, PageSize = 10, FacultyName = "数学", CollegeName = "甲", Name = "" });
            Assert.Equal("统计", major.Records.Single().MajorName);

            var grades = new CollegeGradeBLL();
            grades.Add(new CollegeGradeDto { CollegeID = a, Grade = "2020级" });
            grades.Add(new CollegeGradeDto { CollegeID = a, Grade = "2019级" });
            // With page size 1 TotalRecords is still 2, and ascending Grade text puts 2019级 before
            // 2020级 on the one row shown.
            var gradePage = grades.GetPageView(new CollegeBaseQuery { PageIndex = 1, PageSize = 1, CollegeName = "甲", FieldOrder = "Grade" });
            Assert.Equal(2, gradePage.TotalRecords);
            Assert.Equal("2019级", gradePage.Records.Single().Grade);
        }

        [Fact]
        public void VolunteerPageFiltersBySchoolYearResultAndFilter()
        {
            var bll = new VolunteerBLL();
            bll.Add(new VolunteerDto { Name = "张三", Phone = "13800000001", School = "甲", Year = "2026", Status = 1 });
            bll.Add(new VolunteerDto { Name = "李四", Phone = "13800000002", School = "甲", Year = "2026", Status = 0 });
            bll.Add(new VolunteerDto { Name = "王五", Phone = "13800000003", School = "甲", Year = "2025", Status = 1 });
            bll.Add(new VolunteerDto { Name = "赵六", Phone = "13800000004", School = "乙", Year = "2026", Status = 1 });

            // School 甲 and year 2026 keep 张三 and 李四, since 王五 is 2025 and 赵六 is at 乙; the empty
            // FilterValue filters nothing.
            var query = new VolunteerQuery { PageIndex = 1, PageSize = 10, School = "甲", Year = "2026", FilterType = "Name", FilterValue = "" };
            Assert.Equal(2, bll.GetPageView(query).TotalRecords);
            // IsResult 1 keeps the one of those two with Status 1.
            query.IsResult = 1;
            Assert.Equal("张三", bll.GetPageView(query).Records.Single().Name);

            // With no Year set, FilterType Year with 2025 picks 王五 among 甲's volunteers.
            var byYear = new VolunteerQuery { PageIndex = 1, PageSize = 10, School = "甲", FilterType = "Year", FilterValue = "2025" };
            Assert.Equal("王五", bll.GetPageView(byYear).Records.Single().Name);
            // The phone filter matches part of the number: 0002 occurs only in 李四's 13800000002.
            var byPhone = new VolunteerQuery { PageIndex = 1, PageSize = 10, School = "甲", Year = "2026", FilterType = "Phone", FilterValue = "0002" };
            Assert.Equal("李四", bll.GetPageView(byPhone).Records.Single().Name);
            // A filter type that is not a column is ignored.
            var unknown = new VolunteerQuery { PageIndex = 1, PageSize = 10, School = "甲", Year = "2026", FilterType = "x'--", FilterValue = "a" };
            Assert.Equal(2, bll.GetPageView(unknown).TotalRecords);
        }

        [Fact]
        public void SpecialLookups()
        {
            // Relies on seeded rows: site config 1 with year 2026, and user 1 named admin.
            Assert.Equal("2026", new SiteConfigBLL().GetModel(1).VolunteerYear);
            Assert.Equal("admin", new UserBLL().GetUserByID(1).LoginName);
            Assert.Null(new UserBLL().GetModelByLoginName("nobody"));

            var oauth = new OauthBLL();
            oauth.Add(new OauthDto { UserID = 9, OpenID = "open9", Server = "22" });
            // A missing pairing gives 0 rather than null, and the same OpenID under another server
            // is a different pairing.
            Assert.Equal(9, oauth.GetUidByOpenIDAndServer("open9", "22"));
            Assert.Equal(0, oauth.GetUidByOpenIDAndServer("open9", "24"));
            Assert.Equal("open9", oauth.GetModelByUserID(9, "22").OpenID);
            Assert.Null(oauth.GetModelByUserID(9, "24"));

            var roles = new RoleBLL();
            // Adding the same role twice leaves one pairing, and roles come back ordered by ID, 1
            // then 2, not in the order they were added.
            roles.AddUserRole(9, 2);
            roles.AddUserRole(9, 2);
            roles.AddUserRole(9, 1);
            Assert.Equal(new[] { 1, 2 }, roles.GetUserRoles(9).Select(r => r.ID));
            roles.RemoveUserRole(9, 1);
            Assert.Equal(2, roles.GetUserRoles(9).Single().ID);

            var answers = new VolunteerQuestionBLL();
            answers.Add(new VolunteerQuestionDto { VolunteerID = 1, QuestionID = 1, Answer = "x" });
            answers.Add(new VolunteerQuestionDto { VolunteerID = 2, QuestionID = 1, Answer = "y" });
            // Removes only volunteer 1's answers; the where text 1=1 then lists all that remain.
            answers.DeleteByVolId(1);
            Assert.Equal("y", answers.GetList(null, "1=1", "QuestionID asc").Single().Answer);

            var questions = new CollegeRegisterQuestionBLL();
            questions.Add(new CollegeRegisterQuestionDto { CollegeID = 4, Question = "q" });
            questions.Add(new CollegeRegisterQuestionDto { CollegeID = 5, Question = "r" });
            questions.DeleteByCollegeId(4);
            // Only college 4's questions go, leaving r of college 5.
            Assert.Equal("r", questions.GetList(null, "CollegeID IN ('4', '5')", "ID ASC").Single().Question);

            var info = new CollegeRegisterInfoBLL();
            info.Add(new CollegeRegisterInfoDto { CollegeID = 5, Phone = 1 });
            Assert.Equal(1, info.GetModelByCollegeId(5).Phone);
            Assert.Null(info.GetModelByCollegeId(4));

            var orders = new OrderBLL();
            // Orders are keyed by the string OrderID, and an unknown one gives null.
            orders.Add(new OrderDto { OrderID = "202612130000001", UserID = 9, ProductID = 1, Money = 9.9m, CreateDate = DateTime.Now });
            Assert.Equal(9.9m, orders.GetModel("202612130000001").Money);
            Assert.Null(orders.GetModel("202612130000002"));

            var codes = new ExchangeCodeBLL();
            // The _Att pair stores a code and finds it by its text, accepting a null UseTime; an
            // unknown code gives null.
            codes.Add_Att(new ExchangeCodeDto { ExchangeCode = "V123456789", IsHandle = true, UseTime = null, StartTime = DateTime.Now });
            Assert.True(codes.GetInfoByExchangeCode_Att("V123456789").IsHandle);
            Assert.Null(codes.GetInfoByExchangeCode_Att("V000000000"));
        }
    }
}
