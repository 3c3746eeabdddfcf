// Remote interface of the data service's print-service queue (no member is called yet).
namespace Seagull.BtSystem
{
    public interface IPrintService
    {
    }
}
