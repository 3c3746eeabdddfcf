/*
 * Wraps one XML description of a prompt object and turns its child elements into typed settings
 * used to build a web control. The constructor loads the XML, takes the first child node as
 * m_rootNode and calls the virtual ParseXML, so a subclass override runs before the subclass
 * constructor body; any failure becomes an ArgumentException. ParseXML reads the shared settings
 * through the Parse*Value helpers, each looking up a child element of m_rootNode by name, and
 * subclasses extend it and override CreateControl. GetObjectType classifies raw XML without
 * constructing an object.
 */
using System;
using System.Web;
using System.Xml;
using System.Web.UI;
using System.Globalization;
using System.Diagnostics;
using System.Drawing;
using System.Web.UI.WebControls;

/// <summary>
/// WPSControls
/// These classes are used to wrap XML snippets that represent objects retrieved from XmlBrowserInformation.ToXml().
/// Base class is WPSXmlPromptObject, sub types are specific to the actual object.
/// </summary>
public class WPSXmlPromptObject
{
    #region Constructors

    public WPSXmlPromptObject(string xmlData)
    {
        m_rootNode = null;
        try
        {
            XmlDocument doc = new System.Xml.XmlDocument();
            // With no resolver set, external resources referenced by the XML are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(xmlData);
            if (doc.ChildNodes == null || doc.ChildNodes.Count == 0)
                throw new XmlException("Supplied XML data is missing root node");
            m_rootNode = doc.ChildNodes[0];
        }
        catch (XmlException innerException)
        {
            // Malformed XML is reported as an ArgumentException with the parse error kept as the
            // inner exception, the same type thrown when ParseXML rejects the data.
            throw new System.ArgumentException("Supplied XML data was invalid", innerException);
        }

        if (!ParseXML())
            throw new System.ArgumentException("Supplied XML data could not be parsed");
    }
    #endregion Constructors

    #region Public Methods

    #region Static functions

    /// <summary>
    /// Returns the object kind named in the ObjectType element without building an object;
    /// unparseable XML, anything other than exactly one top-level node, a missing element or an
    /// unknown name all give Unknown.
    /// </summary>
    public static ObjectTypes GetObjectType(string xmlData)
    {
        XmlDocument doc = new System.Xml.XmlDocument();
        doc.XmlResolver = null;
        try
        {
            doc.LoadXml(xmlData);
        }
        catch
        {
            return ObjectTypes.Unknown;
        }
        if (doc.ChildNodes == null || doc.ChildNodes.Count != 1)
            return ObjectTypes.Unknown;

        XmlNode node = doc.ChildNodes[0].SelectSingleNode("ObjectType");
        if (node == null)
            return ObjectTypes.Unknown;
        // Matching ignores case, so DropDown and dropdown are the same, and the name numbercontrol
        // maps to Numeric.
        string s = node.InnerText.ToLowerInvariant();
        switch (s)
        {
            case "dropdown":
                return WPSXmlPromptObject.ObjectTypes.Dropdown;
            case "datepicker":
                return WPSXmlPromptObject.ObjectTypes.DatePicker;
            case "timepicker":
                return WPSXmlPromptObject.ObjectTypes.TimePicker;
            case "calendar":
                return WPSXmlPromptObject.ObjectTypes.Calendar;
            case "numbercontrol":
                return WPSXmlPromptObject.ObjectTypes.Numeric;
        }
        return WPSXmlPromptObject.ObjectTypes.Unknown;
    }
    #endregion

    #region HttpRequest support

    /// <summary>
    /// The base returns null; subtypes such as DropdownControl override this to build their own
    /// control from the parsed fields.
    /// </summary>
    public virtual System.Web.UI.Control CreateControl()
    {
        return null;
    }
    #endregion
    #endregion Public Methods

    #region Methods

