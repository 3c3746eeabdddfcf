/*
 * Supplies the data service's exception type, whose application name for event log messages is the
 * data service name, and a helper that builds an error-severity PmtMessage from a text and message
 * number, stamped with that same name and the local machine name.
 */
using System;

using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.Diagnostics;

namespace Seagull.BtSystem.Server
{
	/// <summary>
	/// The constructor passes its arguments straight to BtSystemException, so only the reported
	/// application name differs.
	/// </summary>
	internal class ServiceException : BtSystemException
	{
		public ServiceException(string message, MsgNum number)
			: base(message, number)
		{
		}

        /// <summary>
        /// Application name for eventlog messages, etc.
        /// </summary>
        protected override string AppName
        {
            get { return BtStrings.IDS_DATASERVICE_NAME; }
        }
	}

	internal class Support
	{
		public static PmtMessage CreateError(string message, MsgNum number)
		{
			PmtMessage pmtMessage = new PmtMessage();
			pmtMessage.Application = BtStrings.IDS_DATASERVICE_NAME;
			pmtMessage.Id = (int)number;
			pmtMessage.Server = Seagull.BtSystem.Support.Utils.LocalMachineName;
			pmtMessage.Severity = "Error";
			pmtMessage.Text = message;
			pmtMessage.Type = DataServiceTrace.CategoryBtSystemService;
			pmtMessage.MessageResponse = BtStrings.IDS_OK;

			return pmtMessage;
		}
	}
}
