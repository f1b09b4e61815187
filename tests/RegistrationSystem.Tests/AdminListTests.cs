/*
 * Checks four admin list pages, for a college's campuses, grades, faculties and majors, through a
 * signed-in browser. Each test hands CheckList the page path, the table, an optional name search
 * box, a sort expression and a delegate that inserts one row through the page's BLL. CheckList
 * seeds twelve rows and reads the first page once. It makes the paging, search and delete
 * postbacks from that first page, so each of them starts from the default newest-first list; only
 * the reversed sort posts from the sorted page. CheckList returns the page after the delete, and
 * the faculty test posts from it again.
 */
using System;
using System.Collections.Generic;
using Commons.BLL;
using Commons.Model;
using Xunit;

namespace RegistrationSystem.Tests
{
    public class AdminListTests : SiteTest
    {
        /// <summary>
        /// Eleven rows 项01..项11 of one college and 别项 of another, then on the list page: ten rows a
        /// page with the newest first, page 2, the college-name and name searches, a sort and its
        /// reverse, and deleting the first row. Returns the page after the delete.
        /// </summary>
        private static WebPage CheckList(Browser browser, string path, string table, string nameBox, string sortExpression, Action<int, string> add)
        {
            // Two colleges, so the college-name search for 别校 has one row to find and eleven to
            // leave out.
            int college = new CollegeBLL().Add(new CollegeDto { Name = "测试大学" });
            int other = new CollegeBLL().Add(new CollegeDto { Name = "别校" });
            for (int i = 1; i <= 11; i++)
            {
                // Names are zero-padded, so 项01..项11 sort as text in numeric order, which the sort
                // checks below rely on.
                add(college, "项" + i.ToString("00"));
            }
            // Added last, 别项 is the newest row: with ten rows a page, page 1 holds 别项 and 项11 down
            // to 项03, and page 2 holds 项02 and 项01, which is what the next four asserts check.
            add(other, "别项");

            WebPage page = browser.Get(path);
            Assert.Contains("共12条", page.Text);
            Assert.Contains("别项", page.Html);
            Assert.DoesNotContain("项02", page.Html);
            // A null button with aspNetPager as event target and 2 as argument posts back as the
            // pager's own link to page 2 would.
            WebPage second = browser.PostBack(page, null, eventTarget: "aspNetPager", eventArgument: "2");
            Assert.Contains("项02", second.Html);
            Assert.DoesNotContain("别项", second.Html);

            WebPage found = browser.PostBack(page, "btnSearch", new Dictionary<string, string> { { "txtCollegeName", "别校" } });
            Assert.Contains("共1条", found.Text);
            Assert.Contains("别项", found.Html);
            if (nameBox != null)
            {
                // 项1 matches 项10 and 项11 but not 项01, so the search gives 共2条; the grade page has
                // no name box and passes null to skip this.
                found = browser.PostBack(page, "btnSearch", new Dictionary<string, string> { { nameBox, "项1" } });
                Assert.Contains("共2条", found.Text);
                Assert.Contains("项10", found.Html);
            }

            // Sort$ with the expression is the grid's sort postback; the first sort is ascending,
            // putting 项01 ahead of 项02.
            WebPage sorted = browser.PostBack(page, null, eventTarget: "gvList", eventArgument: "Sort$" + sortExpression);
            Assert.True(sorted.Html.IndexOf("项01") < sorted.Html.IndexOf("项02"));
            // Sorting again by the same expression, posted from the sorted page, reverses the
            // order, so 项11 comes before 项10.
            WebPage reversed = browser.PostBack(sorted, null, eventTarget: "gvList", eventArgument: "Sort$" + sortExpression);
            Assert.True(reversed.Html.IndexOf("项11") < reversed.Html.IndexOf("项10"));

            // Delete$0 removes the first row of the default newest-first page, leaving 11 of the
            // 12 rows in the table.
            WebPage deleted = browser.PostBack(page, null, eventTarget: "gvList", eventArgument: "Delete$0");
            Assert.Contains("删除成功!", deleted.Text);
            Assert.Equal(11L, Sql("SELECT COUNT(*) FROM " + table));
            return deleted;
        }

        [Fact]
        public void CollegeAreaList()
        {
            CheckList(SignIn(), "/Admin/CollegeBase/CollegeAreaList.aspx", "edu_CollegeArea", "txtName", "CollegeAreaName",
                (c, n) => new CollegeAreaBLL().Add(new CollegeAreaDto { CollegeID = c, CollegeAreaName = n }));
        }

        [Fact]
        public void CollegeGradeList()
        {
            // Any grade rows already present would throw off the 共12条 and 11-row counts, so the
            // table is emptied first.
            Sql("DELETE FROM edu_CollegeGrade");
            CheckList(SignIn(), "/Admin/CollegeBase/CollegeGradeList.aspx", "edu_CollegeGrade", null, "Grade",
                (c, n) => new CollegeGradeBLL().Add(new CollegeGradeDto { CollegeID = c, Grade = n }));
        }

        [Fact]
        public void CollegeFacultyListRefusesToDeleteAFacultyWithMajors()
        {
            Browser browser = SignIn();
            WebPage page = CheckList(browser, "/Admin/CollegeBase/CollegeFacultyList.aspx", "edu_CollegeFaculty", "txtName", "CollegeFacultyName",
                (c, n) => new CollegeFacultyBLL().Add(new CollegeFacultyDto { CollegeID = c, CollegeFacultyName = n }));
            // The faculty with the highest ID is taken as the row now first on the list page and
            // is given a major, so the next Delete$0 on it must be refused.
            var newest = new CollegeFacultyBLL().GetList(1, "", "ID DESC")[0];
            new CollegeMajorBLL().Add(new CollegeMajorDto { CollegeID = newest.CollegeID, CollegeFacultyID = newest.ID, MajorName = "统计" });
            WebPage refused = browser.PostBack(page, null, eventTarget: "gvList", eventArgument: "Delete$0");
            Assert.Contains("该学院下面还有专业信息，不能删除!", refused.Text);
            Assert.NotNull(new CollegeFacultyBLL().GetModel(newest.ID));
        }

        [Fact]
        public void CollegeMajorListSearchesByFaculty()
        {
            // Belongs to college 1, not to CheckList's colleges; only 项03 is given this faculty
            // and the other majors get faculty 0, so the 数学 search below finds exactly one row.
            int faculty = new CollegeFacultyBLL().Add(new CollegeFacultyDto { CollegeID = 1, CollegeFacultyName = "数学学院" });
            Browser browser = SignIn();
            CheckList(browser, "/Admin/CollegeBase/CollegeMajorList.aspx", "edu_CollegeMajor", "txtName", "MajorName",
                (c, n) => new CollegeMajorBLL().Add(new CollegeMajorDto { CollegeID = c, CollegeFacultyID = n == "项03" ? faculty : 0, MajorName = n }));
            // A fresh GET, since the pages CheckList used end in a delete.
            WebPage page = browser.Get("/Admin/CollegeBase/CollegeMajorList.aspx");
            WebPage found = browser.PostBack(page, "btnSearch", new Dictionary<string, string> { { "txtFacultyName", "数学" } });
            Assert.Contains("共1条", found.Text);
            Assert.Contains("项03", found.Html);
        }
    }
}
