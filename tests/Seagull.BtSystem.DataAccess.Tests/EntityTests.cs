using System;
using System.Collections.Generic;
using System.Reflection;
using Seagull.BtSystem.DataAccess;
using Xunit;

namespace Seagull.BtSystem.DataAccess.Tests
{
    /// <summary>
    /// Shares one database with the other tests in this class; rows saved here stay for later tests
    /// unless deleted or rolled back.
    /// </summary>
    public class EntityTests : IClassFixture<SystemDatabase>
    {
        [Fact]
        public void PrintJobsShareOnePrinterSavedUnique()
        {
            using (EntityConnection conn = EntityFactory.CreateConnection(true))
            {
                int[] printerIds = new int[2];
                bool[] existed = new bool[2];
                Guid[] guids = { Guid.NewGuid(), Guid.NewGuid() };
                for (int i = 0; i < 2; i++)
                {
                    PrintersEntity printer = EntityFactory.CreateEntity<PrintersEntity>(conn);
                    printer.Name = "Zebra 110";
                    printer.Port = "LPT1:";
                    // The second save with the same name and port returns the first row's id and
                    // sets existed.
                    printerIds[i] = printer.SaveUnique(out existed[i]);
                    BtPrintJobsEntity job = EntityFactory.CreateEntity<BtPrintJobsEntity>(conn);
                    job.GUID = guids[i];
                    job.PrinterID = printerIds[i];
                    job.TotalPages = 3;
                    Assert.True(job.Save() > 0);
                }
                Assert.Equal(printerIds[0], printerIds[1]);
                Assert.Equal(new[] { false, true }, existed);

                PrintersEntity lookup = EntityFactory.CreateEntity<PrintersEntity>(conn);
                // A lower-case name still finds the printer, so this lookup does not depend on
                // case.
                lookup.Name = "zebra 110";
                Assert.Equal(printerIds[0], lookup.LookupKey(true, false));

                BtPrintJobsEntity found = EntityFactory.CreateEntity<BtPrintJobsEntity>(conn);
                found.GUID = guids[1];
                // Find returns the number of rows matched and loads that row's fields into the
                // entity.
                Assert.Equal(1, found.Find(true, true));
                Assert.Equal(printerIds[0], found.PrinterID);
                Assert.Equal(3, found.TotalPages);
                // A field that was never set reads as int.MinValue.
                Assert.Equal(int.MinValue, found.FormatID);

                found.TotalPages = 5;
                Assert.Equal(1, found.Update());
                BtPrintJobsEntity byKey = EntityFactory.CreateEntity<BtPrintJobsEntity>(conn);
                byKey.PrintJobID = found.PrintJobID;
                Assert.Equal(1, byKey.Find(false, false));
                Assert.Equal(5, byKey.TotalPages);
                Assert.Equal(1, byKey.Delete(false));
                // Counting by the deleted key gives 0, so Delete really removed the row.
                Assert.Equal(0, byKey.Count(false, false));
            }
        }

