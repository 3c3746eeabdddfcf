using System;

//! <summary>
//! \brief This is a class, which contains constants for the entire library.
//! \nosubgrouping
//! </summary>
namespace LibCommon
{
    //! <summary>
    //! \brief This class is used to hold constants and is a dictionary for all the 
    //! <br/>constants which will be in essentially all applications using this library
    //!\nosubgrouping
public class Constants
    {
        /// <summary>
        /// Only static members are used, so an instance carries no state.
        /// </summary>
        public Constants()
        {
        }

        //! \brief This is the utility name used in the SWS license.
        public static readonly String UtilityName = "XML2TXT";

        //! \brief This is the security tip for any message boxes concerning permission problems.
        public static readonly String SecurityTip =
                        "Please review your account permissions. " +
                        "If you are running from a network location, " +
                        "please review your .NET configuration.";

        //! \brief This is the trigger file name string, which is used for '.trg' files.
        public static readonly String TriggerFileName = "<Trigger File Name>";
    }
}
