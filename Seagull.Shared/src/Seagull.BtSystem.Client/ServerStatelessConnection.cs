// The client's link to one data service: each call asks the service's remoting facade
// (tcp://host:port/DataService) for the interface it needs and hands back any failure in the ref exception.
using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Seagull.BtSystem.Network;

namespace Seagull.BtSystem.Client
{
    public class ServerStatelessConnection
    {
        public const string ServiceUri = "DataService";
        private static readonly object s_channelLock = new object();
        private static bool s_channelRegistered;

        private Peer m_host;
        private int m_port;
        private IDataServices m_service;

        public ServerStatelessConnection(Peer host, int port)
        {
            m_host = host;
            m_port = port;
        }

        public Peer Host
        {
            get { return m_host; }
        }

        public int Port
        {
            get { return m_port; }
        }

        /// <summary>
        /// True when the service answers on Host and Port.
        /// </summary>
        public bool Connect()
        {
            m_service = null;
            return Service != null;
        }

        public string Url
        {
            get
            {
                string name = string.IsNullOrEmpty(m_host.Address) ? m_host.GetFullName() : m_host.Address;
                return string.Format("tcp://{0}:{1}/{2}", name, m_port, ServiceUri);
            }
        }

        private IDataServices Service
        {
            get
            {
                if (m_service == null)
                {
                    lock (s_channelLock)
                    {
                        if (!s_channelRegistered && ChannelServices.GetChannel("tcp") == null)
                        {
                            ChannelServices.RegisterChannel(new TcpClientChannel(), false);
                        }
                        s_channelRegistered = true;
                    }
                    m_service = (IDataServices)Activator.GetObject(typeof(IDataServices), Url);
                }
                return m_service;
            }
        }

        public void Disconnect()
        {
            m_service = null;
        }

        /// <summary>
        /// The service's reprint interface; null when the service is not running.
        /// </summary>
        public IBtReprintJob GetReprintJob()
        {
            return Service.GetReprintJob();
        }

        /// <summary>
        /// The service's settings interface; null when the service is not running.
        /// </summary>
        public IServerProperties GetProperties()
        {
            return Service.GetProperties();
        }

        public IServerProperties GetProperties(ref Exception ex)
        {
            try
            {
                return GetProperties();
            }
            catch (Exception e)
            {
                ex = e;
                m_service = null;
                return null;
            }
        }

        /// <summary>
        /// Stores new options in the service; false when it does not answer or could not save them.
        /// </summary>
        public bool SetDataServiceOptions(XmlDataService options, ref Exception ex)
        {
            IServerProperties props = GetProperties(ref ex);
            if (props == null)
            {
                return false;
            }
            try
            {
                return props.SetDataServiceOptions(options);
            }
            catch (Exception e)
            {
                ex = e;
                return false;
            }
        }

        private IMaintainDb Maintenance
        {
            get
            {
                IMaintainDb maint = Service.GetMaintenance();
                if (maint == null)
                {
                    throw new InvalidOperationException(Url);
                }
                return maint;
            }
        }

        public XmlDataService GetDataServiceOptions(bool bRefresh, int timeout)
        {
            return GetDataServiceOptions(bRefresh, timeout, false);
        }

        /// <summary>
        /// The service's options, or null when it does not answer (or bSilent is false and it fails).
        /// </summary>
        public XmlDataService GetDataServiceOptions(bool bRefresh, int timeout, bool bSilent)
        {
            if (bRefresh)
            {
                m_service = null;
            }
            try
            {
                IServerProperties props = GetProperties();
                return props == null ? null : props.GetDataServiceOptions();
            }
            catch (Exception)
            {
                m_service = null;
                if (!bSilent)
                {
                    throw;
                }
                return null;
            }
        }

        public bool InitializeAsMaintenancePrimary(bool enableMaintenance, ref Exception ex)
        {
            try
            {
                return Maintenance.InitializeAsMaintenancePrimary(enableMaintenance);
            }
            catch (Exception e)
            {
                ex = e;
                return false;
            }
        }

        public void RefreshMaintenancePlans(bool readTask, ref Exception ex)
        {
            try
            {
                Maintenance.RefreshMaintenancePlans(readTask);
            }
            catch (Exception e)
            {
                ex = e;
            }
        }

        public int Backup(string sConnectionString, string sBackupFile, bool bIsDifferential, ref Exception ex)
        {
            try
            {
                return Maintenance.Backup(sConnectionString, sBackupFile, bIsDifferential);
            }
            catch (Exception e)
            {
                ex = e;
                return DbMaintenanceInfo.UninitializedId;
            }
        }

        /// <summary>
        /// The folder the database server writes backups to; null when it can't be read.
        /// </summary>
        public string GetBackupPath(string sConnectionString, ref Exception ex)
        {
            try
            {
                return Maintenance.GetBackupPath(sConnectionString);
            }
            catch (Exception e)
            {
                ex = e;
                return null;
            }
        }

        public int Restore(string sBackupFile, ref Exception ex)
        {
            try
            {
                return Maintenance.Restore(sBackupFile);
            }
            catch (Exception e)
            {
                ex = e;
                return DbMaintenanceInfo.UninitializedId;
            }
        }

        public int Purge(ref Exception ex)
        {
            try
            {
                return Maintenance.Purge();
            }
            catch (Exception e)
            {
                ex = e;
                return DbMaintenanceInfo.UninitializedId;
            }
        }

        public int RunMaintenanceImmediate(ref Exception ex)
        {
            try
            {
                return Maintenance.RunMaintenanceImmediate();
            }
            catch (Exception e)
            {
                ex = e;
                return DbMaintenanceInfo.UninitializedId;
            }
        }

        public DbMaintenanceInfo GetQueuedPlanInfo(int planID, ref Exception ex)
        {
            try
            {
                return Maintenance.GetQueuedPlanInfo(planID);
            }
            catch (Exception e)
            {
                ex = e;
                return null;
            }
        }

        public DbMaintenanceInfo GetScheduledPlanInfo(int planID, int timeout, ref Exception ex)
        {
            try
            {
                return Maintenance.GetScheduledPlanInfo(planID, timeout);
            }
            catch (Exception e)
            {
                ex = e;
                return null;
            }
        }

        public bool IsMaintenanceRunning(out string hostName, ref Exception ex)
        {
            hostName = string.Empty;
            try
            {
                return Maintenance.IsMaintenanceRunning(out hostName);
            }
            catch (Exception e)
            {
                ex = e;
                return false;
            }
        }
    }
}
