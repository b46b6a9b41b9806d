// Stands in for Oracle's ADO.NET provider: hands on to MySqlConnector, against the MariaDB in Oracle
// mode of start-oracle.sh, and rewrites the two forms of the DAL's Oracle SQL that MariaDB 10.11 refuses.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Dorbedex.Stubs
{
    public class OracleStandInFactory : DbProviderFactory
    {
        public static readonly OracleStandInFactory Instance = new OracleStandInFactory();

        public override DbConnection CreateConnection() { return new MySqlConnection(); }
        public override DbCommand CreateCommand() { return new OracleStandInCommand(); }
        public override DbParameter CreateParameter() { return new MySqlParameter(); }
    }

    public class OracleStandInCommand : DbCommand
    {
        private readonly MySqlCommand inner = new MySqlCommand();

        // regexp_substr(x, p, 1, 1) -> regexp_substr(x, p); delete from T A where -> delete A from T A where
        public override string CommandText
        {
            get { return inner.CommandText; }
            set
            {
                string sql = Regex.Replace(value, @"(regexp_substr\(.*?),\s*1\s*,\s*1\s*\)", "$1)", RegexOptions.IgnoreCase);
                inner.CommandText = Regex.Replace(sql, @"^\s*delete\s+from\s+(\w+)\s+(\w+)\s+where\b", "delete $2 from $1 $2 where", RegexOptions.IgnoreCase);
            }
        }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get { return inner.Connection; } set { inner.Connection = (MySqlConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
        /// <summary>
        /// The transaction is only stored here and never passed to the inner command, unlike a
        /// provider's own command, which runs under its transaction.
        /// </summary>
        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel() { inner.Cancel(); }
        public override void Prepare() { inner.Prepare(); }
        public override int ExecuteNonQuery() { return inner.ExecuteNonQuery(); }
        public override object ExecuteScalar() { return inner.ExecuteScalar(); }
        protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return inner.ExecuteReader(behavior); }
    }
}
