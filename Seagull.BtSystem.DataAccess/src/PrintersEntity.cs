/*
 * Represents one row of the Printers table, with string columns plus an integer ComputerId, and
 * persists it through the base class. The seven fields are registered in the constructor, and
 * every lookup or save writes the key it gets into m_printerID.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class PrintersEntity : BaseDataEntity
    {
        DbField<Int32> m_printerID = new DbField<Int32>("PrinterID", int.MinValue, 1);
        DbField<String> m_comment = new DbField<String>("Comment", 0);
        /// <summary>
        /// ComputerId is the only integer column besides the key; the other columns are strings.
        /// </summary>
        DbField<Int32> m_computerId = new DbField<Int32>("ComputerId", 0);
        DbField<String> m_host = new DbField<String>("Host", 0);
        DbField<String> m_model = new DbField<String>("Model", 0);
        DbField<String> m_name = new DbField<String>("Name", 0);
        DbField<String> m_port = new DbField<String>("Port", 0);

        public PrintersEntity()
            : base("Printers")
        {
            // The key comes first, then the columns in alphabetical order. The size 7 must match
            // the entries listed.
            m_dbFields = new IDbField[7] { m_printerID, m_comment, m_computerId, m_host
                , m_model, m_name, m_port 
            };
        }

        // Properties
        //
        public Int32 PrinterID { get { return m_printerID.Val; } set { m_printerID.Val = value; } }
        public String Comment { get { return m_comment.Val; } set { m_comment.Val = value; } }
        public Int32 ComputerId { get { return m_computerId.Val; } set { m_computerId.Val = value; } }
        public String Host { get { return m_host.Val; } set { m_host.Val = value; } }
        public String Model { get { return m_model.Val; } set { m_model.Val = value; } }
        public String Name { get { return m_name.Val; } set { m_name.Val = value; } }
        public String Port { get { return m_port.Val; } set { m_port.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            return m_printerID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            // Insert's result becomes PrinterID and is also returned.
            return m_printerID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            return m_printerID.Val = InsertIfNotFound(true, 3, out bExisted);
        }

        public override void SaveEntity()
        {
            m_printerID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // The caller picks keyFlag here, while SaveUnique always passes 3.
            m_printerID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

    }
}
