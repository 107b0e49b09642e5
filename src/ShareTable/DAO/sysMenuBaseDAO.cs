/*
 * Reads the sysMenuBase column named by mode, which is pasted into the SQL text, for a bound
 * MenuID; the result is null if no row matches.
 */
using System.Linq;
using Dapper;

namespace ShareTable.DAO
{
    public class sysMenuBaseDAO : DAO
    {
        /// <summary>
        /// 讀取選單的設定值(mode 為 sysMenuBase 的欄位名)
        /// </summary>
        public string getMenuMode(string MenuID, string mode)
        {
            using (var conn = Open())
                return conn.Query<string>("select " + mode + " from sysMenuBase where MenuID=@MenuID", new { MenuID }).FirstOrDefault();
        }
    }
}
