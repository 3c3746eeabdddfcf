// The engine's licence as the licensing registry holds it (HKLM SOFTWARE\Seagull Scientific\BarTender\Licensing,
// binary value "Info": crc32, major, minor, build, flags, edition, language tier, expiration in 1601-based ticks,
// the layout 006's BarTenderLicenseDetection reads). Without that value no edition is installed.
using System;
using Microsoft.Win32;

namespace Seagull.BtSystem.Support
{
    public static class BarTenderLicensingRegistryInfo
    {
        private const string cnsLicensingKey = @"SOFTWARE\Seagull Scientific\BarTender\Licensing";
        private const string cnsInfoValue = "Info";
        private const int cnInfoLength = 24;

        private static bool m_bRead;
        private static bool m_bHasInfo;
        private static ushort m_edition = ushort.MaxValue;
        private static uint m_flags;
        private static DateTime m_expiration = DateTime.MinValue;

        /// <summary>Reads the licensing registry again.</summary>
        public static void Refresh()
        {
            m_bRead = true;
            m_bHasInfo = false;
            m_edition = ushort.MaxValue;
            m_flags = 0;
            m_expiration = DateTime.MinValue;
            byte[] data = null;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(cnsLicensingKey))
            {
                if (key != null)
                {
                    data = key.GetValue(cnsInfoValue) as byte[];
                }
            }
            if (data == null || data.Length < cnInfoLength)
            {
                return;
            }
            m_bHasInfo = true;
            m_flags = BitConverter.ToUInt32(data, 8);
            m_edition = BitConverter.ToUInt16(data, 12);
            long ticks = BitConverter.ToInt64(data, 16);
            DateTime start = new DateTime(1601, 1, 1);
            m_expiration = ticks < 0 || ticks > (DateTime.MaxValue - start).Ticks ? DateTime.MaxValue : start.AddTicks(ticks);
        }

        private static void EnsureRead()
        {
            if (!m_bRead)
            {
                Refresh();
            }
        }

        /// <summary>The installed edition's name; "None" when no licence is installed.</summary>
        public static string EditionString
        {
            get
            {
                EnsureRead();
                if (!m_bHasInfo)
                {
                    return "None";
                }
                switch (m_edition)
                {
                    case 0: return "Ultra-Lite";
                    case 1: return "Basic";
                    case 4:
                    case 5: return "Professional";
                    case 13: return "Enterprise Print Server";
                    default:
                        return IsEnterpriseAutomationEdition() ? "Enterprise Automation" : "Edition " + m_edition;
                }
            }
        }

        /// <summary>The Automation editions (the enterprise codes 6-10 and 12) and the Enterprise Print Server.</summary>
        public static bool IsAutomationEditionOrBetter()
        {
            EnsureRead();
            return m_bHasInfo && ((m_edition >= 6 && m_edition <= 10) || m_edition == 12 || m_edition == 13);
        }

        /// <summary>The Professional editions (codes 4 and 5) and every edition above them.</summary>
        public static bool IsProfessionalEditionOrBetter()
        {
            EnsureRead();
            return m_bHasInfo && (m_edition == 4 || m_edition == 5 || IsAutomationEditionOrBetter());
        }

        public static bool IsEnterpriseAutomationEdition()
        {
            EnsureRead();
            return m_bHasInfo && ((m_edition >= 6 && m_edition <= 10) || m_edition == 12);
        }

        /// <summary>A licence with an expiration date (a trial).</summary>
        public static bool IsTrial()
        {
            EnsureRead();
            return m_bHasInfo && (m_flags & 0x03) != 0;
        }

        /// <summary>A trial whose date has passed; a missing licence counts as expired.</summary>
        public static bool IsExpiredTrial()
        {
            EnsureRead();
            if (!m_bHasInfo)
            {
                return true;
            }
            return IsTrial() && m_expiration <= DateTime.Now;
        }
    }
}
