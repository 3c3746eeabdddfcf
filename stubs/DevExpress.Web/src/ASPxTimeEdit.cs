// Replacement for the DevExpress ASP.NET editors: the time editor, a text input showing the time
// in its edit format and parsing the posted text back.
using System;
using System.Globalization;

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxTimeEdit : ASPxEditBase
    {
        private DateTime m_dateTime = DateTime.Now;

        public EditFormat EditFormat { get; set; }
        public string EditFormatString { get; set; }

        public DateTime DateTime
        {
            get { return m_dateTime; }
            set { m_dateTime = value; }
        }

        private string FormatString
        {
            get { return EditFormat == EditFormat.Custom && !string.IsNullOrEmpty(EditFormatString) ? EditFormatString : "t"; }
        }

        protected override string EditText
        {
            get { return Format(m_dateTime, FormatString); }
        }

        protected override bool SetPostedText(string text)
        {
            DateTime time;
            if (!DateTime.TryParseExact(text, FormatString, CultureInfo.CurrentCulture, DateTimeStyles.None, out time)
                && !DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out time))
                return false;
            bool changed = time != m_dateTime;
            m_dateTime = time;
            return changed;
        }
    }
}
