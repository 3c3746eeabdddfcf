using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.DataAccess.SqlClient;
using Seagull.BtSystem.Support;
using Xunit;

namespace Seagull.BtSystem.DataAccess.Tests
{
    public class ProcedureTests : IClassFixture<SystemDatabase>
    {
        private readonly SystemDatabase m_db;

        public ProcedureTests(SystemDatabase db)
        {
            m_db = db;
            DbProviderProperties.Instance.ConnectionString = db.ConnectionString;
        }

        [Fact]
        public void ProcedureTakesInputAndReturnsOutput()
        {
            int printJobId;
            using (EntityConnection conn = EntityFactory.CreateConnection(true))
            {
                BtPrintJobsEntity job = EntityFactory.CreateEntity<BtPrintJobsEntity>(conn);
                job.GUID = Guid.NewGuid();
                printJobId = job.Save();
                BtPrintedLabelsEntity label = EntityFactory.CreateEntity<BtPrintedLabelsEntity>(conn);
                label.PrintJobID = printJobId;
                label.IsBack = true;
                // Saving the same entity twice inserts two rows, which is why the procedure
                // returns 2.
                label.Save();
                label.Save();
            }
            using (DbStoredProcedure proc = new DbStoredProcedure())
            {
                proc.Name = "[dbo].[SpHasDuplexLabels]";
                DbCommandHelper.CreateAddParam(proc, "@printJobId", ParameterDirection.Input, printJobId);
                // Output parameters need an explicit type and size, since no value gives them one.
                DbParameter hasDuplex = DbCommandHelper.CreateAddParam(proc, "@hasDuplex", ParameterDirection.Output, null, DbType.Int32, 4);
                // Exists checks that the procedure is there without running it.
                Assert.True(proc.Exists());
                proc.Execute();
                int count;
                Assert.True(DbCommandHelper.ParseIntParam(hasDuplex, out count));
                Assert.Equal(2, count);
            }
        }

        [Fact]
        public void InputOutputParameterReportsTheLockHolder()
        {
            using (DbStoredProcedure create = new DbStoredProcedure())
            {
                create.Name = "[dbo].[SpGDFCreate]";
                // The size given matches the text's length, seven characters for "Counter".
                DbCommandHelper.CreateAddParam(create, "@name", ParameterDirection.Input, "Counter", DbType.String, 7);
                DbCommandHelper.CreateAddParam(create, "@newDataSourceType", ParameterDirection.Input, 10, DbType.Int32, 4);
                DbCommandHelper.CreateAddParam(create, "@newPath", ParameterDirection.Input, "Plant/Line 2", DbType.String, 4000);
                // A variable-length byte array sized to the two bytes sent.
                DbCommandHelper.CreateAddParam(create, "@newBlob", ParameterDirection.Input, new byte[] { 1, 2 }, DbCommandHelper.VariableByteArray, 2);
                DbParameter created = DbCommandHelper.CreateAddParam(create, "@success", ParameterDirection.Output, null, DbType.Int32, 4);
                create.Execute();
                Assert.Equal(1, created.Value);
            }
            // The first lock, by hostA process 11, succeeds.
            Assert.Equal(1, Lock("hostA", 11).Item1);
            // A second host is refused, and the in-out parameters come back naming the holder,
            // hostA and 11.
            Tuple<int, string, int> refused = Lock("hostB", 12);
            Assert.Equal(0, refused.Item1);
            Assert.Equal("hostA", refused.Item2);
            Assert.Equal(11, refused.Item3);

            DataTable fields = new DataTable();
            // The path is stored as folder rows; the function rebuilds it from the leaf with "/"
            // between parts.
            new GenericDbQuery().ExecuteQuery("SELECT Name, [dbo].[udfGDFGetPathFromLeaf](ParentFolderId, N'/') AS Folder, Blob FROM [dbo].[BtGlobalData]", fields);
            Assert.Equal("Plant/Line 2", fields.Rows[0]["Folder"]);
            Assert.Equal(new byte[] { 1, 2 }, fields.Rows[0]["Blob"]);
        }

