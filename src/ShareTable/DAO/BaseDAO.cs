/*
 * Data access over Npgsql and Dapper. BaseDAO<T> builds SQL from the class and property names and
 * remembers the load-time key values of each entity returned by getData. Save then writes an
 * update for every remembered entity, followed by the queued inserts and deletes in call order.
 * Each call opens its own connection.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Dapper;
using Npgsql;

namespace ShareTable.DAO
{
    /// <summary>
    /// 資料存取基底：連線開在目前的 TransactionScope 內(Npgsql 預設加入)
    /// </summary>
    public class DAO : IDisposable
    {
        public static IDbConnection Open()
        {
            var conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["DB"].ConnectionString);
            conn.Open();
            return conn;
        }

        public void Dispose() { }
    }

    /// <summary>
    /// 單一資料表存取：getData 取得的實體會被記住，Save 時寫回其變更；Add、Del 於 Save 時生效
    /// </summary>
    public class BaseDAO<T> : DAO where T : class
    {
        private readonly string[] keys;
        /// <summary>
        /// The class name serves as the table name, and every public property, inherited ones
        /// included, as a column.
        /// </summary>
        private readonly string table = typeof(T).Name;
        private readonly string[] columns = typeof(T).GetProperties().Select(p => p.Name).ToArray();
        private readonly Dictionary<T, object[]> tracked = new Dictionary<T, object[]>();
        private readonly List<KeyValuePair<string, object>> pending = new List<KeyValuePair<string, object>>();

        /// <param name="keys">主鍵欄位，依 getData 參數順序</param>
        protected BaseDAO(params string[] keys) { this.keys = keys; }

        private string Where { get { return " where " + string.Join(" and ", keys.Select((k, i) => k + "=@k" + i)); } }

        private DynamicParameters KeyParams(object entity, object[] keyValues)
        {
            var p = new DynamicParameters(entity);
            for (int i = 0; i < keys.Length; i++) p.Add("k" + i, keyValues[i]);
            return p;
        }

        private object[] KeyValues(T entity) { return keys.Select(k => typeof(T).GetProperty(k).GetValue(entity)).ToArray(); }

        public T getData(params object[] keyValues)
        {
            using (var conn = Open())
            {
                T entity = conn.Query<T>("select * from " + table + Where, KeyParams(null, keyValues)).FirstOrDefault();
                // Key values are captured at load time, so Save can still find the row after the
                // caller changes key properties.
                if (entity != null) tracked[entity] = KeyValues(entity);
                return entity;
            }
        }

        public void Add(T entity)
        {
            pending.Add(new KeyValuePair<string, object>("insert into " + table + "(" + string.Join(",", columns) + ") values (@" + string.Join(",@", columns) + ")", entity));
        }

        public void Del(T entity)
        {
            object[] keyValues;
            if (!tracked.TryGetValue(entity, out keyValues)) keyValues = KeyValues(entity);
            // Dropped from tracking so Save does not update a row it is about to delete.
            tracked.Remove(entity);
            pending.Add(new KeyValuePair<string, object>("delete from " + table + Where, KeyParams(null, keyValues)));
        }

        public void Save()
        {
            using (var conn = Open())
            {
                // Updates run before the queued statements; each sets every column from the entity
                // and matches the row by its load-time keys.
                foreach (var t in tracked)
                    conn.Execute("update " + table + " set " + string.Join(",", columns.Select(c => c + "=@" + c)) + Where, KeyParams(t.Key, t.Value));
                foreach (var p in pending)
                    conn.Execute(p.Key, p.Value);
            }
            pending.Clear();
        }
    }
}
