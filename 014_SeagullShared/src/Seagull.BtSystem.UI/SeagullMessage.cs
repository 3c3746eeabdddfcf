// The suite's numbered user messages: each MsgNum has a text (with {0}.. for its arguments), the
// buttons and the icon of its message box.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Seagull.BtSystem.UI
{
    public static class SeagullMessage
    {
        public enum MsgNum
        {
            IDS_CONFIRM_SAVE,
            CannotSaveFileError,
            CannotOpenFileError,
            CannotReadFormatFileSettings,
        }

        private class MessageInfo
        {
            public MessageInfo(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                Text = text;
                Buttons = buttons;
                Icon = icon;
            }

            public readonly string Text;
            public readonly MessageBoxButtons Buttons;
            public readonly MessageBoxIcon Icon;
        }

        private static readonly Dictionary<MsgNum, MessageInfo> m_messages = new Dictionary<MsgNum, MessageInfo>
        {
            { MsgNum.IDS_CONFIRM_SAVE, new MessageInfo("Do you want to save the changes to {0}?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) },
            { MsgNum.CannotSaveFileError, new MessageInfo("The file {0} could not be saved.\n\n{1}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.CannotOpenFileError, new MessageInfo("The file {0} could not be opened.\n\n{1}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.CannotReadFormatFileSettings, new MessageInfo("Some settings of {0} could not be read; they are dropped when the file is saved.", MessageBoxButtons.OK, MessageBoxIcon.Warning) },
        };

        /// <summary>The caption of the message boxes: the program's name.</summary>
        public static string Caption
        {
            get { return Application.ProductName; }
        }

        /// <summary>The message's text with its arguments filled in.</summary>
        public static string GetText(MsgNum msgNum, params object[] args)
        {
            MessageInfo info;
            string text = m_messages.TryGetValue(msgNum, out info) ? info.Text : msgNum.ToString();
            return args != null && args.Length > 0 ? String.Format(text, args) : text;
        }

        public static DialogResult Show(IWin32Window owner, MsgNum msgNum, params object[] args)
        {
            MessageInfo info;
            if (!m_messages.TryGetValue(msgNum, out info))
                info = new MessageInfo(null, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return MessageBox.Show(owner, GetText(msgNum, args), Caption, info.Buttons, info.Icon);
        }

        public static DialogResult Show(MsgNum msgNum, params object[] args)
        {
            return Show(null, msgNum, args);
        }
    }
}
