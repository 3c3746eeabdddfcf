using System;
using System.Collections.Generic;
using DevExpress.XtraGrid.Views.Grid;
using Seagull.DataViewer.DataAccess;

using Seagull.BtSystem.Support;
using System.Collections;
using System.Windows.Forms;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using Seagull.BtSystem.BtStringResources;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid;
using DevExpress.Utils.Menu;
using System.Drawing;
using DevExpress.XtraGrid.Menu;
using Seagull.BtSystem.DevExpressUtil;

namespace Seagull.DataViewer.BarTender
{
    /// <summary>
    /// Grid view for print history that adds a reprint item to the row context menu and expands
    /// selections so duplex fronts and backs are reprinted together.
    /// </summary>
    public class ReprintGridView : SGridView
    {
        protected const string PrintedPageNumber = "PrintedPageNumber";
        protected const string PageNumber = "PageNumber";
        protected const string JobLabelNumber = "JobLabelNumber";
        protected const string PrintJobID = "PrintJobID";

        private Type m_objectType;
        private bool? m_labelBacks;
        private EDuplexType m_duplexType;
        private bool m_blankPages;
        private XPServerCollectionSource m_labelDetails;
        private bool m_asyncDataSource;

        #region Properties

        /// <summary>
        /// The data object type is read once from the grid's server or instant feedback source and
        /// cached; it stays null until a data source of either kind is bound.
        /// </summary>
        private Type ObjectType
        {
            get
            {
                if (m_objectType == null && GridControl != null)
                {
                    XPServerCollectionSource source = GridControl.DataSource as XPServerCollectionSource;
                    XPInstantFeedbackSource ifSource = GridControl.DataSource as XPInstantFeedbackSource;
                    if (source != null)
                    {
                        m_objectType = source.ObjectType;
                    }
                    else if (ifSource != null)
                    {
                        m_objectType = ifSource.ObjectType;
                    }
                }

                return m_objectType;
            }
        }

        /// <summary>
        /// Computed lazily; FindLabelBacks returns null with one row or none, so the scan runs
        /// again on the next call until it gets an answer.
        /// </summary>
        public bool HasLabelBacks
        {
            get
            {
                if (!m_labelBacks.HasValue)
                    m_labelBacks = FindLabelBacks();

                if (m_labelBacks.HasValue)
                    return m_labelBacks.GetValueOrDefault();
                return false;
            }
        }


        internal bool HasBlankPages
        {
            get { return m_blankPages; }
            set { m_blankPages = value; }
        }


        internal XPServerCollectionSource LabelDetailSource
        {
            set { m_labelDetails = value; }
        }

        internal EDuplexType DuplexType
        {
            get { return m_duplexType; }
            set { m_duplexType = value; }
        }

        #endregion Properties

        /// <summary>
        /// Indicates whether this report is backed by an asynchronous data source; if not, we assume it is a regular data source.
        /// This setting controls how we search for selected rows.
        /// </summary>
        internal bool HasAsyncDataSource
        {
            get { return m_asyncDataSource; }
            set { m_asyncDataSource = value; }
        }

        #region Event Handlers

