/*
 * Shows invoices found on the tax portal but not stored locally, and lets the user save the
 * selected ones. The view model reads everything from its HoaDonThieuWindow when that window
 * loads. The save command writes each selected invoice and a manual email record on a background
 * thread. Back on the UI thread, it starts one BackgroundWorker per saved invoice, and each
 * worker's completion removes that row from the grid. A one-second DispatcherTimer compares
 * finished and total counts and unlocks the window once they match. FinishDownloadEvent and
 * CloseDownloadEvent let the caller know whether a save happened before the window closed.
 */
#pragma warning disable CS1591

using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using static Bridetra.Lib.BridetraLibrary;

namespace Bridetra.DrareTia.ViewModel
{
    public class HoaDonThieuViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        private ObservableCollection<Invoice> _List;
        private Invoice _SelectedItem;
        private string _Title_Window;
        private HoaDonThieuWindow _WindowCur;
        /// <summary>
        /// The four invoice counters are set once on load from the window's lists and are only
        /// bound for display; no later step recalculates them.
        /// </summary>
        private int _Tong_Hd_Ktra;
        private int _Hd_Ktra_Tcong;
        private int _Hd_Ttai_Tax;
        private int _Hdon_Thieu;
        private string _ProcessDetail;
        /// <summary>
        /// Copied from the window on load; no method here sends a request with it.
        /// </summary>
        private HttpClient _BridetraClient;
        private string _TitleSelect;
        private Visibility _VisibleNban;
        private Visibility _VisibleNmua;
        private string _Warning;

