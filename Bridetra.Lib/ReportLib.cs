/*
 * Turns lists of objects into DataTable rows by reflection and feeds invoice lists into the
 * Crystal Reports template rep_Voucher_Xml, which is loaded from the report folder under the
 * application base directory. GetReportsDocument fills the report's parameters from the first
 * invoice and from the invoice with the largest total. The view, print and export methods each
 * build their own document through it. Viewing catches its errors and shows a message, while
 * printing and exporting log the error and rethrow it. Print and export close and dispose the
 * document right after use; the view window does so when it closes.
 */
using Bridetra.DrareTia.DTO;
using SAPBusinessObjects.WPF.Viewer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Printing;
using CrystalDecisions.Shared;

namespace Bridetra.Lib
{
    public static class ReportLib
    {
        #region Methods

        /// <summary>
        /// Every public instance property becomes an untyped column, which DataTable stores as
        /// string. Row values are read in the same property order, so value positions line up with
        /// the columns. An empty list yields the columns and no rows.
        /// </summary>
        public static DataTable ToDataTable<T>(List<T> items)
        {
            DataTable tb = new DataTable(typeof(T).Name);

            System.Reflection.PropertyInfo[] properties = typeof(T).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            foreach (System.Reflection.PropertyInfo prop in properties)
            {
                tb.Columns.Add(prop.Name);
            }

            foreach (T item in items)
            {
                var values = new object[properties.Length];
                for (int i = 0; i < properties.Length; i++)
                {
                    values[i] = properties[i].GetValue(item, null);
                }

                tb.Rows.Add(values);
            }

            return tb;
        }

