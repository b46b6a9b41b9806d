/*
 * Deletes stored files from both disk and the tmes_files table, given a comma-separated list of
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dorbedex.DBAccess;
using Dorbedex.Entity;

namespace Dorbedex.DAL
{
    public class MesFiles
    {
        public static int DelFile(string fileid) 
        {
            OracleHelper objsql = new OracleHelper();
            List<string> ids = new List<string>();
            // Each part is trimmed of spaces and single quotes and kept only if it parses as a
            // long, e.g. "'12', 7,abc" yields "12,7", so only digits reach the SQL.
            foreach (string part in (fileid ?? "").Split(','))
            {
                long value;
                if (long.TryParse(part.Trim().Trim('\''), out value)) ids.Add(value.ToString());
            }
            string idlist = string.Join(",", ids.ToArray());
            string strsql = "select t.filepath from tmes_files t where t.tmes_filesid in (" + idlist + ")";
            DataTable dt = objsql.ExecuteTable(CommandType.Text, strsql, null);
            if (dt != null && dt.Rows.Count > 0) 
            {
                foreach (DataRow dr in dt.Rows) 
                {
                    // Paths are read before the rows are deleted; each stored filepath is appended
                    // to the physical path of the site root, which needs a current HttpContext.
                    System.IO.File.Delete(System.Web.HttpContext.Current.Server.MapPath("/") + dr[0].ToString());
                }
            }
            string strsql1 = "delete from tmes_files t where t.tmes_filesid in (" + idlist + ")";
            // Returns ExecuteInt's result for the delete statement.
            return objsql.ExecuteInt(CommandType.Text, strsql1, null);
        }
    }
}
