// The security program's numbered messages, shown in a message box.
using System;
using System.Windows.Forms;

namespace Seagull.Security
{
    public static class SecurityMessage
    {
        public enum MsgNum
        {
            E1004_SAVE_DOCUMENT_ACCESS_ERROR
        }

        public const string Caption = "Security";

        public static string GetText(MsgNum msgNum, params object[] args)
        {
            switch (msgNum)
            {
                case MsgNum.E1004_SAVE_DOCUMENT_ACCESS_ERROR:
                    return String.Format("E1004: The security settings could not be saved.\n{0}", args);
            }
            return msgNum.ToString();
        }

        public static DialogResult Show(MsgNum msgNum, params object[] args)
        {
            return MessageBox.Show(GetText(msgNum, args), Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
