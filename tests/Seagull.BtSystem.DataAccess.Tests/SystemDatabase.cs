using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.DataAccess.Tests
{
    /// <summary>
    /// Creates a system database from the shipped schema script (one batch per GO line, as the
    /// wizard runs it) and points DbProviderProperties at it.
    /// </summary>
    public class SystemDatabase
    {
        public const string Server = "Data Source=(local);Integrated Security=SSPI";

        /// <summary>
        /// This runs once per process, before any fixture builds a database, so files under
        /// StandInData from a previous run do not carry over.
        /// </summary>
        static SystemDatabase()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StandInData");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        public SystemDatabase()
        {
            // Eight hex digits of a new GUID keep the name unique per fixture on a shared server,
            // e.g. "BtTest3f2a9c01".
            Name = "BtTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Create(Name, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "BtSystemDb.sql")));
            DbProviderProperties.Instance.ConnectionString = ConnectionString;
        }

        public string Name { get; private set; }

        public string ConnectionString { get { return Server + ";Initial Catalog=" + Name; } }

        public static void Create(string name, string script)
        {
            using (DbConnection connection = EntityFactory.DbFactory.CreateConnection())
            {
                // This connects without a catalog because the script itself creates the database.
                connection.ConnectionString = Server;
                connection.Open();
                StringBuilder batch = new StringBuilder();
                // The appended GO flushes the last batch when the script does not end with one.
                foreach (string line in (script + "\nGO").Split('\n'))
                {
                    // GO separates batches for the client tools and is not T-SQL, so it is never
                    // sent. Lines split on '\n' only, and Trim drops any trailing '\r'.
                    if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                    {
                        using (DbCommand command = connection.CreateCommand())
                        {
                            // $(dbname) is replaced in every batch, not only the first.
                            command.CommandText = batch.ToString().Replace("$(dbname)", name);
                            // Empty batches, such as two GO lines in a row, are skipped.
                            if (command.CommandText.Trim().Length > 0)
                                command.ExecuteNonQuery();
                        }
                        batch.Clear();
                    }
                    else
                    {
                        batch.AppendLine(line);
                    }
                }
            }
        }
    }
}
