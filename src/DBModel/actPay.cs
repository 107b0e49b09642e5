/*
 * Row of the pay table that BaseDAO<actPay> reads and writes: the class name is the table name and
 * each property a column, so renaming a property changes the SQL.
 */
using System;

namespace DBModel
{
    /// <summary>
    /// 報支主檔(acpPayKind 2：審定)
    /// </summary>
    public class actPay
    {
        public short acmYear { get; set; }
        public int acmNo { get; set; }
        public short acpPayYear { get; set; }
        public short acpPayNo { get; set; }
        public short acpPayNoPrv { get; set; }
        /// <summary>
        /// The audit queries treat '2' as an audit row and any other value as an original pay.
        /// </summary>
        public string acpPayKind { get; set; }
        public string acpPayName { get; set; }
        public string acpMemo { get; set; }
        public string acpSubMemo { get; set; }
        public decimal acpMoney { get; set; }
        public string acpMarkUnitNo { get; set; }
        public string acpMarkUserNo { get; set; }
        public DateTime? acpMarkDate { get; set; }
        public string acpPassUser { get; set; }
        public DateTime? acpPassDate { get; set; }
        public string acpCreateUser { get; set; }
        public DateTime? acpCreateDTime { get; set; }
        public string acpModifyUser { get; set; }
        public DateTime? acpModifyDTime { get; set; }
    }
}
