using System;
using Seagull.BtSystem.Reprint;
using System.Windows.Forms;
using Seagull.DataViewer.DataAccess;
using Seagull.BtSystem.Support;
using Seagull.XpoDataAccess;
using Seagull.BtSystem.Network;

namespace Seagull.DataViewer.BarTender
{
    /// <summary>
    /// Collects reprint requests for one or more print jobs and shows the reprint dialog; the first
    /// job added sets the default server and printer.
    /// </summary>
    public class ReprintJob : ReprintJobBase
    {
        private Form _parentForm;

        public ReprintJob(Form parent)
        {
            _parentForm = parent;
        }

        /// <summary>
        /// Returns false when the user lacks reprint permission or when anything in the dialog flow
        /// throws, and true otherwise, including when the user cancels.
        /// </summary>
        public bool Execute()
        {
            if (SecuritySupport.HasReprintPermission())
            {
                try
                {
                    ReprintDialog reprintDialog = new ReprintDialog(this);
                    reprintDialog.OnHelpTopic += new Seagull.BtSystem.Reprint.ReprintDialog.DelegateHelp(OnHelpReprintTopic);
                    DialogResult result = reprintDialog.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        PmtMessage[] messages = reprintDialog.ReprintMessages;
                        // The results dialog is only shown when the reprint produced at least one
                        // message; a null or empty array skips it.
                        if ((messages != null) && (messages.Length > 0))
                        {
                            Form resultsDialog = ReprintDialog.SupportDialogProvider.CreateResultsDialog(this);
                            resultsDialog.ShowDialog();
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        #region Event Handler
        /// <summary>
        /// Help is only shown when a parent form was given, since the topic needs an owner window.
        /// </summary>
        private void OnHelpReprintTopic(string topicName)
        {
            if (_parentForm != null)
                Support.ShowNamedHelpTopic(_parentForm, topicName);
        }
        #endregion

        #region Add reprint methods
        /// <summary>
        /// Each overload below repeats the same pattern: the first call fills DefaultServer and
        /// DefaultPrinter, later calls keep them, and a request already present for the same job
        /// and label IDs is not added twice.
        /// </summary>
        public void AddReprint(LabelDetails labelDetails, int[] labelIds)
        {
            PrintJob printJob = labelDetails.CollectionPrintJob.PrintJob;
            Peer originalPeer = GetOriginalPeer(printJob);

            if (DefaultServer == null)
                DefaultServer = originalPeer;
            if (String.IsNullOrEmpty(DefaultPrinter))
                DefaultPrinter = printJob.PrinterName;

            if (!ContainsReprint(labelDetails.PrintJobID, labelIds))
            {
                AddReprint(labelDetails.PrintJobID, labelIds, printJob.JobName, originalPeer,
                    printJob.PrinterName, printJob.PrintToFileNonLocalized, printJob.PrintToFileFilename);
            }
        }

        public void AddReprint(LabelObject labelObject, int[] labelIds)
        {
            PrintJob printJob = labelObject.PrintJob;
            Peer originalPeer = GetOriginalPeer(printJob);

            if (DefaultServer == null)
                DefaultServer = originalPeer;
            if (String.IsNullOrEmpty(DefaultPrinter))
                DefaultPrinter = printJob.PrinterName;

            if (!ContainsReprint(labelObject.PrintJobID, labelIds))
            {
                AddReprint(labelObject.PrintJobID, labelIds, printJob.JobName, originalPeer,
                    printJob.PrinterName, printJob.PrintToFileNonLocalized, printJob.PrintToFileFilename);
            }
        }

        /// <summary>
        /// Reprints the single printed label of this row, but the duplicate check is by job ID
        /// alone, so a second label from a job already added is ignored.
        /// </summary>
        public void AddReprint(LabelObject labelObject)
        {
            PrintJob printJob = labelObject.PrintJob;
            Peer originalPeer = GetOriginalPeer(printJob);

            if (DefaultServer == null)
                DefaultServer = originalPeer;
            if (String.IsNullOrEmpty(DefaultPrinter))
                DefaultPrinter = printJob.PrinterName;

            if (!ContainsReprint(labelObject.PrintJobID))
            {
                AddReprint(labelObject.PrintJobID, new int[] { labelObject.PrintedLabelID }, 
                    printJob.JobName, originalPeer, printJob.PrinterName, 
                    printJob.PrintToFileNonLocalized, printJob.PrintToFileFilename);
            }
        }

        public void AddReprint(Label label)
        {
            PrintJob printJob = label.CollectionPrintJob.PrintJob;
            Peer originalPeer = GetOriginalPeer(printJob);

            if (DefaultServer == null)
                DefaultServer = originalPeer;
            if (String.IsNullOrEmpty(DefaultPrinter))
                DefaultPrinter = printJob.PrinterName;

            if (!ContainsReprint(label.PrintJobID, new int[] { label.PrintedLabelID }))
            {
                AddReprint(label.PrintJobID, new int[] { label.PrintedLabelID }, printJob.JobName, originalPeer,
                    printJob.PrinterName, printJob.PrintToFileNonLocalized, printJob.PrintToFileFilename);
            }
        }

        public void AddReprint(Label label, int[] labelIds)
        {
            PrintJob printJob = label.CollectionPrintJob.PrintJob;
            Peer originalPeer = GetOriginalPeer(printJob);

            if (DefaultServer == null)
                DefaultServer = originalPeer;
            if (String.IsNullOrEmpty(DefaultPrinter))
                DefaultPrinter = printJob.PrinterName;

            if (!ContainsReprint(label.PrintJobID, labelIds))
            {
                AddReprint(label.PrintJobID, labelIds, printJob.JobName, originalPeer,
                    printJob.PrinterName, printJob.PrintToFileNonLocalized, printJob.PrintToFileFilename);
            }
        }

        /// <summary>
        /// Loads the full print job by key because the summary row carries only its ID.
        /// </summary>
        public void AddReprint(PrintJobSummary jobSummary)
        {
            PrintJob job = XpoCollectionUtility.GetObjectByKey<PrintJob>(jobSummary.PrintJobID);
            AddReprint(job);
        }

        public void AddReprint(PrintJob printJob)
        {
            Peer originalPeer = GetOriginalPeer(printJob);

            if (DefaultServer == null)
                DefaultServer = originalPeer;
            if (String.IsNullOrEmpty(DefaultPrinter))
                DefaultPrinter = printJob.PrinterName;

            if (!ContainsReprint(printJob.PrintJobID))
            {
                AddReprint(printJob.PrintJobID, printJob.JobName, originalPeer,
                    printJob.PrinterName, printJob.PrintToFileNonLocalized, printJob.PrintToFileFilename);
            }
        }

        /// <summary>
        /// The peer is marked as a domain peer only when the job recorded a non-empty domain.
        /// </summary>
        private Peer GetOriginalPeer(PrintJob printJob)
        {
            return new Peer(printJob.ServerName, printJob.Domain, !(String.IsNullOrEmpty(printJob.Domain)), null);
        }
        #endregion

        #region Properties
        public override string ConnectionString
        {
            get { return XpoDatabaseConnection.Instance.ConnectionString.ToString(); }
        }
        #endregion
    }
}
