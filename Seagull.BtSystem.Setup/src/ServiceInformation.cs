namespace Seagull.BtSystem.Setup {
	using System;
	using System.Data.SqlClient;

	using Seagull.Framework.Utility;
	using Seagull.BtSystem;
	using Seagull.BtSystem.Support;
	using Seagull.BtSystem.UI;
	using Seagull.BtSystem.Client;
	using Seagull.BtSystem.DataAccess;
	using Seagull.BtSystem.Network;
	using Seagull.BtSystem.BtStringResources;

	/// <summary>
	/// Display values for the data service; all fields change together through UpdateValues.
	/// </summary>
	public class ServiceInformation {
		#region Members
		private string			m_sServiceNameId = string.Empty;
		public string			ServiceNameId {
			get { return m_sServiceNameId; 	}
		}
		private string			m_sVersion = string.Empty;
		public string			Version {
			get { return m_sVersion; }
		}
		/// <summary>
		/// Defaults to Stopped until values are set.
		/// </summary>
		private ServiceStatus	m_status = ServiceStatus.Stopped;
		public ServiceStatus	Status {
			get { return m_status; }
		}
		private string			m_sLogOnAs = string.Empty;
		public string			LogOnAs {
			get { return m_sLogOnAs; }
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Create an empty instance.
		/// </summary>
		public ServiceInformation() {
		}
		/// <summary>
		/// Create an instance from the specified parameters.
		/// </summary>
		public ServiceInformation(string nameId, string ver, ServiceStatus svcstatus, string account) {
			UpdateValues(nameId, ver, svcstatus, account);
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Copy just the vital data that changes.
		/// </summary>
		public void CopyVitals(ServiceInformation rhs) {
			// A null source leaves the current values unchanged.
			if ( null == rhs ) {
				return;
			}
			UpdateValues(rhs.ServiceNameId, rhs.Version, rhs.Status, rhs.LogOnAs);
		}
		/// <summary>
		/// Update all the parameters at the same time.
		/// </summary>
		public void UpdateValues(string nameId, string ver, ServiceStatus svcstatus, string account) {
			// Values are taken as given; nulls are not replaced with empty text.
			m_sServiceNameId = nameId;
			m_sVersion = ver;
			m_status = svcstatus;
			m_sLogOnAs = account;
		}
		#endregion
	}
}
