// The programs a right belongs to, as the security settings name them.
namespace Seagull.Security
{
    public enum SecurityApplication
    {
        SystemAdmin,
        DataService
    }
}
