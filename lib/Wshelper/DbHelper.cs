/*
 * Runs PostgreSQL commands through Npgsql. Each call opens its own connection from the configured
 * string and disposes it before returning, so no connection outlives a call.
 */
using System.Configuration;
using System.Data;
using Npgsql;

namespace Wshelper
{
    /// <summary>
    /// 数据库访问帮助类，连接串取自配置 connectionStrings["ConnectionString"]
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// Read once when the class is first used; null if the entry is missing.
        /// </summary>
        public static string ConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"]?.ConnectionString;

        public static DataSet ExecuteDataset(string sql, params NpgsqlParameter[] parameters)
        {
            using (var conn = new NpgsqlConnection(ConnectionString))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                var ds = new DataSet();
                // The adapter opens and closes the connection itself, which is why no Open call
                // comes first.
                new NpgsqlDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }

        public static object ExecuteScalar(string sql, params NpgsqlParameter[] parameters)
        {
            using (var conn = new NpgsqlConnection(ConnectionString))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                // Returns the first column of the first row, or null when the query returns no
                // rows.
                return cmd.ExecuteScalar();
            }
        }

        public static int ExecuteNonQuery(string sql, params NpgsqlParameter[] parameters)
        {
            using (var conn = new NpgsqlConnection(ConnectionString))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
