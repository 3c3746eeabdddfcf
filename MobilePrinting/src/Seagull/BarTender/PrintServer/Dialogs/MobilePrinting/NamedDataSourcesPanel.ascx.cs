namespace Seagull.BarTender.PrintServer.Dialogs.MobilePrinting
{
    using System;
    using Seagull.BarTender.Print;
    using System.Collections.Specialized;
    using System.Xml;
    using System.IO;

    public partial class NamedDataSourcesPanel : PanelControl
    {
        /// <summary>
        /// The number of substrings we have.
        /// </summary>
        private int m_nNumSubStrings = 0;

        /// <summary>
        /// Holds data sources linked with prompts.
        /// The web form/MP app will set all named data sources with prompts to the prompt values
        /// even if they were a).Hidden or b).Marked as read only.  If the user didn't set a prompt
        /// and the named data source should be hidden or read only, it will use a different value.
        /// Conclusion:  Don't show named data sources that are linked with prompts in the MP app. (In this dialog)
        /// </summary>
        private StringDictionary m_dataSourcesLinkedWithPrompts = new StringDictionary();

        /// <summary>
        /// The URL to redirect to
        /// </summary>
        private string m_errorURL;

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
            Config config = (Config)Application["Config"];
            LabelFormat format = CurrentFormatDoc.Get();

            m_nNumSubStrings = 0;

            if (format != null && format.SubStrings.Count > 0 && config.UseSubstrings)
            {
                string layoutXML = format.Prompts.LayoutXML;

                if (!string.IsNullOrEmpty(layoutXML))
                {
                    TextReader tr = new StringReader(layoutXML);

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;

                    xmlDoc.Load(tr);

                    // Every DataSourceName in the layout counts as linked to a prompt, whatever
                    // element it sits under. Duplicates and empty names are ignored.
                    XmlNodeList namedDataSourceNames = xmlDoc.SelectNodes("//DataSourceName");

                    foreach (XmlNode childNode in namedDataSourceNames)
                    {
                        string dataSourceName = childNode.InnerText;

                        if (!string.IsNullOrEmpty(dataSourceName)&&
                            !m_dataSourcesLinkedWithPrompts.ContainsKey(dataSourceName))
                         m_dataSourcesLinkedWithPrompts.Add(dataSourceName, dataSourceName);
                    }
                }

                foreach (SubString substring in format.SubStrings)
                {
                    // Skip substrings whose names start with "x" and substrings linked with a prompt.
                    if (substring.Name.StartsWith("x") || m_dataSourcesLinkedWithPrompts.ContainsKey(substring.Name))
                        continue;

                    AddLabelledTextToTable(tblSubStrings, substring.Name, substring.Value);

                    m_nNumSubStrings++;
                }

                // Mobile spacer
                AddMobileSpacer();
            }

            // The panel is shown only if at least one substring passed the filters above.
            if (m_nNumSubStrings == 0)
                Visible = false;
            else
                Visible = true;
        }

        /// <summary>
        /// Gets a value indicating whether there are substrings to output.
        /// </summary>
        public bool HasSubstrings
        {
            get
            {
                return m_nNumSubStrings > 0;
            }
        }

        /// <summary>
        /// Used to determine if this particular tab should be visible on the screen.
        /// </summary>
        /// <returns>true if this control should be visible, false otherwise</returns>
        public override bool DeterminePanelVisibility()
        {
            MainVisibleDiv = divSubStrings;

            Config config = (Config)Application["Config"];
            LabelFormat format = CurrentFormatDoc.Get();

            if (format == null || !config.UseSubstrings || format.SubStrings.Count == 0)
            {
                Visible = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used to update the FormatDoc with user input.
        /// </summary>
        public override void UpdateFormatDoc()
        {
            Config config = (Config)Application["Config"];
            LabelFormat format = CurrentFormatDoc.Get();

            if (format == null)
                return;

            // This resets the count to the total number of substrings, not the filtered count from
            // Page_Load, so HasSubstrings can change after an update.
            m_nNumSubStrings = format.SubStrings.Count;

            if (m_nNumSubStrings > 0 && config.UseSubstrings)
            {
                foreach (SubString substring in format.SubStrings)
                {
                    // Every substring goes through this, including hidden and prompt-linked ones,
                    // with the current value passed in as the fallback when no input was posted.
                    string newValue = UpdateDataIfInput(substring.Value, substring.Name);
                    substring.Value = newValue;
                }
            }
        }
    }
}
