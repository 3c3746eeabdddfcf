// The class that the ASP.NET compiler generates from the site's Global.asax (Inherits="Global")
// in its namespace ASP; the user controls' code names it. This copy lets the code compile in the
// web application's own assembly; at run time the instance is the class generated from Global.asax.
namespace ASP
{
    public class global_asax : Global
    {
    }
}
