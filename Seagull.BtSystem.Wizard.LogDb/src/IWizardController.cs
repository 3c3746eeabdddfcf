/*
 * Contract a page uses to reach its hosting wizard: client area, handing control away and back,
 * navigation button state, messages and wait mode.
 */
using System.Drawing;

namespace Seagull.BtSystem.Wizard.LogDb
{
    public interface IWizardController
    {
        Rectangle ClientRectangle { get; }
        void SurrenderControl();
        void ResumeControl(ENavigation direction);
        void ResetNavigationButtons();
        void UpdateNavigationButtons(NavigationButtonEventArgs args);
        void EnableVisibleMessages(bool bOnOff);
        void ShowWaitMode(bool bOnOff);
    }
}
