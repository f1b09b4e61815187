/*
 * Recreates a separate database, registration_test, for classes built on DatabaseTest, and exposes
 * the PostgreSQL port and repository root that SiteTest reuses. Parallel test runs are disabled
 * for the whole assembly, because both base classes set the static DbHelper.ConnectionString and
 * wipe data.
 */
using System;
using System.IO;
using Npgsql;
using Wshelper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RegistrationSystem.Tests
{
    /// <summary>
    /// Each test class starts on a new database "registration_test" made from db/schema.sql on the
    /// PostgreSQL that db/start-db.sh runs (port PGPORT, default 5544).
    /// </summary>
    public abstract class DatabaseTest
    {
        public static readonly string Port = Environment.GetEnvironmentVariable("PGPORT") ?? "5544";

        protected DatabaseTest()
        {
            string server = "Host=127.0.0.1;Port=" + Port + ";Username=postgres;Pooling=false;Database=";
            // Connects to the postgres maintenance database, since PostgreSQL cannot drop a
            // database that the dropping session is connected to.
            using (var conn = new NpgsqlConnection(server + "postgres"))
            {
                conn.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS registration_test", conn).ExecuteNonQuery();
                new NpgsqlCommand("CREATE DATABASE registration_test", conn).ExecuteNonQuery();
            }
            DbHelper.ConnectionString = server + "registration_test";
            Sql(File.ReadAllText(Path.Combine(RepoRoot, "db", "schema.sql")));
        }

        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // Walks up from the test binary folder until it reaches the folder that holds
                // db/schema.sql.
                while (!File.Exists(Path.Combine(dir.FullName, "db", "schema.sql")))
                {
                    dir = dir.Parent;
                }
                return dir.FullName;
            }
        }

        protected static object Sql(string sql)
        {
            return DbHelper.ExecuteScalar(sql);
        }
    }
}
