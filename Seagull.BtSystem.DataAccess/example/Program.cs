using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.DataAccess.SqlClient;

namespace Seagull.BtSystem.DataAccess.Example
{
    /// <summary>
    /// Creates the system database from sql/BtSystemDb.sql (one batch per GO, as the wizard runs
    /// it), saves two print jobs on one printer, finds them again, calls a procedure with an
    /// output parameter, and prints what SqlClassifier reports.
    /// </summary>
    internal static class Program
    {
        private const string Server = "Data Source=(local);Integrated Security=SSPI";

        private static int Main(string[] args)
        {
            string database = args.Length > 0 ? args[0] : "BtSystemExample";
            CreateDatabase(database);
            DbProviderProperties.Instance.ConnectionString = Server + ";Initial Catalog=" + database;

            using (EntityConnection conn = EntityFactory.CreateConnection(true))
            {
                for (int i = 1; i <= 2; i++)
                {
                    PrintersEntity printer = EntityFactory.CreateEntity<PrintersEntity>(conn);
                    printer.Name = "Zebra 110Xi4";
                    printer.Port = "USB001";
                    bool existed;
                    int printerId = printer.SaveUnique(out existed);
                    BtPrintJobsEntity job = EntityFactory.CreateEntity<BtPrintJobsEntity>(conn);
                    job.GUID = Guid.NewGuid();
                    job.PrinterID = printerId;
                    job.TotalLabels = 10 * i;
                    job.CreatedUTC = DateTime.UtcNow.Ticks;
                    int jobId = job.Save();
                    Console.WriteLine("print job {0} saved on printer {1} (printer {2})", jobId, printerId, existed ? "found" : "added");
                }
                PrintersEntity lookup = EntityFactory.CreateEntity<PrintersEntity>(conn);
                lookup.Name = "Zebra 110Xi4";
                int id = lookup.LookupKey(true, false);
                BtPrintJobsEntity search = EntityFactory.CreateEntity<BtPrintJobsEntity>(conn);
                search.ToggleAllSelected(false);
                search.PrinterID = id;
                foreach (BtPrintJobsEntity job in search.LoadCollection<BtPrintJobsEntity>(true, true, ETableLockType.NoLock))
                    Console.WriteLine("found print job {0}: {1} labels on printer {2}", job.PrintJobID, job.TotalLabels, job.PrinterID);
            }

            using (DbStoredProcedure proc = new DbStoredProcedure())
            {
                proc.Name = "[dbo].[SpGetDBVersion]";
                DbParameter version = DbCommandHelper.CreateAddParam(proc, "@Version", ParameterDirection.Output, null, DbType.Int32, 4);
                DbParameter description = DbCommandHelper.CreateAddParam(proc, "@DbDescription", ParameterDirection.Output, null, DbType.String, 100);
                proc.Execute();
                Console.WriteLine("SpGetDBVersion: @Version = {0}, @DbDescription = {1}", version.Value, description.Value);
            }

            SqlClassifier classifier = new SqlClassifier(Server);
            classifier.OnError += (number, message) => Console.WriteLine("classifier error {0}: {1}", number, message);
            classifier.ClassifyAll("");
            Console.WriteLine("server: sysadmin {0}, can create {1}, options {2}", classifier.Facets.UserIsSysAdmin, classifier.Facets.UserCanCreate, classifier.Facets.Options);
            foreach (DbCharacteristic dbc in classifier.Facets.Characteristics)
                Console.WriteLine("database {0}: {1} tables, schema version {2}, rights {3} ({4})", dbc.Name, dbc.NumTables, dbc.BtVersion, dbc.Rights, dbc.AccessFlags);

            DatabaseSizeInfo size = new DatabaseSizeInfo();
            new SqlClassifier(DbProviderProperties.Instance.ConnectionString).ReadDbSizeInfo(size);
            Console.WriteLine("space: database {0} bytes, log {1} bytes, print jobs {2} bytes used, global data {3} bytes used",
                              size.DatabaseSizeBytes, size.TransLogSizeBytes, size.PrintJobUsedBytes, size.GlobalDataUsedBytes);
            return 0;
        }

        /// <summary>
        /// Drops the database if it exists and runs the create script on the server.
        /// </summary>
        private static void CreateDatabase(string database)
        {
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "BtSystemDb.sql"));
            using (DbConnection connection = EntityFactory.DbFactory.CreateConnection())
            {
                connection.ConnectionString = Server;
                connection.Open();
                Run(connection, "IF EXISTS (SELECT * FROM sys.databases WHERE name = @name) EXEC (N'DROP DATABASE ' + QUOTENAME(@name))", database);
                StringBuilder batch = new StringBuilder();
                foreach (string line in (script + "\nGO").Split('\n'))
                {
                    if (!line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                    {
                        batch.AppendLine(line);
                        continue;
                    }
                    if (batch.ToString().Trim().Length > 0)
                        Run(connection, batch.ToString().Replace("$(dbname)", database), null);
                    batch.Clear();
                }
            }
            Console.WriteLine("database {0} created from sql/BtSystemDb.sql", database);
        }

        private static void Run(DbConnection connection, string sql, string name)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (name != null)
                {
                    DbParameter param = command.CreateParameter();
                    param.ParameterName = "@name";
                    param.Value = name;
                    command.Parameters.Add(param);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
