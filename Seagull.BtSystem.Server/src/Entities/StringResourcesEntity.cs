using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Maps one row of the StringResources table: a string of the system (a severity, an event
    /// type, a media handling option ...) in its category, which the log tables point at.
    /// </summary>
    public class StringResourcesEntity : BaseDataEntity
    {
        DbField<Int32> m_stringID = new DbField<Int32>("StringID", int.MinValue, 1);
        DbField<Int32> m_category = new DbField<Int32>("Category", 0);
        DbField<String> m_name = new DbField<String>("Name", 0);

        public StringResourcesEntity()
            : base("StringResources")
        {
            m_dbFields = new IDbField[3] { m_stringID, m_category, m_name };
        }

        // Properties
        //
        public Int32 StringID { get { return m_stringID.Val; } set { m_stringID.Val = value; } }
        public Int32 Category { get { return m_category.Val; } set { m_category.Val = value; } }
        public String Name { get { return m_name.Val; } set { m_name.Val = value; } }

        // Methods: SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 SaveUnique(out bool bExisted)
        {
            return m_stringID.Val = InsertIfNotFound(true, 3, out bExisted);
        }

        public override void SaveEntity()
        {
            m_stringID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_stringID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
