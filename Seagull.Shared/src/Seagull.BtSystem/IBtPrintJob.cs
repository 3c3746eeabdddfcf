// Remote interface of the data service's print jobs: runs an XML script on the engine and logs the response.
namespace Seagull.BtSystem
{
    public interface IBtPrintJob
    {
        /// <summary>Runs the XML script on the service's engine; returns the engine's XML response (logged as a print job).</summary>
        string Execute(string xmlScript);
        /// <summary>Queues an engine XML response for logging in the system database.</summary>
        void LogResponse(string xmlResponse);
    }
}