        [Fact]
        public void EveryEntityIsSavedAndFoundInItsTable()
        {
            MethodInfo create = typeof(EntityFactory).GetMethod("CreateEntity");
            List<string> failed = new List<string>();
            using (EntityConnection conn = EntityFactory.CreateConnection(true))
            {
                foreach (Type type in typeof(BaseDataEntity).Assembly.GetTypes())
                {
                    // This entity has a composite key and no identity; it is tested on its own
                    // below.
                    if (!type.IsSubclassOf(typeof(BaseDataEntity)) || type == typeof(BtLicenseServerCheckEntity))
                        continue;
                    try
                    {
                        BaseDataEntity entity = (BaseDataEntity)create.MakeGenericMethod(type).Invoke(null, new object[] { conn });
                        foreach (IDbField field in entity)
                            field.Selected = !field.Key;
                        entity.SaveEntity();
                        BaseDataEntity found = (BaseDataEntity)create.MakeGenericMethod(type).Invoke(null, new object[] { conn });
                        IEnumerator<IDbField> keys = found.GetEnumerator(), saved = entity.GetEnumerator();
                        keys.MoveNext();
                        saved.MoveNext();
                        // Relies on the first field of every entity being its key: the saved key
                        // is copied into a fresh entity to find the row.
                        keys.Current.SetValue(BaseDataEntity.GetDbValue(saved.Current));
                        if (found.Find(false, false) != 1)
                            failed.Add(type.Name);
                    }
                    catch (TargetInvocationException ex)
                    {
                        // Reflection wraps what the entity throws, so the inner message is the one
                        // that names the cause.
                        failed.Add(type.Name + ": " + ex.InnerException.Message);
                    }
                    catch (EntityException ex)
                    {
                        failed.Add(type.Name + ": " + ex.Message);
                    }
                }
            }
            // Failures are collected and asserted once, so a single run lists every failing
            // entity.
            Assert.Empty(failed);
        }

        [Fact]
        public void JobStateSeedRowsAreFoundByCode()
        {
            using (EntityConnection conn = EntityFactory.CreateConnection(true))
            {
                JobStatesEntity states = EntityFactory.CreateEntity<JobStatesEntity>(conn);
                foreach (string code in new[] { "CREA", "CANC", "ERRO", "SENT" })
                {
                    // Clears the previous code's selection so only the current code is a search
                    // criterion.
                    states.ToggleAllSelected(false);
                    states.Code = code;
                    Assert.True(states.LookupKey(true, false) > 0, code);
                }
                states.ToggleAllSelected(false);
                states.Code = "NONE";
                // An unknown code returns 0 rather than throwing.
                Assert.Equal(0, states.LookupKey(true, false));
            }
        }

        [Fact]
        public void SubKeyFindsByHashThenInsertsOnce()
        {
            using (EntityConnection conn = EntityFactory.CreateConnection(true))
            {
                // The hash of the command line is the secondary key that the unique save matches
                // on.
                byte[] hash = new StringKeyInfo("print /F=a.btw").Key;
                int[] ids = new int[2];
                bool existed = false;
                for (int i = 0; i < 2; i++)
                {
                    BtPrintJobCommandLinesEntity line = EntityFactory.CreateEntity<BtPrintJobCommandLinesEntity>(conn);
                    line.SecondaryKey = hash;
                    line.FlagSelectedForSubKey();
                    line.CommandLine = "print /F=a.btw";
                    // With SubKey the match is by the hash, not by the text, so the same text is
                    // inserted only once.
                    line.SaveEntityUnique(DbFlags.SubKey, out existed);
                    ids[i] = line.CommandLineID;
                }
                // existed holds only the second pass, which must find the row from the first.
                Assert.True(existed);
                Assert.Equal(ids[0], ids[1]);
            }
        }

        private class StatusCache : StringIdCache
        {
            /// <summary>
            /// Loads every status into memory when the cache is built.
            /// </summary>
            public StatusCache() : base(ECacheLoadMethod.LoadAllOnInit) { }

            /// <summary>
            /// Turns a status row into a cache item of id and text.
            /// </summary>
            protected override StringKeyInfo CopyItem(IDataEntity iEntity)
            {
                PrinterStatusEntity entity = (PrinterStatusEntity)iEntity;
                return new StringKeyInfo(entity.PrinterStatusID, entity.Status);
            }

            /// <summary>
            /// Fills an entity for a text that is not cached yet, keyed by the item's hash, so it
            /// can be looked up or inserted.
            /// </summary>
            protected override void ItemToEntity(StringKeyInfo item, string sText, IDataEntity iEntity)
            {
                PrinterStatusEntity entity = (PrinterStatusEntity)iEntity;
                entity.SecondaryKey = item.Key;
                entity.FlagSelectedForSubKey(true);
                entity.Status = sText;
            }
        }

