// Outcome of a secured action, as logged in the security event log.
namespace Seagull.BtSystem
{
    public enum SecurityEvent
    {
        Allowed,
        Denied,
        Failed,
        Cancelled
    }
}
