/*
 * Checks the volunteer review and result pages against the live site. Helpers insert volunteers
 * and answers through the BLL classes. Item finds the repeater row that shows a volunteer, so a
 * test can tick its checkboxes or fire its delete link by full control name. The tests cover
 * search, bulk approve and reject, deletion, per-college filtering of questions and answers while
 * two admins work at once, and the Excel exports, which are parsed back with NPOI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Commons.BLL;
using Commons.Model;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace RegistrationSystem.Tests
{
    /// <summary>Volunteers of the configured college (示范大学) and year (2026).</summary>
    public class VolunteerPageTests : SiteTest
    {
        private static int Volunteer(string name, int status, int isCaptain = 0, string year = "2026")
        {
            // Returns the new row's ID; the phone number ends in the status digit, e.g. status 1
            // gives 13800000001.
            return new VolunteerBLL().Add(new VolunteerDto
            {
                Name = name, Phone = "1380000000" + status, School = "示范大学", Year = year, Status = status,
                IsCaptain = isCaptain, CollegeArea = "东校区", HighSchool = "一中", CreateDate = DateTime.Now, UpdateDate = DateTime.Now
            });
        }

        private static void Answer(int volunteer, string answer)
        {
            // Uses the first question of college 1 by ascending ID, so the answer appears under
            // that college's question.
            var question = new CollegeRegisterQuestionBLL().GetList(null, "CollegeID='1'", "ID ASC")[0];
            new VolunteerQuestionBLL().Add(new VolunteerQuestionDto { VolunteerID = volunteer, QuestionID = question.ID, Question = question.Question, Answer = answer });
        }

        /// <summary>The repeater item (rpList$ctlNN) that shows the volunteer.</summary>
        private static string Item(WebPage page, int volunteer)
        {
            // Takes the hidden hidID whose value is the volunteer's ID and returns the name
            // segment just before it: 'rpList$ctl02$hidID' splits and reverses to hidID, ctl02,
            // rpList, and yields ctl02. Single fails if no row, or more than one row, shows that
            // ID.
            return page.HiddenFields().Single(f => f.Key.EndsWith("$hidID") && f.Value == volunteer.ToString()).Key.Split('$').Reverse().Skip(1).First();
        }

        [Fact]
        public void ReviewApprovesAndRejectsCheckedRowsAndDeletes()
        {
            int a = Volunteer("张三", 0), b = Volunteer("李四", 1), c = Volunteer("王五", 0);
            Volunteer("去年", 1, year: "2025");
            Answer(a, "我的简介");
            Browser browser = SignIn();
            WebPage page = browser.Get("/Admin/Content/VolunteerReviewList.aspx");
            Assert.Contains("个人简介", page.Text);
            Assert.Contains("我的简介", page.Text);
            // The list keeps to the configured year, so the 2025 volunteer appears only when
            // searched for.
            Assert.DoesNotContain("去年", page.Text);

            // Both searches post back the unsearched page, so each filter applies on its own.
            WebPage found = browser.PostBack(page, "btnSearch", new Dictionary<string, string> { { "ddlFilterType", "Name" }, { "txtFilterValue", "张" } });
            Assert.Contains("张三", found.Text);
            Assert.DoesNotContain("李四", found.Text);
            found = browser.PostBack(page, "btnSearch", new Dictionary<string, string> { { "ddlFilterType", "Year" }, { "txtFilterValue", "2025" } });
            Assert.Contains("去年", found.Text);
            Assert.DoesNotContain("张三", found.Text);

            Assert.Contains("请先选择要操作的记录", browser.PostBack(page, "btnSubmit").Text);
            // a and b are selected but only a has its active box ticked, so a becomes status 1 and
            // b drops from 1 to 0; the unselected c keeps 0.
            var fields = new Dictionary<string, string>
            {
                { "rpList$" + Item(page, a) + "$ckSelItem", "on" }, { "rpList$" + Item(page, a) + "$chkIsActive", "on" },
                { "rpList$" + Item(page, b) + "$ckSelItem", "on" }
            };
            WebPage submitted = browser.PostBack(page, "btnSubmit", fields);
            Assert.Contains("提交成功", submitted.Text);
            var volunteers = new VolunteerBLL();
            Assert.Equal(1, volunteers.GetModel(a).Status);
            Assert.Equal(0, volunteers.GetModel(b).Status);
            Assert.Equal(0, volunteers.GetModel(c).Status);

            // Item is looked up on the submitted page, because row indices there need not match
            // the first page. The review page deletes the row outright, so GetModel then returns
            // null.
            WebPage deleted = browser.PostBack(submitted, null, eventTarget: "rpList$" + Item(submitted, c) + "$btnDelete");
            Assert.Contains("删除成功!", deleted.Text);
            Assert.Null(volunteers.GetModel(c));
        }

        /// <summary>Admins of two colleges use the pages at once: each sees and exports its own college's questions and answers.</summary>
        [Fact]
        public void AnswersAndExportFollowEachAdminsCollege()
        {
            int college = new CollegeBLL().Add(new CollegeDto { Name = "乙大学", Status = 1 });
            int question = new CollegeRegisterQuestionBLL().Add(new CollegeRegisterQuestionDto { CollegeID = college, Question = "乙的问题" });
            int a = Volunteer("甲的人", 1);
            Answer(a, "甲答");
            new VolunteerQuestionBLL().Add(new VolunteerQuestionDto { VolunteerID = a, QuestionID = question, Answer = "乙答" });
            int b = new VolunteerBLL().Add(new VolunteerDto { Name = "乙的人", School = "乙大学", Year = "2026", Status = 1 });
            new VolunteerQuestionBLL().Add(new VolunteerQuestionDto { VolunteerID = b, QuestionID = question, Answer = "乙的人答" });
            // CollegeAdmin inserts an account bound to the new college, so the two sessions should
            // see different questions.
            Browser admin = SignIn(), yi = CollegeAdmin(college, "乙大学");
            foreach (string list in new[] { "/Admin/Content/VolunteerReviewList.aspx", "/Admin/Content/VolunteerResultList.aspx" })
            {
                WebPage page = admin.Get(list);
                // yi loads the page between admin's load and postback, so the admin's postback
                // shows whether it picks up yi's college's questions.
                yi.Get(list);
                WebPage again = admin.PostBack(page, "btnSearch");
                Assert.Contains("甲答", again.Text);
                Assert.DoesNotContain("乙答", again.Text);
            }

            ISheet sheet = Sheet(yi.PostBack(yi.Get("/Admin/Content/VolunteerResultList.aspx"), "btnSubmit"));
            // In yi's export, column 19 is headed with its own college's question and holds b's
            // answer.
            Assert.Equal("乙的问题", sheet.GetRow(0).GetCell(19).StringCellValue);
            Assert.Equal("乙的人答", sheet.GetRow(1).GetCell(19).StringCellValue);
        }

        private static ISheet Sheet(WebPage export)
        {
            Assert.Equal("application/vnd.ms-excel", export.ContentType);
            // The body is read as a binary .xls workbook, whose first sheet holds the rows.
            return new HSSFWorkbook(new MemoryStream(export.Body)).GetSheetAt(0);
        }

        [Fact]
        public void ResultExportsAllRowsAndCaptainsAndRemoves()
        {
            int captain = Volunteer("队长甲", 1, isCaptain: 1), member = Volunteer("队员乙", 1);
            Volunteer("待审丙", 0);
            Answer(captain, "队长的简介");
            Browser browser = SignIn();
            WebPage page = browser.Get("/Admin/Content/VolunteerResultList.aspx");
            Assert.Contains("队长甲", page.Text);
            Assert.Contains("队员乙", page.Text);
            Assert.DoesNotContain("待审丙", page.Text);

            ISheet all = Sheet(browser.PostBack(page, "btnSubmit"));
            Assert.Equal("年份", all.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("个人简介", all.GetRow(0).GetCell(19).StringCellValue);
            // LastRowNum is zero-based: 2 means a header and two rows, so the pending volunteer is
            // left out.
            Assert.Equal(2, all.LastRowNum);
            // Column 6 holds the name; the captain's row is found by it because row order is not
            // asserted here.
            var captainRow = Enumerable.Range(1, 2).Select(r => all.GetRow(r)).Single(r => r.GetCell(6).StringCellValue == "队长甲");
            Assert.Equal("队长的简介", captainRow.GetCell(19).StringCellValue);
            Assert.Equal("否", captainRow.GetCell(17).StringCellValue);

            ISheet captains = Sheet(browser.PostBack(page, "btnImport"));
            // btnImport exports only the captain: one header row and one data row.
            Assert.Equal(1, captains.LastRowNum);
            Assert.Equal("队长甲", captains.GetRow(1).GetCell(6).StringCellValue);

            // Rows are newest first, so the member is the first item.
            WebPage removed = browser.PostBack(page, null, eventTarget: "rpList$ctl00$btnDelete");
            Assert.Contains("删除成功!", removed.Text);
            Assert.DoesNotContain("队员乙", removed.Text);
            // Unlike the review page, removal here keeps the row and sets its status back to 0.
            Assert.Equal(0, new VolunteerBLL().GetModel(member).Status);
        }
    }
}
