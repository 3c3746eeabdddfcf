// Replacement for the document library client's file dialog: the system's open and save
// dialogs, where a file chosen inside the library folder is given back as its library path
// ("lib://..."), and a library path as initial folder or file opens the library folder.
// Saving over a library file asks how to submit it (VaultOverwritePrompt).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Seagull.Librarian.VaultSelector;
using Seagull.Repository;

namespace Seagull.Librarian
{
    /// <summary>A folder offered as a shortcut in the file dialog.</summary>
    public class ShortcutFolderButton
    {
        public ShortcutFolderButton(string title, string path, Image image)
        {
            Title = title;
            Path = path;
            Image = image;
        }

        public string Title { get; private set; }
        public string Path { get; private set; }
        public Image Image { get; private set; }
    }

    public class FileDialog
    {
        public FileDialog()
        {
            Filter = String.Empty;
            FileName = String.Empty;
            VaultOverwriteResult = VaultOverwritePrompt.VaultDialogResults.None;
        }

        public string DefaultExt { get; set; }
        public string Filter { get; set; }
        /// <summary>Offers the document library's folder too.</summary>
        public bool ShowVault { get; set; }
        public ShortcutFolderButton CustomDocShortcutButton { get; set; }
        public string InitialDirectory { get; set; }
        /// <summary>The chosen file: a library path for a library file, else a file system path.</summary>
        public string FileName { get; set; }
        public bool OverwritePrompt { get; set; }
        public bool CreatePrompt { get; set; }
        /// <summary>How the user chose to submit a library file that Save overwrites.</summary>
        public VaultOverwritePrompt.VaultDialogResults VaultOverwriteResult { get; private set; }

        public DialogResult Open()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.CheckFileExists = true;
                return Show(dialog, false);
            }
        }

        public DialogResult Save()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.OverwritePrompt = OverwritePrompt;
                dialog.CreatePrompt = CreatePrompt;
                return Show(dialog, true);
            }
        }

        private DialogResult Show(System.Windows.Forms.FileDialog dialog, bool saving)
        {
            VaultOverwriteResult = VaultOverwritePrompt.VaultDialogResults.None;
            dialog.DefaultExt = DefaultExt;
            dialog.AddExtension = !String.IsNullOrEmpty(DefaultExt);
            dialog.Filter = Filter ?? String.Empty;
            dialog.InitialDirectory = ToLocal(InitialDirectory);
            if (!String.IsNullOrEmpty(FileName))
                dialog.FileName = System.IO.Path.GetFileName(ToLocal(FileName));
            if (CustomDocShortcutButton != null && !String.IsNullOrEmpty(CustomDocShortcutButton.Path))
                dialog.CustomPlaces.Add(CustomDocShortcutButton.Path);
            if (ShowVault)
                dialog.CustomPlaces.Add(LibrarySettings.LibraryFolder);

            DialogResult result = dialog.ShowDialog();
            if (result != DialogResult.OK)
                return result;

            string libraryPath = ShowVault ? LibrarySettings.FromLocal(dialog.FileName) : null;
            FileName = libraryPath ?? dialog.FileName;
            if (saving && libraryPath != null && File.Exists(dialog.FileName))
            {
                using (VaultOverwritePrompt prompt = new VaultOverwritePrompt(libraryPath))
                {
                    if (prompt.ShowDialog() != DialogResult.OK)
                        return DialogResult.Cancel;
                    VaultOverwriteResult = prompt.Result;
                }
            }
            return result;
        }

        private static string ToLocal(string path)
        {
            if (String.IsNullOrEmpty(path))
                return path;
            return LibrarySettings.IsLibraryPath(path) ? LibrarySettings.ToLocal(path) : path;
        }
    }

    /// <summary>Picks a folder; a folder inside the library folder is given back as its library path.</summary>
    public class FolderBrowser
    {
        public FolderBrowser()
        {
            SelectedPath = String.Empty;
        }

        /// <summary>Starts in the document library's folder.</summary>
        public bool ShowVault { get; set; }
        public bool TopMost { get; set; }
        public string SelectedPath { get; set; }

        public DialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            using (Form owner = new Form())
            {
                owner.TopMost = TopMost;
                string start = SelectedPath;
                if (LibrarySettings.IsLibraryPath(start))
                    start = LibrarySettings.ToLocal(start);
                else if (String.IsNullOrEmpty(start) && ShowVault)
                    start = LibrarySettings.LibraryFolder;
                dialog.SelectedPath = start ?? String.Empty;
                DialogResult result = dialog.ShowDialog(owner);
                if (result == DialogResult.OK)
                    SelectedPath = (ShowVault ? LibrarySettings.FromLocal(dialog.SelectedPath) : null) ?? dialog.SelectedPath;
                return result;
            }
        }
    }
}
