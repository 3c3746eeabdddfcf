using System;

namespace Seagull.Framework.Controls
{
    /// <summary>A combo box entry: the text shown and the value it stands for.</summary>
    public class ComboBoxItem<T>
    {
        private readonly string m_text;
        private readonly T m_itemValue;

        public ComboBoxItem(string text, T itemValue)
        {
            m_text = text;
            m_itemValue = itemValue;
        }

        public T ItemValue
        {
            get { return m_itemValue; }
        }

        public override string ToString()
        {
            return m_text;
        }
    }
}