        /// <summary>
        /// Unlike ToDataTable, this keeps property types and uses TypeDescriptor properties,
        /// keeping only value-type and string properties. Any exception makes it return null
        /// instead of throwing, so callers get a null table rather than an error.
        /// </summary>
        public static DataTable ConvertToDataTable<T>(IList<T> list) where T : class
        {
            try
            {
                DataTable table = CreateDataTable<T>();
                Type objType = typeof(T);
                System.ComponentModel.PropertyDescriptorCollection properties =
                System.ComponentModel.TypeDescriptor.GetProperties(objType);
                foreach (T item in list)
                {
                    DataRow row = table.NewRow();
                    foreach (System.ComponentModel.PropertyDescriptor property in properties)
                    {

                        // Applies the same CanUseType filter as CreateDataTable, so every name
                        // written here has a matching column. Writing a skipped property would
                        // fail because its column does not exist.
                        if (CanUseType(property.PropertyType))
                        {
                            // A null property value, for example an unset int?, is stored as
                            // DBNull.Value because a DataRow column needs DBNull to mark a missing
                            // value.
                            row[property.Name] = property.GetValue(item) ?? DBNull.Value;
                        }
                    }
                    table.Rows.Add(row);
                }
                return table;
            }
            catch (DataException dataEx)
            {
                return null;
            }
            catch (Exception sysEx)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds an empty typed table whose columns match the properties that ConvertToDataTable
        /// later fills.
        /// </summary>
        private static DataTable CreateDataTable<T>() where T : class
        {
            Type objType = typeof(T);
            DataTable table = new DataTable(objType.Name);
            System.ComponentModel.PropertyDescriptorCollection properties =
                System.ComponentModel.TypeDescriptor.GetProperties(objType);
            foreach (System.ComponentModel.PropertyDescriptor property in properties)
            {
                Type propertyType = property.PropertyType;
                if (CanUseType(propertyType))
                {
                    // DataColumn does not accept Nullable<T> as a column type, so int? becomes an
                    // Int32 column and null values become DBNull at fill time.
                    if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() ==
                        typeof(Nullable<>))
                    {
                        propertyType = Nullable.GetUnderlyingType(propertyType);
                    }

                    // Runs after the Nullable unwrap, so a nullable enum first becomes the enum
                    // and then its underlying integer type, for example Int32 for a default enum.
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
        /// Accepts value types, including enums, Nullable&lt;T&gt; and DateTime, plus string;
        /// rejects arrays and every other reference type.
        /// </summary>
        private static bool CanUseType(Type propertyType)
        {
            if (propertyType.IsArray)
            {
                return false;
            }
            else if (!propertyType.IsValueType && propertyType != typeof(string))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The list must hold at least one invoice: FirstOrDefault returns null on an empty list
        /// and the member accesses below then throw.
        /// </summary>
        public static CrystalDecisions.CrystalReports.Engine.ReportDocument GetReportsDocument(string pathFileXml,
            List<Bridetra.DrareTia.DTO.Invoice> lstInvocie, string fileNameXml)
        {
            CrystalDecisions.CrystalReports.Engine.ReportDocument crystalReports = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            string reportName = string.Format("rep_Voucher_Xml");
            // The middle argument adds a backslash only when the base directory lacks one, so both
            // "C:\App\" and "C:\App" give "C:\App\report\rep_Voucher_Xml.rpt".
            crystalReports.Load(string.Format(@"{0}{1}report\{2}.rpt", AppDomain.CurrentDomain.BaseDirectory,
                AppDomain.CurrentDomain.BaseDirectory.ToString().Substring(AppDomain.CurrentDomain.BaseDirectory.Length - 1).Equals(@"\") ? "" : @"\",
                reportName));
            System.Data.DataSet ds = new System.Data.DataSet();
            DataTable dt = ConvertToDataTable(lstInvocie);
            ds.Tables.Add(dt);
            crystalReports.SetDataSource(ds.Tables[0]);
            crystalReports.SetParameterValue("ngay_thang_nam", lstInvocie.FirstOrDefault().Ngay_Hoa_Don.DateTimeToFullString());
            string noteInvoiceGoc = "";
            string trangThaiInvoice = lstInvocie.FirstOrDefault().Trang_Thai;
            // A null status is turned into an empty string, so the non-empty check below treats
            // null and empty the same.
            if (string.IsNullOrEmpty(trangThaiInvoice))
            {
                trangThaiInvoice = "";
            }

            if (!string.IsNullOrEmpty(trangThaiInvoice))
            {
                try
                {
                    string soHdGoc = lstInvocie.FirstOrDefault().So_Hd_Goc;
                    trangThaiInvoice = lstInvocie.FirstOrDefault().Trang_Thai;
                    // Only these five status texts are copied into the note. Any other non-empty
                    // status leaves the prefix empty, but the reference to the original invoice
                    // can still be added below.
                    if (trangThaiInvoice.Equals("Hóa đơn đã bị điều chỉnh")
                        || trangThaiInvoice.Equals("Hóa đơn đã bị hủy")
                        || trangThaiInvoice.Equals("Hóa đơn đã bị thay thế")
                        || trangThaiInvoice.Equals("Hóa đơn điều chỉnh")
                        || trangThaiInvoice.Equals("Hóa đơn thay thế"))
                    {
                        noteInvoiceGoc += trangThaiInvoice;
                    }
                    if (!string.IsNullOrEmpty(soHdGoc))
                    {
                        // "cho" is used for the two statuses naming the adjusting or replacing
                        // invoice, and "bởi" for all other statuses.
                        string kyHieuFix = "bởi";
                        if(trangThaiInvoice.Equals("Hóa đơn điều chỉnh")
                            || trangThaiInvoice.Equals("Hóa đơn thay thế"))
                        {
                            kyHieuFix = "cho";
                        }

                        // For example, with prefix "Hóa đơn thay thế", Mau_So_Goc "A", So_Seri_Goc
                        // "B" and soHdGoc "12", the result is "Hóa đơn thay thế cho hóa đơn mẫu số
                        // A; ký hiệu B; số 12; ngày <date>".
                        noteInvoiceGoc = string.Format("{0} {1} hóa đơn mẫu số {2}; ký hiệu {3}; số {4}; ngày {5}", noteInvoiceGoc, kyHieuFix,
                             lstInvocie.FirstOrDefault().Mau_So_Goc
                            , lstInvocie.FirstOrDefault().So_Seri_Goc, soHdGoc,
                            lstInvocie.FirstOrDefault().Ngay_Lap_Goc.DateTimeToString(true));
                    }
                }
                catch (Exception ex)
                {
                    // An error here only shows a message box; the note keeps whatever text was
                    // built so far and the report is still produced.
                    System.Windows.MessageBox.Show(ex.ToString());
                }
            }
            crystalReports.SetParameterValue("note_invoice_goc", noteInvoiceGoc);
            // The signature text is set only when Ngay_Ky is later than DateTime.MinValue;
            // otherwise the parameter still receives an empty string.
            if (lstInvocie.FirstOrDefault().Ngay_Ky > DateTime.MinValue)
            {
                crystalReports.SetParameterValue("chu_ky_so", string.Format("Ký bởi {0} \nKý ngày: {1}", lstInvocie.FirstOrDefault().Ghi_Chu, lstInvocie.FirstOrDefault().Ngay_Ky));
            }
            else
            {
                crystalReports.SetParameterValue("chu_ky_so", "");
            }
            // Totals come from the single row with the largest Tong_Tien and are not summed across
            // rows. OrderByDescending is stable, so on a tie the earliest of the tied rows is
            // taken.
            var ritem = lstInvocie.OrderByDescending(x => x.Tong_Tien).First();
            crystalReports.SetParameterValue("tien_truoc_thue", ritem.Tien_Tthue);
            crystalReports.SetParameterValue("tien_phi", ritem.Tien_Phi);
            crystalReports.SetParameterValue("tien_thue", ritem.Tien_Thue);
            crystalReports.SetParameterValue("tien_chiet_khau", ritem.Tien_Ckkm);
            crystalReports.SetParameterValue("tong_tien", ritem.Tong_Tien);

            crystalReports.SetParameterValue("title_dchi", "Địa chỉ:");
            crystalReports.SetParameterValue("title_mst", "Mã số thuế:");
            crystalReports.SetParameterValue("title_hoten_nmua", "Tên người mua hàng:");
            crystalReports.SetParameterValue("title_tendv", "Tên đơn vị:");
            crystalReports.SetParameterValue("title_httt", "Hình thức thanh toán:");
            return crystalReports;
        }

        /// <summary>
        /// Returns a viewer with the side panel hidden, refresh turned off and stretch alignment,
        /// but with no ReportSource set; the caller must attach one.
        /// </summary>
        public static CrystalReportsViewer GetReportsViewer(string pathFileXml,
            List<Bridetra.DrareTia.DTO.Invoice> lstInvocie, string fileNameXml)
        {
            CrystalReportsViewer viewer = new CrystalReportsViewer();
            viewer.ViewerCore.ToggleSidePanel = SAPBusinessObjects.WPF.Viewer.Constants.SidePanelKind.None;
            viewer.ViewerCore.EnableRefresh = false;
            viewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            viewer.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            return viewer;
        }

        /// <summary>
        /// Shows the window with a loading message first, then builds the report and swaps the
        /// message for the viewer. Any error is logged, the window is closed and a warning is
        /// shown; nothing is rethrown to the caller.
        /// </summary>
        public static void ViewInvoiceReport(string pathFileXml,
            List<Bridetra.DrareTia.DTO.Invoice> lstInvocie, string fileNameXml)
        {
            Window window = new Window();
            try
            {
                Grid grGird = new Grid();
                grGird.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                grGird.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                TextBlock textBlock = new TextBlock();
                textBlock.Text = string.Format("Đang tải File hóa đơn ({0})...", fileNameXml);
                textBlock.FontSize = 16;
                textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                textBlock.Margin = new System.Windows.Thickness(30);
                grGird.Children.Add(textBlock);
                window.Content = grGird;
                window.Show();

                CrystalReportsViewer viewer = new CrystalReportsViewer();
                // If this throws, the Closing handler is not yet registered and the catch block
                // closes the window.
                var crystalReport = GetReportsDocument(pathFileXml,
                     lstInvocie, fileNameXml);
                // Each window closes and disposes its own document when it closes.
                window.Closing += (sender, e) => { crystalReport.Close(); crystalReport.Dispose(); };
                viewer.ViewerCore.ReportSource = crystalReport;
                viewer.ViewerCore.ToggleSidePanel = SAPBusinessObjects.WPF.Viewer.Constants.SidePanelKind.None;
                viewer.ViewerCore.EnableRefresh = false;
                viewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                viewer.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                // Removes the loading message so the viewer is the grid's only child.
                grGird.Children.Clear();
                grGird.Children.Add(viewer);
                window.Title = fileNameXml;
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
                window.Close();
                MessageBox.Show(string.Format("Không thể mở File hóa đơn ({0})!", fileNameXml), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        public static void PrintInvoiceReport(string pathFileXml,
            List<Bridetra.DrareTia.DTO.Invoice> lstInvocie, string fileNameXml, string printName = "")
        {
            try
            {
                var crystalReport = GetReportsDocument(pathFileXml,
                     lstInvocie, fileNameXml);
                // The title is the invoice number, serial and seller tax code joined with
                // underscores, for example "12_B_0100".
                crystalReport.SummaryInfo.ReportTitle = string.Format("{0}_{1}_{2}", lstInvocie.FirstOrDefault().So_Hoa_Don,
                    lstInvocie.FirstOrDefault().So_Seri, lstInvocie.FirstOrDefault().Mst_Nban);
                // A non-empty printName sends the job to that printer; otherwise the default
                // printer prints one collated copy, and pages 0 to 0 mean all pages.
                if (!string.IsNullOrEmpty(printName))
                {
                    PrinterSettings settings = new PrinterSettings();
                    settings.PrinterName = printName;
                    crystalReport.PrintToPrinter(settings, new PageSettings(), false);
                }
                else
                {
                    crystalReport.PrintToPrinter(1, true, 0, 0);
                }
                crystalReport.Close();
                crystalReport.Dispose();
            }
            catch (Exception ex)
            {
                // Logged here; the caller counts the invoice as failed.
                BridetraLibrary.CreateLogFile(ex.ToString());
                throw;
            }
        }

        public static void ExportXmlToPdfReport(string pathFileXml, List<Bridetra.DrareTia.DTO.Invoice> lstInvocie,
            string fileNameXml, string pathSavePdf = "")
        {
            try
            {
                var crystalReport = GetReportsDocument(pathFileXml,
                         lstInvocie, fileNameXml);


                // The PDF is named after the folder that holds the XML file. For
                // "C:\data\INV01\inv.xml" and "inv.xml", the Replace gives "C:\data\INV01", the
                // Substring gives "INV01" and the output is "<pathSavePdf>/INV01.pdf". With the
                // default empty pathSavePdf the name starts with "/".
                string fileInvoice = pathFileXml.Replace(@"\" + fileNameXml, "");
                fileInvoice = fileInvoice.Substring(fileInvoice.LastIndexOf(@"\") + 1);
                string pdfFileName = string.Format(@"{0}/{1}.pdf", pathSavePdf, fileInvoice);
                crystalReport.ExportToDisk(ExportFormatType.PortableDocFormat, pdfFileName);
                crystalReport.Close();
                crystalReport.Dispose();
            }
            catch (Exception ex)
            {
                // Logged here; the caller counts the invoice as failed.
                BridetraLibrary.CreateLogFile(ex.ToString());
                throw;
            }
        }
        #endregion Methods
    }
}
