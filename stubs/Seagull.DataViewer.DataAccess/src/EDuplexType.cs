// Stand-in for the viewer's duplex setting of a label view: whether fronts and backs are paired.
namespace Seagull.DataViewer.DataAccess
{
    public enum EDuplexType
    {
        None,
        Duplex
    }
}
