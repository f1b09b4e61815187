/*
 * Drives the admin sign-in and account-editing pages end to end through a Browser against the live
 * site, on a schema that SiteTest rebuilds before every test. The first test checks that anonymous
 * requests are redirected, and that bad credentials and a locked account are refused. The theory
 * creates a college-bound account through either edit page and signs in as it to check that its
 * lists keep to its college. It then edits the account to have no college and a different role.
 */
using System.Collections.Generic;
using System.Linq;
using Commons.BLL;
using Commons.Model;
using Xunit;

namespace RegistrationSystem.Tests
{
    public class SignInTests : SiteTest
    {
        [Fact]
        public void SignInRefusesAWrongPasswordAndALockedAccount()
        {
            // A fresh Browser has no session cookie, so the protected list redirects; the URL
            // checked is the final one after the redirect is followed.
            Assert.Contains("/Admin/Login.aspx", new Browser().Get("/Admin/Content/CollegeSchoolList.aspx").Url.AbsolutePath);
            // A wrong password and an unknown login name must both produce the same message, so
            // the reply does not reveal which names exist.
            Assert.Contains("用户名或密码错误", TrySignIn(new Browser(), "admin", "wrong").Text);
            Assert.Contains("用户名或密码错误", TrySignIn(new Browser(), "nobody", "admin888").Text);
            Sql("UPDATE mem_User SET IsLocked = 1 WHERE LoginName = 'admin'");
            Assert.Contains("您的帐号已经被系统禁用", TrySignIn(new Browser(), "admin", "admin888").Text);
            // Restores the flag; the schema is rebuilt before the next test in any case.
            Sql("UPDATE mem_User SET IsLocked = 0 WHERE LoginName = 'admin'");
        }

        /// <summary>AdminEdit and ProductEdit both add and edit an account.</summary>
        [Theory]
        [InlineData("/Admin/Edit/AdminEdit.aspx", "txtUserName")]
        [InlineData("/Admin/Shop/Edit/ProductEdit.aspx", "txtTitle")]
        public void AddsACollegeBoundAdminWhoseListsKeepToItsCollege(string edit, string nameBox)
        {
            int college = new CollegeBLL().Add(new CollegeDto { Name = "乙大学", Status = 1 });
            // One area goes to college 1 and one to the new college, so the area list can show
            // whether it keeps to the signed-in account's college.
            new CollegeAreaBLL().Add(new CollegeAreaDto { CollegeID = 1, CollegeAreaName = "甲校区" });
            new CollegeAreaBLL().Add(new CollegeAreaDto { CollegeID = college, CollegeAreaName = "乙校区" });
            new VolunteerBLL().Add(new VolunteerDto { Name = "甲的人", School = "示范大学", Year = "2026" });
            // The second volunteer's School equals the new college's name, which is what the
            // filtered review list is checked against below.
            new VolunteerBLL().Add(new VolunteerDto { Name = "乙的人", School = "乙大学", Year = "2026" });

            Browser admin = SignIn();
            WebPage page = admin.Get(edit);
            // Keys are control IDs that PostBack maps to full form names; ddlSchool takes the new
            // college's ID to bind the account, and rdRole 1 is the role checked below.
            var fields = new Dictionary<string, string>
            {
                { nameBox, "yi" }, { "txtRealName", "乙管理员" }, { "txtPassWord", "yi123" }, { "txtPhone", "13900000000" },
                { "rdRole", "1" }, { "ddlSchool", college.ToString() }
            };
            Assert.Contains("提交成功！", admin.PostBack(page, "btnSubmit", fields).Html);
            UserDto user = new UserBLL().GetModelByLoginName("yi");
            Assert.Equal(college, user.CollegeId);
            Assert.Equal("乙大学", user.CollegeName);
            Assert.Equal(new[] { 1 }, new RoleBLL().GetUserRoles(user.ID).Select(r => r.ID));

            Browser yi = SignIn("yi", "yi123");
            WebPage areas = yi.Get("/Admin/CollegeBase/CollegeAreaList.aspx");
            Assert.Contains("乙校区", areas.Html);
            Assert.DoesNotContain("甲校区", areas.Html);
            WebPage volunteers = yi.Get("/Admin/Content/VolunteerReviewList.aspx");
            Assert.Contains("乙的人", volunteers.Text);
            Assert.DoesNotContain("甲的人", volunteers.Text);
            EditPageTests.AssertListed(yi, "/Admin/Content/AdminList.aspx", "乙管理员", "/Admin/Edit/AdminEdit.aspx?id=" + user.ID);
            Assert.DoesNotContain("<td>admin</td>", yi.Get("/Admin/Content/AdminList.aspx").Html);
            // For a college-bound account the area edit page renders at least one disabled
            // control.
            Assert.Contains("disabled=\"disabled\"", yi.Get("/Admin/Edit/CollegeAreaEdit.aspx").Html);

            page = admin.Get(edit + "?id=" + user.ID);
            Assert.Contains("value=\"乙管理员\"", page.Html);
            // No password is posted, and the sign-in at the end shows the old one still works;
            // ddlSchool 0 unbinds the college, which the stored CollegeId of 0 confirms.
            fields = new Dictionary<string, string> { { nameBox, "yi" }, { "txtRealName", "新名" }, { "rdRole", "2" }, { "ddlSchool", "0" } };
            Assert.Contains("提交成功！", admin.PostBack(page, "btnSubmit", fields).Html);
            user = new UserBLL().GetModel(user.ID);
            Assert.Equal("新名", user.RealName);
            Assert.Equal(0, user.CollegeId);
            Assert.Equal(new[] { 2 }, new RoleBLL().GetUserRoles(user.ID).Select(r => r.ID));
            SignIn("yi", "yi123");
        }
    }
}
