// Replacement for the document library server: its bookkeeping of revisions, check-outs and
// publishing, kept in ".library.xml" in the library folder:
//   <Library><File Path="a/b.btw" Revision="2" Published="true" CheckedOutBy="user" /></Library>
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Seagull.Repository
{
    internal class LibraryFileState
    {
        public string Path;
        public int Revision;
        public bool Published;
        public string CheckedOutBy;
    }

    internal static class LibraryState
    {
        private static readonly object s_lock = new object();

        private static string StateFile
        {
            get { return System.IO.Path.Combine(LibrarySettings.LibraryFolder, LibrarySettings.StateFileName); }
        }

        /// <summary>The state of a library file; a file the bookkeeping doesn't know is at revision 1, unpublished.</summary>
        public static LibraryFileState Get(string libraryPath)
        {
            string relative = LibrarySettings.Relative(libraryPath);
            lock (s_lock)
            {
                LibraryFileState state;
                if (Load().TryGetValue(relative.ToLowerInvariant(), out state))
                    return state;
                return new LibraryFileState { Path = relative, Revision = 1 };
            }
        }

        /// <summary>Changes a file's state under the lock and writes it back.</summary>
        public static LibraryFileState Update(string libraryPath, Action<LibraryFileState> change)
        {
            string relative = LibrarySettings.Relative(libraryPath);
            lock (s_lock)
            {
                Dictionary<string, LibraryFileState> all = Load();
                LibraryFileState state;
                if (!all.TryGetValue(relative.ToLowerInvariant(), out state))
                {
                    state = new LibraryFileState { Path = relative, Revision = 1 };
                    all[relative.ToLowerInvariant()] = state;
                }
                change(state);
                Save(all);
                return state;
            }
        }

        private static Dictionary<string, LibraryFileState> Load()
        {
            Dictionary<string, LibraryFileState> all = new Dictionary<string, LibraryFileState>();
            string file = StateFile;
            if (!File.Exists(file))
                return all;
            XmlDocument document = new XmlDocument();
            document.Load(file);
            foreach (XmlElement element in document.DocumentElement.GetElementsByTagName("File"))
            {
                LibraryFileState state = new LibraryFileState();
                state.Path = element.GetAttribute("Path");
                int revision;
                state.Revision = Int32.TryParse(element.GetAttribute("Revision"), out revision) ? revision : 1;
                state.Published = element.GetAttribute("Published") == "true";
                state.CheckedOutBy = element.HasAttribute("CheckedOutBy") ? element.GetAttribute("CheckedOutBy") : null;
                all[state.Path.ToLowerInvariant()] = state;
            }
            return all;
        }

        private static void Save(Dictionary<string, LibraryFileState> all)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("Library");
            document.AppendChild(root);
            foreach (LibraryFileState state in all.Values)
            {
                XmlElement element = document.CreateElement("File");
                element.SetAttribute("Path", state.Path);
                element.SetAttribute("Revision", state.Revision.ToString());
                element.SetAttribute("Published", state.Published ? "true" : "false");
                if (state.CheckedOutBy != null)
                    element.SetAttribute("CheckedOutBy", state.CheckedOutBy);
                root.AppendChild(element);
            }
            document.Save(StateFile);
        }
    }
}
