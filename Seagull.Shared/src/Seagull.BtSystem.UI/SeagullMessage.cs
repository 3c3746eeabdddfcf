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
            /// <summary>
            /// Members up to IDS_VALIDATE_1010 are numbered by position, 0 to 36. Inserting or
            /// reordering one renumbers every member after it within that range.
            /// </summary>
            IDS_CONFIRM_SAVE,
            CannotSaveFileError,
            CannotOpenFileError,
            CannotReadFormatFileSettings,
            ERR_INVALID_DATABASE_NAME,
            ERR_MISSING_FILE_WITH_INSTANCE_NAME,
            ERR_OS_SQL_INCOMPATIBLE,
            ERR_EDITION_NOT_SUPPORTED,
            IDSM_BSS_COMMUNICATIONS_FAIL,
            IDSM_HELP_CMDLINE_INVALIDNUMBER,
            IDSM_HELP_CMDLINE_MISSING,
            IDSM_HELP_CMDLINE_SYNTAX,
            IDSM_HELP_CMDLINE_SYNTAX_02,
            IDSM_HELP_SYNTAX,
            IDSM_SETUP_CANCELED,
            IDSM_SETUP_NO_ACCESS_PERMISSION,
            IDSM_WIZARD_CMDLINE_INVALIDNUMBER,
            IDSM_WIZARD_CMDLINE_MISSING,
            IDSM_WIZARD_INVALID_OPTION_COMBINATION,
            IDSM_WIZARD_MISSED_LOGFILE_OPTION,
            IDSM_WIZARD_MISSED_OPTION_COMBINATION,
            IDSM_WIZARD_MISSED_TYPE_OPTION,
            IDSM_WIZARD_SETUP_CANCELED,
            IDSM_WIZARD_UNEXPECTED_CONFIG_ARG,
            IDS_ARCHIVE_MSG,
            IDS_BA_SVC_PERMISSION_ERR,
            IDS_COMMANDED_CANCELED_MSG,
            IDS_COMMANDED_ERR_MSG,
            IDS_COMMANDED_MSG,
            IDS_CONNECT_SVC_MSG,
            IDS_DIR_NOT_FOUND,
            IDS_MAINTENANCE_ALREADY_RUNNING,
            IDS_PURGED_HISTORY_ERR,
            IDS_PURGE_MSG,
            IDS_RESTORE_MSG,
            IDS_UNAVAILABLE,
            IDS_VALIDATE_1010,
            // The database classifier's error numbers (004 SqlClassifier), which the wizard shows as messages.
            ERR_CLASSIFIER_PROCEDURE_NOT_FOUND = 1052,
            ERR_CLASSIFIER_PROVIDER_NOT_FOUND = 1053,
            ERR_CLASSIFIER_DB_EXCEPTION = 1054,
            ERR_CLASSIFIER_BAD_CONNECTION_STRING = 1055,
            ERR_CLASSIFIER_BAD_DB_READER = 1056,
            ERR_CLASSIFIER_DATABASE_NOT_FOUND = 1147,
        }

        /// <summary>
        /// Read-only once built. There is one instance per MsgNum, shared by every call.
        /// </summary>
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

        /// <summary>
        /// A key listed twice makes this initializer throw when the class is first used, and every
        /// member then fails. A MsgNum left out is no error; its name is shown as the text. The
        /// classifier entries are just "{0}", so the caller supplies the whole text.
        /// </summary>
        private static readonly Dictionary<MsgNum, MessageInfo> m_messages = new Dictionary<MsgNum, MessageInfo>
        {
            { MsgNum.IDS_CONFIRM_SAVE, new MessageInfo("Do you want to save the changes to {0}?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) },
            { MsgNum.CannotSaveFileError, new MessageInfo("The file {0} could not be saved.\n\n{1}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.CannotOpenFileError, new MessageInfo("The file {0} could not be opened.\n\n{1}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.CannotReadFormatFileSettings, new MessageInfo("Some settings of {0} could not be read; they are dropped when the file is saved.", MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { MsgNum.ERR_INVALID_DATABASE_NAME, new MessageInfo("\"{0}\" is not a valid database name for the {1}.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.ERR_MISSING_FILE_WITH_INSTANCE_NAME, new MessageInfo("The {0} installer for instance \"{1}\" was not found: {2}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.ERR_OS_SQL_INCOMPATIBLE, new MessageInfo("This system cannot run the SQL Server installer ({0}); {1} cannot install it.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.ERR_EDITION_NOT_SUPPORTED, new MessageInfo("{0} needs the Automation edition or better, or a trial that has not expired. Installed edition: {1}.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_BSS_COMMUNICATIONS_FAIL, new MessageInfo("{0} could not communicate with the {1} on {2}.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_HELP_CMDLINE_INVALIDNUMBER, new MessageInfo("The command-line option {0} needs a number.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_HELP_CMDLINE_MISSING, new MessageInfo("The command-line option {0} is missing its value.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_HELP_CMDLINE_SYNTAX, new MessageInfo("The command line is not valid. The options are described in the help file {0}.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_HELP_CMDLINE_SYNTAX_02, new MessageInfo("The command line is not valid. The options are described in the help file {0}.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_HELP_SYNTAX, new MessageInfo("The command-line options are described in the help file {0}.", MessageBoxButtons.OK, MessageBoxIcon.Information) },
            { MsgNum.IDSM_SETUP_CANCELED, new MessageInfo("{0} was canceled: {1}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_SETUP_NO_ACCESS_PERMISSION, new MessageInfo("The account {0} does not hold the permission \"{1}\" of {2}.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_WIZARD_CMDLINE_INVALIDNUMBER, new MessageInfo("The command-line option {0} needs a number.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_WIZARD_CMDLINE_MISSING, new MessageInfo("The command-line option {0} is missing its value.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_WIZARD_INVALID_OPTION_COMBINATION, new MessageInfo("The command-line option {0} cannot be used with {1}.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_WIZARD_MISSED_LOGFILE_OPTION, new MessageInfo("A silent run needs the /Log option. {0}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_WIZARD_MISSED_OPTION_COMBINATION, new MessageInfo("The command-line option {0} needs the option {1}.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_WIZARD_MISSED_TYPE_OPTION, new MessageInfo("A silent run needs the /Type option (/Type=Connect or /Type=InstallSQLExpress).", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_WIZARD_SETUP_CANCELED, new MessageInfo("{0} was canceled: {1}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDSM_WIZARD_UNEXPECTED_CONFIG_ARG, new MessageInfo("Unexpected command-line arguments: {0}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDS_ARCHIVE_MSG, new MessageInfo("Database {0} on {1} was backed up to {2}.", MessageBoxButtons.OK, MessageBoxIcon.Information) },
            { MsgNum.IDS_BA_SVC_PERMISSION_ERR, new MessageInfo("The account {0} does not hold the permission \"{1}\" of {2}.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDS_COMMANDED_CANCELED_MSG, new MessageInfo("{0} was canceled.", MessageBoxButtons.OK, MessageBoxIcon.Information) },
            { MsgNum.IDS_COMMANDED_ERR_MSG, new MessageInfo("{0} failed: {1}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDS_COMMANDED_MSG, new MessageInfo("{0} finished.", MessageBoxButtons.OK, MessageBoxIcon.Information) },
            { MsgNum.IDS_CONNECT_SVC_MSG, new MessageInfo("{0} could not connect to the {1} on {2}.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDS_DIR_NOT_FOUND, new MessageInfo("The folder {0} was not found.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDS_MAINTENANCE_ALREADY_RUNNING, new MessageInfo("Maintenance is already running: {0}", MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { MsgNum.IDS_PURGED_HISTORY_ERR, new MessageInfo("Purging database {0} failed: {1}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDS_PURGE_MSG, new MessageInfo("Database {0} on {1} was purged.", MessageBoxButtons.OK, MessageBoxIcon.Information) },
            { MsgNum.IDS_RESTORE_MSG, new MessageInfo("Database {0} on {1} was restored from {2}.", MessageBoxButtons.OK, MessageBoxIcon.Information) },
            { MsgNum.IDS_UNAVAILABLE, new MessageInfo("{0} is not available: the {1} on {2} does not answer.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.IDS_VALIDATE_1010, new MessageInfo("Enter a number from 1 to {0}.", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.ERR_CLASSIFIER_PROCEDURE_NOT_FOUND, new MessageInfo("{0}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.ERR_CLASSIFIER_PROVIDER_NOT_FOUND, new MessageInfo("{0}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.ERR_CLASSIFIER_DB_EXCEPTION, new MessageInfo("{0}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.ERR_CLASSIFIER_BAD_CONNECTION_STRING, new MessageInfo("{0}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.ERR_CLASSIFIER_BAD_DB_READER, new MessageInfo("{0}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { MsgNum.ERR_CLASSIFIER_DATABASE_NOT_FOUND, new MessageInfo("{0}", MessageBoxButtons.OK, MessageBoxIcon.Error) },
        };

        /// <summary>The caption of the message boxes: the program's name.</summary>
        public static string Caption
        {
            // Taken from the running program, so each program of the suite shows its own name.
            get { return Application.ProductName; }
        }

        /// <summary>The message's text with its arguments filled in.</summary>
        public static string GetText(MsgNum msgNum, params object[] args)
        {
            MessageInfo info;
            // A MsgNum with no entry yields its enum name as the text, so it appears in the box
            // rather than failing.
            string text = m_messages.TryGetValue(msgNum, out info) ? info.Text : msgNum.ToString();
            // With no arguments the text is returned unformatted, so its braces stay as written.
            // With any arguments, String.Format needs one per place: CannotSaveFileError given
            // only a file name throws a FormatException for {1}.
            return args != null && args.Length > 0 ? String.Format(text, args) : text;
        }

        /// <summary>The message's format text, with its {0}.. places unfilled.</summary>
        public static string GetFormat(MsgNum msgNum)
        {
            MessageInfo info;
            // Unlike GetText, this never formats, so a caller can format the text later with its
            // own arguments.
            return m_messages.TryGetValue(msgNum, out info) ? info.Text : msgNum.ToString();
        }

        /// <summary>The message's text with its string arguments filled in.</summary>
        public static string GetDescription(MsgNum msgNum, string[] args)
        {
            // A string[] is passed on as the params array itself, not wrapped, so each string
            // fills its own {n}. A null array gives the raw text.
            return GetText(msgNum, args);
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
            // Passes no owner window and hands args on as the same array rather than wrapping it
            // in another.
            return Show(null, msgNum, args);
        }
    }
}
