using System;
using DevExpress.Web.ASPxEditors;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using System.Threading;

public class TimePickerControl : WPSXmlPromptObject
{
    private ASPxTimeEdit m_timeEditControl;

    private string m_objectTimeFormat = string.Empty;

    public string ObjectTimeFormat
    {
        get { return this.m_objectTimeFormat; }
        set { this.m_objectTimeFormat = value; }
    }

    private string m_dataSourceTimeFormat = string.Empty;

    public string DataSourceTimeFormat
    {
        get { return this.m_dataSourceTimeFormat; }
        set { this.m_dataSourceTimeFormat = value; }
    }

    public TimePickerControl(string xmlData)
        : base(xmlData)
    {
        m_objectType = ObjectTypes.TimePicker;
        m_timeEditControl = new ASPxTimeEdit();
    }

    protected override bool ParseXML()
    {
        if (!base.ParseXML())
            return false;

        m_objectTimeFormat = ParseStringValue("ObjectTimeFormat", m_objectTimeFormat);
        m_dataSourceTimeFormat = ParseStringValue("DataSourceTimeFormat", m_dataSourceTimeFormat);
        // A leading "@" is removed from the object's time format before it is used.
        if (m_objectTimeFormat.StartsWith("@"))
            m_objectTimeFormat = m_objectTimeFormat.Substring(1);

        m_value = this.ParseStringValue("Value", m_value);

        // The value should now be formatted in the data source culture
        DateTime tm;
        // The stored value is first read with the data source format and culture, then with a
        // general parse. If both fail, tm stays at DateTime.MinValue, giving midnight.
        if (!DateTime.TryParseExact(m_value, m_dataSourceTimeFormat, m_cultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out tm))
        {
            DateTime.TryParse(m_value, out tm);
        }

        // The value originating from the database should now be formatted in the prompt culture
        m_value = tm.ToString(m_objectTimeFormat, Thread.CurrentThread.CurrentCulture);
        return true;
    }
    public override System.Web.UI.Control CreateControl()
    {
        m_timeEditControl.ID = m_iD;
        m_timeEditControl.Width = new Unit(m_width);
        m_timeEditControl.Height = new Unit(m_height);
        m_timeEditControl.ForeColor = m_foregroundColor;
        m_timeEditControl.BackColor = m_backgroundColor;
        m_timeEditControl.Font.Name = m_fontTypeface;
        m_timeEditControl.Font.Size = new FontUnit(m_fontSize);
        m_timeEditControl.Font.Bold = m_bold;
        m_timeEditControl.Font.Italic = m_italic;
        m_timeEditControl.Font.Underline = m_underline;
        m_timeEditControl.Font.Strikeout = m_strikeout;
        m_timeEditControl.RightToLeft = this.m_readingOrder == ReadingOrders.RightToLeft ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
        // Alignment is applied only when the template sets one explicitly.
        if (m_horizontalAlignment != HorizontalAlign.NotSet) m_timeEditControl.HorizontalAlign = m_horizontalAlignment;

        // Parse the timeString.  We will assume that the time is already in the current culture.
        DateTime tm = DateTime.Now;
        // This parse mirrors the formatting done in ParseXML: object format and current thread
        // culture.
        if (!DateTime.TryParseExact(this.m_value, m_objectTimeFormat, Thread.CurrentThread.CurrentCulture, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out tm))
        {
            DateTime.TryParse(m_value, out tm);
        }

        m_timeEditControl.EditFormat = EditFormat.Custom;
        m_timeEditControl.EditFormatString = m_objectTimeFormat;
        m_timeEditControl.DateTime = tm;
        return this.m_timeEditControl;
    }

    /// <summary>
    /// The posted value is parsed in the thread culture and re-formatted in the data source format
    /// and the prompt culture. dataType is not read.
    /// </summary>
    static public string GetControlValueFromWebRequest(String webRequestValue, String dataType, CultureInfo promptCulture, String objectDateFormat, String dataSourceDateFormat)
    {
        DateTime dt;

        // Parse the dateString.  We will assume the datetime value is already in the current culture, but we will then use the
        //  prompt culture to format the date.
        if (!DateTime.TryParseExact(webRequestValue, objectDateFormat, Thread.CurrentThread.CurrentCulture, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out dt))
        {
            DateTime.TryParse(webRequestValue, out dt);
        }

        return dt.ToString(dataSourceDateFormat, promptCulture);
    }
}