    /// <summary>
    /// Reads the settings shared by the prompt types. FormatDataType and Name are required: a
    /// missing, empty or unrecognized FormatDataType, or a missing or empty Name, returns false,
    /// which makes the constructor throw. Every other element is optional and keeps the field's
    /// current value when absent.
    /// </summary>
    protected virtual bool ParseXML()
    {
        String s;
        int i;
        Double d;
        String horizontalAlignment, readingOrder;

        // Required properties
        String formatDataType = ParseStringValue("FormatDataType", null);
        if (!String.IsNullOrEmpty(formatDataType))
        {
            switch (formatDataType.ToLowerInvariant())
            {
                case "text":
                    this.m_formatDataType = FormatDataType.Text;
                    break;

                case "date":
                    this.m_formatDataType = FormatDataType.Date;
                    break;

                case "time":
                    this.m_formatDataType = FormatDataType.Time;
                    break;

                case "number":
                    this.m_formatDataType = FormatDataType.Number;
                    break;

                case "currency":
                    this.m_formatDataType = FormatDataType.Currency;
                    break;

                // The XML name percentage maps to the Percent member.
                case "percentage":
                    this.m_formatDataType = FormatDataType.Percent;
                    break;

                case "fraction":
                    this.m_formatDataType = FormatDataType.Fraction;
                    break;

                default:
                    return false;
            }
        }
        else
        {
            return false;
        }

        s = ParseStringValue("Name", null);
        if (!String.IsNullOrEmpty(s))
            this.m_iD = s;
        else
        {
            // In debug builds a missing Name also triggers an assertion before the parse fails.
            Debug.Assert(false);
            return false;
        }

        // A missing or empty CultureId means 0x409; text that does not parse gives 0, and 0 or
        // less keeps the invariant culture, as does any identifier the CultureInfo constructor
        // rejects.
        i = ParseIntValue("CultureId", 0x409);
        m_cultureInfo = CultureInfo.InvariantCulture;
        if (i > 0)
        {
            try
            {
                m_cultureInfo = new System.Globalization.CultureInfo(i);
            }
            catch
            {
                m_cultureInfo = CultureInfo.InvariantCulture; ;
            }
        }

        m_width = ParseDoubleValue("Width", m_width);
        m_height = ParseDoubleValue("Height", m_height);

        // Each default is turned into its HTML form, so when the element is missing FromHtml gets
        // back an equivalent of the current color.
        m_foregroundColor = ColorTranslator.FromHtml(ParseStringValue("ForegroundColor", ColorTranslator.ToHtml(m_foregroundColor)));
        m_backgroundColor = ColorTranslator.FromHtml(ParseStringValue("BackgroundColor", ColorTranslator.ToHtml(m_backgroundColor)));

        m_fontTypeface = ParseStringValue("FontTypeface", m_fontTypeface);
        m_fontSize = ParseDoubleValue("FontSize", m_fontSize);

        m_italic = ParseBoolValue("Italic", m_italic);
        m_underline = ParseBoolValue("Underline", m_underline);
        m_strikeout = ParseBoolValue("Strikeout", m_strikeout);

        // Only weights above 550 count as bold: 600 or 700 is bold, while 400 or 500 is not, and a
        // missing weight defaults to 400.
        d = ParseDoubleValue("FontWeight", 400);
        m_bold = (d > 550);

        // A missing alignment defaults to auto; auto and any unrecognized name give NotSet, which
        // subtypes check before overriding the control's own alignment.
        horizontalAlignment = ParseStringValue("HorizontalAlignment", "auto");

        switch (horizontalAlignment.ToLowerInvariant())
        {
            case "auto":
                m_horizontalAlignment = System.Web.UI.WebControls.HorizontalAlign.NotSet;
                break;
            case "right":
                m_horizontalAlignment = System.Web.UI.WebControls.HorizontalAlign.Right;
                break;
            case "center":
                m_horizontalAlignment = System.Web.UI.WebControls.HorizontalAlign.Center;
                break;
            case "left":
                m_horizontalAlignment = System.Web.UI.WebControls.HorizontalAlign.Left;
                break;
            default:
                m_horizontalAlignment = System.Web.UI.WebControls.HorizontalAlign.NotSet;
                break;
        }
        // Only rtl, in any case, selects right-to-left; anything else, including a missing
        // element, is left-to-right.
        readingOrder = ParseStringValue("ReadingOrder", "ltr");
        switch (readingOrder.ToLowerInvariant())
        {
            case "ltr":
                this.m_readingOrder = ReadingOrders.LeftToRight;
                break;
            case "rtl":
                this.m_readingOrder = ReadingOrders.RightToLeft;
                break;
            default:
                this.m_readingOrder = ReadingOrders.LeftToRight;
                break;
        }

        return true;
    }

