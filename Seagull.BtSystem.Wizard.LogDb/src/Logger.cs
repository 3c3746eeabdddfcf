using System;
using System.IO;
using System.Windows.Forms;
using Seagull.BtSystem.UI;
using Seagull.Framework.Utility;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  Logger
    //
    //  The wizard's log: every entry goes to the handlers of OnWriteEntry
    //  (the log file among them); errors are also shown in a message box
    //  while visible messages are on and the run is not silent.
    //
    // *************************************************************************
    internal class Logger
    {
        public delegate void MessageWriteHandler(string entry, bool bError);

        public event MessageWriteHandler OnWriteEntry;

        private static Logger m_Instance = new Logger();
        public static Logger Instance
        {
            get { return m_Instance; }
        }

        public static Win32Handle ParentWindow { get; set; }
        public static Form ParentForm { get; set; }

        protected Logger()
        {
            ApplicationName = string.Empty;
            VisibleMessages = true;
        }

        public string ApplicationName { get; set; }

        /// <summary>
        /// Set by the wizard window: errors are shown only while this is on.
        /// </summary>
        public bool VisibleMessages { get; set; }

        /// <summary>
        /// Writes an entry; false when a handler could not write it.
        /// </summary>
        public bool Verbose(string sMessage)
        {
            return Write(sMessage, false);
        }

        public void Info(string sMessage)
        {
            Write(sMessage, false);
        }

        public void Error(string sMessage)
        {
            Write(sMessage, true);
            Show(sMessage);
        }

        public void Error(string sFormat, string sArgument)
        {
            Error(string.Format(sFormat, sArgument));
        }

        public void Error(SeagullMessage.MsgNum msgNum, params string[] parameters)
        {
            Error(SeagullMessage.GetDescription(msgNum, parameters));
        }

        /// <summary>
        /// A handler that appends each entry, with its time, to the file.
        /// </summary>
        public MessageWriteHandler GetLogFileDelegator(string sLogFileName)
        {
            return delegate(string entry, bool bError)
            {
                File.AppendAllText(sLogFileName,
                    string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, entry, Environment.NewLine));
            };
        }

        private bool Write(string sMessage, bool bError)
        {
            MessageWriteHandler handlers = OnWriteEntry;
            if (handlers == null)
            {
                return true;
            }
            bool bWritten = true;
            foreach (MessageWriteHandler handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(sMessage, bError);
                }
                catch (Exception)
                {
                    bWritten = false;
                }
            }
            return bWritten;
        }

        private void Show(string sMessage)
        {
            if (!VisibleMessages || WizardConfiguration.Instance.SilentMode)
            {
                return;
            }
            string sCaption = string.IsNullOrEmpty(ApplicationName) ? UiHelper.AppName : ApplicationName;
            IWin32Window owner = (IWin32Window)ParentForm ?? ParentWindow;
            if (owner != null)
            {
                MessageBox.Show(owner, sMessage, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show(sMessage, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
