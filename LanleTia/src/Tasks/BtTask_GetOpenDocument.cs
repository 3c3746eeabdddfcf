using System.Collections.Generic;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer.Tasks;

namespace LanleTia.Tasks
{
    /// <summary>
    /// Asks the engine which documents it holds open.
    /// </summary>
    public class BtTask_GetOpenDocument : Task
    {
        public BtTask_GetOpenDocument()
            : base()
        {
            OpenDocumentPathsCollection = new List<string>();
        }

        public List<string> OpenDocumentPathsCollection { get; private set; }

        protected override bool OnRun()
        {
            // The list is emptied first so each run reports only the documents open at that
            // moment, not those from earlier runs.
            OpenDocumentPathsCollection.Clear();
            foreach (LabelFormat format in Engine.Documents)
            {
                OpenDocumentPathsCollection.Add(format.FileName);
            }
            return base.OnRun();
        }
    }
}
