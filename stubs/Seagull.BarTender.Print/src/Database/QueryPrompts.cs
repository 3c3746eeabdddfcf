// Stand-in for the label engine's SDK: the database connections of a label format and the query
// prompts that fill their queries.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Seagull.BarTender.Print.Database
{
    [Serializable]
    public class QueryPrompt
    {
        internal QueryPrompt(string name, string value, string defaultReply)
        {
            Name = name;
            Value = value;
            DefaultReply = defaultReply;
        }

        public string Name { get; private set; }
        public string Value { get; set; }
        public string DefaultReply { get; set; }
    }

    [Serializable]
    public class QueryPrompts : IEnumerable<QueryPrompt>
    {
        private readonly List<QueryPrompt> m_items = new List<QueryPrompt>();

        internal QueryPrompts()
        {
            ValidationXML = String.Empty;
        }

        /// <summary>The XML that describes the query prompts' validation, as the format file holds it.</summary>
        public string ValidationXML { get; set; }

        public int Count
        {
            get { return m_items.Count; }
        }

        public QueryPrompt this[string name]
        {
            get
            {
                QueryPrompt item = Find(name);
                if (item == null)
                    throw new KeyNotFoundException(String.Format("The format has no query prompt named '{0}'.", name));
                return item;
            }
        }

        internal QueryPrompt Find(string name)
        {
            return m_items.Find(p => String.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal void Add(QueryPrompt item)
        {
            m_items.Add(item);
        }

        public IEnumerator<QueryPrompt> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }

    [Serializable]
    public class DatabaseConnections
    {
        private readonly QueryPrompts m_queryPrompts = new QueryPrompts();

        internal DatabaseConnections()
        {
        }

        public QueryPrompts QueryPrompts
        {
            get { return m_queryPrompts; }
        }
    }
}
