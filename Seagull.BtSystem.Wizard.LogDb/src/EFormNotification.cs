/*
 * The form events a wizard page receives through OnFormEvent.
 */
namespace Seagull.BtSystem.Wizard.LogDb
{
    public enum EFormNotification
    {
        Activate,
        Deactivate,
        MoveBegin,
        MoveEnd
    }
}
