/*
 * Lists audit records in a paged grid and exports the whole result as CSV. On every request,
 * PreRender reads the acmKidNumOption mode for the MenuID query value and stores it in ViewState
 * and a hidden field. On the first load it also calls ReLoad, which copies the search panel into
 * SearchValue, fetches one page and the total count from the DAO, binds the grid and writes the
 * paging state to hidden fields. btnPage_Click reads those fields back to choose the page, and
 * export runs the same query without paging.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Newtonsoft.Json;
using Core.Model;
using ShareFunc;
using System.Data;
using System.Linq;
using System.Web.UI.HtmlControls;

namespace UI.actEstimateAudit.Web.FrmactEstimateAudit_actPay
{
    public partial class Default : Core.BaseForm.basePage
    {
        /// <summary>
        /// 收支科目層層檢查鍵啟用選項
        /// </summary>
        public string acmKidNumOption
        {
            get
            {
                // Yields null when the key is missing or the stored value is not a string.
                return this.ViewState["acmKidNumOption"] != null ? this.ViewState["acmKidNumOption"] as string : null;
            }

            set
            {
                this.ViewState["acmKidNumOption"] = value;
            }
        }

        //讀取設定值
        protected void Page_PreRender(object sender, EventArgs e)
        {
            string MenuID = Request.QueryString["MenuID"];
            // Runs on every request, after the click handlers and before ViewState is saved, so
            // the handlers on the next postback see the value stored here.
            this.acmKidNumOption = new ShareTable.DAO.sysMenuBaseDAO().getMenuMode(MenuID, "acmKidNumOption");
            HidacmKidNumOption.Value = this.acmKidNumOption;

            // Postbacks skip this and rely on the button handlers to call ReLoad.
            if (!IsPostBack)
            {
                //載入時 請一定要強制執行一次
                ReLoad(true);
            }
        }
        public void ReLoad(bool ResetFlag = true)
        {
            // True starts again at page 0, with the page size read from the PageSize app setting.
            // False keeps the PageBar the caller already set.
            if (ResetFlag)
            {
                this.PageBar = new PageBar()
                {
                    PageSize = ShareFunc.DBConver.ToInt(MyLibrary.ConfigExt.GetAppConfig("PageSize")),
                    PageIndex = 0,
                    ItemsCount = 0,
                    SelectedIndex = 1,
                };
            }

            ShareFunc.DataFunc.SetSearchValue(this.SearchValue, pnlSearch, this.DefYear.ToString());

            using (ShareTable.DAO.actEstimateAuditDAO dao = new ShareTable.DAO.actEstimateAuditDAO())
            {
                int iCount = 0;

                // Only the requested page comes back in models, while iCount receives the total
                // number of matching rows through ref.
                var models = dao.get_Default_actEstimateAudit_GVData(this.SearchValue, this.acmKidNumOption, this.PageBar.PageIndex, this.PageBar.PageSize, ref iCount);

                //動態資料源 DataTable 轉換式 資料來源可因此資料為何而改變
                System.Data.DataTable dt = DBFunc.ModelToDT(models);
                //GridView 資料最終繫結化
                this.GridView1.DataSource = dt;
                this.GridView1.DataBind();
                //取得GarViewr的Row筆數
                this.PageBar.ItemsCount = iCount;
            }
            //最後必須更新PageBar 狀態
            hdfPageSize.Value = this.PageBar.PageSize.ToString();
            // These hidden fields carry the paging state to the client and back into
            // btnPage_Click.
            hdfPageIndex.Value = this.PageBar.PageIndex.ToString();
            hdfItemsCount.Value = this.PageBar.ItemsCount.ToString();
            hdfSelectedIndex.Value = this.PageBar.SelectedIndex.ToString();
        }
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                ReLoad(true);
            }
            catch (Exception ex)
            {
                ShowErrorMsg("查詢", ex);
            }
        }
        protected void btnPage_Click(object sender, EventArgs e)
        {
            // Rebuilt from the hidden fields because the client pager changes them before posting
            // back.
            this.PageBar = new PageBar()
            {
                PageSize = ShareFunc.DBConver.ToInt(hdfPageSize.Value),
                PageIndex = ShareFunc.DBConver.ToInt(hdfPageIndex.Value),
                ItemsCount = ShareFunc.DBConver.ToInt(hdfItemsCount.Value),
                SelectedIndex = ShareFunc.DBConver.ToInt(hdfSelectedIndex.Value),
            };

            ReLoad(false);
            // Asks the client to run upCallBack once the page loads after this postback.
            ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "ucCB", "upCallBack();", true);
        }
        protected void btnSearchClear_Click(object sender, EventArgs e)
        {
            DataFunc.ClearCtrlsData(this.pnlSearch.Controls, this.DefYear, this.UnitNo, this.Mod);
        }

        protected void btnExport_Click(object sender, EventArgs e)
        {
            ShareFunc.DataFunc.SetSearchValue(this.SearchValue, pnlSearch, this.DefYear.ToString());

            using (ShareTable.DAO.actEstimateAuditDAO dao = new ShareTable.DAO.actEstimateAuditDAO())
            {
                // Page index 0 with size int.MaxValue puts every matching row in one page, and the
                // count is not used.
                int iCount = 0;
                //全部頁的資料
                DataTable dt = DBFunc.ModelToDT(dao.get_Default_actEstimateAudit_GVData(this.SearchValue, this.acmKidNumOption, 0, int.MaxValue, ref iCount));

                Response.Clear();
                Response.ContentType = "text/csv";
                Response.AddHeader("Content-Disposition", "attachment; filename=actEstimateAudit.csv");
                // Writes the UTF-8 byte order mark so readers can detect the encoding.
                Response.BinaryWrite(System.Text.Encoding.UTF8.GetPreamble());
                Response.Write(string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) + "\r\n");
                foreach (DataRow row in dt.Rows)
                    Response.Write(string.Join(",", row.ItemArray.Select(v => "\"" + v.ToString().Replace("\"", "\"\"") + "\"")) + "\r\n");
                // Ends the response so no page markup follows the CSV.
                Response.End();
            }
        }
    }
}
