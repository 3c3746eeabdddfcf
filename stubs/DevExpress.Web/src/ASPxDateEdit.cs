// Replacement for the DevExpress ASP.NET editors: the date editor, a text input showing the date
// in its edit format and parsing the posted text back.
using System;
using System.Globalization;

namespace DevExpress.Web.ASPxEditors
{
    public class CalendarProperties
    {
        public bool ShowTodayButton { get; set; }
        public bool ShowClearButton { get; set; }
        public bool HighlightWeekends { get; set; }
        public bool HighlightToday { get; set; }
        public bool ShowWeekNumbers { get; set; }
    }

    public class ASPxDateEdit : ASPxEditBase
    {
        private CalendarProperties m_calendarProperties = new CalendarProperties();
        private DateTime m_date = DateTime.Today;
        private DateTime m_minDate = DateTime.MinValue;
        private DateTime m_maxDate = DateTime.MaxValue;

        /// <summary>
        /// Only stored: an empty posted text fails to parse and keeps the old date, whereas
        /// DevExpress clears the value when nulls are allowed.
        /// </summary>
        public bool AllowNull { get; set; }
        public EditFormat EditFormat { get; set; }
        public string EditFormatString { get; set; }

        public CalendarProperties CalendarProperties
        {
            get { return m_calendarProperties; }
        }

        public DateTime Date
        {
            get { return m_date; }
            set { m_date = value; }
        }

        public DateTime MinDate
        {
            get { return m_minDate; }
            set { m_minDate = value; }
        }

        public DateTime MaxDate
        {
            get { return m_maxDate; }
            set { m_maxDate = value; }
        }

        private string FormatString
        {
            get { return EditFormat == EditFormat.Custom ? EditFormatString : (EditFormat == EditFormat.Time ? "t" : (EditFormat == EditFormat.DateTime ? "g" : "d")); }
        }

        protected override string EditText
        {
            get { return Format(m_date, FormatString); }
        }

        protected override bool SetPostedText(string text)
        {
            DateTime date;
            if (!DateTime.TryParseExact(text, FormatString, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                && !DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                return false;
            if (date < m_minDate) date = m_minDate;
            if (date > m_maxDate) date = m_maxDate;
            bool changed = date != m_date;
            m_date = date;
            return changed;
        }
    }
}
