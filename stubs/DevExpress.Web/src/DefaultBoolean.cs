// Replacement for the DevExpress ASP.NET editors: the three-state boolean of their properties.
namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}
