using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Seagull.BtSystem.Server.Tests
{
    [Collection("Service")]
    public class PrintJobTests
    {
        private readonly ServiceFixture m_service;

        public PrintJobTests(ServiceFixture service)
        {
            m_service = service;
        }

        private string MakeFormat(string name)
        {
            string file = Path.Combine(m_service.WorkFolder, name + ".btw");
            File.WriteAllText(file,
                "<LabelFormat><PrintSetup Printer=\"Label Printer\" IdenticalCopiesOfLabel=\"1\" NumberOfSerializedLabels=\"1\" />" +
                "<SubStrings><SubString Name=\"Product\" Value=\"\" /><SubString Name=\"Lot\" Value=\"\" /></SubStrings></LabelFormat>");
            return file;
        }

        /// <summary>
        /// Values are concatenated unescaped, so they must not contain XML markup characters.
        /// </summary>
        private static string PrintScript(string format, string product, string lot, int copies)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><XMLScript Version=\"2.0\"><Command Name=\"Job1\">" +
                "<Print JobName=\"Job1\" ReturnPrintData=\"true\"><Format>" + format + "</Format>" +
                "<PrintSetup><Printer>Label Printer</Printer><IdenticalCopiesOfLabel>" + copies + "</IdenticalCopiesOfLabel></PrintSetup>" +
                "<NamedSubString Name=\"Product\"><Value>" + product + "</Value></NamedSubString>" +
                "<NamedSubString Name=\"Lot\"><Value>" + lot + "</Value></NamedSubString>" +
                "</Print></Command></XMLScript>";
        }

        private int Count(string sql, params object[] values)
        {
            return Convert.ToInt32(m_service.Scalar(sql, values));
        }

        [Fact]
        public void ScriptRequestRunsOnTheEngineAndKeepsRequestAndResponse()
        {
            string format = MakeFormat("Request");
            string requests = ServiceProperties.DataServiceSettings.XmlRequestDirectory;
            // Request folders accumulate across tests, so the count is taken before this request.
            int kept = Directory.Exists(requests) ? Directory.GetDirectories(requests).Length : 0;
            BtRequestResult result = BtRequestManager.Instance.Execute(PrintScript(format, "Pears", "L7", 3), Guid.NewGuid());
            XmlResponse response = XmlResponse.Deserialize(result.Response);
            Assert.Equal(3, response.Commands[0].Prints[0].PrintData.Summary.TotalLabels);
            string[] folders = Directory.GetDirectories(requests);
            // Each request keeps exactly one new folder.
            Assert.Equal(kept + 1, folders.Length);
            // The test relies on folder names sorting in creation order, so the last one belongs
            // to this request.
            Array.Sort(folders);
            string last = folders[folders.Length - 1];
            Assert.Contains("Pears", File.ReadAllText(Path.Combine(last, "Request.xml.txt")));
            Assert.Equal(result.Response, File.ReadAllText(Path.Combine(last, "Response.xml.txt")));
        }

        [Fact]
        public void SdkEngineRunsTheScriptToo()
        {
            // The SDK engine runs directly, outside the service. StopAndAbortAll in finally leaves
            // no engine running.
            BtEnginesSdk engine = new BtEnginesSdk();
            try
            {
                BtRequestResult result = engine.Execute(PrintScript(MakeFormat("Sdk"), "Limes", "L9", 2), Guid.NewGuid());
                Assert.Equal(2, XmlResponse.Deserialize(result.Response).Commands[0].Prints[0].PrintData.Summary.TotalLabels);
            }
            finally
            {
                engine.StopAndAbortAll();
            }
        }

        [Fact]
        public void PrintedJobIsLoggedWithItsLabelsAndReusesFormatAndPrinter()
        {
            string format = MakeFormat("Logged");
            IBtPrintJob printJob = m_service.Services().GetBtPrintJob();
            string xml = printJob.Execute(PrintScript(format, "Apples", "L42", 3));
            Assert.Equal(3, XmlResponse.Deserialize(xml).Commands[0].Prints[0].PrintData.Summary.TotalLabels);
            m_service.WaitForQueues();
            // The printed output of the engine must contain the substituted values.
            string output = string.Join("\n", Array.ConvertAll(Directory.GetFiles(m_service.EngineOutput), File.ReadAllText));
            Assert.Contains("Apples", output);
            Assert.Contains("L42", output);

            int jobId = Convert.ToInt32(m_service.Scalar(
                "SELECT j.[PrintJobID] FROM [dbo].[BtPrintJobs] j JOIN [dbo].[BtFormatFileNames] f ON f.[FileNameID] = j.[FormatFileNameID] WHERE f.[Name] = @p0", format));
            Assert.Equal(3, Count("SELECT COUNT(*) FROM [dbo].[BtPrintedLabels] WHERE [PrintJobID] = @p0", jobId));
            Assert.Equal(3, Count("SELECT [TotalLabels] FROM [dbo].[BtPrintJobs] WHERE [PrintJobID] = @p0", jobId));
            Assert.True(Count("SELECT COUNT(*) FROM [dbo].[BtSubStringValues] WHERE [String] = @p0", "Apples") == 1);

            // A second print with the same format and printer must reuse the BtFormats and
            // Printers rows. Only the job count grows, to 2.
            int formats = Count("SELECT COUNT(*) FROM [dbo].[BtFormats]");
            int printers = Count("SELECT COUNT(*) FROM [dbo].[Printers]");
            printJob.Execute(PrintScript(format, "Apples", "L43", 3));
            m_service.WaitForQueues();
            Assert.Equal(2, Count("SELECT COUNT(*) FROM [dbo].[BtPrintJobs] j JOIN [dbo].[BtFormatFileNames] f ON f.[FileNameID] = j.[FormatFileNameID] WHERE f.[Name] = @p0", format));
            Assert.Equal(formats, Count("SELECT COUNT(*) FROM [dbo].[BtFormats]"));
            Assert.Equal(printers, Count("SELECT COUNT(*) FROM [dbo].[Printers]"));
            Assert.False(m_service.Services().GetReprintJob().HasDuplexLabels(jobId));
        }

        [Fact]
        public void ReprintIsLoggedAsAChildOfItsJob()
        {
            string format = MakeFormat("Reprinted");
            m_service.Services().GetBtPrintJob().Execute(PrintScript(format, "Cherries", "L5", 1));
            m_service.WaitForQueues();
            int jobId = Count("SELECT j.[PrintJobID] FROM [dbo].[BtPrintJobs] j JOIN [dbo].[BtFormatFileNames] f ON f.[FileNameID] = j.[FormatFileNameID] WHERE f.[Name] = @p0", format);
            // The ReprintInfo element carries the original job and format ids. The reprint is
            // logged as a child row with the same FormatID.
            int formatId = Count("SELECT [FormatID] FROM [dbo].[BtPrintJobs] WHERE [PrintJobID] = @p0", jobId);
            string script = "<XMLScript Version=\"2.0\"><Command><Reprint JobName=\"Again\" ReturnPrintData=\"true\"><Format>" + format + "</Format>" +
                "<PrintSetup><Printer>Label Printer</Printer></PrintSetup><Pages><Page><Label><Object Name=\"Product\">" +
                "<SubString Sharename=\"Product\"><Value>Cherries</Value></SubString></Object></Label></Page></Pages></Reprint>" +
                "<BtSystem><ReprintInfo><PrintJobID>" + jobId + "</PrintJobID><FormatID>" + formatId + "</FormatID></ReprintInfo></BtSystem></Command></XMLScript>";
            m_service.Services().GetReprintJob().Reprint(script);
            m_service.WaitForQueues();
            Assert.Equal(formatId, Count("SELECT [FormatID] FROM [dbo].[BtPrintJobs] WHERE [PrintJobParentID] = @p0", jobId));
        }
    
        [Fact]
        public void LoggedJobsArePublishedToThePerformanceCounters()
        {
            // Publishing is a process-wide setting and is switched off again in finally.
            ServiceProperties.DataServiceSettings.PerformancePublish = true;
            try
            {
                m_service.Services().GetBtPrintJob().Execute(PrintScript(MakeFormat("Counted"), "Figs", "L1", 1));
                m_service.WaitForQueues();
                long logged = 0;
                // The counter can appear late, so this polls 50 times at 100 ms, about 5 seconds.
                // The category is checked first because opening a counter in a missing category
                // throws.
                for (int i = 0; i < 50 && logged == 0; i++)
                {
                    Thread.Sleep(100);
                    if (PerformanceCounterCategory.Exists("BtSystem.Service"))
                    {
                        using (PerformanceCounter counter = new PerformanceCounter("BtSystem.Service", "Print Job: Total Logged", true))
                            logged = counter.RawValue;
                    }
                }
                // Other logged jobs may also be counted, hence at least 1.
                Assert.True(logged >= 1);
            }
            finally
            {
                ServiceProperties.DataServiceSettings.PerformancePublish = false;
            }
        }
    }
}
