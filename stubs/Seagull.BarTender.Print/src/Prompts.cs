// Stand-in for the label engine's SDK: the data-entry prompts of a label format. A prompt may
// feed a named substring; setting the prompt sets that substring too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Seagull.BarTender.Print
{
    [Serializable]
    public class Prompt
    {
        internal Prompt(string name, string value, string subStringName)
        {
            Name = name;
            Value = value;
            SubStringName = subStringName;
        }

        public string Name { get; private set; }
        public string Value { get; set; }

        /// <summary>The substring the prompt's value goes into, or null.</summary>
        internal string SubStringName { get; private set; }
    }

    [Serializable]
    public class Prompts : IEnumerable<Prompt>
    {
        private readonly List<Prompt> m_items = new List<Prompt>();
        private readonly LabelFormat m_format;
        private string m_layoutXml;

        internal Prompts(LabelFormat format)
        {
            m_format = format;
            LayoutXML = String.Empty;
        }

        /// <summary>The XML that lays out the prompt dialog, as the format file holds it, with the
        /// prompts' current values as the VALUE of the objects that name them.</summary>
        public string LayoutXML
        {
            get { return WithCurrentValues(m_layoutXml); }
            set { m_layoutXml = value; }
        }

        private string WithCurrentValues(string layoutXml)
        {
            if (String.IsNullOrEmpty(layoutXml) || m_items.Count == 0)
                return layoutXml;
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            try
            {
                document.LoadXml(layoutXml);
            }
            catch (XmlException)
            {
                return layoutXml;
            }
            foreach (XmlElement name in document.SelectNodes("//NAME"))
            {
                Prompt prompt = m_items.Find(p => String.Equals(p.Name, name.InnerText, StringComparison.OrdinalIgnoreCase));
                if (prompt == null)
                    continue;
                XmlElement value = name.ParentNode["VALUE"] ?? (XmlElement)name.ParentNode.AppendChild(document.CreateElement("VALUE"));
                value.InnerText = prompt.Value ?? String.Empty;
            }
            return document.OuterXml;
        }

        public int Count
        {
            get { return m_items.Count; }
        }

        public Prompt this[string name]
        {
            get
            {
                Prompt item = m_items.Find(p => String.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                if (item == null)
                    throw new KeyNotFoundException(String.Format("The format has no prompt named '{0}'.", name));
                return item;
            }
        }

        /// <summary>Sets a prompt's value and marks the format modified.</summary>
        public void SetPrompt(string name, string value)
        {
            this[name].Value = value;
            m_format.IsModified = true;
        }

        internal void Add(Prompt item)
        {
            m_items.Add(item);
        }

        public IEnumerator<Prompt> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }
}
