// Stand-in for the viewer's common shape of a printed label row (label, label object, label details).
namespace Seagull.DataViewer.DataAccess
{
    public interface ILabelDetails
    {
        int PrintedLabelID { get; }
        int PrintJobID { get; }
        int PrintedPageNumber { get; }
        int PageNumber { get; }
        int LabelNumber { get; }
        bool Back { get; }
        bool Blank { get; }
    }
}
