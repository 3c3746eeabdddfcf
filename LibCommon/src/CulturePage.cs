/*
 * Applies the culture stored in the application's shared Config to every page derived from this
 * class.
 */
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

public class CulturePage : Page
{		
    protected override void InitializeCulture()
    {
        Config config = (Config)Application["Config"];
        if (config != null)
            Common.SetCulture(config.Culture);
    }
}
