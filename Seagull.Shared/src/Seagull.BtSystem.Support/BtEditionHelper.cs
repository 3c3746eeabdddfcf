// Edition check of the installed label engine, read from the licensing registry
// (BarTenderLicensingRegistryInfo). Without a licence there, no edition is granted.
namespace Seagull.BtSystem.Support
{
    public static class BtEditionHelper
    {
        /// <summary>
        /// True when the installed engine's licence covers the edition and is not an expired trial.
        /// showMessage asks the licensed engine to explain a refusal; without a licence there is
        /// nothing to show.
        /// </summary>
        public static bool IsBtEdition(BtEdition edition, bool showMessage)
        {
            if (BarTenderLicensingRegistryInfo.IsExpiredTrial())
            {
                return false;
            }
            switch (edition)
            {
                case BtEdition.EnterpriseAutomation:
                    return BarTenderLicensingRegistryInfo.IsEnterpriseAutomationEdition();
                default:
                    return BarTenderLicensingRegistryInfo.IsProfessionalEditionOrBetter();
            }
        }
    }
}
