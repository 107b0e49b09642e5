/*
 * Queries behind the estimate-audit screens. The list method pages one year's pay-visa rows joined
 * with their pay and mark rows. A selected row's keys feed the header and detail methods, which
 * behave differently when acpPayNo is 0 (adding an audit) or names an existing audit pay.
 * getMaxactPayNo, SetActPayData and SetActPayVisaData supply the number, pay header and detail
 * copies for a new audit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using DBModel;

namespace ShareTable.DAO
{
    /// <summary>
    /// 估列審定：清單、審定畫面的表頭與明細、新增審定的預設資料
    /// </summary>
    public class actEstimateAuditDAO : DAO
    {
        /// <summary>
        /// 清單的一筆報支明細(其鍵值以 JSON 傳給審定畫面)
        /// </summary>
        [Serializable]
        public class actEstimateAudit
        {
            /// <summary>
            /// These properties are filled by column name from v.* plus the joined acpPayKind,
            /// acmWordNum and acmMemo.
            /// </summary>
            public short acmYear { get; set; }
            public int acmNo { get; set; }
            public short acmNo1 { get; set; }
            public short acmNo2 { get; set; }
            public short acvNo { get; set; }
            public short acvNo1 { get; set; }
            public short acvNo2 { get; set; }
            public short acmNoPrv { get; set; }
            public short acpPayYear { get; set; }
            public short acpPayNo { get; set; }
            public short acvSubNo { get; set; }
            public string acpPayKind { get; set; }
            public string acmWordNum { get; set; }
            public string acmMemo { get; set; }
            public decimal acvMoney { get; set; }
            public decimal acvAdjustMoney { get; set; }
        }

        /// <summary>
        /// 審定明細(KeyArray：報支明細的 11 個鍵值，以 : 相連)
        /// </summary>
        [Serializable]
        public class ModifyGVShowView
        {
            public short acmYear { get; set; }
            public int acmNo { get; set; }
            public short acvNo { get; set; }
            public short acmNo2 { get; set; }
            public string KeyArray { get; set; }
            /// <summary>
            /// Set only when editing an existing audit; null while adding.
            /// </summary>
            public string KeyArrayEdit { get; set; }
            public string acvPrePayFlag { get; set; }
            public decimal acvMoney { get; set; }
            /// <summary>
            /// The audited adjustment for kind '2' rows, and 0 for original pay rows.
            /// </summary>
            public decimal ReceiptAuditMoney { get; set; }
        }

        /// <summary>
        /// 審定表頭
        /// </summary>
        [Serializable]
        public class ModifyFVShowView
        {
            /// <summary>
            /// Key fields are int here, although the list row uses short; the header query echoes
            /// them back from its parameters.
            /// </summary>
            public int acmYear { get; set; }
            public int acmNo { get; set; }
            public int acmNo1 { get; set; }
            public int acmNo2 { get; set; }
            public int acvNo { get; set; }
            public int acvNo1 { get; set; }
            public int acvNo2 { get; set; }
            public int acmNoPrv { get; set; }
            public int acpPayYear { get; set; }
            public int acpPayNo { get; set; }
            public string acmWordNum { get; set; }
            public string acmMemo { get; set; }
            public DateTime? AcpMarkDate { get; set; }
            public string Memo { get; set; }
            public string SubMemo { get; set; }
            public string PayName { get; set; }
            /// <summary>
            /// Not selected by the header query, so it stays 0.
            /// </summary>
            public decimal AcpMoneyALL { get; set; }
        }

        /// <summary>
        /// Shared by the count and page queries so both see the same rows; each like pattern wraps
        /// the input in %, so a search value matches anywhere in the text.
        /// </summary>
        private const string DefaultFrom = @" from actPayVisa v join actPay p using (acmYear, acmNo, acpPayYear, acpPayNo) join actMark m using (acmYear, acmNo)
 where acmYear = @Year and m.acmWordNum like '%' || @acmWordNum || '%' and m.acmMemo like '%' || @acmMemo || '%'";

        /// <summary>
        /// 清單：年度的報支明細，依會簽編號、用途說明查詢，分頁
        /// </summary>
        public List<actEstimateAudit> get_Default_actEstimateAudit_GVData(Dictionary<string, string> searchValue, string acmKidNumOption, int pageIndex, int pageSize, ref int count)
        {
            // searchValue must hold Year, acmWordNum and acmMemo; a missing key throws
            // KeyNotFoundException.
            var args = new { Year = Convert.ToInt16(searchValue["Year"]), acmWordNum = searchValue["acmWordNum"], acmMemo = searchValue["acmMemo"], pageIndex, pageSize };
            using (var conn = Open())
            {
                // count receives the total before paging, so the caller can size its pager.
                count = conn.ExecuteScalar<int>("select count(*)" + DefaultFrom, args);
                // pageIndex is zero-based: pageIndex 2 with pageSize 10 gives offset 20, which is
                // rows 21 to 30. The order by lists eleven key columns, giving a fixed order
                // across pages.
                return conn.Query<actEstimateAudit>("select v.*, p.acpPayKind, m.acmWordNum, m.acmMemo" + DefaultFrom
                    + " order by acmYear, acmNo, acvNo, acmNo1, acvNo1, acmNo2, acvNo2, acmNoPrv, acpPayYear, acpPayNo, acvSubNo limit @pageSize offset @pageIndex * @pageSize", args).ToList();
            }
        }

        /// <summary>
        /// 審定明細：acpPayNo 為 0(新增)時為符合鍵值的報支明細，否則為該審定的明細；acvMoney 為所審定明細的報支金額
        /// </summary>
        public List<ModifyGVShowView> get_Modify_actEstimateAudit_GVData(int acmYear, int acmNo, int acmNo1, int acmNo2, int acvNo, int acvNo1, int acvNo2, int acmNoPrv, int acpPayYear, int acpPayNo)
        {
            using (var conn = Open())
            {
                // Nine key columns select one line's visa rows; acpPayNo and acvSubNo stay open.
                // Because and binds tighter than or, acpPayNo 0 picks the original non-'2' rows
                // and any other value picks that audit pay's rows. KeyArray joins eleven keys with
                // ':', e.g. 113:5:1:0:0:0:0:0:113:2:1. acvMoney sums actPayVisaPaid over the same
                // keys except acpPayNo.
                var rows = conn.Query<ModifyGVShowView>(@"select v.acmYear, v.acmNo, v.acvNo, v.acmNo2, v.acvPrePayFlag,
 concat_ws(':', v.acmYear, v.acmNo, v.acvNo, v.acmNo1, v.acvNo1, v.acmNo2, v.acvNo2, v.acmNoPrv, v.acpPayYear, v.acpPayNo, v.acvSubNo) KeyArray,
 case p.acpPayKind when '2' then v.acvAdjustMoney else 0 end ReceiptAuditMoney,
 (select sum(w.acvMoney) from actPayVisaPaid w where (w.acmYear, w.acmNo, w.acvNo, w.acmNo1, w.acvNo1, w.acmNo2, w.acvNo2, w.acmNoPrv, w.acpPayYear, w.acvSubNo)
  = (v.acmYear, v.acmNo, v.acvNo, v.acmNo1, v.acvNo1, v.acmNo2, v.acvNo2, v.acmNoPrv, v.acpPayYear, v.acvSubNo)) acvMoney
 from actPayVisa v join actPay p using (acmYear, acmNo, acpPayYear, acpPayNo)
 where (v.acmYear, v.acmNo, v.acmNo1, v.acmNo2, v.acvNo, v.acvNo1, v.acvNo2, v.acmNoPrv, v.acpPayYear) = (@acmYear, @acmNo, @acmNo1, @acmNo2, @acvNo, @acvNo1, @acvNo2, @acmNoPrv, @acpPayYear)
 and (@acpPayNo = 0 and p.acpPayKind <> '2' or v.acpPayNo = @acpPayNo) order by v.acpPayNo, v.acvSubNo",
                    new { acmYear, acmNo, acmNo1, acmNo2, acvNo, acvNo1, acvNo2, acmNoPrv, acpPayYear, acpPayNo }).ToList();
                if (acpPayNo != 0) rows.ForEach(x => x.KeyArrayEdit = x.KeyArray);
                return rows;
            }
        }

        /// <summary>
        /// 審定表頭：動支的會簽編號、用途說明，與審定報支(acpPayNo 不為 0 時)的欄位
        /// </summary>
        public ModifyFVShowView get_Modify_actEstimateAudit_FVData(int acmYear, int acmNo, int acmNoPrv, int acpPayYear, int acpPayNo, int acmNo1, int acmNo2, int acvNo, int acvNo1, int acvNo2, string acmKidNumOption)
        {
            // Parameter order differs from the detail method: acmNoPrv, acpPayYear and acpPayNo
            // come before acmNo1. The left join keeps the mark row when no pay matches, as with
            // acpPayNo 0, and leaves the pay fields null; First throws when the mark row is
            // missing.
            using (var conn = Open())
                return conn.Query<ModifyFVShowView>(@"select @acmYear acmYear, @acmNo acmNo, @acmNo1 acmNo1, @acmNo2 acmNo2, @acvNo acvNo, @acvNo1 acvNo1, @acvNo2 acvNo2,
 @acmNoPrv acmNoPrv, @acpPayYear acpPayYear, @acpPayNo acpPayNo, m.acmWordNum, m.acmMemo,
 p.acpMarkDate AcpMarkDate, p.acpMemo Memo, p.acpSubMemo SubMemo, p.acpPayName PayName
 from actMark m left join actPay p on (p.acmYear, p.acmNo, p.acpPayYear, p.acpPayNo) = (m.acmYear, m.acmNo, @acpPayYear, @acpPayNo)
 where (m.acmYear, m.acmNo) = (@acmYear, @acmNo)",
                    new { acmYear, acmNo, acmNoPrv, acpPayYear, acpPayNo, acmNo1, acmNo2, acvNo, acvNo1, acvNo2 }).First();
        }

        /// <summary>
        /// 下一個可用的報支序號
        /// </summary>
        public int getMaxactPayNo(int acmYear, int acmNo, int acpPayYear)
        {
            // Returns the highest existing number plus one, or 1 when there is none: with pays 1
            // to 3 it returns 4.
            using (var conn = Open())
                return conn.ExecuteScalar<int>("select coalesce(max(acpPayNo), 0) + 1 from actPay where (acmYear, acmNo, acpPayYear) = (@acmYear, @acmNo, @acpPayYear)", new { acmYear, acmNo, acpPayYear });
        }

        /// <summary>
        /// 新增審定報支的預設資料：取自該動支的第一筆報支
        /// </summary>
        public actPay SetActPayData(short acmYear, int acmNo, string acmKidNumOption)
        {
            // Excludes audit rows and takes the earliest by acpPayYear, acpPayNo; First throws
            // when the mark has no original pay.
            using (var conn = Open())
                return conn.Query<actPay>("select * from actPay where (acmYear, acmNo) = (@acmYear, @acmNo) and acpPayKind <> '2' order by acpPayYear, acpPayNo limit 1", new { acmYear, acmNo }).First();
        }

        /// <summary>
        /// 新增審定明細的來源：該動支的報支明細(複本)
        /// </summary>
        public List<actPayVisa> SetActPayVisaData(short acmYear, int acmNo, int acmNoPrv, short acpPayYear)
        {
            // Reads actPayVisaPaid rows into actPayVisa objects by column name; these are new
            // instances that no DAO tracks.
            using (var conn = Open())
                return conn.Query<actPayVisa>("select * from actPayVisaPaid where (acmYear, acmNo, acmNoPrv, acpPayYear) = (@acmYear, @acmNo, @acmNoPrv, @acpPayYear)", new { acmYear, acmNo, acmNoPrv, acpPayYear }).ToList();
        }
    }
}
