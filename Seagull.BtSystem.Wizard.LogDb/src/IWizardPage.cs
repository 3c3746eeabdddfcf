/*
 * Contract for one wizard page: name, title, first and last flags, its controller, and hooks for
 * activation, deactivation, enabling, idle time and form events.
 */
namespace Seagull.BtSystem.Wizard.LogDb
{
    public interface IWizardPage
    {
        string Name { get; set; }
        string Title { get; set; }
        bool IsFirst { get; set; }
        bool IsLast { get; set; }
        IWizardController Controller { get; }
        bool Activate(ENavigation direction, bool bRefresh);
        bool Deactivate(ENavigation direction);
        void Enable(bool on);
        void OnIdle();
        void OnFormEvent(EFormNotification notification);
    }
}
