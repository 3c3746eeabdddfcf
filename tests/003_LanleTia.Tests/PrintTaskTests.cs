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
    }
}
