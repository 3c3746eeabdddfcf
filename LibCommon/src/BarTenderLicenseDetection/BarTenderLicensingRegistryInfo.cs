using System;
using Utility.ModifyRegistry;

//! <summary>
//! Utility class for reading the BarTender information from the licensingRegistry.
//! \ingroup GroupLicensingRegistryUtility
//! </summary>
namespace BarTenderLicenseDetection
{
    //! <summary>
    //! BarTenderLicensingRegistryInfo class.
    //! This class is used for obtaining information about the current version of BarTender
    //! and the licensing information stored in the registry.
    //! 
    //! \ingroup GroupLicensingRegistryUtility
public class BarTenderLicensingRegistryInfo
    {
        //! \defgroup GroupLicensingRegistryUtility BarTender Licensing Registry Utility Detection API
        //! @{
        //! \brief This Class defines the BarTender licensing information.
        struct BarTenderLicense
        {
            /// <summary>
            /// Field order and sizes follow the registry byte layout read in the constructor, 24
            /// bytes in total.
            /// </summary>
            public UInt32 crc32;     //!< 4 bytes long.
            public byte majorVersion; //!< 1 bytes long.
            public byte minorVersion; //!< 1 bytes long.
            public UInt16 buildNumber; //!< 2 bytes long.
            public UInt32 flags;       //!< 4 bytes long. Describes whether or not expiration is enabled.
            public UInt16 edition;     //!< 2 bytes long.
            public UInt16 languageTier; //!< 2 bytes long.
            public Int64 expirationDate; //!< 8 bytes long.
        };

        //! \brief The BarTender License info.
        private static BarTenderLicense mBTLicenseInfo;

        //! \brief A flag for checking if license info exists in the registry.
        private static bool mGotLicenseInfoFromRegistry;

        //! \brief The expiration date of the license.
        private static DateTime mExpirationDate;

        //! <summary>
        //! \brief Function that indicates if the license information is in the BarTender registry.
        //! </summary>
        //! <returns>
        //! True if the license information exists in the BarTender registry.
        //! </returns>
        public static bool IsLicenseInfoInRegistry()
        {
            // All getters read static fields filled by the constructor, so they return defaults
            // until an instance has been created.
            return mGotLicenseInfoFromRegistry;
        }

        //! <summary>
        //! \brief Returns the Major Version Number.
        //! </summary>
        //! <returns>
        //! Returns the Major Version Number in the BarTender registry.
        //! </returns>
        public static int GetMajorVersion()
        {
            return mBTLicenseInfo.majorVersion;
        }

        //! <summary>
        //! \brief Returns the Minor Version Number.
        //! </summary>
        //! <returns>
        //! Returns the Minor Version Number.
        //! </returns>
        public static int GetMinorVersion()
        {
            return mBTLicenseInfo.minorVersion;
        }

        //! <summary>
        //! \brief Returns the Build Number.
        //! </summary>
        //! <returns>
        //! Returns the Build Number stored in the BarTender registry.
        //! </returns>
        public static int GetBuildNumber()
        {
            return mBTLicenseInfo.buildNumber;
        }

        //! <summary>
        //! \brief Determines if the product is BarTender Ultra-Lite.
        //! </summary>
        //! <returns>
        //! True if the product is BarTender Ultra-Lite.
        //! </returns>
        public static bool IsUltraLite()
        {
            return mBTLicenseInfo.edition == 0;
        }

        //! <summary>
        //! \brief Determines if the product is BarTender Basic.
        //! </summary>
        //! <returns>
        //! True if the product is BarTender Basic.
        //! </returns>
        public static bool IsBasic()
        {
            return mBTLicenseInfo.edition == 1;
        }

        //! <summary>
        //! \brief Determines if the product is BarTender Pro.
        //! </summary>
        //! <returns>
        //! True if the product is BarTender Pro.
        //! </returns>
        public static bool IsPro()
        {
            // Pro covers two edition codes, 4 and 5.
            return 4 == mBTLicenseInfo.edition || 5 == mBTLicenseInfo.edition;
        }

