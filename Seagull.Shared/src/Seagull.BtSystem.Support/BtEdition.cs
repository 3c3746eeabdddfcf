// The engine edition a program runs under, handed to the security configuration forms.
namespace Seagull.BtSystem.Support
{
    public enum BtEdition
    {
        ProfessionalWithLibrary,
        EnterpriseAutomation
    }
}
