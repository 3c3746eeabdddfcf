/*
 * Exposes database maintenance (backup, restore, purge, plan status and scheduling) and
 * maintenance-host ownership through IMaintainDb. Each method forwards to one of two singletons:
 * DbMaintenanceManager runs the operations and plan queries, and DbMaintenanceOwner tracks which
 * host is primary and whether maintenance is enabled. The two status checks treat a system
 * database that is not yet set up as primary and enabled, and otherwise call Refresh on the owner
 * before reading it.
 */
using System;

namespace Seagull.BtSystem.Server
{
	/// <summary>
	/// Deriving from MarshalByRefObject lets remote callers use this object by reference, so every
	/// call runs in the server process against its singletons.
	/// </summary>
	internal class DatabaseMaintenance : System.MarshalByRefObject, Seagull.BtSystem.IMaintainDb
	{
		#region IMaintainDb Members

		#region Properties

		public bool IsPrimaryMaintenanceHost
		{
			get {
				// Before the system database is set up, this host counts as primary without
				// consulting the owner.
				if (!ServiceProperties.DataServiceOptions.Settings.SystemDbIsSetup)
					return true;
				DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
				// Refresh runs before the read so the answer reflects the owner's state at call
				// time.
				owner.Refresh();
				return owner.IsPrimaryMaintenanceHost;
			}
		}


		#endregion Properties

		#region Methods

		public int Backup(string sConnectionString, string sBackupFile, bool bIsDifferential)
		{
			DbMaintenanceManager manager = DbMaintenanceManager.Instance;
			return manager.RunBackup( sConnectionString, sBackupFile, bIsDifferential );
		}
		
		public string GetBackupPath(string sConnectionString)
		{
			DbMaintenanceManager manager = DbMaintenanceManager.Instance;
			return manager.GetBackupPath(sConnectionString);
		}

		public int Restore(string sBackupFile)
		{			
			DbMaintenanceManager manager = DbMaintenanceManager.Instance;
			return manager.RunRestore(sBackupFile);
		}
		
		public int Purge()
		{
			DbMaintenanceManager manager = DbMaintenanceManager.Instance;
			return manager.RunPurge();
		}
		
		public bool InitializeAsMaintenancePrimary(bool enableMaintenance)
		{
			DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
			// Enabling is attempted only after self-initialization as primary succeeds. If that
			// fails, false is returned and EnableMaintenance is never called.
			if (!owner.InitializeSelfAsPrimary())
				return false;
			return owner.EnableMaintenance( enableMaintenance );
		}

		public bool BecomeMaintenancePrimary(bool useForce)
		{
			DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
			return owner.BecomePrimary(useForce);
		}
		
		public bool EnableMaintenance(bool bOnOff)
		{
			DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
			return owner.EnableMaintenance(bOnOff);
		}
		
		public bool IsValidPlanId(int ID)
		{
			// Plan IDs are checked by a static member, so no manager instance is fetched.
			return DbMaintenanceManager.IsValidPlanId(ID);
		}
		
		public bool IsPlanComplete(int planID)
		{
			DbMaintenanceManager manager = DbMaintenanceManager.Instance;
			return manager.IsPlanComplete(planID);
		}
		
		public bool IsMaintenanceRunning(out string hostName)
		{
			DbMaintenanceManager manager = DbMaintenanceManager.Instance;
			return manager.IsMaintenanceRunning(out hostName);
		}

		public bool IsMaintenanceEnabled()
		{
			// Uses the same shortcut as IsPrimaryMaintenanceHost: with no system database set up,
			// maintenance is reported as enabled.
			if (!ServiceProperties.DataServiceOptions.Settings.SystemDbIsSetup)
				return true;
			DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
			owner.Refresh();
			return owner.IsEnabled;
		}

		public EPlanRunStatus GetPlanRunStatus(int planID)
		{
			DbMaintenanceManager manager = DbMaintenanceManager.Instance;
			return manager.GetPlanRunStatus(planID);
		}
		
		public DbMaintenanceInfo GetQueuedPlanInfo(int planID)
		{
			DbMaintenanceManager manager = DbMaintenanceManager.Instance;
			return manager.GetQueuedPlanInfo( planID );
		}

		public DbMaintenanceInfo GetScheduledPlanInfo(int planID, int timeout)
		{
			DbMaintenanceManager manager = DbMaintenanceManager.Instance;
			return manager.GetScheduledPlanInfo( planID, timeout );
		}

		public int RunMaintenanceImmediate()
		{
			DbMaintenanceManager manager = DbMaintenanceManager.Instance;
			return manager.RunImmediately();
		}
		
		public void RefreshMaintenancePlans(bool readTask)
		{
			DbMaintenanceManager manager = DbMaintenanceManager.Instance;
			manager.RefreshPlans( readTask );
		}
		
		public void GetMaintenanceServerTimes(out DateTime ServerUTC, out DateTime ServerLocal)
		{
			DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
			// The two times come from separate property reads on the owner.
			ServerUTC = owner.ServerTimeUTC;
			ServerLocal = owner.ServerTime;
		}

		#endregion Methods
		#endregion IMaintainDb Members
	}
}
