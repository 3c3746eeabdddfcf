using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Seagull.BarTender.Print;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using Resources;
using Seagull.BarTender.Print.Database;

public partial class QueryPromptsPanel : PanelControl
{
	#region Code

    private int     m_numQueryPrompts = 0;
    private string  m_errorURL;

    protected void Page_Load(object sender, EventArgs e)
    {
        Config theConfig = (Config)Application["Config"];
        LabelFormat theDoc = CurrentFormatDoc.Get();

        // The panel is built only when the format has prompts and query strings are enabled in
        // config. Otherwise the whole div is hidden.
        if (theDoc != null && theDoc.DatabaseConnections.QueryPrompts.Count > 0
            && theConfig.UseQueryStrings)
        {
            m_numQueryPrompts = theDoc.DatabaseConnections.QueryPrompts.Count;
            if (m_numQueryPrompts > 0 && theConfig.UseQueryStrings)
            {
                // CreateAndTransformXml
                string xmlIn = theDoc.DatabaseConnections.QueryPrompts.ValidationXML;
                TextReader textReader = new StringReader(xmlIn);
                XmlReader navigator = XmlReader.Create(textReader);

                // Create a new XML transform object 
                XslCompiledTransform tranform = new XslCompiledTransform();

                // MapPath ends with a backslash and the file name adds another. Windows path
                // handling accepts the double separator.
                string fileName = Server.MapPath(@"XSL\");

                // Load XSL stylesheet 
                try
                {
                    tranform.Load(fileName + @"\QueryPrompts.xsl");
                }
                catch
                {
                    Session["ErrorString"] = Resources.resource.Error_XSL_Missing;
                    // Redirect ends the response, so the transform below does not run with an
                    // unloaded stylesheet.
                    Response.Redirect(ErrorURL);
                }

                // Initialize XML writer in order to set up the transform 
                StringBuilder outputBuilder = new StringBuilder();
                XmlWriterSettings settings = tranform.OutputSettings.Clone();
                // Turning off the character check stops invalid XML characters in prompt text from
                // making the transform fail.
                settings.CheckCharacters = false;

                XmlWriter textWriter = XmlWriter.Create(outputBuilder, settings);

                // Transform XML 
                try
                {
                    tranform.Transform(navigator, textWriter);
                    string xmlOut = outputBuilder.ToString();
                    // Write generated HTML to string
                    divQueryPrompts.Controls.Add(new LiteralControl(xmlOut));
                } 
                catch
                {
                    // Any transform failure hides the panel and does not show a partial page.
                    Visible = false;
                }
            } 
            else
                Visible = false;

            AddMobileSpacer();
            
        }//else do not show query prompts
        else
            divQueryPrompts.Visible = false;
    }//end Page_Load


    /// <summary>
    /// This function will check to see if we need to show the query promtps.
    /// This panel can only be displayed if the values are set to true
    /// </summary>
    /// <returns></returns>
    public override bool DeterminePanelVisibility()
    {

        this.MainVisibleDiv = divQueryPrompts;

        Config theConfig = (Config)Application["Config"];
        LabelFormat theDoc = CurrentFormatDoc.Get();

        //adjust visibility to show or hide
        if (theDoc == null || theDoc.DatabaseConnections.QueryPrompts.Count == 0 ||
            !theConfig.UseQueryStrings)
        {
            Visible = false;
            return false;
        }//end if
        else
            return true;
    }//end DeterminePanelVisibility


    public override void UpdateFormatDoc()
    {
        Config theConfig = (Config)Application["Config"];
        LabelFormat theDoc = CurrentFormatDoc.Get();

        if (theDoc == null)
            return;

        m_numQueryPrompts = theDoc.DatabaseConnections.QueryPrompts.Count;

        if (m_numQueryPrompts > 0 && theConfig.UseQueryStrings)
        {
            //Get query prompts from the htmlInputText elements
            foreach (QueryPrompt prompt in theDoc.DatabaseConnections.QueryPrompts)
            {
                // An empty value falls back to the default reply, so the form's own prefilled
                // default does not count as a change.
                string inData = string.IsNullOrEmpty(prompt.Value) ? prompt.DefaultReply : prompt.Value;
                string outData = UpdateDataIfInput(inData, prompt.Name);
                if (string.IsNullOrEmpty(prompt.DefaultReply))
                {
                    if (inData != outData)
                        prompt.Value = outData;
                }
                else 
                {
                    // When a default exists, the value is written whenever the result is not the
                    // default. This keeps a value set explicitly to non-default even if the post
                    // did not change it.
                    if (inData != outData || outData != prompt.DefaultReply)
                        prompt.Value = outData;
                }
            }//end foreach query prompt                      
        }//end if query prompts
        else
            Visible = false;
    }//end UpdateFormatDoc


    #region Public properties

    /// <summary>
    /// Only valid after Page_Load or UpdateFormatDoc has set the count. Before that it is false.
    /// </summary>
    public bool HasQueryPrompts
    {
        get { return m_numQueryPrompts > 0;  }
    }//end HasQueryPrompts


    public string ErrorURL
    {
        get { return m_errorURL; }
        set { m_errorURL = value; }
    }//end ErrorURL
    #endregion Public Properties

    #endregion Code

}//end class
