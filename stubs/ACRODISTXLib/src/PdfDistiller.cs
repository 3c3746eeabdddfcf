// Stand-in for Acrobat Distiller's COM type library (not Distiller): FileToPDF turns the print
// file that the label engine stand-in wrote into a one-page PDF file that shows the print file's
// text lines. 1 means success, 0 failure, -1 a missing argument.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ACRODISTXLib
{
    public interface PdfDistiller
    {
        short FileToPDF(string strInputPostScript, string strOutputPDF, string strJobOptions);
    }

    public class PdfDistillerClass : PdfDistiller
    {
        /// <summary>
        /// strJobOptions is ignored, and the input is read as plain text lines rather than run as
        /// PostScript the way Distiller does. Only the first 70 lines reach the single page.
        /// </summary>
        public short FileToPDF(string strInputPostScript, string strOutputPDF, string strJobOptions)
        {
            if (string.IsNullOrEmpty(strInputPostScript) || string.IsNullOrEmpty(strOutputPDF))
                return -1;
            try
            {
                string[] lines = File.ReadAllLines(strInputPostScript);
                File.WriteAllBytes(strOutputPDF, BuildPdf(lines));
                return 1;
            }
            catch (IOException)
            {
                return 0;
            }
            catch (UnauthorizedAccessException)
            {
                return 0;
            }
        }

        private static string Escape(string text)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '(' || c == ')' || c == '\\')
                    builder.Append('\\');
                builder.Append(c < 32 || c > 126 ? '?' : c);
            }
            return builder.ToString();
        }

        private static byte[] BuildPdf(string[] lines)
        {
            StringBuilder content = new StringBuilder("BT /F1 9 Tf 36 806 Td 11 TL\n");
            int count = 0;
            foreach (string line in lines)
            {
                if (++count > 70)
                    break;
                content.Append("(").Append(Escape(line.TrimEnd())).Append(") Tj T*\n");
            }
            content.Append("ET\n");

            List<string> objects = new List<string>();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [3 0 R] /Count 1 >>");
            objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>");
            objects.Add("<< /Length " + Encoding.ASCII.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "endstream");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Courier >>");

            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
