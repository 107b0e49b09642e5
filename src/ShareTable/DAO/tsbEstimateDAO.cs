/*
 * Estimate access by six keys; getData expects them in the listed order.
 */
using DBModel;

namespace ShareTable.DAO
{
    public class tsbEstimateDAO : BaseDAO<tsbEstimate>
    {
        public tsbEstimateDAO() : base("tsbYear", "tsbEstimateNo", "tsbApplyNo", "tsbApplySeq", "tsbDecideNo", "tsbDecideSeq") { }
    }
}
