/*
 * Pay table access; getData takes acmNo, acmYear, acpPayNo and acpPayYear in that order.
 */
using DBModel;

namespace ShareTable.DAO
{
    public class actPayDAO : BaseDAO<actPay>
    {
        public actPayDAO() : base("acmNo", "acmYear", "acpPayNo", "acpPayYear") { }
    }
}