        /// <summary>
        /// Takes the lock on "Counter" without forcing and returns the success flag, then the
        /// holder's host and process id.
        /// </summary>
        private static Tuple<int, string, int> Lock(string host, int pid)
        {
            using (DbStoredProcedure proc = new DbStoredProcedure())
            {
                proc.Name = "[dbo].[SpGDFLock]";
                DbCommandHelper.CreateAddParam(proc, "@name", ParameterDirection.Input, "Counter", DbType.String, 7);
                DbCommandHelper.CreateAddParam(proc, "@force", ParameterDirection.Input, 0, DbType.Int32, 4);
                // Sent as the caller's host, returned as the host that holds the lock.
                DbParameter hostParam = DbCommandHelper.CreateAddParam(proc, "@host", ParameterDirection.InputOutput, host, DbType.String, 150);
                DbParameter pidParam = DbCommandHelper.CreateAddParam(proc, "@hostPID", ParameterDirection.InputOutput, pid, DbType.Int32, 4);
                DbParameter success = DbCommandHelper.CreateAddParam(proc, "@success", ParameterDirection.Output, null, DbType.Int32, 4);
                proc.Execute();
                int result, lockerPid;
                DbCommandHelper.ParseIntParam(success, out result);
                DbCommandHelper.ParseIntParam(pidParam, out lockerPid);
                return Tuple.Create(result, DbCommandHelper.ParseStringParam(hostParam), lockerPid);
            }
        }

        [Fact]
        public void BackupProcedureCopiesTheDatabaseUnlessLockedElsewhere()
        {
            string folder;
            using (DbStoredProcedure proc = new DbStoredProcedure())
            {
                proc.Name = "[dbo].[SpGetBackupPath]";
                DbParameter path = DbCommandHelper.CreateAddParam(proc, "@BackupPath", ParameterDirection.Output, null, DbType.String, 300);
                DbParameter code = DbCommandHelper.CreateAddParam(proc, "@returncode", ParameterDirection.Output, null, DbType.Int32, 4);
                proc.Execute();
                // A return code of 1 means the backup path was found.
                Assert.Equal(1, code.Value);
                folder = DbCommandHelper.ParseStringParam(path);
            }
            string device = System.IO.Path.Combine(folder, m_db.Name + ".bak");
            // With no lock host, no lock parameters are sent and the backup runs unchecked.
            Assert.Equal(1, Backup(device, null));
            Assert.True(System.IO.File.Exists(device));

            using (DbStoredProcedure proc = new DbStoredProcedure())
            {
                proc.Name = "[dbo].[SpDsLockMaintenance]";
                // hostA takes the maintenance lock, so backups from other hosts must now be
                // refused.
                DbCommandHelper.CreateAddParam(proc, "@host", ParameterDirection.InputOutput, "hostA", DbType.String, 1024);
                DbCommandHelper.CreateAddParam(proc, "@force", ParameterDirection.Input, 0, DbType.Int32, 4);
                DbCommandHelper.CreateAddParam(proc, "@success", ParameterDirection.Output, null, DbType.Int32, 4);
                proc.Execute();
            }
            // Another host gets -9, while the lock holder can still back up.
            Assert.Equal(-9, Backup(device, "hostB"));
            Assert.Equal(1, Backup(device, "hostA"));
        }

        /// <summary>
        /// Backs up this fixture's database to the given file; a lock host adds the lock
        /// parameters, and the procedure's result is returned.
        /// </summary>
        private int Backup(string device, string lockHost)
        {
            using (DbStoredProcedure proc = new DbStoredProcedure())
            {
                proc.Name = "[dbo].[SpBackupDatabase]";
                DbCommandHelper.CreateAddParam(proc, "@databaseName", ParameterDirection.Input, m_db.Name);
                DbCommandHelper.CreateAddParam(proc, "@deviceName", ParameterDirection.Input, device);
                DbCommandHelper.CreateAddParam(proc, "@bUseTape", ParameterDirection.Input, 0);
                DbCommandHelper.CreateAddParam(proc, "@bDifferential", ParameterDirection.Input, 0);
                if (lockHost != null)
                {
                    DbCommandHelper.CreateAddParam(proc, "@useLock", ParameterDirection.Input, 1);
                    DbCommandHelper.CreateAddParam(proc, "@lockHost", ParameterDirection.InputOutput, lockHost, DbType.String, 1024);
                }
                DbParameter result = DbCommandHelper.CreateAddParam(proc, "@result", ParameterDirection.Output, null, DbType.Int32, 4);
                proc.Execute();
                return (int)result.Value;
            }
        }

