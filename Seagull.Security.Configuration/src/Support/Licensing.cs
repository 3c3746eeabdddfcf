// The licence check of the security program, over the engine's licence information in the
// licensing registry (BarTenderLicensingRegistryInfo). No key is made here; without one it refuses.
using Seagull.BtSystem.Support;

namespace Seagull.Framework.BtSystem.Support.Licensing
{
    public static class Licensing
    {
        public enum SecurityFeature
        {
            DataStore
        }

        /// <summary>
        /// The data store (security settings) is licensed to the Automation editions and better while
        /// their licence has not expired.
        /// </summary>
        public static bool IsFeatureLicensed(SecurityFeature feature)
        {
            BarTenderLicensingRegistryInfo.Refresh();
            switch (feature)
            {
                case SecurityFeature.DataStore:
                    return BarTenderLicensingRegistryInfo.IsAutomationEditionOrBetter() && !ExpiredTrial;
            }
            return false;
        }

        /// <summary>
        /// True when a trial licence is installed and its date has passed.
        /// </summary>
        public static bool ExpiredTrial
        {
            get { return BarTenderLicensingRegistryInfo.IsTrial() && BarTenderLicensingRegistryInfo.IsExpiredTrial(); }
        }
    }
}
