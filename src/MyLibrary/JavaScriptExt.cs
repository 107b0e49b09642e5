/*
 * Queues a client alert on the page handling the current request.
 */
using System.Web;
using System.Web.UI;

namespace MyLibrary
{
    public static class JavaScriptExt
    {
        /// <summary>
        /// 在目前輸出的頁面上以 alert 顯示訊息
        /// </summary>
        public static void Alert(string msg)
        {
            Page page = (Page)HttpContext.Current.Handler;
            // The key includes the message, so the same text registered twice in one request shows
            // once.
            page.ClientScript.RegisterStartupScript(typeof(Page), "alert" + msg, "alert(" + HttpUtility.JavaScriptStringEncode(msg, true) + ");", true);
        }
    }
}
