/*
 * Offset access by the estimate's six keys, which getData takes in the listed order.
 */
using DBModel;

namespace ShareTable.DAO
{
    public class tsbEstimateOverAgainstDAO : BaseDAO<tsbEstimateOverAgainst>
    {
        public tsbEstimateOverAgainstDAO() : base("tsbYear", "tsbEstimateNo", "tsbApplyNo", "tsbApplySeq", "tsbDecideNo", "tsbDecideSeq") { }
    }
}
