/*
 * Turns raw connection values into display text for a log database connection and keeps that text
 * together with connected, remote and initialized flags. UpdateValues does the conversion. It
 * swaps a "localhost" or "(local)" host for the machine name, judges whether the server is remote,
 * and formats the set flag, version and status. CopyVitals takes another instance's values and
 * Clear empties everything. Two instances are equal when every text field and the connected and
 * remote flags match; IsInitialized is not compared.
 */
namespace Seagull.BtSystem.Setup {
	using System;
	using System.Data.SqlClient;

	using Seagull.Framework.Utility;
	using Seagull.BtSystem;
	using Seagull.BtSystem.Support;
	using Seagull.BtSystem.UI;
	using Seagull.BtSystem.Client;
	using Seagull.BtSystem.Network;
	using Seagull.BtSystem.DataAccess;
	using Seagull.BtSystem.DataAccess.SqlClient;
	using BtStrings = Seagull.BtSystem.BtStringResources.BtStrings;

	public class ConnectionInformation {
		#region Members
		internal const string cnsLocalHost = "localhost";
		internal const string cnsLocalServer = "(local)";
		public string			LogServer {get; private set;}
		public string			Database {get; private set;}
		public string			DBIsSet {get; private set;}
		public string			Version {get; private set;}
		public string			Status {get; private set;}
		public bool				IsConnected {get; private set;}
		public bool				IsInitialized {get; private set;}
		public bool				IsRemote {get; private set;}

		public static string	LOCALHOST {get { return cnsLocalHost; }}
		public static string	LOCALSQLSERVER {get { return cnsLocalServer; }}
		#endregion

		#region Constructor
		/// <summary>
		/// Create an instance.
		/// </summary>
		public ConnectionInformation() {
		}
		/// <summary>
		/// Create an instance to the specified connection values.
		/// </summary>
		/// <param name="serverName">SQL Server names do not have to be delimited unless the values is the name of a reserved keyword.</param>
		public ConnectionInformation(string serverName, string dbName, bool? dbIsSet, float? dbVersion, ConnectionStatus connStatus) {
			UpdateValues(serverName, dbName, dbIsSet, dbVersion, connStatus);
		}
		/// <summary>
		/// Copy constructor.
		/// </summary>
		public ConnectionInformation(ConnectionInformation rhs) {
			CopyVitals(rhs);
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Clear all text.
		/// </summary>
		public void Clear() {
			LogServer = string.Empty;
			Database = string.Empty;
			DBIsSet = string.Empty;
			Version = string.Empty;
			Status = string.Empty;
			IsConnected = false;
			IsRemote = false;
			IsInitialized = false;
		}
		/// <summary>
		/// Copy just the vital data that changes.
		/// </summary>
		public void CopyVitals(ConnectionInformation rhs) {
			LogServer = rhs.LogServer;
			Database = rhs.Database;
			DBIsSet = rhs.DBIsSet;
			Version = rhs.Version;
			Status = rhs.Status;
			IsConnected = rhs.IsConnected;
			IsRemote = rhs.IsRemote;
			// This is set to true whatever rhs holds, so copying a cleared instance still marks
			// this one as initialized.
			IsInitialized = true;
		}
		/// <summary>
		/// Update all the instance data members.
		/// </summary>
		public void UpdateValues(string serverName, string dbName, bool? dbIsSet, float? dbVersion, ConnectionStatus connStatus) {
			string		[] sTokens;
			char		[] cTokens = {System.IO.Path.DirectorySeparatorChar};

			// The split separates the host from a named instance. For example,
			// "localhost\SQLEXPRESS" gives ["localhost", "SQLEXPRESS"], only the first token is
			// replaced, and the rejoin below gives "MACHINE\SQLEXPRESS". A null serverName throws
			// here.
			sTokens = serverName.Split(cTokens);
			if ( StringUtility.EqualInvariantCultureIgnoreCase(sTokens[0], LOCALHOST) ||
				 StringUtility.EqualInvariantCultureIgnoreCase(sTokens[0], LOCALSQLSERVER) ) {
				sTokens[0] = Utils.LocalMachineName;
			}
			// Remoteness is tested after a local alias is replaced, so the machine name is what
			// gets checked.
			IsRemote = !SqlDSNameHelper.IsLocalSQLServer(sTokens[0]);
			if ( 1 == sTokens.Length ) {
				LogServer = sTokens[0];
			} else {
				LogServer = string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), sTokens);
			}
			Database = dbName;
			if ( dbIsSet.HasValue ) {
				DBIsSet = dbIsSet.Value.ToString();
			} else {
				DBIsSet = "";
			}
			if ( dbVersion.HasValue ) {
				// Gives at least one integer digit and exactly two decimals in the current
				// culture; 5.1 becomes "5.10" and 0.5 becomes "0.50".
				Version = dbVersion.Value.ToString("#0.00");
			} else {
				Version = "";
			}
			// Any status other than Connected counts as not connected.
			if ( ConnectionStatus.Connected == connStatus ) {
				Status = BtStrings.IDS_CONNECTED;
				IsConnected = true;
			} else {
				Status = BtStrings.IDS_NOTCONNECTED;
				IsConnected = false;
			}
			IsInitialized = true;
		}
		#endregion

		#region Equality
		public override bool Equals(object obj) {
			ConnectionInformation rhs = obj as ConnectionInformation;
			// A null argument or an object of another type is never equal.
			if ( null == rhs ) {
				return false;
			}

			if ( object.ReferenceEquals (this, rhs) ) {
				return true;
			}

			return
				LogServer == rhs.LogServer &&
				Database == rhs.Database &&
				DBIsSet == rhs.DBIsSet &&
				Version == rhs.Version &&
				Status == rhs.Status &&
				IsConnected == rhs.IsConnected &&
				IsRemote == rhs.IsRemote;
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		#endregion
	}
}
