/*
 * Represents an LsLicenseServers row with an ID and two string columns, Address and Port. The
 * properties forward to registered DbField objects, and the lookup and save methods put the key
 * returned by the base class into m_licenseServerID.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class LsLicenseServersEntity : BaseDataEntity
    {
        DbField<Int32> m_licenseServerID = new DbField<Int32>("LicenseServerID", int.MinValue, 1);
        DbField<String> m_address = new DbField<String>("Address", 0);
        /// <summary>
        /// Port is declared as a string column, not an integer.
        /// </summary>
        DbField<String> m_port = new DbField<String>("Port", 0);

        public LsLicenseServersEntity()
            : base("LsLicenseServers")
        {
            m_dbFields = new IDbField[3] { m_licenseServerID, m_address, m_port };
        }

        // Properties
        //
        public Int32 LicenseServerID { get { return m_licenseServerID.Val; } set { m_licenseServerID.Val = value; } }
        public String Address { get { return m_address.Val; } set { m_address.Val = value; } }
        public String Port { get { return m_port.Val; } set { m_port.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            // FindKey's result replaces whatever LicenseServerID held, and the same number is
            // returned.
            return m_licenseServerID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_licenseServerID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            return m_licenseServerID.Val = InsertIfNotFound(true, 3, out bExisted);
        }

        public override void SaveEntity()
        {
            m_licenseServerID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // keyFlag is passed through unchanged, whereas SaveUnique always uses 3.
            m_licenseServerID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

    }
}
