// Remote interface of the data service's message log: messages are queued and stored in the system database.
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem
{
    public interface IMessageLog
    {
        void LogMessage(PmtMessage message);
    }
}
