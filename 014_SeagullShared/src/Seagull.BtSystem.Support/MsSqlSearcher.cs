// Finds the SQL Servers of this machine: the instances the registry lists as installed and
// those the registered SQL Server provider's data source enumerator reports.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using Microsoft.Win32;

namespace Seagull.BtSystem.Support
{
    public class MsSqlSearcher : IDisposable
    {
        private const string cnsInstancesKey = @"SOFTWARE\Microsoft\Microsoft SQL Server";
        private const string cnsDefaultInstance = "MSSQLSERVER";
        private Thread m_thread;

        public event DelegateServerName OnServerDetected;

        public MsSqlSearcher()
        {
        }

        /// <summary>True when the source names a server on this machine.</summary>
        public static bool IsLocalServer(string serverName)
        {
            return SqlDSNameHelper.IsLocalSQLServer(serverName);
        }

        /// <summary>The SQL Servers of this machine, "machine" or "machine\instance".</summary>
        public List<string> SearchLocalInstances()
        {
            List<string> found = new List<string>();
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(cnsInstancesKey))
                {
                    string[] instances = key == null ? null : key.GetValue("InstalledInstances") as string[];
                    if (instances != null)
                    {
                        foreach (string instance in instances)
                        {
                            Add(found, string.Equals(instance, cnsDefaultInstance, StringComparison.OrdinalIgnoreCase) ?
                                Environment.MachineName : Environment.MachineName + "\\" + instance);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            try
            {
                DbProviderFactory factory = DbProviderFactories.GetFactory("System.Data.SqlClient");
                if (factory.CanCreateDataSourceEnumerator)
                {
                    DataTable sources = factory.CreateDataSourceEnumerator().GetDataSources();
                    foreach (DataRow row in sources.Rows)
                    {
                        string server = Convert.ToString(row["ServerName"]);
                        string instance = sources.Columns.Contains("InstanceName") ? Convert.ToString(row["InstanceName"]) : string.Empty;
                        if (IsLocalServer(server))
                        {
                            Add(found, string.IsNullOrEmpty(instance) ? Environment.MachineName : Environment.MachineName + "\\" + instance);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return found;
        }

        /// <summary>Searches on a background thread and reports each server through OnServerDetected.</summary>
        public void StartLocalSearch()
        {
            if (m_thread != null && m_thread.IsAlive)
            {
                return;
            }
            m_thread = new Thread(Search);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public void RefreshSearch()
        {
            StartLocalSearch();
        }

        private void Search()
        {
            foreach (string server in SearchLocalInstances())
            {
                DelegateServerName handler = OnServerDetected;
                if (handler != null)
                {
                    handler(server);
                }
            }
        }

        private static void Add(List<string> list, string name)
        {
            if (!list.Exists(s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase)))
            {
                list.Add(name);
            }
        }

        public void Dispose()
        {
            OnServerDetected = null;
            m_thread = null;
        }
    }
}
