using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace MobilePrinting.Tests
{
    /// <summary>The labeling page with its panels, printing and preview.</summary>
    public class LabelingTests : IClassFixture<SiteBehindTheCheck>
    {
        private readonly Site site;

        public LabelingTests(SiteBehindTheCheck site)
        {
            this.site = site;
        }

        [Fact]
        public void LabelingPageRefusesShortValuesAndPrintsToTheServerPrinter()
        {
            Browser browser = site.NewBrowser();
            Page page = browser.Get("/LabelingPage.aspx?Name=Shipping%20Label");
            Assert.Contains("name=\"promptControl1\"", page.Body);

            Page refused = browser.Submit(page, new Dictionary<string, string> {
                { "promptControl1", "ab" }, { "btnPrint", "Print" } });
            Assert.Contains(Resources.resource.Error_MinimumNotMet, refused.Body);
            Assert.Contains("name=\"promptControl1\" id=\"promptControl1\" value=\"ab\"", refused.Body);

            Page printed = browser.Submit(refused, new Dictionary<string, string> {
                { "promptControl1", "Gadget" }, { "promptPanel$promptControl2", "5" }, { "promptPanel_promptControl2_Raw", "5" },
                { "txtCopies", "2" }, { "startingPositionPanel$startingPositionSpinner", "4" }, { "lstPrinter", "Label Printer\nasynch\nLabel Printer" }, { "btnPrint", "Print" } });

            string job = Directory.GetFiles(site.Output, "*.xml").Single(file => File.ReadAllText(file).Contains("Shipping Label"));
            XmlDocument output = new XmlDocument();
            output.Load(job);
            Assert.Equal("Label Printer", output.DocumentElement.GetAttribute("Printer"));
            Assert.Equal("2", output.DocumentElement.GetAttribute("IdenticalCopies"));
            Assert.Equal("4", output.DocumentElement.GetAttribute("StartingPosition"));
            Assert.Equal("Gadget", output.SelectSingleNode("//SubString[@Name='ProductName']/@Value").Value);
            Assert.Equal("5", output.SelectSingleNode("//SubString[@Name='QuantityText']/@Value").Value);
        }

        [Fact]
        public void CalendarAndDropdownPromptsGiveTheFormatsValues()
        {
            File.WriteAllText(Path.Combine(site.Root, "Documents", "Dated Label.btw"),
                "<LabelFormat><SubStrings><SubString Name='Day' /><SubString Name='Color' /></SubStrings><Prompts>" +
                "<Prompt Name='Day' Value='2026-03-04' SubString='Day' /><Prompt Name='Color' Value='R' SubString='Color' /><Layout><PROMPTSCREEN>" +
                "<BACKGROUND><DIMENSION><WIDTH>300</WIDTH><HEIGHT>200</HEIGHT></DIMENSION></BACKGROUND><OBJECTS>" +
                "<CALENDAR><NAME>Day</NAME><DATE_FORMAT>yyyy-MM-dd</DATE_FORMAT><TOP>10</TOP><LEFT>10</LEFT><WIDTH>200</WIDTH><HEIGHT>150</HEIGHT></CALENDAR>" +
                "<DROPDOWN><NAME>Color</NAME><TOP>170</TOP><LEFT>10</LEFT><WIDTH>100</WIDTH><HEIGHT>22</HEIGHT>" +
                "<LIST_ITEMS><LIST_ITEM>Red</LIST_ITEM><LIST_ITEM_VALUE>R</LIST_ITEM_VALUE></LIST_ITEMS>" +
                "<LIST_ITEMS><LIST_ITEM>Green</LIST_ITEM><LIST_ITEM_VALUE>G</LIST_ITEM_VALUE></LIST_ITEMS></DROPDOWN>" +
                "</OBJECTS></PROMPTSCREEN></Layout></Prompts></LabelFormat>");
            Browser browser = site.NewBrowser();

            browser.Submit(browser.Get("/LabelingPage.aspx?Name=Dated%20Label"), new Dictionary<string, string> {
                { "promptPanel$promptControl1", "05/07/2026" }, { "promptPanel$promptControl2", "Green" },
                { "lstPrinter", "Office Printer\nasynch\nOffice Printer" }, { "btnPrint", "Print" } });

            XmlDocument output = new XmlDocument();
            output.Load(Directory.GetFiles(site.Output, "*.xml").Single(file => File.ReadAllText(file).Contains("Dated Label")));
            Assert.Equal("2026-05-07", output.SelectSingleNode("//SubString[@Name='Day']/@Value").Value);
            Assert.Equal("G", output.SelectSingleNode("//SubString[@Name='Color']/@Value").Value);
        }

        [Fact]
        public void AnUntouchedDropdownPromptPrintsTheFormatsValue()
        {
            File.WriteAllText(Path.Combine(site.Root, "Documents", "Graded Label.btw"),
                "<LabelFormat><SubStrings><SubString Name='GradeCode' /></SubStrings><Prompts>" +
                "<Prompt Name='Grade' Value='B' SubString='GradeCode' /><Layout><PROMPTSCREEN>" +
                "<BACKGROUND><DIMENSION><WIDTH>200</WIDTH><HEIGHT>100</HEIGHT></DIMENSION></BACKGROUND><OBJECTS>" +
                "<DROPDOWN><NAME>Grade</NAME><TOP>10</TOP><LEFT>10</LEFT><WIDTH>100</WIDTH><HEIGHT>22</HEIGHT>" +
                "<LIST_ITEMS><LIST_ITEM>Grade A</LIST_ITEM><LIST_ITEM_VALUE>A</LIST_ITEM_VALUE></LIST_ITEMS>" +
                "<LIST_ITEMS><LIST_ITEM>Grade B</LIST_ITEM><LIST_ITEM_VALUE>B</LIST_ITEM_VALUE></LIST_ITEMS>" +
                "<LIST_ITEMS><LIST_ITEM>Grade C</LIST_ITEM><LIST_ITEM_VALUE>C</LIST_ITEM_VALUE></LIST_ITEMS></DROPDOWN>" +
                "</OBJECTS></PROMPTSCREEN></Layout></Prompts></LabelFormat>");
            Browser browser = site.NewBrowser();

            browser.Submit(browser.Get("/LabelingPage.aspx?Name=Graded%20Label"), new Dictionary<string, string> {
                { "lstPrinter", "Office Printer\nasynch\nOffice Printer" }, { "btnPrint", "Print" } });

            XmlDocument output = new XmlDocument();
            output.Load(Directory.GetFiles(site.Output, "*.xml").Single(file => File.ReadAllText(file).Contains("Graded Label")));
            Assert.Equal("B", output.SelectSingleNode("//SubString[@Name='GradeCode']/@Value").Value);
        }

        [Fact]
        public void PreviewAndPrintPreviewShowImagesAndPrintingToPdfLeavesAPdf()
        {
            Browser browser = site.NewBrowser();
            Page page = browser.Get("/LabelingPage.aspx?Name=Product%20Label");

            string preview = Regex.Match(page.Body, "src=\"\\.\\./Temp/([^\"]+\\.png)\"").Groups[1].Value;
            Assert.True(File.Exists(Path.Combine(site.Root, "Temp", preview)));
            Page pages = browser.Get("/" + Regex.Match(page.Body, "href=\"(PrintPreview\\.aspx\\?guid=\\w+)\"").Groups[1].Value);
            string pageImage = Regex.Match(pages.Body, "src=\"\\.\\./Temp/([^\"]+\\.png)\"").Groups[1].Value;
            Assert.True(File.Exists(Path.Combine(site.Root, "Temp", pageImage)));

            Page printed = browser.Submit(page, new Dictionary<string, string> {
                { "lstPrinter", "PDF\npdf\nAdobe PDF" }, { "btnPrint", "Print" } });
            string pdf = Regex.Match(printed.Body, "href=\"\\.\\./Temp/([^\"]+\\.pdf)\"").Groups[1].Value;
            Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(site.Root, "Temp", pdf)));
        }

        [Fact]
        public void PrintingToAClientPrinterMakesAPrintFileForThePrintClient()
        {
            Browser browser = site.NewBrowser();
            Page page = browser.Submit(browser.Get("/LabelingPage.aspx?Name=Product%20Label"),
                new Dictionary<string, string> { { "clientPrinters", "My Labels,Label Printer Model\n" } });
            Assert.Contains("My Labels\nclient\nLabel Printer", page.Body);

            Page printed = browser.Submit(page, new Dictionary<string, string> {
                { "lstPrinter", "My Labels\nclient\nLabel Printer" }, { "btnPrint", "Print" } });

            XmlDocument job = new XmlDocument();
            job.Load(Path.Combine(site.Root, "Temp", Regex.Match(printed.Body, "PrintFileToClient\\(\"\\.\\./Temp/([^\"]+)\"").Groups[1].Value));
            Assert.Equal("Label Printer", job.DocumentElement.GetAttribute("Printer"));

            // A blank line in the print client's list is no printer.
            Page blank = browser.Submit(browser.Get("/LabelingPage.aspx?Name=Product%20Label"),
                new Dictionary<string, string> { { "clientPrinters", "My Labels,Label Printer Model\n\n" } });
            Assert.Equal(200, blank.Status);
            Assert.Contains("My Labels\nclient\nLabel Printer", blank.Body);
        }

        [Fact]
        public void PrintingToANewTcpPortChecksTheAddressAndHandsThePortToThePrintClient()
        {
            Browser browser = site.NewBrowser();
            Page page = browser.Get("/LabelingPage.aspx?Name=Product%20Label");
            Dictionary<string, string> toPort = new Dictionary<string, string> {
                { "lstPrinter", "Direct to port\nclient\nport" }, { "printOptionsPanel$_printerPortList", "newtcp" },
                { "printOptionsPanel$_newTCPAddressInput", "" }, { "printOptionsPanel$_newTCPPortInput", "9100" }, { "btnPrint", "Print" } };

            Assert.Contains(Resources.resource.Error_InvalidTCPNewAddress, browser.Submit(page, toPort).Body);
            toPort["printOptionsPanel$_newTCPAddressInput"] = "localhost";
            Page printed = browser.Submit(page, toPort);

            Assert.Contains("\"Direct to port\", \"tcp:localhost:9100\");", printed.Body);
            Assert.Contains("selected=\"selected\" value=\"tcp:localhost:9100\"", printed.Body);
        }
    }
}
