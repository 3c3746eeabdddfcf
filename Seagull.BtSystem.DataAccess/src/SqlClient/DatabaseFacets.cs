/*
 * Gathers per-database facts (rights, table count, BtVersion) and the user's server-level
 * privileges, then reduces them to a single UserOptions value. Callers fill Characteristics, set
 * UserIsSysAdmin and UserCanCreate, then call DetermineUserOptions. Options stays None until that
 * call and again after Clear. Sysadmin status stands in for per-database rights, but not for the
 * BtVersion or table-count tests.
 */
using System;
using System.Collections.Generic;

using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.BtStringResources;

namespace Seagull.BtSystem.DataAccess.SqlClient {

	/// <summary>
	/// The implicit values 0 to 7 line up as combinations of CreateSchema (1), Connect (2) and
	/// CreateDatabase (4): ConnectAndCreateSchema is 3 and All is 7. There is no Flags attribute,
	/// though, and DetermineUserOptions assigns members directly.
	/// </summary>
	public enum UserOptions {
		None = 0,
		CreateSchema,
		Connect,
		ConnectAndCreateSchema,
		CreateDatabase,
		CreateDatabaseAndSchemas,
		CreateDatabaseAndConnect,
		All,
	}

	public class DatabaseFacets {

		private List<DbCharacteristic> _characteristics = new List<DbCharacteristic>();

		#region Ivars

		private bool			_userCanCreate;
		private bool			_userSysAdmin;

		private UserOptions	_userOptions;

		#endregion

		#region Read-Only Properties

		public List<DbCharacteristic> Characteristics {
			get { return _characteristics; }
		}

		public bool UserIsSysAdmin {
			get { return _userSysAdmin; }
			set { _userSysAdmin = value; }
		}

		public bool UserCanCreate {
			// A sysadmin reads as true whatever was set; the setter only stores the non-admin
			// grant.
			get { return _userSysAdmin || _userCanCreate; }
			set { _userCanCreate = value; }
		}

		public UserOptions Options {
			get { return _userOptions; }
		}

		public int Count {
			get { return _characteristics.Count; }
		}

		/// <summary>
		/// Counts databases with BtVersion above zero that the user may connect to.
		/// </summary>
		public int BtCompatibleCount {
			get {
				int n = 0;
				foreach (DbCharacteristic dbCh in _characteristics) {
					if (IsConnectableBartender(dbCh))
						n++;
				}
				return n;
			}
		}

