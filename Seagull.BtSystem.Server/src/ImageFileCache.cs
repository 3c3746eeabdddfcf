/*
 * Keeps shared copies of image bytes as temporary files keyed by SHA1Key, each with a reference
 * count. AddFile writes a new temp file the first time it sees a key and otherwise raises the
 * count. GetFileName looks up an existing entry and also raises the count. Release lowers it and
 * deletes the file and the entry when it reaches zero. Every access takes the lock on m_files, and
 * each successful AddFile, and each GetFileName that found a file, needs one matching Release.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Diagnostics;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.Diagnostics;
using Seagull.Framework.Utility;

namespace Seagull.BtSystem.Server
{
	//-------------------------------------------------------------------------

	public static class ImageFileCache
	{
		/// <summary>
		/// The count starts at 1, which covers the AddFile call that created the entry.
		/// </summary>
		private class FileReferenceCounter
		{
			private string m_fileName;
			private string m_fileType;
			private int m_counter;

			public FileReferenceCounter(string fileName, string fileType)
			{
				m_fileName = fileName;
				m_fileType = fileType;
				m_counter = 1;
			}

			public string FileName
			{ get { return m_fileName; } }
			public string FileType
			{ get { return m_fileType; } }
			public int Counter
			{ get { return m_counter; } }

			public void Add()
			{
				// Locks the outer class's static m_files. Callers already hold that lock, and
				// Monitor locks can be re-entered by the same thread.
				lock (m_files)
					m_counter++;
			}
			public void Release()
			{
				lock (m_files)
					m_counter--;
			}
		}

		//-------------------------------------------------------------------------

		private class ImageFileDictionary : Dictionary<SHA1Key, FileReferenceCounter>
		{
			/// <summary>
			/// An unknown key is ignored. At zero the file delete is attempted, any error is
			/// swallowed, and the entry is removed either way, so the count never goes below zero.
			/// </summary>
			public void Release(SHA1Key key)
			{
				FileReferenceCounter fileRef = null;
				if (TryGetValue(key, out fileRef))
				{
					fileRef.Release();
					if (fileRef.Counter == 0)
					{
						try { File.Delete(fileRef.FileName); }
						catch { }
						Remove(key);
					}
				}
			}
		}

		//-------------------------------------------------------------------------

		private static ImageFileDictionary m_files = new ImageFileDictionary();


		public static string AddFile(SHA1Key key, byte[] file, string fileType)
		{
			FileReferenceCounter fileRef = null;
			lock (m_files)
			{
				// If writing the file throws, the exception leaves the method and no entry is
				// added for the key.
				if (!m_files.TryGetValue(key, out fileRef))
				{
					FileStream fs = null;
					BinaryWriter bw = null;
					string fileName = TempFile.GetRandomTempFileName();
					try
					{
						fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
						bw = new BinaryWriter(fs);
						bw.Write(file);
					}
					finally
					{
						if (bw != null)
							bw.Close();

						if (fs != null)
							fs.Close();
					}
					fileRef = new FileReferenceCounter(fileName, fileType);
					m_files[key] = fileRef;
				}
				else
					fileRef.Add();

				// For an existing key, the new bytes and fileType are ignored and the first file
				// and type are kept.
				return fileRef.FileName;
			}
		}

		//-------------------------------------------------------------------------

		public static void GetFileName(SHA1Key key, out string fileName, out string fileType)
		{
			// An unknown key leaves both outputs null and adds no reference.
			fileName = null;
			fileType = null;
			FileReferenceCounter fileRef = null;
			lock (m_files)
			{
				m_files.TryGetValue(key, out fileRef);
				if (fileRef != null)
				{
					fileRef.Add();
					fileName = fileRef.FileName;
					fileType = fileRef.FileType;
				}
			}
		}

		//-------------------------------------------------------------------------

		public static void Release(SHA1Key key)
		{
			lock (m_files)
			{
				m_files.Release(key);
			}
		}

		//-------------------------------------------------------------------------

		public static void Clear()
		{
			lock (m_files)
			{
				// Deletes every file whatever its count, so file names already handed out no
				// longer point to existing files.
				foreach (KeyValuePair<SHA1Key, FileReferenceCounter> entry in m_files)
				{
					try { File.Delete(entry.Value.FileName); }
					catch { }
				}

				m_files.Clear();
			}
		}

		//-------------------------------------------------------------------------

		[Conditional("DEBUG")]
		private static void DebugInfo()
		{
			// Calls are compiled only in DEBUG builds. It logs when the count is a multiple of 10,
			// including 0.
			if ((m_files.Count % 10) == 0)
				DataServiceTrace.TraceVerbose(MsgNum.ImageFileDictionarySize, DataServiceTrace.CategoryBtSystemService, "Image File Dictionary: " + m_files.Count.ToString());
		}
	}
}
