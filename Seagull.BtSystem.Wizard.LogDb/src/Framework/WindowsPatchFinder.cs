using System;
using Microsoft.Win32;

namespace Seagull.Framework.Utility
{
    // *************************************************************************
    //
    //  Class:  WindowsPatchFinder
    //
    //  Whether a Windows update (KB number) is listed as installed.
    //
    // *************************************************************************
    public static class WindowsPatchFinder
    {
        private const string cnsHotfixKey = @"SOFTWARE\Microsoft\Updates";

        public static bool IsKBInstalled(string sKB)
        {
            // No Updates key means nothing is listed, so false rather than an error.
            using (RegistryKey updates = Registry.LocalMachine.OpenSubKey(cnsHotfixKey))
            {
                if (updates == null)
                {
                    return false;
                }
                // Walks Updates\<product>\<subkey>\<KB>: the KB must be a key exactly at that
                // depth, compared whole and ignoring case, so "KB123" does not match "KB1234".
                foreach (string sProduct in updates.GetSubKeyNames())
                {
                    using (RegistryKey product = updates.OpenSubKey(sProduct))
                    {
                        if (product == null)
                        {
                            continue;
                        }
                        foreach (string sSub in product.GetSubKeyNames())
                        {
                            using (RegistryKey sub = product.OpenSubKey(sSub))
                            {
                                if (sub != null && Array.Exists(sub.GetSubKeyNames(),
                                        s => string.Equals(s, sKB, StringComparison.OrdinalIgnoreCase)))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
