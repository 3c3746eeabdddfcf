using System;
using System.Collections.Generic;

namespace LanleTia.Support
{
    /// <summary>
    /// Remembers, for the program's run, the print setup chosen per document file.
    /// </summary>
    public class PrintSetupCacheSingleton
    {
        private static PrintSetupCacheSingleton _instance;
        private static readonly object _instanceLock = new object();

        private Dictionary<string, PrintSetupItem> _items = new Dictionary<string, PrintSetupItem>(StringComparer.OrdinalIgnoreCase);

        private PrintSetupCacheSingleton()
        {
        }

        public static PrintSetupCacheSingleton GetInstance()
        {
            lock (_instanceLock)
            {
                if (_instance == null)
                {
                    _instance = new PrintSetupCacheSingleton();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Stores the setup for the file, replacing an earlier one.
        /// </summary>
        public void Add(string fileName, PrintSetupItem item)
        {
            if (string.IsNullOrEmpty(fileName) || item == null)
            {
                return;
            }
            lock (_items)
            {
                _items[fileName] = item;
            }
        }

        /// <summary>
        /// The setup stored for the file, or null.
        /// </summary>
        public PrintSetupItem Find(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            lock (_items)
            {
                PrintSetupItem item;
                return _items.TryGetValue(fileName, out item) ? item : null;
            }
        }
    }
}
