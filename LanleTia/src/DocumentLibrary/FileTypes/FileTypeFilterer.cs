using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LanleTia.DocumentLibrary.FileTypes
{
    /// <summary>
    /// Decides which files a library shows and of which type they are. The first pass keeps the
    /// names that match the library's filter (wildcards such as "Ship*;*Pallet*", split by ';',
    /// ',' or '|'; empty keeps all); the second pass keeps the names of an added type.
    /// </summary>
    public class FileTypeFilterer
    {
        private List<FileTypeBase> _fileTypes = new List<FileTypeBase>();
        private List<Regex> _firstPass = new List<Regex>();
        private string _firstPassFilterString;

        public string FirstPassFilterString
        {
            get { return _firstPassFilterString; }
            set
            {
                _firstPassFilterString = value;
                _firstPass.Clear();
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                foreach (string pattern in value.Split(new char[] { ';', ',', '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string trimmed = pattern.Trim();
                    if (trimmed.Length > 0)
                    {
                        string expression = "^" + Regex.Escape(trimmed).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
                        _firstPass.Add(new Regex(expression, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
                    }
                }
            }
        }

        public void AddFileType(FileTypeBase fileType)
        {
            if (fileType != null)
            {
                _fileTypes.Add(fileType);
            }
        }

        /// <summary>
        /// The type given to folders (the added type that is a directory), or null.
        /// </summary>
        public FileTypeBase FolderFileType
        {
            get { return _fileTypes.Find(delegate(FileTypeBase type) { return type.IsDirectory; }); }
        }

        /// <summary>
        /// The type of a file name that passes both passes, or null when the library doesn't
        /// show it.
        /// </summary>
        public FileTypeBase GetFileType(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            if (_firstPass.Count > 0 && !_firstPass.Exists(delegate(Regex pattern) { return pattern.IsMatch(fileName); }))
            {
                return null;
            }

            return _fileTypes.Find(delegate(FileTypeBase type) { return type.Matches(fileName); });
        }
    }
}
