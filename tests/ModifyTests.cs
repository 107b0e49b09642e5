/*
 * Exercises the audit editor in each FormStatus mode against the sample data. It covers which
 * buttons show, how changing, removing and restoring lines moves the grid and the total, and the
 * order in which saving checks fields. It also checks what new, edited and deleted audits leave in
 * actPay, actPayVisa and tsbEstimateOverAgainst. Open builds the Keys JSON the list would pass,
 * and Count reads the database directly after each action.
 */
using System;
using Xunit;

/// <summary>Modify.aspx: the audit editor, opened as the list opens it.</summary>
public class ModifyTests
{
    readonly Site site = new Site();
    /// <summary>
    /// Date, memo and sub-memo are the three fields a save checks before the amounts; tests pass a
    /// growing prefix of them.
    /// </summary>
    static readonly string[] Header = { "txtAcpMarkDate=2026/12/01", "txtMemo=核銷", "txtSubMemo=控帳" };

    /// <summary>
    /// Year fields are fixed at 115 and the secondary numbers at 0, so only the main number, line
    /// number and pay number vary.
    /// </summary>
    Site Open(string status, string option, int acmNo, int acvNo, int acpPayNo)
    {
        return site.Get("Modify.aspx?FormStatus=" + status + "&acmKidNumOption=" + option + "&Keys=" + Uri.EscapeDataString(
            "{\"acmYear\":115,\"acmNo\":" + acmNo + ",\"acmNo1\":0,\"acmNo2\":0,\"acvNo\":" + acvNo + ",\"acvNo1\":0,\"acvNo2\":0,\"acmNoPrv\":0,\"acpPayYear\":115,\"acpPayNo\":" + acpPayNo + "}"));
    }

    /// <summary>
    /// count(*) comes back as a boxed number; converting it to text lets it be compared with string
    /// literals.
    /// </summary>
    static string Count(string sql) { return Convert.ToString(Site.Sql("select count(*) from " + sql)); }

    [Fact]
    public void Each_mode_shows_header_lines_total_and_only_its_buttons()
    {
        Open("AddNew", "A", 1, 1, 1);
        // Grid rows read KeyArray|paid|audited; a new audit starts with both lines of acmNo 1
        // audited at 0.
        Assert.Equal(new[] { "115:1:1:0:0:0:0:0:115:1:1|1000|0", "115:1:1:0:0:0:0:0:115:2:2|300|0" }, site.Rows);
        Assert.Equal("辦公用品採購", site.Text("lblacmMemo"));
        Assert.Contains("id=\"btnSave\"", site.Html);
        Assert.DoesNotContain("id=\"btnDelete\"", site.Html);
        // Edit loads the existing audit, with its memo and a total of 100.
        Open("Edit", "A", 4, 1, 2);
        Assert.Equal("100", site.Text("lblAcpMoneyALL"));
        Assert.Equal("維護審定", site.Value("FormView1_txtMemo"));
        Assert.DoesNotContain("id=\"btnDelete\"", site.Html);
        Open("Query", "A", 4, 1, 2);
        Assert.DoesNotContain("id=\"btnSave\"", site.Html);
        Assert.DoesNotContain("id=\"btnDelete\"", site.Html);
        Assert.DoesNotContain("id=\"editDiv\"", site.Html);
        Assert.Contains("disabled", site.Html);
        // This mode only allows deleting, and its close button just closes the dialog.
        Open("UpdateBySubprogram", "A", 4, 1, 2);
        Assert.DoesNotContain("id=\"btnSave\"", site.Html);
        Assert.DoesNotContain("id=\"editDiv\"", site.Html);
        Assert.Contains("id=\"btnDelete\"", site.Html);
        Assert.Contains("onclick=\"parent.closeDlg(); return false;\" id=\"btnClose\"", site.Html);
    }

