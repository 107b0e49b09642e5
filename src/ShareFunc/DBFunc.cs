/*
 * Builds a DataTable named after the element type, with one column per public property and one row
 * per object.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ShareFunc
{
    public static class DBFunc
    {
        /// <summary>
        /// 實體清單轉 DataTable(欄位為實體的屬性)
        /// </summary>
        public static DataTable ModelToDT<T>(IEnumerable<T> models)
        {
            DataTable dt = new DataTable(typeof(T).Name);
            var props = typeof(T).GetProperties();
            foreach (var p in props)
                dt.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            foreach (T m in models)
            {
                DataRow row = dt.NewRow();
                foreach (var p in props)
                    row[p.Name] = p.GetValue(m) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }
    }
}
