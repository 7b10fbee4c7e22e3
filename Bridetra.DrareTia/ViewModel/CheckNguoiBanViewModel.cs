/*
 * Runs a seller check over a list of invoices. The sellers' tax codes are queued without
 * duplicates, and each code is looked up in turn through a chain of background threads and
 * UI-thread callbacks, with the user typing a captcha for every lookup. KiemTraTiep is the loop
 * body: after each lookup it calls itself again, either with the same code when the captcha is
 * rejected or with null to take the next queued code. The chain ends when the queue empties,
 * IsStop is set or the user cancels, and KetThuc then clears IsRunning. Each result is stored and
 * copied into every invoice of that seller, stored results are applied when the window loads, and
 * the export writes one Excel row per distinct seller code.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Bridetra.DrareTia.ViewModel
{
    /// <summary>
    /// Checks the sellers of a list of invoices on tracuunnt.gdt.gov.vn, one tax code after another,
    /// each with a captcha typed by the user (CaptchaWindow); the result is stored (TaxCusModel) and
    /// written into every invoice of that seller.
    /// </summary>
    public class CheckNguoiBanViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand StartCommand { get; set; }
        public ICommand StopCommand { get; set; }
        public ICommand ExportCommand { get; set; }

        private ObservableCollection<Invoice> _List;
        public ObservableCollection<Invoice> List { get => _List; set { _List = value; OnPropertyChanged("List"); } }

        private Invoice _SelectedItem;
        public Invoice SelectedItem { get => _SelectedItem; set { _SelectedItem = value; OnPropertyChanged("SelectedItem"); } }

        private string _ProcessDetail;
        public string ProcessDetail { get => _ProcessDetail; set { _ProcessDetail = value; OnPropertyChanged("ProcessDetail"); } }

        private bool _IsRunning;
        public bool IsRunning { get => _IsRunning; set { _IsRunning = value; OnPropertyChanged("IsRunning"); } }

        /// <summary>
        /// Read only when KiemTraTiep starts, so a lookup already in progress still finishes and is
        /// applied before the run ends.
        /// </summary>
        private bool IsStop;
        private Window WindowOwner;
        private ProgressBar ProBar;
        /// <summary>
        /// Holds the codes not yet started; with TotalMst, the count at the start, TotalMst -
        /// QueueMst.Count gives how many have been taken, e.g. 5 codes with 3 still queued gives 2.
        /// </summary>
        private Queue<string> QueueMst;
        private int TotalMst;

        public CheckNguoiBanViewModel()
        {
            // Takes the progress bar and invoice list from the loaded window and fills the
            // invoices from stored results before any check is run.
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return p != null; }, (p) =>
            {
                CheckNguoiBanWindow window = p as CheckNguoiBanWindow;
                WindowOwner = window;
                ProBar = window.proBar;
                List = window.ListInvoice;
                LayThongTinDaLuu(List);
            });

            StartCommand = new RelayCommand<object>((p) => { return !IsRunning && List != null && List.Count > 0; }, (p) =>
            {
                // Only the selected invoices are checked, and all of them when none is selected; a
                // null code becomes an empty string, which BatDauKiemTra drops.
                List<Invoice> listCheck = List.Where(x => x.IsSelected).ToList();
                if (listCheck.Count == 0) listCheck = List.ToList();
                BatDauKiemTra(listCheck.Select(x => (x.Mst_Nban ?? "").Trim()));
            });

            StopCommand = new RelayCommand<object>((p) => { return IsRunning; }, (p) =>
            {
                // Only sets the flag; the run ends at the next KiemTraTiep call, not at once.
                IsStop = true;
            });

            ExportCommand = new RelayCommand<object>((p) => { return !IsRunning && List != null && List.Count > 0; }, (p) =>
            {
                ExportExcel(List);
            });
        }

        /// <summary>
        /// False while the check runs: the window then stays open (CheckNguoiBanWindow cancels its
        /// closing).
        /// </summary>
        public bool CanCloseWindow()
        {
            if (IsRunning)
            {
                MessageBox.Show("Đang kiểm tra người bán, hãy dừng trước khi đóng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            return !IsRunning;
        }

        /// <summary>
        /// Fills the invoices from the sellers already checked and stored.
        /// </summary>
        internal void LayThongTinDaLuu(IList<Invoice> list)
        {
            try
            {
                // The trimmed, non-empty, distinct codes become TaxCus keys for the stored lookup;
                // with no code the store is not queried.
                List<TaxCus> listInput = list.Select(x => (x.Mst_Nban ?? "").Trim()).Where(x => x.Length > 0).Distinct().Select(x => new TaxCus() { Ma_So_Thue = x }).ToList();
                if (listInput.Count == 0) return;
                foreach (TaxCus cus in TaxCusModel.Instance.GetListModel(listInput))
                {
                    GanThongTinNguoiBan(list, cus);
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged, so the window opens with its invoices unfilled.
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
        }

        /// <summary>
        /// Writes a seller's check into every invoice of that seller: name and address when the
        /// invoice has none, tax office, status and date of the check.
        /// </summary>
        public static void GanThongTinNguoiBan(IEnumerable<Invoice> list, TaxCus cus)
        {
            // Codes are trimmed on both sides but compared case-sensitively.
            foreach (Invoice item in list.Where(x => (x.Mst_Nban ?? "").Trim().Equals((cus.Ma_So_Thue ?? "").Trim())))
            {
                // Name and address only fill gaps and keep what the invoice has; tax office,
                // status and date are always overwritten.
                if (string.IsNullOrEmpty(item.Ten_Nban)) item.Ten_Nban = cus.Ten_Doi_Tuong;
                if (string.IsNullOrEmpty(item.Dchi_Nban)) item.Dchi_Nban = cus.Dia_Chi;
                item.Ccuc_Nban = cus.Ccuc_Qly;
                item.Ttrang_Nban = cus.Tinh_Trang;
                item.DateCheck_Nban = cus.Ngay_Ktra;
                item.IsKtra_Nban = true;
                // True when the lowercased status contains "đang hoạt động"; a null status gives
                // false.
                item.IsActive_Nban = (cus.Tinh_Trang ?? "").ToLower().Contains("đang hoạt động");
            }
        }

        /// <summary>
        /// Starts checking the distinct tax codes in turn.
        /// </summary>
        internal void BatDauKiemTra(IEnumerable<string> listMst)
        {
            // Each seller is looked up once however many invoices it has; with no code the method
            // returns before IsRunning is set.
            QueueMst = new Queue<string>(listMst.Where(x => x.Length > 0).Distinct());
            TotalMst = QueueMst.Count;
            if (TotalMst == 0) return;
            IsStop = false;
            IsRunning = true;
            ProBar.Minimum = 0;
            // The bar counts distinct codes and advances after each finished lookup.
            ProBar.Maximum = TotalMst;
            ProBar.Value = 0;
            KiemTraTiep(null);
        }

        internal void SetOwner(Window owner, ProgressBar proBar, ObservableCollection<Invoice> list)
        {
            WindowOwner = owner;
            ProBar = proBar;
            List = list;
        }

        /// <summary>
        /// Checks the next tax code: a new session and captcha, the captcha typed by the user, the
        /// lookup; a rejected captcha asks again for the same tax code.
        /// </summary>
        private void KiemTraTiep(string mstRetry)
        {
            // A null mstRetry takes the next queued code; a non-null one repeats that code without
            // dequeuing, so a retry leaves the progress count as it was.
            if (IsStop || (mstRetry == null && QueueMst.Count == 0))
            {
                KetThuc();
                return;
            }
            string mst = mstRetry ?? QueueMst.Dequeue();
            // With 5 codes, the first dequeue leaves 4 queued and shows "1/5".
            ProcessDetail = string.Format("Đang tra cứu người bán {0} ({1}/{2})...", mst, TotalMst - QueueMst.Count, TotalMst);
            // The network calls block on Result on this background thread; dialogs and list
            // updates go back to the UI thread through Dispatcher.Invoke.
            new Thread(() =>
            {
                // The same new client is passed to both the captcha download and the lookup post
                // for this code.
                BridetraHttpClient client = BridetraHttpToThue.KhoiTaoHttpToTax();
                string pathCaptcha = BridetraHttpTraCuuNnt.GetCaptCha_TraCuuNnt(client, Environment.CurrentDirectory + "\\temp\\captcha").Result;
                WindowOwner.Dispatcher.Invoke(() =>
                {
                    // A path starting with "ERRO" carries a message after its first five
                    // characters; it ends the whole run, and the remaining codes are left
                    // unchecked.
                    if (pathCaptcha.StartsWith("ERRO"))
                    {
                        MessageBox.Show(pathCaptcha.Substring(5).Trim(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        KetThuc();
                        return;
                    }
                    List<Invoice> listMst = List.Where(x => (x.Mst_Nban ?? "").Trim().Equals(mst)).ToList();
                    // The captcha window gets the earliest and latest invoice dates of this
                    // seller, or today when no invoice matches.
                    DateTime tuNgay = listMst.Count > 0 ? listMst.Min(x => x.Ngay_Hoa_Don) : DateTime.Today;
                    DateTime denNgay = listMst.Count > 0 ? listMst.Max(x => x.Ngay_Hoa_Don) : DateTime.Today;
                    CaptchaWindow captchaWindow = new CaptchaWindow(string.Format("Tra cứu người bán MST {0}", mst), File.ReadAllBytes(pathCaptcha), tuNgay, denNgay);
                    captchaWindow.Owner = WindowOwner;
                    captchaWindow.ShowInTaskbar = false;
                    // Closing or cancelling the captcha dialog ends the whole run, not just this
                    // code.
                    if (captchaWindow.ShowDialog() != true)
                    {
                        KetThuc();
                        return;
                    }
                    string captcha = captchaWindow.CaptchaText;
                    new Thread(() =>
                    {
                        TaxCus cus = null;
                        bool isCaptchaWrong = false;
                        // An exception is only logged; cus stays null and isCaptchaWrong stays
                        // false, so the code counts as done with nothing applied.
                        try
                        {
                            string html = BridetraHttpTraCuuNnt.PostDataTraCuuNnt(BridetraHttpTraCuuNnt.UrlMstDn, mst, captcha, client).Result;
                            cus = BridetraHttpTraCuuNnt.ReadTaxCusFromHtml(html, mst, out isCaptchaWrong);
                            if (cus != null)
                            {
                                // The result is stored before it is applied, so a later load of
                                // the window fills it from the store.
                                TaxCusModel.Instance.InsertUpdateData(cus);
                            }
                        }
                        catch (Exception ex)
                        {
                            BridetraLibrary.CreateLogFile(ex.ToString());
                        }
                        WindowOwner.Dispatcher.Invoke(() =>
                        {
                            if (isCaptchaWrong)
                            {
                                // A rejected captcha starts the same code again with a new client
                                // and captcha; there is no limit on retries.
                                KiemTraTiep(mst);
                                return;
                            }
                            if (cus != null)
                            {
                                GanThongTinNguoiBan(List, cus);
                            }
                            // The progress bar is set only after a code finishes, so it never
                            // counts the code still in progress.
                            ProBar.Value = TotalMst - QueueMst.Count;
                            KiemTraTiep(null);
                        });
                    })
                    { IsBackground = true }.Start();
                });
            })
            { IsBackground = true }.Start();
        }

        private void KetThuc()
        {
            IsRunning = false;
            // Only IsStop selects the stopped text, so a run ended by a captcha error or a
            // cancelled dialog shows the completed text.
            ProcessDetail = IsStop ? "Đã dừng kiểm tra" : "Hoàn tất kiểm tra người bán";
            // Re-evaluates CanExecute so Start and Export enable again without waiting for the
            // next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        internal static void ExportExcel(IEnumerable<Invoice> list)
        {
            System.Windows.Forms.SaveFileDialog oSaveFile = new System.Windows.Forms.SaveFileDialog();
            oSaveFile.Filter = "Xlsx File|*.xlsx";
            oSaveFile.Title = "Chon duong dan luu File";
            // The timestamp gives each export a new default file name.
            oSaveFile.FileName = string.Format("kiemtranguoiban_{0}", DateTime.Now.ToString("yyyyMMddHHmmss"));
            if (oSaveFile.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            try
            {
                GetWorkbookNguoiBan(list).SaveAs(oSaveFile.FileName);
                if (MessageBox.Show("Đã lưu xong File kết xuất, bạn có muốn mở luôn không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // UseShellExecute opens the file with the program associated with .xlsx.
                    Process.Start(new ProcessStartInfo(oSaveFile.FileName) { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                // A save or open failure is logged and reported, and no file is opened.
                BridetraLibrary.CreateLogFile(ex.ToString());
                MessageBox.Show("Không thể lưu được File Excel!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// One row per seller: tax code, name, address, tax office, status, date of the check.
        /// </summary>
        public static XLWorkbook GetWorkbookNguoiBan(IEnumerable<Invoice> list)
        {
            XLWorkbook workbook = new XLWorkbook();
            IXLWorksheet ws = workbook.Worksheets.Add("NguoiBan");
            string[] headers = { "STT", "Mã số thuế", "Tên người nộp thuế", "Địa chỉ", "Cơ quan thuế", "Tình trạng", "Ngày kiểm tra" };
            for (int i = 0; i < headers.Length; i++)
            {
                ws.Cell(1, i + 1).Value = headers[i];
                ws.Cell(1, i + 1).Style.Font.Bold = true;
            }
            int row = 1;
            // Groups by trimmed code and takes the first invoice of each group for the values;
            // invoices with no code form one group with an empty code.
            foreach (Invoice item in list.GroupBy(x => (x.Mst_Nban ?? "").Trim()).Select(g => g.First()))
            {
                row++;
                // Data starts on row 2, so row - 1 gives the sequence number: row 2 is 1.
                ws.Cell(row, 1).Value = row - 1;
                ws.Cell(row, 2).Value = "'" + item.Mst_Nban;
                ws.Cell(row, 3).Value = "'" + item.Ten_Nban;
                ws.Cell(row, 4).Value = "'" + item.Dchi_Nban;
                ws.Cell(row, 5).Value = "'" + item.Ccuc_Nban;
                ws.Cell(row, 6).Value = "'" + item.Ttrang_Nban;
                // The date is filled only for sellers already checked and left empty otherwise.
                ws.Cell(row, 7).Value = item.IsKtra_Nban ? "'" + BridetraLibrary.DateTimeToString(item.DateCheck_Nban, true) : "";
            }
            // Column widths follow the longest value once every row is written.
            ws.Columns().AdjustToContents();
            return workbook;
        }
    }
}
