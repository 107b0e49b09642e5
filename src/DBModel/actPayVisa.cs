/*
 * Plain property bag for one payment detail row: short and int key parts, two decimal amounts, two
 * string flags and an optional date.
 */
using System;

namespace DBModel
{
    /// <summary>
    /// 報支明細
    /// </summary>
    public class actPayVisa
    {
        public short acmYear { get; set; }
        public int acmNo { get; set; }
        public short acvNo { get; set; }
        public short acmNo1 { get; set; }
        public short acvNo1 { get; set; }
        public short acmNo2 { get; set; }
        public short acvNo2 { get; set; }
        public short acmNoPrv { get; set; }
        public short acpPayYear { get; set; }
        public short acpPayNo { get; set; }
        public short acvSubNo { get; set; }
        public short acpPayNoPrv { get; set; }
        public decimal acvMoney { get; set; }
        public decimal acvAdjustMoney { get; set; }
        public string acvPrePayFlag { get; set; }
        public string acvFinalKind { get; set; }
        /// <summary>
        /// Nullable so the date can be absent; DBFunc.ModelToDT gives it a DateTime column and
        /// stores DBNull.Value when it is null.
        /// </summary>
        public DateTime? acvFinalDate { get; set; }
        public int FK_VisaNo { get; set; }
        public int FK_DetailNo { get; set; }
    }
}
