/*
 * Lists colleges in a sortable, paged grid with a name filter and row deletion, and bulk-imports
 * colleges, campuses, faculties and majors from an uploaded Excel sheet. The import saves the
 * upload to a temporary file, InitializeWorkbook loads its first sheet into the shared workbook
 * and sheet fields, and ImportSheet then walks the rows. Each row reuses existing records, looked
 * up by name, or adds new ones. Per-row errors are appended to a dated log file. Every action that
 * changes the list rebinds the grid through BindGridView, which reads the pager, the name box and
 * the sort expression kept in view state.
 */
namespace RegistrationSystem.Admin.Content
{
	using System;
	using System.Linq;
	using System.Text;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	
	using System.IO;
	using NPOI.SS.UserModel;
	using NPOI.HSSF.UserModel;
	using NPOI.XSSF.UserModel;
	using Commons.Model;
	using Commons.Helpers;
	/// <summary>
	///学校列表页
	/// </summary>
	public partial class CollegeSchoolList : Web.Framework.MyPage
	{
		/// <summary>
		/// Holds either an .xls or an .xlsx workbook, depending on which parser succeeded in
		/// InitializeWorkbook.
		/// </summary>
		public IWorkbook hssfworkbook;
		/// <summary>
		/// First sheet of the workbook; ImportSheet reads it, so InitializeWorkbook must run first.
		/// </summary>
		public ISheet sheet;

		/// <summary>
		/// Set to the sheet's LastRowNum, which equals the number of rows below the header, and
		/// shown in the import summary.
		/// </summary>
		public int rowscount;
		public int successcount;

		Commons.BLL.CollegeBLL _collegeBLL = new Commons.BLL.CollegeBLL();
		Commons.BLL.CollegeAreaBLL _collegeAreaBLL = new Commons.BLL.CollegeAreaBLL();
		Commons.BLL.CollegeFacultyBLL _collegeFacultyBLL = new Commons.BLL.CollegeFacultyBLL();
		Commons.BLL.CollegeMajorBLL _collegeMajorBLL = new Commons.BLL.CollegeMajorBLL();

		Commons.BLL.CollegeGradeBLL _collegeGradeBLL = new Commons.BLL.CollegeGradeBLL();
		Commons.BLL.CollegeRegisterInfoBLL _collegeRegisterInfoBLL = new Commons.BLL.CollegeRegisterInfoBLL();
		Commons.BLL.CollegeRegisterQuestionBLL _collegeRegisterQuestionBLL = new Commons.BLL.CollegeRegisterQuestionBLL();


		protected void Page_Load(object sender, EventArgs e)
		{
			// Binding happens only on the first request; on postbacks the event handlers rebind
			// after changing the pager, sort or filter.
			if (!IsPostBack)
			{
				BindGridView();
			}
		}

		private void BindGridView()
		{
			Commons.Query.CollegeQuery query = new Commons.Query.CollegeQuery();
			query.PageIndex = this.aspNetPager.CurrentPageIndex;
			query.PageSize = this.PageSize;
			// Passes the current user's college id along with paging, the trimmed name filter and
			// the stored sort field.
			query.ID = this.CurrentUserCollegeId;
			query.Name = this.txtName.Text.Trim();
			query.FieldOrder = GetViewStateTypeString("DataSortExpression");
			var reval = _collegeBLL.GetPageView(query);
			this.aspNetPager.PageSize = query.PageSize;
			// The pager needs the total record count, not just the current page, to work out its
			// page links.
			this.aspNetPager.RecordCount = reval.TotalRecords;
			this.gvList.DataSource = reval.Records;

			this.gvList.DataBind();
		}

		/// <summary>
		/// 分页控件事件
		/// </summary>
		protected void aspNetPager_PageChanging(Object src, Wuqi.Webdiyer.PageChangingEventArgs e)
		{
			this.aspNetPager.CurrentPageIndex = e.NewPageIndex;
			BindGridView();
		}

