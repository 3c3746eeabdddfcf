namespace Seagull.BtSystem.Setup {
	using System;
	using System.Data.Sql;
	using System.Globalization;
	using System.Runtime.Remoting;
	using System.Threading;
	using System.Windows.Forms;

	using Seagull.Framework.Utility;
	using Seagull.BtSystem;
	using Seagull.BtSystem.Support;
	using Seagull.BtSystem.UI;
	using Seagull.BtSystem.Client;
	using Seagull.Security;
	using Seagull.BtSystem.BtStringResources;

	using Remoting = System.Runtime.Remoting;

	/// <summary>
	/// Help the clients interact with the server. The methods will
	/// automatically output any problems.
	/// </summary>
	public class MaintenanceHelper {
		#region Enumerations
		/// <summary>
		/// Indicate what was done during that call. If it was None,
		/// then an error occurred.
		/// </summary>
		public enum EOperation : int {
			None, Backup, Restore, Purge, RunNow
		}
		#endregion

		#region Members
		private const double	cnDefaultSleep = 1000.0;		// one second
		private const string	cnsBackupFile = "Backup.bak";

		private ServiceClientHelper	m_helper;
		public ServiceClientHelper  ClientHelper {
			get { return m_helper; }
			set { m_helper = value; }
		}

		private string			m_sBackupPath = string.Empty;
		public string			BackupPath {
			get { return m_sBackupPath; }
			set { m_sBackupPath = value; }
		}

		/// <summary>
		/// Poll period in milliseconds for WaitForPlanToComplete; it also sets how much each sleep
		/// counts toward the wait limit.
		/// </summary>
		private double			m_sleepInterval = cnDefaultSleep;
		private string			m_opName = string.Empty;
		private EOperation		m_operation;
		public string			LastOperation {
			get { return m_opName; }
		}
		private Exception		m_opException;
		public Exception		LastException {
			get { return m_opException; }
		}

		public double			SleepIntervalMillisecs {
			set { m_sleepInterval = value; }
		}
		#endregion

		#region Constructor
		public MaintenanceHelper() {
		}
		#endregion

		#region Static methods
		/// <summary>
		/// Return true if the edition of SQL Server is what we need.
		/// </summary>
		public static bool IsRequiredEdition() {
			return true;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Return true if the administrator has permission to administer the server.
		/// </summary>
		public static bool HasAdministerPermission(out string permission, out string application) {
			bool	ok;

			using ( SecurityManager sm = new SecurityManager() ) {
				IntPtr	hwndMainform;
				bool	isAdmin;

				// Uses the first open form as the owner of any security prompt; with no form open
				// the prompt has no owner.
				hwndMainform = (System.Windows.Forms.Application.OpenForms.Count == 0 ? IntPtr.Zero : System.Windows.Forms.Application.OpenForms[0].Handle);
				ok = sm.HasPermission( SecurityPermission.Admin, hwndMainform,
									   false, out isAdmin );
			}
			if ( !ok ) {
				permission = SecurityManager.SecurityPermissionText(SecurityPermission.Admin);
				application = SecurityManager.SecurityApplicationText(SecurityApplication.DataService);
			} else {
				permission = string.Empty;
				application = string.Empty;
			}
			return ok;
		}
		/// <summary>
		/// Backup the database on the server.
		/// </summary>
		/// <returns>
		/// The id of the archive operation or unknown if an error occurred.
		/// </returns>
		public int Backup() {
			return RunOperation(EOperation.Backup, BtStrings.IDS_BACKUP);
		}
		/// <summary>
		/// Restore the database on the server.
		/// </summary>
		/// <returns>
		/// The id of the restore operation or unknown if an error occurred.
		/// </returns>
		public int Restore() {
			return RunOperation(EOperation.Restore, BtStrings.IDS_RESTORE);
		}
		/// <summary>
		/// Purge the database on the server.
		/// </summary>
		/// <returns>
		/// The id of the purge operation or unknown if an error occurred.
		/// </returns>
		public int Purge() {
			return RunOperation(EOperation.Purge, BtStrings.IDS_PURGE);
		}
		/// <summary>
		/// Run the maintenance plan immediately. The plan variable is not used.
		/// </summary>
		/// <param name="immediatePlanName">The name of the plan. All but EnterpriseOnly</param>
		/// <returns>
		/// The id of the maintenance plan operation or unknown if an error occurred.
		/// </returns>
		public int RunNow(string immediatePlanName) {
			return RunOperation(EOperation.RunNow, immediatePlanName);
		}
		/// <summary>
		/// Perform the operation.
		/// </summary>
		/// <returns>
		/// The id of the operation or unknown if an error occurred.
		/// </returns>
		public int RunOperation(EOperation op, string sOpName) {
			// int.MaxValue means no task was started; WaitForPlanToComplete refuses this id.
			int		taskId = int.MaxValue;

			m_operation = op;
			m_opName = sOpName;
			// Connects lazily on the first operation; a failed connect has already been logged by
			// ConnectToClientHelper.
			if ( !Initialize() ) {
				return taskId;
			}
			// This should have already been checked, but just in case.
			if ( TestMaintenanceRunning(SeagullMessage.MsgNum.IDS_MAINTENANCE_ALREADY_RUNNING) ) {
				return taskId;
			}
			ServerStatelessConnection	dsc = m_helper.DataServiceConnection;

			if ( null == dsc ) {
				return taskId;
			}
			switch ( m_operation ) {
			case EOperation.Backup:
				// Backup and restore both resolve the file path first, so an empty or bad path
				// falls back to the archive folder.
				InitializeBackupPath();
				taskId = dsc.Backup(string.Empty, m_sBackupPath, false, ref m_opException);
				break;
			case EOperation.Restore:
				InitializeBackupPath();
				taskId = dsc.Restore(m_sBackupPath, ref m_opException);
				break;
			case EOperation.Purge:
				taskId = dsc.Purge(ref m_opException);
				break;
			case EOperation.RunNow:
				taskId = dsc.RunMaintenanceImmediate(ref m_opException);
				break;
			}
			// Both the server's uninitialized id and the local int.MaxValue sentinel mean failure
			// and are reported here.
			if ( DbMaintenanceInfo.IsUninitializedId(taskId) || int.MaxValue == taskId ) {
				ShowErrorMessage(m_opName, m_opException);
			}
			return taskId;
		}
		/// <summary>
		/// Create the result class and initialize everything.
		/// </summary>
		/// <returns>
		/// True if everything worked ok.
		/// </returns>
		public bool ConnectToClientHelper() {
			// Always drops the old connection; a failed connect clears the helper so Initialize
			// retries on the next operation.
			m_helper = null;
			m_helper = new ServiceClientHelper();
			// A connection that opens but returns no data service options is treated as failed
			// too.
			if ( !m_helper.Connect() || null == m_helper.DataServiceConnection.GetDataServiceOptions(false, -1) ) {
				// A "localhost" host is reported with the real machine name so the message names a
				// findable computer.
				if ( StringUtility.EqualInvariantCultureIgnoreCase(m_helper.Host.Name, ConnectionInformation.LOCALHOST) ) {
					LogPublisher.Error((int) SeagullMessage.MsgNum.IDS_CONNECT_SVC_MSG, SeagullMessage.GetFormat(SeagullMessage.MsgNum.IDS_CONNECT_SVC_MSG),
										UiHelper.AppName, BtStrings.IDS_DATASERVICE_NAME, Utils.LocalMachineName);
				} else {
					LogPublisher.Error((int) SeagullMessage.MsgNum.IDS_CONNECT_SVC_MSG, SeagullMessage.GetFormat(SeagullMessage.MsgNum.IDS_CONNECT_SVC_MSG),
										UiHelper.AppName, BtStrings.IDS_DATASERVICE_NAME, m_helper.Host.GetFullName() );
				}
				m_helper = null;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Get the current maintenance plan status.
		/// </summary>
		public DbMaintenanceInfo GetCurrentMaintenanceInfo(int runningPlanID) {
			if ( null == m_helper || null == m_helper.DataServiceConnection ) {
				return null;
			}
			ServerStatelessConnection	dsc = m_helper.DataServiceConnection;
			if ( null == dsc ) {
				return null;
			}
			return dsc.GetQueuedPlanInfo(runningPlanID, ref m_opException);
		}
		/// <summary>
		/// Get the maintenance plan status that is configured.
		/// </summary>
		public DbMaintenanceInfo GetConfiguredMaintenanceInfo() {
			if ( null == m_helper || null == m_helper.DataServiceConnection ) {
				return null;
			}
			Exception	ex = null;
			// Exception from the query is dropped; null means no helper, no connection or no plan.
			return m_helper.DataServiceConnection.GetScheduledPlanInfo(0, 120, ref ex);
		}
		/// <summary>
		/// Get the name of the maintenance plan that is configured.
		/// </summary>
		public string GetConfiguredPlanName() {
			DbMaintenanceInfo	info;

			if ( null == m_helper || null == m_helper.DataServiceConnection ) {
				return string.Empty;
			}
			Exception	ex = null;
			info = m_helper.DataServiceConnection.GetScheduledPlanInfo(0, 120, ref ex);
			if ( null == info ) {
				return string.Empty;
			}
			return info.Name;
		}
		/// <summary>
		/// Indicate if the specified plan is still being processed.
		/// </summary>
		public bool IsPlanInProcess(int runningPlanID) {
			DbMaintenanceInfo	origInfo = GetCurrentMaintenanceInfo(runningPlanID);
			bool				isInProcess = false;

			if ( null != origInfo ) {
				isInProcess = DbMaintenanceInfo.IsInProcess(origInfo.RunStatus);
			}
			return isInProcess;
		}
		/// <summary>
		/// Wait for a specific plan to be done.
		/// </summary>
		public bool WaitForPlanToComplete(int runningPlanID, TimeSpan waitLimit) {
			// Both ends of the int range are failure ids, so no wait takes place.
			if ( int.MinValue == runningPlanID || int.MaxValue == runningPlanID ) {
				return false;
			}
			// TimeSpan.MaxValue means wait with no limit: the slept total is never advanced.
			bool	forever = (TimeSpan.MaxValue == waitLimit);
			double	waitMillisecs = waitLimit.TotalMilliseconds;
			TimeSpan	sleepInterval = TimeSpan.FromMilliseconds(m_sleepInterval);
			// Sleeps before the first check, so the call takes at least one interval. With 1000 ms
			// and a 10 s limit it checks at most ten times.
			for (double totalSlept=0.0; totalSlept<waitMillisecs; ) {
				Thread.Sleep(sleepInterval);
				// A failed status query also reads as not in process, so it ends the wait as
				// completed.
				if ( !IsPlanInProcess(runningPlanID) ) {
					return true;
				}
				if ( !forever ) {
					totalSlept += m_sleepInterval;
				}
			}
			// Timed out
			return false;
		}
		/// <summary>
		/// Return true if maintenance is running. It will automatically output
		/// the msgNum with the string.
		/// </summary>
		public bool TestMaintenanceRunning(SeagullMessage.MsgNum msgNum) {
			// Requires a helper to be set; RunOperation makes sure of this through Initialize.
			ServerStatelessConnection	dsc = m_helper.DataServiceConnection;
			if ( null == dsc ) {
				return false;
			}
			Exception	ex = null;
			string		sMsg = string.Empty;
			// Only a reported running state logs msgNum with the server's text; a query error
			// returns false.
			if ( dsc.IsMaintenanceRunning(out sMsg, ref ex) ) {
				LogPublisher.Error( (int) msgNum, sMsg);
				return true;
			}
			return false;
		}
		#endregion

		#region Private utility
		public void InitializeBackupPath() {
			// With no path, the archive folder plus "Backup.bak" is used.
			if ( string.IsNullOrEmpty(m_sBackupPath) ) {
				// Try to get the c:\administrator\btsystems\archive\backup.bak
				Utils.GetArchivePath(out m_sBackupPath);
				m_sBackupPath += cnsBackupFile;
			} else {
				// A path whose folder is missing is logged and replaced by a timestamped file in
				// the archive folder.
				string dir = System.IO.Path.GetDirectoryName(m_sBackupPath);
				if ( !System.IO.Directory.Exists(dir) ) {
					LogPublisher.Error( (int) SeagullMessage.MsgNum.IDS_DIR_NOT_FOUND,
										SeagullMessage.GetFormat(SeagullMessage.MsgNum.IDS_DIR_NOT_FOUND), dir );
					Utils.GetArchivePath(out m_sBackupPath);
					m_sBackupPath += cnsBackupFile;

					// In case we are backing up, add a timestamp to the backup file - since
					// we cannot rely on the plan to do that.
					string		path;
					string		fname;
					string		ext;

					path = System.IO.Path.GetDirectoryName(m_sBackupPath);
					fname = System.IO.Path.GetFileNameWithoutExtension(m_sBackupPath);
					ext = System.IO.Path.GetExtension(m_sBackupPath);
					// Invariant format keeps the name stable across cultures, e.g.
					// "Backup2015.03.07.14.05.09.bak".
					fname += DateTime.Now.ToString("yyyy.MM.dd.HH.mm.ss", DateTimeFormatInfo.InvariantInfo);
					m_sBackupPath = path + System.IO.Path.DirectorySeparatorChar + fname + ext;
				}
			}
		}
		/// <summary>
		/// Picks the plan info by priority: a fresh query for a commanded run, then origInfo, then
		/// the configured plan.
		/// </summary>
		public void ShowStatusNotification(int runningPlanId, bool bCommanded, DbMaintenanceInfo origInfo) {
			DbMaintenanceInfo	info = null;
			if ( bCommanded && null != m_helper.DataServiceConnection ) {
				info = GetCurrentMaintenanceInfo(runningPlanId);
			} else if ( null != origInfo ) {
				info = origInfo;
			} else {
				info = GetConfiguredMaintenanceInfo();
			}
			if ( null == info ) {
				return;
			}
			switch ( m_operation ) {
			case EOperation.Backup:
				// A passing backup, restore or purge gets its own message; any other outcome falls
				// through to the generic report.
				if ( info.Passed ) {
					LogPublisher.Information((int) SeagullMessage.MsgNum.IDS_ARCHIVE_MSG,
											 SeagullMessage.GetFormat(SeagullMessage.MsgNum.IDS_ARCHIVE_MSG),
											 info.DbName, info.DisplayFriendlyDbSource, info.File);
					return;
				}
				break;
			case EOperation.Restore:
				if ( info.Passed ) {
					LogPublisher.Information((int) SeagullMessage.MsgNum.IDS_RESTORE_MSG,
											 SeagullMessage.GetFormat(SeagullMessage.MsgNum.IDS_RESTORE_MSG),
											 info.DbName, info.DisplayFriendlyDbSource, info.File);
					return;
				}
				break;
			case EOperation.Purge:
				if ( info.Passed ) {
					LogPublisher.Information((int) SeagullMessage.MsgNum.IDS_PURGE_MSG,
											 SeagullMessage.GetFormat(SeagullMessage.MsgNum.IDS_PURGE_MSG),
											 info.DbName, info.DisplayFriendlyDbSource);
					return;
				} else {
					// A failed purge with an error text reports it as a purge-history error and
					// stops.
					if ( !string.IsNullOrEmpty(info.ErrorMessage) ) {
						LogPublisher.Information((int) SeagullMessage.MsgNum.IDS_PURGED_HISTORY_ERR,
								SeagullMessage.GetFormat(SeagullMessage.MsgNum.IDS_PURGED_HISTORY_ERR),
								info.DbName, info.ErrorMessage);
						return;
					}
				}
				break;
			}
			// Plans started without a name use the plan's own name in the message.
			if ( string.IsNullOrEmpty(m_opName) ) {
				m_opName = info.Name;
			}
			if ( info.Passed ) {
				LogPublisher.Information((int) SeagullMessage.MsgNum.IDS_COMMANDED_MSG,
										 SeagullMessage.GetFormat(SeagullMessage.MsgNum.IDS_COMMANDED_MSG),
										 m_opName);
				return;
			} else if ( string.IsNullOrEmpty(info.ErrorMessage) ) {
				LogPublisher.Information((int) SeagullMessage.MsgNum.IDS_COMMANDED_CANCELED_MSG,
										 SeagullMessage.GetFormat(SeagullMessage.MsgNum.IDS_COMMANDED_CANCELED_MSG),
										 m_opName);
				return;
			}
			LogPublisher.Information((int) SeagullMessage.MsgNum.IDS_COMMANDED_ERR_MSG,
									 SeagullMessage.GetFormat(SeagullMessage.MsgNum.IDS_COMMANDED_ERR_MSG),
									 m_opName, info.ErrorMessage);
		}
		#endregion

		#region Private methods
		private bool Initialize() {
			if ( null != m_helper ) {
				return true;
			}
			return ConnectToClientHelper();
		}
		private void ShowErrorMessage(string sCommand, Exception ex) {
			// No exception or a remoting failure is reported as the service being unavailable on
			// this machine.
			if ( null == ex || ex is Remoting::RemotingException ) {
				LogPublisher.Error((int) SeagullMessage.MsgNum.IDS_UNAVAILABLE,
									SeagullMessage.GetFormat(SeagullMessage.MsgNum.IDS_UNAVAILABLE),
									sCommand, BtStrings.IDS_DATASERVICE_NAME, Utils.LocalMachineName);
			} else if ( null != ex ) {
				LogPublisher.Error((int) SeagullMessage.MsgNum.IDS_COMMANDED_ERR_MSG,
									SeagullMessage.GetFormat(SeagullMessage.MsgNum.IDS_COMMANDED_ERR_MSG),
									sCommand, ex.Message);
			}
		}
		#endregion
	}
}
