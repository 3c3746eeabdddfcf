/*
 * Builds an absolutely positioned DevExpress date editor from XML prompt settings and converts its
 * value between two date formats. ParseXML reads position, formats, calendar options and optional
 * date bounds, then rewrites the stored Value from the data-source format into the object format.
 * CreateControl reads that value back with the object format to set the editor's date.
 * GetControlValueFromWebRequest goes the other way for a posted value, turning object-format text
 * into data-source-format text.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using System.Drawing;

using DevExpress.Utils;
using DevExpress.Web.ASPxEditors;

public class DatePickerControl : WPSXmlPromptObject
{
    private string m_objectDateFormat = string.Empty;
    private string m_dataSourceDateFormat = string.Empty;

    public string ObjectDateFormat
    {
        get { return m_objectDateFormat; }
        set { m_objectDateFormat = value; }
    }

    public string DataSourceDateFormat
    {
        get { return m_dataSourceDateFormat; }
        set { m_dataSourceDateFormat = value; }
    }


    ASPxDateEdit m_dateEditControl;
    bool m_showToday = true;
    bool m_showWeekNumbers = true;
    string m_weekNumberRule = string.Empty;
    double m_top = 0;
    double m_left = 0;
    bool m_minimumRangeEnabled = false;
    bool m_maximumRangeEnabled = false;
    DateTime m_minimumValue;
    DateTime m_maximumValue;

    /// <summary>
    /// The editor instance is created once here; CreateControl configures and returns this same
    /// instance on each call.
    /// </summary>
    public DatePickerControl(string xmlData) : base(xmlData)
    {
        m_dateEditControl = new ASPxDateEdit();
        m_objectType = ObjectTypes.DatePicker;
    }

    protected override bool ParseXML()
    {
        // If the base parse fails, none of the date-picker settings below are read.
        if (base.ParseXML() == false)
            return false;

        m_top = this.ParseDoubleValue("Top", m_top);
        m_left = this.ParseDoubleValue("Left", m_left);
        m_objectDateFormat = this.ParseStringValue("ObjectDateFormat", m_objectDateFormat);
        m_dataSourceDateFormat = this.ParseStringValue("DataSourceDateFormat", m_dataSourceDateFormat);
        m_showToday = this.ParseBoolValue("ShowToday", m_showToday);
        m_showWeekNumbers = this.ParseBoolValue("ShowWeekNumbers", m_showWeekNumbers);

        // Only the object format loses a leading "@", so "@dd/MM/yyyy" becomes "dd/MM/yyyy"; the
        // data-source format is kept as given.
        if (m_objectDateFormat.StartsWith("@"))
            m_objectDateFormat = m_objectDateFormat.Substring(1);

        int day = ParseIntValue("FirstValidDay", -1);
        int month = ParseIntValue("FirstValidMonth", -1);
        int year = ParseIntValue("FirstValidYear", -1);
        // A bound is enabled only when all three parts are positive, and a missing part defaults
        // to -1. An impossible combination such as day 31 of month 2 makes the DateTime
        // constructor throw.
        if (day > 0 && month > 0 && year > 0)
        {
            m_minimumRangeEnabled = true;
            m_minimumValue = new DateTime(year, month, day);

        }
        int day2 = ParseIntValue("LastValidDay", -1);
        int month2 = ParseIntValue("LastValidMonth", -1);
        int year2 = ParseIntValue("LastValidYear", -1);
        if (day2 > 0 && month2 > 0 && year2 > 0)
        {
            m_maximumRangeEnabled = true;
            m_maximumValue = new DateTime(year2, month2, day2);
        }

        m_value = this.ParseStringValue("Value", m_value);
        DateTime foundTime;
        // The exact parse uses the data-source format and the prompt culture. If both it and the
        // general parse fail, foundTime is DateTime.MinValue, so an empty or unreadable Value
        // becomes MinValue.
        if (!DateTime.TryParseExact(m_value, m_dataSourceDateFormat, m_cultureInfo, DateTimeStyles.NoCurrentDateDefault, out foundTime))
            DateTime.TryParse(m_value, out foundTime);

        // The text is written in the thread culture, not the prompt culture, to match how
        // CreateControl parses it. For example, a value matching yyyy-MM-dd is rewritten in
        // dd/MM/yyyy order.
        m_value = foundTime.ToString(m_objectDateFormat, System.Threading.Thread.CurrentThread.CurrentCulture);
        return true;
    }

    public override System.Web.UI.Control CreateControl()
    {
        m_dateEditControl.ID = m_iD;
        m_dateEditControl.Width = new Unit(m_width);
        m_dateEditControl.Height = new Unit(m_height);

        // Always position absolute
        m_dateEditControl.Style["position"] = "absolute";
        // Invariant culture keeps a decimal point, as in "12.5px", even where the current culture
        // uses a comma.
        m_dateEditControl.Style["top"] = m_top.ToString(System.Globalization.CultureInfo.InvariantCulture) + "px";
        m_dateEditControl.Style["left"] = m_left.ToString(System.Globalization.CultureInfo.InvariantCulture) + "px";
        m_dateEditControl.Style["z-index"] = "2";

        // With null disallowed, the editor always holds a date, which may be MinValue when parsing
        // failed.
        m_dateEditControl.AllowNull = false;
        m_dateEditControl.ForeColor = m_foregroundColor;
        m_dateEditControl.BackColor = m_backgroundColor;
        m_dateEditControl.Font.Name = m_fontTypeface;
        m_dateEditControl.Font.Size = new FontUnit(m_fontSize);
        m_dateEditControl.Font.Bold = m_bold;
        m_dateEditControl.Font.Italic = m_italic;
        m_dateEditControl.Font.Underline = m_underline;
        m_dateEditControl.Font.Strikeout = m_strikeout;
        m_dateEditControl.RightToLeft = m_readingOrder == ReadingOrders.RightToLeft ? DefaultBoolean.True : DefaultBoolean.False; 
        if (m_horizontalAlignment != HorizontalAlign.NotSet)
            m_dateEditControl.HorizontalAlign = m_horizontalAlignment;

        // Today highlighting follows ShowToday, but the today and clear buttons are always hidden.
        m_dateEditControl.CalendarProperties.ShowTodayButton = false;
        m_dateEditControl.CalendarProperties.ShowClearButton = false;
        m_dateEditControl.CalendarProperties.HighlightWeekends = false;
        m_dateEditControl.CalendarProperties.HighlightToday = m_showToday;
        m_dateEditControl.CalendarProperties.ShowWeekNumbers = m_showWeekNumbers;

        DateTime foundTime = DateTime.Now;
        // Uses the same format and thread culture that ParseXML used to write m_value, so its own
        // output round-trips.
        if (!DateTime.TryParseExact(m_value, m_objectDateFormat, System.Threading.Thread.CurrentThread.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out foundTime))
            DateTime.TryParse(m_value, out foundTime);        

        // A custom edit format makes the editor show and accept text in the object format.
        m_dateEditControl.EditFormat = EditFormat.Custom;
        m_dateEditControl.EditFormatString = m_objectDateFormat;
        m_dateEditControl.Date = foundTime;

        // Each bound is applied only if ParseXML found all three of its parts.
        if (m_minimumRangeEnabled)
            m_dateEditControl.MinDate = m_minimumValue;
        if (m_maximumRangeEnabled)
            m_dateEditControl.MaxDate = m_maximumValue;

        return m_dateEditControl;
    }

    public static string GetControlValueFromWebRequest(string webRequestValue, string dataType, CultureInfo promptCulture, string objectDateFormat, string dataSourceDateFormat)
    {
        DateTime foundDate;
        // If both parses fail, foundDate is DateTime.MinValue and that value is returned in the
        // data-source format.
        if (!DateTime.TryParseExact(webRequestValue, objectDateFormat, System.Threading.Thread.CurrentThread.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out foundDate))
            DateTime.TryParse(webRequestValue, out foundDate);

        // The result uses the data source format and the prompt culture, while parsing above uses the
        // thread culture.
        return foundDate.ToString(dataSourceDateFormat, promptCulture);
    }

}
