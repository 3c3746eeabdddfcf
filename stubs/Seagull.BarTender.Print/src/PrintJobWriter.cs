// Stand-in for the label engine's renderer and printer drivers: a print job becomes one XML file
// in the output folder (StandInSettings.OutputFolder) that lists the format, the printer, the
// copies and, per serialized label, the substring values in effect. Exported images are blank
// images of the asked size.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Seagull.BarTender.Print.Database;

namespace Seagull.BarTender.Print
{
    /// <summary>What one print job printed.</summary>
    internal class PrintJobResult
    {
        public string OutputFile;
        public int JobId;
        public string JobName;
        public string Printer;
        public int IdenticalCopies;
        public int SerializedLabels;
        /// <summary>Per serialized label, the substring values in effect.</summary>
        public List<List<KeyValuePair<string, string>>> Labels = new List<List<KeyValuePair<string, string>>>();

        public int LabelCount
        {
            get { return IdenticalCopies * SerializedLabels; }
        }
    }

    internal static class PrintJobWriter
    {
        private static int s_jobNumber;

        /// <summary>Prints a format: writes the job file, then steps the serial substrings past
        /// the printed labels. Returns null, with an error in messages, when it can't print.</summary>
        public static PrintJobResult Print(LabelFormat format, string jobName, Messages messages)
        {
            string printer = ResolvePrinter(format.PrintSetup.PrinterName, messages);
            if (printer == null)
                return null;

            // Prompt answers go into the substrings they feed.
            foreach (Prompt prompt in format.Prompts)
            {
                if (prompt.SubStringName == null)
                    continue;
                SubString target = format.SubStrings.Find(prompt.SubStringName);
                if (target != null)
                    target.Value = prompt.Value;
            }

            int copies = format.PrintSetup.SupportsIdenticalCopies ? Math.Max(1, format.PrintSetup.IdenticalCopiesOfLabel) : 1;
            int serialized = format.PrintSetup.SupportsSerializedLabels ? Math.Max(1, format.PrintSetup.NumberOfSerializedLabels) : 1;
            List<List<KeyValuePair<string, string>>> labels = new List<List<KeyValuePair<string, string>>>();
            for (int serial = 0; serial < serialized; serial++)
            {
                List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
                foreach (SubString subString in format.SubStrings)
                    values.Add(new KeyValuePair<string, string>(subString.Name, subString.Serialized(serial)));
                labels.Add(values);
            }

            PrintJobResult result = Write(format, printer, jobName, copies, labels, messages);

            // The serial substrings continue after the last printed label.
            bool stepped = false;
            foreach (SubString subString in format.SubStrings)
            {
                if (subString.SerialIncrement != 0)
                {
                    subString.Value = subString.Serialized(serialized);
                    stepped = true;
                }
            }
            if (stepped)
                format.IsModified = true;
            return result;
        }

        /// <summary>The printer to print to: the one named, else the default. Null, with an
        /// error in messages, when there is no such printer.</summary>
        public static string ResolvePrinter(string printer, Messages messages)
        {
            if (String.IsNullOrEmpty(printer))
                printer = StandInSettings.DefaultPrinter;
            if (String.IsNullOrEmpty(printer) || !StandInSettings.IsPrinter(printer))
            {
                messages.Add(new Message(String.Format("The printer '{0}' was not found.", printer), 3200, MessageSeverity.Error, "Printer"));
                return null;
            }
            return printer;
        }