    [Fact]
    public void A_line_amount_changes_the_grid_and_total_and_a_negative_or_no_selection_is_refused()
    {
        Open("AddNew", "A", 1, 1, 1).Post("btnModifyDtl", "txtKeyArray=115:1:1:0:0:0:0:0:115:2:2", "txtReceiptAuditMoney=120");
        Assert.Equal("115:1:1:0:0:0:0:0:115:2:2|300|120", site.Rows[1]);
        Assert.Equal("120", site.Text("lblAcpMoneyALL"));
        site.Post("btnModifyDtl", "txtKeyArray=115:1:1:0:0:0:0:0:115:2:2", "txtReceiptAuditMoney=-5");
        Assert.Equal(new[] { "減列金額不可輸入負值" }, site.Alerts);
        site.Post("btnModifyDtl", "txtKeyArray=", "txtReceiptAuditMoney=5");
        Assert.Equal(new[] { "尚未選擇要修改的項目！" }, site.Alerts);
        // Taking out the first line, audited at 0, leaves the total at 120.
        site.Post("btnDeleteDtl", "txtKeyArray=115:1:1:0:0:0:0:0:115:1:1");
        Assert.Equal("120", site.Text("lblAcpMoneyALL"));
    }

    [Fact]
    public void A_line_is_taken_out_and_put_back()
    {
        Open("AddNew", "A", 1, 1, 1).Post("btnModifyDtl", "txtKeyArray=115:1:1:0:0:0:0:0:115:2:2", "txtReceiptAuditMoney=120");
        site.Post("btnDeleteDtl", "txtKeyArray=115:1:1:0:0:0:0:0:115:2:2");
        Assert.Equal(new[] { "115:1:1:0:0:0:0:0:115:1:1|1000|0" }, site.Rows);
        Assert.Equal("0", site.Text("lblAcpMoneyALL"));
        site.Post("btnDeleteDtl", "txtKeyArray=");
        Assert.Equal(new[] { "尚未選擇要刪除的項目！" }, site.Alerts);
        // Adding back restores the removed line with its audited amount reset to 0, not the 120 it
        // had.
        site.Post("btnAddDtl");
        Assert.Equal(new[] { "115:1:1:0:0:0:0:0:115:1:1|1000|0", "115:1:1:0:0:0:0:0:115:2:2|300|0" }, site.Rows);
    }

    [Fact]
    public void Save_new_checks_each_field_then_writes_the_audit_and_its_lines()
    {
        Open("AddNew", "A", 1, 1, 1).Post("btnModifyDtl", "txtKeyArray=115:1:1:0:0:0:0:0:115:2:2", "txtReceiptAuditMoney=301");
        // Each save returns only the first failing check, in the order date, memo, sub-memo, then
        // amount; 301 exceeds the line's paid 300.
        Assert.Equal(new[] { "請點選一筆核銷日期" }, site.Post("btnSave").Alerts);
        Assert.Equal(new[] { "核銷事由不可空白" }, site.Post("btnSave", Header[0]).Alerts);
        Assert.Equal(new[] { "控帳事由不可空白" }, site.Post("btnSave", Header[0], Header[1]).Alerts);
        Assert.Equal(new[] { "審定金額不可大於動支金額" }, site.Post("btnSave", Header).Alerts);
        Assert.Equal("0", Count("actPay where acpPayKind = '2' and acmNo = 1"));
        // Lowering the amount to the full 300 lets the save pass.
        site.Post("btnModifyDtl", "txtKeyArray=115:1:1:0:0:0:0:0:115:2:2", "txtReceiptAuditMoney=300").Post("btnSave", Header);
        Assert.Contains("parent.closeDlgAndRefresh('儲存成功', 'btnPage');", site.Html);
        // The new audit takes pay number 3 for acmNo 1 and records user demo and unit A01;
        // PostgreSQL compares the row tuple column by column.
        Assert.Equal("1", Count("actPay where (acmNo, acpPayNo, acpPayKind, acpMemo, acpSubMemo, acpMarkDate, acpCreateUser, acpMarkUnitNo) = (1, 3, '2', '核銷', '控帳', '2026-12-01', 'demo', 'A01')"));
        // Both lines are copied with acvMoney 0 and their audited amounts, 0 and 300.
        Assert.Equal("2", Count("actPayVisa where acmNo = 1 and acpPayNo = 3 and acvMoney = 0 and acvAdjustMoney in (0, 300)"));
        // Option A writes no estimate row.
        Assert.Equal("0", Count("tsbEstimateOverAgainst where tsbApplyNo = 1"));
    }

