using System;

namespace Seagull.BtSystem.Support
{
    /// <summary>
    /// An error of the system's programs with its message number; AppName names the program in
    /// the message.
    /// </summary>
    [Serializable]
    public class BtSystemException : Exception
    {
        private readonly MsgNum m_number;

        public BtSystemException(string message, MsgNum number)
            : base(message)
        {
            m_number = number;
        }

        public MsgNum Number { get { return m_number; } }

        protected virtual string AppName
        {
            get { return AppDomain.CurrentDomain.FriendlyName; }
        }

        public override string ToString()
        {
            return AppName + " (" + (int)m_number + "): " + base.ToString();
        }
    }
}
