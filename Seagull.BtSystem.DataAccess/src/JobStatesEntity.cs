/*
 * Maps the JobStates table, whose columns besides JobStateID are three strings, to properties
 * backed by DbField objects. Rows are stored or looked up through the base class, and after any
 * lookup or save the key obtained is kept in m_jobStateID.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class JobStatesEntity : BaseDataEntity
    {
        DbField<Int32> m_jobStateID = new DbField<Int32>("JobStateID", int.MinValue, 1);
        DbField<String> m_code = new DbField<String>("Code", 0);
        DbField<String> m_description = new DbField<String>("Description", 0);
        DbField<String> m_resourceName = new DbField<String>("ResourceName", 0);

        public JobStatesEntity()
            : base("JobStates")
        {
            // Registers the four fields in the order key, Code, Description, ResourceName. The
            // size literal has to match this count.
            m_dbFields = new IDbField[4] { m_jobStateID, m_code, m_description, m_resourceName };
        }

        // Properties
        //
        public Int32 JobStateID { get { return m_jobStateID.Val; } set { m_jobStateID.Val = value; } }
        public String Code { get { return m_code.Val; } set { m_code.Val = value; } }
        public String Description { get { return m_description.Val; } set { m_description.Val = value; } }
        public String ResourceName { get { return m_resourceName.Val; } set { m_resourceName.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_jobStateID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_jobStateID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // The key flag 3 is hard-coded here. Callers that need another flag use
            // SaveEntityUnique, which takes the flag as an argument.
            return m_jobStateID.Val = InsertIfNotFound(true, 3, out bExisted);
        }

        public override void SaveEntity()
        {
            m_jobStateID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // Whatever InsertIfNotFound returns becomes JobStateID, and bExisted carries its
            // report of whether the row was already there.
            m_jobStateID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

    }
}
