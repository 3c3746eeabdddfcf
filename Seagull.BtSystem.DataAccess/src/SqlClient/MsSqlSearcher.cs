using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;

namespace Seagull.BtSystem.DataAccess.SqlClient
{
    public delegate void DelegateServerName(string serverName);

    /// <summary>
    /// Finds the SQL Server instances installed on this machine from the instance list that SQL
    /// Server setup writes to the registry; StartLocalSearch reports each one through
    /// OnServerDetected from a worker thread.
    /// </summary>
    public class MsSqlSearcher : IDisposable
    {
        private const string InstancesKey = @"SOFTWARE\Microsoft\Microsoft SQL Server";
        private const string InstancesValue = "InstalledInstances";
        private const string DefaultInstance = "MSSQLSERVER";

        private Thread m_thread;

        public event DelegateServerName OnServerDetected;

        /// <summary>
        /// The local instances as data source names: the machine name for the default instance,
        /// "machine\instance" for a named one.
        /// </summary>
        public List<string> SearchLocalInstances()
        {
            List<string> instances = new List<string>();
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(InstancesKey))
                {
                    string[] names = key == null ? null : key.GetValue(InstancesValue) as string[];
                    if (names == null)
                        return instances;
                    foreach (string name in names)
                    {
                        instances.Add(string.Equals(name, DefaultInstance, StringComparison.OrdinalIgnoreCase)
                                          ? Environment.MachineName
                                          : Environment.MachineName + "\\" + name);
                    }
                }
            }
            catch (Exception)
            {
                // no registry access: no local instances known
            }
            return instances;
        }

        public void StartLocalSearch()
        {
            if (m_thread != null && m_thread.IsAlive)
                return;
            m_thread = new Thread(Search);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public void RefreshSearch()
        {
            StartLocalSearch();
        }

        /// <summary>
        /// Whether the data source names a server on this machine.
        /// </summary>
        public static bool IsLocalServer(string serverName)
        {
            return SqlDSNameHelper.IsLocalSQLServer(serverName);
        }

        public void Dispose()
        {
            OnServerDetected = null;
        }

        private void Search()
        {
            foreach (string name in SearchLocalInstances())
            {
                DelegateServerName handler = OnServerDetected;
                if (handler != null)
                    handler(name);
            }
        }
    }
}
