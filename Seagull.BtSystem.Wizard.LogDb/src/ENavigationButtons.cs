/*
 * Identifies the wizard's backward, forward and cancel buttons.
 */
namespace Seagull.BtSystem.Wizard.LogDb
{
    public enum ENavigationButtons
    {
        Backward,
        Forward,
        Cancel
    }
}
