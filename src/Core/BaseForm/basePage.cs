/*
 * Base page that derived pages read shared request state from: form mode and module code from the
 * query string, default year and unit from session, and the pager and search criteria from
 * ViewState. SearchValue has the shape that DataFunc.SetSearchValue fills and the list query in
 * actEstimateAuditDAO reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Core.Model;

namespace Core.BaseForm
{
    /// <summary>
    /// 畫面狀態
    /// </summary>
    public enum PageFormStatus { Query, AddNew, Edit, UpdateBySubprogram }

    /// <summary>
    /// 共用基底頁：畫面狀態、查詢字串、登入者資料、分頁與查詢條件
    /// </summary>
    public class basePage : System.Web.UI.Page
    {
        public PageFormStatus FormStatus
        {
            get
            {
                PageFormStatus status;
                // A missing or unknown value falls back to Query; Enum.TryParse also accepts
                // numbers, so FormStatus=1 gives AddNew.
                return Enum.TryParse(Request.QueryString["FormStatus"], out status) ? status : PageFormStatus.Query;
            }
        }

        public Dictionary<string, string> QueryString
        {
            // Nameless entries such as a bare ?x have a null key and are skipped, because
            // ToDictionary rejects null keys.
            get { return Request.QueryString.AllKeys.Where(k => k != null).ToDictionary(k => k, k => Request.QueryString[k]); }
        }

        /// <summary>
        /// Convert.ToInt16 turns a missing session value into 0.
        /// </summary>
        public short DefYear { get { return Convert.ToInt16(Session["default_Year"]); } }

        public string UnitNo { get { return Session["default_UnitNo"] as string; } }

        public string Mod { get { return Request.QueryString["Mod"]; } }

        public PageBar PageBar
        {
            get { return ViewState["PageBar"] as PageBar; }
            set { ViewState["PageBar"] = value; }
        }

        public Dictionary<string, string> SearchValue
        {
            // Created on first read and stored in ViewState, so entries added to the returned
            // dictionary survive postbacks.
            get { return (Dictionary<string, string>)(ViewState["SearchValue"] ?? (ViewState["SearchValue"] = new Dictionary<string, string>())); }
        }

        /// <summary>
        /// 顯示執行失敗訊息(Response.End 的 ThreadAbortException 不是失敗)
        /// </summary>
        public void ShowErrorMsg(string action, Exception ex)
        {
            if (ex is ThreadAbortException) return;
            MyLibrary.JavaScriptExt.Alert(action + "失敗：" + ex.Message);
        }
    }
}
