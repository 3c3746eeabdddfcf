/*
 * Renders a label format's graphic prompt layout as a web form and writes the posted answers back
 * into the format's prompts. Page_Load renames each prompt object in the layout XML to
 * promptControl1, promptControl2 and so on in document order, runs the result through the
 * prompt.xsl stylesheet, and splits the output into literal markup and date, time, calendar,
 * number and dropdown controls, each paired with a hidden field holding its type, culture and
 * formats. On postback UpdateFormatDoc walks the same prompt objects in the same order over the
 * unrenamed layout, so the Nth posted control maps back to the Nth prompt's real name. Picker and
 * number values are converted back through the hidden fields before the changed prompts are set.
 * GetPromptTitle and GetHeight read the title and size from the same layout XML for callers that
 * size the panel.
 */
namespace Seagull.BarTender.PrintServer.Dialogs.MobilePrinting
{
    using System;
    using System.Xml;
    using System.IO;

    using System.Collections.Generic;

    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Seagull.BarTender.Print;
    using Xsl = System.Xml.Xsl;
    using Controls = System.Web.UI.WebControls;

    using System.Text;
    using System.Web.UI.HtmlControls;

    using System.Threading;

    using System.Resources;

    using SysColor = System.Drawing.Color;

    using System.Globalization;        


    // BTSRV-5734 - Prompts for date and times.
    public partial class PromptPanel : PanelControl
    {
        /// <summary>
        /// The URL to redirect to
        /// </summary>
        private string m_errorURL;

        // BTSRV-5876: Using this flag so compressed render mode correctly caches the prompts
        // page.
        private bool m_bLoaded = false;

        /// <summary>
        /// Gets and sets the error URL.
        /// </summary>
        public string ErrorURL
        {
            get { return m_errorURL; }
            set { m_errorURL = value; }
        }

        /// <summary>
        /// Sets up and builds the page the first time around.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // When graphic prompts are turned off in the configuration, or there is no current
            // format, or its layout XML is empty, the panel is simply hidden and nothing is built.
            Config config = (Config)this.Application["Config"];

            // Starting width for the prompt div; when a layout is rendered, its own width is added
            // to the style further down.
            divPrompt.Style.Add("Width", "500px");