        [Fact]
        public void MissingProcedureFails()
        {
            using (DbStoredProcedure proc = new DbStoredProcedure())
            {
                proc.Name = "[dbo].[SpNoSuchProcedure]";
                Assert.False(proc.Exists());
                // SQL Server error 2812: the procedure was not found.
                Assert.Equal(2812, Assert.Throws<System.Data.SqlClient.SqlException>(() => proc.Execute()).Number);
            }
        }

        [Fact]
        public void SchemaVersionIsReadAndChecked()
        {
            using (EntityConnection conn = EntityFactory.CreateConnection(m_db.ConnectionString, true))
            {
                conn.Open();
                int version;
                string error;
                // Reads the schema version through the already open connection.
                Assert.True(DbSchemaVersion.GetVersion(conn.Connection, out version, out error));
                Assert.Equal(SqlDbUpdateScripts.CurrentSchemaVersion, version);
            }
            // An empty database with no schema tables at all.
            SystemDatabase.Create("NoSchema" + Guid.NewGuid().ToString("N").Substring(0, 6), "CREATE DATABASE [$(dbname)]");
            string bare = SystemDatabase.Server + ";Initial Catalog=" + LastCreated();
            using (EntityConnection conn = EntityFactory.CreateConnection(bare, true))
            {
                // Opening checks the schema version and throws when there is none.
                Assert.Throws<DbSchemaVersionException>(() => conn.Open());
                // The version check on that connection gives 0 instead of throwing.
                Assert.Equal(0, VersionHelper.TryCheckVersion(conn.Connection));
            }
        }

        /// <summary>
        /// Finds a bare database made by the test above; any with version 0 will do, and null when
        /// none exists.
        /// </summary>
        private static string LastCreated()
        {
            SqlClassifier classifier = new SqlClassifier(SystemDatabase.Server);
            classifier.ClassifyAll("");
            foreach (DbCharacteristic dbc in classifier.Facets.Characteristics)
            {
                if (dbc.Name.StartsWith("NoSchema") && dbc.BtVersion == 0)
                    return dbc.Name;
            }
            return null;
        }

        [Fact]
        public void UpdateScriptsRunOnTheSchema()
        {
            IDbUpdateScripts scripts = EntityFactory.UpdateScripts;
            using (EntityConnection conn = EntityFactory.CreateConnection(true))
            {
                conn.Open();
                // One transaction, committed at the end, so every script is applied again to the
                // shared database and must be safe to rerun.
                conn.BeginTransaction();
                DbCommand cmd = conn.Command;
                cmd.CommandText = scripts.UpdateTableCreationScript;
                // The creation script returns no result set.
                Assert.Null(cmd.ExecuteScalar());
                List<int> installed = new List<int>();
                cmd.CommandText = scripts.UpdateTableReadScript;
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        installed.Add(reader.GetInt32(0));
                }
                // The installed versions must be read back in the same order as SchemaVersions.
                Assert.Equal(scripts.SchemaVersions, installed);
                foreach (int version in scripts.SchemaVersions)
                {
                    List<DbUpdateSql> updates;
                    Assert.True(scripts.TryGetUpdates(version, out updates));
                    foreach (DbUpdateSql update in updates)
                    {
                        cmd.CommandText = update.Sql;
                        cmd.ExecuteNonQuery();
                    }
                    // Records each version after its updates have run.
                    cmd.CommandText = string.Format(scripts.UpdateTableInsertScript, version);
                    cmd.ExecuteNonQuery();
                }
                conn.CommitTransaction();
            }
        }
    }
}
