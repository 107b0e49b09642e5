/*
 * Estimate header row mapped by tsbEstimateDAO, which takes the class name as table name and every
 * public property as a column; its six keys run from tsbYear to tsbDecideSeq.
 */
namespace DBModel
{
    /// <summary>
    /// 委辦估列主檔
    /// </summary>
    public class tsbEstimate
    {
        public short tsbYear { get; set; }
        public int tsbEstimateNo { get; set; }
        public int tsbApplyNo { get; set; }
        public int tsbApplySeq { get; set; }
        public int tsbDecideNo { get; set; }
        public int tsbDecideSeq { get; set; }
        public short tsbBgtYear { get; set; }
        public short tsbBgtMonth { get; set; }
        public string tsbPlanCode { get; set; }
        public short tsbOutlayYear { get; set; }
        public string tsbOutlayCode { get; set; }
        public string tsbBgtSourceCode { get; set; }
        public string tsbAccKind { get; set; }
        public string tsbBizCode { get; set; }
        public string tsbBgtDepCode { get; set; }
    }
}
