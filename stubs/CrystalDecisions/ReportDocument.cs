// Stand-in for CrystalDecisions.CrystalReports.Engine.ReportDocument (SAP Crystal Reports runtime).
// No .rpt layout engine is rebuilt: the document keeps the layout file name, the data source and the
// parameter values it is given, and can give them back as plain text (shown by the viewer stand-in
// and written by ExportToDisk). Printing sends nothing to the printer.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : IDisposable
    {
        private readonly Dictionary<string, object> parameterValues = new Dictionary<string, object>();

        public string FileName { get; private set; }
        public DataTable DataSource { get; private set; }
        public SummaryInfo SummaryInfo { get; } = new SummaryInfo();

        public void Load(string filename)
        {
            FileName = filename;
        }

        public void SetDataSource(DataTable dataTable)
        {
            DataSource = dataTable;
        }

        public void SetParameterValue(string name, object val)
        {
            parameterValues[name] = val;
        }

        public void PrintToPrinter(PrinterSettings printerSettings, PageSettings pageSettings, bool reformatReportPageSettings)
        {
            // No layout engine: nothing is printed.
        }

        public void PrintToPrinter(int nCopies, bool collated, int startPageN, int endPageN)
        {
            // No layout engine: nothing is printed.
        }

        /// <summary>Writes the plain-text form of the report (no layout is rendered, whatever the format).</summary>
        public void ExportToDisk(ExportFormatType formatType, string fileName)
        {
            File.WriteAllText(fileName, ToString(), Encoding.UTF8);
        }

        /// <summary>Title, parameters and data rows as plain text.</summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.IsNullOrEmpty(SummaryInfo.ReportTitle) ? Path.GetFileNameWithoutExtension(FileName ?? "") : SummaryInfo.ReportTitle);
            foreach (KeyValuePair<string, object> p in parameterValues)
            {
                sb.AppendLine(string.Format("{0}: {1}", p.Key, p.Value));
            }
            if (DataSource != null)
            {
                sb.AppendLine();
                List<string> cells = new List<string>();
                foreach (DataColumn col in DataSource.Columns)
                {
                    cells.Add(col.ColumnName);
                }
                sb.AppendLine(string.Join("\t", cells));
                foreach (DataRow row in DataSource.Rows)
                {
                    sb.AppendLine(string.Join("\t", row.ItemArray));
                }
            }
            return sb.ToString();
        }

        public void Close()
        {
            DataSource = null;
            parameterValues.Clear();
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class SummaryInfo
    {
        public string ReportTitle { get; set; }
    }
}
