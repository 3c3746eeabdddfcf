/*
 * Runs a unit of work from a thread-pool WaitCallback, catches any failure and tracks whether and
 * how often it should be retried. GetCallback wraps CallbackMethod. CallbackMethod clears the last
 * exception, calls the subclass's Execute and stores its return value as Complete. If Execute
 * throws, the exception is stored, caches are cleared and it is logged, unless it repeats the same
 * broken-connection error already seen in this retry loop. The finally block disposes any
 * connection a subclass left in m_connection and enters retry mode whenever the run did not
 * complete.
 */
using System;
using System.Threading;
using System.Data;
using System.Data.Common;

using Seagull.BtSystem;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.BtStringResources;

namespace Seagull.BtSystem.Server
{
	#region class BaseUserWorkItem

	[Serializable]
	public abstract class BaseUserWorkItem : IUserWorkItem
	{
		/// <summary>
		/// With a limit of 1, RetryLimitExceeded turns true when m_numRetries reaches 2, that is,
		/// after the second counted failure.
		/// </summary>
		const int cnDefaultRetryLimit = 1;

		#region DataSize public property

		public abstract int DataSize
		{
			get;
		}
		#endregion

		#region Complete public property

		protected bool m_complete;

		public bool Complete
		{
			get
			{
				return m_complete;
			}
		}
		#endregion

		#region Exception public properties

		/// <summary>
		/// A subclass may open this connection inside Execute. CallbackMethod disposes it and sets
		/// it to null after every run, whether the run succeeded or threw.
		/// </summary>
		[NonSerialized] protected EntityConnection m_connection;

		protected bool m_retryMode;
		/// <summary>
		/// This is false until a run has failed. It stays true while a broken connection keeps
		/// RetryLimitExceeded false.
		/// </summary>
		public bool IsInRetryMode
		{
			get
			{
				return m_retryMode && !RetryLimitExceeded;
			}
		}

		protected int m_numRetries;
		public int RetryCount
		{
			get { return m_numRetries; }
		}

		protected int m_retryLimit = cnDefaultRetryLimit;
		public int RetryLimit
		{
			get { return m_retryLimit; }
			set { m_retryLimit = value; }
		}

		protected TimeSpan m_retryTimeout = TimeSpan.FromMilliseconds(500);
		public TimeSpan RetryTimeout
		{
			get { return m_retryTimeout; }
			set { m_retryTimeout = value; }
		}

		/// <summary>
		/// Outside retry mode this reports true, which keeps IsInRetryMode false. A
		/// broken-connection exception never exceeds the limit, so such failures retry without
		/// bound.
		/// </summary>
		public bool RetryLimitExceeded
		{
			get
			{
				if (!m_retryMode) return true;
				if (EntityException.IsConnectionBroken(m_opException)) return false;
				return (m_numRetries > m_retryLimit);
			}
		}

		[NonSerialized] protected Exception m_opException;
		/// <summary>
		/// The exception thrown while executing the work item.
		/// </summary>
		public Exception OpException
		{
			get
			{
				return m_opException;
			}
		}

		/// <summary>
		/// The previous failure is kept so the next one in the same retry loop can be compared with
		/// it, so a repeated broken-connection error is logged only once.
		/// </summary>
		[NonSerialized] protected Exception m_opPrevException;
		#endregion

		#region Execute protected method

		abstract protected bool Execute(object stateInfo);
		#endregion

		#region CallbackMethod public method

		/// <summary>
		/// Executes a command through the given connection.
		/// </summary>
		public void CallbackMethod(object stateInfo)
		{
			try
			{
				m_opException = null;
				// A false return without any exception also leaves m_complete false, so the
				// finally block still enters retry mode.
				m_complete = Execute(stateInfo);
			}
			catch (Exception e)
			{
				m_complete = false;

				m_opException = e;

				// Only log errors that we have not printed in this retry loop.
				if (!IsInRetryMode
					|| !EntityException.IsConnectionBroken(m_opException)
					|| !EntityException.IsSameSqlException(m_opPrevException, m_opException))
				{
					DataServiceSingleton.ClearAllCaches();

					LogException();
				}

				// This is updated for every failure, logged or not, so the next comparison is
				// always against the latest exception.
				m_opPrevException = m_opException;
			}
			finally
			{
				if (m_connection != null)
				{
					m_connection.Dispose();
					m_connection = null;
				}

				if (!m_complete)
				{
					EnterRetryMode();
				}
			}
		}
		#endregion

