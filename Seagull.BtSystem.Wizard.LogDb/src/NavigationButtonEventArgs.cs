using System;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// A page's request to the wizard window: enable or disable one navigation button, and
    /// whether the forward button finishes the wizard.
    /// </summary>
    public class NavigationButtonEventArgs : EventArgs
    {
        public NavigationButtonEventArgs(ENavigationButtons button, bool enabled)
            : this(button, enabled, false)
        {
        }

        public NavigationButtonEventArgs(ENavigationButtons button, bool enabled, bool forwardIsFinish)
        {
            Button = button;
            Enabled = enabled;
            ForwardIsFinish = forwardIsFinish;
        }

        public ENavigationButtons Button { get; private set; }
        public bool Enabled { get; private set; }
        public bool ForwardIsFinish { get; private set; }
    }
}
