using System;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  BaseWizardStep
    //
    //  A step of the wizard: its page (none in a silent run) is activated on
    //  entering and deactivated on leaving; a step with no next step ends
    //  the wizard.
    //
    // *************************************************************************
    internal abstract class BaseWizardStep : IWizardStep
    {
        /// <summary>
        /// Set once in the constructor from the shared singletons, so every step works on the same
        /// configuration, engine and log.
        /// </summary>
        protected WizardConfiguration m_config;
        protected WizardEngine m_engine;
        protected Logger m_Logger;
        private IWizardPage m_page;
        private bool m_bIsFirst;
        private bool m_bIsLast;

        protected BaseWizardStep(EWizardSteps id, IWizardPage page)
        {
            Id = id;
            Enabled = true;
            m_config = WizardConfiguration.Instance;
            m_engine = WizardEngine.Instance;
            m_Logger = Logger.Instance;
            // Assigned through the property so the page gets the step's first/last flags, both
            // still false at this point.
            Page = page;
        }

        public EWizardSteps Id { get; private set; }

        public IWizardPage Page
        {
            get { return m_page; }
            set
            {
                // A page assigned later is brought in line with the flags the step already holds.
                m_page = value;
                if (m_page != null)
                {
                    m_page.IsFirst = m_bIsFirst;
                    m_page.IsLast = m_bIsLast;
                }
            }
        }

        public bool Enabled { get; set; }

        public bool IsFirst
        {
            get { return m_bIsFirst; }
            set
            {
                m_bIsFirst = value;
                if (m_page != null)
                {
                    m_page.IsFirst = value;
                }
            }
        }

        public bool IsLast
        {
            get { return m_bIsLast; }
            set
            {
                m_bIsLast = value;
                if (m_page != null)
                {
                    m_page.IsLast = value;
                }
            }
        }

        /// <summary>
        /// True when the run has no pages.
        /// </summary>
        protected bool IsSilent
        {
            get { return m_page == null; }
        }

        /// <summary>
        /// Null means no next step, which ends the wizard; derived steps override this to choose
        /// what follows.
        /// </summary>
        public virtual IWizardStep CalculateNext()
        {
            return null;
        }

        public virtual bool OnEnter(ENavigation direction, bool bRefresh)
        {
            // With no page (a silent run) entering always succeeds; otherwise the page may refuse
            // by returning false.
            return m_page == null || m_page.Activate(direction, bRefresh);
        }

        public virtual bool OnLeave(ENavigation direction)
        {
            // Same rule as entering: no page never blocks leaving.
            return m_page == null || m_page.Deactivate(direction);
        }

        /// <summary>
        /// Steps are equal by Id alone, and the hash is the Id's enum value, so two instances of
        /// one step count as the same step.
        /// </summary>
        public bool Equals(IWizardStep other)
        {
            return other != null && other.Id == Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IWizardStep);
        }

        public override int GetHashCode()
        {
            return (int)Id;
        }
    }
}
