using System;
using System.Threading;
using Seagull.BtSystem;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.Support;
using Seagull.Framework.Utility;

namespace Seagull.BtSystem.Server
{
	#region DbMaintenanceOwner Class

	/*******************************************************************************
	 * 
	 * Class:		DbMaintenanceOwner
	 *              
	 * Description:	This class is the entry point to the interface that manages
	 * the primary maintenance ownership role for this computer in a shared database. 
	 ******************************************************************************/
	sealed class DbMaintenanceOwner
	{
		// Singleton instance.
		static readonly DbMaintenanceOwner _instance = new DbMaintenanceOwner();
		public static DbMaintenanceOwner Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Shared by all callers. Every read and write of it goes through _dbLock so that the
		/// cached owner-table values stay consistent.
		/// </summary>
		static volatile DbMaintenanceOwnerCommand _dbInterface = new DbMaintenanceOwnerCommand();
		static object _dbLock = new object();
		bool _hostNameChange;

		private string _previousHostName = string.Empty;
		private string _currentHostName = string.Empty;

		#region DbMaintenanceOwner Private Instance Initializer

		private DbMaintenanceOwner()
		{
		}

		#endregion

		#region IsPrimaryMaintenanceHost Property

		/*********************************************************
		 * 
		 * Property:	IsPrimaryMaintenanceHost
		 * 
		 * Description:	Indicates if this instance is the server
		 * that works on maintenance jobs.
		 *********************************************************/
		public bool IsPrimaryMaintenanceHost { get; private set; }
		#endregion

		#region IsLocked Property

		/*********************************************************
		 * 
		 * Property:	IsLocked
		 * 
		 * Description:	Indicates that maintenance must be started
		 * manually by an admin and this host cannot manage
		 * maintenance until it is unlocked.
		 *********************************************************/
		public bool IsLocked
		{
			get
			{
				bool locked;

				lock (_dbLock)
				{
					locked = _dbInterface.Locked;
				}

				return locked;
			}
		}
		#endregion

		#region IsLockerLocalHost Property

		/*********************************************************
		 * 
		 * Property:	IsLockerLocalHost
		 * 
		 * Description:	Indicates that this host is the cause of
		 * the IsLocked state. If true, this host can unlock itself.
		 *********************************************************/
		public bool IsLockerLocalHost
		{
			get
			{
				bool result;

				lock (_dbLock)
				{
					// Only meaningful after UpdateHostName has run. Before that, _currentHostName
					// is still empty.
					result = _dbInterface.LockHost == this._currentHostName;
				}

				return result;
			}
		}
		#endregion

		#region IsLockerPrimaryHost Property

		/*********************************************************
		 * 
		 * Property:	IsLockerPrimaryHost
		 * 
		 * Description:	Indicates that the host causing the 
		 * IsLocked state is the primary host.
		 *********************************************************/
		public bool IsLockerPrimaryHost
		{
			get
			{
				bool result;

				lock (_dbLock)
				{
					result = _dbInterface.PrimaryHost == _dbInterface.LockHost;
				}

				return result;
			}
		}
		#endregion

		#region IsEnabled Property

		/*********************************************************
		 * 
		 * Property:	IsEnabled
		 * 
		 * Description:	If false this host cannot be used
		 * to run database maintenance jobs.
		 *********************************************************/
		public bool IsEnabled
		{
			get
			{
				bool enabled;

				lock (_dbLock)
				{
					enabled = _dbInterface.Enabled;
				}

				return enabled;
			}
		}
		#endregion

		#region LastLockTimeUTC Property

		/*********************************************************
		 * 
		 * Property:	LastLockTimeUTC
		 * 
		 * Description:	GMT time when the IsLocked property was
		 * last set to true.
		 *********************************************************/
		public DateTime LastLockTimeUTC
		{
			get
			{
				DateTime lockTime;

				lock (_dbLock)
				{
					lockTime = _dbInterface.LockTimeUTC;
				}

				return lockTime;
			}
		}
		#endregion

		#region ServerTime Property

		/*********************************************************
		 * 
		 * Property:	ServerTime
		 * 
		 * Description:	The local time read from the database server.
		 *********************************************************/
		public DateTime ServerTime
		{
			get
			{
				DateTime serverTime;

				lock (_dbLock)
				{
					serverTime = _dbInterface.DbServerTime;
				}

				return serverTime;
			}
		}
		#endregion

		#region ServerTimeUTC Property

		/*********************************************************
		 * 
		 * Property:	ServerTimeUTC
		 * 
		 * Description:	The UTC time read from the database server.
		 *********************************************************/
		public DateTime ServerTimeUTC
		{
			get
			{
				DateTime dateTime;

				lock (_dbLock)
				{
					dateTime = _dbInterface.DbServerTimeUTC;
				}

				return dateTime;
			}
		}
		#endregion