        public ICommand LoadedWindowCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand DongBoCommand { get; set; }
        public ICommand SelectAllMenuCommand { get; set; }
        public ICommand ViewMenuCommand { get; set; }
        /// <summary>
        /// Kept current by the Application Activated and Deactivated handlers attached in the
        /// constructor.
        /// </summary>
        public bool IsAppActive
        {
            get { return _isAppActive; }
            set
            {
                _isAppActive = value;
                OnPropertyChanged("IsAppActive");
            }
        }
        private bool _isAppActive = true;
        public ObservableCollection<Invoice> List
        {
            get => _List;
            set
            {
                _List = value;
                OnPropertyChanged("List");
            }
        }
        public Invoice SelectedItem
        {
            get => _SelectedItem;
            set
            {
                _SelectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }
        public string Warning
        {
            get => _Warning;
            set
            {
                _Warning = value;
                OnPropertyChanged("Warning");
            }
        }
        public Visibility VisibleNban
        {
            get => _VisibleNban;
            set
            {
                _VisibleNban = value;
                OnPropertyChanged("VisibleNban");
            }
        }
        public Visibility VisibleNmua
        {
            get => _VisibleNmua;
            set
            {
                _VisibleNmua = value;
                OnPropertyChanged("VisibleNmua");
            }
        }
        public String TitleSelect
        {
            get => _TitleSelect;
            set
            {
                _TitleSelect = value;
                OnPropertyChanged("TitleSelect");
            }
        }
        public HttpClient BridetraClient { get => _BridetraClient; set => _BridetraClient = value; }
        public string ProcessDetail
        {
            get => _ProcessDetail;
            set
            {
                _ProcessDetail = value;
                OnPropertyChanged("ProcessDetail");
            }
        }
        public int Hdon_Thieu
        {
            get => _Hdon_Thieu;
            set
            {
                _Hdon_Thieu = value;
                OnPropertyChanged("Hdon_Thieu");
            }
        }
        public int Hd_Ttai_Tax
        {
            get => _Hd_Ttai_Tax;
            set
            {
                _Hd_Ttai_Tax = value;
                OnPropertyChanged("Hd_Ttai_Tax");
            }
        }
        public int Hd_Ktra_Tcong
        {
            get => _Hd_Ktra_Tcong;
            set
            {
                _Hd_Ktra_Tcong = value;
                OnPropertyChanged("Hd_Ktra_Tcong");
            }
        }
        public int Tong_Hd_Ktra
        {
            get => _Tong_Hd_Ktra;
            set
            {
                _Tong_Hd_Ktra = value;
                OnPropertyChanged("Tong_Hd_Ktra");
            }
        }
        public HoaDonThieuWindow WindowCur
        {
            get => _WindowCur;
            set
            {
                _WindowCur = value;
                OnPropertyChanged("WindowCur");
            }
        }
        public string Title_Window
        {
            get
            {
                return _Title_Window;
            }
            set
            {
                _Title_Window = value;
                OnPropertyChanged("Title_Window");
            }
        }

        const string TEMP_DIR = "BridetraInvoice";

        /// <summary>
        /// Raised once the saved invoices are handed to DownloadFile; a subscriber being present
        /// also sets _isReload.
        /// </summary>
        private event EventHandler finishDownloadEvent;
        public event EventHandler FinishDownloadEvent
        {
            add { finishDownloadEvent += value; }
            remove { finishDownloadEvent -= value; }
        }
        /// <summary>
        /// Raised by CloseCommand, but only when no save has already raised finishDownloadEvent.
        /// </summary>
        private event EventHandler closeDownloadEvent;
        public event EventHandler CloseDownloadEvent
        {
            add { closeDownloadEvent += value; }
            remove { closeDownloadEvent -= value; }
        }
        /// <summary>
        /// Raised on every worker completion with the boolean false passed as the sender.
        /// </summary>
        private event EventHandler processWorkEvent;
        public event EventHandler ProcessWorkEvent
        {
            add { processWorkEvent += value; }
            remove { processWorkEvent -= value; }
        }

        /// <summary>
        /// The timer tick compares these two counters; the work is done when Current_Download
        /// reaches Total_Download.
        /// </summary>
        int Total_Download = 0;
        int Current_Download = 0;

        DispatcherTimer dpcTimer_GetData = null;
        public HoaDonThieuViewModel()
        {
            Application.Current.Activated += (s, e) => { IsAppActive = true; };
            Application.Current.Deactivated += (s, e) => { IsAppActive = false; };

            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // Every later command and handler reads controls and data through WindowCur, so
                // this assignment must happen first.
                WindowCur = p as HoaDonThieuWindow;

                Title_Window = string.Format("Kết quả kiểm tra HĐ đã lưu với hoadondientu.gdt.gov.vn (từ ngày {0} đến ngày {1})", WindowCur.TuNgay.ToString("dd/MM/yyyy"), WindowCur.DenNgay.ToString("dd/MM/yyyy"));
                TitleSelect = "Chọn tất cả";

                // Copies the window's list into a new collection, so removing rows here does not
                // change WindowCur.ListNotExists itself.
                List = new ObservableCollection<Invoice>(WindowCur.ListNotExists);

                InvoiceModel.Instance.GetContentWarning(List);

                // Example: 10 local invoices, 7 with IsKtra_Thue and 8 with IsExistsOnTax, give
                // counters of 10, 7 and 8.
                Tong_Hd_Ktra = WindowCur.ListLocal.Count;
                Hdon_Thieu = List.Count;
                Hd_Ktra_Tcong = WindowCur.ListLocal.Where(x => x.IsKtra_Thue).ToList().Count;
                Hd_Ttai_Tax = WindowCur.ListLocal.Where(x => x.IsExistsOnTax).ToList().Count;
                // Guarded because FirstOrDefault returns null on an empty list. Only the first
                // invoice's Loai_Hoa_Don decides the visibility for the whole grid. With no rows,
                // both properties keep their default value, Visible.
                if (Hdon_Thieu > 0)
                {

                    int loaiHoaDon = List.FirstOrDefault().Loai_Hoa_Don;
                    if (loaiHoaDon == 1)
                    {
                        VisibleNban = Visibility.Visible;
                        VisibleNmua = Visibility.Collapsed;
                    }
                    else
                    {
                        VisibleNban = Visibility.Collapsed;
                        VisibleNmua = Visibility.Visible;
                    }
                }
                BridetraClient = WindowCur.BridetraClient;
                Warning = WindowCur.StrWarning;
            });

            CloseCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // After a save has raised finishDownloadEvent, _isReload is true and closing stays
                // silent, so the caller gets only one of the two events.
                if(closeDownloadEvent !=null && !_isReload)
                {
                    closeDownloadEvent(null, new EventArgs());
                }
                
            });

            DongBoCommand = new RelayCommand<Window>((p) =>
            {
                // Disables the button once the list is empty, for example after every downloaded
                // row has been removed.
                if (List.Count == 0) return false;

                return true;
            }, (p) =>
            {
                if (List.Where(x => x.IsSelected).ToList().Count > 0)
                {
                    SaveInvoice();
                }
                else
                {
                    MessageBox.Show("Bạn phải chọn hóa đơn cần nhận về!",
                     BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Warning);
                }
            });

            SelectAllMenuCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                // The checkbox state decides the direction of the toggle. ToList forces the Select
                // lambda to run over every item, because the query would otherwise never execute.
                if (WindowCur.chkCheckAll.IsChecked == true)
                {
                    List.Select(S =>
                    {
                        S.IsSelected = false;
                        return S;
                    }).ToList();
                    TitleSelect = "Chọn tất cả";
                    WindowCur.chkCheckAll.IsChecked = false;
                }
                else
                {
                    List.Select(S =>
                    {
                        S.IsSelected = true;
                        return S;
                    }).ToList();
                    TitleSelect = "Hủy chọn tất cả";
                    WindowCur.chkCheckAll.IsChecked = true;
                }
            });

            ViewMenuCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                // Shows a fixed message only; no invoice is opened.
                MessageBox.Show("xem hoa don");
               
            });


        }

        public void dtgMain_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The bitmask test only requires that Control is among the held modifiers, so
            // Ctrl+Shift+A also selects all.
            if (e.Key == Key.A && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                List.Select(S =>
                {
                    S.IsSelected = true;
                    return S;
                }).ToList();
                TitleSelect = "Hủy chọn tất cả";
                WindowCur.chkCheckAll.IsChecked = true;
            }
            else if (e.Key == Key.U && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                List.Select(S =>
                {
                    S.IsSelected = false;
                    return S;
                }).ToList();
                TitleSelect = "Chọn tất cả";
                WindowCur.chkCheckAll.IsChecked = false;
            }
        }


        void DownloadFile(List<Invoice> LstInvDownload)
        {
            // Locks the grid and buttons until the timer tick sees every worker finished.
            WindowCur.grdProBar.Visibility = Visibility.Visible;
            WindowCur.grdWarning.Visibility = Visibility.Collapsed;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.dtgMain.IsEnabled = false;
            // Example: 2 saved invoices set Total_Download to 2. With an empty list both counters
            // are 0, so the first tick unlocks the window straight away.
            Total_Download = LstInvDownload.Count;
            Current_Download = 0;
             
            dpcTimer_GetData = new DispatcherTimer();
            dpcTimer_GetData.Tick += dpcTimer_GetData_Tick;
            dpcTimer_GetData.Interval = new TimeSpan(0, 0, 1);
            dpcTimer_GetData.Start();

            ProcessDetail = "Bắt đầu tải hóa đơn...";
            
            // Starts one worker per invoice. The _worker field is overwritten on each pass, so it
            // only refers to the last one. The workers are created on the UI thread, so their
            // completion handlers run there too.
            foreach (var inv in LstInvDownload)
            {
                _worker = new BackgroundWorker();
                _worker.WorkerReportsProgress = true;
                _worker.WorkerSupportsCancellation = true;
                _worker.DoWork += Worker_SaveFile_DoWork;
                _worker.RunWorkerCompleted += Worker_SaveFile_RunWorkerCompleted;
                _worker.RunWorkerAsync(inv);
            }
        }

        bool _IsProcess = false;
        BackgroundWorker _worker;
        /// <summary>
        /// Does no file transfer; it wraps the invoice in a MyFileDownload so the completion
        /// handler can recover it.
        /// </summary>
        private void Worker_SaveFile_DoWork(object sender, DoWorkEventArgs e)
        {
            var inv = e.Argument as Invoice;
            _IsProcess = false;

            MyFileDownload fileXml = new MyFileDownload("xml", "", null);
            fileXml.Invoice = inv;

            e.Result = fileXml;
        }

        /// <summary>
        /// Runs once per worker: it removes the matching row, keeps a row selected near the same
        /// position, and counts the invoice as finished.
        /// </summary>
        private void Worker_SaveFile_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _IsProcess = false;
            processWorkEvent?.Invoke(_IsProcess, new EventArgs());
            var fileDown = e.Result as MyFileDownload;
            var inv = fileDown.Invoice;
            try
            {
                int index = -1;
                Invoice invDel = null;
                if (List != null)
                {
                    // A row matches on trimmed invoice number, serial and seller tax code plus an
                    // equal invoice date. With no match, index stays -1, so nothing is removed or
                    // reselected.
                    invDel = List.Where(x => x.So_Hoa_Don.Trim() == inv.So_Hoa_Don.Trim() && x.Ngay_Hoa_Don == inv.Ngay_Hoa_Don && x.So_Seri.Trim() == inv.So_Seri.Trim() && x.Mst_Nban.Trim() == inv.Mst_Nban.Trim()).ToList().FirstOrDefault();
                    index = List.IndexOf(invDel);
                }
                if (invDel != null && List != null)
                {
                    List.Remove(invDel);
                }

                try
                {
                    // Reselects at the removed row's old index, which now holds the following row;
                    // selection errors are ignored so the count below still advances.
                    if (index > -1 && List != null)
                        BridetraLibrary.SelectFirstRowDataGrid(WindowCur.dtgMain, index);
                }
                catch { }
                // This increment is what eventually makes the timer tick see Total_Download equal
                // to Current_Download.
                Current_Download++;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void dpcTimer_GetData_Tick(object sender, EventArgs e)
        {
            // Keeps waiting until every worker has completed, then restores the panels, clears the
            // select-all box and stops the timer so the tick no longer fires.
            if (Total_Download == Current_Download)
            {
                WindowCur.grdProBar.Visibility = Visibility.Collapsed;
                WindowCur.grdWarning.Visibility = Visibility.Visible;
                WindowCur.grdActionButton.IsEnabled = true;
                WindowCur.dtgMain.IsEnabled = true;
                WindowCur.chkCheckAll.IsChecked = false;

                ProcessDetail = "";

                dpcTimer_GetData.Stop();
            }
        }
        private void SaveInvoice()
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;
            WindowCur.grdWarning.Visibility = Visibility.Collapsed;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.dtgMain.IsEnabled = false;
            List<Invoice> LstInvDownload = new List<Invoice>();
            // Runs the database writes off the UI thread; any window access from here goes through
            // WindowCur.Dispatcher.
            Thread newThread = new Thread(() =>
            {
                try
                {
                    foreach (var item in List.Where(x => x.IsSelected))
                    {
                        // One fresh Guid ties the invoice (Id_Email) to the manual email record
                        // created for it.
                        string idEmail = Guid.NewGuid().ToString();
                        Email email = new Email
                        {
                            Id_Email = idEmail,
                            IdKey_Company = PublicVariable.PubIdCompanyCurrent,
                            DateReceived = DateTime.Now,
                            Subject = "Add manual",
                            IsActive = true,
                            IsChecked = true,
                            IsCheck_Nmua = true,
                            IsDownload = true,
                            IsDuplicate = false,
                            IsIdentify = true,
                            IsToInvoice = true,
                            IsManual = true,
                            XmlFileName = "",
                            PdfFileName = "",
                            XmlFileBase64 = "",
                            PdfFileBase64 = ""
                        };

                        item.Id_Email = idEmail;
                        item.IsKtra_Thue = true;
                        int result = InvoiceModel.Instance.SaveInvoiceAndCustomer(idEmail, item, null, 3);
                        // Only a result of 1 or less saves the email record and queues the
                        // invoice; other results skip that invoice silently.
                        if (result <= 1)
                        {
                            EmailModel.Instance.InsertUpdateData(PublicVariable.PubAccountCurrent.IsProMax, email);
                            LstInvDownload.Add(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the loop, but invoices saved before it are still passed to
                    // DownloadFile below.
                    WindowCur.Dispatcher.Invoke(() => MessageBox.Show(ex.ToString()));
                }

                // Must run on the UI thread because DownloadFile changes window controls and
                // creates a DispatcherTimer bound to the current dispatcher.
                WindowCur.Dispatcher.Invoke(() =>
                {
                    DownloadFile(LstInvDownload);

                    if (finishDownloadEvent != null)
                    {
                        finishDownloadEvent(null, new EventArgs());
                        _isReload = true;
                    }


                });
            });
              
            // As a background thread it does not keep the process alive if the application exits
            // mid-save.
            newThread.IsBackground = true;
            newThread.Start();
        }
        bool _isReload = false;
    }
}
