/*
 * Internal wizard step keyed by an EWizardSteps Id. It owns a page, is equatable to other steps
 * and picks its successor through CalculateNext.
 */
using System;

namespace Seagull.BtSystem.Wizard.LogDb
{
    interface IWizardStep : IEquatable<IWizardStep>
    {
        EWizardSteps Id { get; }
        IWizardPage Page { get; set; }
        bool Enabled { get; set; }
        bool IsFirst { get; set; }
        bool IsLast { get; set; }

        IWizardStep CalculateNext();
        bool OnEnter(ENavigation direction, bool bRefresh);
        bool OnLeave(ENavigation direction);
    }
}
