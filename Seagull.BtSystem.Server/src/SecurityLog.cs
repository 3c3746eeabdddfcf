using System;
using System.Collections;
using System.Collections.Generic;

using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.Interface;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// This class is reached across a remoting boundary. It only queues the event; the database
    /// write happens later on a job thread, so the caller never waits on it.
    /// </summary>
    public class SecurityLog : System.MarshalByRefObject, ISecurityLog
    {
        private JobThreadManager m_jobThreadManager;

        public SecurityLog(JobThreadManager jobThreadManager)
        {
            m_jobThreadManager = jobThreadManager;
        }

        /// <summary>
        /// Queue the command.
        /// </summary>
        public void LogSecurityEvent(SecurityEvent securityEvent,        // Required, specifies the event that took place.
                                     int action,                         // Required, specifies the action that was attempted.
                                     int application,                    // Required, specifies the method or component that attempted the action.   
                                     string user,                        // Required, specifies the user that attempted the action.
                                     bool overridePrompt,                // Required, specifies if the Override prompt was issued.
                                     bool signaturePrompt,               // Required, specifies if a digital signature prompt was issued.
                                     string promptUser,                  // Required, specifies the user that either entered credentials for the login override, or signed the document.
                                     object data)                        // Optional, specifies data of action that was attempted. Typically all associated script files.
        {
            // The item is queued while a connection scope is held open around the queuing.
            using (EntityFactory.CreateConnection(false))
            {
                try
                {
                    // EventDateTime is not set here. It keeps the value taken when this object was
                    // constructed, which is the moment the call arrived.
                    LogSecurityEventWorkItem workItem = new LogSecurityEventWorkItem();
                    workItem.SecurityEvent = securityEvent;
                    workItem.Action        = action;
                    workItem.Application  = application;
                    workItem.User          = user;
                    workItem.OverridePrompt = overridePrompt;
                    workItem.SignaturePrompt = signaturePrompt;
                    workItem.PromptUser    = promptUser;
                    m_jobThreadManager.QueueUserWorkItem(workItem);
                }
                catch(Exception ex)
                {
                    // Any failure to queue is swallowed, so a logging failure never fails the
                    // caller's action. The trace call does not use the database because the
                    // database path is what just failed.
                    DataServiceTrace.TraceErrorNoDb(MsgNum.MSG_CANNOT_LOG_SECURITY_EVENT, BtStrings.IDS_CANNOT_LOG_SECURITY_EVENT, ex);
                }
            }
        }
    }
}
