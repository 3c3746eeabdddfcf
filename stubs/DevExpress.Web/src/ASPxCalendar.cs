// Replacement for the DevExpress ASP.NET editors: the calendar, a text input holding the selected
// date in the invariant short date form (MM/dd/yyyy), which is what the calendar posts.
using System;
using System.Globalization;

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxCalendar : ASPxEditBase
    {
        /// <summary>
        /// The styles and display flags are only stored here; nothing draws the calendar grid that
        /// DevExpress renders with them.
        /// </summary>
        private EditorStyle m_dayStyle = new EditorStyle();
        private EditorStyle m_weekNumberStyle = new EditorStyle();
        private Paddings m_monthGridPaddings = new Paddings();
        private DateTime m_selectedDate = DateTime.Today;
        private DateTime m_minDate = DateTime.MinValue;
        private DateTime m_maxDate = DateTime.MaxValue;

        public EditorStyle DayStyle
        {
            get { return m_dayStyle; }
        }

        public EditorStyle WeekNumberStyle
        {
            get { return m_weekNumberStyle; }
        }

        public Paddings MonthGridPaddings
        {
            get { return m_monthGridPaddings; }
        }

        public bool ShowTodayButton { get; set; }
        public bool ShowClearButton { get; set; }
        public bool HighlightWeekends { get; set; }
        public bool HighlightToday { get; set; }
        public bool ShowWeekNumbers { get; set; }

        public DateTime SelectedDate
        {
            get { return m_selectedDate; }
            set { m_selectedDate = value; }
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

        protected override string EditText
        {
            get { return m_selectedDate.ToString("d", CultureInfo.InvariantCulture); }
        }

        protected override bool SetPostedText(string text)
        {
            DateTime date;
            if (!DateTime.TryParseExact(text, "d", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return false;
            if (date < m_minDate) date = m_minDate;
            if (date > m_maxDate) date = m_maxDate;
            bool changed = date != m_selectedDate;
            m_selectedDate = date;
            return changed;
        }
    }
}
