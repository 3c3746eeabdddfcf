using System;
using System.IO;
using Xunit;

namespace Seagull.BtSystem.Server.Tests
{
    /// <summary>The print job logger's stages: a failed stage is retried alone, the stored ones are not stored twice.</summary>
    [Collection("Service")]
    public class PrintJobLoggerTests
    {
        /// <summary>
        /// These definitions recreate the dropped tables, so their columns must match what the
        /// logger writes.
        /// </summary>
        private const string SubStringsTable = "CREATE TABLE [dbo].[BtSubStrings] ([SubStringID] int IDENTITY(1,1) NOT NULL PRIMARY KEY, " +
            "[ObjectID] int NULL, [ShareNameID] int NULL, [StringNumber] int NULL, [SubStringValueID] int NULL, [TypeStringID] int NULL)";
        private const string FormatsTable = "CREATE TABLE [dbo].[BtFormats] ([FormatID] int IDENTITY(1,1) NOT NULL PRIMARY KEY, " +
            "[BaseFileNameID] int NULL, [FileNameID] int NULL)";

        private readonly ServiceFixture m_service;

        public PrintJobLoggerTests(ServiceFixture service)
        {
            m_service = service;
        }

        /// <summary>
        /// The print runs through the request manager to get a real response, which is handed to a
        /// fresh logger. Nothing is stored until the test calls Store.
        /// </summary>
        private PrintJobLogger MakeLogger(string product, out Guid jobGuid)
        {
            string file = Path.Combine(m_service.WorkFolder, "Stages.btw");
            File.WriteAllText(file, "<LabelFormat><PrintSetup Printer=\"Label Printer\" /><SubStrings><SubString Name=\"Product\" Value=\"\" /></SubStrings></LabelFormat>");
            string script = "<XMLScript Version=\"2.0\"><Command Name=\"J\"><Print JobName=\"J\" ReturnPrintData=\"true\"><Format>" + file +
                "</Format><PrintSetup><IdenticalCopiesOfLabel>2</IdenticalCopiesOfLabel></PrintSetup><NamedSubString Name=\"Product\"><Value>" +
                product + "</Value></NamedSubString></Print></Command></XMLScript>";
            XmlResponse response = XmlResponse.Deserialize(BtRequestManager.Instance.Execute(script).Response);
            ResponseCommandPrint print = response.Commands[0].Prints[0];
            jobGuid = print.GUID;
            PrintJobLogger logger = new PrintJobLogger();
            logger.SetResponse(response, print);
            return logger;
        }

        private int Count(string sql, params object[] values)
        {
            return Convert.ToInt32(m_service.Scalar(sql, values));
        }

        [Fact]
        public void FailedLabelStageIsResumedWithoutStoringTheJobTwice()
        {
            Guid guid;
            PrintJobLogger logger = MakeLogger("Plums", out guid);
            // Dropping BtSubStrings makes a later stage fail after the job row is written.
            m_service.Query("DROP TABLE [dbo].[BtSubStrings]");
            bool stored;
            try
            {
                stored = logger.Store();
            }
            finally
            {
                // The table is recreated in finally so that later tests in the collection see the
                // full schema even if Store throws.
                m_service.Query(SubStringsTable);
            }
            // A failed Store returns false, marks the logger as a retry, and leaves exactly one
            // job row.
            Assert.False(stored);
            Assert.True(logger.IsRetry);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM [dbo].[BtPrintJobs] WHERE [GUID] = @p0", guid));

            // The retry resumes at the failed stage: still one job row, two labels for the two
            // copies, and one "Plums" value.
            Assert.True(logger.Store());
            Assert.Equal(1, Count("SELECT COUNT(*) FROM [dbo].[BtPrintJobs] WHERE [GUID] = @p0", guid));
            int jobId = Count("SELECT [PrintJobID] FROM [dbo].[BtPrintJobs] WHERE [GUID] = @p0", guid);
            Assert.Equal(2, Count("SELECT COUNT(*) FROM [dbo].[BtPrintedLabels] WHERE [PrintJobID] = @p0", jobId));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM [dbo].[BtSubStringValues] WHERE [String] = @p0", "Plums"));
        }

        [Fact]
        public void FailedMainJobIsStoredOnTheRetry()
        {
            Guid guid;
            PrintJobLogger logger = MakeLogger("Pears", out guid);
            // Dropping BtFormats makes the main job stage itself fail.
            m_service.Query("DROP TABLE [dbo].[BtFormats]");
            bool stored;
            try
            {
                stored = logger.Store();
            }
            finally
            {
                m_service.Query(FormatsTable);
            }
            Assert.False(stored);

            Assert.True(logger.Store(), "retry: " + logger.OpException);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM [dbo].[BtPrintJobs] WHERE [GUID] = @p0", guid));
        }

        [Fact]
        public void ResponseWithoutPrintIsNotStored()
        {
            PrintJobLogger logger = new PrintJobLogger();
            // A response with no print is never stored.
            logger.SetResponse(new XmlResponse(), null);
            Assert.False(logger.Store());
        }
    }
}
