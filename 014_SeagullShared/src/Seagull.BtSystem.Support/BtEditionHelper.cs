// Edition check of the installed label engine. The engine's licence is not present on this
// machine (the engine is a stand-in), so no edition is ever granted here; nothing passes this check.
namespace Seagull.BtSystem.Support
{
    public static class BtEditionHelper
    {
        /// <summary>
        /// True when the installed engine's licence covers the edition. showMessage asks the
        /// licensed engine to explain a refusal; without a licence there is nothing to show.
        /// </summary>
        public static bool IsBtEdition(BtEdition edition, bool showMessage)
        {
            return false;
        }
    }
}
