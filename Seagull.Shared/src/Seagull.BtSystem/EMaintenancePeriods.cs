// Units of a maintenance recurrence or record age (stored as int).
namespace Seagull.BtSystem
{
    public enum EMaintenancePeriods
    {
        Invalid,
        Hours,
        Days,
        Weeks,
        Months
    }
}
