// Replacement for the DevExpress criteria: a filter of "Property = value" terms joined by AND,
// parsed from text, turned into a parameterised SQL condition or tested against an object.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
    public class CriteriaOperator
    {
        private static readonly Regex s_term = new Regex(@"^\s*\[?(\w+)\]?\s*=\s*(?:'((?:[^']|'')*)'|(-?\d+)|(\?))\s*$");

        private readonly List<KeyValuePair<string, object>> m_terms = new List<KeyValuePair<string, object>>();

        private CriteriaOperator()
        {
        }

        public IList<KeyValuePair<string, object>> Terms
        {
            get { return m_terms; }
        }

        /// <summary>
        /// Parses terms such as "A = 1 AND B = 'x'"; a "?" takes the next of the parameters.
        /// </summary>
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            CriteriaOperator result = new CriteriaOperator();
            int next = 0;
            foreach (string part in Regex.Split(criteria, @"\s+AND\s+", RegexOptions.IgnoreCase))
            {
                Match match = s_term.Match(part);
                if (!match.Success)
                    throw new ArgumentException("Unsupported criteria: " + part, "criteria");

                object value;
                if (match.Groups[2].Success)
                    value = match.Groups[2].Value.Replace("''", "'");
                else if (match.Groups[3].Success)
                    value = Int32.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
                else
                    value = parameters[next++];
                result.m_terms.Add(new KeyValuePair<string, object>(match.Groups[1].Value, value));
            }
            return result;
        }

        public static CriteriaOperator FromTerm(string property, object value)
        {
            CriteriaOperator result = new CriteriaOperator();
            result.m_terms.Add(new KeyValuePair<string, object>(property, value));
            return result;
        }

        /// <summary>
        /// "col1 = @p0 AND col2 = @p1", adding the parameters to the command; columnOf maps a property to its column.
        /// </summary>
        public string ToSql(IDbCommand command, Converter<string, string> columnOf)
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> term in m_terms)
            {
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + command.Parameters.Count;
                parameter.Value = term.Value ?? DBNull.Value;
                command.Parameters.Add(parameter);
                parts.Add(columnOf(term.Key) + " = " + parameter.ParameterName);
            }
            return String.Join(" AND ", parts.ToArray());
        }

        public override string ToString()
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> term in m_terms)
                parts.Add(term.Key + " = " + (term.Value is string ? "'" + ((string)term.Value).Replace("'", "''") + "'" : Convert.ToString(term.Value, CultureInfo.InvariantCulture)));
            return String.Join(" AND ", parts.ToArray());
        }
    }
}
