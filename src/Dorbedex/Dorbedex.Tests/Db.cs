/*
 * Test helpers over CommDB: Run executes statements one by one on a named connection, while Table
 * and Value always read through "conn". Value returns the first cell as a string.
 */
using System.Data;
using Dorbedex.DBAccess;

namespace Dorbedex.Tests
{
    static class Db
    {
        public static void Run(string conn, params string[] sqls)
        {
            CommDB db = new CommDB();
            db.SetConnection(conn);
            foreach (string sql in sqls) db.ExecuteNonQuery(CommandType.Text, sql, null);
        }

        public static DataTable Table(string sql)
        {
            return new CommDB().ExecuteTable(CommandType.Text, sql, null);
        }

        public static string Value(string sql)
        {
            return Table(sql).Rows[0][0].ToString();
        }
    }
}
