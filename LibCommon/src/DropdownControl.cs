/*
 * Turns an XML prompt description into a combo box web control, and maps a posted choice back to
 * its stored value. The base constructor runs ParseXML, which reads position, background and
 * text-input flags, the current value and the ListItems children. CreateControl then copies those
 * settings and items into the combo box. Items with a value attribute also yield text/value pairs
 * in Substitutions, and the static GetControlValueFromWebRequest looks a posted text up in such
 * pairs joined by newlines.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Xml;
using System.Web.UI.WebControls;
using System.Globalization;
using DevExpress.Web.ASPxEditors;

public class DropdownControl : WPSXmlPromptObject
{
    private ASPxComboBox m_dropDownControl;

    private List<ListEditItem> m_listItems;

    private ListEditItem m_selectedItem;

    /// <summary>
    /// Holds one entry for each item that has a value attribute, formed as text, newline, value;
    /// items without the attribute add nothing here.
    /// </summary>
    private List<string> m_substitutions;

    public List<string> Substitutions
    {
        get { return m_substitutions; }
    }

    /// <summary>
    /// Field initializers run before the base constructor calls ParseXML, so these are the values
    /// ParseXML falls back to when an element is missing.
    /// </summary>
    private bool m_hasBackground = false;

    private bool m_useTextInput = false;

    private double m_top = 0;

    private double m_left = 0;

    public DropdownControl(string xmlData)
        : base(xmlData)
    {
        // This body runs after the base constructor has already called ParseXML, so ParseXML
        // cannot use m_dropDownControl, which is still null at that point.
        m_objectType = ObjectTypes.Dropdown;
        m_dropDownControl = new ASPxComboBox();
    }

    protected override bool ParseXML()
    {
        if (!base.ParseXML())
            return false;

        m_top = ParseDoubleValue("Top", m_top);
        m_left = ParseDoubleValue("Left", m_left);
        m_hasBackground = ParseBoolValue("HasBackground", m_hasBackground);
        m_useTextInput = ParseBoolValue("UseTextInput", m_useTextInput);
        m_value = ParseStringValue("Value", m_value);

        // Build choices
        XmlNode node = this.m_rootNode.SelectSingleNode("ListItems");
        // Both lists are created on every parse, so an absent or empty ListItems element leaves
        // them empty rather than null, and CreateControl can iterate them.
        m_listItems = new List<ListEditItem>();
        m_substitutions = new List<string>();
        if (node != null && node.ChildNodes.Count > 0)
        {
            ListEditItem item;
            foreach (XmlNode itemNode in node.ChildNodes)
            {
                if (!String.IsNullOrEmpty(itemNode.InnerText))
                {
                    XmlAttribute value = itemNode.Attributes["value"];
                    if (value != null)
                    {
                        item = new ListEditItem(itemNode.InnerText, value.Value);
                        m_substitutions.Add(itemNode.InnerText + "\n" + value.Value);
                    }
                    else
                        item = new ListEditItem(itemNode.InnerText);
                    m_listItems.Add(item);
                    // Only the exact lower-case string true marks an item as selected, and if
                    // several are marked the last one wins.
                    XmlAttribute isSelected = itemNode.Attributes["selected"];
                    if (isSelected != null && isSelected.Value == "true")
                        m_selectedItem = item;
                }
            }
        }
        return true;
    }

    public override System.Web.UI.Control CreateControl()
    {
        m_dropDownControl.ID = m_iD;
        m_dropDownControl.Width = new Unit(m_width);
        m_dropDownControl.Height = new Unit(m_height);
        m_dropDownControl.Style["position"] = "absolute";
        // The invariant culture keeps the dot as the decimal point, so 12.5 renders as 12.5px
        // whatever the server culture.
        m_dropDownControl.Style["top"] = m_top.ToString(CultureInfo.InvariantCulture) + "px";
        m_dropDownControl.Style["left"] = m_left.ToString(CultureInfo.InvariantCulture) + "px";
        m_dropDownControl.Style["z-index"] = "2";
        m_dropDownControl.ForeColor = m_foregroundColor;
        if (m_hasBackground) m_dropDownControl.BackColor = m_backgroundColor;
        m_dropDownControl.Font.Name = m_fontTypeface;
        m_dropDownControl.Font.Size = new FontUnit(m_fontSize);
        m_dropDownControl.Font.Bold = m_bold;
        m_dropDownControl.Font.Italic = m_italic;
        m_dropDownControl.Font.Underline = m_underline;
        m_dropDownControl.Font.Strikeout = m_strikeout;
        m_dropDownControl.RightToLeft = this.m_readingOrder == ReadingOrders.RightToLeft ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
        if (m_horizontalAlignment != HorizontalAlign.NotSet) m_dropDownControl.HorizontalAlign = m_horizontalAlignment;
        foreach (ListEditItem o in m_listItems)
            m_dropDownControl.Items.Add(o);
        m_dropDownControl.SelectedItem = m_selectedItem;
        // In text-input mode the user may type a value not in the list. If nothing is selected, or
        // the parsed Value differs from the selected item's text, the selection is cleared and
        // Value is shown as text; with items A and B, B selected and Value C, the box shows C with
        // no selection.
        if (m_useTextInput)
        {
            m_dropDownControl.DropDownStyle = DropDownStyle.DropDown;
            if (m_dropDownControl.SelectedItem == null || m_value != m_dropDownControl.SelectedItem.Text)
            {
                m_dropDownControl.SelectedItem = null;
                m_dropDownControl.Text = m_value;
            }
        }
        else
            m_dropDownControl.DropDownStyle = DropDownStyle.DropDownList;
        return m_dropDownControl;
    }

    /// <summary>
    /// Splits substitutionData on newlines into alternating text and value entries and returns the
    /// value after the first matching text; for example, itemValue Blue with Red\nR\nBlue\nB
    /// returns B.
    /// </summary>
    static public string GetControlValueFromWebRequest(String itemValue, String substitutionData)
    {
        String[] substitutions = substitutionData.Split('\n');
        // An odd number of pieces cannot form pairs, so no lookup is attempted.
        if ((substitutions.Length % 2) == 0)
        {
            for (int n = 0; n < substitutions.Length; n++)
            {
                if ((n % 2) == 0 && itemValue == substitutions[n])
                    return substitutions[n + 1];
            }
        }

        // A text with no substitute, or malformed data, comes back unchanged.
        return itemValue;
    }

}
