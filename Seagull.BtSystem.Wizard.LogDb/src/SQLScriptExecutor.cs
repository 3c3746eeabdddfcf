/*
 * Runs SQL script files through SqlServerHelper, splitting each file into statement blocks with
 * SQLScriptParser and SQLScriptBlock, and reports each block to the shared Logger and
 * ProgressReporter. CountScriptBlocks should be called before RunScript, because
 * PerScriptInitialization sizes the progress bar from its count. RunScript opens or reuses one
 * connection and command, executes each completed enabled block and stops at the first failure. A
 * successful call without bFinishTransaction leaves the connection open, and the next RunScript
 * reuses it, so one transaction can span several scripts. The connection is cleaned up, committing
 * on success, once bFinishTransaction is set or a block fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Wizard.LogDb;
using Seagull.BtSystem.Wizard.LogDb.Common;

namespace Seagull.BtSystem.Wizard.LogDb
{
    class SQLScriptExecutor
    {
        public string ConnectionString
        {
            get => m_sConnection;
            set => m_sConnection = value;
        }
        public Dictionary<string, string> Replacements
        {
            get => m_replacements;
            set => m_replacements = value;
        }
        public bool SchemaOnly
        {
            get => m_bSchemaOnly;
            set => m_bSchemaOnly = value;
        }
        /// <summary>
        /// Command timeout applied in PrepareConnection; zero or a negative value leaves the
        /// command's own timeout in place.
        /// </summary>
        public int TimeoutSecs { get; set; }

        /// <summary>
        /// Returns false when a connection cannot be prepared, when a block fails, or when reading
        /// throws. For a creation script the first connection is opened without a transaction, and
        /// bStartTransaction applies only to the connection opened after the block reports a
        /// database selection.
        /// </summary>
        public bool RunScript(string sScriptFile, bool bIsCreationScript, bool bStartTransaction, bool bFinishTransaction)
        {
            ProgressReporter progress = ProgressReporter.Instance;
            Logger log = Logger.Instance;
            bool bSuccess = true;

            try {
                bool bDatabaseInitialized = false;

                try {
                    if (!PerScriptInitialization(bIsCreationScript ? false : bStartTransaction)) return false;

                    // Open file and read lines
                    using (FileStream fs = File.OpenRead(sScriptFile))
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        String line;

                        while ((line = sr.ReadLine()) != null)
                        {
                            // Try to handle line
                            m_parser.ParseLine(line, m_block);

                            // Happens at most once per creation script: the first connection is
                            // cleaned up without commit, and a new one is prepared that honours
                            // bStartTransaction.
                            if (bIsCreationScript && !bDatabaseInitialized && m_block.HasSelectDatabase)
                            {
                                // We have already executed the USE [DatabaseName] command,
                                // so now we must capture the statement [DatabaseName] and
                                // prepare a new connection
                                bDatabaseInitialized = true;
                                log.Verbose(LogStrings.IDS_DATABASE_SCHEMA_CREATED);

                                // Replace current connection to take the new initial catalog into account:
                                CleanupConnection(false);
                                if (!PrepareConnection(bStartTransaction)) return false;
                            }
                            // Finish statement when go found
                            if (m_block.Complete)
                            {
                                // Add information to progress bar
                                int nInc = m_block.Enabled ? 1 : 0;
                                if (!String.IsNullOrEmpty(m_block.MessageID)) {
                                    // Do not log IDS_CREATESQL_PHYSICAL_FILE if SchemaOnly is true
                                    if (m_block.MessageID == "IDS_CREATESQL_PHYSICAL_FILE")
                                    {
                                        // With SchemaOnly set, this message is neither logged nor
                                        // counted toward progress, even when the block is enabled.
                                        if (!m_bSchemaOnly)
                                        {
                                            log.Info(m_block.GetMessage());
                                            progress.IncreaseProgressBy(nInc, m_block.GetMessage());
                                        }
                                    } else
                                    {
                                        log.Info(m_block.GetMessage());
                                        progress.IncreaseProgressBy(nInc, m_block.GetMessage());
                                    }
                                }
                                else progress.IncreaseProgressBy(nInc, null);

                                // Run script
                                if (!m_block.Enabled)
                                {
                                    // Discards the disabled block's text so the following lines
                                    // start a fresh block.
                                    m_block.Reset();
                                    continue;
                                } 
                                m_command.CommandText = m_block.ToString();
                                bSuccess = SqlServerHelper.ExecuteDBCommand(m_command, m_block.StartLine, m_block.EndLine);
                                m_block.Reset();
                                
                                if (!bSuccess) {
                                    // For the creation script only:
                                    if (bIsCreationScript && !bDatabaseInitialized)
                                    {
                                        log.Verbose(new string('=', 80));
                                        log.Verbose(LogStrings.IDS_DATABASE_SCHEMA_NOT_CREATED);
                                    }

                                    // Returning false here makes the finally block call
                                    // CleanupConnection with bCommit false, so the work is not
                                    // committed.
                                    return bSuccess;
                                }
                            }
                        }
                        sr.Close();
                        fs.Close();

                        // Add remaining script to database
                        m_command.CommandText = m_block.ToString();
                        if (!String.IsNullOrEmpty(m_command.CommandText)) bSuccess = SqlServerHelper.ExecuteDBCommand(m_command, m_block.StartLine, m_block.EndLine);

                        // Show last message and increase progress bar by 1
                        if (!String.IsNullOrEmpty(m_block.MessageID)) {
                            log.Info(m_block.GetMessage());
                            progress.IncreaseProgressBy(1, m_block.GetMessage());
                        } else
                            progress.IncreaseProgressBy(1, null);
                    }
                }
                catch (Exception e)
                {
                    // Any exception thrown while opening or reading the file or running a block
                    // ends the script as failed, and the finally block then cleans up without
                    // committing.
                    string error = String.Format(BtStrings.IDS_ERROR_MESSAGE, e.Message);
                    log.Error(error);
                    progress.IncreaseProgressBy(1, error);
                    bSuccess = false;
                }
            } finally
            {
                // A successful call without bFinishTransaction keeps the connection and command
                // for the next RunScript. Otherwise they are cleaned up, committing only when
                // bSuccess is true.
                if (bFinishTransaction || !bSuccess) 
                    CleanupConnection(bSuccess);
            }

            return bSuccess;
        }

        /// <summary>
        /// Handed by reference to the block at the start of each script, so replacements must be in
        /// place before RunScript.
        /// </summary>
        private Dictionary<string, string> m_replacements = new Dictionary<string, string>();
        private readonly SQLScriptParser m_parser = new SQLScriptParser();
        private readonly SQLScriptBlock m_block = new SQLScriptBlock();
        private string m_sConnection = String.Empty;
        private System.Data.Common.DbConnection m_connection;
        private System.Data.Common.DbCommand m_command;
        /// <summary>
        /// Grows with every CountScriptBlocks call and is not cleared by RunScript, so counts from
        /// several scripts add up.
        /// </summary>
        private int m_scriptBlocks;
        private bool m_bSchemaOnly;

        /// <summary>
        /// Counts enabled complete blocks, plus one for a non-empty remainder at end of file.
        /// Errors are swallowed, and the block is reset afterwards in every case so RunScript
        /// starts clean.
        /// </summary>
        public void CountScriptBlocks(string sScriptFile)
        {
            try
            {
                m_block.Reset();

                // Open file and read lines
                using (FileStream fs = File.OpenRead(sScriptFile))
                using (StreamReader sr = new StreamReader(fs))
                {
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        //Try to handle line
                        m_parser.ParseLine(line, m_block);
                        if (m_block.Enabled && m_block.Complete)
                        {
                            m_scriptBlocks++;
                            m_block.Reset();
                        }
                    }
                    sr.Close();
                    fs.Close();

                    if (!String.IsNullOrEmpty(m_block.ToString()))
                    {
                        m_scriptBlocks++;
                    }
                }
            }
            catch
            {
                // Ignore, this is just for counting
            }
            finally
            {
                m_block.Reset();
            }
        }

        void Reset()
        {
            m_scriptBlocks = 0;
        }

        bool PerScriptInitialization(bool bTransactional)
        {
            ProgressReporter progress = ProgressReporter.Instance;
            // For example, 50 counted blocks give a maximum of 60, and the cast truncates, so 7
            // blocks give 8.
            progress.MaximumProgress = (int)(m_scriptBlocks * 1.2);

            m_block.Reset();
            // Replacements are reapplied for each script, so a newly assigned dictionary takes
            // effect at the next RunScript.
            m_block.Replacements = m_replacements;
            m_parser.Reset();

            return PrepareConnection(bTransactional);
        }

        /// <summary>
        /// Returns true without doing anything when a connection and command already exist, which
        /// is how one connection carries over between RunScript calls.
        /// </summary>
        bool PrepareConnection(bool bTransactional)
        {
            // Already inititalized?
            if (m_connection != null && m_command != null) return true;

            // The helper returns the connection and fills m_command through the out parameter, and
            // success requires both to be non-null.
            m_connection = SqlServerHelper.PrepareConnection(m_sConnection, bTransactional, out m_command);
            if (m_command != null && TimeoutSecs > 0)
                m_command.CommandTimeout = TimeoutSecs;
            return (m_connection != null && m_command != null);
        }

        /// <summary>
        /// Hands both objects and the commit flag to SqlServerHelper, then clears the fields so the
        /// next PrepareConnection builds a fresh connection.
        /// </summary>
        void CleanupConnection(bool bCommit)
        {
            SqlServerHelper.CleanupConnection(m_connection, m_command, bCommit);
            m_connection = null;
            m_command = null;
        }
    }
}
