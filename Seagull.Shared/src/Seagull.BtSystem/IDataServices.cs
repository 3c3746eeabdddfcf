// The data service's remote facade: what a client gets from the service's remoting URI
// (tcp://host:port/DataService). Each getter returns null unless the service is running.
using Seagull.BtSystem.Interface;

namespace Seagull.BtSystem
{
    public interface IDataServices
    {
        IMessageLog GetMessageLog();
        IBtPrintJob GetBtPrintJob();
        IBtReprintJob GetReprintJob();
        IQuery GetQuery();
        IPrintService GetPrintService();
        IMaintainDb GetMaintenance();
        ISystemData GetSystemData();
        ISecurityLog GetSecurityLog();
        IBtGlobalData GetBtGlobalData();
        IServerProperties GetProperties();
    }
}
