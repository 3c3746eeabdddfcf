// Remote interface of the data service's security event log.
namespace Seagull.BtSystem.Interface
{
    public interface ISecurityLog
    {
        void LogSecurityEvent(SecurityEvent securityEvent, int action, int application, string user,
                              bool overridePrompt, bool signaturePrompt, string promptUser, object data);
    }
}
