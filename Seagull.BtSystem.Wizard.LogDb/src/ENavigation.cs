/*
 * Direction of wizard movement passed when pages and steps activate, deactivate or resume.
 */
namespace Seagull.BtSystem.Wizard.LogDb
{
    public enum ENavigation
    {
        Backward,
        Forward,
        Both,
        None
    }
}
