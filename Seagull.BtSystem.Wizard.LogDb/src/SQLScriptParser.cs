using System;
using System.Text.RegularExpressions;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  SQLScriptParser
    //
    //  Adds a script's lines to the current block: a line "GO" completes a
    //  non-empty block, "USE [db]" marks it as selecting a database, and a
    //  CREATE DATABASE block is skipped when only the schema is created.
    //
    // *************************************************************************
    internal class SQLScriptParser
    {
        /// <summary>
        /// Only a line holding nothing but GO, with an optional semicolon and blanks, ends a block.
        /// "GO" inside other text does not.
        /// </summary>
        private static readonly Regex s_go = new Regex(@"^\s*GO\s*;?\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex s_use = new Regex(@"^\s*USE\s+\[?([^\]\s;]+)\]?", RegexOptions.IgnoreCase);
        private static readonly Regex s_createDatabase = new Regex(@"^\s*CREATE\s+DATABASE\s+\[?([^\]\s;]+)\]?", RegexOptions.IgnoreCase);
        private const string cnsSchemaOnlyToken = "$(schemaOnly)";
        /// <summary>
        /// Counts lines across calls, so block line numbers are numbered from the start of the
        /// script. Reset starts a new script at 1.
        /// </summary>
        private int m_nLine;

        public void Reset()
        {
            m_nLine = 0;
        }

        public void ParseLine(string sLine, SQLScriptBlock block)
        {
            m_nLine++;
            // GO is matched before replacements are applied, so no replacement can create or hide
            // a separator. A GO with nothing before it completes nothing, so repeated GO lines
            // make no empty blocks.
            if (s_go.IsMatch(sLine))
            {
                if (block.ToString().Length > 0)
                {
                    block.Complete = true;
                    block.EndLine = m_nLine;
                }
                return;
            }

            string sText = block.ApplyReplacements(sLine);
            // Blank lines before a block's first text are dropped, so a block starts on its first
            // non-blank line. Blank lines inside a block are kept.
            if (block.ToString().Length == 0 && sText.Trim().Length == 0)
            {
                return;
            }
            block.AppendLine(sText, m_nLine);

            // Matched on the replaced text, so a token in a USE line yields the substituted name.
            // Example: "USE [BtSystem]" gives DatabaseName "BtSystem".
            Match match = s_use.Match(sText);
            if (match.Success)
            {
                block.HasSelectDatabase = true;
                block.DatabaseName = match.Groups[1].Value;
            }

            // A CREATE DATABASE later in the same block overrides the name taken from USE.
            match = s_createDatabase.Match(sText);
            if (match.Success)
            {
                string sSchemaOnly;
                block.MessageID = SQLScriptBlock.CreatePhysicalFileMessageID;
                block.DatabaseName = match.Groups[1].Value;
                // Only the value "true", in any case, disables the block. A missing token or any
                // other value keeps it.
                if (block.Replacements != null && block.Replacements.TryGetValue(cnsSchemaOnlyToken, out sSchemaOnly) &&
                    string.Equals(sSchemaOnly, "true", StringComparison.OrdinalIgnoreCase))
                {
                    block.Enabled = false;
                }
            }
        }
    }
}