            // Should we even care
            if (config.UseGraphicPrompt)
            {
                // Load up the XSL
                string xslPath = Server.MapPath("XSL\\");

                string layoutXML = string.Empty;

                LabelFormat format = CurrentFormatDoc.Get();
                if (format == null)
                {
                    this.Visible = false;
                }
                else
                {
                    layoutXML = format.Prompts.LayoutXML;

                    if (string.IsNullOrEmpty(layoutXML))
                    {
                        this.Visible = false;
                    }
                    else
                    {
                        // Renaming must happen before the transform so the rendered controls carry
                        // the promptControlN names that UpdateFormatDoc later searches for. The
                        // panel is then marked as loaded so HasPrompt returns the visibility
                        // decided here instead of recomputing it.
                        layoutXML = FixPrompts(layoutXML);

                        // BTSRV-5876: Caching prompts.
                        m_bLoaded = true;

                        TextReader tr = new StringReader(layoutXML);

                        XmlReader xmlReader = XmlReader.Create(tr);

                        Xsl.XslCompiledTransform xslTransform = new Xsl.XslCompiledTransform();
                        // If prompt.xsl cannot be loaded, the error text is stored in the session
                        // under ErrorString and the response is redirected to ErrorURL.
                        try
                        {
                            xslTransform.Load(xslPath + "\\prompt.xsl");
                        }
                        catch
                        {
                            this.Session["ErrorString"] = Resources.resource.Error_XSL_Missing;
                            this.Response.Redirect(this.ErrorURL);
                        }

                        System.Text.StringBuilder outputBuilder = new System.Text.StringBuilder();

                        Xsl.XslCompiledTransform t = xslTransform;

                        // The writer copies the stylesheet's output settings but turns off
                        // character checking, so characters that are invalid in XML pass through
                        // instead of making the writer throw.
                        System.Xml.XmlWriterSettings settings = xslTransform.OutputSettings.Clone();
                        settings.CheckCharacters = false;

                        XmlWriter w = XmlWriter.Create(outputBuilder, settings);

                        t.Transform(xmlReader, w);

                        string promptXML = outputBuilder.ToString();

                        // The transformed markup ends up in divPrompt as literal text interleaved
                        // with live prompt controls.
                        AddTransformedPromptXmlToPage(promptXML);

                        // Calculate the width ahead of time.
                        XmlDocument xmlDoc = new XmlDocument();
                        // The width is read from the renamed layout, using only the first WIDTH
                        // node, and 34 pixels are added, so a layout width of 466 gives a div
                        // width of 500px. Parsing and formatting use the invariant culture, so a
                        // decimal point is expected whatever the server culture.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(layoutXML);

                        XmlNodeList width = xmlDoc.SelectNodes("PROMPTSCREEN/BACKGROUND/DIMENSION/WIDTH");

                        string widthString = width.Item(0).InnerText;

                        double widthDouble = double.Parse(widthString, CultureInfo.InvariantCulture) + 34;

                        divPrompt.Style.Add("width", "" + widthDouble.ToString(CultureInfo.InvariantCulture) + "px");

                        // A background colour is applied only when HAS_BACKGROUND is exactly TRUE,
                        // and the BACKGROUND_COLOR text is used as a CSS value as it stands.
                        XmlNode hasBackground = xmlDoc.SelectSingleNode("PROMPTSCREEN/BACKGROUND/HAS_BACKGROUND");
                        if (hasBackground != null && hasBackground.InnerText == "TRUE")
                        {
                            XmlNode xmlNode = xmlDoc.SelectSingleNode("PROMPTSCREEN/BACKGROUND/BACKGROUND_COLOR");

                            // Set the background color
                            if (hasBackground != null && hasBackground.InnerText == "TRUE")
                            {
                                divPrompt.Style.Add("background-color", xmlNode.InnerText);
                            }
                        }

                        // An empty title hides the title element rather than showing a blank
                        // heading.
                        string dialogTitleString = GetPromptTitle();

                        if (!string.IsNullOrEmpty(dialogTitleString))
                            lblDataEntryFormTitle.Text = dialogTitleString;
                        else
                            promptTitle.Style["display"] = "none";

                        this.AddMobileSpacer();
                    }
                }
            }
            else
            {
                this.Visible = false;
            }
        }
       
