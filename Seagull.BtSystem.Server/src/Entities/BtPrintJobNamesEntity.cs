using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Maps one row of the BtPrintJobNames table, a print job name together with its hash.
    /// </summary>
    public class BtPrintJobNamesEntity : BaseDataEntity
    {
        DbField<Int32> m_nameID = new DbField<Int32>("NameID", int.MinValue, 1);
        DbField<String> m_name = new DbField<String>("Name", 0);
        DbBlob m_secondaryKey = new DbBlob("SecondaryKey", 0);

        public BtPrintJobNamesEntity()
            : base("BtPrintJobNames")
        {
            m_dbFields = new IDbField[3] { m_nameID, m_name, m_secondaryKey };
        }

        // Properties
        //
        public Int32 NameID { get { return m_nameID.Val; } set { m_nameID.Val = value; } }
        public String Name { get { return m_name.Val; } set { m_name.Val = value; } }
        public Byte[] SecondaryKey { get { return m_secondaryKey.Val; } set { m_secondaryKey.Val = value; } }

        // Methods: Save, SaveEntity, SaveEntityUnique
        //
        public Int32 Save()
        {
            // Stores the new id in the entity and returns it.
            return m_nameID.Val = Insert(true);
        }

        public override void SaveEntity()
        {
            m_nameID.Val = Insert(true);
        }

        /// <summary>
        /// bExisted tells whether the row was found; either way the entity gets the id the insert
        /// returned.
        /// </summary>
        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_nameID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
