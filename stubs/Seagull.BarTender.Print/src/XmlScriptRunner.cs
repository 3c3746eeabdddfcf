// Stand-in for the label engine's XML script interpreter. A script is
//   <XMLScript Version=".." Name=".."><Command Name=".." RepeatCount="n"> commands </Command>...</XMLScript>
// with the commands Print, Reprint, ExportPrintPreviewToImage, ExportLabelToImage,
// ExportPageToImage and ReturnChecksum (BtSystem is the data service's own and comes back unchanged).
// Each is carried out on the stand-in's formats and printers, and the answer is a
//   <Response><Command Name=".."><Print ...><Message/><JobStatus/><PrintData/></Print></Command></Response>
// document. A licence server check that a print asks for always fails, and the print is refused.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Seagull.BarTender.Print.Database;

namespace Seagull.BarTender.Print
{
    internal static class XmlScriptRunner
    {
        private const string AppName = "Label engine stand-in";

        /// <summary>Runs a script; ok is false when a command reported an error. Relative format
        /// names are taken from baseFolder (or the current folder when it is null).</summary>
        public static string Run(Engine engine, string script, Messages messages, bool closeFormats, out bool ok)
        {
            return Run(engine, script, null, messages, closeFormats, out ok);
        }

        public static string Run(Engine engine, string script, string baseFolder, Messages messages, bool closeFormats, out bool ok)
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml(script);
            XmlElement root = request.DocumentElement;
            if (root.LocalName != "XMLScript")
                throw new InvalidDataException(String.Format("'{0}' is not an XML script.", root.Name));

            XmlDocument response = new XmlDocument();
            XmlElement responseRoot = response.CreateElement("Response");
            response.AppendChild(response.CreateXmlDeclaration("1.0", "utf-8", null));
            response.AppendChild(responseRoot);
            CopyAttribute(root, responseRoot, "Version");
            CopyAttribute(root, responseRoot, "Name");
            responseRoot.SetAttribute("AppInstancePid", System.Diagnostics.Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture));
            responseRoot.SetAttribute("AppName", AppName);
            responseRoot.SetAttribute("AppVersion", StandInSettings.EngineVersion);

            Context context = new Context();
            context.Engine = engine;
            context.BaseFolder = baseFolder;
            context.CloseFormats = closeFormats;

