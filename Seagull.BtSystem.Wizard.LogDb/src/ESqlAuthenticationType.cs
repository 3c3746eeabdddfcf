/*
 * Internal choice of SQL Server login method, with fixed values 0 and 1.
 */
namespace Seagull.BtSystem.Wizard.LogDb
{
    enum ESqlAuthenticationType
    {
        Windows = 0,
        SqlServer = 1
    }
}
