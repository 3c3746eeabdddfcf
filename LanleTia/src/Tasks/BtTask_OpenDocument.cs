/*
 * A print-server task that opens one document file in the task's Engine when it runs. The file
 * name is fixed in the constructor and cannot be empty.
 */
#region Using System
    using System;
    using System.Runtime.CompilerServices;
#endregion

#region Using BarTender

using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer;
using Seagull.BarTender.PrintServer.Tasks;

#endregion


namespace LanleTia.Tasks
{
    public class BtTask_OpenDocument : Task
    {
        private string _fileName = String.Empty;

        public BtTask_OpenDocument(string fileName)
            : base()
        {
            // An empty name is rejected with the same exception as a null one.
            if (String.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName", "File name can not be empty or null");

            _fileName = fileName;
            RefreshDocument = false;

        }

        public bool RefreshDocument
        { get; set; }

        protected override bool OnRun()
        {
            try
            {

                // If Open throws, the exception propagates and base.OnRun is never reached.
                Engine.Documents.Open(_fileName);
            }
            catch
            {
                throw;
            }
            return base.OnRun();
        }
    }
}
