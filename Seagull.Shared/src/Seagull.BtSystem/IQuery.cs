// Remote interface of the data service's queries (no member is called yet).
namespace Seagull.BtSystem
{
    public interface IQuery
    {
    }
}
