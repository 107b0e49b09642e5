/*
 * Offset row that inherits every estimate column, so its DAO inserts and updates the inherited
 * properties too, in table tsbEstimateOverAgainst, keyed like the estimate.
 */
using System;

namespace DBModel
{
    /// <summary>
    /// 委辦估列沖轉(審定)
    /// </summary>
    public class tsbEstimateOverAgainst : tsbEstimate
    {
        public string tsbEstimateType { get; set; }
        public decimal tsbEstiOverAgainstMoney { get; set; }
        public DateTime? tsbEstiOverAgainstDate { get; set; }
        public string tsbIsAudit { get; set; }
        public string tsbPassFlag { get; set; }
        public DateTime? tsbPassDTime { get; set; }
        public string tsbPassUser { get; set; }
        public DateTime? tsbCreateDTime { get; set; }
        public string tsbCreateUser { get; set; }
        public DateTime? tsbModifyDTime { get; set; }
        public string tsbModifyUser { get; set; }
    }
}
