using System.Linq;

//! <summary>
//! \brief This class holds a minimum prompt or query prompt. <br/>This class simply stores the data from the <Minimum> section of the config file.
//! \nosubgrouping
//! </summary>
public class Minimum
{
    //! \brief The ControlTypeOptions enum defines two kinds of prompts which the Minimum Prompt wishes to find.
    public enum ControlTypeOptions
    {
        //! \brief This minimum prompt refers to a prompt that can be found in the XML file's
        //! \b PromptXml section...ie a typical variables <b>Enter Text,</b> <b>Choice,</b> etc.
        Prompt,
        //! \brief This is a Query prompt...these only have to do with SQL and databases/tables/fields/etc.
        QueryPrompt
           
    }
     //! \brief The PadSideOptions enum defines where to add padding to the minimum prompt.            
    public enum PadSideOptions
    {
        //! \brief This will pad the text to the left of the minimum prompt.
        Left,
        //! \brief This will pad the text to the right of the minimum prompt.
        Right
    }

    /// <summary>
    /// All fields are set only through the constructor, so an instance never changes after
    /// creation.
    /// </summary>
    private PadSideOptions m_padSide;
    private char m_padCharacter;
    private int m_characterCount;
    private ControlTypeOptions m_controlType;
    private string m_controlName;
    private string m_btName;

    /// <summary>
    /// Constructor to set up the minimum prompt.
    /// </summary>
    /// <param name="padSide">The PadSideOptions</param>
    /// <param name="padCharacter">The character which should be used to pad text, eg a lowercase "a"</param>
    /// <param name="characterCount">The number of <b>\e PadCharacter</b></param>
    /// <param name="type">The ControlType</param>
    /// <param name="btName">The Bartender Text Which should be used for the text.</param>
    /// <param name="controlName">The Control Name which should be used 
    /// <br/> to check for this piece of text in the specified prompt object
    /// <br/> which is dependent on ControlType</param>
    public Minimum(PadSideOptions padSide, char padCharacter, int characterCount,
                   ControlTypeOptions type, string btName, string controlName)
    {
        m_padSide = padSide;
        m_padCharacter = padCharacter;
        // No range is enforced on the count; zero or negative values are stored as given.
        m_characterCount = characterCount;
        m_controlType = type;
        m_btName = btName;
        m_controlName = controlName;
    }
 
    public PadSideOptions PadSide
    {
        get
        {
            return m_padSide;
        }
    }

    public char PadCharacter
    {
        get
        {
            return m_padCharacter;
        }
    }

    public int CharacterCount
    {
        get
        {
            return m_characterCount;
        }
    }

    public string ControlName
    {
        get
        {
            return m_controlName;
        }
    }

    public ControlTypeOptions ControlType
    {
        get
        {
            return m_controlType;
        }
    }

    public string BTName
    {
        get
        {
            return m_btName;
        }
    }
}
