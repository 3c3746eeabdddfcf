// Stand-in for the label engine's SDK: the named substrings (named data sources) of a label format.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Seagull.BarTender.Print
{
    [Serializable]
    public class SubString
    {
        internal SubString(string name, string value, int serialIncrement)
        {
            Name = name;
            Value = value;
            SerialIncrement = serialIncrement;
        }

        public string Name { get; private set; }
        public string Value { get; set; }

        /// <summary>Added to the number at the end of the value for each serialized label; 0 for a fixed value.</summary>
        internal int SerialIncrement { get; set; }

        /// <summary>The value after the number at its end was stepped by count increments.</summary>
        internal string Serialized(int count)
        {
            string value = Value ?? String.Empty;
            if (SerialIncrement == 0 || count == 0)
                return value;
            int start = value.Length;
            while (start > 0 && Char.IsDigit(value[start - 1]))
                start--;
            string digits = value.Substring(start);
            long number = digits.Length > 0 ? Int64.Parse(digits) : 0;
            number += (long)SerialIncrement * count;
            if (number < 0)
                number = 0;
            return value.Substring(0, start) + number.ToString().PadLeft(digits.Length, '0');
        }
    }

    [Serializable]
    public class SubStrings : IEnumerable<SubString>
    {
        private readonly List<SubString> m_items = new List<SubString>();

        public int Count
        {
            get { return m_items.Count; }
        }

        public SubString this[string name]
        {
            get
            {
                SubString item = Find(name);
                if (item == null)
                    throw new KeyNotFoundException(String.Format("The format has no substring named '{0}'.", name));
                return item;
            }
        }

        internal SubString Find(string name)
        {
            return m_items.Find(s => String.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal void Add(SubString item)
        {
            m_items.Add(item);
        }

        public IEnumerator<SubString> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }
}