    /// <summary>
    /// Tells absence from emptiness: a missing element returns defaultValue, which may be null,
    /// while a present but empty one returns String.Empty. Callers that pass null, as for
    /// FormatDataType and Name, rely on this to detect missing required elements.
    /// </summary>
    protected string ParseStringValue(string nodeName, string defaultValue)
    {
        XmlNode node = this.m_rootNode.SelectSingleNode(nodeName);
        if (node != null)
        {
            if (String.IsNullOrEmpty(node.InnerText))
                return String.Empty;
            return node.InnerText;
        }
        else
            return defaultValue;
    }

    /// <summary>
    /// A missing or empty element returns defaultValue, but text that fails to parse returns 0,
    /// because TryParse sets returnValue to zero on failure.
    /// </summary>
    protected int ParseIntValue(string nodeName, int defaultValue)
    {
        XmlNode node = this.m_rootNode.SelectSingleNode(nodeName);
        if (node != null && !String.IsNullOrEmpty(node.InnerText))
        {
            int returnValue = defaultValue;
            int.TryParse(node.InnerText, out returnValue);
            return returnValue;
        }
        else
        {
            return defaultValue;
        }
    }
    /// <summary>
    /// Uses the invariant culture with NumberStyles.Any, so a dot is the decimal point and commas
    /// group thousands: 1,250.5 reads as 1250.5. Text that does not parse yields 0, not
    /// defaultValue.
    /// </summary>
    protected double ParseDoubleValue(string nodeName, double defaultValue)
    {
        XmlNode node = this.m_rootNode.SelectSingleNode(nodeName);
        if ((node != null) && (!String.IsNullOrEmpty(node.InnerText)))
        {
            double returnValue = defaultValue;
            Double.TryParse(node.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out returnValue);
            return returnValue;
        }
        return defaultValue;
    }

    /// <summary>
    /// Follows the same rules as ParseDoubleValue, for decimal values.
    /// </summary>
    protected decimal ParseDecimalValue(string nodeName, decimal defaultValue)
    {
        XmlNode node = this.m_rootNode.SelectSingleNode(nodeName);
        if (node != null && !String.IsNullOrEmpty(node.InnerText))
        {
            decimal returnValue = defaultValue;
            decimal.TryParse(node.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out returnValue);
            return returnValue;
        }
        return defaultValue;
    }

    /// <summary>
    /// bool.TryParse accepts true or false in any case; other text, such as 1 or yes, yields false
    /// rather than defaultValue.
    /// </summary>
    protected bool ParseBoolValue(string nodeName, bool defaultValue)
    {
        XmlNode node = this.m_rootNode.SelectSingleNode(nodeName);
        if (node != null && !String.IsNullOrEmpty(node.InnerText))
        {
            bool returnValue = defaultValue;
            bool.TryParse(node.InnerText, out returnValue);
            return returnValue;
        }
        return defaultValue;
    }
    #endregion
    #region Properties

    /// <summary>
    /// The first child node of the loaded document; every Parse*Value helper looks up elements
    /// directly beneath it.
    /// </summary>
    protected XmlNode m_rootNode;

    protected WPSXmlPromptObject.ObjectTypes m_objectType;
    public WPSXmlPromptObject.ObjectTypes ObjectType
    {
        get { return this.m_objectType; }
        set { this.m_objectType = value; }
    }

