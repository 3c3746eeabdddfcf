using System;
using System.IO;
using System.Text;
using LanleTia.Commands;
using LanleTia.Controls.LabelBrowser.Core;
using Seagull.Repository;

namespace LanleTia.DocumentLibrary.FileTypes
{
    /// <summary>
    /// FileType for shortcuts (.lnk) to documents of the target types. A click runs the command
    /// of the target's type on the target document.
    /// </summary>
    public class FileTypeLnk : FileTypeBase
    {
        private const uint HasLinkTargetIdList = 0x1;
        private const uint HasLinkInfo = 0x2;

        private FileTypeBase[] _targetTypes;

        public FileTypeLnk(FileTypeBase[] targetTypes)
        {
            this.Extension = ".lnk";
            this.DefaultImage = DefaultImage.GetInstance("LanleTia.Controls.LabelBrowser.Icons.Document.png");
            _targetTypes = targetTypes ?? new FileTypeBase[0];
        }

        /// <summary>
        /// The command of the target's type, run on the target document; the shortcut's own
        /// command when the target is of none of the target types.
        /// </summary>
        public override ICommand GetExecuteCommand(string fullName)
        {
            string target = GetTarget(fullName);
            FileTypeBase targetType = GetTargetType(target);
            if (targetType == null)
            {
                return ExecuteCommand;
            }
            return new TargetCommand(targetType.GetExecuteCommand(target) ?? ExecuteCommand, target, targetType);
        }

        /// <summary>
        /// The target's type among the target types, or null.
        /// </summary>
        public FileTypeBase GetTargetType(string target)
        {
            if (string.IsNullOrEmpty(target))
            {
                return null;
            }
            foreach (FileTypeBase type in _targetTypes)
            {
                if (type != null && type.Matches(target))
                {
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// The local path a shell link file points to (its link info's local base path), or null.
        /// </summary>
        public static string GetTarget(string linkPath)
        {
            if (string.IsNullOrEmpty(linkPath) || !File.Exists(linkPath))
            {
                return null;
            }

            byte[] data = File.ReadAllBytes(linkPath);
            if (data.Length < 0x4C || BitConverter.ToUInt32(data, 0) != 0x4C)
            {
                return null;
            }

            uint flags = BitConverter.ToUInt32(data, 0x14);
            int position = 0x4C;
            if ((flags & HasLinkTargetIdList) != 0)
            {
                position += 2 + BitConverter.ToUInt16(data, position);
            }
            if ((flags & HasLinkInfo) == 0 || position + 20 > data.Length)
            {
                return null;
            }

            int localBasePathOffset = BitConverter.ToInt32(data, position + 16);
            int start = position + localBasePathOffset;
            if (localBasePathOffset == 0 || start >= data.Length)
            {
                return null;
            }
            int end = Array.IndexOf(data, (byte)0, start);
            if (end < 0)
            {
                end = data.Length;
            }
            return Encoding.Default.GetString(data, start, end - start);
        }

        /// <summary>
        /// Runs a command on the shortcut's target instead of the shortcut.
        /// </summary>
        private class TargetCommand : ICommand
        {
            private ICommand _command;
            private string _target;
            private FileTypeBase _targetType;

            public TargetCommand(ICommand command, string target, FileTypeBase targetType)
            {
                _command = command;
                _target = target;
                _targetType = targetType;
            }

            public bool Execute(ICommandItem item)
            {
                if (_command == null)
                {
                    return false;
                }

                RepositoryFile targetFile = FindFile(_target);
                if (targetFile == null)
                {
                    return _command.Execute(item);
                }
                targetFile.FileInfo["FileType"] = _targetType;

                LanleTiaCommandItem targetItem = new LanleTiaCommandItem(targetFile);
                LanleTiaCommandItem linkItem = item as LanleTiaCommandItem;
                if (linkItem != null)
                {
                    targetItem.BrowserItem = linkItem.BrowserItem;
                }
                return _command.Execute(targetItem);
            }
        }
    }
}
