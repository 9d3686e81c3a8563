using System;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

namespace Tests.Data
{
    // The data tests point one process-wide setting at their own database, so they run one at a time.
    [CollectionDefinition("Data")]
    public class DataCollection { }

    /// <summary>
    /// A new SQLite file holding the tables of Schema.sql, named by ENTITYSPACES_SQLITE_FILE while the test runs.
    /// </summary>
    sealed class TempDatabase : IDisposable
    {
        readonly string path = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N") + ".db");

        public TempDatabase()
        {
            string schema = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(TempDatabase).Assembly.Location), "Schema.sql"));
            SqliteConnection.CreateFile(path);
            using (var cn = new SqliteConnection("Data Source=" + path))
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandText = schema;
                    cmd.ExecuteNonQuery();
                }
            }
            Environment.SetEnvironmentVariable("ENTITYSPACES_SQLITE_FILE", path);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ENTITYSPACES_SQLITE_FILE", null);
            File.Delete(path);
        }
    }
}
