using System;
using System.Security.Principal;
using Microsoft.Win32;

namespace Seagull.Framework.OS
{
    // *************************************************************************
    //
    //  Class:  Elevation
    //
    //  User Account Control: whether the system has it, whether it is on
    //  (the EnableLUA policy) and whether this process runs elevated.
    //
    // *************************************************************************
    public static class Elevation
    {
        private const string cnsPolicyKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";

        public static bool UACSupported()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
        }

        public static bool UACEnabled()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(cnsPolicyKey))
            {
                object value = key == null ? null : key.GetValue("EnableLUA");
                return value is int && (int)value != 0;
            }
        }

        public static bool IsElevated()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
