/*
 * Drives the admin college list page through the Browser helper. A signed-in browser loads the
 * page, then sends postbacks for paging, search, sorting, deletion and Excel import. Each result
 * is checked both in the returned page and in the rows read back through the business-layer
 * classes. Workbooks are built in memory with NPOI, as .xlsx or .xls, and uploaded as the
 * uploadFile field of a btnImport postback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Commons.BLL;
using Commons.Model;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace RegistrationSystem.Tests
{
    public class SchoolListTests : SiteTest
    {
        private const string List = "/Admin/Content/CollegeSchoolList.aspx";

        [Fact]
        public void SearchSortPageAndDelete()
        {
            // Eleven names, 校01 to 校11, are added, yet the page shows 12 in total, so one college
            // is already present.
            for (int i = 1; i <= 11; i++)
            {
                new CollegeBLL().Add(new CollegeDto { Name = "校" + i.ToString("00"), CreateDate = DateTime.Now, UpdateDate = DateTime.Now });
            }
            Browser browser = SignIn();
            WebPage page = browser.Get(List);
            Assert.Contains("共12条", page.Text);
            // 校01 is not on the first page, but it appears once the pager's postback asks for page
            // 2.
            Assert.DoesNotContain("校01", page.Html);
            Assert.Contains("校01", browser.PostBack(page, null, eventTarget: "aspNetPager", eventArgument: "2").Html);

            // Searching for 校1 leaves only 校10 and 校11.
            WebPage found = browser.PostBack(page, "btnSearch", new Dictionary<string, string> { { "txtName", "校1" } });
            Assert.Contains("共2条", found.Text);
            // Sorting by Name twice flips the order, ascending first and then descending.
            WebPage sorted = browser.PostBack(found, null, eventTarget: "gvList", eventArgument: "Sort$Name");
            Assert.True(sorted.Html.IndexOf("校10") < sorted.Html.IndexOf("校11"));
            WebPage reversed = browser.PostBack(sorted, null, eventTarget: "gvList", eventArgument: "Sort$Name");
            Assert.True(reversed.Html.IndexOf("校11") < reversed.Html.IndexOf("校10"));

            // Delete$0 removes the first row of the descending list, which is 校11.
            WebPage deleted = browser.PostBack(reversed, null, eventTarget: "gvList", eventArgument: "Delete$0");
            Assert.Contains("删除成功!", deleted.Text);
            Assert.Empty(new CollegeBLL().GetList(null, "Name='校11'", ""));
        }

        /// <summary>
        /// Writes each row as string cells on Sheet1 of the given workbook and returns the file's
        /// bytes. The first row passed is the header.
        /// </summary>
        private static byte[] Workbook(IWorkbook workbook, params string[][] rows)
        {
            ISheet sheet = workbook.CreateSheet("Sheet1");
            for (int r = 0; r < rows.Length; r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    row.CreateCell(c).SetCellValue(rows[r][c]);
                }
            }
            var stream = new MemoryStream();
            workbook.Write(stream);
            return stream.ToArray();
        }

        private static WebPage Import(Browser browser, string fileName, byte[] data)
        {
            // A fresh GET supplies the page whose form the import postback is built from.
            WebPage page = browser.Get(List);
            return browser.PostBack(page, "btnImport", files: new Dictionary<string, Tuple<string, byte[]>> { { "uploadFile", Tuple.Create(fileName, data) } });
        }

        [Fact]
        public void ImportsSchoolsFacultiesAndMajorsFromExcel()
        {
            string[] header = { "学校名称", "校区", "院系", "专业" };
            Browser browser = SignIn();
            // Of the three data rows, the last has no school name and is not imported, so the page
            // reports 3 rows with 2 imported.
            byte[] xlsx = Workbook(new XSSFWorkbook(), header,
                new[] { "新大学", "东校区", "数学学院", "统计" },
                new[] { "新大学", "", "数学学院", "概率" },
                new[] { "", "", "文学院", "汉语言" });
            Assert.Contains("总共3行，成功导入2行", Import(browser, "schools.xlsx", xlsx).Text);

            CollegeDto college = new CollegeBLL().GetList(null, "Name='新大学'", "")[0];
            // A new school also receives defaults: five grades, four register questions and a
            // register info record. It also gets one area, one faculty and the two majors.
            Assert.Equal(5, new CollegeGradeBLL().GetList(null, "CollegeID='" + college.ID + "'", "").Count);
            Assert.Equal(4, new CollegeRegisterQuestionBLL().GetList(null, "CollegeID='" + college.ID + "'", "ID ASC").Count);
            Assert.NotNull(new CollegeRegisterInfoBLL().GetModelByCollegeId(college.ID));
            Assert.Single(new CollegeAreaBLL().GetList(null, "CollegeID='" + college.ID + "'", ""));
            Assert.Single(new CollegeFacultyBLL().GetList(null, "CollegeID='" + college.ID + "'", ""));
            Assert.Equal(2, new CollegeMajorBLL().GetList(null, "CollegeID='" + college.ID + "'", "").Count);

            // The same school again in .xls: no second school, no second set of defaults.
            byte[] xls = Workbook(new HSSFWorkbook(), header, new[] { "新大学", "西校区", "数学学院", "统计" });
            // Importing the same school again reuses it and adds the new campus 西校区. The five
            // grades are left alone, and the existing major 统计 is not added a second time.
            Assert.Contains("总共1行，成功导入1行", Import(browser, "schools.xls", xls).Text);
            Assert.Single(new CollegeBLL().GetList(null, "Name='新大学'", ""));
            Assert.Equal(5, new CollegeGradeBLL().GetList(null, "CollegeID='" + college.ID + "'", "").Count);
            Assert.Equal(2, new CollegeAreaBLL().GetList(null, "CollegeID='" + college.ID + "'", "").Count);
            Assert.Equal(2, new CollegeMajorBLL().GetList(null, "CollegeID='" + college.ID + "'", "").Count);
        }

        [Fact]
        public void ImportRefusesAWrongHeaderAndAFileThatIsNotExcel()
        {
            Browser browser = SignIn();
            // Two cases fail the whole import: a first header cell other than 学校名称, or a header
            // with only three columns. A .txt file name is refused, and no row for 坏大学 is saved in
            // any case.
            byte[] wrong = Workbook(new XSSFWorkbook(), new[] { "学校", "校区", "院系", "专业" }, new[] { "坏大学", "", "院", "专业" });
            Assert.Contains("导入失败，请选择正确的有数据的文件再导入", Import(browser, "wrong.xlsx", wrong).Text);
            byte[] shortHeader = Workbook(new XSSFWorkbook(), new[] { "学校名称", "校区", "院系" }, new[] { "坏大学", "", "院" });
            Assert.Contains("导入失败，请选择正确的有数据的文件再导入", Import(browser, "short.xlsx", shortHeader).Text);
            Assert.Contains("请选择Excel文件", Import(browser, "schools.txt", Encoding.UTF8.GetBytes("学校名称")).Text);
            Assert.Empty(new CollegeBLL().GetList(null, "Name='坏大学'", ""));
        }
    }
}
