// Stand-in for the label engine's SDK: the messages an engine operation reports.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Seagull.BarTender.Print
{
    public enum MessageSeverity
    {
        Information,
        Warning,
        Error
    }

    [Serializable]
    public class Message
    {
        public Message(string text, int id, MessageSeverity severity, string category)
        {
            Text = text;
            ID = id;
            Severity = severity;
            Category = category;
        }

        public string Text { get; private set; }
        public int ID { get; private set; }
        public MessageSeverity Severity { get; private set; }
        public string Category { get; private set; }

        public override string ToString()
        {
            return Severity + ": " + Text;
        }
    }

    [Serializable]
    public class Messages : IEnumerable<Message>
    {
        private readonly List<Message> m_messages = new List<Message>();

        public Messages()
        {
        }

        public int Count
        {
            get { return m_messages.Count; }
        }

        public Message this[int index]
        {
            get { return m_messages[index]; }
        }

        public void Add(Message message)
        {
            m_messages.Add(message);
        }

        internal bool HasErrors
        {
            get { return m_messages.Exists(m => m.Severity == MessageSeverity.Error); }
        }

        public IEnumerator<Message> GetEnumerator()
        {
            return m_messages.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_messages.GetEnumerator();
        }
    }
}
