using System.Collections.Generic;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  WizardPaginator
    //
    //  Walks the steps: leaving the current step forward asks it for the
    //  next one, which is then entered; the steps walked are kept for Back.
    //
    // *************************************************************************
    internal class WizardPaginator
    {
        private readonly Stack<IWizardStep> m_history = new Stack<IWizardStep>();

        public WizardPaginator(IWizardStep first)
        {
            Current = first;
            if (first != null)
            {
                first.IsFirst = true;
            }
        }

        public IWizardStep Current { get; private set; }

        public bool AtEnd
        {
            get { return Current == null || Current.IsLast; }
        }

        public bool AtBegin
        {
            get { return m_history.Count == 0; }
        }

        public bool Begin()
        {
            return Current != null && Current.OnEnter(ENavigation.Forward, false);
        }

        public bool Next()
        {
            if (Current == null || !Current.OnLeave(ENavigation.Forward))
            {
                return false;
            }
            IWizardStep next = Current.CalculateNext();
            if (next == null)
            {
                return false;
            }
            m_history.Push(Current);
            Current = next;
            return Current.OnEnter(ENavigation.Forward, false);
        }

        public bool Back()
        {
            if (m_history.Count == 0 || !Current.OnLeave(ENavigation.Backward))
            {
                return false;
            }
            Current = m_history.Pop();
            return Current.OnEnter(ENavigation.Backward, true);
        }
    }
}