        //! <summary>
        //! \brief Determines if the product is BarTender Enterprise.
        //! </summary>
        //! <returns>
        //! True if the product is BarTender Enterprise.
        //! </returns>
        public static bool IsEnterprise()
        {
            // Enterprise covers codes 6 through 10 and 12; code 11 belongs to none of the shown
            // editions.
            return (6 <= mBTLicenseInfo.edition && 10 >= mBTLicenseInfo.edition) || 12 == mBTLicenseInfo.edition;
        }

        //! <summary>
        //! \brief  Returns true if the product is BarTender EnterprisePrintServer.
        //! </summary>
        //! <returns>
        //! True if the product is BarTender EnterprisePrintServer.
        //! </returns>
        public static bool IsEnterprisePrintServer()
        {
            return 13 == mBTLicenseInfo.edition;
        }

        //! <summary>
        //! \brief Determines if the Language Tier is Chinese Only Language Tier.
        //! </summary>
        //! <returns>
        //! True if the product is the Chinese Only Language Tier.
        //! </returns>
        public static bool IsChineseOnlyLanguageTier()
        {
            return 0 == mBTLicenseInfo.languageTier;
        }

        //! <summary>
        //! \brief Determines if the Language Tier is English Only Language Tier.
        //! </summary>
        //! <returns>
        //! True if the product is the English Only Language Tier.
        //! </returns>
        public static bool IsEnglishOnlyLanguageTier()
        {
            return 1 == mBTLicenseInfo.languageTier;
        }

        //! <summary>
        //! \brief Determines if the Language Tier is All-Except-Japanese Language Tier.
        //! </summary>
        //! <returns>
        //! True if the product is the All-Except-Japanese Language Tier.
        //! </returns>
        public static bool IsAllExceptJapaneseLanguageTier()
        {
            return 2 == mBTLicenseInfo.languageTier;
        }

        //! <summary>
        //! \brief Determines if the Language Tier is All Language Tier.
        //! </summary>
        //! <returns>
        //! True if the product is the All Language Tier.
        //! </returns>
        public static bool IsAllLanguageTier()
        {
            return 3 == mBTLicenseInfo.languageTier;
        }

        //! <summary>
        //! \brief Determines if the license has an expiration date.
        //! </summary>
        //! <returns>
        //! True if the product has an expiration date.
        //! </returns>
        public static bool HasExpirationDate()
        {
            // Either of the two lowest flag bits counts as an expiration being set.
            return (mBTLicenseInfo.flags & 0x03) != 0;
        }

        //! <summary>
        //! \brief Gets the license's expiration date.
        //! </summary>
        //! <returns>
        //! The expiration date of the product
        //! </returns>
        public static DateTime GetExpirationDate()
        {
            return mExpirationDate;
        }

