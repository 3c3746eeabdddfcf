using System;
using System.IO;
using System.Xml;
using LanleTia.Tasks;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer;
using Xunit;

namespace LanleTia.Tests
{
    public class PrintTaskTests
    {
        /// <summary>
        /// Behind the licence check: the print task the wizard builds runs on an unlicensed
        /// stand-in task manager and prints the copies asked on the printer chosen.
        /// </summary>
        [Fact]
        public void ThePrintTaskPrintsTheCopiesAskedOnThePrinterChosen()
        {
            string folder = Path.Combine(Path.GetTempPath(), "LanleTiaTests", Guid.NewGuid().ToString());
            string output = Path.Combine(folder, "out");
            Directory.CreateDirectory(output);
            Environment.SetEnvironmentVariable("BARTENDER_STANDIN_OUTPUT", output);
            Environment.SetEnvironmentVariable("BARTENDER_STANDIN_PRINTERS", "Front Desk;Warehouse");
            string format = Path.Combine(folder, "Shipping.btw");
            File.WriteAllText(format, "<LabelFormat><PrintSetup Printer=\"Front Desk\" IdenticalCopiesOfLabel=\"1\" NumberOfSerializedLabels=\"1\" SupportsIdenticalCopies=\"true\" SupportsSerializedLabels=\"true\" /></LabelFormat>");

            using (TaskManager taskManager = new TaskManager())
            {
                taskManager.Start(1, new EngineSettings());
                BtTask_Print task = new BtTask_Print(format);
                task.IdenticalCopies = 3;
                task.SerializedCopies = 2;
                task.LabelFormat.PrintSetup.PrinterName = "Warehouse";

                Assert.Equal(TaskStatus.Completed, taskManager.TaskQueue.QueueTaskAndWait(task, 10000));
            }

            XmlDocument job = new XmlDocument();
            job.Load(Assert.Single(Directory.GetFiles(output)));
            Assert.Equal("Warehouse", job.DocumentElement.GetAttribute("Printer"));
            Assert.Equal("3", job.DocumentElement.GetAttribute("IdenticalCopies"));
            Assert.Equal("2", job.DocumentElement.GetAttribute("SerializedLabels"));
        }

        /// <summary>
        /// The preview task asks the engine for the print preview of the format with the printer
        /// and copies of the wizard, and ends when the preview does.
        /// </summary>
        [Fact]
        public void ThePreviewTaskAsksTheEngineForThePreviewWithThePrinterAndCopiesChosen()
        {
            string output = Path.Combine(Path.GetTempPath(), "LanleTiaTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(output);
            Environment.SetEnvironmentVariable("BARTENDER_STANDIN_OUTPUT", output);
            Environment.SetEnvironmentVariable("BARTENDER_STANDIN_PRINTERS", "Front Desk;Warehouse");
            string format = Path.Combine(output, "Shipping.btw");
            File.WriteAllText(format, "<LabelFormat><PrintSetup Printer=\"Front Desk\" /><PageSetup PaperWidth=\"4\" PaperHeight=\"6\" /></LabelFormat>");

            using (TaskManager taskManager = new TaskManager())
            {
                taskManager.Start(1, new EngineSettings());
                BtTask_PrintPreview task = new BtTask_PrintPreview(format);
                task.PrinterName = "Warehouse";
                task.IdenticalCopies = 3;
                task.SerializedCopies = 2;

                Assert.Equal(TaskStatus.Completed, taskManager.TaskQueue.QueueTaskAndWait(task, 10000));
            }

            Assert.True(File.Exists(Path.Combine(output, "preview-Shipping-Warehouse-3x2.png")));
        }

        /// <summary>
        /// With "Keep at most N" off the engine is started with a limit of 0: no limit, so the
        /// documents that tasks opened stay open and are the ones saved at exit.
        /// </summary>
        [Fact]
        public void WithoutALimitTheDocumentsOpenedByTasksStayOpen()
        {
            string folder = Path.Combine(Path.GetTempPath(), "LanleTiaTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string[] formats = { Path.Combine(folder, "One.btw"), Path.Combine(folder, "Two.btw") };
            foreach (string format in formats)
                File.WriteAllText(format, "<LabelFormat />");

            using (TaskManager taskManager = new TaskManager())
            {
                EngineSettings settings = new EngineSettings();
                settings.OpenDocumentLimit = 0;
                taskManager.Start(1, settings);
                foreach (string format in formats)
                    Assert.Equal(TaskStatus.Completed, taskManager.TaskQueue.QueueTaskAndWait(new BtTask_OpenDocument(format), 10000));
                BtTask_GetOpenDocument openDocuments = new BtTask_GetOpenDocument();
                Assert.Equal(TaskStatus.Completed, taskManager.TaskQueue.QueueTaskAndWait(openDocuments, 10000));

                Assert.Equal(formats, openDocuments.OpenDocumentPathsCollection);
            }
        }
    }
}
