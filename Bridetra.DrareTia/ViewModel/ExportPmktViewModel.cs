/*
 * Holds the state and commands behind the export screen and its software/layout dialog. Invoices
 * are expanded into one row per goods line, read from each invoice's XML in the temp folder.
 * Missing XML files can be downloaded from the tax portal on a background thread, and the checked
 * rows are turned into a workbook for the chosen accounting software and layout. Loading runs once
 * from a timer tick and again after each download, and it ends by unlocking the window through
 * SetStatus(false). Export runs from ExportDetail, which opens the dialog, through ExportExcel to
 * GetWb_Export, which picks a builder by SelectedLoaiBk.Id; that builder then picks by
 * SelectedLoaiBkCt.Id. Catalogue workbooks can also be read into DataTables.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Bridetra.ZalneVia.Model;
using ClosedXML.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using static Bridetra.Resource.PublicVariable;
using PhanLoai = Bridetra.ZalneVia.DTO.PhanLoai;

namespace Bridetra.DrareTia.ViewModel
{
    /// <summary>
    /// State, commands and entry members of the export screen (ExportPmktWindow) and of its
    /// software/layout dialog (ExportSelectWindow): the lines to export are ListSource, one Invoice
    /// per goods line; the software is SelectedLoaiBk (category group LOAI_BK_EXPORT) and the layout
    /// SelectedLoaiBkCt (group LOAI_BK_EXPORT_&lt;software Id&gt;).
    /// </summary>
    public partial class ExportPmktViewModel
    {
        #region Commands
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand ExportMisaCommand { get; set; }
        public ICommand ExportFastCommand { get; set; }
        public ICommand ExportCommand { get; set; }
        public ICommand ViewInvoiceCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand LoadedSelectWindowCommand { get; set; }
        public ICommand ChapNhanCommand { get; set; }
        public ICommand SelectFolderCommand { get; set; }
        public ICommand HuyBoCommand { get; set; }
        public ICommand OpenDmDtCommand { get; set; }
        public ICommand OpenDmVtCommand { get; set; }
        public ICommand AddDmDtCommand { get; set; }
        public ICommand AddDmVtCommand { get; set; }
        #endregion

        #region Properties
        public ExportPmktWindow WindowBrowserCur { get; set; }
        public ExportSelectWindow WindowSelectCur { get; set; }

        /// <summary>
        /// Drives the first load; the tick handler stops it before loading, so the load does not
        /// repeat.
        /// </summary>
        private DispatcherTimer dpcTimer_GetData;

        /// <summary>
        /// Account codes used by the workbook builders; for example, the Misa purchase builder
        /// writes _sTk131 in column U for invoice totals above 20,000,000.
        /// </summary>
        private string _sTk131;
        private string _sTk511;
        private string _sTk632;
        private string _sTk15;

        private string _Title_Browser;
        public string Title_Browser
        {
            get => _Title_Browser;
            set { _Title_Browser = value; OnPropertyChanged("Title_Browser"); }
        }

        private string _ProcessDetail;
        public string ProcessDetail
        {
            get => _ProcessDetail;
            set { _ProcessDetail = value; OnPropertyChanged("ProcessDetail"); }
        }

        /// <summary>
        /// "V" for purchase invoices, anything else for sales (the builders' sLoaiHDon).
        /// </summary>
        private string _Loai_Ra_Vao = "";
        public string Loai_Ra_Vao
        {
            get => _Loai_Ra_Vao;
            // Null is stored as "", so builders that call Equals on this value never receive null
            // from it.
            set { _Loai_Ra_Vao = value ?? ""; OnPropertyChanged("Loai_Ra_Vao"); }
        }

        private Bridetra.DrareTia.DTO.PhanLoai _SelectedTypeExport;
        public Bridetra.DrareTia.DTO.PhanLoai SelectedTypeExport
        {
            get => _SelectedTypeExport;
            set { _SelectedTypeExport = value; OnPropertyChanged("SelectedTypeExport"); }
        }

        private ObservableCollection<Invoice> _ListSource = new ObservableCollection<Invoice>();
        public ObservableCollection<Invoice> ListSource
        {
            get => _ListSource;
            set { _ListSource = value; OnPropertyChanged("ListSource"); }
        }

        private Invoice _SelectedItem;
        public Invoice SelectedItem
        {
            get => _SelectedItem;
            set { _SelectedItem = value; OnPropertyChanged("SelectedItem"); }
        }

        private ObservableCollection<PhanLoai> _ListLoaiBk = new ObservableCollection<PhanLoai>();
        public ObservableCollection<PhanLoai> ListLoaiBk
        {
            get => _ListLoaiBk;
            set { _ListLoaiBk = value; OnPropertyChanged("ListLoaiBk"); }
        }

        private ObservableCollection<PhanLoai> _ListLoaiBkCt = new ObservableCollection<PhanLoai>();
        public ObservableCollection<PhanLoai> ListLoaiBkCt
        {
            get => _ListLoaiBkCt;
            set { _ListLoaiBkCt = value; OnPropertyChanged("ListLoaiBkCt"); }
        }

        /// <summary>
        /// Choosing the software loads its layouts (group LOAI_BK_EXPORT_&lt;Id&gt;), selects the
        /// first one and shows them in the layout combo box.
        /// </summary>
        private PhanLoai _SelectedLoaiBk;
        public PhanLoai SelectedLoaiBk
        {
            get => _SelectedLoaiBk;
            set
            {
                // Assigning the same software again returns early, so the layout list and the
                // chosen layout are not reset.
                if (_SelectedLoaiBk == value) return;
                _SelectedLoaiBk = value;
                OnPropertyChanged("SelectedLoaiBk");
                // A null software yields an empty layout list and a null layout. While the dialog
                // is open, its combo box is also fed directly, besides the bound properties.
                ListLoaiBkCt = new ObservableCollection<PhanLoai>(value == null
                    ? new List<PhanLoai>()
                    : PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_BK_EXPORT_" + value.Id));
                SelectedLoaiBkCt = ListLoaiBkCt.FirstOrDefault();
                if (WindowSelectCur != null)
                {
                    WindowSelectCur.cbLoaiBkCt.ListLookup = ListLoaiBkCt;
                    WindowSelectCur.cbLoaiBkCt.SelectedLookup = SelectedLoaiBkCt;
                    WindowSelectCur.cbLoaiBkCt.ShowDataDefault(SelectedLoaiBkCt, ListLoaiBkCt);
                }
            }
        }

        private PhanLoai _SelectedLoaiBkCt;
        public PhanLoai SelectedLoaiBkCt
        {
            get => _SelectedLoaiBkCt;
            set { _SelectedLoaiBkCt = value; OnPropertyChanged("SelectedLoaiBkCt"); }
        }

        /// <summary>
        /// Full name of the workbook to write (folder + bkct&lt;time&gt;.xlsx).
        /// </summary>
        private string _Path_Save_File;
        public string Path_Save_File
        {
            get => _Path_Save_File;
            set { _Path_Save_File = value; OnPropertyChanged("Path_Save_File"); }
        }
        #endregion

        #region Load lines
        /// <summary>
        /// First load after the window opened: the goods lines of every invoice are read from its
        /// XML file when one is in the temp folder.
        /// </summary>
        private void dpcTimer_GetData_Tick(object sender, EventArgs e)
        {
            dpcTimer_GetData.Stop();
            LoadListSource();
        }

        private void LoadListSource()
        {
            // The temp folder sits under the current directory, the same place DownloadFile and
            // OpenFile download into.
            string folderTemp = Environment.CurrentDirectory + "\\temp";
            ObservableCollection<Invoice> list = new ObservableCollection<Invoice>();
            // Counts invoices without an XML file; each still gets one row, the invoice itself,
            // through GetListLine's fallback.
            int nNotXml = 0;
            foreach (Invoice item in ListData)
            {
                string fileXml = BridetraHttpToThue.GetFolderFileTemp(item, folderTemp) + "\\invoice.xml";
                if (!File.Exists(fileXml))
                {
                    nNotXml++;
                }
                foreach (Invoice line in GetListLine(item, fileXml))
                {
                    // Every line is checked for export when the lines are loaded.
                    line.IsSelected = true;
                    list.Add(line);
                }
            }
            // The list is replaced as a whole, not edited in place. Every row starts checked, and
            // the check-all box is set to match.
            ListSource = list;
            WindowBrowserCur.chkCheckAll.IsChecked = true;
            WindowBrowserCur.lblValueRecord.Text = ListSource.Count.ToString();
            ProcessDetail = nNotXml == 0 ? "" : string.Format("Còn {0} hóa đơn chưa có File .Xml (chưa có chi tiết hàng hóa), bấm Làm mới để tải!", nNotXml);
            SetStatus(false);
        }

        /// <summary>
        /// One Invoice per goods line of the invoice's XML (BridetraHttpToThue.ReadXmlToListInvoice),
        /// each a copy of the invoice with the line's goods, quantity, price, amount, rate and
        /// discount; the invoice itself when there is no XML or it holds no line.
        /// </summary>
        private static List<Invoice> GetListLine(Invoice item, string fileXml)
        {
            List<Invoice> list = new List<Invoice>();
            try
            {
                if (!string.IsNullOrEmpty(fileXml) && File.Exists(fileXml))
                {
                    // Only lines with a goods name (THHDVu) are kept.
                    List<Invoice> rows = BridetraHttpToThue.ReadXmlToListInvoice(fileXml, item).Where(x => x.THHDVu != null).ToList();
                    foreach (Invoice row in rows)
                    {
                        // A JSON round-trip gives each line its own copy of the invoice, so
                        // setting goods fields on one line leaves the invoice and its other lines
                        // unchanged.
                        Invoice line = JsonConvert.DeserializeObject<Invoice>(JsonConvert.SerializeObject(item));
                        line.STT = row.STT;
                        line.MHHDVu = row.MHHDVu;
                        line.THHDVu = row.THHDVu;
                        line.DVTinh = row.DVTinh;
                        line.SLuong = row.SLuong;
                        line.DGia = row.DGia;
                        line.ThTien = row.ThTien;
                        line.TSuat = row.TSuat;
                        line.STCKhau = row.STCKhau;
                        // The discount (Tien_Ckkm) and the taxable amount (Tien_Tthue) become the
                        // line's own discount and amount.
                        line.Tien_Ckkm = row.STCKhau;
                        line.Tien_Tthue = row.ThTien;
                        // With one line the invoice's own tax stands; otherwise each line carries
                        // its amount at its rate.
                        if (rows.Count > 1)
                        {
                            // With several lines, the rate is parsed from the text without "%":
                            // TSuat "10%" with ThTien 1,500,000 gives 150,000.00. Text that does
                            // not parse, such as "KCT", gives rate 0 and tax 0. A null TSuat
                            // throws, and the catch below then falls back to the whole invoice.
                            decimal rate = 0;
                            decimal.TryParse(line.TSuat.Replace("%", "").Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out rate);
                            line.Tien_Thue = Math.Round(line.ThTien * rate / 100, 2);
                        }
                        list.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure discards the lines already built, so an invoice is either fully
                // split or kept whole; the error is logged with the file name.
                list.Clear();
                BridetraLibrary.CreateLogFile("GetListLine: " + fileXml + "\n" + ex.ToString(), "");
            }
            if (list.Count == 0)
            {
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Downloads the XML of every selected invoice from the tax portal into the temp folder,
        /// then reloads the lines.
        /// </summary>
        private void DownloadFile(string extensionFile, string folderDefaultSave)
        {
            SetStatus(true);
            ProcessDetail = string.Format("Đang tải hóa đơn dạng {0}...", extensionFile);
            string pathSaveFile = Environment.CurrentDirectory + "\\temp";
            // The checked invoices are captured on the UI thread before the worker starts. The
            // worker waits on each download with .Result, blocking only itself.
            List<Invoice> listDown = ListData.Where(x => x.IsSelected).ToList();
            new Thread(() =>
            {
                int dem = 0;
                foreach (Invoice item in listDown)
                {
                    dem++;
                    ProcessDetail = string.Format("Đang tải File ({0}/{1}): {2}", dem, listDown.Count, item.So_Hoa_Don);
                    MyFileDownload myFileDownload = new MyFileDownload(extensionFile, folderDefaultSave, null);
                    try
                    {
                        myFileDownload.Invoice = item;
                        myFileDownload.FolderSource = BridetraHttpToThue.DownloadAndUnzipOneFile(myFileDownload, pathSaveFile).Result;
                        // Only invoices that downloaded are unchecked, so running the download
                        // again retries only the failures; each failure is logged and the loop
                        // goes on.
                        item.IsSelected = false;
                    }
                    catch (Exception ex)
                    {
                        BridetraLibrary.CreateLogFile("DownloadFile: " + item.So_Hoa_Don + "\n" + ex.ToString(), "");
                    }
                }
                // Reloading returns to the UI thread because LoadListSource touches window
                // controls; it also unlocks the window.
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    LoadListSource();
                });
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// After logging in to the tax portal from RefreshCommand, the refresh runs again.
        /// </summary>
        private void UcInvoiceViewModel_LoginEvent(object sender, EventArgs e)
        {
            // The refresh runs again only if the client ended up logged in to the portal.
            if (BridetraHttpToThue.IsLogin(BridetraHttpToThue.PubBridetraTaxHttpClient))
            {
                RefreshCommand.Execute(null);
            }
        }

        /// <summary>
        /// Opens the selected line's invoice: its XML from the temp folder, downloaded first when
        /// missing.
        /// </summary>
        private void OpenFile()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Bạn cần chọn hóa đơn!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // The item is captured before the thread starts, so changing the selection meanwhile
            // does not change which invoice is opened.
            Invoice itemCur = SelectedItem;
            SetStatus(true);
            ProcessDetail = "Đang mở file XML...";
            string pathSaveFile = Environment.CurrentDirectory + "\\temp";
            string fileXml = BridetraHttpToThue.GetFolderFileTemp(itemCur, pathSaveFile) + "\\invoice.xml";
            new Thread(() =>
            {
                if (!File.Exists(fileXml))
                {
                    MyFileDownload myFileDownload = new MyFileDownload(".xml", "", null);
                    try
                    {
                        myFileDownload.Invoice = itemCur;
                        myFileDownload.FolderSource = BridetraHttpToThue.DownloadAndUnzipOneFile(myFileDownload, pathSaveFile).Result;
                        // After a download, the path points into the folder that
                        // DownloadAndUnzipOneFile returned. If the download failed, the original
                        // path is still passed on and the error is logged.
                        fileXml = myFileDownload.FolderSource + "\\invoice.xml";
                    }
                    catch (Exception ex)
                    {
                        BridetraLibrary.CreateLogFile("OpenFile\n" + ex.ToString(), "");
                    }
                }
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    // Opening runs on the UI thread; whether it succeeds or throws, the window is
                    // unlocked and the status text cleared.
                    try
                    {
                        BridetraHttpToThue.OpenXmlFile(fileXml, "", false, "", itemCur);
                    }
                    catch (Exception ex)
                    {
                        BridetraLibrary.CreateLogFile("OpenFile\n" + ex.ToString(), "");
                    }
                    SetStatus(false);
                    ProcessDetail = "";
                });
            })
            { IsBackground = true }.Start();
        }
        #endregion

        #region Window state
        private void FormatForColumnNumber()
        {
            // Quantity uses the amount format, money columns the currency format and the rate
            // column the exchange-rate format, all taken from the shared public variables.
            SetFormat(WindowBrowserCur.colSLuong, PubStrFormatAmount);
            SetFormat(WindowBrowserCur.colDGia, PubStrFormatCurrency);
            SetFormat(WindowBrowserCur.colThTien, PubStrFormatCurrency);
            SetFormat(WindowBrowserCur.colTien_Thue, PubStrFormatCurrency);
            SetFormat(WindowBrowserCur.colTien_Phi, PubStrFormatCurrency);
            SetFormat(WindowBrowserCur.colTien_CkKm, PubStrFormatCurrency);
            SetFormat(WindowBrowserCur.colTy_Gia, PubStrFormatExchangeRate);
        }

        private static void SetFormat(System.Windows.Controls.DataGridTextColumn col, string format)
        {
            // The cast throws for a column whose binding is not a Binding; the binding is assigned
            // back after its StringFormat is changed.
            Binding binding = (Binding)col.Binding;
            binding.StringFormat = format;
            col.Binding = binding;
        }

        /// <summary>
        /// Locks the grid and the buttons while work runs; every path that ends work calls it
        /// with false.
        /// </summary>
        private void SetStatus(bool isStart = true)
        {
            // Hidden rather than Collapsed keeps the progress bar's space in the layout, so the
            // window does not shift while work starts and stops.
            WindowBrowserCur.grdMainControls.IsEnabled = !isStart;
            WindowBrowserCur.grdButton.IsEnabled = !isStart;
            WindowBrowserCur.grdTemplate.IsEnabled = !isStart;
            WindowBrowserCur.grdProBar.Visibility = isStart ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion

        #region Export
        /// <summary>
        /// Opens the software/layout dialog on this view model; id_Loai_Bk "0" restores the last
        /// software used.
        /// </summary>
        private void ExportDetail(string id_Loai_Bk)
        {
            // The dialog opens only when at least one row is checked.
            if (ListSource == null || !ListSource.Any(x => x.IsSelected))
            {
                MessageBox.Show("Không có dữ liệu để kết xuất!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The dialog is modal, owned by the export screen and bound to this same instance, so
            // its choices land in SelectedLoaiBk and SelectedLoaiBkCt here.
            ExportSelectWindow windowSelect = new ExportSelectWindow(id_Loai_Bk);
            windowSelect.Viewmodel = this;
            windowSelect.DataContext = this;
            windowSelect.Owner = WindowBrowserCur;
            windowSelect.ShowInTaskbar = false;
            windowSelect.ShowDialog();
        }

        /// <summary>
        /// Builds the workbook of the chosen software and layout from the checked lines, saves it
        /// under Path_Save_File and offers to open it.
        /// </summary>
        private void ExportExcel()
        {
            // Only checked rows go to the builder, in a new collection; Loai_Ra_Vao decides
            // between purchase-side and sales-side columns.
            XLWorkbook workbook = GetWb_Export(new ObservableCollection<Invoice>(ListSource.Where(x => x.IsSelected)), Loai_Ra_Vao);
            if (workbook == null)
            {
                MessageBox.Show("Phần mềm kế toán này chưa có mẫu kết xuất!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // If saving fails, the error is logged and shown, and the method returns before
            // closing the dialog, which therefore stays open.
            try
            {
                workbook.SaveAs(Path_Save_File);
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile("ExportExcel\n" + ex.ToString(), "");
                MessageBox.Show("Không thể lưu được File Excel!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            WindowSelectCur.Close();
            if (MessageBox.Show("Đã lưu xong File kết xuất, bạn có muốn mở luôn không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // UseShellExecute opens the saved workbook with the program associated with its
                // extension.
                Process.Start(new ProcessStartInfo(Path_Save_File) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// Dispatches on the software (SelectedLoaiBk.Id, group LOAI_BK_EXPORT); each workbook
        /// builder then dispatches on the layout (SelectedLoaiBkCt.Id). null for an unknown software.
        /// </summary>
        public XLWorkbook GetWb_Export(ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // SelectedLoaiBk must be set, since a null software throws here. Ids "1" to "7" map to
            // the builders; any other Id gives null, which ExportExcel reports as a software
            // without an export layout.
            switch (SelectedLoaiBk.Id)
            {
                case "1": return GetWb_Misa(ListData, sLoaiHDon);
                case "2": return GetWb_Fast(ListData, sLoaiHDon);
                case "3": return GetWb_Ms17(ListData, sLoaiHDon);
                case "4": return GetWb_Amis(ListData, sLoaiHDon);
                case "5": return GetWb_G9Ac(ListData, sLoaiHDon);
                case "6": return GetWb_Ffin(ListData, sLoaiHDon);
                case "7": return GetWb_BridetraInvoice(ListData, sLoaiHDon);
            }
            return null;
        }

        /// <summary>
        /// Fast Financial: one "FastFinancial" sheet filled by the layout SelectedLoaiBkCt.Id
        /// ("0" invoice, "1" receipt, "2" payment, "3" bank credit, "4" bank debit, "5" other
        /// voucher), bordered from the header row and auto-fitted.
        /// </summary>
        public XLWorkbook GetWb_Ffin(ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            XLWorkbook wb = new XLWorkbook();
            try
            {
                // The sheet is added before the switch. With an unknown layout Id, ws stays this
                // empty sheet and the out values keep "A", "A", 1 and 1, so only A1 is bordered.
                wb.AddWorksheet("FastFinancial");
                IXLWorksheet ws = wb.Worksheet("FastFinancial");
                string colStartName = "A";
                string colFinishName = "A";
                int rowDetail = 1;
                int row = rowDetail;
                switch (SelectedLoaiBkCt.Id)
                {
                    case "0": ws = GetWb_Ffin_HoaDon(out colStartName, out colFinishName, out rowDetail, out row, wb, ListData, sLoaiHDon); break;
                    case "1": ws = GetWb_Ffin_PhieuThu(out colStartName, out colFinishName, out rowDetail, out row, wb, ListData, sLoaiHDon); break;
                    case "2": ws = GetWb_Ffin_PhieuChi(out colStartName, out colFinishName, out rowDetail, out row, wb, ListData, sLoaiHDon); break;
                    case "3": ws = GetWb_Ffin_BaoCo(out colStartName, out colFinishName, out rowDetail, out row, wb, ListData, sLoaiHDon); break;
                    case "4": ws = GetWb_Ffin_BaoNo(out colStartName, out colFinishName, out rowDetail, out row, wb, ListData, sLoaiHDon); break;
                    case "5": ws = GetWb_Ffin_PhieuKhac(out colStartName, out colFinishName, out rowDetail, out row, wb, ListData, sLoaiHDon); break;
                }
                // Borders run from the header row to the row the builder returned, across its
                // first to last column; those columns are then auto-fitted.
                IXLRange range = ws.Range(colStartName + rowDetail + ":" + colFinishName + row);
                range.Style.Border.InsideBorder = XLBorderStyleValues.Dotted;
                range.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                ws.Columns(colStartName, colFinishName).AdjustToContents();
            }
            catch (Exception ex)
            {
                // Any failure is shown in full in a message box, and the workbook built so far is
                // still returned, so ExportExcel goes on to save it.
                System.Windows.MessageBox.Show(ex.ToString());
            }
            return wb;
        }

        #region G9 layouts without a sheet of their own
        // G9 imports purchased services through its purchase layout, and receipts, payments and
        // bank credits/debits through its general voucher layout.
        public IXLWorksheet GetWb_G9Ac_MuaHangDv(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            return GetWb_G9Ac_MuaHang(out colStartNameOut, out colFinishNameOut, out rowDetailOut, out rowOut, workbook, ListData, sLoaiHDon);
        }

        public IXLWorksheet GetWb_G9Ac_PhieuThu(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            return GetWb_G9Ac_ChungTuChung(out colStartNameOut, out colFinishNameOut, out rowDetailOut, out rowOut, workbook, ListData, sLoaiHDon);
        }

        public IXLWorksheet GetWb_G9Ac_PhieuChi(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            return GetWb_G9Ac_ChungTuChung(out colStartNameOut, out colFinishNameOut, out rowDetailOut, out rowOut, workbook, ListData, sLoaiHDon);
        }

        public IXLWorksheet GetWb_G9Ac_BaoCo(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            return GetWb_G9Ac_ChungTuChung(out colStartNameOut, out colFinishNameOut, out rowDetailOut, out rowOut, workbook, ListData, sLoaiHDon);
        }

        public IXLWorksheet GetWb_G9Ac_BaoNo(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            return GetWb_G9Ac_ChungTuChung(out colStartNameOut, out colFinishNameOut, out rowDetailOut, out rowOut, workbook, ListData, sLoaiHDon);
        }
        #endregion

        /// <summary>
        /// Reads the first sheet of a catalogue workbook the user picks (filled from dmdt.xltx or
        /// dmvt.xltx) into a table of text cells, its header row included as row 0; at least six
        /// columns. null when no file is chosen.
        /// </summary>
        private DataTable GetTableExcel(string name)
        {
            Microsoft.Win32.OpenFileDialog oOpenFile = new Microsoft.Win32.OpenFileDialog();
            oOpenFile.Filter = "Excel File|*.xlsx;*.xlsm;*.xltx";
            oOpenFile.Title = "Chon File danh muc " + name;
            // Cancelling returns null, as a read error does, so callers must treat null as no
            // catalogue.
            if (oOpenFile.ShowDialog() != true)
            {
                return null;
            }
            try
            {
                // FileShare.ReadWrite lets the file be read even while another process has it open
                // for writing.
                using (FileStream fs = new FileStream(oOpenFile.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return ReadTableExcel(new XLWorkbook(fs));
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile("GetTableExcel\n" + ex.ToString(), "");
                return null;
            }
        }

        private static DataTable ReadTableExcel(XLWorkbook workbook)
        {
            IXLWorksheet ws = workbook.Worksheet(1);
            // The column count is the last used column but never less than six. A sheet using
            // columns A to D gives C1 to C6, the last two empty; an empty sheet gives six columns
            // and no rows.
            int nCol = Math.Max(6, ws.LastColumnUsed() == null ? 0 : ws.LastColumnUsed().ColumnNumber());
            int nRow = ws.LastRowUsed() == null ? 0 : ws.LastRowUsed().RowNumber();
            DataTable tab = new DataTable();
            for (int c = 1; c <= nCol; c++)
            {
                tab.Columns.Add("C" + c, typeof(string));
            }
            // Rows start at sheet row 1, so the header becomes table row 0. Blank rows inside the
            // used range become rows of empty strings.
            for (int r = 1; r <= nRow; r++)
            {
                DataRow row = tab.NewRow();
                for (int c = 1; c <= nCol; c++)
                {
                    // GetFormattedString returns the text as displayed, with the cell's number
                    // format applied, so numbers and dates arrive as strings.
                    row[c - 1] = ws.Cell(r, c).GetFormattedString();
                }
                tab.Rows.Add(row);
            }
            return tab;
        }
        #endregion
    }
}
