/*
 * Maps the Servers table, with string columns Domain, Name and Workgroup, to DbField-backed
 * properties. It finds or stores the row through the inherited calls, and the key from each call
 * is kept in m_serverID.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class ServersEntity : BaseDataEntity
    {
        DbField<Int32> m_serverID = new DbField<Int32>("ServerID", int.MinValue, 1);
        DbField<String> m_domain = new DbField<String>("Domain", 0);
        DbField<String> m_name = new DbField<String>("Name", 0);
        DbField<String> m_workgroup = new DbField<String>("Workgroup", 0);

        public ServersEntity()
            : base("Servers")
        {
            // Four fields, key first. The size literal must change whenever a column is added.
            m_dbFields = new IDbField[4] { m_serverID, m_domain, m_name, m_workgroup };
        }

        // Properties
        //
        public Int32 ServerID { get { return m_serverID.Val; } set { m_serverID.Val = value; } }
        public String Domain { get { return m_domain.Val; } set { m_domain.Val = value; } }
        public String Name { get { return m_name.Val; } set { m_name.Val = value; } }
        public String Workgroup { get { return m_workgroup.Val; } set { m_workgroup.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_serverID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_serverID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // Stores the ID from InsertIfNotFound, using key flag 3, and returns it.
            return m_serverID.Val = InsertIfNotFound(true, 3, out bExisted);
        }

        public override void SaveEntity()
        {
            m_serverID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // bExisted is whatever InsertIfNotFound reports for this flag.
            m_serverID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

    }
}
