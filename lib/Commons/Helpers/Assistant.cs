/*
 * Provides a digit-only random code built from cryptographic random bytes and a case-insensitive
 * whitelist check for upload extensions. CellExtensions reads an NPOI cell as the text the sheet
 * would display.
 */
using System;
using System.Linq;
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
            // Each random byte becomes one digit from its value mod 10, so byte 237 gives '7'; a
            // length of 0 returns an empty string.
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

        /// <summary>
        /// 上传文件允许的扩展名：图片、文档、表格、压缩包与音视频；上传目录在站点内，aspx 等服务器会执行的文件不能保存
        /// </summary>
        public static bool IsUploadExtension(string extension)
        {
            string[] allowed = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".csv", ".ppt", ".pptx", ".txt", ".zip", ".rar", ".7z", ".mp3", ".mp4" };
            // The comparison ignores case, so ".JPG" passes; the leading dot is required, so "jpg"
            // fails.
            return allowed.Contains(extension, StringComparer.OrdinalIgnoreCase);
        }
    }

    public static class CellExtensions
    {
        /// <summary>单元格显示的文本，公式取计算结果</summary>
        public static string GetValue(this ICell cell, IWorkbook workbook)
        {
            // A new evaluator is built on every call from the workbook passed in.
            var evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
            return new DataFormatter().FormatCellValue(cell, evaluator);
        }
    }
}
