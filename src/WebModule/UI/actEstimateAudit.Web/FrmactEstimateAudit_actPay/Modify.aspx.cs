/*
 * Shows and saves one pay record and its detail rows for an estimate audit, where each detail row
 * carries an audited amount. On first load, the query-string keys select a header record and a row
 * list. These are bound to FormView1 and GridView1 and kept in ViewState, so the detail buttons
 * can change the row list across postbacks without touching the database. The save button writes
 * the header and the kept rows, plus over-against rows when the option is "B", inside one
 * TransactionScope. The delete button removes them the same way. FormStatus decides both which
 * buttons show and whether saving inserts or updates.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json;


using System.Collections.Generic;
using System.Transactions;

using System.Linq;
using System.Data.OleDb;

using MyLibrary;
using ShareFunc;
using Core.BaseForm;
using DBModel;
using ShareTable.DAO;

namespace UI.actEstimateAudit.Web.FrmactEstimateAudit_actPay
{
    /// <summary>
    /// 核付明細
    /// </summary>
    public partial class Modify : basePage
    {

        /// <summary>
        /// Page_PreRender：把值繫結在控制項上
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            //只有第一次被載入，第二次以後作PostBack時，不再重新取資料
            if (!IsPostBack)
            {
                //取得查詢條件值(前一支程式傳過來)
                string edit_Data = "";
                string acmKidNumOption = "";
                QueryString.TryGetValue("Keys", out edit_Data);
                QueryString.TryGetValue("acmKidNumOption", out acmKidNumOption);
                // Kept in a hidden field so the option survives postbacks; btnSave_Click and
                // btnDel_Click read it back from here to decide whether over-against rows are
                // written or deleted (value "B").
                HidacmKidNumOption.Value = acmKidNumOption;

                // The "Keys" value is JSON whose key fields (acmYear, acmNo, acmNo1, acmNo2,
                // acvNo, acvNo1, acvNo2, acmNoPrv, acpPayYear, acpPayNo) select both the header
                // and the grid rows queried below.
                actEstimateAuditDAO.actEstimateAudit mappayData = JsonConvert.DeserializeObject<actEstimateAuditDAO.actEstimateAudit>(edit_Data);

                //畫面資料DB IN PG
                using (var _auditDao = new actEstimateAuditDAO())
                {
                    // A new record has no pay number yet, so acpPayNo is set to 0 before both
                    // queries, and the queries run with 0 as the pay number.
                    if (FormStatus == PageFormStatus.AddNew)
                    {
                        mappayData.acpPayNo = 0;
                    }
                    // Each returned row carries KeyArray and KeyArrayEdit, colon-separated key
                    // strings that the save, delete and detail buttons later split or compare.
                    List<actEstimateAuditDAO.ModifyGVShowView> gv = _auditDao.get_Modify_actEstimateAudit_GVData(mappayData.acmYear, mappayData.acmNo, mappayData.acmNo1, mappayData.acmNo2, mappayData.acvNo, mappayData.acvNo1, mappayData.acvNo2, mappayData.acmNoPrv, mappayData.acpPayYear, mappayData.acpPayNo);


                    // Takes the same keys as the grid query but in a different argument order,
                    // plus the option value.
                    actEstimateAuditDAO.ModifyFVShowView fv = _auditDao.get_Modify_actEstimateAudit_FVData(mappayData.acmYear, mappayData.acmNo, mappayData.acmNoPrv, mappayData.acpPayYear, mappayData.acpPayNo,
                                                                                                            mappayData.acmNo1, mappayData.acmNo2, mappayData.acvNo, mappayData.acvNo1, mappayData.acvNo2, acmKidNumOption);

                    // The header total becomes the sum of the rows' audited amounts, e.g. rows of
                    // 100 and 250 give 350. With no rows, the value returned by the header query
                    // is kept.
                    if (gv.Count > 0)
                        fv.AcpMoneyALL = gv.Sum(x => x.ReceiptAuditMoney);
                    // FormView binds to a list, so the single header record is wrapped in a
                    // one-item list.
                    FormView1.DataSource = new List<actEstimateAuditDAO.ModifyFVShowView>() { fv };
                    FormView1.DataBind();

                    GridView1.DataSource = gv;
                    GridView1.DataBind();

                    // Both objects go into ViewState, so their types must be serializable. Every
                    // later handler reads them back from here instead of re-querying, and
                    // GViewData is the working copy that the detail buttons change.
                    ViewState["FViewData"] = fv;
                    ViewState["GViewData"] = gv;

                }
            }

            // Runs on every request, postbacks included, and after any button handler of the same
            // request.
            SetControlsStatus();
        }


        /// <summary>
        /// 設定控制項的顯示與否
        /// </summary>
        private void SetControlsStatus()
        {
            //若為查詢狀態
            if (FormStatus == PageFormStatus.Query)
            {
                // Query state is handled twice: here the form controls are changed through
                // DataFunc, and the last branch below hides the save and delete buttons and the
                // edit area.
                DataFunc.SetReadOnly(FormView1.Controls, false);
                DataFunc.SetEnabled(FormView1.Controls, false);

            }
            //若為新增狀態
            if (PageFormStatus.AddNew == FormStatus)
            {
                //不能刪除
                btnDelete.Visible = false;
            }
            //編輯狀態
            else if (PageFormStatus.Edit == FormStatus)
            {
                //不能刪除
                btnDelete.Visible = false;
            }
            //副程式執行狀態
            else if (PageFormStatus.UpdateBySubprogram == FormStatus)
            {
                // In subprogram mode, saving and the edit area are hidden, but the delete button
                // keeps whatever visibility it already has.
                btnSave.Visible = false;
                editDiv.Visible = false;
            }
            //查詢狀態
            else if (PageFormStatus.Query == FormStatus)
            {
                //不能儲存,不能刪除,編輯區不顯示
                btnSave.Visible = false;
                btnDelete.Visible = false;
                editDiv.Visible = false;
            }
        }

        /// <summary>
        /// Validates the form, then inserts (AddNew) or updates (Edit) the pay header, its detail
        /// rows and, for option "B", the over-against rows. In any other FormStatus nothing is
        /// written, but the scope is still completed and the success script is sent.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Every return below that comes before trans.Complete leaves the scope uncompleted, so
            // disposing it rolls the ambient transaction back. A failed check late in the flow
            // therefore also undoes rows saved earlier in the same click.
            using (TransactionScope trans = new TransactionScope())
            {
                try
                {
                    // Rows come from ViewState, so they include amounts changed and rows added or
                    // removed with the detail buttons on earlier postbacks.
                    List<actEstimateAuditDAO.ModifyGVShowView> gv = (ViewState["GViewData"] as List<actEstimateAuditDAO.ModifyGVShowView>);

                    // Only rows whose acvPrePayFlag is null or "0" are saved; e.g. flags null, "0"
                    // and "1" keep the first two rows.
                    List<actEstimateAuditDAO.ModifyGVShowView> gvSAVE = gv.Where(x => (x.acvPrePayFlag ?? "0") == "0").ToList();

                    Dictionary<string, string> editDatas = new Dictionary<string, string>();

                    // Fills editDatas from the FormView's controls. Every key read below
                    // (AcpMarkDate, Memo, SubMemo, PayName, acmYear, acmNo, acmNoPrv, acpPayYear,
                    // acpPayNo) must be present, or the Dictionary indexer throws and the catch
                    // block shows the error.
                    WebControlExt.GetControlsValue(FormView1, editDatas);

                    // Option "B" makes the save also write over-against rows; the comparison is
                    // case-sensitive.
                    bool isOverAgainst = HidacmKidNumOption.Value.Equals("B");


                    // The three text checks and the total check all run before any write, so a
                    // failure here leaves the database untouched.
                    if (!(editDatas["AcpMarkDate"].Length > 0))
                    {
                        MyLibrary.JavaScriptExt.Alert("請點選一筆核銷日期");
                        return;
                    }
                    if (!(editDatas["Memo"].Length > 0))
                    {
                        MyLibrary.JavaScriptExt.Alert("核銷事由不可空白");
                        return;
                    }
                    if (!(editDatas["SubMemo"].Length > 0))
                    {
                        MyLibrary.JavaScriptExt.Alert("控帳事由不可空白");
                        return;
                    }

                    // The total is read from the label text, which the detail buttons refresh
                    // after each change, not recomputed from the row list.
                    if (DBConver.ToDecimal(((Label)FormView1.FindControl("lblAcpMoneyALL")).Text) < 0)
                    {
                        MyLibrary.JavaScriptExt.Alert("審定減列金額不可小於零");
                        return;
                    }

                    #region 儲存功能

                    // Insert path: the header first, then the detail rows, then the optional
                    // over-against rows, each through its own DAO and Save call.
                    if (FormStatus == PageFormStatus.AddNew)
                    {
                        actEstimateAuditDAO _auditDao = new actEstimateAuditDAO();
                        // The number returned by getMaxactPayNo for this year, estimate number and
                        // pay year becomes the header's pay number, its previous pay number and
                        // the pay number of every detail row.
                        short maxActPayNo = DBConver.ToShort(_auditDao.getMaxactPayNo(DBConver.ToInt(editDatas["acmYear"]), DBConver.ToInt(editDatas["acmNo"]), DBConver.ToInt(editDatas["acpPayYear"])));

                        // SetActPayData supplies the base header for this estimate; the
                        // assignments below overwrite it with form values, the current user and
                        // times.
                        actPay actPayData = _auditDao.SetActPayData(DBConver.ToShort(editDatas["acmYear"]), DBConver.ToInt(editDatas["acmNo"]), HidacmKidNumOption.Value);

                        #region 報支

                        actPayData.acpPayName = editDatas["PayName"];
                        actPayData.acpMemo = editDatas["Memo"];
                        actPayData.acpSubMemo = editDatas["SubMemo"];
                        // These Session entries must exist; a missing one makes ToString throw,
                        // which ends in ShowErrorMsg with nothing committed.
                        actPayData.acpMarkUnitNo = Session["default_UnitNo"].ToString();
                        actPayData.acpMarkUserNo = Session["default_UserName"].ToString();
                        actPayData.acpCreateUser = Session["default_UserName"].ToString();
                        actPayData.acpModifyUser = Session["default_UserName"].ToString();
                        actPayData.acpCreateDTime = DateTime.Now;
                        actPayData.acpModifyDTime = DateTime.Now;
                        actPayData.acpPassUser = Session["default_UserName"].ToString();
                        actPayData.acpPayName = editDatas["PayName"];
                        actPayData.acpMarkDate = DBConver.ToDate(editDatas["AcpMarkDate"]);
                        // The pass date is December 31 of the year DefYear plus 1911, built as a
                        // string and then parsed.
                        actPayData.acpPassDate = Convert.ToDateTime((DefYear + 1911).ToString() + "/12/31");

                        actPayData.acpPayNo = maxActPayNo;
                        actPayData.acpPayNoPrv = maxActPayNo;
                        actPayData.acpPayKind = "2";//2報支
                        actPayData.acpMoney = 0;

                        // The header is saved before the detail rows; the rows reuse maxActPayNo
                        // and actPayData.acpPayYear rather than reading them back from the
                        // database.
                        using (var dao = new actPayDAO())
                        {
                            dao.Add(actPayData);
                            dao.Save();
                            dao.Dispose();
                        }

                        #endregion

                        #region 明細

                        List<actPayVisa> actPayVisaSave = new List<actPayVisa>();
                        // SetActPayVisaData returns the candidate detail rows; each kept grid row
                        // is matched to one of them, and only matched rows are prepared for
                        // insert.
                        List<actPayVisa> actPayVisaData = _auditDao.SetActPayVisaData(DBConver.ToShort(editDatas["acmYear"]), DBConver.ToInt(editDatas["acmNo"]), DBConver.ToInt(editDatas["acmNoPrv"]), DBConver.ToShort(editDatas["acpPayYear"]));

                        // Sub-numbers handed out, starting at 1, to rows whose acvSubNo is 0.
                        short maxAcvSubNo = 1; //acvSubNo

                        foreach (actEstimateAuditDAO.ModifyGVShowView gvRow in gvSAVE)
                        {
                            #region 請款/預付檢查
                            // The absolute value is compared, so a negative amount is checked by
                            // size; e.g. -300 against an acvMoney of 200 is rejected. Rows before
                            // the failing one have only been prepared, not added.
                            if (Math.Abs(DBConver.ToDecimal(gvRow.ReceiptAuditMoney)) > gvRow.acvMoney)
                            {
                                MyLibrary.JavaScriptExt.Alert("審定金額不可大於動支金額");
                                return;
                            }
                            #endregion

                            // KeyArray holds 11 fields in this order: acmYear, acmNo, acvNo,
                            // acmNo1, acvNo1, acmNo2, acvNo2, acmNoPrv, acpPayYear, acpPayNo,
                            // acvSubNo, as the match below reads them.
                            string[] tmpKeyArray = gvRow.KeyArray.Split(':');

                            // All 11 fields must match; if several candidates do, FirstOrDefault
                            // takes the first.
                            actPayVisa temp = actPayVisaData.Where(x =>
                                                                        x.acmYear == DBConver.ToShort(tmpKeyArray[0])
                                                                        && x.acmNo == DBConver.ToShort(tmpKeyArray[1])
                                                                        && x.acvNo == DBConver.ToShort(tmpKeyArray[2])
                                                                        && x.acmNo1 == DBConver.ToShort(tmpKeyArray[3])
                                                                        && x.acvNo1 == DBConver.ToShort(tmpKeyArray[4])
                                                                        && x.acmNo2 == DBConver.ToShort(tmpKeyArray[5])
                                                                        && x.acvNo2 == DBConver.ToShort(tmpKeyArray[6])
                                                                        && x.acmNoPrv == DBConver.ToShort(tmpKeyArray[7])
                                                                        && x.acpPayYear == DBConver.ToShort(tmpKeyArray[8])
                                                                        && x.acpPayNo == DBConver.ToShort(tmpKeyArray[9])
                                                                        && x.acvSubNo == DBConver.ToShort(tmpKeyArray[10])
                                                                        ).FirstOrDefault();

                            // The audited amount is stored as a positive value in acvAdjustMoney
                            // while acvMoney is zeroed, and the row is pointed at the new header's
                            // pay number, pay year and previous pay number.
                            temp.acvMoney = 0;
                            temp.acvAdjustMoney = Math.Abs(DBConver.ToDecimal(gvRow.ReceiptAuditMoney));
                            temp.acpPayNo = maxActPayNo;
                            temp.acpPayYear = actPayData.acpPayYear;
                            temp.acpPayNoPrv = actPayData.acpPayNoPrv;
                            // Final kind, final date and both FK numbers are cleared, so the
                            // inserted row starts without them.
                            temp.acvFinalKind = null;
                            temp.acvFinalDate = null;
                            temp.FK_VisaNo = 0;
                            temp.FK_DetailNo = 0;

                            // Only zero sub-numbers are replaced, in row order; e.g. rows with 0,
                            // 5 and 0 become 1, 5 and 2.
                            if (temp.acvSubNo == 0)
                                temp.acvSubNo = maxAcvSubNo++;

                            actPayVisaSave.Add(temp);
                        }


                        // Rows are added only after the whole loop has passed the amount check,
                        // then saved with one Save call.
                        using (var dao = new actPayVisaDAO())
                        {

                            foreach (actPayVisa tx in actPayVisaSave)
                            {
                                // The pre-pay flag is cleared on every inserted row.
                                tx.acvPrePayFlag = null;
                                dao.Add(tx);
                            }

                            dao.Save();
                            dao.Dispose();
                        }

                        #endregion

                        #region 委辦明細


                        // For option "B", one over-against row is built per kept grid row, copied
                        // from that row's estimate record.
                        if (isOverAgainst)
                        {

                            List<tsbEstimateOverAgainst> overAdataList = new List<tsbEstimateOverAgainst>();
                            

                            using (var dao = new tsbEstimateDAO())
                            {
                                foreach (actEstimateAuditDAO.ModifyGVShowView x in gvSAVE)
                                {
                                    // The estimate is looked up by year, acmNo, acvNo and acmNo2,
                                    // with the other two arguments fixed at 1.
                                    tsbEstimate estData = dao.getData(DBConver.ToShort(x.acmYear), (int)x.acmNo, (int)x.acvNo, 1, (int)x.acmNo2, 1);
                                    if (estData != null)
                                    {
                                        tsbEstimateOverAgainst data = new tsbEstimateOverAgainst();
                                        data.tsbYear = estData.tsbYear;
                                        data.tsbEstimateNo = estData.tsbEstimateNo;
                                        data.tsbApplyNo = estData.tsbApplyNo;
                                        data.tsbApplySeq = estData.tsbApplySeq;
                                        data.tsbDecideNo = estData.tsbDecideNo;
                                        data.tsbDecideSeq = estData.tsbDecideSeq;
                                        data.tsbEstimateType = "1"; //1:補助,2:獎助.
                                        data.tsbBgtYear = estData.tsbBgtYear;
                                        data.tsbBgtMonth = estData.tsbBgtMonth;
                                        data.tsbPlanCode = estData.tsbPlanCode;
                                        data.tsbOutlayYear = estData.tsbOutlayYear;
                                        data.tsbOutlayCode = estData.tsbOutlayCode;
                                        data.tsbBgtSourceCode = estData.tsbBgtSourceCode;
                                        data.tsbAccKind = estData.tsbAccKind;
                                        data.tsbBizCode = estData.tsbBizCode;
                                        data.tsbBgtDepCode = estData.tsbBgtDepCode;
                                        // The audited amount is copied as entered, not as the
                                        // absolute value used for the detail rows.
                                        data.tsbEstiOverAgainstMoney = x.ReceiptAuditMoney;
                                        data.tsbPassFlag = "1";
                                        data.tsbPassDTime = Convert.ToDateTime((DefYear + 1911).ToString() + "/12/31");
                                        data.tsbPassUser = Session["default_UserName"].ToString();
                                        data.tsbEstiOverAgainstDate = DateTime.Now.Date;
                                        data.tsbCreateDTime = DateTime.Now;
                                        data.tsbCreateUser = Session["default_UserName"].ToString();
                                        data.tsbIsAudit = "1";

                                        overAdataList.Add(data);
                                    }
                                    else
                                    {
                                        // One missing estimate aborts the whole save, so the
                                        // header and detail rows saved earlier in this scope are
                                        // rolled back.
                                        MyLibrary.JavaScriptExt.Alert("估列主檔資料找不到");
                                        return;
                                    }
                                }
                            }

                            // With option "B" and no kept rows, this return also rolls back the
                            // header and detail rows.
                            if (!(overAdataList.Count > 0))
                            {
                                MyLibrary.JavaScriptExt.Alert("委辦估列審定資料沒有需要寫入");
                                return;
                            }

                            using (var dao = new tsbEstimateOverAgainstDAO())
                            {
                                foreach (tsbEstimateOverAgainst data in overAdataList)
                                {
                                    dao.Add(data);
                                }
                                dao.Save();
                                dao.Dispose();
                            }
                        }

                        #endregion

                    }
                    else if (FormStatus == PageFormStatus.Edit)
                    {
                        // Edit path: the same three tables are updated in place instead of
                        // inserted.
                        actPay actData;

                        #region 報支

                        using (var dao = new actPayDAO())
                        {
                            // The header is found by acmNo, acmYear, acpPayNo and acpPayYear from
                            // the form; if none is found, nothing has been written yet.
                            actData = dao.getData(DBConver.ToInt(editDatas["acmNo"]), DBConver.ToShort(editDatas["acmYear"]), DBConver.ToShort(editDatas["acpPayNo"]), DBConver.ToShort(editDatas["acpPayYear"]));
                            if (actData == null)
                            {
                                MyLibrary.JavaScriptExt.Alert("儲存編輯，找不到報支主檔資料");
                                return;
                            }
                            actData.acpPayName = editDatas["PayName"];
                            actData.acpMemo = editDatas["Memo"];
                            actData.acpSubMemo = editDatas["SubMemo"];
                            actData.acpModifyUser = Session["default_UserName"].ToString();
                            actData.acpModifyDTime = DateTime.Now;
                            // acpMoney is set to 0 on every edit, as on insert.
                            actData.acpMoney = 0;
                            actData.acpMarkDate = DBConver.ToDate(editDatas["AcpMarkDate"]);
                            // Save is called after changing fields of the object getData returned,
                            // with no Add or update call.
                            dao.Save();
                            dao.Dispose();
                        }


                        #endregion

                        #region 明細

                        using (var dao = new actPayVisaDAO())
                        {
                            foreach (actEstimateAuditDAO.ModifyGVShowView x in gvSAVE)
                            {
                                #region 請款/預付檢查
                                if (Math.Abs(DBConver.ToDecimal(x.ReceiptAuditMoney)) > x.acvMoney)
                                {
                                    MyLibrary.JavaScriptExt.Alert("審定金額不可大於動支金額");
                                    return;
                                }
                                #endregion


                                // KeyArrayEdit is split here, not KeyArray. Positions 1, 3, 5, 0,
                                // 9, 8, 2, 4, 6 and 10 are passed to getData in that order, and
                                // position 7 is not used.
                                string[] tmpKeyArray = x.KeyArrayEdit.Split(':');

                                if (tmpKeyArray.Length > 0)
                                {
                                    actPayVisa temp = dao.getData(DBConver.ToInt(tmpKeyArray[1]), DBConver.ToShort(tmpKeyArray[3]), DBConver.ToShort(tmpKeyArray[5]), DBConver.ToShort(tmpKeyArray[0]), DBConver.ToShort(tmpKeyArray[9]), DBConver.ToShort(tmpKeyArray[8]), DBConver.ToShort(tmpKeyArray[2]), DBConver.ToShort(tmpKeyArray[4]), DBConver.ToShort(tmpKeyArray[6]), DBConver.ToShort(tmpKeyArray[10]));
                                    if (actData != null)
                                    {
                                        // Same amount rule as on insert: acvMoney is zeroed and
                                        // the absolute audited amount goes into acvAdjustMoney.
                                        temp.acvMoney = 0;
                                        temp.acvAdjustMoney = Math.Abs(DBConver.ToDecimal(x.ReceiptAuditMoney));
                                    }
                                }


                            }

                            dao.Save();
                            dao.Dispose();
                        }
                        #endregion

                        #region 委辦明細

                        // Existing over-against rows are found with the same keys as on insert; a
                        // missing one stops the save and rolls back the header and detail changes.
                        if (isOverAgainst)
                        {
                            using (var dao = new tsbEstimateOverAgainstDAO())
                            {
                                foreach (actEstimateAuditDAO.ModifyGVShowView x in gvSAVE) 
                                {
                                    tsbEstimateOverAgainst data = dao.getData(DBConver.ToShort(x.acmYear), (int)x.acmNo, (int)x.acvNo, 1, (int)x.acmNo2, 1);
                                    if (data == null)
                                    {
                                        MyLibrary.JavaScriptExt.Alert("編輯儲存，無估列審定資料可以編輯");
                                        return;
                                    }
                                    // The amount is copied unchanged, as on insert.
                                    data.tsbEstiOverAgainstMoney = x.ReceiptAuditMoney;
                                    data.tsbIsAudit = "1";
                                    data.tsbModifyUser = Session["default_UserName"].ToString();
                                    data.tsbModifyDTime = DateTime.Now;
                                }
                                dao.Save();
                                dao.Dispose();
                            } 
                        }

                        #endregion
                    }

                    #endregion

                    // Reached only after every write succeeded; completing marks the transaction
                    // to commit when the scope is disposed.
                    trans.Complete();

                    // The script calls closeDlgAndRefresh in the parent window with the success
                    // message and 'btnPage'.
                    string strMsg = @"
                    <script>
                    parent.closeDlgAndRefresh('儲存成功', 'btnPage');
                    </script>";

                    // Response.End stops the page here, so nothing else is rendered after the
                    // script.
                    Response.Write(strMsg);
                    Response.End();

                }
                catch (Exception ex)
                {
                    // Any exception, including a missing form key or session value, is shown
                    // through ShowErrorMsg with the action name, and the scope is left
                    // uncompleted.
                    ShowErrorMsg("儲存", ex);
                }
            }


        }

        /// <summary>
        /// Deletes the pay header, the detail rows of the kept grid rows and, for option "B", their
        /// over-against rows, all in one TransactionScope and without the checks the save runs.
        /// </summary>
        protected void btnDel_Click(object sender, EventArgs e)
        {
            using (TransactionScope trans = new TransactionScope())
            {
                try
                {
                    // Only rows still in ViewState with a null or "0" pre-pay flag are deleted;
                    // rows removed earlier with the detail delete button are not touched.
                    List<actEstimateAuditDAO.ModifyGVShowView> gv = (ViewState["GViewData"] as List<actEstimateAuditDAO.ModifyGVShowView>);

                    List<actEstimateAuditDAO.ModifyGVShowView> gvSAVE = gv.Where(x => (x.acvPrePayFlag ?? "0") == "0").ToList();

                    Dictionary<string, string> editDatas = new Dictionary<string, string>();

                    WebControlExt.GetControlsValue(FormView1, editDatas);

                    bool isOverAgainst = HidacmKidNumOption.Value.Equals("B");


                    
                    actPay data;
                    using (var dao = new actPayDAO())
                    {
                        // Uses the same header lookup as the edit path.
                        data = dao.getData(DBConver.ToInt(editDatas["acmNo"]), DBConver.ToShort(editDatas["acmYear"]), DBConver.ToShort(editDatas["acpPayNo"]), DBConver.ToShort(editDatas["acpPayYear"]));
                
                        dao.Del(data);
                        dao.Save();
                        dao.Dispose();
                    }

                    // Detail rows are found through KeyArrayEdit, with the same positional order
                    // as the edit path.
                    using (var dao = new actPayVisaDAO())
                    {
                        foreach (actEstimateAuditDAO.ModifyGVShowView x in gvSAVE) 
                        {
                            string[] tmpKeyArray = x.KeyArrayEdit.Split(':');

                            if (tmpKeyArray.Length > 0)
                            {
                                actPayVisa temp = dao.getData(DBConver.ToInt(tmpKeyArray[1]), DBConver.ToShort(tmpKeyArray[3]), DBConver.ToShort(tmpKeyArray[5]), DBConver.ToShort(tmpKeyArray[0]), DBConver.ToShort(tmpKeyArray[9]), DBConver.ToShort(tmpKeyArray[8]), DBConver.ToShort(tmpKeyArray[2]), DBConver.ToShort(tmpKeyArray[4]), DBConver.ToShort(tmpKeyArray[6]), DBConver.ToShort(tmpKeyArray[10]));

                                dao.Del(temp);
                            }
                        }

                        dao.Save();
                        dao.Dispose();
                    }
                    

                    if (isOverAgainst)
                    {
                        using (var dao = new tsbEstimateOverAgainstDAO())
                        {
                            foreach (actEstimateAuditDAO.ModifyGVShowView x in gvSAVE)
                            {
                                // Uses the same estimate keys as the save, including the two
                                // arguments fixed at 1.
                                tsbEstimateOverAgainst dataover = dao.getData(DBConver.ToShort(x.acmYear), (int)x.acmNo, (int)x.acvNo, 1, (int)x.acmNo2, 1);
                                dao.Del(dataover);
                            }
                            dao.Save();
                            dao.Dispose();
                        } 
                    }

                    // As in the save, the transaction commits only if every delete above
                    // succeeded.
                    trans.Complete();

                    string strMsg = @"
<script>
parent.closeDlgAndRefresh('刪除成功', 'btnPage');
</script>";

                    Response.Write(strMsg);
                    Response.End();

                }
                catch (Exception ex)
                {
                    ShowErrorMsg("刪除", ex);
                }
            }
        }

        /// <summary>
        /// Re-queries the grid rows with the header's keys and appends those whose KeyArray is not
        /// already in the list. Rows removed earlier come back, while rows still present keep their
        /// edited amounts; e.g. with A and C in the list and the query returning A, B and C, only B
        /// is added.
        /// </summary>
        protected void btnAddDtl_Click(object sender, EventArgs e)
        {
            List<actEstimateAuditDAO.ModifyGVShowView> gv = ((List<actEstimateAuditDAO.ModifyGVShowView>)ViewState["GViewData"]);
            actEstimateAuditDAO.ModifyFVShowView fv = ((ViewState["FViewData"]) as actEstimateAuditDAO.ModifyFVShowView);

            using (var dao = new actEstimateAuditDAO())
                gv.AddRange(dao.get_Modify_actEstimateAudit_GVData(fv.acmYear, fv.acmNo, fv.acmNo1, fv.acmNo2, fv.acvNo, fv.acvNo1, fv.acvNo2, fv.acmNoPrv, fv.acpPayYear, fv.acpPayNo).Where(x => !gv.Any(y => y.KeyArray == x.KeyArray)));
            
            // The extended list is written back so later detail buttons and the save see the added
            // rows.
            ViewState["GViewData"] = gv;
            GridView1.DataSource = gv;
            GridView1.DataBind();
            ((Label)FormView1.FindControl("lblAcpMoneyALL")).Text = DBConver.ToMoney(gv.Sum(x => x.ReceiptAuditMoney));

        }

        /// <summary>
        /// Sets the audited amount of the row whose KeyArray equals the trimmed txtKeyArray text,
        /// then rebinds the grid and refreshes the total label.
        /// </summary>
        protected void btnModifyDtl_Click(object sender, EventArgs e)
        {
            List<actEstimateAuditDAO.ModifyGVShowView> gv = ((List<actEstimateAuditDAO.ModifyGVShowView>)ViewState["GViewData"]);
            if (gv != null && gv.Count > 0)
            {
                actEstimateAuditDAO.ModifyGVShowView data = gv.Where(x => x.KeyArray == txtKeyArray.Text.Trim()).FirstOrDefault();

                if (data == null)
                {
                    MyLibrary.JavaScriptExt.Alert("尚未選擇要修改的項目！");
                }
                else
                {
                    // Negative input is refused before any change, so the row keeps its previous
                    // amount.
                    if (DBConver.ToDecimal(txtReceiptAuditMoney.Text) < 0)
                    {
                        MyLibrary.JavaScriptExt.Alert("減列金額不可輸入負值");
                        return;
                    }
                    // The change is made on the object inside gv, so writing gv back to ViewState
                    // keeps it; e.g. rows of 100 and 250 with the second set to 50 make the label
                    // show 150.
                    data.ReceiptAuditMoney = DBConver.ToDecimal(txtReceiptAuditMoney.Text);
                    ViewState["GViewData"] = gv;
                    GridView1.DataSource = gv;
                    GridView1.DataBind();
                    ((Label)FormView1.FindControl("lblAcpMoneyALL")).Text = DBConver.ToMoney(gv.Sum(x => x.ReceiptAuditMoney));
                }
            }
            else
                MyLibrary.JavaScriptExt.Alert("尚未點選要修改的核定明細！");
        }

        /// <summary>
        /// Removes every row whose KeyArray equals the trimmed txtKeyArray text. Only the ViewState
        /// list changes, so the removed rows are left out of a later save or delete.
        /// </summary>
        protected void btnDeleteDtl_Click(object sender, EventArgs e)
        {
            List<actEstimateAuditDAO.ModifyGVShowView> gv = ((List<actEstimateAuditDAO.ModifyGVShowView>)ViewState["GViewData"]);
            // A null list short-circuits before RemoveAll, and a removal count of zero means no
            // row matched; both cases show the same alert.
            if (gv == null || gv.RemoveAll(x => x.KeyArray == txtKeyArray.Text.Trim()) == 0)
            {
                MyLibrary.JavaScriptExt.Alert("尚未選擇要刪除的項目！");
                return;
            }
            ViewState["GViewData"] = gv;
            GridView1.DataSource = gv;
            GridView1.DataBind();
            ((Label)FormView1.FindControl("lblAcpMoneyALL")).Text = DBConver.ToMoney(gv.Sum(x => x.ReceiptAuditMoney));
        }



    }
}
