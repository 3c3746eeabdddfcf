/*
 * Maps one row of the DsMaintenancePlans table onto typed properties. Each private field wraps one
 * column, and the constructor registers all eight fields with the base class through m_dbFields.
 * The properties read and write each wrapper's Val. The lookup and save methods call the inherited
 * FindKey, Insert and InsertIfNotFound, then write the key each returns back into _planID, so
 * PlanID always holds the result of the latest such call.
 */
using System.Data.Common;
namespace Seagull.BtSystem.DataAccess
{
	public class DsMaintenancePlansEntity : BaseDataEntity 
	{
		/// <summary>
		/// The key column is the only field built with int.MinValue and a trailing 1; every other
		/// field passes just its column name and 0.
		/// </summary>
		private DbField<int> _planID = new DbField<int>("PlanID", int.MinValue, 1);
		private DbField<string> _categories = new DbField<string>("Categories", 0);
		private DbField<string> _deviceName = new DbField<string>("DeviceName", 0);
		private DbBit _doBackup = new DbBit("DoBackup", 0);
		private DbBit _doPurge = new DbBit("DoPurge", 0);
		private DbBit _serializeFiles = new DbBit("SerializeFiles", 0);
		private DbField<int> _olderThan = new DbField<int>("OlderThan", 0);
		private DbField<int> _olderThanUnits = new DbField<int>("OlderThanUnits", 0);

		public DsMaintenancePlansEntity() : base("DsMaintenancePlans")
		{
			// Runs after base("DsMaintenancePlans") and lists every field declared above once, in
			// declaration order, with the key first.
			m_dbFields = 				new IDbField[]{
_planID,
_categories,
_deviceName,
_doBackup,
_doPurge,
_serializeFiles,
_olderThan,
_olderThanUnits};
		}

		public int PlanID 
		{
			get { return _planID.Val; }
			set { _planID.Val = value; }
		}

		public string Categories 
		{
			get { return _categories.Val; }
			set { _categories.Val = value; }
		}

		public string DeviceName 
		{
			get { return _deviceName.Val; }
			set { _deviceName.Val = value; }
		}

		public bool DoBackup 
		{
			get { return _doBackup.Val; }
			set { _doBackup.Val = value; }
		}

		public bool DoPurge 
		{
			get { return _doPurge.Val; }
			set { _doPurge.Val = value; }
		}

		public bool SerializeFiles 
		{
			get { return _serializeFiles.Val; }
			set { _serializeFiles.Val = value; }
		}

		public int OlderThan 
		{
			get { return _olderThan.Val; }
			set { _olderThan.Val = value; }
		}

		public int OlderThanUnits 
		{
			get { return _olderThanUnits.Val; }
			set { _olderThanUnits.Val = value; }
		}



		public int LookupKey(bool bTransactional, bool bUseLock)
		{
			// PlanID is overwritten with whatever FindKey returns, so any value set on it before
			// the call is replaced.
			_planID.Val = FindKey(bTransactional, bUseLock, false);
			return _planID.Val;
		}

		public int Save()
		{
			_planID.Val = Insert(true);
			return _planID.Val;
		}

		public int SaveUnique(out bool bExisted)
		{
			// Does the same as SaveEntityUnique with keyFlag fixed at 3, and also returns the
			// stored key.
			_planID.Val = InsertIfNotFound(true, 3, out bExisted);
			return _planID.Val;
		}

		// -------------required by base class---------------
		public override void SaveEntity()
		{
			_planID.Val = Insert(true);
		}

		public override void SaveEntityUnique(int keyFlag, out bool bExisted)
		{
			_planID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
		}
	}
}
