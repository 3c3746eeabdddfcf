/*
 * Sequential category positions, BtMessages at 0 through AllCategories at 10; Max is one past the
 * last position, which makes it 11.
 */
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.Support;
using Seagull.Framework;
using Seagull.Framework.Threading;


namespace Seagull.BtSystem.Server
{
    internal enum EMaintenanceCategoryBits
    {
        BtMessages,
        BtLabelImages,
        BtLabelData,
        BtPrintJobs,
        BtFormatBlobs,
        BtFormats,
        AppMessages,
        PmPrinterEvents,
        PmInventoryEvents,
        ScSecurityEvents,
        AllCategories,
        Max = AllCategories + 1
    }



}