    protected WPSXmlPromptObject.FormatDataType m_formatDataType = WPSXmlPromptObject.FormatDataType.Text;
    public WPSXmlPromptObject.FormatDataType DataType
    {
        get { return this.m_formatDataType; }
        set { this.m_formatDataType = value; }
    }

    protected string m_iD;
    public string ID
    {
        get { return this.m_iD; }
        set { this.m_iD = value; }
    }

    /// <summary>
    /// Culture built from CultureId; TimePickerControl uses it to parse data source values.
    /// </summary>
    protected System.Globalization.CultureInfo m_cultureInfo = CultureInfo.InvariantCulture;
    public CultureInfo Culture
    {
        get { return this.m_cultureInfo; }
        set { this.m_cultureInfo = value; }
    }

    /// <summary>
    /// Default size used when the Width or Height element is absent; subtypes pass it to Unit,
    /// which treats a plain double as pixels.
    /// </summary>
    protected double m_width = 200;
    public double Width
    {
        get { return this.m_width; }
        set { this.m_width = value; }
    }

    protected double m_height = 80;
    public double Height
    {
        get { return this.m_height; }
        set { this.m_height = value; }
    }

    protected System.Web.UI.WebControls.HorizontalAlign m_horizontalAlignment = System.Web.UI.WebControls.HorizontalAlign.NotSet;
    public HorizontalAlign HorizontalAlignment
    {
        get { return this.m_horizontalAlignment; }
        set { this.m_horizontalAlignment = value; }
    }

    protected ReadingOrders m_readingOrder = ReadingOrders.LeftToRight;
    public ReadingOrders ReadingOrder
    {
        get { return this.m_readingOrder; }
        set { this.m_readingOrder = value; }
    }

    protected System.Drawing.Color m_foregroundColor = System.Drawing.Color.Black;
    public Color ForegroundColor
    {
        get { return this.m_foregroundColor; }
        set { this.m_foregroundColor = value; }
    }

    protected System.Drawing.Color m_backgroundColor = System.Drawing.Color.White;
    public Color BackgroundColor
    {
        get { return this.m_backgroundColor; }
        set { this.m_backgroundColor = value; }
    }

    protected double m_fontSize = 12;
    public double FontSize
    {
        get { return this.m_fontSize; }
        set { this.m_fontSize = value; }
    }

    protected string m_fontTypeface = String.Empty;
    public string FontTypeface
    {
        get { return this.m_fontTypeface; }
        set { this.m_fontTypeface = value; }
    }

    protected bool m_bold = false;
    public bool Bold
    {
        get { return this.m_bold; }
        set { this.m_bold = value; }
    }

    protected bool m_italic = false;
    public bool Italic
    {
        get { return this.m_italic; }
        set { this.m_italic = value; }
    }

    protected bool m_underline = false;
    public bool Underline
    {
        get { return this.m_underline; }
        set { this.m_underline = value; }
    }

    protected bool m_strikeout = false;
    public bool Strikeout
    {
        get { return this.m_strikeout; }
        set { this.m_strikeout = value; }
    }

    /// <summary>
    /// Not read by the base ParseXML; subtypes fill it from their own Value element.
    /// </summary>
    protected string m_value;
    public string Value
    {
        get { return this.m_value; }
        set { this.m_value = value; }
    }

    #endregion
    #region Enums

    public enum FormatDataType
    {
        Text,
        Date,
        Time,
        Number,
        Currency,
        Percent,
        Fraction
    }

    /// <summary>
    /// Unknown is what GetObjectType returns for anything it cannot classify.
    /// </summary>
    public enum ObjectTypes
    {
        Calendar,
        DatePicker,
        TimePicker,
        Numeric,
        Dropdown,
        Unknown
    }

    public enum ReadingOrders
    {
        LeftToRight,
        RightToLeft
    }
    #endregion
}
