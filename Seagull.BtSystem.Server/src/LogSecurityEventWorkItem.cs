/*
 * Carries one security event as a queued work item and, when run, writes it as a single
 * security-event row inside a database transaction. The caller fills the properties before
 * queuing. Execute reads them back from the state object it receives, resolves the user names,
 * event label and server to database IDs through shared caches, then saves and commits. DataSize
 * estimates the payload from the two user-name strings and two integers.
 */
using System;
using Seagull.BtSystem;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.BtStringResources;

namespace Seagull.BtSystem.Server
{
    [Serializable]
    internal class LogSecurityEventWorkItem : BaseUserWorkItem
    {
        //----- Private constants.
        private class PromptTypes
        {
            public const string None = "NONE";
            public const string LoginOverride = "OVRR";
            public const string DigitalSignature = "DSIG";
        }

        //----- Member variables.
        SecurityEvent m_securityEvent;
        int m_action;
        int m_application;
        string m_user;
        bool m_overridePrompt;
        bool m_signaturePrompt;
        string m_promptUser;
        /// <summary>
        /// Defaults to local time when the item is constructed, so the logged time is when the
        /// event was queued, not when Execute runs, unless EventDateTime is set.
        /// </summary>
        private DateTime m_dateTime = DateTime.Now;

        //----- Public properties.
        public SecurityEvent SecurityEvent
        {
            set{m_securityEvent = value;}
            get{return m_securityEvent;}
        }
        
        public int Action
        {
            set{m_action = value;}
            get{return m_action;}
        }
        
        public int Application
        {
            set{m_application = value;}
            get{return m_application;}
        }
        
        public string User
        {
            set{m_user = value;}
            get{return m_user;}
        }
        
        public bool OverridePrompt
        {
            set{m_overridePrompt = value;}
            get{return m_overridePrompt;}
        }
        
        public bool SignaturePrompt
        {
            set{m_signaturePrompt = value;}
            get{return m_signaturePrompt;}
        }
        
        public string PromptUser
        {
            set{m_promptUser = value;}
            get{return m_promptUser;}
        }

        public DateTime EventDateTime
        {
            set { m_dateTime = value; }
            get { return m_dateTime; }
        }
        
        //----- Protected overrides.
        protected override bool Execute(object stateInfo)
        {
            LogSecurityEventWorkItem commandArgs;
            // Every value below comes from stateInfo, not from this instance's fields. Anything
            // that is not a LogSecurityEventWorkItem becomes null here.
            commandArgs = stateInfo as LogSecurityEventWorkItem;
            // A missing or wrong-typed state object stops retrying, logs the error and reports
            // failure by returning false.
            if (commandArgs == null)
            {
                CancelRetryMode ();
                LogErrorMessage ("NULL command arguments");
				return false;
            }

            using (EntityConnection connection = EntityFactory.CreateConnection(true))
            {
                connection.Open();
                // The insert and its ID lookups share one transaction, and the commit below is
                // reached only if every lookup and Save succeed.
                connection.BeginTransaction();

                //------ Log the event.
                ScSecurityEventsEntity scSecurityEvent;
                scSecurityEvent = EntityFactory.CreateEntity<ScSecurityEventsEntity>(connection);
                scSecurityEvent.EventDateTime = commandArgs.EventDateTime.Ticks;
                // Both local and UTC ticks are stored, so the row can be read in either frame.
                scSecurityEvent.EventUTC = commandArgs.EventDateTime.ToUniversalTime().Ticks;
                scSecurityEvent.Application = commandArgs.Application;
                scSecurityEvent.Permission = commandArgs.Action;
                UsersCache usersCache = UsersCache.Instance;
                scSecurityEvent.UserID = usersCache.FindId(commandArgs.User, connection);
                if (commandArgs.OverridePrompt || commandArgs.SignaturePrompt)
                {
                    // Int32.MinValue means no prompt user. If the value is still that after the
                    // lookup, neither prompt ID column is set.
                    int promptUserId = Int32.MinValue;
                    // For a cancelled event the lookup is skipped and the value becomes
                    // Int32.MinValue + 1 (-2147483647). That passes the check below and is written
                    // as the prompt ID in place of a real user ID.
                    if (commandArgs.SecurityEvent == SecurityEvent.Cancelled)
                    {
                        // No need to search for the user if the event was cancelled.
                        promptUserId++;
                    }
                    else
                    {
                        promptUserId = usersCache.FindId(commandArgs.PromptUser, connection);
                    }
                    if (promptUserId != Int32.MinValue)
                    {
                        // When both prompt flags are true, only LoginOverrideID receives the ID.
                        if (commandArgs.OverridePrompt)
                            scSecurityEvent.LoginOverrideID = promptUserId;
                        else
                            scSecurityEvent.DigitalSignatureID = promptUserId;
                    }
                }

                string eventStr;
                // Unknown event values fall back to the Denied text.
                switch (commandArgs.SecurityEvent)
                {
                    case SecurityEvent.Allowed: 
                        eventStr = BtStrings.IDS_ALLOWED; 
                        break;
                    case SecurityEvent.Denied:
                        eventStr = BtStrings.IDS_DENIED;
                        break;
                    case SecurityEvent.Failed:
                        eventStr = BtStrings.IDS_ATTEMPT_FAILED;
                        break;
                    case SecurityEvent.Cancelled:
                        eventStr = BtStrings.IDS_CANCELLED;
                        break;
                    default:
                        eventStr = BtStrings.IDS_DENIED;
                        break;
                }
                StringResourceCache stringsCache = StringResourceCache.Instance;
                // The event type is stored as the ID of that string under ActionDisplay, not as
                // the enum value.
                scSecurityEvent.EventTypeID = stringsCache.FindId(EResourceCategories.ActionDisplay, eventStr, connection);
                scSecurityEvent.ServerID = ServerInfo.GetId(true, connection);
                scSecurityEvent.Save();

                // If anything above throws, this commit is skipped and the exception propagates
                // out of Execute.
                connection.CommitTransaction();
            }

            return true;
        }

        public override string MessagePrefix
        {
            get { return BtStrings.IDS_CANNOT_LOG_SECURITY_EVENT + ": "; }
        }

        public override int DataSize
        {
            get
            {
                // This counts the UTF-16 bytes of both user names plus 8 bytes for two Int32
                // values. For example, User "ana" and a null PromptUser give 6 + 0 + 8 = 14.
                return (SizeOfString(m_user) +
                        SizeOfString(m_promptUser) +
                        sizeof(Int32) +
                        sizeof(Int32));
            }
        }

        private int SizeOfString(string s)
        {
            // A null string counts as zero bytes rather than throwing.
            if (s == null)
                return 0;
            return s.Length * sizeof(Char);
        }
    }
}
