/*
 * Runs SQL text or stored procedures against a database whose connection string and provider name
 * come from the application config, using the entry "conn" unless SetConnection picks another.
 * Every Execute call goes through Execute<T>, which builds a fresh connection and command from the
 * provider factory, opens the connection, runs a delegate and disposes both, so no connection
 * outlives a call. CreateParameter uses the same factory, so its parameters match the command type
 * that Execute<T> creates.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace Dorbedex.DBAccess
{
    /// <summary>
    /// 数据库访问：连接串及其providerName取自配置文件，默认连接"conn"
    /// </summary>
    public class CommDB
    {
        /// <summary>
        /// ConnectionStrings gives null for a name that is not configured, and later calls then
        /// fail when they read ProviderName.
        /// </summary>
        private ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["conn"];

        public void SetConnection(string name)
        {
            settings = ConfigurationManager.ConnectionStrings[name];
        }

        public DbParameter CreateParameter(string name, object value, ParameterDirection direction)
        {
            DbParameter parameter = DbProviderFactories.GetFactory(settings.ProviderName).CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            parameter.Direction = direction;
            return parameter;
        }

        public int ExecuteNonQuery(CommandType cmdType, string cmdText, DbParameter[] parameters)
        {
            return Execute(cmdType, cmdText, parameters, cmd => cmd.ExecuteNonQuery());
        }

        public object ExecuteScalar(CommandType cmdType, string cmdText, DbParameter[] parameters)
        {
            return Execute(cmdType, cmdText, parameters, cmd => cmd.ExecuteScalar());
        }

        public DataTable ExecuteTable(CommandType cmdType, string cmdText, DbParameter[] parameters)
        {
            return Execute(cmdType, cmdText, parameters, cmd =>
            {
                DataTable dt = new DataTable();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                }
                return dt;
            });
        }

        /// <summary>
        /// Parameters are attached before Open, and the delegate's result is returned before
        /// disposal. ExecuteTable therefore loads the whole reader inside the delegate, so the
        /// DataTable stays usable after the connection closes.
        /// </summary>
        private T Execute<T>(CommandType cmdType, string cmdText, DbParameter[] parameters, Func<DbCommand, T> run)
        {
            DbProviderFactory factory = DbProviderFactories.GetFactory(settings.ProviderName);
            using (DbConnection conn = factory.CreateConnection())
            using (DbCommand cmd = factory.CreateCommand())
            {
                conn.ConnectionString = settings.ConnectionString;
                cmd.Connection = conn;
                cmd.CommandType = cmdType;
                cmd.CommandText = cmdText;
                // A null array means the command has no parameters.
                if (parameters != null) cmd.Parameters.AddRange(parameters);
                conn.Open();
                return run(cmd);
            }
        }
    }
}
