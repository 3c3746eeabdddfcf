// Stand-in for the viewer's duplex rules: which front and back belong together, and which blank
// labels go with a reprint so that sheets keep their sides.
using System.Collections;
using System.Collections.Generic;

namespace Seagull.DataViewer.DataAccess
{
    public static class DuplexLabelHelper
    {
        /// <summary>
        /// True for the two sides of one label: same job and sheet, same place, one front and one back.
        /// </summary>
        public static bool IsComplementaryLabel(ILabelDetails label, ILabelDetails other, EDuplexType duplexType)
        {
            return duplexType != EDuplexType.None &&
                label.PrintJobID == other.PrintJobID &&
                label.Back != other.Back &&
                label.PageNumber == other.PageNumber &&
                label.LabelNumber == other.LabelNumber;
        }

        /// <summary>
        /// The label IDs in print order (the order of labelDetails) with the blank labels of each sheet
        /// that holds one of them; IDs the details do not list keep their place at the end.
        /// </summary>
        public static List<int> GetRecordsAndBlankPages(List<int> labelIds, IList labelDetails, object state)
        {
            List<ILabelDetails> selected = new List<ILabelDetails>();
            foreach (object row in labelDetails)
            {
                ILabelDetails details = row as ILabelDetails;
                if (details != null && labelIds.Contains(details.PrintedLabelID))
                    selected.Add(details);
            }

            List<int> result = new List<int>();
            foreach (object row in labelDetails)
            {
                ILabelDetails details = row as ILabelDetails;
                if (details == null)
                    continue;
                if (labelIds.Contains(details.PrintedLabelID) || (details.Blank && OnSheetOf(details, selected)))
                    result.Add(details.PrintedLabelID);
            }
            foreach (int id in labelIds)
            {
                if (!result.Contains(id))
                    result.Add(id);
            }
            return result;
        }

        private static bool OnSheetOf(ILabelDetails blank, List<ILabelDetails> selected)
        {
            foreach (ILabelDetails label in selected)
            {
                if (label.PrintJobID == blank.PrintJobID && label.PageNumber == blank.PageNumber)
                    return true;
            }
            return false;
        }
    }
}
