/*
 * Builds Oracle SQL through CommDB to get serial numbers, code-rule settings and contract or
 * customer details. Both GetSerialnumManual overloads scan a 'table.column' value for codes shaped
 * as prefix + digits + suffix in rows with flagdelete=0. They then derive the next number from the
 * highest one found. Table and column names go through CheckIdentifier, and text values go through
 * EscapeLiteral, before being placed into the SQL text.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Dorbedex.DBAccess;
using Dorbedex.Entity;

namespace Dorbedex.DAL
{
    public class CodeRule
    {
        /// <summary>
        /// 根据规则生成虚拟流水号
        /// </summary>
        /// <param name="_columnname">查询列名</param>
        /// <param name="_like_pre">查询前缀</param>
        /// <param name="_like_suf">查询后缀</param>
        /// <param name="_connlist">查询数据库连接</param>
        public static string GetSerialnumManual(string _columnname, string _like_pre, string _like_suf,string _connlist)
        {
            string str = "";
            int serialnum = 0;
            int maxserialnum = 0;
            int conn_res = 0;
            // _columnname must be 'table.column'; without a dot the [1] index throws
            // IndexOutOfRangeException, and a part failing CheckIdentifier throws
            // ArgumentException.
            string objname = CheckIdentifier(_columnname.Split('.')[0]);
            string columnname = CheckIdentifier(_columnname.Split('.')[1]);
            // Oracle regex for the code shape, e.g. prefix "HT" and suffix "A" give
            // ^HT[[:digit:]]+A; prefix and suffix are inserted as given, so regex metacharacters
            // in them keep their meaning.
            string replace_like = "^" + _like_pre + "[[:digit:]]+" + _like_suf;
            // The inner query takes the first match from each row, strips prefix and suffix and
            // converts the rest, e.g. "HT0042A" becomes 42; it sorts descending and rownum<2 keeps
            // only the largest.
            string sql = string.Format(@"select t1.serialnum from (
                                          select to_number(replace(replace(regexp_substr(t.{0},'{4}',1,1),'{2}',''),'{3}','')) serialnum
                                          from {1} t where t.{0} like '{2}%{3}%' and t.flagdelete=0
                                          order by serialnum desc
                                          ) t1 where rownum<2", columnname, objname, EscapeLiteral(_like_pre), EscapeLiteral(_like_suf), EscapeLiteral(replace_like));
            // Each comma-separated connection name is queried in turn, and the largest number
            // across them is kept.
            string[] conns=_connlist.Split(',');
            foreach (string conn in conns)
            {
                // Reset so a connection returning null does not reuse the previous connection's
                // number.
                serialnum = 0;
                CommDB objSql1 = new CommDB();
                objSql1.SetConnection(conn);
                object obj = objSql1.ExecuteScalar(CommandType.Text, sql, null);
                if (obj != null)
                {
                    // A value that is not a valid int leaves serialnum at 0, so it cannot raise
                    // the maximum.
                    int.TryParse(obj.ToString(), out serialnum);
                    if (serialnum>maxserialnum)
                    {
                        maxserialnum = serialnum;
                    }
                }
            }
            CommDB objSql = new CommDB();
            // The connection named "conn" is queried too, separately from the list.
            objSql.SetConnection("conn");
            object obj1 = objSql.ExecuteScalar(CommandType.Text, sql, null);
            if (obj1 != null)
            {
                int.TryParse(obj1.ToString(), out conn_res);
            }
            // The result is one above the larger of the two, e.g. list max 42 and "conn" 40 give
            // "43"; if nothing is found anywhere it is "1".
            if(maxserialnum>conn_res){
                str = (maxserialnum + 1).ToString();
            }
            else
            {
                str = (conn_res + 1).ToString();
            }
            return str;
        }



        /// <summary>
        /// 根据规则生成虚拟流水号
        /// </summary>
        /// <param name="_columnname">查询列名</param>
        /// <param name="_like_pre">查询前缀</param>
        /// <param name="_like_suf">查询后缀</param>
        public static string GetSerialnumManual(string _columnname, string _like_pre, string _like_suf)
        {
            string str = "";
            CommDB objsql = new CommDB();
            string objname = CheckIdentifier(_columnname.Split('.')[0]);
            string columnname = CheckIdentifier(_columnname.Split('.')[1]);
            string replace_like = "^" + _like_pre + "[[:digit:]]+" + _like_suf;
            // Here the +1 is done in SQL, so the scalar is already the next number.
            string sql = string.Format(@"select t1.serialnum+1 from (
                                          select to_number(replace(replace(regexp_substr(t.{0},'{4}',1,1),'{2}',''),'{3}','')) serialnum
                                          from {1} t where t.{0} like '{2}%{3}%' and t.flagdelete=0
                                          order by serialnum desc
                                          ) t1 where rownum<2", columnname, objname, EscapeLiteral(_like_pre), EscapeLiteral(_like_suf), EscapeLiteral(replace_like));
            object obj = objsql.ExecuteScalar(CommandType.Text, sql, null);
            if (obj != null)
            {
                str = obj.ToString();
            }
            else
            {
                // When no matching code exists, the first serial number is "1".
                str = "1";
            }
            return str;
        }


        /// <summary>
        /// 查询流水码规则
        /// </summary>
        public static string QueryCoderule(int id)
        {
            CommDB objsql = new CommDB();
            // id is an int, so concatenation adds no quotes; if no row matches and the scalar is
            // null, ToString throws NullReferenceException.
            string sql = "select t.configvalue from tmes_confdetail t where t.tmes_confdetailid=" + id;
            return objsql.ExecuteScalar(CommandType.Text, sql, null).ToString();
        }


        public static DataTable QueryContractDetail(string id)
        {
            CommDB objsql = new CommDB();
            // Returns every column of the contract, its customer and the customer's tmes_join row;
            // the inner joins drop contracts lacking either.
            string sql = @"select t.*,a.*,b.* from tct_contract t
                           inner join tcrm_customer a on a.tcrm_customerid=t.tcrm_customerid 
                           inner join tmes_join b on b.tmes_joinid=a.tmes_joinid
                           where t.id='" + EscapeLiteral(id) + "'";
            return objsql.ExecuteTable(CommandType.Text, sql, null);
        }
        public static DataTable QueryCustomerDetail(string id)
        {
            CommDB objsql = new CommDB();
            string sql = @"select t.*,a.* from tcrm_customer t
                           inner join tmes_join a on a.tmes_joinid=t.tmes_joinid 
                           where t.tcrm_customerid='" + EscapeLiteral(id) + "'";
            return objsql.ExecuteTable(CommandType.Text, sql, null);
        }

        private static string EscapeLiteral(string value)
        {
            // Doubles single quotes so the value stays inside one SQL string literal, e.g. a'b
            // becomes a''b; null becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        private static string CheckIdentifier(string name)
        {
            string trimmed = name == null ? "" : name.Trim();
            // Accepts a trimmed name that starts with a letter, followed by letters, digits, _, $
            // or #, e.g. "tct_contract"; "1abc", "a.b" or an empty name throw ArgumentException.
            if (!Regex.IsMatch(trimmed, @"^[A-Za-z][A-Za-z0-9_$#]*$"))
            {
                throw new ArgumentException("Invalid identifier: " + name);
            }
            return trimmed;
        }
    }
}
