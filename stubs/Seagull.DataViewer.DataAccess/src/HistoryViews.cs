// Stand-in for the viewer's print-history views: the SELECTs over the system database (tables
// BtPrintJobs, BtPrintJobNames, BtPrintedLabels, Printers, Servers, BtFormatFileNames,
// BtPrintJobOptions, BtOutputFileNames) that its persistent classes are read from. A job without
// a name shows its label format's.
namespace Seagull.DataViewer.DataAccess
{
    internal static class HistoryViews
    {
        public const string PrintJobs =
            "(SELECT j.PrintJobID AS PrintJobID, COALESCE(jn.Name, f.Name) AS JobName, p.Name AS PrinterName, " +
            "s.Name AS ServerName, s.Domain AS Domain, o.PrintToFile AS PrintToFileNonLocalized, " +
            "n.Name AS PrintToFileFilename, j.FormatID AS FormatID, j.TotalLabels AS TotalLabels " +
            "FROM BtPrintJobs j " +
            "LEFT JOIN Printers p ON p.PrinterID = j.PrinterID " +
            "LEFT JOIN Servers s ON s.ServerID = j.ServerID " +
            "LEFT JOIN BtFormatFileNames f ON f.FileNameID = j.FormatFileNameID " +
            "LEFT JOIN BtPrintJobNames jn ON jn.NameID = j.NameID " +
            "LEFT JOIN BtPrintJobOptions o ON o.PrintJobID = j.PrintJobID " +
            "LEFT JOIN BtOutputFileNames n ON n.FileNameID = o.PrintToFilenameID)";

        public const string PrintJobSummaries =
            "(SELECT j.PrintJobID AS PrintJobID, COALESCE(jn.Name, f.Name) AS JobName, p.Name AS PrinterName, " +
            "(SELECT COUNT(*) FROM BtPrintedLabels l WHERE l.PrintJobID = j.PrintJobID AND COALESCE(l.IsBlank, 0) = 0) AS TotalLabels " +
            "FROM BtPrintJobs j " +
            "LEFT JOIN Printers p ON p.PrinterID = j.PrinterID " +
            "LEFT JOIN BtFormatFileNames f ON f.FileNameID = j.FormatFileNameID " +
            "LEFT JOIN BtPrintJobNames jn ON jn.NameID = j.NameID)";

        /// <summary>
        /// Printed labels; PageNumber is the sheet's front page, so a back shares it with its front.
        /// </summary>
        public const string PrintedLabels =
            "(SELECT l.PrintedLabelID AS PrintedLabelID, l.PrintJobID AS PrintJobID, " +
            "l.PrintedPageNumber AS PrintedPageNumber, l.LabelNumber AS LabelNumber, " +
            "l.JobLabelNumber AS JobLabelNumber, l.IsBack AS Back, l.IsBlank AS Blank, " +
            "CASE WHEN l.IsBack = 1 THEN l.PrintedPageNumber - 1 ELSE l.PrintedPageNumber END AS PageNumber " +
            "FROM BtPrintedLabels l)";
    }
}
