/*
 * Drives the admin edit pages through a signed-in browser: a test GETs a form, posts it back with
 * Fields naming form controls, and then checks the database through the BLL classes or raw SQL. A
 * successful save is recognized by the submitted alert that redirects to the list page, and a
 * refusal by message text in the page. The campus, faculty and grade tests share AddAndEdit, which
 * adds a row through the form, looks it up by name and renames it. The other tests cover the
 * school-dependent faculty list, rows of another college, file uploads and the registration
 * question boxes, leaning on seeded data such as the school name 示范大学 and college 1's questions.
 */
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
        /// <summary>
        /// Takes control names and values in alternating order; an odd count throws
        /// IndexOutOfRangeException at the last name, and a repeated name keeps its last value.
        /// </summary>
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
            // Matches the exact script, so the list URL must be the one the page redirects to.
            Assert.Contains("alert('提交成功！');location.href='" + list + "'", page.Html);
        }

        /// <summary>The list page shows the row with a link to its edit page.</summary>
        internal static void AssertListed(Browser browser, string list, string text, string editUrl)
        {
            WebPage page = browser.Get(list);
            // Needs the text alone in a cell and the link by its exact href.
            Assert.Contains("<td>" + text + "</td>", page.Html);
            Assert.Contains("href=\"" + editUrl + "\"", page.Html);
        }

        /// <summary>Adds a row of the school's through the form, then opens it by id and renames it.</summary>
        private static void AddAndEdit(string edit, string list, Func<string, int> idOf, Func<int, string> nameOf)
        {
            // A further, active college for the form to pick, so the added row is not tied to
            // college 1.
            int college = new CollegeBLL().Add(new CollegeDto { Name = "乙大学", Status = 1 });
            Browser browser = SignIn();
            WebPage page = browser.Get(edit);
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("ddlSchool", college.ToString(), "txtName", "新名")), list);
            // idOf finds the new row by putting the name into GetList's where text.
            int id = idOf("新名");
            Assert.True(id > 0);

            page = browser.Get(edit + "?id=" + id);
            Assert.Contains("value=\"新名\"", page.Html);
            // On edit a control is rendered disabled, and the rename posts only txtName.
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
            // A faculty of college 1 for the default selection and one of 乙大学 for after the
            // switch.
            new CollegeFacultyBLL().Add(new CollegeFacultyDto { CollegeID = 1, CollegeFacultyName = "甲的学院" });
            int faculty = new CollegeFacultyBLL().Add(new CollegeFacultyDto { CollegeID = college, CollegeFacultyName = "乙的学院" });
            Browser browser = SignIn();
            WebPage page = browser.Get("/Admin/Edit/CollegeMajorEdit.aspx");
            // The new form lists only college 1's faculties.
            Assert.Contains("甲的学院", page.Html);
            Assert.DoesNotContain("乙的学院", page.Html);
            // Posting back with ddlSchool as event target acts as a change of the school dropdown,
            // and the faculty list is rebuilt for 乙大学.
            page = browser.PostBack(page, null, Fields("ddlSchool", college.ToString()), eventTarget: "ddlSchool");
            Assert.Contains("乙的学院", page.Html);
            Assert.DoesNotContain("甲的学院", page.Html);

            var list = "/Admin/CollegeBase/CollegeMajorList.aspx";
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("ddlSchool", college.ToString(), "ddlFaculty", faculty.ToString(), "txtName", "统计")), list);
            CollegeMajorDto major = new CollegeMajorBLL().GetList(null, "MajorName='统计'", "")[0];
            Assert.Equal(faculty, major.CollegeFacultyID);
            Assert.Equal(college, major.CollegeID);

            // Opening the saved major lists its own school's faculties again.
            page = browser.Get("/Admin/Edit/CollegeMajorEdit.aspx?id=" + major.ID);
            Assert.Contains("乙的学院", page.Html);
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("ddlFaculty", faculty.ToString(), "txtName", "概率")), list);
            Assert.Equal("概率", new CollegeMajorBLL().GetModel(major.ID).MajorName);
        }

        /// <summary>An admin tied to a college neither opens nor saves another college's campus, faculty, grade or major.</summary>
        [Fact]
        public void CollegeBoundAdminKeepsOffAnotherCollegesRows()
        {
            // Each tuple is the edit page name, the ID of a row of college 1, and the table to
            // search for the rename.
            var rows = new[]
            {
                Tuple.Create("CollegeAreaEdit", new CollegeAreaBLL().Add(new CollegeAreaDto { CollegeID = 1, CollegeAreaName = "甲名" }), "edu_CollegeArea"),
                Tuple.Create("CollegeFacultyEdit", new CollegeFacultyBLL().Add(new CollegeFacultyDto { CollegeID = 1, CollegeFacultyName = "甲名" }), "edu_CollegeFaculty"),
                Tuple.Create("CollegeGradeEdit", new CollegeGradeBLL().Add(new CollegeGradeDto { CollegeID = 1, Grade = "甲名" }), "edu_CollegeGrade"),
                Tuple.Create("CollegeMajorEdit", new CollegeMajorBLL().Add(new CollegeMajorDto { CollegeID = 1, MajorName = "甲名" }), "edu_CollegeMajor")
            };
            // Browser for an admin bound to the new 乙大学.
            Browser yi = CollegeAdmin(new CollegeBLL().Add(new CollegeDto { Name = "乙大学", Status = 1 }), "乙大学");
            foreach (var row in rows)
            {
                WebPage page = yi.Get("/Admin/Edit/" + row.Item1 + ".aspx?id=" + row.Item2);
                Assert.DoesNotContain("甲名", page.Html);
                Assert.Contains("提交失败!", yi.PostBack(page, "btnSubmit", Fields("txtName", "改名")).Text);
                // t::text is PostgreSQL's text of the whole row, so LIKE finds 改名 in any column;
                // zero matches means nothing was saved.
                Assert.Equal(0L, Sql("SELECT COUNT(*) FROM " + row.Item3 + " t WHERE t::text LIKE '%改名%'"));
            }
        }

        [Fact]
        public void SchoolEditRefusesADuplicateAndUploadsThenDeletesALogo()
        {
            Browser browser = SignIn();
            var list = "/Admin/Content/CollegeSchoolList.aspx";
            WebPage page = browser.Get("/Admin/Edit/CollegeSchoolEdit.aspx");
            // 示范大学 already exists, so adding it is refused.
            Assert.Contains("该学校存在!", browser.PostBack(page, "btnSubmit", Fields("txtName", "示范大学")).Text);

            // A PNG from the repository is the upload, so the served file can be compared byte for
            // byte.
            byte[] png = System.IO.File.ReadAllBytes(System.IO.Path.Combine(DatabaseTest.RepoRoot, "src", "Upload", "img", "success_img.png"));
            // Maps the file control to the file name and the content sent.
            var files = new Dictionary<string, Tuple<string, byte[]>> { { "fileLogo", Tuple.Create("logo.png", png) } };
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("txtName", "新大学", "txtWeiXin", "gzh", "rdStatus", "1"), files: files), list);
            CollegeDto college = new CollegeBLL().GetList(null, "Name='新大学'", "")[0];
            Assert.Equal("gzh", college.WeiXin);
            Assert.EndsWith(".png", college.Logo);
            // Saving a new school also gives it five grades and four registration questions.
            Assert.Equal(5, new CollegeGradeBLL().GetList(null, "CollegeID='" + college.ID + "'", "").Count);
            Assert.Equal(4, new CollegeRegisterQuestionBLL().GetList(null, "CollegeID='" + college.ID + "'", "ID ASC").Count);

            page = browser.Get("/Admin/Edit/CollegeSchoolEdit.aspx?id=" + college.ID);
            // Logo holds only the file name; the page and the server use it under
            // /Upload/img/Logo/.
            string logo = "/Upload/img/Logo/" + college.Logo;
            Assert.Contains(logo, page.Html);
            Assert.Equal(png, browser.Get(logo).Body);
            // Renaming an existing school to another school's name is refused as well.
            Assert.Contains("该学校存在!", browser.PostBack(page, "btnSubmit", Fields("txtName", "示范大学")).Text);
            // A save without a file keeps the stored logo.
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("txtName", "新大学", "txtWeiXin", "新号", "rdStatus", "0")), list);
            Assert.Equal("新号", new CollegeBLL().GetModel(college.ID).WeiXin);
            Assert.Equal(college.Logo, new CollegeBLL().GetModel(college.ID).Logo);

            // btnLogo clears the field to an empty string and removes the file; college.Logo still
            // holds the old name for the file check.
            Assert.Contains("删除成功!", browser.PostBack(page, "btnLogo").Text);
            Assert.Equal("", new CollegeBLL().GetModel(college.ID).Logo);
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(DatabaseTest.RepoRoot, "src", "Upload", "img", "Logo", college.Logo)));
        }

        [Fact]
        public void RegistrationInfoAddsUpToEightQuestionsAndSaves()
        {
            Browser browser = SignIn();
            WebPage page = browser.Get("/Admin/Edit/CollegeSchoolResInfo.aspx?id=1");
            // College 1 starts with seeded questions, one of them 骨干工作构想.
            Assert.Contains("value=\"骨干工作构想\"", page.Html);
            // A box's typed text stays when a box is added.
            for (int i = 0; i < 4; i++)
            {
                // Each add posts the edited text in the first box; four adds take the form from
                // ctl00..ctl03 to eight boxes, ctl00..ctl07.
                page = browser.PostBack(page, "btnAddQuestion", Fields("rt_List$ctl00$txtQues", "改过的简介"));
            }
            Assert.Contains("value=\"改过的简介\"", page.Html);
            Assert.Contains("rt_List$ctl07$txtQues", page.Html);
            // A ninth box is refused with the alert.
            Assert.Contains("alert('问题不能超过8个');", browser.PostBack(page, "btnAddQuestion").Html);
            // The delete button of box ctl07, posted as the event target, removes that box, and an
            // add then works again.
            WebPage fewer = browser.PostBack(page, null, eventTarget: "rt_List$ctl07$btnDelete");
            Assert.DoesNotContain("rt_List$ctl07$txtQues", fewer.Html);
            WebPage again = browser.PostBack(fewer, "btnAddQuestion");
            Assert.DoesNotContain("问题不能超过8个", again.Html);
            Assert.Contains("rt_List$ctl07$txtQues", again.Html);

            // Another school's page opened meanwhile does not take this save.
            int other = new CollegeBLL().Add(new CollegeDto { Name = "乙大学" });
            new CollegeRegisterQuestionBLL().Add(new CollegeRegisterQuestionDto { CollegeID = other, Question = "乙的问题" });
            SignIn().Get("/Admin/Edit/CollegeSchoolResInfo.aspx?id=" + other);
            // Empty boxes ctl02 and ctl03 are not saved, so three questions remain in box order;
            // rdPhone 0 is stored as Phone 0.
            var fields = Fields("rdPhone", "0", "rdName", "1", "rdStatus", "1",
                "rt_List$ctl00$txtQues", "个人简介", "rt_List$ctl01$txtQues", "志愿服务经历",
                "rt_List$ctl02$txtQues", "", "rt_List$ctl03$txtQues", "", "rt_List$ctl04$txtQues", "新问题");
            AssertSubmitted(browser.PostBack(page, "btnSubmit", fields), "/Admin/Content/CollegeSchoolList.aspx");
            Assert.Equal(new[] { "个人简介", "志愿服务经历", "新问题" },
                new CollegeRegisterQuestionBLL().GetList(null, "CollegeID='1'", "ID ASC").Select(q => q.Question));
            Assert.Equal(0, new CollegeRegisterInfoBLL().GetModelByCollegeId(1).Phone);
            Assert.Equal("乙的问题", new CollegeRegisterQuestionBLL().GetList(null, "CollegeID='" + other + "'", "ID ASC").Single().Question);
        }

        [Fact]
        public void HighSchoolEditRefusesADuplicate()
        {
            Browser browser = SignIn();
            WebPage page = browser.Get("/Admin/Edit/HighSchoolEdit.aspx");
            var school = Fields("txtProvince", "四川", "txtCity", "成都", "txtArea", "武侯", "txtName", "一中");
            AssertSubmitted(browser.PostBack(page, "btnSubmit", school), "/Admin/Content/HighSchoolList.aspx");
            // Posting the same school again from the blank form is refused.
            Assert.Contains("该学校存在!", browser.PostBack(page, "btnSubmit", school).Text);

            int id = new HighSchoolBLL().GetList(null, "SchoolName='一中'", "")[0].ID;
            page = browser.Get("/Admin/Edit/HighSchoolEdit.aspx?id=" + id);
            Assert.Contains("value=\"武侯\"", page.Html);
            // The same fields with a new name, posted from the edit page, update that row.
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
            // Status is not posted, yet the saved material has Status 1.
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("txtTitle", "报考指南", "ddlCollege", "1", "txtRemarks", "备注"), files: files), "/Admin/Shop/MaterialList.aspx");
            MaterialDto material = new MaterialBLL().GetList(null, "Title='报考指南'", "")[0];
            Assert.Equal(1, material.Status);

            page = browser.Get("/Admin/Shop/Edit/MaterialEdit.aspx?id=" + material.ID);
            // PathUrl is the stored file name, served under /Upload/file/Material/.
            string href = "/Upload/file/Material/" + material.PathUrl;
            Assert.Contains("href='" + href + "'", page.Html);
            Assert.Equal(data, browser.Get(href).Body);
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("txtTitle", "新指南", "ddlCollege", "1")), "/Admin/Shop/MaterialList.aspx");
            // An edit without a file keeps PathUrl.
            Assert.Equal(material.PathUrl, new MaterialBLL().GetModel(material.ID).PathUrl);
            Assert.Equal("新指南", new MaterialBLL().GetModel(material.ID).Title);
            AssertListed(browser, "/Admin/Shop/MaterialList.aspx", "新指南", "/Admin/Shop/Edit/MaterialEdit.aspx?id=" + material.ID);

            // A page the server would run is not kept.
            files = new Dictionary<string, Tuple<string, byte[]>> { { "fileMaterial", Tuple.Create("run.aspx", Encoding.UTF8.GetBytes("<%= 1 + 1 %>")) } };
            page = browser.Get("/Admin/Shop/Edit/MaterialEdit.aspx");
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("txtTitle", "脚本", "ddlCollege", "1"), files: files), "/Admin/Shop/MaterialList.aspx");
            // The save still succeeds, with PathUrl left empty.
            Assert.Equal("", new MaterialBLL().GetList(null, "Title='脚本'", "")[0].PathUrl);

            // A material of a school no longer active opens and keeps its school.
            Sql("UPDATE edu_College SET Status = 0 WHERE ID = 1");
            page = browser.Get("/Admin/Shop/Edit/MaterialEdit.aspx?id=" + material.ID);
            AssertSubmitted(browser.PostBack(page, "btnSubmit", Fields("txtTitle", "旧校的指南", "ddlCollege", "1")), "/Admin/Shop/MaterialList.aspx");
            Assert.Equal(1, new MaterialBLL().GetModel(material.ID).CollegeID);
        }
    }
}
