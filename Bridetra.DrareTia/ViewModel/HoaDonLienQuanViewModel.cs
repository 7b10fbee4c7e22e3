/*
 * Backs a window of invoices related to one invoice. On load it takes the window's ListLocal,
 * fills each item's Ghi_Chu and ThongTu, then queries GetRelateInvoice for the first item on a
 * background thread and adds the parsed results to List. A reply starting with "ERRO" is an error
 * whose text after seven characters may be JSON with a "message" key. Any other reply goes to
 * InvoiceModel.JsonToRelateInvoice. XemHoaDonCommand opens the selected invoice's XML, reusing a
 * copy under the temp folder when one exists and downloading it otherwise. Long steps disable the
 * controls, work off the UI thread and re-enable them through WindowCur's Dispatcher.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Bridetra.DrareTia.ViewModel
{
    public class HoaDonLienQuanViewModel : BaseViewModel.BaseViewModel
    {
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand XemHoaDonCommand { get; set; }
        private bool _isAppActive = true;
        public bool IsAppActive
        {
            get { return _isAppActive; }
            set
            {
                _isAppActive = value;
                OnPropertyChanged("IsAppActive");
            }
        }
        private ObservableCollection<Invoice> _List;
        public ObservableCollection<Invoice> List
        {
            get { return _List; }
            set { _List = value; OnPropertyChanged("List"); }
        }

        private Invoice _SelectedItem;
        public Invoice SelectedItem
        {
            get { return _SelectedItem; }
            set { _SelectedItem = value; OnPropertyChanged("SelectedItem"); }
        }
        private string _ProcessDetail;
        public string ProcessDetail
        {
            get => _ProcessDetail;
            set
            { _ProcessDetail = value; OnPropertyChanged("ProcessDetail"); }
        }

        private HoaDonLienQuanWindow _WindowCur;
        public HoaDonLienQuanWindow WindowCur
        {
            get { return _WindowCur; }
            set { _WindowCur = value; OnPropertyChanged("WindowCur"); }
        }

        private string _Title_Window;
        public string Title_Window
        {
            get { return _Title_Window; }
            set { _Title_Window = value; OnPropertyChanged("Title_Window"); }
        }

        private BackgroundWorker _worker;

        /// <summary>
        /// Always queries the first item in List, which LoadedWindowCommand has checked exists. If
        /// the request throws, the exception is logged and result stays an empty string, which the
        /// UI step then handles as a non-error reply.
        /// </summary>
        private void LayHoaDonLienQuan()
        {
            DisableControl();
            this.ProcessDetail = "Đang kiểm tra với hoadondientu.gdt.gov.vn...";
            Thread.Sleep(70);
            new Thread(() =>
            {
                string result = "";
                try
                {
                    // .Result blocks the worker thread until the request finishes, and any failure
                    // is thrown wrapped in an AggregateException.
                    result = BridetraHttpToThue.GetRelateInvoice(BridetraHttpToThue.PubBridetraTaxHttpClient, List.FirstOrDefault()).Result;
                    BridetraLibrary.CreateLogFile($"{result}", "");
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile($"{ex}", "");
                }
                // Parsing and List.Add run on the dispatcher because List is bound to the window's
                // grid.
                this.WindowCur.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        var result1 = result;
                        string sMess = "";
                        if (result1.StartsWith("ERRO"))
                        {
                            var sValues = result1;
                            // The first seven characters are treated as the error prefix. A reply
                            // of seven characters or fewer is kept whole, fails JSON parsing and
                            // falls back to the generic text plus the raw reply.
                            if (sValues.Length > 7) { sValues = sValues.Substring(7).Trim(); }
                            var describe = "";
                            try
                            {
                                // Deserializing into Dictionary<string, string> throws on a
                                // missing "message" key or a non-string value. The empty catch
                                // leaves describe empty, so the fallback text is used.
                                var json = JsonConvert.DeserializeObject<Dictionary<string, string>>(sValues);
                                describe = json["message"].ToString();
                            }
                            catch { }
                            if (string.IsNullOrEmpty(describe)) { describe = "Không truy vấn được trang hoadondientu.gdt.gov.vn\n" + result1; }
                            if (string.IsNullOrEmpty(sMess)) { sMess = describe; }
                        }
                        else
                        {
                            try
                            {
                                var values = InvoiceModel.Instance.JsonToRelateInvoice(result1);
                                // Results are added after the items already in List, so the
                                // looked-up invoice stays at the top.
                                foreach (var item in values)
                                {
                                    List.Add(item);
                                }
                            }
                            catch
                            {
                                if (string.IsNullOrEmpty(sMess)) { sMess = "Không khởi tạo được hóa đơn liên quan!"; }
                            }
                        }

                        if (!string.IsNullOrEmpty(sMess))
                        {
                            // The grid is disabled only while the modal box is open, because
                            // EnableControl runs right after this block.
                            WindowCur.grdMainControls.IsEnabled = false;
                            MessageBox.Show("Chức năng gặp lỗi, vui lòng thử lại: \n" + sMess, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                                MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    catch (Exception ex)
                    {
                        BridetraLibrary.CreateLogFile($"{ex}", "");
                    }
                    this.EnableControl();
                });
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs the same lookup as LayHoaDonLienQuan for a BackgroundWorker. It hands the raw reply
        /// to Worker_RunWorkerCompleted through e.Result.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.ProcessDetail = "Đang kiểm tra với hoadondientu.gdt.gov.vn...";
            Thread.Sleep(70);
            var result = BridetraHttpToThue.GetRelateInvoice(BridetraHttpToThue.PubBridetraTaxHttpClient, List.FirstOrDefault()).Result;
            BridetraLibrary.CreateLogFile($"{result}", "");
            e.Result = result;
        }

        /// <summary>
        /// Applies the same "ERRO" parsing as LayHoaDonLienQuan. Here EnableControl runs before the
        /// error check, so on error the grid disabled below stays disabled after the box closes.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string result = e.Result as string;
            string sMess = "";
            // IndexOf returning 0 is the same start-of-string test that LayHoaDonLienQuan makes
            // with StartsWith.
            if (result.IndexOf("ERRO") == 0)
            {
                var sValues = result;
                if (sValues.Length > 7) { sValues = sValues.Substring(7).Trim(); }

                var describe = "";
                try
                {
                    var json = JsonConvert.DeserializeObject<Dictionary<string, string>>(sValues);
                    describe = json["message"].ToString();
                }
                catch { }
                if (string.IsNullOrEmpty(describe)) { describe = "Không truy vấn được trang hoadondientu.gdt.gov.vn\n" + result; }
                if (string.IsNullOrEmpty(sMess)) { sMess = describe; }
            }
            else
            {
                try
                {
                    var values = InvoiceModel.Instance.JsonToRelateInvoice(result);
                    foreach (var item in values)
                    {
                        this.List.Add(item);
                    }
                }
                catch
                {
                    if (string.IsNullOrEmpty(sMess)) { sMess = "Không khởi tạo được hóa đơn liên quan!"; }
                }
            }
            this.EnableControl();

            if (!string.IsNullOrEmpty(sMess))
            {
                WindowCur.grdMainControls.IsEnabled = false;
                MessageBox.Show("Chức năng gặp lỗi, vui lòng thử lại: \n" + sMess, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);

            }
        }


        /// <summary>
        /// Unlike the plain grid toggle, this also disables btnThoat so the window's exit button
        /// cannot be used during a lookup or download.
        /// </summary>
        private void DisableControl()
        {
            WindowCur.btnThoat.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;
            WindowCur.grdProBar.Visibility = Visibility.Visible;
        }
        private void EnableControl()
        {
            WindowCur.btnThoat.IsEnabled = true;
            WindowCur.grdMainControls.IsEnabled = true;
            WindowCur.grdProBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The cache folder is GetFolderFileTemp under CurrentDirectory\temp. If invoice.xml
        /// already exists there, it opens synchronously on the UI thread and returns early.
        /// Otherwise it downloads and unzips in the background, then opens the file on the UI
        /// thread. isPrint and printName pass straight through to OpenXmlFile.
        /// </summary>
        void OpenFile(Invoice _SelectedItem, bool isPrint = false, string printName = "")
        {
            DisableControl();
            this.ProcessDetail = "Đang mở file XML...";
            var pathSaveFile = System.Environment.CurrentDirectory + "\\" + "temp";
            var folderName = BridetraHttpToThue.GetFolderFileTemp(_SelectedItem, pathSaveFile);
            var fullPathOldFileName = $"{folderName}{"\\"}{"invoice.xml"}";
            if (System.IO.File.Exists(fullPathOldFileName))
            {
                BridetraHttpToThue.OpenXmlFile(fullPathOldFileName, "", isPrint, printName, _SelectedItem);
                this.EnableControl();
                return;
            }
            new Thread(() =>
            {
                // Created outside the try so the catch can log FolderSource. If the download
                // throws, FolderSource keeps whatever value it had, and a failure to open that
                // path is only logged.
                MyFileDownload myFileDownload = new('.' + "xml", "", null);
                try
                {
                    myFileDownload.Invoice = _SelectedItem;
                    myFileDownload.FolderSource = BridetraHttpToThue.DownloadAndUnzipOneFile(myFileDownload, pathSaveFile).Result;
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile($"{$"OpenFile-step1" + "\n" + $"{myFileDownload.FolderSource}" + "\n" + $"{ex.ToString()}"}", "");
                }

                this.WindowCur.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        fullPathOldFileName = $"{myFileDownload.FolderSource}{"\\"}{"invoice.xml"}";
                        BridetraHttpToThue.OpenXmlFile(fullPathOldFileName, "", isPrint, printName, _SelectedItem);
                    }
                    catch (Exception ex)
                    {
                        BridetraLibrary.CreateLogFile($"{"OpenFile" + "\n" + ex.ToString()}", "");
                    }

                    this.EnableControl();
                    // ProcessDetail is cleared here rather than set to a ready message.
                    this.ProcessDetail = "";

                });
            })
            { IsBackground = true }.Start();
        }


        /// <summary>
        /// Tracks application focus and wires the three commands. Each canExecute returns true.
        /// </summary>
        public HoaDonLienQuanViewModel()
        {
            Application.Current.Activated += (s, e) => IsAppActive = true;
            Application.Current.Deactivated += (s, e) => IsAppActive = false;
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowCur = p as HoaDonLienQuanWindow;
                this.Title_Window = "Hóa đơn liên quan";
                // List is taken from the window, so the Ghi_Chu and ThongTu changes below apply to
                // the items the window passed in.
                List = WindowCur.ListLocal;
                if (List == null || List.Count == 0)
                {
                    MessageBox.Show("Khoải tạo gặp lỗi, vui lòng thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                 MessageBoxButton.OK, MessageBoxImage.Error);
                    // An empty or missing list stops here before any lookup. The controls were
                    // never disabled, so nothing needs re-enabling.
                    return;
                }
                foreach (var item in List)
                {
                    if (!string.IsNullOrEmpty(item.So_Hd_Goc))
                    {
                        // Example: an item whose Trang_Thai is "Hóa đơn điều chỉnh" and whose
                        // So_Hd_Goc is set gets a Ghi_Chu starting "Điều chỉnh", followed by its
                        // Mau_So_Goc, So_Seri_Goc and So_Hd_Goc. Items with other statuses keep
                        // their Ghi_Chu.
                        if (item.Trang_Thai.Equals("Hóa đơn điều chỉnh") || item.Trang_Thai.Equals("Hóa đơn thay thế"))
                        {
                            var sTrangThai = item.Trang_Thai.Equals("Hóa đơn điều chỉnh") ? "Điều chỉnh" : "Thay thế";
                            sTrangThai = $"{sTrangThai}" + " cho hóa đơn có ký hiệu mẫu số " + $"{item.Mau_So_Goc}" + ", ký hiệu hóa đơn " + $"{item.So_Seri_Goc}" + ", số hóa đơn " + $"{item.So_Hd_Goc}";
                            item.Ghi_Chu = sTrangThai;
                        }
                    }

                    // Every item passed in is marked in ThongTu, which sets it apart from the
                    // related invoices added by the lookup.
                    item.ThongTu = "Hóa đơn đang tra cứu";
                }
                LayHoaDonLienQuan();
            });
            CloseCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowCur.Close();
            });
            XemHoaDonCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                OpenFile(SelectedItem);
            });
        }
    }
}
