/*
 * Subclass of CommDB whose ExecuteInt only forwards to ExecuteNonQuery and returns its
 * affected-row count.
 */
using System.Data;
using System.Data.Common;

namespace Dorbedex.DBAccess
{
    public class OracleHelper : CommDB
    {
        public int ExecuteInt(CommandType cmdType, string cmdText, DbParameter[] parameters)
        {
            return ExecuteNonQuery(cmdType, cmdText, parameters);
        }
    }
}
