using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Commons.BLL;
using Commons.Model;
using Xunit;

namespace RegistrationSystem.Tests
{
    public class EditPageTests : SiteTest
    {
        private static Dictionary<string, string> Fields(params string[] pairs)
        {
            var fields = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                fields[pairs[i]] = pairs[i + 1];
            }
            return fields;
        }

        /// <summary>The page answers with the "submitted" box and goes on to the list.</summary>
        private static void AssertSubmitted(WebPage page, string list)
        {
            Assert.Contains("alert('提交成功！');location.href='" + list + "'", page.Html);
        }

        /// <summary>The list page shows the row with a link to its edit page.</summary>
        internal static void AssertListed(Browser browser, string list, string text, string editUrl)
        {
            WebPage page = browser.Get(list);
            Assert.Contains("<td>" + text + "</td>", page.Html);
            Assert.Contains("href=\"" + editUrl + "\"", page.Html);
        }

        /// <summary>Adds a row of the school's through the form, then opens it by id and renames it.</summary>
        private static void AddAndEdit(string edit, string list, Func<string, int> idOf, Func<int, string> nameOf)
        {
            int college = new CollegeBLL().Add(new CollegeDto { Name = "乙大学", Status = 1 });
            Browser browser = SignIn();
            WebPage page = browser.Get(edit);
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("ddlSchool", college.ToString(), "txtName", "新名")), list);
            int id = idOf("新名");
            Assert.True(id > 0);

            page = browser.Get(edit + "?id=" + id);
            Assert.Contains("value=\"新名\"", page.Html);
            Assert.Contains("disabled=\"disabled\"", page.Html);
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("txtName", "改名")), list);
            Assert.Equal("改名", nameOf(id));
        }

        [Fact]
        public void CollegeAreaEditAddsAndEdits()
        {
            AddAndEdit("/Admin/Edit/CollegeAreaEdit.aspx", "/Admin/CollegeBase/CollegeAreaList.aspx",
                n => new CollegeAreaBLL().GetList(null, "CollegeAreaName='" + n + "'", "")[0].ID, id => new CollegeAreaBLL().GetModel(id).CollegeAreaName);
        }

        [Fact]
        public void CollegeFacultyEditAddsAndEdits()
        {
            AddAndEdit("/Admin/Edit/CollegeFacultyEdit.aspx", "/Admin/CollegeBase/CollegeFacultyList.aspx",
                n => new CollegeFacultyBLL().GetList(null, "CollegeFacultyName='" + n + "'", "")[0].ID, id => new CollegeFacultyBLL().GetModel(id).CollegeFacultyName);
        }

        [Fact]
        public void CollegeGradeEditAddsAndEdits()
        {
            AddAndEdit("/Admin/Edit/CollegeGradeEdit.aspx", "/Admin/CollegeBase/CollegeGradeList.aspx",
                n => new CollegeGradeBLL().GetList(null, "Grade='" + n + "'", "")[0].ID, id => new CollegeGradeBLL().GetModel(id).Grade);
        }

        [Fact]
        public void CollegeMajorEditFacultyListFollowsTheSchool()
        {
            int college = new CollegeBLL().Add(new CollegeDto { Name = "乙大学" });
            new CollegeFacultyBLL().Add(new CollegeFacultyDto { CollegeID = 1, CollegeFacultyName = "甲的学院" });
            int faculty = new CollegeFacultyBLL().Add(new CollegeFacultyDto { CollegeID = college, CollegeFacultyName = "乙的学院" });
            Browser browser = SignIn();
            WebPage page = browser.Get("/Admin/Edit/CollegeMajorEdit.aspx");
            Assert.Contains("甲的学院", page.Html);
            Assert.DoesNotContain("乙的学院", page.Html);
            page = browser.PostBack(page, null, Fields("ddlSchool", college.ToString()), eventTarget: "ddlSchool");
            Assert.Contains("乙的学院", page.Html);
            Assert.DoesNotContain("甲的学院", page.Html);

            var list = "/Admin/CollegeBase/CollegeMajorList.aspx";
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("ddlSchool", college.ToString(), "ddlFaculty", faculty.ToString(), "txtName", "统计")), list);
            CollegeMajorDto major = new CollegeMajorBLL().GetList(null, "MajorName='统计'", "")[0];
            Assert.Equal(faculty, major.CollegeFacultyID);
            Assert.Equal(college, major.CollegeID);

            page = browser.Get("/Admin/Edit/CollegeMajorEdit.aspx?id=" + major.ID);
            Assert.Contains("乙的学院", page.Html);
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("ddlFaculty", faculty.ToString(), "txtName", "概率")), list);
            Assert.Equal("概率", new CollegeMajorBLL().GetModel(major.ID).MajorName);
        }

        [Fact]
        public void SchoolEditRefusesADuplicateAndUploadsThenDeletesALogo()
        {
            Browser browser = SignIn();
            var list = "/Admin/Content/CollegeSchoolList.aspx";
            WebPage page = browser.Get("/Admin/Edit/CollegeSchoolEdit.aspx");
            Assert.Contains("该学校存在!", browser.PostBack(page, "btnSubmit", Fields("txtName", "示范大学")).Text);

            byte[] png = System.IO.File.ReadAllBytes(System.IO.Path.Combine(DatabaseTest.RepoRoot, "src", "Upload", "img", "success_img.png"));
            var files = new Dictionary<string, Tuple<string, byte[]>> { { "fileLogo", Tuple.Create("logo.png", png) } };
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("txtName", "新大学", "txtWeiXin", "gzh", "rdStatus", "1"), files: files), list);
            CollegeDto college = new CollegeBLL().GetList(null, "Name='新大学'", "")[0];
            Assert.Equal("gzh", college.WeiXin);
            Assert.EndsWith(".png", college.Logo);
            Assert.Equal(5, new CollegeGradeBLL().GetList(null, "CollegeID='" + college.ID + "'", "").Count);
            Assert.Equal(4, new CollegeRegisterQuestionBLL().GetList(null, "CollegeID='" + college.ID + "'", "ID ASC").Count);

            page = browser.Get("/Admin/Edit/CollegeSchoolEdit.aspx?id=" + college.ID);
            string logo = "/Upload/img/Logo/" + college.Logo;
            Assert.Contains(logo, page.Html);
            Assert.Equal(png, browser.Get(logo).Body);
            Assert.Contains("该学校存在!", browser.PostBack(page, "btnSubmit", Fields("txtName", "示范大学")).Text);
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("txtName", "新大学", "txtWeiXin", "新号", "rdStatus", "0")), list);
            Assert.Equal("新号", new CollegeBLL().GetModel(college.ID).WeiXin);
            Assert.Equal(college.Logo, new CollegeBLL().GetModel(college.ID).Logo);

            Assert.Contains("删除成功!", browser.PostBack(page, "btnLogo").Text);
            Assert.Equal("", new CollegeBLL().GetModel(college.ID).Logo);
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(DatabaseTest.RepoRoot, "src", "Upload", "img", "Logo", college.Logo)));
        }

        [Fact]
        public void RegistrationInfoAddsUpToEightQuestionsAndSaves()
        {
            Browser browser = SignIn();
            WebPage page = browser.Get("/Admin/Edit/CollegeSchoolResInfo.aspx?id=1");
            Assert.Contains("value=\"骨干工作构想\"", page.Html);
            for (int i = 0; i < 4; i++)
            {
                page = browser.PostBack(page, "btnAddQuestion");
            }
            Assert.Contains("rt_List$ctl07$txtQues", page.Html);
            Assert.Contains("alert('问题不能超过8个');", browser.PostBack(page, "btnAddQuestion").Html);
            WebPage fewer = browser.PostBack(page, null, eventTarget: "rt_List$ctl07$btnDelete");
            Assert.DoesNotContain("rt_List$ctl07$txtQues", fewer.Html);
            WebPage again = browser.PostBack(fewer, "btnAddQuestion");
            Assert.DoesNotContain("问题不能超过8个", again.Html);
            Assert.Contains("rt_List$ctl07$txtQues", again.Html);

            var fields = Fields("rdPhone", "0", "rdName", "1", "rdStatus", "1",
                "rt_List$ctl00$txtQues", "个人简介", "rt_List$ctl01$txtQues", "志愿服务经历",
                "rt_List$ctl02$txtQues", "", "rt_List$ctl03$txtQues", "", "rt_List$ctl04$txtQues", "新问题");
            AssertSubmitted(browser.PostBack(page, "btnSubmit", fields), "/Admin/Content/CollegeSchoolList.aspx");
            Assert.Equal(new[] { "个人简介", "志愿服务经历", "新问题" },
                new CollegeRegisterQuestionBLL().GetList(null, "CollegeID='1'", "ID ASC").Select(q => q.Question));
            Assert.Equal(0, new CollegeRegisterInfoBLL().GetModelByCollegeId(1).Phone);
        }

        [Fact]
        public void HighSchoolEditRefusesADuplicate()
        {
            Browser browser = SignIn();
            WebPage page = browser.Get("/Admin/Edit/HighSchoolEdit.aspx");
            var school = Fields("txtProvince", "四川", "txtCity", "成都", "txtArea", "武侯", "txtName", "一中");
            AssertSubmitted(browser.PostBack(page, "btnSubmit", school), "/Admin/Content/HighSchoolList.aspx");
            Assert.Contains("该学校存在!", browser.PostBack(page, "btnSubmit", school).Text);

            int id = new HighSchoolBLL().GetList(null, "SchoolName='一中'", "")[0].ID;
            page = browser.Get("/Admin/Edit/HighSchoolEdit.aspx?id=" + id);
            Assert.Contains("value=\"武侯\"", page.Html);
            school["txtName"] = "二中";
            AssertSubmitted(browser.PostBack(page, "btnSubmit", school), "/Admin/Content/HighSchoolList.aspx");
            Assert.Equal("二中", new HighSchoolBLL().GetModel(id).SchoolName);
            AssertListed(browser, "/Admin/Content/HighSchoolList.aspx", "二中", "/Admin/Edit/HighSchoolEdit.aspx?id=" + id);
        }

        [Fact]
        public void MaterialEditSavesTheFile()
        {
            Browser browser = SignIn();
            WebPage page = browser.Get("/Admin/Shop/Edit/MaterialEdit.aspx");
            byte[] data = Encoding.UTF8.GetBytes("资料内容");
            var files = new Dictionary<string, Tuple<string, byte[]>> { { "fileMaterial", Tuple.Create("guide.pdf", data) } };
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("txtTitle", "报考指南", "ddlCollege", "1", "txtRemarks", "备注"), files: files), "/Admin/Shop/MaterialList.aspx");
            MaterialDto material = new MaterialBLL().GetList(null, "Title='报考指南'", "")[0];
            Assert.Equal(1, material.Status);

            page = browser.Get("/Admin/Shop/Edit/MaterialEdit.aspx?id=" + material.ID);
            string href = "/Upload/file/Material/" + material.PathUrl;
            Assert.Contains("href='" + href + "'", page.Html);
            Assert.Equal(data, browser.Get(href).Body);
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("txtTitle", "新指南", "ddlCollege", "1")), "/Admin/Shop/MaterialList.aspx");
            Assert.Equal(material.PathUrl, new MaterialBLL().GetModel(material.ID).PathUrl);
            Assert.Equal("新指南", new MaterialBLL().GetModel(material.ID).Title);
            AssertListed(browser, "/Admin/Shop/MaterialList.aspx", "新指南", "/Admin/Shop/Edit/MaterialEdit.aspx?id=" + material.ID);
        }
    }
}