        [Fact]
        public void StringCacheAddsATextOnceAndFindsItAgain()
        {
            using (EntityConnection conn = EntityFactory.CreateConnection(true))
            {
                PrinterStatusEntity entity = EntityFactory.CreateEntity<PrinterStatusEntity>(conn);
                int id = new StatusCache().FindId("Paper out", entity);
                Assert.True(id > 0);
                // A new cache and a new entity get the same id, so the text was stored in the
                // database and not only in memory.
                Assert.Equal(id, new StatusCache().FindId("Paper out", EntityFactory.CreateEntity<PrinterStatusEntity>(conn)));
                // Reusing the entity with other text still gives a new id.
                Assert.NotEqual(id, new StatusCache().FindId("Ribbon out", entity));
                PrinterStatusEntity count = EntityFactory.CreateEntity<PrinterStatusEntity>(conn);
                count.Status = "Paper out";
                // Two lookups of the same text leave one row.
                Assert.Equal(1, count.Count(false, true));
            }
        }

        [Fact]
        public void CompositeKeyRowInsertsWithoutIdentity()
        {
            using (EntityConnection conn = EntityFactory.CreateConnection(true))
            {
                // Runs inside a transaction so the inserted row is gone after the rollback.
                conn.BeginTransaction();
                BtLicenseServerCheckEntity check = EntityFactory.CreateEntity<BtLicenseServerCheckEntity>(conn);
                check.PrintJobID = 7;
                check.LicenseServerID = 9;
                check.Retries = 2;
                // The key fields are selected too, because with no identity they must be written
                // by the insert.
                check.ToggleAllSelected(true);
                Assert.Equal(1, check.InsertNoKey());
                BtLicenseServerCheckEntity again = EntityFactory.CreateEntity<BtLicenseServerCheckEntity>(conn);
                again.LicenseServerID = 9;
                again.PrintJobID = 8;
                // Both key parts must match: FindKey gives 0 for job 8 and the LicenseServerID, 9,
                // for job 7.
                Assert.Equal(0, again.FindKey(true, false));
                again.PrintJobID = 7;
                Assert.Equal(9, again.FindKey(true, false));
                conn.RollbackTransaction();
                // After the rollback no row with the same fields remains.
                Assert.Equal(0, check.Count(false, true));
            }
        }

        [Fact]
        public void DuplicateRowIsReportedAsDuplicate()
        {
            using (EntityConnection conn = EntityFactory.CreateConnection(true))
            {
                JobStatesEntity state = EntityFactory.CreateEntity<JobStatesEntity>(conn);
                state.Code = "CREA";
                // CREA is a seed row, so saving it again violates uniqueness.
                EntityException ex = Assert.Throws<EntityException>(() => state.Save());
                Assert.True(EntityException.IsDuplicateRecord(ex));
                Assert.False(EntityException.IsConnectionBroken(ex));
                Assert.Equal("JobStates", ex.TableName);
            }
            // Creating the connection succeeds; the missing database only fails on the first
            // query.
            using (EntityConnection conn = EntityFactory.CreateConnection(SystemDatabase.Server + ";Initial Catalog=NoSuchDatabase", false))
            {
                JobStatesEntity state = EntityFactory.CreateEntity<JobStatesEntity>(conn);
                state.Code = "CREA";
                EntityException ex = Assert.Throws<EntityException>(() => state.LookupKey(true, false));
                Assert.True(EntityException.IsConnectionBroken(ex));
                Assert.False(EntityException.IsDuplicateRecord(ex));
            }
            // A connection string that can't be read is refused without its password.
            EntityException invalid = Assert.Throws<EntityException>(() => EntityFactory.CreateConnection(SystemDatabase.Server + ";Password=Secret1;Timeout", 5, false, false));
            Assert.DoesNotContain("Secret1", invalid.Message);
        }
    }
}
