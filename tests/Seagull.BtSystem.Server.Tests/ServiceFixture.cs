using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Seagull.BtSystem.Client;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Network;
using Seagull.BtSystem.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Seagull.BtSystem.Server.Tests
{
    /// <summary>
    /// One data service for the tests: a fresh system database made from the shipped schema
    /// script on the SQL Server stand-in, the service's settings pointing at it and at a loopback
    /// port, and the service started as its host starts it.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        /// <summary>A loopback port that is free for the remoting channel (TCP) and the discovery server (UDP).</summary>
        public static readonly int Port = FreePort();
        public const string Server = "Data Source=127.0.0.1;Integrated Security=True";

        public ServiceFixture()
        {
            WorkFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceWork", Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(WorkFolder);
            // The service traces to its error output; here it goes to a log in the work folder.
            StreamWriter log = new StreamWriter(Path.Combine(WorkFolder, "service.log"));
            log.AutoFlush = true;
            Console.SetError(log);
            Environment.SetEnvironmentVariable("BARTENDER_STANDIN_OUTPUT", EngineOutput);
            DbName = "BtSvc" + Guid.NewGuid().ToString("N").Substring(0, 8);
            CreateDatabase(DbName);
            NameValueCollection settings = new NameValueCollection();
            settings["ServerPort"] = Port.ToString();
            settings["ClientPort"] = (Port + 1).ToString();
            settings["ConnectionString"] = ConnectionString;
            settings["SystemDbIsSetup"] = "true";
            settings["XmlRequestDirectory"] = Path.Combine(WorkFolder, "Requests");
            settings["TempFormatDirectory"] = Path.Combine(WorkFolder, "Temp");
            ServiceProperties.Load(settings);
            // The plan that "run now" runs: delete the records older than 30 days.
            DataServiceMaintenanceTasksTask task = new DataServiceMaintenanceTasksTask();
            task.Name = "Test plan";
            task.Actions = new string[] { DataServiceMaintenanceTasksTask.ActionPurge };
            task.OlderThan = 30;
            task.OlderThanUnits = EMaintenancePeriods.Days;
            ServiceProperties.DataServiceOptions.Maintenance.Tasks = new DataServiceMaintenanceTasksTask[] { task };
            Host = new DataServiceHost();
            Host.StartService();
            // What a client asking at once gets, before the startup thread has started the queues.
            PrintJobBeforeStartup = new DataService().GetBtPrintJob();
            for (int i = 0; i < 100 && ServerState.State != ServerState.States.Running; i++)
                Thread.Sleep(100);
        }

        public static int FreePort()
        {
            while (true)
            {
                TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
                try
                {
                    using (new UdpClient(new IPEndPoint(IPAddress.Loopback, port)))
                    using (new UdpClient(new IPEndPoint(IPAddress.Loopback, port + 1)))
                        return port;
                }
                catch (SocketException)
                {
                }
                finally
                {
                    tcp.Stop();
                }
            }
        }

        public string WorkFolder { get; private set; }
        public string DbName { get; private set; }
        /// <summary>Where the label engine stand-in writes its print jobs.</summary>
        public string EngineOutput { get { return Path.Combine(WorkFolder, "EngineOutput"); } }
        public string ConnectionString { get { return Server + ";Initial Catalog=" + DbName; } }
        public DataServiceHost Host { get; private set; }
        public IBtPrintJob PrintJobBeforeStartup { get; private set; }

        /// <summary>A client connection to the service, made as the setup programs make it.</summary>
        public ServerStatelessConnection Connect()
        {
            ServiceClientHelper helper = new ServiceClientHelper();
            helper.Host = new Peer("127.0.0.1");
            helper.Port = Port;
            Assert.True(helper.Connect());
            return helper.DataServiceConnection;
        }

        /// <summary>The remote facade itself, at the URL the client connection uses.</summary>
        public IDataServices Services()
        {
            return (IDataServices)Activator.GetObject(typeof(IDataServices), Connect().Url);
        }

        public static void CreateDatabase(string name)
        {
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "BtSystemDb.sql"));
            using (DbConnection connection = EntityFactory.DbFactory.CreateConnection())
            {
                connection.ConnectionString = Server;
                connection.Open();
                StringBuilder batch = new StringBuilder();
                foreach (string line in (script + "\nGO").Split('\n'))
                {
                    if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                    {
                        using (DbCommand command = connection.CreateCommand())
                        {
                            command.CommandText = batch.ToString().Replace("$(dbname)", name);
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

        /// <summary>Runs a query on the system database (values as parameters @p0, @p1 ...).</summary>
        public DataTable Query(string sql, params object[] values)
        {
            return new Database(DbName).Query(sql, values);
        }

        public object Scalar(string sql, params object[] values)
        {
            return new Database(DbName).Scalar(sql, values);
        }

        /// <summary>A database of the stand-in server, queried directly.</summary>
        public class Database
        {
            private readonly string m_connectionString;

            public Database(string name)
            {
                m_connectionString = Server + ";Initial Catalog=" + name;
            }

            public DataTable Query(string sql, params object[] values)
            {
                using (DbConnection connection = EntityFactory.DbFactory.CreateConnection())
                {
                    connection.ConnectionString = m_connectionString;
                    connection.Open();
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        for (int i = 0; i < values.Length; i++)
                        {
                            DbParameter p = command.CreateParameter();
                            p.ParameterName = "@p" + i;
                            p.Value = values[i];
                            command.Parameters.Add(p);
                        }
                        DataTable table = new DataTable();
                        using (DbDataReader reader = command.ExecuteReader())
                            table.Load(reader);
                        return table;
                    }
                }
            }

            public object Scalar(string sql, params object[] values)
            {
                DataTable table = Query(sql, values);
                return table.Rows.Count == 0 ? null : table.Rows[0][0];
            }
        }

        /// <summary>Waits until the service's job queues have done all their work.</summary>
        public void WaitForQueues()
        {
            for (int i = 0; i < 300 && !DataServiceSingleton.IsJobQueueEmpty(); i++)
                Thread.Sleep(100);
            Assert.True(DataServiceSingleton.IsJobQueueEmpty());
        }

        public void Dispose()
        {
            Host.StopService();
        }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
