// Replacement for the DevExpress XtraGrid: how a column's rows are sorted.
namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode
    {
        Default,
        Value,
        DisplayText,
        Custom
    }
}