		#region LockHostHeartbeat Property

		/*********************************************************
		 * 
		 * Property:	LockHostHeartbeat
		 * 
		 * Description:	UTC time that was reported by the host that
		 * caused the IsLocked state until the most recent heartbeat.
		 *********************************************************/
		public DateTime LockHostHeartbeat
		{
			get
			{
				DateTime dateTime;

				lock (_dbLock)
				{
					dateTime = _dbInterface.LockHeartbeatTimeUTC;
				}

				return dateTime;
			}
		}
		#endregion

		#region LockHost Property

		/*********************************************************
		 * 
		 * Property:	LockHost
		 * 
		 * Description:	Name of host that caused the last IsLocked state.
		 *********************************************************/
		public string LockHost
		{
			get
			{
				string hostName;
				lock (_dbLock)
				{
					hostName = _dbInterface.LockHost;
				}

				return hostName;
			}
		}
		#endregion

		#region WasRefreshed Property

		/*********************************************************
		 * 
		 * Property:	WasRefreshed
		 * 
		 * Description:	True if successfully retrieved info from database.
		 *********************************************************/
		public bool WasRefreshed { get; private set; }
		#endregion

		#region GetTimeOffset Public Static Method

		/*********************************************************
		 * 
		 * Method:		GetTimeOffset
		 * 
		 * Description:	Returns a repeatable host-specific number of 
		 *              seconds that can be used as a time offset.
		 *              This spreads out the times when hosts initiate
		 *              maintenance tasks so they don't all happen
		 *              simulatenously.
		 *********************************************************/
		public static int GetTimeOffset(string str)
		{
			// The same string always gives the same offset, so a given host waits the same delay
			// on every run.
			int hashCode = StringUtility.CalcHashCode(str);

			int maxOffsetInSeconds = 60 * 4; // four minutes allowed for time offset
			// Gives 60 to 300 seconds. The hash is scaled into the range -240 to +240 and its
			// absolute value taken. For example, a hash of int.MaxValue/2 gives 60 + 120 = 180.
			return 60 + Math.Abs(MulDiv(hashCode, maxOffsetInSeconds, int.MaxValue));
		}

		public static int MulDiv(int number, int numerator, int denominator)
		{
			// The product is computed in long so that hash × 240 cannot overflow before the
			// division.
			return (int)(((long)number * (long)numerator) / (long)denominator);
		}
		#endregion

		#region InitializeSelfAsPrimary Public Method

		/*******************************************************
		 * 
		 * Method:		InitializeSelfAsPrimary
		 * 
		 * Description:	Adds this machine as the primary maintenance
		 * host. Clears the locked property.
		 *******************************************************/
		public bool InitializeSelfAsPrimary()
		{
			bool bResult;
			lock (_dbLock)
			{
				this.UpdateHostName();
				bResult = _dbInterface.InitializeOwnerTable();
			}

			return bResult;
		}
		#endregion

		#region BecomePrimary Public Method

		/*******************************************************
		 * 
		 * Method:		BecomePrimary
		 * 
		 * Description:	Sets flags to make this host the primary
		 * maintenance host.
		 *******************************************************/
		public bool BecomePrimary(bool force)
		{
			bool isPrimary;
			string strTrace;

			lock (_dbLock)
			{
				// Being primary already counts as success and skips the database write.
				if (this.IsPrimaryMaintenanceHost)
					return true;

				if (!_dbInterface.BecomePrimary(force))
					return false;

				strTrace = String.Format("Host: {0} assuming Maintenance Ownership at: {1}", Utils.SimpleHostName, DateTime.Now.ToLongTimeString());
				DataServiceTrace.TraceInformation(MsgNum.IDS_12101_INFORMATION, "BarTender System Maintenance", strTrace);

				// Re-reads the owner table so IsPrimaryMaintenanceHost reflects what the database
				// actually holds.
				isPrimary = Refresh();
			}

			return isPrimary;
		}
		#endregion

		#region EnableMaintenance Public Method

		/*******************************************************
		 * 
		 * Method:		EnableMaintenance
		 * 
		 * Description:	 When onOff is true, makes sure database
		 *  maintenance is enabled so any host can become primary.
		 *******************************************************/
		public bool EnableMaintenance(bool onOff)
		{
			bool result;
			lock (_dbLock)
			{
				result = _dbInterface.EnableMaintenance(onOff);
			}

			return result;
		}
		#endregion

		#region LockMaintenance Public Method

		/*******************************************************
		 * 
		 * Method:		LockMaintenance
		 * 
		 * Description:	When onOff is true, locks maintenance in
		 * the host database.  Locked means disable doing and
		 * scheduling maintenance on all hosts sharing the database
		 * until unlocked.
		 *******************************************************/
		public bool LockMaintenance(bool onOff, bool force)
		{
			bool result;
			lock (_dbLock)
			{
				result = _dbInterface.Lock(onOff, force);
			}

			return result;
		}
		#endregion

