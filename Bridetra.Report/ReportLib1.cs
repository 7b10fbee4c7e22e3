/*
 * Turns a list of Invoice objects into a Crystal Reports document, then shows, prints or exports
 * it. GetReportsDocument loads the fixed rep_Voucher_Xml report from the report folder under the
 * application base directory and feeds it a DataTable built by ConvertToDataTable. It sets
 * parameters from the first invoice and from the invoice with the highest Tong_Tien.
 * ViewInvoiceReport, PrintInvoiceReport and ExportXmlToPdfReport each call it once; printing and
 * exporting close and dispose the document themselves, while a viewed document is released when
 * its window closes.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using SAPBusinessObjects.WPF.Viewer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Windows.Media;

namespace Bridetra.Report
{
    public static class ReportLib1
    {
        /// <summary>
        /// Holds the latest document opened by ViewInvoiceReport; each window releases its own
        /// document on close.
        /// </summary>
        private static ReportDocument crystalReport;
        /// <summary>
        /// Adds one column per public instance property, each without a type and so string-typed,
        /// then one row per item whose values line up with the columns by index. An empty list
        /// gives a table with columns and no rows.
        /// </summary>
        public static DataTable ToDataTable<T>(List<T> items)
        {
            DataTable dataTable = new DataTable(typeof(T).Name);

            PropertyInfo[] Props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo prop in Props)
            {
                dataTable.Columns.Add(prop.Name);
            }
            foreach (T item in items)
            {
                var values = new object[Props.Length];
                for (int i = 0; i < Props.Length; i++)
                {
                    values[i] = Props[i].GetValue(item, null);
                }
                dataTable.Rows.Add(values);
            }
            return dataTable;
        }

        /// <summary>
        /// Typed counterpart of ToDataTable: columns come from CreateDataTable, only properties
        /// accepted by CanUseType are copied, and null values are stored as DBNull. Any exception
        /// returns null instead of a partial table, so callers get no exception detail.
        /// </summary>
        public static DataTable ConvertToDataTable<T>(IList<T> list) where T : class
        {
            try
            {
                DataTable table = CreateDataTable<T>();
                Type objType = typeof(T);
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(objType);
                foreach (T item in list)
                {
                    DataRow row = table.NewRow();
                    foreach (PropertyDescriptor property in properties)
                    {
                        if (CanUseType(property.PropertyType))
                        {
                            row[property.Name] = property.GetValue(item) ?? DBNull.Value;
                        }
                    }

                    table.Rows.Add(row);
                }
                return table;
            }
            catch (DataException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Nullable and enum types are unwrapped before the column is added: an int? property
        /// becomes an Int32 column, an enum property a column of its underlying integral type.
        /// Rejected properties get no column, which is why ConvertToDataTable checks CanUseType
        /// again before writing a value.
        /// </summary>
        private static DataTable CreateDataTable<T>() where T : class
        {
            Type objType = typeof(T);
            DataTable table = new DataTable(objType.Name);

            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(objType);
            foreach (PropertyDescriptor property in properties)
            {
                Type propertyType = property.PropertyType;
                if (CanUseType(propertyType))
                {
                    if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                    {
                        propertyType = Nullable.GetUnderlyingType(propertyType);
                    }
                    if (propertyType.IsEnum)
                    {
                        propertyType = Enum.GetUnderlyingType(propertyType);
                    }

                    table.Columns.Add(property.Name, propertyType);
                }

            }
            return table;
        }

        /// <summary>
        /// Accepts value types, including structs such as DateTime and Nullable&lt;T&gt;, plus
        /// string; arrays and other reference types such as lists or nested objects are rejected.
        /// </summary>
        private static bool CanUseType(Type propertyType)
        {
            if (propertyType.IsArray)
                return false;
            if (!(propertyType.IsValueType || propertyType == typeof(string)))
                return false;

            return true;
        }

        /// <summary>
        /// Expects at least one invoice: the first one supplies the date, status, original-invoice
        /// and signature parameters, and the report must declare every parameter set below.
        /// </summary>
        public static ReportDocument GetReportsDocument(string pathFileXml, List<Invoice> lstInvocie, string fileNameXml)
        {
            ReportDocument crystalReport = new ReportDocument();
            string p = string.Format("rep_Voucher_Xml");

            // BaseDirectory normally ends with a backslash, e.g. C:\App\ gives
            // C:\App\report\rep_Voucher_Xml.rpt; when it does not, the conditional inserts the
            // separator.
            crystalReport.Load(string.Format("{0}{1}report\\{2}.rpt", AppDomain.CurrentDomain.BaseDirectory,
                       AppDomain.CurrentDomain.BaseDirectory.ToString().Substring(AppDomain.CurrentDomain.BaseDirectory.Length - 1).Equals("\\") ? "" : "\\", p));

            DataSet ds = new DataSet();
            DataTable dt = ConvertToDataTable(lstInvocie);
            ds.Tables.Add(dt);
            // The table built from the whole list is bound, so each invoice becomes one row of the
            // report.
            crystalReport.SetDataSource(ds.Tables[0]);
            crystalReport.SetParameterValue("ngay_thang_nam", Bridetra.Lib.BridetraLibrary.DateTimeToFullString(lstInvocie.FirstOrDefault().Ngay_Hoa_Don));
            // trường note_invoice_goc dùng để mô tả trạng thái hóa đơn gốc hoặc chính
            string note_invoice_goc = "";
            string trang_thai = lstInvocie.FirstOrDefault().Trang_Thai;
            // Null is turned into an empty string, so a null or an empty status both skip the
            // block and send an empty note_invoice_goc.
            if (string.IsNullOrEmpty(trang_thai))
                trang_thai = "";
            if (!string.IsNullOrEmpty(trang_thai))
            {
                try
                {
                    string so_hd_goc = lstInvocie.FirstOrDefault().So_Hd_Goc;
                    trang_thai = lstInvocie.FirstOrDefault().Trang_Thai;
                    // Only these five status strings are copied into the note; any other status
                    // leaves it empty before the original-invoice details are appended.
                    if (trang_thai.Equals("Hóa đơn đã bị điều chỉnh")
                                || trang_thai.Equals("Hóa đơn đã bị hủy")
                                || trang_thai.Equals("Hóa đơn đã bị thay thế")
                                || trang_thai.Equals("Hóa đơn điều chỉnh")
                                || trang_thai.Equals("Hóa đơn thay thế"))
                    {
                        note_invoice_goc += trang_thai;
                    }

                    if (!string.IsNullOrEmpty(so_hd_goc))
                    {
                        string fromTo = "bởi";
                        // The connector is "cho" for "Hóa đơn điều chỉnh" and "Hóa đơn thay thế"
                        // and "bởi" for every other status. Example: status "Hóa đơn thay thế"
                        // with So_Hd_Goc 123 yields the status, "cho hóa đơn mẫu số", Mau_So_Goc,
                        // So_Seri_Goc, 123 and the formatted Ngay_Lap_Goc.
                        if (trang_thai.Equals("Hóa đơn điều chỉnh") || trang_thai.Equals("Hóa đơn thay thế"))
                        {
                            fromTo = "cho";
                        }
                        note_invoice_goc = string.Format("{0} {1} hóa đơn mẫu số {2}; ký hiệu {3}; số {4}; ngày {5}",
                                note_invoice_goc, fromTo,
                                lstInvocie.FirstOrDefault().Mau_So_Goc, lstInvocie.FirstOrDefault().So_Seri_Goc,
                                so_hd_goc, lstInvocie.FirstOrDefault().Ngay_Lap_Goc.DateTimeToString(true));
                    }
                }
                catch (Exception ex)
                {
                    // A failure is shown in a message box and the method carries on with whatever
                    // note was built so far.
                    MessageBox.Show(ex.ToString());
                }
            }
            crystalReport.SetParameterValue("note_invoice_goc", note_invoice_goc);
            // trường chữ ký số
            if (lstInvocie.FirstOrDefault().Ngay_Ky > DateTime.MinValue)
            {
                crystalReport.SetParameterValue("chu_ky_so", string.Format("Ký bởi {0} \nKý ngày: {1}", lstInvocie.FirstOrDefault().Ghi_Chu, lstInvocie.FirstOrDefault().Ngay_Ky));
            }
            else
            {
                crystalReport.SetParameterValue("chu_ky_so", "");
            }

            // Ties keep the earlier invoice, since OrderByDescending is stable; e.g. totals 100
            // and 250 take every amount parameter from the 250 invoice, without summing.
            Invoice item = lstInvocie.OrderByDescending(x => x.Tong_Tien).First(); //các part note decription tính lần 1 nên lấy item có giá trị cao nhất

            crystalReport.SetParameterValue("tien_truoc_thue", item.Tien_Tthue);
            crystalReport.SetParameterValue("tien_phi", item.Tien_Phi);
            crystalReport.SetParameterValue("tien_thue", item.Tien_Thue);
            crystalReport.SetParameterValue("tien_chiet_khau", item.Tien_Ckkm);
            crystalReport.SetParameterValue("tong_tien", item.Tong_Tien);

            crystalReport.SetParameterValue("title_dchi", "Địa chỉ:");
            crystalReport.SetParameterValue("title_mst", "Mã số thuế:");
            crystalReport.SetParameterValue("title_hoten_nmua", "Tên người mua hàng:");
            crystalReport.SetParameterValue("title_tendv", "Tên đơn vị:");
            crystalReport.SetParameterValue("title_httt", "Hình thức thanh toán:");
            return crystalReport;
        }
        /// <summary>
        /// Returns a viewer with the side panel hidden and refresh disabled but no ReportSource, so
        /// a document must still be attached.
        /// </summary>
        public static CrystalReportsViewer GetReportsViewer(string pathFileXml, List<Invoice> lstInvocie, string fileNameXml)
        {
            CrystalReportsViewer crystalReportsViewer = new CrystalReportsViewer();
            crystalReportsViewer.ViewerCore.ToggleSidePanel = SAPBusinessObjects.WPF.Viewer.Constants.SidePanelKind.None;
            crystalReportsViewer.ViewerCore.EnableRefresh = false;

            crystalReportsViewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            crystalReportsViewer.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            return crystalReportsViewer;
        }

        /// <summary>
        /// Shows a loading window first, then swaps its content for the viewer once the document is
        /// built. If anything throws, the exception is swallowed and the window stays open with the
        /// loading text.
        /// </summary>
        public static void ViewInvoiceReport(string pathFileXml, List<Invoice> lstInvocie, string fileNameXml)
        {
            try
            {
                // Tạo Window tạm thời vẽ giao diện load tạm thời
                Window windowTemp = new Window();
                Grid g = new Grid();
                g.HorizontalAlignment = HorizontalAlignment.Stretch;
                g.VerticalAlignment = VerticalAlignment.Stretch;
                TextBlock t = new TextBlock();
                t.Text = string.Format("Đang tải File hóa đơn ({0})...",fileNameXml);
                t.FontSize = 16;
                t.HorizontalAlignment = HorizontalAlignment.Center;
                t.Margin = new Thickness(30);
                g.Children.Add(t);                
                windowTemp.Content = g;
                windowTemp.Show();
                // Closing the window releases the document held in its Tag.
                windowTemp.Closing += Window_Closing;

                CrystalReportsViewer crystalReportsViewer = new CrystalReportsViewer();
                // The static field is overwritten on every call; the Tag ties this document to
                // this window, so Window_Closing frees the right one even after later calls.
                crystalReport = GetReportsDocument(pathFileXml, lstInvocie, fileNameXml);
                windowTemp.Tag = crystalReport;
                crystalReportsViewer.ViewerCore.ReportSource = crystalReport;
                crystalReportsViewer.ViewerCore.ToggleSidePanel = SAPBusinessObjects.WPF.Viewer.Constants.SidePanelKind.None;
                crystalReportsViewer.ViewerCore.EnableRefresh = false;
                crystalReportsViewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                crystalReportsViewer.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                g.Children.Clear();
                g.Children.Add(crystalReportsViewer);
                windowTemp.Title = fileNameXml;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Windows whose Tag is not a ReportDocument are ignored; Close runs before Dispose.
        /// </summary>
        private static void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
                Window window = sender as Window;
                ReportDocument document = window != null ? window.Tag as ReportDocument : null;
                if (document != null)
                {
                    document.Close();
                    document.Dispose();
                }
        }

        /// <summary>
        /// The report title becomes So_Hoa_Don_So_Seri_Mst_Nban, e.g. invoice 12, series AB, tax
        /// code 01 gives 12_AB_01. With a printer name it prints there with default page settings;
        /// without one it prints one collated copy with start and end page 0. Failures are
        /// swallowed.
        /// </summary>
        public static void PrintInvoiceReport(string pathFileXml, List<Invoice> lstInvocie, string fileNameXml,string printName="")
        {
            try
            {
                ReportDocument crystalReport = GetReportsDocument(pathFileXml, lstInvocie, fileNameXml);
                crystalReport.SummaryInfo.ReportTitle = string.Format("{0}_{1}_{2}",
                    lstInvocie.FirstOrDefault().So_Hoa_Don,
                    lstInvocie.FirstOrDefault().So_Seri,
                    lstInvocie.FirstOrDefault().Mst_Nban);
                if (!string.IsNullOrEmpty(printName))
                {
                    PrinterSettings objPrinterSettings = new PrinterSettings();
                    objPrinterSettings.PrinterName = printName;
                    crystalReport.PrintToPrinter(objPrinterSettings, new PageSettings(), false);
                }
                else
                {
                    crystalReport.PrintToPrinter(1, true, 0, 0);
                }
                crystalReport.Close();
                crystalReport.Dispose();
            }
            catch(Exception)
            { }
        }
        /// <summary>
        /// The PDF is named after the folder holding the XML: pathFileXml D:\in\ABC\inv.xml with
        /// fileNameXml inv.xml becomes D:\in\ABC, then ABC, so pathSavePdf E:\out yields
        /// E:\out/ABC.pdf. Failures are swallowed.
        /// </summary>
        public static void ExportXmlToPdfReport(string pathFileXml, List<Invoice> lstInvocie, string fileNameXml,string pathSavePdf="")
        {
            try
            {
                ReportDocument crystalReport = GetReportsDocument(pathFileXml, lstInvocie, fileNameXml);
                string fileNameNoExtension = pathFileXml.Replace("\\" + fileNameXml, "");
                fileNameNoExtension = fileNameNoExtension.Substring(fileNameNoExtension.LastIndexOf("\\") + 1);
                string path = string.Format("{0}/{1}.pdf", pathSavePdf, fileNameNoExtension);
                crystalReport.ExportToDisk(ExportFormatType.PortableDocFormat, path);
                crystalReport.Close();
                crystalReport.Dispose();
            }
            catch(Exception)
            {}
        }
    }
}
