/*
 * Maps one row of the Applications table onto typed fields, then finds or stores that row through
 * the inherited FindKey, Insert and InsertIfNotFound. The constructor registers the fields in
 * m_dbFields, and the properties read and write each field's Val. Each lookup or save writes the
 * key it gets back into m_applicationID, so the entity carries its row's ID after the call.
 */
using System;

namespace Seagull.BtSystem.DataAccess
{
    public class ApplicationsEntity : BaseDataEntity
    {
        /// <summary>
        /// ApplicationID is the only field built with the three-argument form, and every lookup and
        /// save method below stores its result here.
        /// </summary>
        DbField<Int32> m_applicationID = new DbField<Int32>("ApplicationID", int.MinValue, 1);
        DbField<String> m_name = new DbField<String>("Name", 0);
        DbField<String> m_version = new DbField<String>("Version", 0);
        DbField<Int32> m_versionBuild = new DbField<Int32>("VersionBuild", 0);
        DbField<Int32> m_versionId = new DbField<Int32>("VersionId", 0);
        DbField<Int32> m_versionMajor = new DbField<Int32>("VersionMajor", 0);
        DbField<Int32> m_versionMinor = new DbField<Int32>("VersionMinor", 0);

        public ApplicationsEntity()
            : base("Applications")
        {
            // The declared size 7 must equal the number of initializers or the code does not
            // compile. Adding a column therefore means declaring its field, listing it here and
            // raising the count. The key comes first and the rest follow in alphabetical order of
            // column name.
            m_dbFields = new IDbField[7] { m_applicationID, m_name, m_version, m_versionBuild
                , m_versionId, m_versionMajor, m_versionMinor 
            };
        }

        // Properties
        //
        public Int32 ApplicationID { get { return m_applicationID.Val; } set { m_applicationID.Val = value; } }
        public String Name { get { return m_name.Val; } set { m_name.Val = value; } }
        public String Version { get { return m_version.Val; } set { m_version.Val = value; } }
        public Int32 VersionBuild { get { return m_versionBuild.Val; } set { m_versionBuild.Val = value; } }
        public Int32 VersionId { get { return m_versionId.Val; } set { m_versionId.Val = value; } }
        public Int32 VersionMajor { get { return m_versionMajor.Val; } set { m_versionMajor.Val = value; } }
        public Int32 VersionMinor { get { return m_versionMinor.Val; } set { m_versionMinor.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            // A C# assignment expression yields the assigned value, so the caller gets FindKey's
            // result, which also replaces any ApplicationID set earlier.
            return m_applicationID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_applicationID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // The key flag is fixed at 3 here. SaveEntityUnique below does the same work with a
            // flag chosen by the caller and no return value.
            return m_applicationID.Val = InsertIfNotFound(true, 3, out bExisted);
        }

        public override void SaveEntity()
        {
            m_applicationID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            m_applicationID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }

    }
}
