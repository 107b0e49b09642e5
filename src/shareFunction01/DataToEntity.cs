using System.Collections.Generic;
using System.Data;

namespace shareFunction01
{
    public static class DataToEntity
    {
        public static DataTable LinqQueryToDataTable<T>(IEnumerable<T> query)
        {
            return ShareFunc.DBFunc.ModelToDT(query);
        }
    }
}