		#region Refresh Public Method

		/*******************************************************
		 * 
		 * Method:		Refresh
		 * 
		 * Description:	Reads db time and owner table info.
		 *******************************************************/
		public bool Refresh()
		{
			bool result;

			lock (_dbLock)
			{
				result = _dbInterface.ReadInfo();
				if (!result)
					return false;

				// This gets the database's local time and UTC time.
				// We cache both and use this difference to compare to UTC timestamps we get from the db.
				// Checking the db server time is much more reliable than only checking the host's local time,
				// which can be wildly wrong in virtual OS's.
				if (!this.RefreshDbServerTime())
					return false;

				this.WasRefreshed = true;

				// check if host name changed
				result = this.ResolveHostName();

				// Set even when ResolveHostName failed, so Refresh can return false while this
				// flag is true.
				IsPrimaryMaintenanceHost
					= _currentHostName == _dbInterface.PrimaryHost;
			}

			return result;
		}
		#endregion

		#region SendHeartbeatUpdate Public Method

		/*******************************************************
		 * 
		 * Method:		SendHeartbeatUpdate
		 * 
		 * Description:	Sets the last heartbeat time in the db to this
		 * host's local time. If this host is not primary, true is returned.
		 *******************************************************/
		public bool SendHeartbeatUpdate()
		{
			bool result;
			lock (_dbLock)
			{
				// Only the primary host writes heartbeats. Other hosts report success without
				// touching the database.
				if (!this.IsPrimaryMaintenanceHost)
					return true;

				result = _dbInterface.UpdateHeartbeat();
			}

			return result;
		}
		#endregion

		#region UpdateHostName Public Method

		/*******************************************************
		 * 
		 * Method:		UpdateHostName
		 * 
		 * Description:	Reads the current host name and notes
		 * whether it has changed.
		 *******************************************************/
		public void UpdateHostName()
		{
			this._hostNameChange = false;
			_currentHostName = Utils.SimpleHostName; 

			// An empty previous name is the first run, so it is never treated as a rename.
			if (!string.IsNullOrEmpty(_previousHostName)
				&& _previousHostName != _currentHostName)
			{
				this._hostNameChange = true;
			}
		}
		#endregion

		#region CanRunScheduledMaintenance Public Method

		/*******************************************************
		 * 
		 * Method:		CanRunScheduledMaintenance
		 * 
		 * Description:	Returns true if this host can be
		 * the one to schedule and run database maintenance.
		 *******************************************************/
		public bool CanRunScheduledMaintenance(bool refresh)
		{
			if (refresh && !this.Refresh())
				return false;

			return (this.IsEnabled && this.IsPrimaryMaintenanceHost);
		}
		#endregion

		#region CanRunOneShotMaintenance Public Method

		/*******************************************************
		 * 
		 * Method:		CanRunOneShotMaintenance
		 * 
		 * Description:	Returns true if this host can run one
		 * off maintenance tasks. This is only disabled by the
		 * db locked flag.
		 *******************************************************/
		public bool CanRunOneShotMaintenance(bool refresh)
		{
			if (refresh && !this.Refresh())
				return false;

			return (!this.IsLocked);
		}
		#endregion

		#region RefreshDbServerTime Private Method

		/*******************************************************
		 * 
		 * Method:		RefreshDbServerTime
		 * 
		 * Description:	Reads the database server time.
		 *******************************************************/
		bool RefreshDbServerTime()
		{
			bool result = _dbInterface.ReadDbServerTime();

			if (result)
			{
				RemoteMaintenanceCalc check = RemoteMaintenanceCalc.Instance;
				check.Update(_dbInterface.DbServerTimeUTC, _dbInterface.DbServerTime);
			}

			return result;
		}
		#endregion

		#region ResolveHostName Method

		/*******************************************************
		 * 
		 * Method:		ResolveHostName
		 * 
		 * Description:	Writes new host name to Server entry if
		 * host has changed. Do this after getting latest
		 * info from the db.
		 *******************************************************/
		bool ResolveHostName()
		{
			this.UpdateHostName();

			// Normal case - Host has not changed
			if (!this._hostNameChange)
			{
				this._previousHostName = this._currentHostName;
				return true;
			}

			bool update = true;
			// If the database still names the old host as primary, this host writes its new
			// name as primary. Otherwise another host is primary and nothing is written.
			if (_dbInterface.PrimaryHost == this._previousHostName)
			{
				// Renamed primary updates its Server entry.
				 update = _dbInterface.BecomePrimary(true);
			}

			if (update)
			{
				this._previousHostName = this._currentHostName;
				this._hostNameChange = false;
			}

			return update;
		}
		#endregion
	}
	#endregion
}
