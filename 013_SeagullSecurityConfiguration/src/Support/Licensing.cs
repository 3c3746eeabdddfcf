// The licence check of the security program: reads the engine's licence information from the
// registry (HKLM SOFTWARE\Seagull Scientific\BarTender\Licensing, binary value "Info", the layout
// that 006's BarTenderLicensingRegistryInfo reads). No key is made here; without one it refuses.
using System;
using Microsoft.Win32;

namespace Seagull.Framework.BtSystem.Support.Licensing
{
    public static class Licensing
    {
        public enum SecurityFeature
        {
            DataStore
        }

        private const string LicensingKey = "SOFTWARE\\Seagull Scientific\\BarTender\\Licensing";
        private const string InfoValue = "Info";
        private const int InfoLength = 24;

        /// <summary>
        /// The data store (security settings) is licensed to the enterprise editions (codes 6-10,
        /// 12 and 13) while the licence has not expired.
        /// </summary>
        public static bool IsFeatureLicensed(SecurityFeature feature)
        {
            byte[] info = ReadInfo();
            if (info == null || IsExpired(info))
                return false;

            int edition = BitConverter.ToUInt16(info, 12);
            switch (feature)
            {
                case SecurityFeature.DataStore:
                    return (edition >= 6 && edition <= 10) || edition == 12 || edition == 13;
            }
            return false;
        }

        /// <summary>
        /// True when a licence with an expiration date is stored and that date has passed.
        /// </summary>
        public static bool ExpiredTrial
        {
            get
            {
                byte[] info = ReadInfo();
                return info != null && IsExpired(info);
            }
        }

        private static bool IsExpired(byte[] info)
        {
            uint flags = BitConverter.ToUInt32(info, 8);
            if ((flags & 0x03) == 0)
                return false;
            long ticks = BitConverter.ToInt64(info, 16);
            DateTime expiration = new DateTime(1601, 1, 1).Add(new TimeSpan(ticks));
            return expiration <= DateTime.Now;
        }

        private static byte[] ReadInfo()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LicensingKey))
            {
                byte[] info = (key == null) ? null : key.GetValue(InfoValue) as byte[];
                return (info != null && info.Length >= InfoLength) ? info : null;
            }
        }
    }
}