            bool failed = false;
            foreach (XmlElement command in Children(root, "Command"))
            {
                int repeat = Math.Max(1, Int(command.GetAttribute("RepeatCount"), 1));
                XmlElement commandResponse = Add(responseRoot, "Command");
                CopyAttribute(command, commandResponse, "Name");
                for (int i = 0; i < repeat; i++)
                {
                    foreach (XmlNode node in command.ChildNodes)
                    {
                        XmlElement item = node as XmlElement;
                        if (item == null)
                            continue;
                        Messages itemMessages = new Messages();
                        XmlElement itemResponse = RunCommand(context, item, commandResponse, itemMessages);
                        foreach (Message message in itemMessages)
                        {
                            messages.Add(message);
                            if (itemResponse != null)
                                AddMessage(itemResponse, message);
                            else
                                AddMessage(responseRoot, message);
                        }
                        failed |= itemMessages.HasErrors;
                    }
                }
            }
            ok = !failed;
            return response.OuterXml;
        }

        private class Context
        {
            public Engine Engine;
            public string BaseFolder;
            public bool CloseFormats;
        }

        private static XmlElement RunCommand(Context context, XmlElement item, XmlElement commandResponse, Messages messages)
        {
            switch (item.LocalName)
            {
                case "Print":
                    return RunPrint(context, item, Add(commandResponse, "Print"), messages);
                case "Reprint":
                    return RunReprint(context, item, Add(commandResponse, "Reprint"), messages);
                case "ExportPrintPreviewToImage":
                case "ExportLabelToImage":
                case "ExportPageToImage":
                    return RunExport(context, item, Add(commandResponse, item.LocalName), messages);
                case "ReturnChecksum":
                    return RunChecksum(context, item, Add(commandResponse, "ReturnChecksum"), messages);
                case "BtSystem":
                    // The data service's own part of the request goes back to it unchanged.
                    return (XmlElement)commandResponse.AppendChild(commandResponse.OwnerDocument.ImportNode(item, true));
                default:
                    messages.Add(new Message(String.Format("The script command '{0}' is not known to the engine.", item.LocalName), 2001, MessageSeverity.Error, "Script"));
                    return null;
            }
        }

        #region Print and Reprint
        private static XmlElement RunPrint(Context context, XmlElement print, XmlElement result, Messages messages)
        {
            DateTime queued = DateTime.Now;
            CopyAttribute(print, result, "JobName");
            LabelFormat format;
            bool close, save;
            if (!OpenFormat(context, print["Format"], messages, out format, out close, out save))
                return EndJob(result, queued, null, null, false);

            XmlElement licenseServer = print["LicenseServer"];
            if (licenseServer != null)
            {
                // The stand-in has no licence server to ask: the check fails and the job is refused.
                messages.Add(new Message("The licence server check failed: no licence is available.", 3300, MessageSeverity.Error, "Licensing"));
                EndFormat(context, format, close, false);
                XmlElement refused = EndJob(result, queued, null, null, false);
                if (Bool(print.GetAttribute("ReturnPrintData")))
                {
                    XmlElement summary = Add(Add(refused, "PrintData"), "Summary");
                    AddText(summary, "FormatName", format.FileName);
                    XmlElement check = Add(summary, "LicenseServerCheck");
                    AddText(check, "Address", Text(licenseServer, "Address"));
                    AddText(check, "Port", Int(Text(licenseServer, "Port"), 0).ToString(CultureInfo.InvariantCulture));
                    AddText(check, "CheckResult", "false");
                    AddText(check, "Timeout", Int(Text(licenseServer, "Timeout"), 0).ToString(CultureInfo.InvariantCulture));
                }
                return refused;
            }

            XmlElement setup = print["PrintSetup"];
            if (setup != null)
            {
                string printer = Text(setup, "Printer");
                if (!String.IsNullOrEmpty(printer))
                    format.PrintSetup.PrinterName = printer;
                string copies = Text(setup, "IdenticalCopiesOfLabel");
                if (!String.IsNullOrEmpty(copies))
                    format.PrintSetup.IdenticalCopiesOfLabel = Int(copies, 1);
                string serialized = Text(setup, "NumberSerializedLabels");
                if (!String.IsNullOrEmpty(serialized))
                    format.PrintSetup.NumberOfSerializedLabels = Int(serialized, 1);
            }
            foreach (XmlElement named in Children(print, "NamedSubString"))
            {
                string name = named.GetAttribute("Name");
                SubString subString = format.SubStrings.Find(name);
                if (subString == null)
                    messages.Add(new Message(String.Format("The format has no substring named '{0}'.", name), 3101, MessageSeverity.Warning, "Format"));
                else
                    subString.Value = ValueOf(named);
            }
            foreach (XmlElement query in Children(print, "QueryPrompt"))
            {
                string name = query.GetAttribute("Name");
                QueryPrompt queryPrompt = format.DatabaseConnections.QueryPrompts.Find(name);
                if (queryPrompt == null)
                    messages.Add(new Message(String.Format("The format has no query prompt named '{0}'.", name), 3102, MessageSeverity.Warning, "Format"));
                else
                    queryPrompt.Value = ValueOf(query);
            }

            PrintJobResult job = PrintJobWriter.Print(format, print.GetAttribute("JobName"), messages);
            EndFormat(context, format, close, save && job != null);
            return EndJob(result, queued, job, Bool(print.GetAttribute("ReturnPrintData")) ? format : null, job != null);
        }

        private static XmlElement RunReprint(Context context, XmlElement reprint, XmlElement result, Messages messages)
        {
            DateTime queued = DateTime.Now;
            CopyAttribute(reprint, result, "JobName");
            LabelFormat format;
            bool close, save;
            if (!OpenFormat(context, reprint["Format"], messages, out format, out close, out save))
                return EndJob(result, queued, null, null, false);

            // The labels to print again, with the values they had, come from the request's pages.
            List<List<KeyValuePair<string, string>>> labels = new List<List<KeyValuePair<string, string>>>();
            XmlElement pages = reprint["Pages"];
            if (pages != null)
            {
                foreach (XmlElement page in Children(pages, "Page"))
                {
                    foreach (XmlElement label in Children(page, "Label"))
                    {
                        if (Bool(label.GetAttribute("IdenticalCopy")))
                            continue;
                        List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
                        foreach (XmlElement labelObject in Children(label, "Object"))
                        {
                            foreach (XmlElement subString in Children(labelObject, "SubString"))
                            {
                                string name = subString.GetAttribute("Sharename");
                                if (String.IsNullOrEmpty(name))
                                    name = labelObject.GetAttribute("Name");
                                values.Add(new KeyValuePair<string, string>(name, ValueOf(subString)));
                            }
                        }
                        labels.Add(values);
                    }
                }
            }
            if (labels.Count == 0)
            {
                messages.Add(new Message("The reprint names no labels to print.", 3103, MessageSeverity.Error, "Print"));
                EndFormat(context, format, close, false);
                return EndJob(result, queued, null, null, false);
            }

            XmlElement setup = reprint["PrintSetup"];
            string printer = PrintJobWriter.ResolvePrinter(setup != null && !String.IsNullOrEmpty(Text(setup, "Printer")) ? Text(setup, "Printer") : format.PrintSetup.PrinterName, messages);
            PrintJobResult job = printer == null ? null : PrintJobWriter.Write(format, printer, reprint.GetAttribute("JobName"), 1, labels, messages);
            EndFormat(context, format, close, save && job != null);
            return EndJob(result, queued, job, Bool(reprint.GetAttribute("ReturnPrintData")) ? format : null, job != null);
        }

        private static XmlElement EndJob(XmlElement result, DateTime queued, PrintJobResult job, LabelFormat printData, bool completed)
        {
            if (job != null)
            {
                if (!result.HasAttribute("JobName"))
                    result.SetAttribute("JobName", job.JobName);
                result.SetAttribute("ID", job.JobId.ToString(CultureInfo.InvariantCulture));
            }
            result.SetAttribute("JobCompleted", completed ? "true" : "false");
            result.SetAttribute("GUID", Guid.NewGuid().ToString());
            XmlElement status = Add(result, "JobStatus");
            status.SetAttribute("Completed", completed ? "true" : "false");
            AddText(status, "TimeJobStart", XmlConvert.ToString(queued, XmlDateTimeSerializationMode.Local));
            AddText(status, "TimeJobQueued", XmlConvert.ToString(queued, XmlDateTimeSerializationMode.Local));
            AddText(status, "TimeJobComplete", XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local));
            AddText(status, "Text", completed ? "Printed" : "Failed");
            if (job != null && printData != null)
                AddPrintData(result, job, printData);
            return result;
        }

        private static void AddPrintData(XmlElement result, PrintJobResult job, LabelFormat format)
        {
            int perPage = Math.Max(1, format.PageSetup.LabelColumns * format.PageSetup.LabelRows);
            int first = Math.Max(0, format.PrintSetup.StartingPosition - 1) % perPage;
            int totalPages = (first + job.LabelCount + perPage - 1) / perPage;

            XmlElement printData = Add(result, "PrintData");
            XmlElement summary = Add(printData, "Summary");
            AddText(summary, "FormatName", format.FileName);
            AddText(summary, "NumberSerializedLabels", job.SerializedLabels.ToString(CultureInfo.InvariantCulture));
            AddText(summary, "NumberIdenticalCopies", job.IdenticalCopies.ToString(CultureInfo.InvariantCulture));
            AddText(summary, "Printer", job.Printer);
            AddText(summary, "PrinterModel", PrinterDriver(job.Printer));
            AddText(summary, "Date", XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local));
            AddText(summary, "PageRows", format.PageSetup.LabelRows.ToString(CultureInfo.InvariantCulture));
            AddText(summary, "PageColumns", format.PageSetup.LabelColumns.ToString(CultureInfo.InvariantCulture));
            AddText(summary, "TotalLabels", job.LabelCount.ToString(CultureInfo.InvariantCulture));
            AddText(summary, "TotalPages", totalPages.ToString(CultureInfo.InvariantCulture));

            XmlElement pages = Add(printData, "Pages");
            pages.SetAttribute("TotalLabels", job.LabelCount.ToString(CultureInfo.InvariantCulture));
            pages.SetAttribute("TotalPages", totalPages.ToString(CultureInfo.InvariantCulture));
            XmlElement page = null;
            int jobPosition = 0;
            for (int serial = 0; serial < job.Labels.Count; serial++)
            {
                for (int copy = 0; copy < job.IdenticalCopies; copy++)
                {
                    int slot = first + jobPosition;
                    if (page == null || slot % perPage == 0)
                    {
                        page = Add(pages, "Page");
                        page.SetAttribute("PrintedPageNumber", (slot / perPage + 1).ToString(CultureInfo.InvariantCulture));
                        page.SetAttribute("LabelFormatPageNumber", "1");
                        page.SetAttribute("Status", "Printed");
                    }
                    jobPosition++;
                    XmlElement label = Add(page, "Label");
                    label.SetAttribute("Position", (slot % perPage + 1).ToString(CultureInfo.InvariantCulture));
                    label.SetAttribute("JobPosition", jobPosition.ToString(CultureInfo.InvariantCulture));
                    label.SetAttribute("IdenticalCopy", copy > 0 ? "true" : "false");
                    foreach (KeyValuePair<string, string> value in job.Labels[serial])
                    {
                        XmlElement labelObject = Add(label, "Object");
                        labelObject.SetAttribute("Name", value.Key);
                        // Each substring is reported as its own Text object holding one Screen
                        // Data substring, whatever the format holds; the engine reports the
                        // label's actual objects and their data sources.
                        labelObject.SetAttribute("Type", "Text");
                        labelObject.SetAttribute("DatasourceValue", value.Value ?? String.Empty);
                        XmlElement subString = Add(labelObject, "SubString");
                        subString.SetAttribute("Position", "1");
                        subString.SetAttribute("Sharename", value.Key);
                        subString.SetAttribute("Type", "Screen Data");
                        AddText(subString, "Value", value.Value ?? String.Empty);
                    }
                }
            }
        }

        private static string PrinterDriver(string printer)
        {
            foreach (KeyValuePair<string, string> item in StandInSettings.Printers)
            {
                if (String.Equals(item.Key, printer, StringComparison.OrdinalIgnoreCase))
                    return item.Value;
            }
            return printer;
        }
        #endregion

        #region Export and checksum
        private static XmlElement RunExport(Context context, XmlElement export, XmlElement result, Messages messages)
        {
            LabelFormat format;
            bool close, save;
            if (!OpenFormat(context, export["Format"], messages, out format, out close, out save))
                return result;

            string folder = Text(export, "Folder");
            if (String.IsNullOrEmpty(folder))
                folder = Path.GetDirectoryName(Path.GetFullPath(format.LocalFileName));
            else if (!Path.IsPathRooted(folder) && context.BaseFolder != null)
                folder = Path.Combine(context.BaseFolder, folder);
            string typeName = Text(export, "ImageFormatType");
            ImageType type = ImageTypeOf(typeName);
            string fileName = Text(export, "FileNameTemplate");
            if (String.IsNullOrEmpty(fileName))
                fileName = Path.GetFileNameWithoutExtension(format.FileName) + "." + Extension(type);
            int dpi = Int(Text(export, "DPI"), 96);

            // A page export covers the paper; a label export one label; a preview the paper too.
            float width = format.PageSetup.PaperWidth;
            float height = format.PageSetup.PaperHeight;
            if (export.LocalName == "ExportLabelToImage")
            {
                width = (width - format.PageSetup.MarginLeft - format.PageSetup.MarginRight) / Math.Max(1, format.PageSetup.LabelColumns);
                height = (height - format.PageSetup.MarginTop - format.PageSetup.MarginBottom) / Math.Max(1, format.PageSetup.LabelRows);
            }
            int pixelWidth = Math.Max(1, (int)Math.Round(width * dpi));
            int pixelHeight = Math.Max(1, (int)Math.Round(height * dpi));

            try
            {
                string written = PrintJobWriter.ExportImage(Path.Combine(folder, fileName), type, pixelWidth, pixelHeight, ColorDepth.Colors24Bit,
                    Bool(Text(export, "Overwrite")) ? OverwriteOptions.Overwrite : OverwriteOptions.AppendNumber);
                if (Bool(export.GetAttribute("ReturnImageInResponse")))
                {
                    XmlElement image = Add(result, "ImageData");
                    image.SetAttribute("Page", "1");
                    image.SetAttribute("Label", "1");
                    image.SetAttribute("ImageFormatType", String.IsNullOrEmpty(typeName) ? type.ToString() : typeName);
                    image.InnerText = Convert.ToBase64String(File.ReadAllBytes(written));
                }
                messages.Add(new Message(String.Format("The image '{0}' was written.", written), 3001, MessageSeverity.Information, "Export"));
            }
            catch (Exception ex)
            {
                messages.Add(new Message(ex.Message, 3104, MessageSeverity.Error, "Export"));
            }
            EndFormat(context, format, close, false);
            return result;
        }

        private static XmlElement RunChecksum(Context context, XmlElement request, XmlElement result, Messages messages)
        {
            string name = request.GetAttribute("Name");
            result.SetAttribute("Name", name);
            string path = Resolve(context, name);
            if (!File.Exists(LabelFormat.LocalPath(path)))
            {
                messages.Add(new Message(String.Format("The label format '{0}' was not found.", name), 3100, MessageSeverity.Error, "Format"));
                return result;
            }
            LabelFormat format = new LabelFormat(path);
            format.Load();
            XmlElement checksum = Add(result, "FormatChecksum");
            checksum.SetAttribute("BarTenderVersion", StandInSettings.BuildNumber.ToString(CultureInfo.InvariantCulture));
            checksum.SetAttribute("All", Hash(File.ReadAllBytes(LabelFormat.LocalPath(path))));
            PageSetup page = format.PageSetup;
            checksum.SetAttribute("PageSetup", Hash(String.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}",
                page.PaperWidth, page.PaperHeight, page.MarginTop, page.MarginBottom, page.MarginLeft, page.MarginRight,
                page.LabelColumns, page.LabelRows, page.LabelShape, page.LabelCorners)));
            foreach (SubString subString in format.SubStrings)
            {
                XmlElement item = Add(checksum, "Object");
                item.SetAttribute("Name", subString.Name);
                item.SetAttribute("Type", "SubString");
                item.SetAttribute("Checksum", Hash(subString.Name + "=" + subString.Value));
            }
            return result;
        }

        private static string Hash(string text)
        {
            return Hash(Encoding.UTF8.GetBytes(text));
        }

        private static string Hash(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", String.Empty);
        }

        private static ImageType ImageTypeOf(string name)
        {
            switch ((name ?? String.Empty).ToUpperInvariant())
            {
                case "BMP": return ImageType.BMP;
                case "JPG":
                case "JPEG": return ImageType.JPEG;
                case "GIF": return ImageType.GIF;
                case "TIF":
                case "TIFF": return ImageType.TIFF;
                default: return ImageType.PNG;
            }
        }

        private static string Extension(ImageType type)
        {
            switch (type)
            {
                case ImageType.BMP: return "bmp";
                case ImageType.JPEG: return "jpg";
                case ImageType.GIF: return "gif";
                case ImageType.TIFF: return "tif";
                default: return "png";
            }
        }
        #endregion

        #region Formats
        private static bool OpenFormat(Context context, XmlElement formatElement, Messages messages, out LabelFormat format, out bool close, out bool save)
        {
            format = null;
            close = context.CloseFormats;
            save = false;
            string name = formatElement == null ? null : formatElement.InnerText.Trim();
            if (String.IsNullOrEmpty(name))
            {
                messages.Add(new Message("The command names no label format.", 3105, MessageSeverity.Error, "Format"));
                return false;
            }
            if (formatElement.HasAttribute("CloseAtEndOfJob"))
                close = Bool(formatElement.GetAttribute("CloseAtEndOfJob"));
            save = Bool(formatElement.GetAttribute("SaveAtEndOfJob"));
            string path = Resolve(context, name);
            try
            {
                format = context.Engine.Documents.Open(path);
                return true;
            }
            catch (Exception ex)
            {
                messages.Add(new Message(String.Format("The label format '{0}' could not be opened: {1}", name, ex.Message), 3100, MessageSeverity.Error, "Format"));
                return false;
            }
        }

        private static void EndFormat(Context context, LabelFormat format, bool close, bool save)
        {
            if (save)
                format.Save(format.FileName);
            if (close)
                context.Engine.Documents.Close(format.FileName);
        }

        private static string Resolve(Context context, string name)
        {
            if (LabelFormat.IsLibraryPath(name))
                return name;
            if (Path.IsPathRooted(name) || context.BaseFolder == null)
                return Path.GetFullPath(name);
            return Path.GetFullPath(Path.Combine(context.BaseFolder, name));
        }
        #endregion

        #region XML helpers
        private static IEnumerable<XmlElement> Children(XmlElement parent, string name)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.LocalName == name)
                    yield return element;
            }
        }

        /// <summary>A value given as a Value attribute or a Value element, else the element's text.</summary>
        private static string ValueOf(XmlElement element)
        {
            if (element.HasAttribute("Value"))
                return element.GetAttribute("Value");
            XmlElement value = element["Value"];
            if (value != null)
                return value.InnerText;
            return element.HasChildNodes && element.FirstChild is XmlText ? element.InnerText : String.Empty;
        }

        private static string Text(XmlElement parent, string name)
        {
            XmlElement element = parent[name];
            return element == null ? null : element.InnerText.Trim();
        }

        private static XmlElement Add(XmlElement parent, string name)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(element);
            return element;
        }

        private static void AddText(XmlElement parent, string name, string text)
        {
            Add(parent, name).InnerText = text ?? String.Empty;
        }

        private static void AddMessage(XmlElement parent, Message message)
        {
            XmlElement element = parent.OwnerDocument.CreateElement("Message");
            element.SetAttribute("Severity", message.Severity.ToString());
            element.SetAttribute("Category", message.Category ?? String.Empty);
            element.SetAttribute("Id", message.ID.ToString(CultureInfo.InvariantCulture));
            AddText(element, "Text", message.Text);
            // Messages come first in a command's answer.
            parent.InsertBefore(element, FirstNonMessage(parent));
        }

        private static XmlNode FirstNonMessage(XmlElement parent)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node.Name != "Message")
                    return node;
            }
            return null;
        }

        private static void CopyAttribute(XmlElement from, XmlElement to, string name)
        {
            if (from.HasAttribute(name))
                to.SetAttribute(name, from.GetAttribute(name));
        }

        private static bool Bool(string text)
        {
            return text != null && (text.Trim() == "1" || String.Equals(text.Trim(), "true", StringComparison.OrdinalIgnoreCase));
        }

        private static int Int(string text, int defaultValue)
        {
            int value;
            return Int32.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
        #endregion
    }
}
