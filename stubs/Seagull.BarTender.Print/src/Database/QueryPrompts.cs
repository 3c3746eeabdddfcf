// Stand-in for the label engine's SDK: the database connections of a label format and the query
// prompts that fill their queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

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
        private string m_validationXml;

        internal QueryPrompts()
        {
            ValidationXML = String.Empty;
        }

        /// <summary>The XML that describes the query prompts' validation, as the format file holds it,
        /// with each query prompt's current value as the Value of the QueryPrompt elements naming it.</summary>
        public string ValidationXML
        {
            get { return WithCurrentValues(m_validationXml); }
            set { m_validationXml = value; }
        }

        private string WithCurrentValues(string validationXml)
        {
            if (String.IsNullOrEmpty(validationXml) || m_items.Count == 0)
                return validationXml;
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            try
            {
                document.LoadXml(validationXml);
            }
            catch (XmlException)
            {
                return validationXml;
            }
            foreach (XmlElement element in document.SelectNodes("//QueryPrompt[@Name]"))
            {
                QueryPrompt item = Find(element.GetAttribute("Name"));
                if (item != null)
                    element.SetAttribute("Value", item.Value ?? String.Empty);
            }
            return document.OuterXml;
        }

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
