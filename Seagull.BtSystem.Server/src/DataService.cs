using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.Interface;
using Seagull.BtSystem.Support;
using System;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Data.Common;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Class to access DataService APIs through remoting
    /// </summary>
    public class DataService : MarshalByRefObject, IDataServices
    {
        /// <summary>
        /// Initializes the lease for this object
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService() {
            // Each call gets its own lease, so an unrenewed lease expiring is fine.
            ILease lease = (ILease)base.InitializeLifetimeService();
            // Lease that remains unrenewed expires automatically after lease time expires
            // We create leases for each individual call, so unrenewed is OK.
            lease.InitialLeaseTime = TimeSpan.Zero;
            return lease;
        }

        /// <summary>
        /// Returns true only if the server is up & running.
        /// </summary>
        static bool IsServerRunning {
            // Every getter below returns null unless this is true, so remote clients must handle a
            // null interface.
            get { return ServerState.State == ServerState.States.Running; }
        }
        
        /// <summary>
        /// Gets a message logging control
        /// </summary>
        /// <returns></returns>
        public IMessageLog GetMessageLog() {
            IMessageLog msgLog = null;
            if (IsServerRunning) {
                // Each call creates a new object bound to the shared message queue.
                msgLog = new MessageLog(DataServiceSingleton.MessageJobThread);
            }
            return msgLog;
        }
        /// <summary>
        /// Gets the print job interface
        /// </summary>
        /// <returns></returns>
        public IBtPrintJob GetBtPrintJob() {
            IBtPrintJob btPrintJob = null;
            if (IsServerRunning) {
                // Print and reprint both use the same BtPrintJob type, built on the print-response
                // queue and the events monitor.
                btPrintJob = new BtPrintJob(DataServiceSingleton.PrintResponseJobThread, DataServiceSingleton.PrintEventsMonitor);
            }
            return btPrintJob; 
        }
        /// <summary>
        /// Gets the reprint interface
        /// </summary>
        /// <returns></returns>
        public IBtReprintJob GetReprintJob() {
            IBtReprintJob retVal = null;
            if (IsServerRunning) {
                retVal = new BtPrintJob(DataServiceSingleton.PrintResponseJobThread, DataServiceSingleton.PrintEventsMonitor);
            }
            return retVal;
        }
        /// <summary>
        /// Gets the query interface
        /// </summary>
        /// <returns></returns>
        public IQuery GetQuery() {
            IQuery query = null;
            if (IsServerRunning) {
                // Query, maintenance, system data, global data and properties objects are not
                // bound to any job queue.
                query = new Query();
            }
            return query;
        }
        /// <summary>
        /// Gets the print service interface
        /// </summary>
        /// <returns></returns>
        public IPrintService GetPrintService() {
            IPrintService plSvc = null;
            if (IsServerRunning) {
                plSvc = new PrintService(DataServiceSingleton.PrintServiceJobThread);
            }
            return plSvc;
        }
        /// <summary>
        /// Gets the db maintenance interface
        /// </summary>
        /// <returns></returns>
        public IMaintainDb GetMaintenance() {
            IMaintainDb maint = null;
            if (IsServerRunning) {
                maint = new DatabaseMaintenance();
            }
            return maint;
        }
        /// <summary>
        /// Gets the system data management interface
        /// </summary>
        /// <returns></returns>
        public ISystemData GetSystemData() {
            ISystemData sysData = null;
            if(IsServerRunning) {
                sysData = new SystemData();
            }
            return sysData;
        }
        /// <summary>
        /// Gets the security log interface 
        /// </summary>
        /// <returns></returns>
        public ISecurityLog GetSecurityLog() {
            ISecurityLog secLog = null;
            if (IsServerRunning) {
                secLog = new SecurityLog(DataServiceSingleton.SecurityJobThread);
            }
            return secLog;
        }

        /// <summary>
        /// Gets the bt global values interface
        /// </summary>
        /// <returns></returns>
        public IBtGlobalData GetBtGlobalData() {
            IBtGlobalData btGlobalData = null;
            if (IsServerRunning) {
                btGlobalData = new BtGlobalData();
            }
            return btGlobalData; 
        }

        /// <summary>
        /// Gets the server properties interface
        /// </summary>
        /// <returns></returns>
        public IServerProperties GetProperties() {
            IServerProperties props = null;
            if (IsServerRunning) {
                props = new ServerProperties();
            }
            return props;
        }

        /// <summary>
        /// Forces database logging to complete before returning control
        /// </summary>
        [Conditional("DATABASETIMING")]
        public void FlushDbTimingLog() {
            DbTimingLogger databaseTiming = DbTimingLogger.Instance;
            if (databaseTiming != null) {
                // Polls every second with no timeout until all queues are empty, so a queue that
                // keeps getting work blocks this call indefinitely.
                while (!DataServiceSingleton.IsJobQueueEmpty())
                    System.Threading.Thread.Sleep(1000);
            }
        }
    }
}