        /// <summary>Writes the job file for the given labels (the substring values of each
        /// serialized label), each printed in the given number of identical copies.</summary>
        public static PrintJobResult Write(LabelFormat format, string printer, string jobName, int copies, List<List<KeyValuePair<string, string>>> labels, Messages messages)
        {
            PrintJobResult result = new PrintJobResult();
            result.Printer = printer;
            result.JobName = String.IsNullOrEmpty(jobName) ? Path.GetFileNameWithoutExtension(format.FileName) : jobName;
            result.IdenticalCopies = copies;
            result.SerializedLabels = labels.Count;
            result.Labels = labels;

            int number = Interlocked.Increment(ref s_jobNumber);
            result.JobId = number;
            string fileName = String.Format(CultureInfo.InvariantCulture, "job-{0:yyyyMMdd-HHmmss-fff}-{1}-{2}.xml", DateTime.Now, System.Diagnostics.Process.GetCurrentProcess().Id, number);
            result.OutputFile = format.PrintSetup.PrintToFile && !String.IsNullOrEmpty(format.PrintSetup.PrintToFileName)
                ? format.PrintSetup.PrintToFileName : Path.Combine(StandInSettings.OutputFolder, fileName);

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(result.OutputFile, settings))
            {
                writer.WriteStartElement("PrintJob");
                writer.WriteAttributeString("Name", result.JobName);
                writer.WriteAttributeString("Format", format.FileName);
                writer.WriteAttributeString("Printer", printer);
                writer.WriteAttributeString("IdenticalCopies", result.IdenticalCopies.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("SerializedLabels", result.SerializedLabels.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("StartingPosition", format.PrintSetup.StartingPosition.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Time", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
                for (int serial = 0; serial < result.Labels.Count; serial++)
                {
                    writer.WriteStartElement("Label");
                    writer.WriteAttributeString("Serial", (serial + 1).ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("Copies", result.IdenticalCopies.ToString(CultureInfo.InvariantCulture));
                    foreach (KeyValuePair<string, string> value in result.Labels[serial])
                    {
                        writer.WriteStartElement("SubString");
                        writer.WriteAttributeString("Name", value.Key);
                        writer.WriteAttributeString("Value", value.Value ?? String.Empty);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                foreach (QueryPrompt queryPrompt in format.DatabaseConnections.QueryPrompts)
                {
                    writer.WriteStartElement("QueryPrompt");
                    writer.WriteAttributeString("Name", queryPrompt.Name);
                    writer.WriteAttributeString("Value", String.IsNullOrEmpty(queryPrompt.Value) ? (queryPrompt.DefaultReply ?? String.Empty) : queryPrompt.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            messages.Add(new Message(String.Format("The print job '{0}' was sent to '{1}': {2} label(s).", result.JobName, printer, result.LabelCount), 3000, MessageSeverity.Information, "Print"));
            return result;
        }

        /// <summary>Writes a blank image of the given size; the file name rules follow the overwrite option.</summary>
        public static string ExportImage(string fileName, ImageType type, int width, int height, ColorDepth colorDepth, OverwriteOptions overwrite)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentException("The image size must be positive.");
            if (File.Exists(fileName))
            {
                if (overwrite == OverwriteOptions.DoNotOverwrite)
                    throw new IOException(String.Format("The file '{0}' exists.", fileName));
                if (overwrite == OverwriteOptions.AppendNumber)
                {
                    string baseName = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), Path.GetFileNameWithoutExtension(fileName));
                    string extension = Path.GetExtension(fileName);
                    int number = 1;
                    while (File.Exists(baseName + number + extension))
                        number++;
                    fileName = baseName + number + extension;
                }
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Directory.CreateDirectory(folder);
            // The colour depth is not used: the image is always blank 32-bit ARGB, whereas the
            // engine renders the label at the colour depth asked for.
            using (Image image = BlankImage(width, height, Color.White))
                image.Save(fileName, Format(type));
            return fileName;
        }

        public static Image BlankImage(int width, int height, Color background)
        {
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
                graphics.Clear(background);
            return bitmap;
        }

        private static ImageFormat Format(ImageType type)
        {
            switch (type)
            {
                case ImageType.BMP: return ImageFormat.Bmp;
                case ImageType.JPEG: return ImageFormat.Jpeg;
                case ImageType.GIF: return ImageFormat.Gif;
                case ImageType.TIFF: return ImageFormat.Tiff;
                default: return ImageFormat.Png;
            }
        }
    }
}
