/*
 * Builds an .xls workbook with NPOI from a DataTable and sends it to the browser as a download.
 * Callers register columns with AddColumn in display order, then set the table with AddDataTable,
 * then call WriteToClient. WriteToClient needs AddDataTable first, because it reads _table. Each
 * registered column becomes one sheet column, with its header text in row 0 and one row per table
 * row below.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Web.Framework
{
    /// <summary>把 DataTable 的指定列导出为 .xls，第一行为列标题</summary>
    public class MyExport
    {
        private readonly List<KeyValuePair<string, string>> _columns = new List<KeyValuePair<string, string>>();
        private DataTable _table;
        private string _title;

        public void AddColumn(string column, string header)
        {
            _columns.Add(new KeyValuePair<string, string>(column, header));
        }

        public void AddDataTable(DataTable table, string title)
        {
            _table = table;
            _title = title;
        }

        public void WriteToClient(HttpResponse response, string fileName)
        {
            var workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(_title);
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < _columns.Count; c++)
            {
                header.CreateCell(c).SetCellValue(_columns[c].Value);
            }
            for (int r = 0; r < _table.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < _columns.Count; c++)
                {
                    // Table row r lands on sheet row r + 1 because row 0 holds the headers;
                    // Convert.ToString turns DBNull into an empty cell.
                    row.CreateCell(c).SetCellValue(Convert.ToString(_table.Rows[r][_columns[c].Key]));
                }
            }
            response.Clear();
            response.ContentType = "application/vnd.ms-excel";
            response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(fileName));
            workbook.Write(response.OutputStream);
            // Ends the response, so nothing else is written after the workbook bytes.
            response.End();
        }
    }
}
