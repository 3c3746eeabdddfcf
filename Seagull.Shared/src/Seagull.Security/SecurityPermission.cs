// The rights the programs check against the security settings (stored by name).
namespace Seagull.Security
{
    public enum SecurityPermission
    {
        Administer,
        Admin,
        AdminDatabaseWizard,
        PrintClosedSystemPublishedDocuments,
        PrintClosedSystemUnpublishedDocuments
    }
}
