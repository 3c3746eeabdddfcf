using System;
using System.Threading;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// One XML script request on an engine: the script, its result, and whether the engine has
    /// finished with it (a wait handle is set when Completed is).
    /// </summary>
    public class BtRequest
    {
        private readonly string m_xml;
        private readonly Guid m_guid;
        private readonly BtRequestResult m_result = new BtRequestResult();
        private readonly ManualResetEvent m_completedEvent = new ManualResetEvent(false);
        private volatile bool m_completed;

        public BtRequest(string xml, Guid guid)
        {
            m_xml = xml;
            m_guid = guid;
        }

        public string Xml { get { return m_xml; } }
        public Guid Guid { get { return m_guid; } }
        public BtRequestResult Result { get { return m_result; } }
        public WaitHandle CompletedHandle { get { return m_completedEvent; } }

        public bool Completed
        {
            get { return m_completed; }
            set
            {
                m_completed = value;
                if (value)
                    m_completedEvent.Set();
                else
                    m_completedEvent.Reset();
            }
        }
    }
}
