using System;
using System.Collections.Generic;

namespace Seagull.Framework.Utility
{
    // *************************************************************************
    //
    //  Class:  CommandLineParser
    //
    //  Reads "/Name", "/Name=value" or "/Name:value" arguments ("-" works as
    //  "/" too). Each option is declared by name: "Name:" takes a value,
    //  "Name:B" a true/false value, a bare name is a flag. Anything else is
    //  kept as unexpected.
    //
    // *************************************************************************
    public class CommandLineParser
    {
        private const string cnsValuePostfix = ":";
        private const string cnsBoolPostfix = ":B";

        private readonly StringComparer m_comparer;
        private readonly Dictionary<string, bool> m_takesValue;
        private readonly Dictionary<string, string> m_values;
        private readonly List<string> m_unexpected = new List<string>();

        public CommandLineParser(bool bCaseSensitive, params string[] options)
        {
            m_comparer = bCaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            m_takesValue = new Dictionary<string, bool>(m_comparer);
            m_values = new Dictionary<string, string>(m_comparer);
            foreach (string option in options)
            {
                // "Name:B" and "Name:" are stored alike, so a true/false value is not checked
                // here; the caller reads it as text.
                if (option.EndsWith(cnsBoolPostfix, StringComparison.Ordinal))
                {
                    // Declaring the same name twice keeps the later declaration.
                    m_takesValue[option.Substring(0, option.Length - cnsBoolPostfix.Length)] = true;
                }
                else if (option.EndsWith(cnsValuePostfix, StringComparison.Ordinal))
                {
                    m_takesValue[option.Substring(0, option.Length - cnsValuePostfix.Length)] = true;
                }
                else
                {
                    m_takesValue[option] = false;
                }
            }
        }

        public void Parse(string[] args)
        {
            // Each Parse starts clean, dropping the values and unexpected arguments of earlier
            // calls.
            m_values.Clear();
            m_unexpected.Clear();
            if (args == null)
            {
                return;
            }
            foreach (string arg in args)
            {
                if (string.IsNullOrEmpty(arg))
                {
                    continue;
                }
                if (arg[0] != '/' && arg[0] != '-')
                {
                    m_unexpected.Add(arg);
                    continue;
                }
                string sBody = arg.Substring(1);
                // The first '=' or ':' splits name from value, so "/Db:a=b" gives name "Db" and
                // value "a=b"; quotes around the value are trimmed.
                int i = sBody.IndexOfAny(new char[] { '=', ':' });
                string sName = i < 0 ? sBody : sBody.Substring(0, i);
                string sValue = i < 0 ? null : sBody.Substring(i + 1).Trim('"');
                bool bTakesValue;
                // Unknown names, and flags given a value, go to the unexpected list; names match
                // with the case rule chosen in the constructor.
                if (!m_takesValue.TryGetValue(sName, out bTakesValue) || (!bTakesValue && sValue != null))
                {
                    m_unexpected.Add(arg);
                    continue;
                }
                // A repeated option keeps its last value; a flag, or a value option given without
                // a value, is stored as empty text.
                m_values[sName] = bTakesValue ? (sValue ?? string.Empty) : string.Empty;
            }
        }

        public bool IsAssigned(string sName)
        {
            return m_values.ContainsKey(sName);
        }

        /// <summary>
        /// The option's value, null when it was not given. An option that takes a value and
        /// was given without one throws ArgumentException.
        /// </summary>
        public string this[string sName]
        {
            get
            {
                string sValue;
                if (!m_values.TryGetValue(sName, out sValue))
                {
                    return null;
                }
                bool bTakesValue;
                // Only value options throw on empty; a flag that was given returns empty text.
                if (m_takesValue.TryGetValue(sName, out bTakesValue) && bTakesValue && sValue.Length == 0)
                {
                    throw new ArgumentException(sName);
                }
                return sValue;
            }
        }

        public bool ContainsUnexpected()
        {
            return m_unexpected.Count > 0;
        }

        public string UnexpectedArguments(string sSeparator)
        {
            return string.Join(sSeparator, m_unexpected.ToArray());
        }
    }
}