        /// <summary>
        /// Dispatches on the bound object type; any other type does nothing, and every exception is
        /// swallowed so a failed reprint never reaches the menu handler.
        /// </summary>
        public void Reprint(int[] rowHandles)
        {
            try
            {
                if (ObjectType == typeof(LabelObject))
                    ReprintLabelObject(rowHandles);
                else if (ObjectType == typeof(PrintJobSummary))
                    ReprintPrintSummary(rowHandles);
                else if (ObjectType == typeof(PrintJob))
                    ReprintPrintDetails(rowHandles);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Data rows are always reprintable; group rows only in the label view and only when
        /// grouped by printed page number or job label number.
        /// </summary>
        public bool IsRowReprintable(int rowHandle)
        {
            if (rowHandle >= 0)
                return true;
            
            if (ObjectType == typeof(LabelObject))
            {
                int groupLevel = GetRowLevel(rowHandle);
                foreach (GridColumn column in Columns)
                {
                    if (groupLevel == column.GroupIndex)
                    {
                        if (column.FieldName == PrintedPageNumber ||
                            column.FieldName == JobLabelNumber)
                            return true;
                    }
                }
            }

            return false;
        }
        #endregion Event Handlers

        public void ResetLabelBacks()
        {
            m_labelBacks = null;
        }

        /// <summary>
        /// Gets selected front-back rows.
        /// </summary>
        /// <returns></returns>
        public int[] GetSelectedFrontBacks()
        {
            List<int> selectedRows = new List<int>(GetSelectedRows());
            List<int> frontBackRows = new List<int>();

            if (!HasLabelBacks)
            {
                return selectedRows.ToArray();
            }

            if (m_duplexType == EDuplexType.None)
            {
                return null;
            }

            foreach (int rowHandle in selectedRows)
            {
                int front = int.MinValue;
                int back = int.MinValue;
                LabelObject label = null;
                bool isGroupRecord = false;
                if (rowHandle < 0)
                {
                    int groupLevel = GetRowLevel(rowHandle);
                    foreach (GridColumn column in Columns)
                    {
                        if (groupLevel == column.GroupIndex)
                        {
                            // A page group row already covers both sides, so it is passed through
                            // without looking for a companion.
                            isGroupRecord = column.FieldName == PrintedPageNumber;
                            if (isGroupRecord)
                                break;
                        }
                    }

                    if (isGroupRecord)
                    {
                        frontBackRows.Add(rowHandle);
                        continue;
                    }
                }

                if (HasAsyncDataSource)
                {
                    label = new LabelObject();
                    if (!DxGridUtility.GetGridRowAsObject(this, rowHandle, label))
                        continue;
                }
                //If the report doesn't have an async data source, we cast the grid row directly
                else
                {
                    label = GetRow(rowHandle) as LabelObject;
                }

                if (label != null)
                {
                    if (label.Back)
                    {
                        back = rowHandle;
                        front = FindCompanionRow(label, selectedRows);
                    }
                    else
                    {
                        front = rowHandle;
                        back = FindCompanionRow(label, selectedRows);
                    }

                    // int.MinValue marks a side with no companion found; Contains keeps a pair
                    // selected from both ends from being added twice.
                    if (front != int.MinValue && !frontBackRows.Contains(front))
                        frontBackRows.Add(front);

                    if (back != int.MinValue && !frontBackRows.Contains(back))
                        frontBackRows.Add(back);
                }
            }

            return frontBackRows.ToArray();
        }

        #region Implementation

        /// <summary>
        /// Builds one de-duplicated list of printed label IDs across all rows, then sends a single
        /// reprint using the last row's label for the job settings.
        /// </summary>
        private void ReprintLabelObject(int[] rowHandles)
        {
            List<int> labelsForReprint = new List<int>();
            List<int> rowLabelIds = new List<int>();
            LabelObject labelObjectToPrint = null;

            foreach (int rowHandle in rowHandles)
            {
                if (HasAsyncDataSource)
                {
                    LabelObject labelObject = new LabelObject();
                    labelObjectToPrint = DxGridUtility.GetGridRowAsObject(this, rowHandle, labelObject) ? labelObject : null;
                }
                //If the report doesn't have an async data source, we cast the grid row directly
                else
                {
                    labelObjectToPrint = GetRow(rowHandle) as LabelObject;
                }

                //Check the LabelObject to see if we already have the row in hand... If not, error out
                if (labelObjectToPrint == null)
                    throw new Exception("Error generating label ID list: unable to find all labels in database!");

                // Cleared per row so each row's IDs are merged into the overall list only once.
                rowLabelIds.Clear();

                bool isGroupRecord = false;
                if (rowHandle < 0)
                {
                    int groupLevel = GetRowLevel(rowHandle);
                    foreach (GridColumn column in Columns)
                    {
                        if (groupLevel == column.GroupIndex)
                        {
                            isGroupRecord = column.FieldName == PrintedPageNumber;
                            if (isGroupRecord)
                                break;
                        }
                    }
                }

                if (isGroupRecord)
                {
                    string filter = null;
                    //Non-duplexing group records use page units - map through Printed Page Number
                    if (DuplexType == EDuplexType.None)
                    {
                        filter = PrintedPageNumber + " = " + labelObjectToPrint.PrintedPageNumber.ToString() +
                            " AND " + PrintJobID + " = " + labelObjectToPrint.PrintJobID.ToString();
                        CriteriaOperator criteria = CriteriaOperator.Parse(filter);
                        XPServerCollectionSource source = XpoCollectionUtility.CreateServerCollection(typeof(Label), criteria);
                        IList records = XpoCollectionUtility.GetIList(source);

                        if (records.Count == 0)
                            throw new Exception("Error building label ID list: invalid page ID");

                        for (int i = 0; i < records.Count; i++)
                        {
                            Label label = records[i] as Label;
                            if (label != null)
                                rowLabelIds.Add(label.PrintedLabelID);
                        }
                    }
                    //To print a flip sheet group, get the associated page numbers
                    else
                    {
                        // For a duplex group the grouped value is matched against PageNumber in
                        // label details, which list both sides of the sheet.
                        filter = PageNumber + " = " + labelObjectToPrint.PrintedPageNumber.ToString() +
                            " AND " + PrintJobID + " = " + labelObjectToPrint.PrintJobID.ToString();
                        CriteriaOperator criteria = CriteriaOperator.Parse(filter);
                        XPServerCollectionSource source = XpoCollectionUtility.CreateServerCollection(typeof(LabelDetails), criteria);
                        IList records = XpoCollectionUtility.GetIList(source);

                        if (records.Count == 0)
                            throw new Exception("Error building label ID list: invalid page ID");

                        bool hasFront = false;
                        bool hasBack = false;

                        //Get label types up front - no need to process the loop otherwise
                        for (int i = 0; i < records.Count; i++)
                        {
                            LabelDetails label = records[i] as LabelDetails;
                            if (label != null)
                            {
                                if (label.Back)
                                    hasBack = true;
                                else
                                    hasFront = true;
                            }

                            if (hasBack && hasFront)
                                break;
                        }

                        if (!hasBack && !hasFront)
                            throw new Exception("Error building label ID list: no label sides found");

                        // When both sides exist only fronts are walked, each followed straight
                        // away by its complementary back, so the list reads front, back, front,
                        // back; with one side only every label is taken in order.
                        for (int i = 0; i < records.Count; i++)
                        {
                            LabelDetails label = records[i] as LabelDetails;

                            if (label != null)
                            {
                                if ((hasBack == true) && (hasFront == true))
                                {
                                    if (label.Back == false)
                                    {
                                        rowLabelIds.Add(label.PrintedLabelID);

                                        for (int j = 0; j < records.Count; j++)
                                        {
                                            LabelDetails bkLabel = records[j] as LabelDetails;

                                            if ((bkLabel != null) && (bkLabel.Back == true) &&
                                                DuplexLabelHelper.IsComplementaryLabel(label, bkLabel, DuplexType))
                                            {
                                                rowLabelIds.Add(bkLabel.PrintedLabelID);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                    rowLabelIds.Add(label.PrintedLabelID);
                            }
                        }
                    }
                }
                else
                {
                    rowLabelIds.Add(labelObjectToPrint.PrintedLabelID);
                }

                foreach (int labelId in rowLabelIds)
                {
                    if (!labelsForReprint.Contains(labelId))
                        labelsForReprint.Add(labelId);
                }
            }

            // Blank pages are inserted only when enabled and a label detail source has been
            // supplied.
            if (HasBlankPages && m_labelDetails != null)
            {
                labelsForReprint = DuplexLabelHelper.GetRecordsAndBlankPages(labelsForReprint,
                    XpoCollectionUtility.GetIList(m_labelDetails), null);
            }

            // The first open form is used as the owner for help topics.
            ReprintJob job = new ReprintJob(Application.OpenForms[0]);
            job.AddReprint(labelObjectToPrint, labelsForReprint.ToArray());
            job.Execute();
        }

        private void ReprintPrintSummary(int[] rowHandles)
        {
            ReprintJob job = new ReprintJob(Application.OpenForms[0]);
            foreach (int rowHandle in rowHandles)
            {
                PrintJobSummary jobSummary = DxGridUtility.GetRowObjectById<PrintJobSummary>(this, rowHandle, PrintJobID);
                if (jobSummary != null)
                    job.AddReprint(jobSummary);
            }
            job.Execute();
        }

        private void ReprintPrintDetails(int[] rowHandles)
        {
            ReprintJob job = new ReprintJob(Application.OpenForms[0]);
            foreach (int rowHandle in rowHandles)
            {
                PrintJob jobDetail = GetRow(rowHandle) as PrintJob;
                if (jobDetail != null)
                    job.AddReprint(jobDetail);
            }
            job.Execute();
        }

        protected override void ShowRowMenu(object sender, PopupMenuShowingEventArgs e)
        {
			try
			{
				if (ObjectType != typeof(LabelObject) &&
					ObjectType != typeof(PrintJobSummary) &&
					ObjectType != typeof(PrintJob))
					return;

				GridView view = sender as GridView;
				if (view == null)
					return;

				bool reprintPage = false;

				// On group rows the menu only appears in the label view when grouped by printed
				// page number or job label number; any other grouping shows no reprint item.
				if (e.HitInfo.RowHandle < 0)
				{
					//The reprint this page option only appears when right-clicking on either 
					//Print Job Label Number (non-duplex job) or Printed Page Number (page in a duplex job)
					//Any other choice results in no context menu!
					if (ObjectType == typeof(LabelObject))
					{
						int groupLevel = view.GetRowLevel(e.HitInfo.RowHandle);
						foreach (GridColumn column in view.Columns)
						{
							if (groupLevel == column.GroupIndex)
							{
								if (column.FieldName == PrintedPageNumber)
								{
									reprintPage = true;
									break;
								}
								else if (column.FieldName != JobLabelNumber)
                                    return;
							}
						}
					}
					else
						return;
				}

				string reprintText = null;
				bool enableReprintMenuItem = true;
				if (ObjectType == typeof(LabelObject))
				{
					reprintText = reprintPage ? BtStrings.IDS_REPRINT_THIS_PAGE : BtStrings.IDS_REPRINT_THIS_LABEL;
				}
				else
				{
					reprintText = BtStrings.IDS_REPRINT_CONTEXT;

					if (ObjectType == typeof(PrintJobSummary))
					{
						PrintJobSummary summary =
							DxGridUtility.GetRowObjectById<PrintJobSummary>(this, e.HitInfo.RowHandle, PrintJobID);

						// A summary with zero labels, or one that cannot be loaded, still shows
						// the item but disabled.
						if ((summary == null) || summary.TotalLabels == 0)
							enableReprintMenuItem = false;
					}
				}

				DXMenuItem menuItem = new DXMenuItem(reprintText);
				menuItem.Enabled = enableReprintMenuItem;
				menuItem.Image = Properties.Resources.Print;
				menuItem.Tag = e.HitInfo.RowHandle;
				menuItem.Click += new EventHandler(reprintItem_Click);
				e.Menu.Items.Add(menuItem);
			}
			catch (Exception)
			{
			}
        }

        void reprintItem_Click(object sender, EventArgs e)
        {
			try
			{
				// The click ignores the row stored in Tag and reprints the whole selection with
				// duplex companions added.
				Reprint(GetSelectedFrontBacks());
			}
			catch (Exception)
			{
			}
        }

        /// <summary>
        /// Scans unselected rows only, since selected rows are handled on their own, and returns
        /// the first complementary side or int.MinValue when none matches.
        /// </summary>
        private int FindCompanionRow(LabelObject label, List<int> selectedRows)
        {
            for (int i = 0; i < RowCount; i++)
            {
                if (!selectedRows.Contains(i))
                {
                    ILabelDetails row = null;
                    if (HasAsyncDataSource)
                    {   
                        LabelObject labelObject = new LabelObject();
                        if (!DxGridUtility.GetGridRowAsObject(this, i, labelObject))
                            continue;

                        row = labelObject;
                    }
                    else
                    {
                        row = GetRow(i) as ILabelDetails;
                    }

                    if (row != null)
                    {
                        if (DuplexLabelHelper.IsComplementaryLabel(label, row, m_duplexType))
                            return i;
                    }
                }
            }

            return int.MinValue;
        }

        /// <summary>
        /// Returns true as soon as a back side is found, false when labels exist but none is a
        /// back, and null when there are fewer than two rows or no label rows could be read.
        /// </summary>
        private bool? FindLabelBacks()
        {
            if (RowCount <= 1)
                return null;

            bool foundLabelObject = false;
            for (int i = 0; i < RowCount; i++)
            {
                LabelObject labelObject = null;
                if (HasAsyncDataSource)
                {
                    labelObject = new LabelObject();
                    if (!DxGridUtility.GetGridRowAsObject(this, i, labelObject))
                        continue;
                }
                else
                {
                    labelObject = GetRow(i) as LabelObject;
                }

                if (labelObject != null)
                {
                    foundLabelObject = true;
                    if (labelObject.Back)
                        return true;
                }
            }

            if (!foundLabelObject)
                return null;
                        
            return false;
        }
        #endregion
    }
}