		#region LogException public method

		/// <summary>
		/// A schema-version error is logged once, counted through DbSchemaVersion. Other errors go
		/// to the database trace only when the connection is not broken and IsLogToDb allows it;
		/// otherwise they go to the NoDb trace. Deadlocks are reported as warnings, and only when
		/// DbDeadlockReporter.ReportDeadlock returns true.
		/// </summary>
		public virtual void LogException()
		{
			if (m_opException == null)
			{
				return;
			}

			DbSchemaVersionException dbSchemaExc = m_opException as DbSchemaVersionException;

			if (dbSchemaExc != null)
			{
				if (!DbSchemaVersion.ErrorsLogged)
				{
					DataServiceTrace.TraceErrorNoDb(MsgNum.IDS_170087_ERROR, DataServiceTrace.CategoryBtSystemService, dbSchemaExc);
					DbSchemaVersion.IncrLogCount();
				}
				return;
			}

			DbDeadlockReporter deadlockReporter = DbDeadlockReporter.Instance;

			if (!EntityException.IsConnectionBroken(m_opException)
				&& EntityException.IsLogToDb(m_opException))
			{
				if (deadlockReporter.IsDeadlockException(m_opException))
				{
					if (deadlockReporter.ReportDeadlock(m_opException))
						DataServiceTrace.TraceWarning(MsgNum.IDS_10147_WARNING, DataServiceTrace.CategoryBtSystemService, BtStrings.IDS_DB_DEADLOCK);
				}
				else
				{
					DataServiceTrace.TraceError(MsgNum.IDS_10062_ERROR, DataServiceTrace.CategoryBtSystemService, m_opException);
				}
			}
			else if (deadlockReporter.IsDeadlockException(m_opException))
			{
				if (deadlockReporter.ReportDeadlock(m_opException))
					DataServiceTrace.TraceWarningNoDb(MsgNum.IDS_10147_WARNING, DataServiceTrace.CategoryBtSystemService, BtStrings.IDS_DB_DEADLOCK);
			}
			else
			{
				DataServiceTrace.TraceErrorNoDb(MsgNum.IDS_10063_ERROR, DataServiceTrace.CategoryBtSystemService, m_opException);
			}
		}
		#endregion

		#region LogErrorMessage public method

		/// <summary>
		/// The message is prefixed with MessagePrefix. If writing to the database trace throws, the
		/// same text goes to the NoDb trace under a different message number.
		/// </summary>
		public virtual void LogErrorMessage(string sMessage)
		{
			if (EntityException.IsConnectionBroken(m_opException)
				|| !EntityException.IsLogToDb(m_opException))
			{
				DataServiceTrace.TraceErrorNoDb(MsgNum.IDS_10003_ERROR, MessagePrefix + sMessage);
			}
			else
			{
				try
				{
					DataServiceTrace.TraceError(MsgNum.IDS_10004_ERROR, DataServiceTrace.CategoryBtSystemService, MessagePrefix + sMessage);
				}
				catch (Exception)
				{
					DataServiceTrace.TraceErrorNoDb(MsgNum.IDS_10005_ERROR, MessagePrefix + sMessage);
				}
			}
		}
		#endregion

		#region MessagePrefix abstract property

		public abstract string MessagePrefix { get; }
		#endregion

		#region GetCallback public method

		/// <summary>
		/// implementers should use a static callback method if possible
		/// </summary>
		public WaitCallback GetCallback()
		{
			return new WaitCallback(CallbackMethod);
		}
		#endregion

		#region EnterRetryMode protected method

		/// <summary>
		/// Only failures that are not a broken connection increase m_numRetries.
		/// </summary>
		protected virtual void EnterRetryMode()
		{
			m_retryMode = true;
			if (!EntityException.IsConnectionBroken(m_opException)) 
				m_numRetries++;
		}
		#endregion

		#region CancelRetryMode protected method

		protected virtual void CancelRetryMode()
		{
			// m_numRetries is left unchanged, so counted failures carry over into a later retry
			// loop.
			m_retryMode = false;
		}
		#endregion
	}
	#endregion
}
