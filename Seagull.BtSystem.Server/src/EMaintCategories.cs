namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Maintenance category numbers (BitFlags take the number) beyond the table categories of
    /// EMaintenanceCategoryBits: System is the service's own log purge.
    /// </summary>
    internal static class EMaintCategories
    {
        public const int System = (int)EMaintenanceCategoryBits.Max;
    }
}