        /// <summary>
        /// Reads the dialog title from the format's layout XML, returning an empty string when
        /// there is no format, no layout, or the XML fails to parse. When SPECIFYTITLE holds any
        /// non-empty text other than true (in any case), the resource default title is returned;
        /// otherwise TITLE is used, or empty when it is absent. Example: SPECIFYTITLE false gives
        /// the default title; SPECIFYTITLE TRUE with TITLE Ship To gives Ship To.
        /// </summary>
        public string GetPromptTitle()
        {
            LabelFormat format = CurrentFormatDoc.Get();
            if (format == null)
                return string.Empty;

            string layoutXML = format.Prompts.LayoutXML;
            if (string.IsNullOrEmpty(layoutXML))
                return string.Empty;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            try
            {
                xmlDoc.LoadXml(layoutXML);
            }
            catch
            {
                return string.Empty;
            }

            XmlNode specifyTitle = null;


            specifyTitle = xmlDoc.SelectSingleNode("PROMPTSCREEN/SPECIFYTITLE");

            if (specifyTitle != null && !string.IsNullOrEmpty(specifyTitle.InnerText)
                && specifyTitle.InnerText.ToLowerInvariant() != "true")
            {
                return Resources.resource.PromptDialogTitle;
            }
            else
            {
                XmlNode title = xmlDoc.SelectSingleNode("PROMPTSCREEN/TITLE");

                if (title != null && !string.IsNullOrEmpty(title.InnerText))
                    return title.InnerText;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns the panel height in pixels derived from the layout, falling back to 400 when
        /// there is no format, no layout, no usable HEIGHT value, or any exception while reading
        /// it. A height above 60 has 60 removed, and 32 is added when a title will be shown: HEIGHT
        /// 300 gives 272 with a title and 240 without one, while HEIGHT 50 stays 50, or 82 with a
        /// title. GetPromptTitle parses the layout a second time to decide this.
        /// </summary>
        public decimal GetHeight()
        {
            LabelFormat format = CurrentFormatDoc.Get();
            if (format == null)
                return 400;

            string layoutXML = format.Prompts.LayoutXML;
            if (string.IsNullOrEmpty(layoutXML))
                return 400;

            try
            {
                // Calculate the height ahead of time.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(layoutXML);
                XmlNodeList heightList = xmlDoc.SelectNodes("PROMPTSCREEN/BACKGROUND/DIMENSION/HEIGHT");

                // When there is no HEIGHT node, reading its text fails and the catch below turns
                // that into the 400 fallback.
                string heightString = heightList.Item(0).InnerText;

                // The max size for the height property is 400.
                // If its not available, just use that.
                if (string.IsNullOrEmpty(heightString))
                    return 400;

                Decimal heightDecimal = new Decimal(0);
                // Any text that does not parse as a number under the invariant culture falls back
                // to 400 rather than throwing.
                if (!Decimal.TryParse(heightString, NumberStyles.Any, CultureInfo.InvariantCulture, out heightDecimal))
                {
                    return 400;
                }

                // We just want to set the maximum height...
                if (heightDecimal > 60) heightDecimal -= 60;

                if (!string.IsNullOrEmpty(GetPromptTitle()))
                    heightDecimal += 32;

                return heightDecimal;
            }
            catch
            {
                return 400;
            }
        }

        /// <summary>
        /// This function adds WPSXmlPromptObject controls to the page.
        /// </summary>
        /// <param name="promptXML"></param>
        private void AddTransformedPromptXmlToPage(string promptXML)
        {
            // Each pass removes the leading chunk of promptXML: the literal text before the next
            // opening tag, one complete WPSXmlObject element, or the whole remainder when no
            // opening tag is left. Example: x<WPSXmlObject>o</WPSXmlObject>y yields a literal x,
            // one prompt object, then a literal y. Tag matching ignores case.
            while (promptXML.Length > 0)
            {
                // <FOO bar>baz</FOO><FIZZ bam>bimbim</FIZZ>
                int foundNonPromptObjectTagInXml = promptXML.IndexOf("<WPSXmlObject>",
                    System.StringComparison.InvariantCultureIgnoreCase);

                switch (foundNonPromptObjectTagInXml)
                {
                    case -1: // No "hits," just add the entire string (non-prompt object data)
                        {
                            this.divPrompt.Controls.Add(new LiteralControl(promptXML));
                            promptXML = string.Empty;
                            break;
                        }
                    case 0: // The string starts with the opening tag
                        {
                            // Find the first closing tag, if any
                            int closeTagIndex = promptXML.IndexOf("</WPSXmlObject>",
                                System.StringComparison.InvariantCultureIgnoreCase);

                            // An opening tag with no closing tag after it hides the whole panel
                            // and stops processing, so no further markup or controls are added.
                            if (closeTagIndex > 0)
                            {
                                // Because the opening tag sits at index 0, a length of
                                // closeTagIndex plus the closing tag's length takes exactly the
                                // first complete element.
                                string objectString = promptXML.Substring(foundNonPromptObjectTagInXml,
                                    closeTagIndex + "</WPSXmlObject>".Length);

                                this.AddWPSXmlPromptObject(objectString);

                                promptXML = promptXML.Substring(closeTagIndex + "</WPSXmlObject>".Length);
                            }
                            else
                            {
                                this.Visible = false;
                                return;
                            }

                            break;
                        }
                    default: // There's a tag, but it isn't the starting tag, so add the text before the tag.
                        {
                            // Add the string before the opening prompt tag
                            this.divPrompt.Controls.Add(new LiteralControl(promptXML.Substring(0,
                                foundNonPromptObjectTagInXml)));
                            promptXML = promptXML.Substring(foundNonPromptObjectTagInXml);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Builds the control matching the object's type, adds it to divPrompt, and adds a hidden
        /// field named after the control's ID plus _hf. The field holds newline-separated lines:
        /// object type, data type and culture name, then the object and data source formats for
        /// date, time and calendar objects, or a Substitutions marker followed by one substitution
        /// per line for dropdowns that have any. Returns false for unhandled types or when anything
        /// in the process throws.
        /// </summary>
        public bool AddWPSXmlPromptObject(String wpsXmlObjectData)
        {
            WPSXmlPromptObject newObject = null;
            string hiddenFieldData = String.Empty;

            try
            {
                switch (WPSXmlPromptObject.GetObjectType(wpsXmlObjectData))
                {
                    case WPSXmlPromptObject.ObjectTypes.DatePicker:
                        DatePickerControl dpc = new DatePickerControl(wpsXmlObjectData);

                        hiddenFieldData = dpc.ObjectType.ToString() + "\n" + dpc.DataType.ToString() + "\n" +
                            dpc.Culture.Name + "\n" + dpc.ObjectDateFormat + "\n" +
                            dpc.DataSourceDateFormat;

                        newObject = dpc;
                        break;

                    case WPSXmlPromptObject.ObjectTypes.TimePicker:
                        TimePickerControl tpc = new TimePickerControl(wpsXmlObjectData);

                        hiddenFieldData = tpc.ObjectType.ToString() + "\n" + tpc.DataType.ToString() + "\n" +
                            tpc.Culture.Name + "\n" + tpc.ObjectTimeFormat + "\n" +
                            tpc.DataSourceTimeFormat;

                        newObject = tpc;
                        break;

                    case WPSXmlPromptObject.ObjectTypes.Calendar:
                        CalendarControl cc = new CalendarControl(wpsXmlObjectData);

                        hiddenFieldData = cc.ObjectType.ToString() + "\n" + cc.DataType.ToString() + "\n" +
                            cc.Culture.Name + "\n" + cc.ObjectDateFormat + "\n" +
                            cc.DataSourceDateFormat;

                        newObject = cc;
                        break;

                    case WPSXmlPromptObject.ObjectTypes.Numeric:
                        NumericControl nc = new NumericControl(wpsXmlObjectData);

                        hiddenFieldData = nc.ObjectType.ToString() + "\n" + nc.DataType.ToString() + "\n" +
                            nc.Culture.Name + "\n";

                        newObject = nc;
                        break;

                    case WPSXmlPromptObject.ObjectTypes.Dropdown:
                        DropdownControl dd = new DropdownControl(wpsXmlObjectData);

                        hiddenFieldData = dd.ObjectType.ToString() + "\n" +
                            dd.DataType.ToString() + "\n" +
                            dd.Culture.Name;

                        if (dd.Substitutions.Count > 0)
                        {
                            hiddenFieldData += "\nSubstitutions";

                            foreach (string sub in dd.Substitutions)
                            {
                                hiddenFieldData += ("\n" + sub);
                            }
                        }

                        newObject = dd;
                        break;
                }

                if (newObject == null) return false;

                this.divPrompt.Controls.Add(newObject.CreateControl());

                // Why can't you just hold data similar to Value in a WebControl?
                // Since newObject doesn't have "Attributes," do it this way.
                // Note that HiddenField controls get saved between postbacks (just like TextBox) controls.
                // We'll use these later on, in the UpdateFormatDoc function, to convert the dates/times/numbers
                // back into their original "format."
                System.Web.UI.WebControls.HiddenField hf = new System.Web.UI.WebControls.HiddenField();
                hf.Value = hiddenFieldData;
                hf.ID = newObject.ID + "_hf";

                // The hidden field goes into the panel's own control collection rather than
                // divPrompt; its posted value is what GetTranslatedPromptData parses on the next
                // request.
                this.Controls.Add(hf);

                return true;
            }
            catch // Parsing error?
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true if this format has prompt data.
        /// </summary>
        public bool HasPrompt
        {
            // Until Page_Load has rendered a layout, visibility is recomputed from whether the
            // current format has non-empty prompt layout XML, which also changes Visible as a side
            // effect; after that, the visibility Page_Load set is returned unchanged.
            get
            {
                if (!m_bLoaded)
                {
                    LabelFormat format = CurrentFormatDoc.Get();
                    this.Visible = (format != null &&
                        !string.IsNullOrEmpty(format.Prompts.LayoutXML));
                }

                return this.Visible;
            }
        }

        /// <summary>
        /// Used to determine if this particular tab should be visible on the screen.
        /// </summary>
        /// <returns>true if this control should be visible, false otherwise</returns>
        public override bool DeterminePanelVisibility()
        {
            // MainVisibleDiv is assigned before any check, so it is set even when the panel ends
            // up hidden. The panel is hidden when there is no format, the format has no prompts,
            // graphic prompts are disabled, or the layout XML is empty.
            MainVisibleDiv = divPrompt;

            Config config = (Config)this.Application["Config"];
            LabelFormat format = CurrentFormatDoc.Get();

            if (format == null || format.Prompts.Count == 0 ||
                !config.UseGraphicPrompt || string.IsNullOrEmpty(format.Prompts.LayoutXML))
            {
                this.Visible = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used to update the FormatDoc with user input.
        /// </summary>
        public override void UpdateFormatDoc()
        {
            // Posted values are read only when the request carries form data, graphic prompts are
            // enabled and the format has layout XML; with no format the panel is hidden and
            // nothing changes.
            Config config = (Config)this.Application["Config"];
            LabelFormat format = CurrentFormatDoc.Get();

            if (format == null)
            {
                this.Visible = false;
                return;
            }

            String layoutXML = format.Prompts.LayoutXML;

            if (Request.Form.Count > 0 && config.UseGraphicPrompt && layoutXML != null && layoutXML != "")
            {
                // The counter must run in the same document order and over the same object types
                // as FixPrompts, so promptControlN here names the prompt that was renamed to
                // promptControlN when the page was built, while promptName comes from this
                // unrenamed copy of the layout.
                int promptNum = 0;

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;

                TextReader tr = new StringReader(layoutXML);

                xmlDoc.Load(tr);

                XmlNodeList promptObjects = xmlDoc.SelectNodes("//EDITBOX | //LISTBOX | //DROPDOWN | //RADIOBUTTONGROUP" +
                    " | //CHECKBOX | //DATEPICKER | //CALENDAR | //TIMEPICKER | //NUMBER_CONTROL");

                foreach (XmlNode xn in promptObjects)
                {
                    String objectType = xn.Name;
                    XmlNode xmlName = xn.SelectSingleNode(".//NAME");

                    String promptName = xmlName.InnerText;
                    String promptNewValue = null;

                    promptNum++;
                    string promptControlRawName = "promptControl" + promptNum.ToString();

                    // The first lookup uses the exact control name, which is how plain edit boxes,
                    // list boxes, radio groups and checkboxes are found.
                    promptNewValue = Request.Form.Get(promptControlRawName);

                    // Checkboxes are the exception because an unchecked box posts nothing, and
                    // that absence itself carries the value; the editor controls post under a
                    // prefixed name, which is looked up below.
                    if (promptNewValue == null && (objectType == "EDITBOX" || objectType == "LISTBOX" || objectType == "RADIOBUTTONGROUP"))
                        continue;

                    // Since a (typical, you know, run of the mill) checkbox isn't even
                    // rendered out when it isn't checked, skip all of the rest of the
                    // code and put the default value - the "unchecked" value, in.
                    switch (objectType)
                    {
                        case "EDITBOX":
                        case "RADIOBUTTONGROUP":
                            break;
                        // The posted text is matched against LIST_ITEM entries; the first
                        // LIST_ITEMS group that contains a match supplies its LIST_ITEM_VALUE as
                        // the value to store. With no match, or no LIST_ITEM_VALUE in that group,
                        // the posted text is kept.
                        case "LISTBOX":
                            {
                                XmlNode listItemNode = null;

                                foreach (XmlNode listItems in xn.SelectNodes(".//LIST_ITEMS"))
                                {
                                    foreach (XmlNode listItem in listItems.SelectNodes("LIST_ITEM"))
                                    {
                                        if (listItem.InnerText == promptNewValue)
                                        {
                                            listItemNode = listItems;
                                            break;
                                        }
                                    }

                                    if (listItemNode != null)
                                        break;
                                }

                                if (listItemNode != null)
                                {
                                    XmlNode listValueNode = listItemNode.SelectSingleNode(".//LIST_ITEM_VALUE");

                                    if (listValueNode != null)
                                        promptNewValue = listValueNode.InnerText;
                                }

                                break;
                            }
                        case "CHECKBOX":
                            {
                                XmlNode checkBoxValueNode = null;

                                // A posted value of on means the box was checked, and
                                // CHECKED_VALUE replaces it; a missing value means unchecked, and
                                // UNCHECKED_VALUE is used. Any other posted text, or a missing
                                // value node, leaves the value as it is.
                                if (promptNewValue == "on")
                                {
                                    checkBoxValueNode = xn.SelectSingleNode(".//CHECKED_VALUE");

                                    if (checkBoxValueNode != null)
                                        promptNewValue = checkBoxValueNode.InnerText;
                                }
                                else
                                {
                                    if (promptNewValue == null)
                                    {
                                        checkBoxValueNode = xn.SelectSingleNode(".//UNCHECKED_VALUE");

                                        if (checkBoxValueNode != null)
                                            promptNewValue = checkBoxValueNode.InnerText;
                                    }
                                }

                                break;
                            }
                        default:
                            break;
                    }

                    // Only perform this check for some tags - checkboxes aren't included here
                    if (promptNewValue == null &&
                        (objectType == "DATEPICKER" ||
                        objectType == "CALENDAR" ||
                        objectType == "TIMEPICKER" ||
                        objectType == "NUMBER_CONTROL" ||
                        objectType == "DROPDOWN"))
                    {
                        // Picker, number and dropdown controls post under a name prefixed by their
                        // containers, so the first form key that ends with promptControlN is
                        // taken.
                        string[] formKeys = Request.Form.AllKeys;

                        for (int i = 0; i < formKeys.Length; i++)
                        {
                            if (formKeys[i].EndsWith(promptControlRawName))
                            {
                                // A number control's value is read from a companion field named
                                // after that key with $ replaced by _ plus _Raw; for example, key
                                // ctl00$promptControl3 reads ctl00_promptControl3_Raw.
                                if (objectType == "NUMBER_CONTROL")
                                    promptNewValue = Request.Form[string.Format("{0}_Raw", formKeys[i].Replace("$", "_"))];
                                else
                                    promptNewValue = Request.Form[formKeys[i]];

                                // The hidden field written by AddWPSXmlPromptObject is looked up
                                // as the matched key plus _hf; when it is present, the raw value
                                // is converted back into the form the prompt expects, and
                                // otherwise the raw value is stored.
                                string hiddenFieldData = Request.Form[formKeys[i] + "_hf"];

                                if(!string.IsNullOrEmpty(hiddenFieldData))
                                    promptNewValue = GetTranslatedPromptData(promptNewValue, hiddenFieldData);

                                break;
                            }
                        }
                    }

                    // A value is written only when one was found and it differs from the current
                    // one. A KeyNotFoundException for an unknown prompt name is ignored, so the
                    // remaining prompts are still processed.
                    try
                    {
                        // Try to set the prompt value, but do not throw some bizarre exception
                        // If a prompt isn't found, just don't worry about it.
                        if (promptNewValue != null && format.Prompts[promptName].Value != promptNewValue)
                            format.Prompts.SetPrompt(promptName, promptNewValue);
                    }
                    catch (KeyNotFoundException)
                    {
                        // Do nothing, it's okay - move on
                    }
                }
            }
        }

        /// <summary>
        /// Translates the data from the prompt date/time/number to the format used in the format doc.
        /// </summary>
        /// <param name="itemValue"></param>
        /// <param name="hiddenFieldData"></param>
        /// <returns></returns>
        private string GetTranslatedPromptData(string itemValue, string hiddenFieldData)
        {
            // Converts a posted control value back into the prompt's stored form using the hidden
            // field lines, returning it unchanged when there are fewer than three lines. Types are
            // compared in lower case against the enum names written by AddWPSXmlPromptObject, so
            // DatePicker matches datepicker; types without a case below, including unknown ones,
            // also return the value unchanged.
            string itemType = string.Empty;
            string dataType = string.Empty;
            string cultureName = string.Empty;
            string normalizedDateTimeFormat = string.Empty;
            string systemDateTimeFormat = string.Empty;

            // Replace windows return characters (since the browser uses unix ones)
            hiddenFieldData = hiddenFieldData.Replace("\r", "");

            string[] tempData = hiddenFieldData.Split('\n');

            if (tempData.Length > 2)
            {
                itemType = tempData[0].ToLowerInvariant();
                dataType = tempData[1].ToLowerInvariant();
                cultureName = tempData[2];
            
            }
            else
                return itemValue;

            // For dropdowns, everything after the Substitutions marker line is passed on as the
            // substitution list; a dropdown without substitutions keeps its posted value.
            if(itemType == "dropdown") // Do dropdown specific conversin here
            {
                if (hiddenFieldData.Contains("Substitutions\n"))
                {
                    int indexOfSubs = hiddenFieldData.IndexOf("Substitutions\n") + "Substitutions\n".Length;

                    return DropdownControl.GetControlValueFromWebRequest(itemValue, hiddenFieldData.Substring(indexOfSubs));
                }

                return itemValue;
            }

            // The fourth and fifth lines are the control's own format and the data source format
            // for date, time and calendar objects; a number object's data ends in a newline, so
            // its fourth line is blank.
            if(tempData.Length > 3)
                normalizedDateTimeFormat = tempData[3].Replace("\r", "");

            if (tempData.Length > 4)
                systemDateTimeFormat = tempData[4].Replace("\r", "");

            CultureInfo culture;

            // If the stored culture name cannot be turned into a CultureInfo, the current thread's
            // culture is used instead.
            try
            {
                culture = new CultureInfo(cultureName);
            }
            catch
            {
                culture = Thread.CurrentThread.CurrentCulture;
            }

            switch (itemType)
            {
                case "datepicker":
                    {
                        return DatePickerControl.GetControlValueFromWebRequest(itemValue, dataType,
                            culture, normalizedDateTimeFormat, systemDateTimeFormat);
                    }
                case "timepicker":
                    {
                        return TimePickerControl.GetControlValueFromWebRequest(itemValue, dataType,
                            culture, normalizedDateTimeFormat, systemDateTimeFormat);
                    }
                case "calendar":
                    {
                        return CalendarControl.GetControlValueFromWebRequest(itemValue, dataType,
                            culture, normalizedDateTimeFormat, systemDateTimeFormat);
                    }
                case "numeric":
                    {
                        return NumericControl.GetControlValueFromWebRequest(itemValue, dataType, culture);
                    }
            }

            return itemValue;
        }

        /// <summary>
        /// Returns the prompt XML with each prompt object's name replaced by
        /// its sequential prompt control name.
        /// </summary>
        /// <param name="xmlString"></param>
        /// <returns></returns>
        private string FixPrompts(string xmlString)
        {
            // Nodes selected by the union XPath come back in document order, so the first prompt
            // object of any listed type becomes promptControl1 and the second becomes
            // promptControl2. The input is returned unchanged when there is no format or the
            // string is null or empty.
            LabelFormat format = CurrentFormatDoc.Get();

            if (format != null && xmlString != null && xmlString != "")
            {
                int promptNum = 0;

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;

                TextReader tr = new StringReader(xmlString);

                xmlDoc.Load(tr);

                XmlNodeList promptObjects = xmlDoc.SelectNodes("//EDITBOX | //LISTBOX | " +
                    "//DROPDOWN | //RADIOBUTTONGROUP | //CHECKBOX" +
                    " | //DATEPICKER | //CALENDAR | //TIMEPICKER | //NUMBER_CONTROL");

                foreach (XmlNode xn in promptObjects)
                {
                    // Only a direct NAME child is renamed, while UpdateFormatDoc reads each
                    // prompt's name with a descendant search on the original layout.
                    XmlNode objectName = xn.SelectSingleNode("NAME");

                    promptNum++;

                    string promptControlName = "promptControl" + promptNum.ToString();

                    objectName.InnerText = promptControlName;
                }

                // Whitespace preservation is turned on before saving so that Save does not add
                // indentation to the rewritten XML.
                xmlDoc.PreserveWhitespace = true;

                TextWriter xmlOutput = new StringWriter();

                xmlDoc.Save(xmlOutput);

                return xmlOutput.ToString();
            }

            return xmlString;
        }
    }
}
