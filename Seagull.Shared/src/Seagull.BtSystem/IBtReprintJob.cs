// Remote interface of the data service's reprints.
namespace Seagull.BtSystem
{
    public interface IBtReprintJob
    {
        /// <summary>Runs a reprint XML script on the service's engine; returns the engine's XML response.</summary>
        string Reprint(string xmlScript);
        /// <summary>True when the logged print job holds duplex (back side) labels.</summary>
        bool HasDuplexLabels(int printJobId);
    }
}
