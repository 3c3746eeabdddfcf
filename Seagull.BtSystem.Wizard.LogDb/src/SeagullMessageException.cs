using System;

namespace Seagull.BtSystem.UI
{
    // *************************************************************************
    //
    //  Class:  SeagullMessageException
    //
    //  A numbered message thrown to the host that shows it.
    //
    // *************************************************************************
    public class SeagullMessageException : ApplicationException
    {
        public SeagullMessageException(SeagullMessage.MsgNum msgNum, string[] parameters)
            : base(SeagullMessage.GetDescription(msgNum, parameters))
        {
            MsgNum = msgNum;
            // A null array becomes an empty one, so readers need no null check. The message text
            // was already built from the value as passed.
            Parameters = parameters ?? new string[0];
        }

        public SeagullMessage.MsgNum MsgNum { get; private set; }

        public string[] Parameters { get; private set; }
    }
}
