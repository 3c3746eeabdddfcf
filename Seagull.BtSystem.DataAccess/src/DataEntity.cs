/*
 * Defines the contracts for table-backed entities and for the helper that writes their SQL text.
 * An entity enumerates its IDbField columns and carries an EntityConnection and an ISqlAssistant.
 * The assistant builds DELETE, INSERT, SELECT and UPDATE statements from an entity plus int flag
 * arguments, and AssignValues copies a DataRow back into the entity. The DbFlags codes and the
 * lock and select enums are the values passed through these calls.
 */
using System.Data;
using System.Collections.Generic;

namespace Seagull.BtSystem.DataAccess {
	/// <summary>
	/// These are const ints, not an enum, so they pass straight into the int keyFlag and fieldFlag
	/// parameters and into IDbField.Test and Toggle without a cast.
	/// </summary>
	public static class DbFlags {
		public const int None = 0;
		public const int Key = 1;
		public const int SubKey = 2;
		public const int Selected = 3;
		public const int Where = 4;
	}

	public enum ETableLockType {
		None,
		NoLock,
		Exclusive,
	}

	public enum ECacheLoadMethod { LoadAll = 0, LoadLazy, LoadAllOnInit, Incremental, Fixed };

	public enum ESqlSelect { All = 0, Count, Distinct, Fields, Max, Min };

	public interface IDataEntity : IEnumerable<IDbField> {

		string TableName {
			get;
		}

		EntityConnection Connection {
			get;
			set;
		}

		ISqlAssistant SqlAssistant {
			get;
			set;
		}

		void ToggleAllSelected(bool bOnOff);

		void FlagSelectedForWhere(bool bOnOff);

		int Count(bool bTransactional, bool bUseSelectedAsKey);

		int Find(bool bTransactional, bool bUseSelectedAsKey, ETableLockType lockType);

		int FindKey(bool bTransactional, bool bUseLock, bool bFindLast);

		int Insert(bool bTransactional);

		int InsertNoKey(bool bTransactional);

		int Delete(bool bTransactional);

		int Update(bool bTransactional, bool bUseKeyFields);

		int InsertIfNotFound(bool bTransactional, int keyFlag, out bool bExisted);

		List<T> LoadCollection<T>(bool bTransactional, bool bUseSelectedAsKey, ETableLockType lockType)
			where T : BaseDataEntity, new();
	}

	#region SQL Generator

	public interface ISqlAssistant {

		string EmitDelete(IDataEntity iEntity, int keyFlag);

		string EmitInsert(IDataEntity iEntity, bool bAutoNumber);

		/// <summary>
		/// The select type picks the statement shape; the lock type and the two int flags choose
		/// the lock hint and which fields are selected or keyed.
		/// </summary>
		string EmitSelect(IDataEntity iEntity, ESqlSelect selectType, ETableLockType lockType, int fieldFlag, int keyFlag);

		string EmitUpdate(IDataEntity iEntity, int keyFlag);

		int AssignValues(IDataEntity iEntity, DataRow row);

		string ConformEntityName(string originalName);

		string QuoteValue(string value);

		string MakeVarcharConstant(string value);
	}

	#endregion

}
