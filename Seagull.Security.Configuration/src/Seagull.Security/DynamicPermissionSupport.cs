// Brings a security settings document up to the known permissions: each one it lacks is added
// with no account granted.
namespace Seagull.Security
{
    public static class DynamicPermissionSupport
    {
        public static void UpdateUserPermissions(SecurityXmlDoc doc)
        {
            foreach (string name in SecurityPermissions.Permissions)
            {
                if (doc.FindPermission(name) == null)
                    doc.Security.Permissions.Add(new PermissionEntry(name));
            }
        }
    }
}
