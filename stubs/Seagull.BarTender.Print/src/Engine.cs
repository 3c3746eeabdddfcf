// Stand-in for the label engine's SDK: one engine and the label formats it holds open. The
// stand-in has no engine process; an Engine keeps its open formats in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Seagull.BarTender.Print
{
    public class Engine
    {
        private readonly Documents m_documents;

        internal Engine(EngineSettings settings)
        {
            m_documents = new Documents(settings);
        }

        public Documents Documents
        {
            get { return m_documents; }
        }
    }

    /// <summary>The label formats an engine holds open, most recently used last.</summary>
    public class Documents : IEnumerable<LabelFormat>
    {
        private readonly List<LabelFormat> m_open = new List<LabelFormat>();
        private readonly Dictionary<string, DateTime> m_lastUse = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        private readonly EngineSettings m_settings;

        internal Documents(EngineSettings settings)
        {
            m_settings = settings ?? new EngineSettings();
        }

        public int Count
        {
            get { lock (m_open) { DropIdle(); return m_open.Count; } }
        }

        /// <summary>Opens a format file, or returns it when it is open already.</summary>
        public LabelFormat Open(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");
            string fullName = Key(fileName);
            lock (m_open)
            {
                DropIdle();
                LabelFormat format = Find(fullName);
                DateTime lastUse;
                if (format != null && m_settings.OpenDocumentRefreshTime >= 0 && !format.IsModified
                    && m_lastUse.TryGetValue(fullName, out lastUse) && File.Exists(LabelFormat.LocalPath(fullName)) && File.GetLastWriteTimeUtc(LabelFormat.LocalPath(fullName)) > lastUse)
                {
                    // The file changed since the format was last used: it is read again.
                    m_open.Remove(format);
                    format = null;
                }
                if (format == null)
                {
                    format = new LabelFormat(fullName);
                    format.Load();
                }
                else
                {
                    m_open.Remove(format);
                }
                Keep(format);
                return format;
            }
        }

        /// <summary>Holds a format that a task read, so that later tasks find it open.</summary>
        internal void Keep(LabelFormat format)
        {
            lock (m_open)
            {
                LabelFormat old = Find(Key(format.FileName));
                if (old != null)
                    m_open.Remove(old);
                m_open.Add(format);
                m_lastUse[Key(format.FileName)] = DateTime.UtcNow;
                int limit = m_settings.OpenDocumentLimit;
                while (limit > 0 && m_open.Count > limit)
                {
                    m_lastUse.Remove(Key(m_open[0].FileName));
                    m_open.RemoveAt(0);
                }
            }
        }

        internal void Close(string fileName)
        {
            lock (m_open)
            {
                LabelFormat format = Find(Key(fileName));
                if (format != null)
                {
                    m_open.Remove(format);
                    m_lastUse.Remove(Key(format.FileName));
                }
            }
        }

        internal void CloseAll()
        {
            lock (m_open)
            {
                m_open.Clear();
                m_lastUse.Clear();
            }
        }

        private LabelFormat Find(string fullName)
        {
            return m_open.Find(f => String.Equals(Key(f.FileName), fullName, StringComparison.OrdinalIgnoreCase));
        }

        // Formats are known by their full path, or their document library path.
        private static string Key(string fileName)
        {
            if (LabelFormat.IsLibraryPath(fileName))
                return fileName;
            try
            {
                return Path.GetFullPath(fileName);
            }
            catch (Exception)
            {
                return fileName;
            }
        }

        // Formats unused for longer than the idle time (in seconds; 0 or less keeps them) are closed.
        private void DropIdle()
        {
            if (m_settings.OpenDocumentIdleTime <= 0)
                return;
            DateTime limit = DateTime.UtcNow.AddSeconds(-m_settings.OpenDocumentIdleTime);
            m_open.RemoveAll(f => m_lastUse.ContainsKey(Key(f.FileName)) && m_lastUse[Key(f.FileName)] < limit);
        }

        public IEnumerator<LabelFormat> GetEnumerator()
        {
            lock (m_open)
            {
                DropIdle();
                return new List<LabelFormat>(m_open).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>How the engines of a task manager are started.</summary>
    public class EngineSettings
    {
        public EngineSettings()
        {
            OpenDocumentLimit = 0;
            OpenDocumentRefreshTime = -1;
        }

        public IntPtr ParentWindow { get; set; }
        public uint DesktopHeapSize { get; set; }
        /// <summary>How many formats an engine keeps open after their tasks; 0 or less keeps them all.</summary>
        public int OpenDocumentLimit { get; set; }
        /// <summary>Seconds an open format may stay unused before it is closed; 0 or less keeps it.</summary>
        public int OpenDocumentIdleTime { get; set; }
        /// <summary>Seconds between checks of open formats against their files; -1 never checks.</summary>
        public int OpenDocumentRefreshTime { get; set; }
    }

    /// <summary>The engine's window. The stand-in has none, so the handle is zero.</summary>
    public class Window
    {
        internal Window()
        {
        }

        public IntPtr Handle
        {
            get { return IntPtr.Zero; }
        }

        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>The size in pixels of an exported image.</summary>
    public class Resolution
    {
        public Resolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }
}
