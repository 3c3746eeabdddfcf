/*
 * Reads a numeric prompt's settings from its XML and turns them into a DevExpress spin editor.
 * ParseXML runs the base parser first, then reads this prompt's own settings and clamps the
 * starting value into the allowed range. CreateControl copies those fields onto the editor
 * instance made in the constructor, so it relies on ParseXML having filled them first; before
 * that, the fields keep their declared defaults. GetControlValueFromWebRequest is static and
 * converts a posted value into the prompt's culture without needing an instance.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Globalization;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxEditors;

/// <summary>
/// Represents a numeric prompt defined in XML.
/// </summary>
public class NumericControl : WPSXmlPromptObject
{

    private ASPxSpinEdit m_spinEditControl;

    public NumericControl(string xmlData) : base(xmlData)
    {
        m_objectType = ObjectTypes.Numeric;
        m_spinEditControl = new ASPxSpinEdit();
    }

    /// <summary>
    /// If the base parse fails, this returns false at once, so none of the numeric fields below are
    /// read and they keep their defaults.
    /// </summary>
    protected override bool ParseXML()
    {
        if (!base.ParseXML())
            return false;
        m_readOnly = ParseBoolValue("ReadOnly", m_readOnly);
        m_mask = ParseStringValue("Mask", m_mask);
        m_incrementAmount = ParseDecimalValue("Increment", m_incrementAmount);

        // Missing bounds fall back to ±999999999999999 instead of the fields' default of 0.
        // Without this, the clamp below would force every value of a prompt without bounds to 0.
        m_minimumValue = ParseDecimalValue("MinimumValue", -999999999999999m);
        m_maximumValue = ParseDecimalValue("MaximumValue", 999999999999999m);

        string scratchString = this.ParseStringValue("ButtonType", string.Empty);
        // The default label shares the "none" branch, so a missing or unrecognized ButtonType
        // gives None. Lowercasing lets "PlusMinus" or "PLUSMINUS" match.
        switch (scratchString.ToLowerInvariant())
        {
            default:
            case "none":
                m_buttonType = ButtonType.None;
                break;
            case "calculator":
                m_buttonType = ButtonType.Calculator;
                break;
            case "horizontal":
                m_buttonType = ButtonType.Horizontal;
                break;
            case "vertical":
                m_buttonType = ButtonType.Vertical;
                break;
            case "plusminus":
                m_buttonType = ButtonType.PlusMinus;
                break;
        }


        m_value = ParseStringValue("Value", m_value);

        if (m_formatDataType != FormatDataType.Fraction)
        {
            m_numericValue = ParseDecimalValue("NumericValue", m_numericValue);
        }
        else
        {
            // For fractions, the text is tried in the prompt's culture and then in the invariant
            // culture. If both attempts fail, the out argument leaves m_numericValue at 0, which
            // discards any earlier value.
            string fractionString = ParseStringValue("NumericValue", "0");
            if(!decimal.TryParse(fractionString, NumberStyles.Any, m_cultureInfo, out m_numericValue))
                decimal.TryParse(fractionString, NumberStyles.Any, CultureInfo.InvariantCulture, out m_numericValue);
        }

        // The minimum is checked before the maximum, so if min exceeds max the value ends at max.
        // Example: value -5 with range 0..10 becomes 0, and 12 becomes 10.
        if(m_numericValue < m_minimumValue)
            m_numericValue = m_minimumValue;

        if (m_numericValue > m_maximumValue)
            m_numericValue = m_maximumValue;

        return true;
    }

    public override System.Web.UI.Control CreateControl()
    {
        // The same editor object is configured and returned on every call, so repeated calls
        // reconfigure one instance rather than making new ones.
        m_spinEditControl.ID = m_iD;
        m_spinEditControl.Width = new Unit(m_width);
        m_spinEditControl.Height = new Unit(m_height);
        m_spinEditControl.RightToLeft = this.m_readingOrder == WPSXmlPromptObject.ReadingOrders.RightToLeft ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
        if (this.m_horizontalAlignment != HorizontalAlign.NotSet)
            m_spinEditControl.HorizontalAlign = this.m_horizontalAlignment;
        // Custom colors are applied only to editable prompts; a read-only prompt keeps the
        // editor's own colors and is disabled further down.
        if (!m_readOnly)
        {
            m_spinEditControl.ForeColor = m_foregroundColor;
            m_spinEditControl.BackColor = m_backgroundColor;
        }

        m_spinEditControl.Font.Name = m_fontTypeface;
        m_spinEditControl.Font.Size = new FontUnit(m_fontSize);
        m_spinEditControl.Font.Bold = m_bold;
        m_spinEditControl.Font.Italic = m_italic;
        m_spinEditControl.Font.Underline = m_underline;
        m_spinEditControl.Font.Strikeout = m_strikeout;

        m_spinEditControl.Enabled = !m_readOnly;
        m_spinEditControl.Number = m_numericValue;
        m_spinEditControl.MinValue = m_minimumValue;
        m_spinEditControl.MaxValue = m_maximumValue;

        // Each style shows either the small or the large spin buttons, never both, and sets the
        // matching increment. Calculator, and any value not listed, behaves like Vertical.
        switch (m_buttonType)
        {
            case ButtonType.Horizontal:
                m_spinEditControl.SpinButtons.ShowIncrementButtons = false;
                m_spinEditControl.SpinButtons.ShowLargeIncrementButtons = true;
                m_spinEditControl.LargeIncrement = m_incrementAmount;
                break;
            case ButtonType.PlusMinus:
                m_spinEditControl.SpinButtons.ShowIncrementButtons = false;
                m_spinEditControl.SpinButtons.ShowLargeIncrementButtons = true;
                // The large increment is negated and the images are swapped, so the button that
                // adds the large increment subtracts and shows the minus image. Example: an
                // increment of 2 gives LargeIncrement -2.
                m_spinEditControl.LargeIncrement = m_incrementAmount * (-1);
                m_spinEditControl.SpinButtons.LargeIncrementImage.Url = "../images/minus.png";
                m_spinEditControl.SpinButtons.LargeIncrementImage.ToolTip = "-";
                m_spinEditControl.SpinButtons.LargeDecrementImage.Url = "../images/plus.png";
                m_spinEditControl.SpinButtons.LargeDecrementImage.ToolTip = "+";
                break;
            case ButtonType.Vertical:
                m_spinEditControl.SpinButtons.ShowIncrementButtons = true;
                m_spinEditControl.SpinButtons.ShowLargeIncrementButtons = false;
                m_spinEditControl.Increment = m_incrementAmount;
                break;
            case ButtonType.None:
                m_spinEditControl.SpinButtons.ShowIncrementButtons = false;
                m_spinEditControl.SpinButtons.ShowLargeIncrementButtons = false;
                break;
            case ButtonType.Calculator:
            default:
                m_spinEditControl.SpinButtons.ShowIncrementButtons = true;
                m_spinEditControl.SpinButtons.ShowLargeIncrementButtons = false;
                m_spinEditControl.Increment = m_incrementAmount;
                break;
        }

        // Fraction prompts get no display format string; all other prompts use the mask as the
        // editor's format.
        if(m_formatDataType != FormatDataType.Fraction)
            m_spinEditControl.DisplayFormatString = m_mask;
        return m_spinEditControl;
    }

    public static string GetControlValueFromWebRequest(string webRequestValue, string dataType, CultureInfo promptCulture)
    {
        string toParse = webRequestValue;
        decimal result = new decimal(0.0);

        // Posted values are read in the invariant culture; on failure the result stays 0, so "0"
        // is returned. Example: "1234.5" with a German culture returns "1234,5".
        decimal.TryParse(toParse, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
        return result.ToString(promptCulture);
    }

    private bool m_readOnly = false;
    //! \brief The mask for formatting the value.
    private string m_mask;
    //! \brief The amount that will be added when the spin button is clicked.
    private decimal m_incrementAmount = 1;
    //! \brief The numeric value of this prompt.
    private decimal m_numericValue = 0;

    //! \brief The min value of the numeric control.
    private decimal m_minimumValue = 0;
    //! \brief The max value of the numeric control.
    private decimal m_maximumValue = 0;

    public enum ButtonType
    {
        Calculator = 0,
        Horizontal = 1,
        PlusMinus = 2,
        Vertical = 3,
        None = 4,
    }

    //! \brief The style of buttons to display on the control.
    private ButtonType m_buttonType = ButtonType.None;
}
