// Stand-in for the AspNetPager control (namespace Wuqi.Webdiyer), which no package registry serves.
// Only what the admin pages use: CurrentPageIndex, PageSize, RecordCount and the PageChanging event.
// It renders one post-back link per page; a click raises PageChanging with the new page index.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Wuqi.Webdiyer
{
    public class PageChangingEventArgs : EventArgs
    {
        public PageChangingEventArgs(int newPageIndex)
        {
            NewPageIndex = newPageIndex;
        }

        public int NewPageIndex { get; private set; }
    }

    public delegate void PageChangingEventHandler(object src, PageChangingEventArgs e);

    public class AspNetPager : WebControl, IPostBackEventHandler
    {
        public event PageChangingEventHandler PageChanging;

        public int CurrentPageIndex
        {
            get { return (int)(ViewState["CurrentPageIndex"] ?? 1); }
            set { ViewState["CurrentPageIndex"] = value; }
        }

        public int PageSize
        {
            get { return (int)(ViewState["PageSize"] ?? 10); }
            set { ViewState["PageSize"] = value; }
        }

        public int RecordCount
        {
            get { return (int)(ViewState["RecordCount"] ?? 0); }
            set { ViewState["RecordCount"] = value; }
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            PageChanging?.Invoke(this, new PageChangingEventArgs(int.Parse(eventArgument)));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int pageCount = (RecordCount + PageSize - 1) / PageSize;
            writer.Write("共" + RecordCount + "条 ");
            for (int i = 1; i <= pageCount; i++)
            {
                if (i == CurrentPageIndex)
                {
                    writer.Write("<span class=\"current\">" + i + "</span> ");
                }
                else
                {
                    writer.Write("<a href=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString()) + "\">" + i + "</a> ");
                }
            }
        }
    }
}