        //! <summary>
        //! \brief Constructor for the BarTenderLicensingRegistryInfo class.
        //! This constructor opens the BarTender licensing registry and copies the information from the binary field into
        //! the mBTLicenseInfo structure.
        //! </summary>
        public BarTenderLicensingRegistryInfo()
        {
            // Constructing an instance reloads the static fields, so every instance shares the
            // most recent read.
            try
            {
                // Open the registry.
                ModifyRegistry ObjRegistry = new ModifyRegistry();

                // Set the Key and Subkey Valuie.
                ObjRegistry.SubKey = "SOFTWARE\\Seagull Scientific\\BarTender\\Licensing";

                // Read the byte array into memory
                Byte[] data = ObjRegistry.ReadBinary("Info");

                // Indicates that the license info was in the registry.
                mGotLicenseInfoFromRegistry = (null != data);

                // Data shorter than 24 bytes makes the index reads throw.
                if (mGotLicenseInfoFromRegistry)
                {
                    mBTLicenseInfo.crc32 = ReadUint(data, 0);
                    mBTLicenseInfo.majorVersion = data[4];
                    mBTLicenseInfo.minorVersion = data[5];
                    mBTLicenseInfo.buildNumber = ReadUshort(data, 6);
                    mBTLicenseInfo.flags = ReadUint(data, 8);
                    mBTLicenseInfo.edition = ReadUshort(data, 12);
                    mBTLicenseInfo.languageTier = ReadUshort(data, 14);
                    // The value counts 100-nanosecond ticks from 1601-01-01, so 864000000000 ticks
                    // gives 1601-01-02.
                    mBTLicenseInfo.expirationDate = ReadLong(data, 16);

                    // A very large tick count would overflow DateTime and throw from this line.
                    mExpirationDate = new DateTime(1601, 1, 1, 0, 0, 0, 0).Add(new TimeSpan((Int64)mBTLicenseInfo.expirationDate));                    
                }
                else
                {
                    // Without registry data every field is set to its maximum, so no edition or
                    // language tier check matches.
                    mBTLicenseInfo.crc32 = UInt32.MaxValue;
                    mBTLicenseInfo.majorVersion = 255;
                    mBTLicenseInfo.minorVersion = 255;
                    mBTLicenseInfo.buildNumber = UInt16.MaxValue;
                    mBTLicenseInfo.flags = UInt32.MaxValue;
                    mBTLicenseInfo.edition = UInt16.MaxValue;
                    mBTLicenseInfo.languageTier = UInt16.MaxValue;
                    // The expiration DateTime is not set here and keeps its default value.
                    mBTLicenseInfo.expirationDate = Int64.MaxValue;                    
                    
                }
            }
            catch (Exception ex)
            {
                // Errors are rethrown to the caller; rethrowing the variable resets the stack
                // trace to this line.
                throw (ex);
            }
        }

        // The following convert functions read bytes in a little-endian fashion
        // because the registry stores information that way. In order to build an
        // Int64 for example, the first byte (the lowest) is added to the value,
        // followed by several shifts to determine the other values.
        private static Int64 ConvertByteDataToInt(byte[] bytes, int numBytes, int index)
        {
            // Bytes are little-endian, so bytes 0x34 and 0x12 read as 0x1234.
            Int64 value = 0;
            for (int count = 0; count < numBytes; count++)
                value += (Int64)bytes[index + count] << (8 * count);
            return value;
        }

        //! <summary>
        //! \brief Function that converts 8 indexed consecutive bytes into a typed 64 bit signed integer.
        //! </summary>
        //! <param name="bytes">
        //! Array of bytes which are to be read.
        //! </param>
        //! <param name="index">
        //! Index to start reading bytes from.
        //! </param>
        //! <returns>
        //! Signed integer value that was read from the array of bytes.
        //! </returns>
        private static Int64 ReadLong(byte[] bytes, int index)
        {
            // Read 8 bytes from the byte array.
            return ConvertByteDataToInt(bytes, 8, index);
        }

        //! <summary>
        //! \brief Function that converts 4 indexed consecutive bytes into a typed 32 bit unsigned integer.
        //! </summary>
        //! <param name="bytes">
        //! Array of bytes which are to be read.
        //! </param>
        //! <param name="index">
        //! Index to start reading bytes from.
        //! </param>
        //! <returns>
        //! Unsigned integer value that was read from the array of bytes.
        //! </returns>
        private static UInt32 ReadUint(byte[] bytes, int index)
        {
            // Read 4 bytes from the byte array.
            return (UInt32)ConvertByteDataToInt(bytes, 4, index);
        }

        //! <summary>
        //! \brief Function that converts 2 indexed consecutive bytes into a typed 16 bit unsigned integer.
        //! </summary>
        //! <param name="bytes">
        //! Array of bytes which are to be read.
        //! </param>
        //! <param name="index">
        //! Index to start reading bytes from.
        //! </param>
        //! <returns>
        //! Unsigned shortened value that was read from the array of bytes.
        //! </returns>
        private static UInt16 ReadUshort(byte[] bytes, int index)
        {
            // Read 2 bytes from the byte array.
            return (UInt16)ConvertByteDataToInt(bytes, 2, index);
        }
        ///@}
    }
}
