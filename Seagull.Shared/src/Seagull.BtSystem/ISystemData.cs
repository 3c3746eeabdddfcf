// Remote interface of the data service's system data (no member is called yet).
namespace Seagull.BtSystem
{
    public interface ISystemData
    {
    }
}
