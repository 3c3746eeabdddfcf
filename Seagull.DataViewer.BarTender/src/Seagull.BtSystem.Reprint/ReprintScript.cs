// Builds the XML script of one reprint from the print history in the system database: the job's
// label format, the printer, and each printed label again with the objects and substring values it
// was printed with, plus the job it reprints (for the data service's log).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Seagull.BtSystem.Reprint
{
    internal static class ReprintScript
    {
        /// <summary>
        /// The ADO.NET provider of the system database: the program's setting SystemDatabaseProvider,
        /// else SQL Server's.
        /// </summary>
        public static string ProviderName
        {
            get { return ConfigurationManager.AppSettings["SystemDatabaseProvider"] ?? "System.Data.SqlClient"; }
        }

        private class PrintedLabel
        {
            public int Id, PageNumber, LabelNumber, JobLabelNumber;
            public bool Back, Blank;
        }

        /// <summary>
        /// Throws ReprintException when the history no longer holds the job or one of its labels.
        /// </summary>
        public static string Build(string connectionString, ReprintRequest request, string printer)
        {
            using (DbConnection connection = DbProviderFactories.GetFactory(ProviderName).CreateConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();

                int formatId;
                string formatName;
                using (DbCommand command = Command(connection,
                    "SELECT j.FormatID, f.Name FROM BtPrintJobs j LEFT JOIN BtFormatFileNames f ON f.FileNameID = j.FormatFileNameID WHERE j.PrintJobID = @job",
                    "@job", request.PrintJobID))
                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new ReprintException(String.Format("Print job {0} is no longer in the print history.", request.PrintJobID));
                    formatId = reader.IsDBNull(0) ? 0 : Convert.ToInt32(reader.GetValue(0), CultureInfo.InvariantCulture);
                    formatName = reader.IsDBNull(1) ? String.Empty : reader.GetString(1);
                }

                List<PrintedLabel> labels = ReadLabels(connection, request);

                StringBuilder script = new StringBuilder();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.OmitXmlDeclaration = true;
                using (XmlWriter writer = XmlWriter.Create(script, settings))
                {
                    writer.WriteStartElement("XMLScript");
                    writer.WriteAttributeString("Version", "2.0");
                    writer.WriteStartElement("Command");
                    writer.WriteStartElement("Reprint");
                    writer.WriteAttributeString("JobName", request.JobName ?? String.Empty);
                    writer.WriteAttributeString("ReturnPrintData", "true");
                    writer.WriteElementString("Format", formatName);
                    writer.WriteStartElement("PrintSetup");
                    writer.WriteElementString("Printer", printer);
                    writer.WriteEndElement();
                    WritePages(writer, connection, labels);
                    writer.WriteEndElement();
                    writer.WriteStartElement("BtSystem");
                    writer.WriteStartElement("ReprintInfo");
                    writer.WriteElementString("PrintJobID", request.PrintJobID.ToString(CultureInfo.InvariantCulture));
                    writer.WriteElementString("FormatID", formatId.ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                return script.ToString();
            }
        }

        /// <summary>
        /// The requested labels of the job in print order (all of them for a whole-job request).
        /// </summary>
        private static List<PrintedLabel> ReadLabels(DbConnection connection, ReprintRequest request)
        {
            List<PrintedLabel> labels = new List<PrintedLabel>();
            using (DbCommand command = Command(connection,
                "SELECT PrintedLabelID, PrintedPageNumber, LabelNumber, JobLabelNumber, IsBack, IsBlank FROM BtPrintedLabels WHERE PrintJobID = @job ORDER BY PrintedPageNumber, LabelNumber, PrintedLabelID",
                "@job", request.PrintJobID))
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    PrintedLabel label = new PrintedLabel();
                    // The columns other than the key may be NULL (the logger leaves what it doesn't know).
                    label.Id = Convert.ToInt32(reader.GetValue(0), CultureInfo.InvariantCulture);
                    label.PageNumber = reader.IsDBNull(1) ? 0 : Convert.ToInt32(reader.GetValue(1), CultureInfo.InvariantCulture);
                    label.LabelNumber = reader.IsDBNull(2) ? 0 : Convert.ToInt32(reader.GetValue(2), CultureInfo.InvariantCulture);
                    label.JobLabelNumber = reader.IsDBNull(3) ? 0 : Convert.ToInt32(reader.GetValue(3), CultureInfo.InvariantCulture);
                    label.Back = !reader.IsDBNull(4) && Convert.ToBoolean(reader.GetValue(4), CultureInfo.InvariantCulture);
                    label.Blank = !reader.IsDBNull(5) && Convert.ToBoolean(reader.GetValue(5), CultureInfo.InvariantCulture);
                    if (request.LabelIds == null || Array.IndexOf(request.LabelIds, label.Id) >= 0)
                        labels.Add(label);
                }
            }

            if (request.LabelIds != null)
            {
                foreach (int id in request.LabelIds)
                {
                    if (!labels.Exists(delegate(PrintedLabel l) { return l.Id == id; }))
                        throw new ReprintException(String.Format("Label {0} of print job {1} is no longer in the print history.", id, request.PrintJobID));
                }
            }
            if (labels.Count == 0)
                throw new ReprintException(String.Format("The print history holds no labels of print job {0}.", request.PrintJobID));
            return labels;
        }

        private static void WritePages(XmlWriter writer, DbConnection connection, List<PrintedLabel> labels)
        {
            writer.WriteStartElement("Pages");
            int pages = 0;
            int lastPage = int.MinValue;
            foreach (PrintedLabel label in labels)
            {
                if (label.PageNumber != lastPage)
                    pages++;
                lastPage = label.PageNumber;
            }
            writer.WriteAttributeString("TotalLabels", labels.Count.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("TotalPages", pages.ToString(CultureInfo.InvariantCulture));

            lastPage = int.MinValue;
            foreach (PrintedLabel label in labels)
            {
                if (label.PageNumber != lastPage)
                {
                    if (lastPage != int.MinValue)
                        writer.WriteEndElement();
                    writer.WriteStartElement("Page");
                    writer.WriteAttributeString("PrintedPageNumber", label.PageNumber.ToString(CultureInfo.InvariantCulture));
                    lastPage = label.PageNumber;
                }
                writer.WriteStartElement("Label");
                writer.WriteAttributeString("Position", label.LabelNumber.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("JobPosition", label.JobLabelNumber.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Back", label.Back ? "true" : "false");
                if (!label.Blank)
                    WriteObjects(writer, connection, label.Id);
                writer.WriteEndElement();
            }
            if (lastPage != int.MinValue)
                writer.WriteEndElement();
            writer.WriteEndElement();
        }

        private static void WriteObjects(XmlWriter writer, DbConnection connection, int printedLabelId)
        {
            using (DbCommand command = Command(connection,
                "SELECT o.ObjectID, n.Name, sn.Name, s.StringNumber, v.String FROM BtObjects o " +
                "LEFT JOIN BtObjectNames n ON n.ObjectNameID = o.ObjectNameID " +
                "JOIN BtSubStrings s ON s.ObjectID = o.ObjectID " +
                "LEFT JOIN BtObjectNames sn ON sn.ObjectNameID = s.ShareNameID " +
                "LEFT JOIN BtSubStringValues v ON v.SubStringValueID = s.SubStringValueID " +
                "WHERE o.PrintedLabelID = @label ORDER BY o.ObjectID, s.StringNumber",
                "@label", printedLabelId))
            using (DbDataReader reader = command.ExecuteReader())
            {
                object lastObject = null;
                while (reader.Read())
                {
                    object objectId = reader.GetValue(0);
                    if (!objectId.Equals(lastObject))
                    {
                        if (lastObject != null)
                            writer.WriteEndElement();
                        writer.WriteStartElement("Object");
                        writer.WriteAttributeString("Name", reader.IsDBNull(1) ? String.Empty : reader.GetString(1));
                        lastObject = objectId;
                    }
                    writer.WriteStartElement("SubString");
                    writer.WriteAttributeString("Position", Convert.ToString(reader.GetValue(3), CultureInfo.InvariantCulture));
                    if (!reader.IsDBNull(2))
                        writer.WriteAttributeString("Sharename", reader.GetString(2));
                    writer.WriteElementString("Value", reader.IsDBNull(4) ? String.Empty : reader.GetString(4));
                    writer.WriteEndElement();
                }
                if (lastObject != null)
                    writer.WriteEndElement();
            }
        }

        private static DbCommand Command(DbConnection connection, string sql, string name, int value)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
            return command;
        }
    }
}
