/*
 * A lazily created singleton that passes XML requests to a BarTender engine and manages temporary
 * format files. The constructor chooses BtEnginesSdk or BtEnginesDirect from the service settings,
 * reads the temp-format options and creates a BtRequestsController. Execute registers each request
 * GUID with the controller around the engine call, and can save the request and response text to a
 * per-request folder. It returns the engine's result, or null if the engine threw. GetTempFormat
 * and CreateTempFormat reset the controller's idle timer. The controller's IdleTimeout event and
 * Stop both delete the recorded temp formats.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.BtStringResources;

namespace Seagull.BtSystem.Server
{
	#region BtRequestManager class

	public class BtRequestManager
	{
		#region Instance Methods and Properties

		#region XmlRequestVersion Constant

		/// <summary>
		/// version number of request xml
		/// </summary>
		public const string XmlRequestVersion = "2.0";
		#endregion

		#region Instance member variables

		/// <summary>
		/// Engine that executes XML commands
		/// </summary>
		BtEngines m_engines;

		/// <summary>
		/// Controller used to issue and manage requests
		/// </summary>
		BtRequestsController<string> m_controller;

		/// <summary>
		/// Temporary formats used by Barcode Sample Process
		/// </summary>
		Dictionary<string, object> m_tempFormats;

		/// <summary>
		/// Directory for storing temporary formats
		/// </summary>
		string m_formatDir;

		/// <summary>
		/// Indicates if temporary formats should be deleted
		/// </summary>
		bool m_deleteFormats;

		/// <summary>
		/// Indicates if temporary formats can be reused
		/// </summary>
		bool m_reuseFormats;

		#endregion

		#region Instance Methods

		#region Instance Constructor

		/// <summary>
		/// Private instance constructor used to create singleton instance
		/// </summary>
		private BtRequestManager()
		{
			if (ServiceProperties.DataServiceSettings.UseBarTenderSDK)
			{
				// client is using old-style BarTender SDK
				m_engines = new BtEnginesSdk();
			}
			else
			{
				// client is using official BarTender API
				m_engines = new BtEnginesDirect();
			}

			m_tempFormats = new Dictionary<string, object>();
			m_formatDir = ServiceProperties.DataServiceSettings.TempFormatDirectory;
			m_deleteFormats = ServiceProperties.DataServiceSettings.DeleteTempFormats;
			m_reuseFormats = ServiceProperties.DataServiceSettings.ReuseTempFormats;
			// A configured directory is created if it does not exist. Otherwise m_formatDir is
			// filled with the system temp path.
			if (!string.IsNullOrEmpty(m_formatDir))
			{
				// ensure directory exists
                System.IO.Directory.CreateDirectory(m_formatDir);
			}
			else
			{
				// if not set, use Temp folder
				Utils.GetTempPath(out m_formatDir);
			}

			// The timeout comes from settings. When the controller goes idle, its handler deletes
			// the temporary formats.
			m_controller = new BtRequestsController<string>(
				ServiceProperties.DataServiceSettings.RequestManagerTimeout);
			m_controller.IdleTimeout += new EventHandler(m_controller_IdleTimeout);
		}
		#endregion

		#region Instance Execute member functions

		public BtRequestResult Execute(string xml)
		{
			return Execute(xml, Guid.NewGuid());
		}

		/// <summary>
		/// An empty GUID is replaced so every request has a unique key. Engine exceptions are
		/// traced only at verbose level, and the method then returns null.
		/// </summary>
		public BtRequestResult Execute(string xml, Guid requestGuid)
		{
			BtRequestResult result = null;

			if (requestGuid == Guid.Empty)
				requestGuid = Guid.NewGuid();

			// if configured, save request in log file
			string requestDir = ServiceProperties.DataServiceSettings.XmlRequestDirectory;
			string xmlFileName = string.Empty;

			if (!string.IsNullOrEmpty(requestDir))
			{
				DateTime now = DateTime.Now;
				// Each request's log folder is named by timestamp and request, and the response is
				// written to the same folder, so two requests in the same 0.1 ms keep apart.
				xmlFileName = now.ToString("yyMMdd_HH.mm.ss.ffff") + "_" + requestGuid.ToString("N");

				// m_lock serializes writes to the request log, so concurrent requests do not
				// interleave directory and file creation.
				lock (m_lock)
				{
					try
					{
						if (!string.IsNullOrEmpty(xml))
						{
							// strip 2.7.0 1.x licensing handshake
							string tempXml = xml.Replace("{F2CD0103-0CF0-4c78-B301-959FD73213C5}", "");
							string logFilePath = requestDir + @"\" + xmlFileName + @"\";

							System.IO.Directory.CreateDirectory(logFilePath);
							// UTF8Encoding.Unicode resolves to the inherited Encoding.Unicode, so
							// the file is written as UTF-16 with a byte-order mark.
							System.IO.StreamWriter file = new System.IO.StreamWriter(logFilePath + "Request.xml.txt", false, UTF8Encoding.Unicode);
							file.Write(tempXml);
							file.Close();
						}
					}
					catch (Exception e)
					{
						DataServiceTrace.TraceError(MsgNum.IDS_12001_ERROR, DataServiceTrace.CategoryBtSystemService, BtStrings.IDS_COULDNT_SAVE_XML_REQUEST + ": ", e);
					}
				}
			}

			// process XML

			try
			{
				// The GUID is added to the controller before the engine call and removed after it
				// returns.
				m_controller.Add(requestGuid, null);
				result = m_engines.Execute(xml, requestGuid);
				m_controller.Remove(requestGuid);
			}
			catch (Exception e)
			{

				string strError = String.Format(BtStrings.IDS_REQUEST_FAILED,
					BtStrings.IDS_DATASERVICE_NAME, BtStrings.IDS_BARTENDER) + ": " + DataServiceTrace.ExceptionCompositeMessage(e);
				DataServiceTrace.TraceVerbose(MsgNum.IDS_110011_VERBOSE, DataServiceTrace.CategoryBtSystemService, strError);
			}

			// save out response
			
			if (!string.IsNullOrEmpty(requestDir))
			{
				lock (m_lock)
				{
					try
					{
						// The response goes into the same folder as the request. The folder is
						// created again here because no request file is written when the request
						// XML was empty.
						if (result != null && !string.IsNullOrEmpty(result.Response))
						{
							string logFilePath = requestDir + @"\" + xmlFileName + @"\";
							System.IO.Directory.CreateDirectory(logFilePath);
							System.IO.StreamWriter file = new System.IO.StreamWriter(logFilePath + "Response.xml.txt", false, UTF8Encoding.Unicode);
							file.Write(result.Response);
							file.Close();
						}
					}
					catch (Exception e)
					{
						DataServiceTrace.TraceError(MsgNum.IDS_12001_ERROR, DataServiceTrace.CategoryBtSystemService, BtStrings.IDS_COULDNT_SAVE_XML_REQUEST + ": ", e);
					}
				}
			}

			return result;
		}
		#endregion

		#region Abort Instance member function

		/// <summary>
		/// This passes the GUID straight to the engine; the controller entry is left untouched.
		/// </summary>
		public void Abort(Guid requestGuid)
		{
			m_engines.Abort(requestGuid);
		}
		#endregion

		#region StopAndAbortAll Instance member function

		/// <summary>
		/// The controller is cleared, the engines are aborted, and then the recorded temp files are
		/// deleted.
		/// </summary>
		public void StopAndAbortAll()
		{
			m_controller.Clear();
			m_engines.StopAndAbortAll();
			DeleteTempFormats();
		}
		#endregion

		#region GetTempFormat Instance member function

		/// <summary>
		/// Names are recorded in m_tempFormats only by CreateTempFormat, and only when
		/// DeleteTempFormats is set. When it is not set, this returns an empty string.
		/// </summary>
		public string GetTempFormat(string baseFilename)
		{
			m_controller.ResetTimer();
			string tempFormat = string.Empty;

			lock (m_tempFormats)
			{
				try
				{
					tempFormat = PathFromFilename(baseFilename);

					return m_tempFormats.ContainsKey(tempFormat) ?
						tempFormat : string.Empty;
				}
				catch { }
			}

			return tempFormat;
		}
		#endregion

		#region CreateTempFormat Instance member function

		/// <summary>
		/// In reuse mode the path comes from baseFilename, so an existing file is returned without
		/// being rewritten. Otherwise a unique name from a timestamp and a GUID is used. The blob
		/// is decompressed only if no file exists at the path. Any failure is traced and yields an
		/// empty string.
		/// </summary>
		public string CreateTempFormat(string baseFilename, byte[] formatBlob)
		{
			m_controller.ResetTimer();
			string tempFormat = string.Empty;

			lock (m_tempFormats)
			{
				try
				{
					if (m_reuseFormats)
						tempFormat = PathFromFilename(baseFilename);
					else
					{
						string baseName = DateTime.Now.ToString("yyMMdd_HH.mm.ss.ffff") + "_" + Guid.NewGuid().ToString("N");
						tempFormat = PathFromFilename(baseName);
					}

					// ensure file exists and is up-to-date

					if (!System.IO.File.Exists(tempFormat))
						Utils.DecompressBlobToFile(formatBlob, tempFormat);

					if (m_deleteFormats && !m_tempFormats.ContainsKey(tempFormat))
						m_tempFormats.Add(tempFormat, null);
				}
				catch (Exception e)
				{
					DataServiceTrace.TraceError(MsgNum.IDS_12002_ERROR, DataServiceTrace.CategoryBtSystemService, string.Format(
						BtStrings.IDS_CANNOT_CREATE_TEMPORARY_FORMAT_FILE, tempFormat) + ": ", e);

					tempFormat = string.Empty;
				}
			}
			return tempFormat;
		}
		#endregion

		#region DeleteTempFormats Private member function

		/// <summary>
		/// An exception from any delete stops the loop and skips Clear. The remaining entries stay
		/// recorded and are tried again on the next call.
		/// </summary>
		void DeleteTempFormats()
		{
			if (!m_deleteFormats)
				return;

			lock (m_tempFormats)
			{
				try
				{
					foreach (var tempFile in m_tempFormats.Keys)
					{
						System.IO.File.Delete(tempFile as string);
					}

					m_tempFormats.Clear();
				}
				catch { }
			}
		}
		#endregion

		#region PathFromFilename Private member function

		/// <summary>
		/// For example, a directory of C:\Temp and the name Label1 give C:\Temp\Label1.btw.
		/// </summary>
		string PathFromFilename(string baseFilename)
		{
			return m_formatDir + "\\" + baseFilename + ".btw";
		}
		#endregion

		#region m_controller_IdleTimeout Event Handler

		void m_controller_IdleTimeout(object sender, EventArgs e)
		{
			DeleteTempFormats();
		}
		#endregion
		#endregion
		#endregion

		#region Static Methods and Properties

		#region Instance Property

		static BtRequestManager m_instance = null;
		static object m_instanceLock = new Object();

		static public BtRequestManager Instance
		{
			get
			{
				lock (m_instanceLock)
				{
					// Create instance lazily
					if (m_instance == null)
						m_instance = new BtRequestManager();

					return m_instance;
				}
			}
		}
		#endregion

		#region Stop Method

		/// <summary>
		/// This does nothing if Instance was never read, and it swallows any exception from
		/// shutting down.
		/// </summary>
		static public void Stop()
		{
			lock (m_instanceLock)
			{
				try
				{
					if (m_instance != null)
						m_instance.StopAndAbortAll();
				}
				catch { }
			}
		}
		#endregion
		#endregion

		/// <summary>
		/// This lock guards only the request and response log writes; temp formats are locked on
		/// m_tempFormats instead.
		/// </summary>
		private object m_lock = new object();
	}

	/// <summary>
	/// Holds the engine's messages and XML response. Execute writes Response to the log folder when
	/// it is not empty.
	/// </summary>
	public class BtRequestResult
	{
		#region Messages public property

		PmtMessage[] m_messages;
		public PmtMessage[] Messages
		{
			get { return m_messages; }
			set { m_messages = value; }
		}
		#endregion

		#region Response public property

		string m_response;
		public string Response
		{
			get { return m_response; }
			set { m_response = value; }
		}
		#endregion
	}
	#endregion
}
