/*
 * Checks BarTender label data against minimum-length rules defined in the format's XML.
 * LoadMinimums reads the prompt layout XML and the query prompt validation XML, and passes each
 * control node to GetMinimumFromNodeIfValid. That method turns an enabled, warning Minimum element
 * with a positive character count and a pad character into a Minimum. CheckMinimums then compares
 * each rule, in load order, with the current value of the named prompt or query prompt. It returns
 * the first rule whose value is too short and puts that value in failedData. The constructor is
 * private and all methods are static, so the class is never instantiated.
 */
using System;
using System.Collections.Generic;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.IO;

using Seagull.BarTender.Print;


public class FormatDataValidator
{
    private FormatDataValidator() { }

    #region Public Method(s)
    /// <summary>
    /// Returns an empty list when the format is null or holds no rule; prompt rules come first,
    /// followed by query prompt rules.
    /// </summary>
    static private List<Minimum> LoadMinimums(LabelFormat labelFormat)
    {
        List<Minimum> results = new List<Minimum>();

        if (labelFormat == null)
            return results;

        string layoutXml;
        XmlDocument doc;
        StringReader oReader;

        if (labelFormat.Prompts != null)
        {
            layoutXml = labelFormat.Prompts.LayoutXML;

            if (!String.IsNullOrEmpty(layoutXml))
            {
                doc = new XmlDocument();
                // With no resolver, the loader does not fetch external entities or DTDs referenced
                // by the XML.
                doc.XmlResolver = null;
                doc.PreserveWhitespace = true;
                oReader = new System.IO.StringReader(layoutXml);
                doc.Load(oReader);

                // Selects every kind of prompt control anywhere in the layout, in document order,
                // because each control is numbered by its position.
                XmlNodeList fieldboxNodes = doc.SelectNodes("//EDITBOX | //LISTBOX | //DROPDOWN | //RADIOBUTTONGROUP | //CHECKBOX");

                int userListId = 0;

                foreach (XmlNode node in fieldboxNodes)
                {
                    XmlNode nameNode = node.SelectSingleNode(".//NAME");
                    string name = nameNode.InnerText;

                    // Control numbers count from 1 across all selected controls, including those
                    // without a rule, so the third control is promptpromptControl3 whether or not
                    // the first two produced a Minimum.
                    userListId++;
                    string controlName = "promptpromptControl" + userListId;

                    Minimum res = GetMinimumFromNodeIfValid(node, name, controlName, Minimum.ControlTypeOptions.Prompt);
                    if (res != null)
                        results.Add(res);
                }
            }
        }

        if (labelFormat.DatabaseConnections != null && labelFormat.DatabaseConnections.QueryPrompts != null && !String.IsNullOrEmpty(labelFormat.DatabaseConnections.QueryPrompts.ValidationXML))
        {
            layoutXml = labelFormat.DatabaseConnections.QueryPrompts.ValidationXML;

            doc = new XmlDocument();
            doc.XmlResolver = null;
            oReader = new System.IO.StringReader(layoutXml);
            doc.Load(oReader);

            XmlNodeList queryPromptNodes = doc.SelectNodes("//QueryPrompt");

            foreach (XmlNode node in queryPromptNodes)
            {
                string name = node.Attributes["Name"].Value;
                // Query prompts are identified by their Name attribute, which serves as both the
                // BarTender name and the control name.
                string controlName = name;

                Minimum res = GetMinimumFromNodeIfValid(node, name, controlName, Minimum.ControlTypeOptions.QueryPrompt);
                if (res != null)
                    results.Add(res);
            }
        }

        return results;
    }
    /// <summary>
    /// Returns null unless the node has a Minimum child whose enabled flag and Warn child are both
    /// true, with a CharacterCount above zero and non-empty PadCharacters; only the first pad
    /// character is kept.
    /// </summary>
    static private Minimum GetMinimumFromNodeIfValid(XmlNode node, string name, string controlName, Minimum.ControlTypeOptions controlType)
    {
        XmlNode minimumNode = node.SelectSingleNode("Minimum");
        if (minimumNode == null)
            return null;

        // The attribute may also be written in lower case
        XmlNode enabledNode = minimumNode.Attributes["Enabled"];

        if (enabledNode == null)
            enabledNode = minimumNode.Attributes["enabled"];

        // Only the exact lower-case text true enables the rule; True or TRUE does not.
        if (enabledNode.Value == "true")
        {
            XmlNode warnNode = minimumNode.SelectSingleNode("Warn");
            if (warnNode.InnerText == "true")
            {
                XmlNode charCountNode = minimumNode.SelectSingleNode("CharacterCount");
                int intCharCount = 0;
                // A count that does not parse stays 0 and so produces no rule.
                int.TryParse(charCountNode.InnerText, out intCharCount);

                if (intCharCount > 0)
                {
                    XmlNode padSideNode = minimumNode.SelectSingleNode("PadSide");
                    XmlNode padCharsNode = minimumNode.SelectSingleNode("PadCharacters");

                    // The PadSide text is matched to the enum names ignoring case.
                    Minimum.PadSideOptions padSide = (Minimum.PadSideOptions)Enum.Parse(typeof(Minimum.PadSideOptions), padSideNode.InnerText, true);

                    if (!string.IsNullOrEmpty(padCharsNode.InnerText))
                    {
                        Minimum minimum = new Minimum(padSide, padCharsNode.InnerText.ToCharArray()[0], intCharCount, controlType, name, controlName);
                        return minimum;
                    }
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Returns null and sets failedData to null when no rule exists or every value meets its
    /// minimum.
    /// </summary>
    static public Minimum CheckMinimums(LabelFormat labelFormat, out string failedData)
    {
        List<Minimum> minimums = LoadMinimums(labelFormat);

        if (minimums.Count == 0)
        {
            failedData = null;
            return null;
        }

        foreach (Minimum minimum in minimums)
        {
            switch (minimum.ControlType)
            {
                case Minimum.ControlTypeOptions.Prompt:
                    // Example: a rule with CharacterCount 5 fails for the value 1234, which has
                    // length 4, and returns that rule with failedData 1234; the value 12345
                    // passes.
                    if (labelFormat.Prompts[minimum.BTName].Value.Length < minimum.CharacterCount)
                    {
                        failedData = labelFormat.Prompts[minimum.BTName].Value;
                        return minimum;
                    }
                    break;
                case Minimum.ControlTypeOptions.QueryPrompt:
                    if (labelFormat.DatabaseConnections.QueryPrompts[minimum.BTName].Value.Length < minimum.CharacterCount)
                    {
                        failedData = labelFormat.DatabaseConnections.QueryPrompts[minimum.BTName].Value;
                        return minimum;
                    }
                    break;
            }
        }

        failedData = null;
        return null;
    }
    #endregion
}
