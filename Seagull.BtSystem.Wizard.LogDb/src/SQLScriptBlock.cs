using System.Collections.Generic;
using System.Text;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  SQLScriptBlock
    //
    //  The statements of a script up to its next GO, with the tokens
    //  ($(dbname) ...) replaced; the lines it spans, whether it selects a
    //  database (USE), and its progress message.
    //
    // *************************************************************************
    internal class SQLScriptBlock
    {
        public const string CreatePhysicalFileMessageID = "IDS_CREATESQL_PHYSICAL_FILE";
        private readonly StringBuilder m_text = new StringBuilder();

        public SQLScriptBlock()
        {
            Replacements = new Dictionary<string, string>();
            Reset();
        }

        public Dictionary<string, string> Replacements { get; set; }
        public bool HasSelectDatabase { get; set; }
        public bool Complete { get; set; }
        public bool Enabled { get; set; }
        public string MessageID { get; set; }
        public string DatabaseName { get; set; }
        public int StartLine { get; set; }
        public int EndLine { get; set; }

        public void Reset()
        {
            m_text.Length = 0;
            HasSelectDatabase = false;
            Complete = false;
            Enabled = true;
            MessageID = null;
            DatabaseName = null;
            StartLine = 0;
            EndLine = 0;
        }

        public void AppendLine(string sLine, int nLine)
        {
            if (StartLine == 0)
            {
                StartLine = nLine;
            }
            EndLine = nLine;
            m_text.Append(sLine).Append("\r\n");
        }

        /// <summary>
        /// Replaces every token the script uses ($(dbname), $(instanceName), $(schemaOnly)).
        /// </summary>
        public string ApplyReplacements(string sLine)
        {
            if (Replacements == null)
            {
                return sLine;
            }
            foreach (KeyValuePair<string, string> token in Replacements)
            {
                sLine = sLine.Replace(token.Key, token.Value ?? string.Empty);
            }
            return sLine;
        }

        public string GetMessage()
        {
            if (MessageID == CreatePhysicalFileMessageID)
            {
                return string.Format("Creating the database files of {0}...", DatabaseName);
            }
            return MessageID;
        }

        /// <summary>
        /// The block's SQL; empty when it holds only blanks.
        /// </summary>
        public override string ToString()
        {
            string sText = m_text.ToString();
            return sText.Trim().Length == 0 ? string.Empty : sText;
        }
    }
}
