/*
 * Wraps data-access failures with optional table and command context. Static helpers walk an
 * exception's InnerException chain to classify it. The SQL error helpers return false unless
 * EntityFactory reports a SQL Server provider. They then take the Number of the first SqlException
 * in the chain and test it with SQLServerError checks. The LogToDb and ConnectionBroken flags on
 * any EntityException in the chain also drive IsLogToDb and IsConnectionBroken.
 */
using System;
using System.Data.SqlClient;

using Seagull.BtSystem.DataAccess.SqlClient;
using BtStrings = Seagull.BtSystem.BtStringResources.BtStrings;

namespace Seagull.BtSystem.DataAccess {
	[Serializable]
	public class EntityException : Exception {
		/// <summary>
		/// SQLServerError.IsDuplicateError and IsDeadlockError are passed in this shape.
		/// </summary>
		protected delegate bool ErrorNumberCheck(int errorNumber);
		private bool m_connectionBroken = false;
		private string m_tableName = string.Empty;
		private string m_command = string.Empty;
		/// <summary>
		/// Defaults to true. A single false anywhere in a chain makes IsLogToDb return false.
		/// </summary>
		private bool m_logToDb = true;

		public EntityException() {

		}

		public EntityException(string message) : base(message) {
		}

		public EntityException(string message, Exception inner)
			: base(message, inner) {
		}

		public EntityException(bool logToDb, string message, Exception inner)
			: base(message, inner) {
			LogToDb = logToDb;
		}

		public EntityException(string tableName, string command, string message, Exception inner)
			: base(message, inner) {
			m_tableName = tableName;
			m_command = command;
		}

		public string TableName {
			get { return m_tableName; }
			set { m_tableName = value; }
		}

		public string Command {
			get { return m_command; }
			set { m_command = value; }
		}

		public bool LogToDb {
			get { return m_logToDb; }
			set { m_logToDb = value; }
		}

		public bool ConnectionBroken {
			get { return m_connectionBroken; }
			set { m_connectionBroken = value; }
		}

		/// <summary>
		/// Builds on the overridden Message, so table and command context comes before the inner
		/// text. With no inner message, or an empty one, this is just Message.
		/// </summary>
		public string CompositeMessage {
			get {
				if (InnerException != null && !string.IsNullOrEmpty(InnerException.Message)) {
					if (!string.IsNullOrEmpty(Message))
						return Message + "; " + BtStrings.IDS_INNER_MESSAGE + ": " + InnerException.Message;
					return BtStrings.IDS_INNER_MESSAGE + ": " + InnerException.Message;
				}
				return Message;
			}
		}

		/// <summary>
		/// Example: table T, command C and base message "Failed" give "Failed", a blank line, then
		/// the labelled table and command. The last form runs only when the base message is empty.
		/// </summary>
		public override string Message {
			get {
				if (string.IsNullOrEmpty(TableName) && string.IsNullOrEmpty(Command))
					return base.Message;
				if (!string.IsNullOrEmpty(base.Message))
					return base.Message + "\r\n\r\n" + BtStrings.IDS_TABLE + ": " + TableName + ", " + BtStrings.IDS_COMMAND + ": " + Command;
				return BtStrings.IDS_TABLE + ": " + TableName + ", " + BtStrings.IDS_COMMAND + ": " + Command + ", " + BtStrings.IDS_MESSAGE + ": " + base.Message;
			}
		}

		#region Static Methods

		public static bool IsConnectionBroken(Exception ex) {
			if (!EntityFactory.IsSQLServerProvider)
				return false;
			return ChainTestConnectionBroken(ex);
		}

		/// <summary>
		/// Only true when both chains hold a SqlException with the same nonzero Number. Two chains
		/// that have no SqlException never match.
		/// </summary>
		public static bool IsSameSqlException(Exception ex1, Exception ex2) {
			if (EntityFactory.IsSQLServerProvider)
			{
				int n1 = ChainGetSQLConnectionExceptionNumber(ex1);
				int n2 = ChainGetSQLConnectionExceptionNumber(ex2);
				return (n1 != 0 && n2 != 0 && (n1 == n2));
			}
			return false;
		}

		public static bool IsLogToDb(Exception ex) {
			return ChainTestLogToDb(ex);
		}

		public static bool IsDuplicateRecord(Exception ex) {
			if (!EntityFactory.IsSQLServerProvider)
				return false;
			return ChainTestSQLConnectionException(ex, SQLServerError.IsDuplicateError);
		}

		public static bool IsDeadlockPrevention(Exception ex) {
			if (!EntityFactory.IsSQLServerProvider)
				return false;
			return ChainTestSQLConnectionException(ex, SQLServerError.IsDeadlockError);
		}

		protected static bool ChainTestSQLConnectionException(Exception ex, ErrorNumberCheck check) {
			int errorNumber = ChainGetSQLConnectionExceptionNumber(ex);
			return (errorNumber != 0) && check(errorNumber);
		}

		/// <summary>
		/// Recurses down InnerException and returns the Number of the first SqlException it finds.
		/// Null, or a chain without one, gives 0. An outer SqlException hides any inner ones.
		/// </summary>
		protected static int ChainGetSQLConnectionExceptionNumber(Exception ex) {
			if (ex == null)
				return 0;
			SqlException sqlEx = ex as SqlException;
			if (sqlEx == null)
				return (ex.InnerException == null) ? 0 : ChainGetSQLConnectionExceptionNumber(ex.InnerException);
			return sqlEx.Number;
		}

		protected static bool ChainTestLogToDb(Exception ex) {
			if (ex == null)
				return true;
			EntityException eEx = ex as EntityException;
			if (eEx != null && !eEx.LogToDb)
				return false;
			return ChainTestLogToDb(ex.InnerException);
		}

		/// <summary>
		/// A SqlException ends the walk with its own verdict, so a ConnectionBroken flag on an
		/// EntityException nested beneath it is never reached.
		/// </summary>
		protected static bool ChainTestConnectionBroken(Exception ex) {
			if (ex == null)
				return false;
			SqlException sqlEx = ex as SqlException;
			if (sqlEx != null)
				return SQLServerError.IsNoConnectionError(sqlEx.Number);
			EntityException eEx = ex as EntityException;
			if (eEx != null && eEx.ConnectionBroken)
				return true;
			return ChainTestConnectionBroken(ex.InnerException);
		}

		#endregion

	}
}
