/*
 * Pay-visa access by ten keys; getData and Del take their values in the listed order.
 */
using DBModel;

namespace ShareTable.DAO
{
    public class actPayVisaDAO : BaseDAO<actPayVisa>
    {
        public actPayVisaDAO() : base("acmNo", "acmNo1", "acmNo2", "acmYear", "acpPayNo", "acpPayYear", "acvNo", "acvNo1", "acvNo2", "acvSubNo") { }
    }
}
