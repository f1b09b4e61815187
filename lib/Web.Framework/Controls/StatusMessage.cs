/*
 * Writes Text HTML-encoded inside a div with class "status ok" or "status error", chosen by
 * Success; nothing is written when Text is empty.
 */
using System.Web;
using System.Web.UI;

namespace Web.Framework.Controls
{
    /// <summary>显示 MyPage.ShowMsg 的提示</summary>
    public class StatusMessage : Control
    {
        public string Text { get; set; }
        public bool Success { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(Text))
            {
                writer.Write("<div class=\"status " + (Success ? "ok" : "error") + "\">" + HttpUtility.HtmlEncode(Text) + "</div>");
            }
        }
    }
}
