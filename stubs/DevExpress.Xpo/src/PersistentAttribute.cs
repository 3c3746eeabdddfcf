// Replacement for the XPO mapping attribute: the table (or a parenthesised SELECT) a class is read
// from, or the column a property is read from.
using System;

namespace DevExpress.Xpo
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class PersistentAttribute : Attribute
    {
        private readonly string m_mapTo;

        public PersistentAttribute(string mapTo)
        {
            m_mapTo = mapTo;
        }

        public string MapTo
        {
            get { return m_mapTo; }
        }
    }

    /// <summary>
    /// Marks the key property of a persistent class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class KeyAttribute : Attribute
    {
    }
}
