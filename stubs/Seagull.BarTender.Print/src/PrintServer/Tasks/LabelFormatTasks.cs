// Stand-in for the label engine's print server SDK: the tasks that read, print and export a
// label format. Printing writes a job file (see PrintJobWriter); exports are blank images.
using System;
using System.IO;
using Seagull.BarTender.Print;

namespace Seagull.BarTender.PrintServer.Tasks
{
    /// <summary>Reads a label format's data from its file.</summary>
    public class GetLabelFormatTask : Task
    {
        public GetLabelFormatTask(LabelFormat labelFormat)
        {
            if (labelFormat == null)
                throw new ArgumentNullException("labelFormat");
            LabelFormat = labelFormat;
            CloseFormatAfterCompletion = true;
        }

        public LabelFormat LabelFormat { get; private set; }
        public bool CloseFormatAfterCompletion { get; set; }

        protected override bool OnRun()
        {
            LabelFormat.Load();
            if (!CloseFormatAfterCompletion)
                Engine.Documents.Keep(LabelFormat);
            return true;
        }
    }

    /// <summary>Prints a label format.</summary>
    public class PrintLabelFormatTask : Task
    {
        [Flags]
        public enum SaveAfterPrintConditions
        {
            /// <summary>The format was changed since it was read.</summary>
            FileNotSaved = 1,
            /// <summary>The format prints to another printer than the one it was saved with.</summary>
            DriverChanged = 2
        }

        public enum SaveTypes
        {
            Normal
        }

        public PrintLabelFormatTask(string fileName)
            : this(new LabelFormat(fileName))
        {
        }

        public PrintLabelFormatTask(LabelFormat labelFormat)
        {
            if (labelFormat == null)
                throw new ArgumentNullException("labelFormat");
            LabelFormat = labelFormat;
            CloseFormatAfterCompletion = true;
            SaveAfterPrintCondition = SaveAfterPrintConditions.FileNotSaved;
            SaveType = SaveTypes.Normal;
        }

        public LabelFormat LabelFormat { get; private set; }
        public bool CloseFormatAfterCompletion { get; set; }
        public bool SaveAfterPrint { get; set; }
        public SaveAfterPrintConditions SaveAfterPrintCondition { get; set; }
        public SaveTypes SaveType { get; set; }

        protected override bool OnRun()
        {
            if (!File.Exists(LabelFormat.LocalFileName))
                throw new FileNotFoundException(String.Format("The label format '{0}' was not found.", LabelFormat.FileName), LabelFormat.FileName);

            string savedPrinter = LabelFormat.PrintSetup.SavedPrinterName;
            PrintJobResult result = PrintJobWriter.Print(LabelFormat, null, Messages);
            if (result == null)
                return false;

            if (SaveAfterPrint)
            {
                bool fileNotSaved = (SaveAfterPrintCondition & SaveAfterPrintConditions.FileNotSaved) != 0 && LabelFormat.IsModified;
                bool driverChanged = (SaveAfterPrintCondition & SaveAfterPrintConditions.DriverChanged) != 0
                    && !String.Equals(savedPrinter, result.Printer, StringComparison.OrdinalIgnoreCase);
                if (fileNotSaved || driverChanged)
                    LabelFormat.Save(LabelFormat.FileName);
            }

            if (CloseFormatAfterCompletion)
                Engine.Documents.Close(LabelFormat.FileName);
            else
                Engine.Documents.Keep(LabelFormat);
            return true;
        }
    }

    /// <summary>Exports a label format's image to a file; the stand-in's image is blank.</summary>
    public class ExportImageToFileTask : Task
    {
        private readonly string m_fileName;
        private readonly ImageType m_imageType;
        private readonly Resolution m_resolution;
        private readonly ColorDepth m_colorDepth;
        private readonly OverwriteOptions m_overwrite;

        public ExportImageToFileTask(LabelFormat labelFormat, string fileName, ImageType imageType, Resolution resolution, ColorDepth colorDepth, OverwriteOptions overwriteOptions)
        {
            if (labelFormat == null)
                throw new ArgumentNullException("labelFormat");
            if (resolution == null)
                throw new ArgumentNullException("resolution");
            LabelFormat = labelFormat;
            m_fileName = fileName;
            m_imageType = imageType;
            m_resolution = resolution;
            m_colorDepth = colorDepth;
            m_overwrite = overwriteOptions;
            CloseFormatAfterCompletion = true;
        }

        public LabelFormat LabelFormat { get; private set; }
        public bool CloseFormatAfterCompletion { get; set; }

        protected override bool OnRun()
        {
            if (!File.Exists(LabelFormat.LocalFileName))
                throw new FileNotFoundException(String.Format("The label format '{0}' was not found.", LabelFormat.FileName), LabelFormat.FileName);

            PrintJobWriter.ExportImage(m_fileName, m_imageType, m_resolution.Width, m_resolution.Height, m_colorDepth, m_overwrite);
            if (CloseFormatAfterCompletion)
                Engine.Documents.Close(LabelFormat.FileName);
            else
                Engine.Documents.Keep(LabelFormat);
            return true;
        }
    }

    /// <summary>Runs an XML script (see XmlScriptRunner).</summary>
    public class XMLScriptTask : Task
    {
        private readonly string m_script;
        private readonly XMLSourceType m_sourceType;

        public XMLScriptTask(string script, XMLSourceType sourceType)
        {
            if (String.IsNullOrEmpty(script))
                throw new ArgumentNullException("script");
            m_script = script;
            m_sourceType = sourceType;
            CloseFormatsAfterCompletion = true;
        }

        public bool CloseFormatsAfterCompletion { get; set; }

        /// <summary>The response XML of the last run.</summary>
        internal string Response { get; private set; }

        /// <summary>The response XML of the last run (for callers outside the stand-in).</summary>
        public string ResponseXml { get { return Response; } }

        protected override bool OnRun()
        {
            string script = m_sourceType == XMLSourceType.File ? File.ReadAllText(m_script) : m_script;
            string baseFolder = m_sourceType == XMLSourceType.File ? Path.GetDirectoryName(Path.GetFullPath(m_script)) : null;
            bool ok;
            Response = XmlScriptRunner.Run(Engine, script, baseFolder, Messages, CloseFormatsAfterCompletion, out ok);
            return ok;
        }
    }
}
