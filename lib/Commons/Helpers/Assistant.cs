using System.Security.Cryptography;
using System.Text;
using NPOI.SS.UserModel;

namespace Commons.Helpers
{
    public static class Assistant
    {
        /// <summary>生成指定位数的数字随机码</summary>
        public static string GetRandomCode(int length)
        {
            var bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            var sb = new StringBuilder(length);
            foreach (byte b in bytes)
            {
                sb.Append((char)('0' + b % 10));
            }
            return sb.ToString();
        }
    }

    public static class CellExtensions
    {
        /// <summary>单元格显示的文本，公式取计算结果</summary>
        public static string GetValue(this ICell cell, IWorkbook workbook)
        {
            var evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
            return new DataFormatter().FormatCellValue(cell, evaluator);
        }
    }
}
