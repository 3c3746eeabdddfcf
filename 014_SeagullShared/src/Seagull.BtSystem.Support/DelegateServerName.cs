// Called by MsSqlSearcher for each SQL Server it finds.
namespace Seagull.BtSystem.Support
{
    public delegate void DelegateServerName(string serverName);
}