		protected void gvList_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				e.Row.Attributes["onmouseout"] = "javascript:this.style.backgroundColor='';";
				e.Row.Attributes["onmouseover"] = "javascript:this.style.backgroundColor='#EFF3F7';cursor='hand';";
			}
		}

		protected void gvList_Sorting(object sender, GridViewSortEventArgs e)
		{
			string sortExpression = e.SortExpression;
			// A second click on the same column stores "X DESC". A third click compares "X" with
			// "X DESC", finds them different and goes back to ascending.
			if (sortExpression.Equals(GetViewStateTypeString("DataSortExpression")))
			{
				SetViewStateTypeString("DataSortExpression", sortExpression + " DESC");
			}
			else
			{
				SetViewStateTypeString("DataSortExpression", sortExpression);
			}
			// The view returns to page 1 so a new sort never leaves the pager past the last page.
			this.aspNetPager.CurrentPageIndex = 1;
			BindGridView();
		}

		protected void btnSearch_Click(object sender, EventArgs e)
		{
			BindGridView();
		}

		protected void gvList_RowDeleting(object sender, GridViewDeleteEventArgs e)
		{
			try
			{
				// The row's key comes from the grid's DataKeys. If the conversion or the delete
				// throws, the failure message is shown and the grid is not rebound.
				int id = Convert.ToInt32(gvList.DataKeys[e.RowIndex].Value);
				_collegeBLL.Delete(id);
				BindGridView();
				ShowMsg("删除成功!", true);
			}
			catch
			{
				ShowMsg("删除失败!", false);
			}


		}

		protected void btnImport_Click(object sender, EventArgs e)
		{
			// A length below 1 covers both no file chosen and an empty file.
			if (this.uploadFile.PostedFile.ContentLength < 1)
			{
				this.ShowMsg("请选择导入的文件", false);
				return;

			}
			// The extension check ignores case, so ".XLSX" also passes.
			if (Path.GetExtension(this.uploadFile.PostedFile.FileName.Trim()).ToLower() != ".xls"
				&& Path.GetExtension(this.uploadFile.PostedFile.FileName.Trim()).ToLower() != ".xlsx")
			{
				this.ShowMsg("请选择Excel文件", false);
				return;
			}

			string uploadName;
			//取得文件名，带扩展名
			uploadName = Path.GetFileName(this.uploadFile.FileName);
			//取得文件的扩展名
			var extension = Path.GetExtension(uploadName);
			//生成文件名
			uploadName = //随机生成新的文件名
				DateTime.Now.Year.ToString() +
				DateTime.Now.Month.ToString() +
				DateTime.Now.Day.ToString() +
				DateTime.Now.Hour.ToString() +
				DateTime.Now.Second.ToString() +
				DateTime.Now.Minute.ToString() +
				DateTime.Now.Millisecond.ToString() +
				new Random().Next(1000) +
				extension;


			//取得服务器端文件存放的物理路径
			string serverPath = this.Server.MapPath("~/Upload/Temp/") + uploadName;
			//文件另存为
			this.uploadFile.SaveAs(serverPath);

			// InitializeWorkbook deletes this temporary file once it has been read.
			InitializeWorkbook("~/Upload/Temp/" + uploadName);
			ImportSheet();
		}

		private void InitializeWorkbook(string path)
		{
			FileStream file = null;
			try
			{
				// The .xls parser is tried first. If it throws for any reason, the stream is
				// closed and the file is reopened from the start for the .xlsx parser.
				file = new FileStream(Server.MapPath(path), FileMode.Open, FileAccess.Read);
				this.hssfworkbook = new HSSFWorkbook(file);
			}
			catch (Exception)
			{
				if (file != null)
				{
					file.Close();
				}
				file = new FileStream(Server.MapPath(path), FileMode.Open, FileAccess.Read);
				this.hssfworkbook = new XSSFWorkbook(file);
			}

			finally
			{
				// If the .xlsx fallback in the catch also throws, that exception propagates after
				// this block closes the second stream and deletes the uploaded temp file.
				file.Close();
				file.Dispose();
				File.Delete(Server.MapPath(path));
			}


			this.sheet = hssfworkbook.GetSheetAt(0);
		}

		protected void ImportSheet()
		{
			// A LastRowNum of 0 means the sheet has at most a header row, so there is nothing to
			// import.
			if (sheet.LastRowNum <= 0)
			{
				ShowMsg("导入失败，请选择正确的有数据的文件再导入", false);
				return;
			}

			// The header must read school name, campus, faculty and major in its first four cells.
			// These early returns come before the try, so no summary is shown for them.
			IRow firstrow = sheet.GetRow(0);
			if (firstrow == null
				|| Convert.ToString(firstrow.GetCell(0)).Trim() != "学校名称"
				|| Convert.ToString(firstrow.GetCell(1)).Trim() != "校区"
				|| Convert.ToString(firstrow.GetCell(2)).Trim() != "院系"
				|| Convert.ToString(firstrow.GetCell(3)).Trim() != "专业")
			{
				ShowMsg("导入失败，请选择正确的有数据的文件再导入", false);
				return;
			}

			StringBuilder sberror = new StringBuilder();
			try
			{
				rowscount = sheet.LastRowNum;
				successcount = 0;

				// Row 0 is the header. Error messages use i + 1 to match Excel's 1-based
				// numbering, so i = 1 is reported as row 2.
				for (int i = 1; i <= sheet.LastRowNum; i++)
				{
					IRow row = sheet.GetRow(i);
					// School, faculty and major (cells 0, 2 and 3) are required. Campus (cell 1)
					// is optional and is handled further down.
					if (row == null
						|| row.GetCell(0) == null
						|| row.GetCell(2) == null || row.GetCell(3) == null
						|| string.IsNullOrWhiteSpace(row.GetCell(0).GetValue(hssfworkbook).Trim())
						|| string.IsNullOrWhiteSpace(row.GetCell(2).GetValue(hssfworkbook).Trim())
						|| string.IsNullOrWhiteSpace(row.GetCell(3).GetValue(hssfworkbook).Trim()))
					{
						sberror.Append("第" + (i + 1).ToString() + "行数据不全导入失败\r\n");
						continue;
					}
					else
					{
						try
						{
							var collegeID = 0;
							var facultyID = 0;
							CollegeDto college = new CollegeDto();


							college.Name = row.GetCell(0).GetValue(hssfworkbook).Trim();
							var cols = _collegeBLL.GetList(null, string.Format("Name='{0}'", college.Name.Replace("'", "''")), "");
							// Grades, registration fields and questions are seeded only when the
							// college is newly added, so repeated rows for one school seed it only
							// once.
							if (cols == null || cols.Count == 0)
							{
								college.CreateDate = DateTime.Now;
								college.UpdateDate = DateTime.Now;
								college.Status = 0;

								collegeID = _collegeBLL.Add(college);

								AddGrade(collegeID);
								AddRegInfo(collegeID);
								AddRegQues(collegeID);
							}
							else
							{
								collegeID = cols[0].ID;
							}




							// A campus is added only when its cell has text and no campus of that
							// name exists yet for this college.
							if (row.GetCell(1) != null
									&& !string.IsNullOrWhiteSpace(row.GetCell(1).GetValue(hssfworkbook).Trim()))
							{
								CollegeAreaDto collegeArea = new CollegeAreaDto();
								collegeArea.CollegeID = collegeID;
								collegeArea.CollegeAreaName = row.GetCell(1).GetValue(hssfworkbook).Trim();
								var cas = _collegeAreaBLL.GetList(null, string.Format("CollegeID='{0}' AND CollegeAreaName='{1}'"
																	, collegeArea.CollegeID, collegeArea.CollegeAreaName.Replace("'", "''")), "");
								if (cas == null || cas.Count == 0)
								{
									_collegeAreaBLL.Add(collegeArea);
								}

							}

							CollegeFacultyDto collegeFaculty = new CollegeFacultyDto();
							collegeFaculty.CollegeID = collegeID;
							collegeFaculty.CollegeFacultyName = row.GetCell(2).GetValue(hssfworkbook).Trim();
							var facs = _collegeFacultyBLL.GetList(null, string.Format("CollegeID='{0}' AND CollegeFacultyName='{1}'"
								, collegeFaculty.CollegeID, collegeFaculty.CollegeFacultyName.Replace("'", "''")), "");

							// An existing faculty's ID is reused so that majors from different
							// rows attach to the same faculty.
							if (facs == null || facs.Count == 0)
							{
								facultyID = _collegeFacultyBLL.Add(collegeFaculty);

							}
							else
							{
								facultyID = facs[0].ID;
							}

							CollegeMajorDto major = new CollegeMajorDto();
							major.CollegeID = collegeID;
							major.CollegeFacultyID = facultyID;
							major.MajorName = row.GetCell(3).GetValue(hssfworkbook).Trim();
							// A major counts as a duplicate only within the same college and
							// faculty.
							var majors = _collegeMajorBLL.GetList(null, string.Format("CollegeID='{0}' AND CollegeFacultyID='{1}' AND MajorName='{2}'"
									, major.CollegeID, major.CollegeFacultyID, major.MajorName.Replace("'", "''")), "");

							if (majors == null || majors.Count == 0)
							{
								_collegeMajorBLL.Add(major);
							}

							// Counted only when every step for the row succeeds. Records added
							// before a later step throws are kept.
							successcount += 1;

						}
						catch (Exception ex)
						{
							// The error is recorded and the loop goes on to the next row.
							sberror.Append("第" + (i + 1).ToString() + "行导入出错\r\n" + ex.Message + "\r\n");
							continue;
						}


					}
				}



			}
			catch (Exception ex)
			{
				Log(sberror.ToString() + "---------" + ex.Message);
			}
			finally
			{
				// The finally block runs after every completed or failed loop. It logs the row
				// errors, shows the summary, rebinds the grid and sends a script.
				if (sberror.Length > 0)
				{
					Log(sberror.ToString());
				}


				ShowMsg("总共" + rowscount.ToString() + "行，成功导入" + successcount.ToString() + "行", true);
				BindGridView();
				// A new GUID key keeps this script block from clashing with any other registered
				// block. The script shows the totals for 2000 ms and then hides the import popup.
				ScriptManager.RegisterClientScriptBlock(this.Page, this.Page.GetType(), Guid.NewGuid().ToString(),
					@"
                   layer.msg('总共" + rowscount.ToString() + "行，成功导入" + successcount.ToString() + "行',{time:2000},function(){ \r\n                   " +
						   @"$('.import-pop').hide(); });
                    ", true);

			}

		}

		/// <summary>
		/// Appends a timestamped entry to log\yyyyMMdd.txt under the application base directory,
		/// creating the folder and the file if they are missing.
		/// </summary>
		private void Log(string content)
		{
			string basepath = AppDomain.CurrentDomain.BaseDirectory;

			if (!String.IsNullOrEmpty(basepath))
			{
				basepath = AppDomain.CurrentDomain.BaseDirectory + @"log";
				if (!Directory.Exists(basepath))
					Directory.CreateDirectory(basepath);
				basepath = basepath + "\\" + DateTime.Now.ToString("yyyyMMdd") + ".txt";

				if (!System.IO.File.Exists(basepath))
				{
					System.IO.File.Create(basepath).Close();
				}

				if (System.IO.File.Exists(basepath))
				{
					// The file is opened in append mode, so entries from the same day build up in
					// one file.
					StreamWriter sw = new StreamWriter(basepath, true, System.Text.Encoding.Default);
					sw.WriteLine(DateTime.Now.ToString());
					sw.WriteLine("日志类型：用户导入");
					sw.WriteLine("详情：" + content);

					sw.WriteLine("----------------------------------------");
					sw.Close();
				}
			}


		}

		/// <summary>
		/// Adds five fixed grade labels for a newly created college.
		/// </summary>
		private void AddGrade(int collegeid)
		{
			_collegeGradeBLL.Add(new CollegeGradeDto()
			{
				CollegeID = collegeid,
				Grade = "2020级"
			});

			_collegeGradeBLL.Add(new CollegeGradeDto()
			{
				CollegeID = collegeid,
				Grade = "2019级"
			});

			_collegeGradeBLL.Add(new CollegeGradeDto()
			{
				CollegeID = collegeid,
				Grade = "2018级"
			});
			_collegeGradeBLL.Add(new CollegeGradeDto()
			{
				CollegeID = collegeid,
				Grade = "2017级"
			});
			_collegeGradeBLL.Add(new CollegeGradeDto()
			{
				CollegeID = collegeid,
				Grade = "2016级"
			});
		}

		private void AddRegInfo(int collegeid)
		{
			// Every listed field and Status are set to 1 for the new college.
			CollegeRegisterInfoDto dto = new CollegeRegisterInfoDto();
			dto.Area = 1;
			dto.Captain = 1;
			dto.CardID = 1;
			dto.CollegeID = collegeid;
			dto.Email = 1;
			dto.HighSchool = 1;
			dto.Name = 1;
			dto.Phone = 1;
			dto.QQ = 1;
			dto.Status = 1;
			dto.StudentCode = 1;
			dto.WeiXin = 1;
			_collegeRegisterInfoBLL.Add(dto);
		}

		/// <summary>
		/// Adds four fixed registration questions for a newly created college.
		/// </summary>
		private void AddRegQues(int collegeid)
		{
			_collegeRegisterQuestionBLL.Add(new CollegeRegisterQuestionDto()
			{
				CollegeID = collegeid,
				Question = "个人简介"
			}
			);

			_collegeRegisterQuestionBLL.Add(new CollegeRegisterQuestionDto()
			{
				CollegeID = collegeid,
				Question = "志愿服务经历"
			}
			);

			_collegeRegisterQuestionBLL.Add(new CollegeRegisterQuestionDto()
			{
				CollegeID = collegeid,
				Question = "活动策划或团队合作经历"
			}
			);

			_collegeRegisterQuestionBLL.Add(new CollegeRegisterQuestionDto()
			{
				CollegeID = collegeid,
				Question = "骨干工作构想"
			}
			);



		}

	}
}
