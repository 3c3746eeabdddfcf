using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.DataAccess.SqlClient;
using Xunit;

namespace Seagull.BtSystem.DataAccess.Tests
{
    public class ClassifierTests : IClassFixture<SystemDatabase>
    {
        private readonly SystemDatabase m_db;

        public ClassifierTests(SystemDatabase db)
        {
            m_db = db;
            DbProviderProperties.Instance.ConnectionString = db.ConnectionString;
        }

        [Fact]
        public void AdministratorSeesTheDatabaseWithItsVersion()
        {
            SqlClassifier classifier = new SqlClassifier(SystemDatabase.Server);
            Assert.True(classifier.ClassifyAll(""));
            DbCharacteristic dbc = classifier.Facets.FindDatabase(m_db.Name, true);
            Assert.NotNull(dbc);
            Assert.Equal(SqlDbUpdateScripts.CurrentSchemaVersion, dbc.BtVersion);
            Assert.True(dbc.NumTables > 40);
            Assert.Equal(DbAccessRights.FullControl, dbc.Rights);
            Assert.True(classifier.Facets.UserIsSysAdmin);
            Assert.True(classifier.Facets.UserCanCreate);
            Assert.True(classifier.Facets.CanUpgrade(m_db.Name, true));
        }

        [Fact]
        public void DatabaseWithoutVersionRowIsClassifiedWithoutVersion()
        {
            using (System.Data.Common.DbConnection conn = EntityFactory.DbFactory.CreateConnection())
            {
                conn.ConnectionString = m_db.ConnectionString;
                conn.Open();
                using (System.Data.Common.DbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "DELETE FROM [dbo].[DbSchemaUpdates]";
                    command.ExecuteNonQuery();
                    SqlClassifier classifier = new SqlClassifier(SystemDatabase.Server);
                    Assert.True(classifier.ClassifyAll(m_db.Name));
                    Assert.Equal(0, Assert.Single(classifier.Facets.Characteristics).BtVersion);
                    command.CommandText = "INSERT INTO [dbo].[DbSchemaUpdates] ([Version]) VALUES (150)";
                    command.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void LimitedLoginGetsItsGrantedRightsOnly()
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StandInData", "logins.txt"),
                              "reader secret - " + m_db.Name + ":SELECT+INSERT\n");
            SystemDatabase.Create("Other" + Guid.NewGuid().ToString("N").Substring(0, 6), "CREATE DATABASE [$(dbname)]");
            List<int> errors = new List<int>();
            SqlClassifier classifier = new SqlClassifier(SystemDatabase.Server.Replace("Integrated Security=SSPI", "User ID=reader;Password=secret"));
            classifier.OnError += (number, message) => errors.Add(number);
            Assert.True(classifier.ClassifyAll(""));
            DbCharacteristic dbc = Assert.Single(classifier.Facets.Characteristics);
            Assert.Equal(m_db.Name, dbc.Name);
            Assert.Equal(DbAccessFlags.Select | DbAccessFlags.Insert, dbc.AccessFlags);
            Assert.False(dbc.CanConnect);
            Assert.Equal(0, dbc.BtVersion);
            Assert.False(classifier.Facets.UserCanCreate);
            Assert.Contains(1147, errors);

            SqlClassifier wrong = new SqlClassifier(SystemDatabase.Server.Replace("Integrated Security=SSPI", "User ID=reader;Password=bad"));
            Assert.Throws<DataException>(() => wrong.ClassifyAll(""));
        }

        [Fact]
        public void SpaceReportCountsGlobalDataAndTheFile()
        {
            using (EntityConnection conn = EntityFactory.CreateConnection(true))
            {
                BtGlobalDataEntity field = EntityFactory.CreateEntity<BtGlobalDataEntity>(conn);
                field.Name = "Lot";
                field.Blob = new byte[20000];
                field.Save();
            }
            DatabaseSizeInfo size = new DatabaseSizeInfo();
            Assert.True(new SqlClassifier(m_db.ConnectionString).ReadDbSizeInfo(size));
            Assert.True(size.GlobalDataUsedBytes >= 20000);
            Assert.Equal(0, size.DocumentUsedBytes);
            Assert.True(size.DatabaseSizeBytes > size.GlobalDataUsedBytes);
            // A connection string that can't be read reports failure, not an all-zero size.
            Assert.False(new SqlClassifier("Data Source").ReadDbSizeInfo(size));
        }
    }
}