		/// <summary>
		/// Counts databases with no tables that the user may create on.
		/// </summary>
		public int EmptyDatabaseCount {
			get {
				int n = 0;
				foreach (DbCharacteristic dbCh in _characteristics) {
					if (IsCreatableEmpty(dbCh))
						n++;
				}
				return n;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Resets _userCanCreate but leaves _userSysAdmin, so the admin flag carries into the next
		/// fill.
		/// </summary>
		public void Clear() {
			_userCanCreate = false;
			_userOptions = UserOptions.None;
			_characteristics.Clear();
		}

		public List<string> GetBtCompatibleDatabases() {
			List<string> nameList = new List<string>();
			foreach (DbCharacteristic dbCh in _characteristics) {
				if (IsConnectableBartender(dbCh))
					nameList.Add(dbCh.Name);
			}
			return nameList;
		}

		public List<string> GetEmptyDatabases() {
			List<String> nameList = new List<string>();
			foreach (DbCharacteristic dbCh in _characteristics) {
				if (IsCreatableEmpty(dbCh))
					nameList.Add(dbCh.Name);
			}
			return nameList;
		}

		public bool CanUpgrade(string databaseName, bool ignoreCase) {
			DbCharacteristic dbCh = FindDatabase(databaseName, ignoreCase);
			if (dbCh == null)
				return false;
			// An unknown name gives false even for a sysadmin.
			return _userSysAdmin || dbCh.CanUpgrade;
		}

		public DbCharacteristic FindDatabase(string databaseName, bool ignoreCase) {
			foreach (DbCharacteristic dbCh in _characteristics) {
				// The first match wins if names repeat. With ignoreCase true, "Db1" matches "DB1".
				if (string.Compare(dbCh.Name, databaseName, ignoreCase) == 0)
					return dbCh;
			}
			return null;
		}

		/// <summary>
		/// Example: a non-admin with two compatible databases and no empty ones gets Connect.
		/// Granting create leaves the counts unchanged and yields CreateDatabaseAndConnect.
		/// </summary>
		public void DetermineUserOptions() {
			if (_userSysAdmin || _userCanCreate) {
				if (BtCompatibleCount > 0) {
					if (EmptyDatabaseCount > 0) {
						_userOptions = UserOptions.All;
					} else {
						_userOptions = UserOptions.CreateDatabaseAndConnect;
					}
				} else {
					if (EmptyDatabaseCount > 0) {
						_userOptions = UserOptions.CreateDatabaseAndSchemas;
					} else {
						_userOptions = UserOptions.CreateDatabase;
					}
				}
			} else {
				if (BtCompatibleCount > 0) {
					if (EmptyDatabaseCount > 0) {
						_userOptions = UserOptions.ConnectAndCreateSchema;
					} else {
						_userOptions = UserOptions.Connect;
					}
				} else {
					if (EmptyDatabaseCount > 0) {
						_userOptions = UserOptions.CreateSchema;
					} else {
						_userOptions = UserOptions.None;
					}
				}
			}
		}

		#endregion

		#region Private/Protected Methods

		private bool IsConnectableBartender(DbCharacteristic characteristic) {
			if (characteristic.BtVersion <= 0)
				return false;
			if (_userSysAdmin)
				return true;
			return characteristic.CanConnect;
		}

		private bool IsCreatableEmpty(DbCharacteristic characteristic) {
			if (characteristic.NumTables > 0)
				return false;
			if (_userSysAdmin)
				return true;
			return characteristic.CanCreateOn;
		}
		#endregion
	}

	public class DbCharacteristic {
		#region AutoProperties

		public string				Name { get; set; }
		public DbAccessRights		Rights { get; set; }
		public DbAccessFlags		AccessFlags { get; set; }
		public int					NumTables { get; set; }
		public int					BtVersion { get; set; }

		#endregion

		#region Read-Only Properties

		public bool CanConnect {
			// Tests the Connect bit itself, so CreateOn alone (2) or Upgrade alone (4) does not pass.
			get { return (Rights & DbAccessRights.Connect) == DbAccessRights.Connect; }
		}

		public bool CanCreateOn {
			get { return (Rights & DbAccessRights.CreateOn) == DbAccessRights.CreateOn; }
		}

		public bool CanUpgrade {
			// This is a numeric test. Among the defined bits, any value with Upgrade (4) is at
			// least 4. Connect plus CreateOn (3) therefore fails.
			get { return Rights >= DbAccessRights.Upgrade; }
		}

		public bool HasFullRights {
			get { return Rights == DbAccessRights.FullControl; }
		}

		#endregion

		public DbCharacteristic() {
			Rights = DbAccessRights.None;
		}

		public DbCharacteristic(string name)
			: this() {
			Name = name;
		}

		public DbCharacteristic(string name, DbAccessRights rights, int numTables, int btVersion)
			: this(name) {
			Rights = rights;
			NumTables = numTables;
			BtVersion = btVersion;
		}
	}

	[Flags]
	public enum DbAccessRights {
		None = 0,
		Connect = 1,
		CreateOn = 2,
		Upgrade = 4,
		/// <summary>
		/// Equals 7. HasFullRights needs exactly this value.
		/// </summary>
		FullControl = Connect + CreateOn + Upgrade
	}

	[Flags]
	public enum DbAccessFlags {
		None = 0,
		Delete = 1,
		Execute = 2,
		Insert = 4,
		Select = 8,
		Update = 16,
		/// <summary>
		/// Equals 31, covering all five operation bits; FullControl adds Owner (256) for 287.
		/// </summary>
		FullAccess = Select + Insert + Update + Delete + Execute,
		Owner = 256,
		FullControl = FullAccess + Owner,
	}

	public delegate void ErrorMessageDelegate(int errno, string message);
}