    [Fact]
    public void Save_new_for_a_commissioned_menu_writes_the_estimate_and_rolls_back_when_one_is_missing()
    {
        Open("AddNew", "B", 2, 1, 1).Post("btnModifyDtl", "txtKeyArray=115:2:1:0:0:0:0:0:115:1:1", "txtReceiptAuditMoney=250").Post("btnSave", Header);
        // Option B also writes an estimate row: estimate 2, apply number 1, amount 250, flag '1'.
        Assert.Equal("1", Count("tsbEstimateOverAgainst where (tsbEstimateNo, tsbApplyNo, tsbEstiOverAgainstMoney, tsbIsAudit, tsbPassUser) = (2, 1, 250, '1', 'demo')"));
        // acmNo 3 has no estimate master, so the whole save is rolled back: no audit header is
        // written, and actPayVisa keeps only its one sample row.
        Open("AddNew", "B", 3, 1, 1).Post("btnSave", Header);
        Assert.Equal(new[] { "估列主檔資料找不到" }, site.Alerts);
        Assert.Equal("0", Count("actPay where acmNo = 3 and acpPayKind = '2'"));
        Assert.Equal("1", Count("actPayVisa where acmNo = 3"));
    }

    [Fact]
    public void Save_edit_changes_the_audit_its_lines_and_estimate_or_says_the_audit_is_gone()
    {
        // Only the memo changes in the header, while the line's amount and the estimate both
        // become 150.
        Open("Edit", "B", 2, 2, 2).Post("btnModifyDtl", "txtKeyArray=115:2:2:0:0:0:0:0:115:2:1", "txtReceiptAuditMoney=150").Post("btnSave", "txtMemo=改過");
        Assert.Contains("儲存成功", site.Html);
        Assert.Equal("1", Count("actPay where acmNo = 2 and acpPayNo = 2 and acpMemo = '改過' and acpModifyUser = 'demo'"));
        Assert.Equal("1", Count("actPayVisa where acmNo = 2 and acpPayNo = 2 and acvAdjustMoney = 150"));
        Assert.Equal("1", Count("tsbEstimateOverAgainst where tsbApplyNo = 2 and tsbEstiOverAgainstMoney = 150"));
        Open("Edit", "A", 4, 1, 2);
        // The audit is removed behind the open page, so the save must report it missing.
        Site.Sql("delete from actPay where acmNo = 4 and acpPayNo = 2");
        Assert.Equal(new[] { "儲存編輯，找不到報支主檔資料" }, site.Post("btnSave").Alerts);
    }

    [Fact]
    public void Delete_removes_the_audit_its_lines_and_estimate_and_a_failure_is_shown()
    {
        Open("UpdateBySubprogram", "B", 2, 2, 2).Post("btnDelete");
        Assert.Contains("parent.closeDlgAndRefresh('刪除成功', 'btnPage');", site.Html);
        Assert.Equal("0", Count("actPay where acmNo = 2 and acpPayNo = 2"));
        Assert.Equal("0", Count("actPayVisa where acmNo = 2 and acpPayNo = 2"));
        // After the delete the estimate table is empty altogether.
        Assert.Equal("0", Count("tsbEstimateOverAgainst"));
        Open("UpdateBySubprogram", "A", 4, 1, 2);
        // With the header gone the delete fails and says so, and the lines stay, so nothing is
        // partly removed.
        Site.Sql("delete from actPay where acmNo = 4 and acpPayNo = 2");
        Assert.StartsWith("刪除失敗", site.Post("btnDelete").Alerts[0]);
        Assert.Equal("1", Count("actPayVisa where acmNo = 4 and acpPayNo = 2"));
    }
}
