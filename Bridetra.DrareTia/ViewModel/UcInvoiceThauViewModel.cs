/*
 * Backs a WPF user control that looks up advertising invoices for a stored FaceBook nick, lists
 * them in a grid, and downloads, prints or exports them. Loading the control fills the time-range,
 * nick and invoice-type lists on a background thread. The filter command runs a BackgroundWorker
 * that receives JSON batches from BridetraFaceConnection and turns them into Invoice rows on the
 * UI thread, then merges rows cached through InvoiceNTNNJsonModel and saves every row back.
 * Download, print and export act on rows whose IsSelected is set, falling back to the current row,
 * and keep one temp folder per invoice for the fetched PDF and a generated invoice.xml. The view
 * model changes the control (UcMain) directly through SetStatus and visibility switches, so the
 * loaded command must set UcMain before any other command runs.
 */
using ClosedXML.Excel;
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.ZalneVia.Model;
using PhanLoai = Bridetra.ZalneVia.DTO.PhanLoai;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.Lib;
using Bridetra.Resource;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.DrareTia.ViewModel
{
    /// <summary>
    /// View model for the UcInvoiceThau control. Its commands are built in the constructor, and its
    /// state is shared between the UI thread and several background threads or workers started from
    /// the command handlers.
    /// </summary>
    public class UcInvoiceThauViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Each ICommand below is assigned once in the constructor as a RelayCommand. Most return
        /// true from their can-execute delegate, so the handlers themselves check the selection and
        /// the version level.
        /// </summary>
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand FilterCommand { get; set; }
        public ICommand ViewMenuCommand { get; set; }
        public ICommand DeltailMenuCommand { get; set; }
        public ICommand DownloadPdfMenuCommand { get; set; }
        public ICommand DownloadXmlMenuCommand { get; set; }
        public ICommand ExportCommand { get; set; }
        public ICommand DownloadAllCommand { get; set; }
        public ICommand DownloadAllPdfCommand { get; set; }
        public ICommand PrintMenuCommand { get; set; }
        public ICommand PrintPdfMenuCommand { get; set; }
        public ICommand PrintTotalMenuCommand { get; set; }
        public ICommand PdfGocCommand { get; set; }
        public ICommand XmlToPdfMenuCommand { get; set; }
        public ICommand ReLoginCommand { get; set; }

        private ObservableCollection<PhanLoai> _ListLoaiHd;
        private PhanLoai _selectedLoaiHd;
        private ObservableCollection<Invoice> _List;
        private ObservableCollection<Nick> _ListNick;
        private Nick _SelectedNick;
        private Invoice _SelectedItem;
        private ObservableCollection<PhanLoai> _ListThoiGian;
        private PhanLoai _SelectedThoiGian;
        private string _ProcessDetail;
        private decimal _Tong_Tong_Tien;
        private decimal _Tong_Tien_Tthue;
        private decimal _Tong_Tien_Thue;
        /// <summary>
        /// Replaced by a new instance on each search or download run, so handlers attached in an
        /// earlier run are never attached twice to the same worker.
        /// </summary>
        private BackgroundWorker _worker = new BackgroundWorker();
        private Visibility _VisibiledDate;
        private int _Tong_So_Hdon;
        private string _SLoaiHDon;
        private string _Id_Nick;
        private string _Title_Nick;
        private bool _isLoading;
        private bool _isAppActive = true;
        private string _TitleTu_Ngay;
        private string _TitleDen_Ngay;
        /// <summary>
        /// Numeric id of the chosen time-range option, parsed in the SelectedThoiGian setter. Zero
        /// means no usable range, and the filter command refuses to run with it.
        /// </summary>
        private int _Loai_Thoi_Gian = 0;
        /// <summary>
        /// Transaction ids already turned into rows during the current search, checked in
        /// Worker_ProgressChanged so a transaction sent in more than one batch gives only one row.
        /// </summary>
        private readonly HashSet<string> _idEmailSet = new HashSet<string>();
        private DateTime _Den_Ngay;
        private DateTime _Tu_Ngay;
        /// <summary>
        /// The hosted control. It is set by LoadedWindowCommand, and nearly every method reads its
        /// grids and buttons without a null check.
        /// </summary>
        private UcInvoiceThau _UcMain;
        /// <summary>
        /// TotalFileDownload is the number of rows picked for a download run. NumberFileDownload
        /// counts the files the run actually produced, and the completion handler compares the two
        /// to decide whether to offer a retry.
        /// </summary>
        private int TotalFileDownload;
        private int NumberFileDownload;
        private bool IsStop;
        /// <summary>
        /// Separate worker for print and export-to-PDF runs, so a print run does not replace the
        /// Worker used for searching and downloading.
        /// </summary>
        private BackgroundWorker WorkerPrint;
        /// <summary>
        /// Counts files found for printing, minus each print that throws. The completion handler
        /// compares it with the number of rows scanned.
        /// </summary>
        private int TotalFilePrint;
        /// <summary>
        /// Target folder for a multi-file download. It is kept across a "continue downloading"
        /// retry so the folder dialog is not shown again, and it is cleared when a download run
        /// ends.
        /// </summary>
        private string folderDefaultSave = "";

        /// <summary>
        /// Builds every command. The data itself is loaded only when the control raises its loaded
        /// event, through LoadedWindowCommand.
        /// </summary>
        public UcInvoiceThauViewModel()
        {
            // Marks the application as inactive whenever its window loses activation. This class
            // contains no code that sets the flag back to true.
            Application.Current.Deactivated += (s, e) =>
            {
                IsAppActive = false;
            };

            // Takes the control as the command parameter, keeps it in UcMain, and hides both
            // grids. KhoiTaoDuLieuBanDau makes them visible again once the lookup lists are ready.
            LoadedWindowCommand = new RelayCommand<UserControl>(
                (p) => { if (p != null) return true; return false; },
                (p) =>
                {
                    UcMain = p as UcInvoiceThau;
                    UcMain.grdMain.Visibility = Visibility.Collapsed;
                    UcMain.grdTotal.Visibility = Visibility.Collapsed;

                    ProcessDetail = "Đang xử lý...";
                    KhoiTaoDuLieuBanDau();
                });

            FilterCommand = new RelayCommand<object>(
                (p) => { return true; },
                (p) =>
                {
                    // Searching is blocked on the Free version, which shows the upgrade notice
                    // instead.
                    if (PubVersionCurrent == BridetraEnumVersion.Free)
                    {
                        DrareTiaLib.ThongBaoGoiStarter(UcMain, "", "");
                        return;
                    }

                    // Lấy kiểu Nick hiện tại
                    BridetraEnumNickType nickType = BridetraEnumNickType.FaceBook;
                    // The invoice-type option with id "2" maps to the TikTok nick type and every
                    // other id maps to FaceBook. The same mapping is repeated wherever a nick type
                    // is needed.
                    if (SelectedLoaiHd.Id.Equals("2"))
                    {
                        nickType = BridetraEnumNickType.TikTok;
                    }

                    // A time option with id 9 is also turned into 0 by the SelectedThoiGian
                    // setter, so that option is rejected here as well.
                    if (Loai_Thoi_Gian == 0)
                    {
                        MessageBox.Show("Khoảng thời gian bạn chọn không phù hợp để tra cứu, hãy chọn khoảng thời gian tối đa 1 năm!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    // The span is checked only when the two dates fall in different years, because
                    // a range inside one calendar year can never exceed 365 days. Example:
                    // 2023-01-01 to 2024-01-02 spans 366 days and is rejected, while 2023-06-01 to
                    // 2024-05-31 spans 365 days and passes.
                    if (Den_Ngay.Year != Tu_Ngay.Year)
                    {
                        if ((Den_Ngay - Tu_Ngay).Days > 365)
                        {
                            MessageBox.Show("Chỉ có thể tra cứu trong thời gian 1 năm!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                    }
                    // Only the FaceBook type has a search path. The seen-transaction set is
                    // cleared before the new worker starts, so rows from the previous search do
                    // not block rows in this one.
                    if (nickType == BridetraEnumNickType.FaceBook)
                    {
                        UcMain.grdTotal.Visibility = Visibility.Collapsed;
                        SetStatus(true);
                        ProcessDetail = "Đang xử lý...";
                        Worker = new BackgroundWorker();
                        Worker.WorkerReportsProgress = true;
                        Worker.WorkerSupportsCancellation = true;
                        _idEmailSet.Clear();
                        Worker.DoWork += Worker_DoWork;
                        Worker.ProgressChanged += Worker_ProgressChanged;
                        Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
                        Worker.RunWorkerAsync();
                    }
                    else
                    {
                        MessageBox.Show("Chưa tra cứu được hóa đơn nhà thầu nước ngoài TikTok, vui lòng quay lại sau!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                });

            // Opens the cached PDF of the current row if one exists, otherwise generates and opens
            // its XML. Errors are logged and re-enable the controls.
            ViewMenuCommand = new RelayCommand<object>(
                (p) => { return true; },
                (p) =>
                {
                    try
                    {
                        this.OpenFile(SelectedItem);
                    }
                    catch (Exception ex)
                    {
                        SetStatus(false);
                        BridetraLibrary.CreateLogFile(ex.ToString());
                    }
                });

            DeltailMenuCommand = new RelayCommand<object>(
                (p) => { return true; },
                (p) =>
                {
                    ShowWarning();
                });

            DownloadPdfMenuCommand = new RelayCommand<object>(
                (p) => { return true; },
                (p) =>
                {
                    DownloadFile(".pdf");
                });

            DownloadXmlMenuCommand = new RelayCommand<object>(
                (p) => { return true; },
                (p) =>
                {
                    DownloadFile(".xml");
                });

            // The export path is cleared here so ExportExcel asks for a new file. ExportExcel's
            // own retry keeps the path and skips the dialog.
            ExportCommand = new RelayCommand<object>(
                (p) =>
                {
                    if (List == null) return false;
                    if (List.Count == 0) return false;
                    return true;
                },
                (p) =>
                {
                    if (List.Count == 0)
                    {
                        MessageBox.Show("Không có dữ liệu để kết xuất?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    sFullPathFileName = "";
                    ExportExcel();
                });

            // Ticks the check-all box before downloading. DownloadFile then works on the rows
            // whose IsSelected flag is set.
            DownloadAllCommand = new RelayCommand<object>(
                (p) =>
                {
                    if (List == null) return false;
                    if (List.Count == 0) return false;
                    return true;
                },
                (p) =>
                {
                    UcMain.chkCheckAll.IsChecked = true;
                    DownloadFile(".xml");
                });

            DownloadAllPdfCommand = new RelayCommand<object>(
                (p) =>
                {
                    if (List == null) return false;
                    if (List.Count == 0) return false;
                    return true;
                },
                (p) =>
                {
                    UcMain.chkCheckAll.IsChecked = true;
                    DownloadFile(".pdf");
                });

            // The three print commands differ only in the type passed on. ".pdf" prefers the
            // invoice PDF, while ".xml" and the empty type always print the generated XML (see
            // WorkerPrint_DoWork).
            PrintPdfMenuCommand = new RelayCommand<object>(
                (p) => { return true; },
                (p) =>
                {
                    PrintInvoice(".pdf", true, false);
                });

            PrintTotalMenuCommand = new RelayCommand<object>(
                (p) => { return true; },
                (p) =>
                {
                    PrintInvoice("", true, false);
                });

            PrintMenuCommand = new RelayCommand<object>(
                (p) => { return true; },
                (p) =>
                {
                    PrintInvoice(".xml", true, false);
                });

            // Re-login is blocked on the Free version. Yes creates a new GUID as the nick id, so a
            // fresh browser profile folder is used. No reuses the current id and its profile. With
            // no current id, a new one is always created.
            ReLoginCommand = new RelayCommand<object>(
                (p) => { return true; },
                (p) =>
                {
                    if (PubVersionCurrent == BridetraEnumVersion.Free)
                    {
                        DrareTiaLib.ThongBaoHetDungLuong(UcMain, false);
                        return;
                    }

                    if (!string.IsNullOrEmpty(Id_Nick))
                    {
                        string TypeNick = "FaceBook";
                        if (SelectedLoaiHd.Id.Equals("2"))
                        {
                            TypeNick = "TikTok";
                        }
                        MessageBoxResult resulft = MessageBox.Show(string.Format("Chọn YES để đăng nhập tài khoản {0} mới, chọn NO để đăng nhập lại tài khoản hiện thời, chọn CANCEL để hủy thao tác!", TypeNick), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                        if (resulft == MessageBoxResult.Cancel) return;
                        if (resulft == MessageBoxResult.Yes)
                        {
                            Id_Nick = Guid.NewGuid().ToString();
                            DangNhapNick();
                        }
                        else if (resulft == MessageBoxResult.No)
                        {
                            DangNhapNick();
                        }
                    }
                    else
                    {
                        Id_Nick = Guid.NewGuid().ToString();
                        DangNhapNick();
                    }
                });

            // Renders the selected invoices' XML to PDF files in a chosen folder without printing.
            // With no rows selected, the current row is selected first. A cancelled dialog or a
            // missing folder ends the command before anything starts.
            XmlToPdfMenuCommand = new RelayCommand<object>(
                p => { return true; },
                p =>
                {
                    int nCount = List.Where(x => x.IsSelected).ToList().Count;
                    // More than three selected rows needs a paid version. On the Free version the
                    // count is reset and nothing runs.
                    if (nCount > 3)
                    {
                        if (PubVersionCurrent == BridetraEnumVersion.Free)
                        {
                            DrareTiaLib.ThongBaoGoiStarter(UcMain, "", "");
                            TotalFileDownload = 0;
                            return;
                        }
                    }
                    if (List.Where(x => x.IsSelected).ToList().Count == 0)
                    {
                        List.Where(S => S.Id_Email == SelectedItem.Id_Email).Select(S =>
                        {
                            S.IsSelected = true;
                            return S;
                        }).ToList();
                    }
                    string folderDefaultSave = "";
                    // The chosen folder is remembered in the settings file under "SelectedPath"
                    // and is offered as the start folder next time.
                    System.Windows.Forms.FolderBrowserDialog FBD = new System.Windows.Forms.FolderBrowserDialog();
                    FBD.ShowNewFolderButton = true;
                    FBD.Description = "Chon thu muc luu file tai ve";
                    FBD.SelectedPath = BridetraLibrary.ReadValueFromXmlFile("SelectedPath");
                    if (FBD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        folderDefaultSave = FBD.SelectedPath;
                        BridetraLibrary.SaveValueToXmlFile("SelectedPath", folderDefaultSave);
                    }
                    if (string.IsNullOrEmpty(folderDefaultSave) || !Directory.Exists(folderDefaultSave)) return;

                    // Passes isPrint false and isExportPdf true, so the print worker only renders
                    // files into the folder.
                    this.PrintInvoice(".xml", false, true, folderDefaultSave);
                });
        }

        public ObservableCollection<PhanLoai> ListLoaiHd
        {
            get { return _ListLoaiHd; }
            set
            {
                _ListLoaiHd = value;
                OnPropertyChanged("ListLoaiHd");
            }
        }

        /// <summary>
        /// Switching the invoice type clears the current nick title and id, then picks the first
        /// stored nick of the new type. Its key and name form Title_Nick, and its id is saved under
        /// "Id_Nick_" plus the nick type. The setter does nothing when the same object is assigned
        /// again.
        /// </summary>
        public PhanLoai SelectedLoaiHd
        {
            get => _selectedLoaiHd; set
            {
                if (_selectedLoaiHd != value)
                {
                    _selectedLoaiHd = value;
                    OnPropertyChanged("SelectedLoaiHd");

                    Title_Nick = "";
                    Id_Nick = "";
                    if (ListNick != null && ListNick.Count > 0)
                    {
                        // The first stored nick of the chosen type becomes current and is
                        // remembered per type in the settings file. If no nick of that type
                        // exists, nothing more is set.
                        SelectedNick = ListNick.Where(x => x.Type_Nick == short.Parse(_selectedLoaiHd.Id)).FirstOrDefault();
                        if (SelectedNick == null) return;
                        string Key_Nick = SelectedNick.Key_Nick;
                        string Ten_Hien_Thi = SelectedNick.Ten_Hien_Thi;
                        Id_Nick = SelectedNick.Id;
                        Title_Nick = CreateTitleNick(Key_Nick, Ten_Hien_Thi);
                        BridetraEnumNickType nickType = BridetraEnumNickType.FaceBook;
                        if (_selectedLoaiHd.Id.Equals("2"))
                        {
                            nickType = BridetraEnumNickType.TikTok;
                        }
                        BridetraLibrary.SaveValueToXmlFile(string.Format("Id_Nick_{0}", nickType), Id_Nick);
                    }
                }
            }
        }

        public ObservableCollection<Invoice> List
        {
            get { return _List; }
            set
            {
                _List = value;
                OnPropertyChanged("List");
            }
        }

        public ObservableCollection<Nick> ListNick
        {
            get => _ListNick;
            set
            {
                _ListNick = value;
                OnPropertyChanged("ListNick");
            }
        }

        public Nick SelectedNick
        {
            get => _SelectedNick;
            set
            {
                _SelectedNick = value;
                OnPropertyChanged("SelectedNick");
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

        public ObservableCollection<PhanLoai> ListThoiGian
        {
            get => _ListThoiGian;
            set
            {
                _ListThoiGian = value;
                OnPropertyChanged("ListThoiGian");
            }
        }

        /// <summary>
        /// Recomputes everything that depends on the time option. The option id becomes
        /// Loai_Thoi_Gian, the date pickers are shown only for options flagged IsTimerOption, and
        /// Tu_Ngay and Den_Ngay are reloaded from the library for the resulting id. A null option
        /// leaves the id at 0.
        /// </summary>
        public PhanLoai SelectedThoiGian
        {
            get => _SelectedThoiGian;
            set
            {
                _SelectedThoiGian = value;
                OnPropertyChanged("SelectedThoiGian");

                TitleTu_Ngay = "Từ ngày";
                TitleDen_Ngay = "Đến ngày";
                Loai_Thoi_Gian = 0;
                if (_SelectedThoiGian != null)
                {
                    // Int16.Parse throws on a non-numeric id, so time options must carry numeric
                    // ids.
                    Loai_Thoi_Gian = Int16.Parse(_SelectedThoiGian.Id);
                }
                VisibiledDate = Visibility.Collapsed;
                if (_SelectedThoiGian != null && _SelectedThoiGian.IsTimerOption)
                {
                    VisibiledDate = Visibility.Visible;
                }
                if (Loai_Thoi_Gian == 10)
                {
                    TitleTu_Ngay = "Từ ngày";
                    TitleDen_Ngay = "Đến ngày";
                }
                // Id 9 is stored as 0 before the dates are computed, so the library receives 0 and
                // the filter command rejects the range.
                if (Loai_Thoi_Gian == 9)
                {
                    Loai_Thoi_Gian = 0;
                }

                Tu_Ngay = BridetraLibrary.GetDateTimeToFilter(Loai_Thoi_Gian, "Tu_Ngay");
                Den_Ngay = BridetraLibrary.GetDateTimeToFilter(Loai_Thoi_Gian, "Den_Ngay");
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }
        public string Title_Nick
        {
            get => _Title_Nick;
            set
            {
                _Title_Nick = value;
                OnPropertyChanged("Title_Nick");
            }
        }
        public string Id_Nick
        {
            get => _Id_Nick;
            set
            {
                _Id_Nick = value;
                OnPropertyChanged("Id_Nick");
            }
        }
        public bool IsAppActive
        {
            get => _isAppActive;
            set
            {
                _isAppActive = value;
                OnPropertyChanged("IsAppActive");
            }
        }
        public int Tong_So_Hdon
        {
            get => _Tong_So_Hdon;
            set
            {
                _Tong_So_Hdon = value;
                OnPropertyChanged("Tong_So_Hdon");
            }
        }
        public Visibility VisibiledDate
        {
            get => _VisibiledDate;
            set
            {
                _VisibiledDate = value;
                OnPropertyChanged("VisibiledDate");
            }
        }
        public string TitleTu_Ngay
        {
            get => _TitleTu_Ngay;
            set
            {
                _TitleTu_Ngay = value;
                OnPropertyChanged("TitleTu_Ngay");
            }
        }
        public string TitleDen_Ngay
        {
            get => _TitleDen_Ngay;
            set
            {
                _TitleDen_Ngay = value;
                OnPropertyChanged("TitleDen_Ngay");
            }
        }
        public int Loai_Thoi_Gian
        {
            get => _Loai_Thoi_Gian;
            set
            {
                _Loai_Thoi_Gian = value;
                OnPropertyChanged("Loai_Thoi_Gian");
            }
        }
        public DateTime Den_Ngay
        {
            get => _Den_Ngay;
            set
            {
                _Den_Ngay = value;
                OnPropertyChanged("Den_Ngay");
            }
        }
        public DateTime Tu_Ngay
        {
            get => _Tu_Ngay;
            set
            {
                _Tu_Ngay = value;
                OnPropertyChanged("Tu_Ngay");
            }
        }

        public decimal Tong_Tong_Tien
        {
            get => _Tong_Tong_Tien;
            set
            {
                _Tong_Tong_Tien = value;
                OnPropertyChanged("Tong_Tong_Tien");
            }
        }
        public decimal Tong_Tien_Tthue
        {
            get => _Tong_Tien_Tthue;
            set
            {
                _Tong_Tien_Tthue = value;
                OnPropertyChanged("Tong_Tien_Tthue");
            }
        }
        public decimal Tong_Tien_Thue
        {
            get => _Tong_Tien_Thue;
            set
            {
                _Tong_Tien_Thue = value;
                OnPropertyChanged("Tong_Tien_Thue");
            }
        }

        /// <summary>
        /// Exposed as a notifying property, though the handlers only read and replace it.
        /// </summary>
        public BackgroundWorker Worker
        {
            get => _worker;
            set
            {
                _worker = value;
                OnPropertyChanged("Worker");
            }
        }

        public string ProcessDetail
        {
            get => _ProcessDetail;
            set
            {
                _ProcessDetail = value;
                OnPropertyChanged("ProcessDetail");
            }
        }

        /// <summary>
        /// Set only by the loaded command and raises no change notification, because the control is
        /// accessed directly and never bound.
        /// </summary>
        public UcInvoiceThau UcMain
        {
            get => _UcMain;
            set
            {
                _UcMain = value;
            }
        }


        //----------EVENTS-------

        private void UcInvoiceViewModel_AcceptAddressEvent(object sender, EventArgs e)
        {
            Invoice invCheck = sender as Invoice;
            // The Select with ToList exists only to force the side effect on each matching row. A
            // row with a null address would throw here.
            List.Where(x => x.Dchi_Nmua.Trim().Equals(invCheck.Dchi_Nmua.Trim())).Select(S =>
            {
                S.IsCheckDc_Nmua = invCheck.IsCheckDc_Nmua;
                return S;
            }).ToList();
            InvoiceModel.Instance.GetContentWarning(List);
        }

        /// <summary>
        /// Same as the address handler, but matches rows on the trimmed buyer name and copies
        /// IsCheckTen_Nmua.
        /// </summary>
        private void UcInvoiceViewModel_AcceptNameEvent(object sender, EventArgs e)
        {
            Invoice invCheck = sender as Invoice;
            List.Where(x => x.Ten_Nmua.Trim().Equals(invCheck.Ten_Nmua.Trim())).Select(S =>
            {
                S.IsCheckTen_Nmua = invCheck.IsCheckTen_Nmua;
                return S;
            }).ToList();
            InvoiceModel.Instance.GetContentWarning(List);
        }

        /// <summary>
        /// Ctrl+A selects every row and Ctrl+U clears every selection. Both also set the check-all
        /// box so it matches the rows.
        /// </summary>
        public void dtgMain_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.A && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                List.Select(S =>
                {
                    S.IsSelected = true;
                    return S;
                }).ToList();
                UcMain.chkCheckAll.IsChecked = true;
                return;
            }
            if (e.Key == Key.U && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                List.Select(S =>
                {
                    S.IsSelected = false;
                    return S;
                }).ToList();
                UcMain.chkCheckAll.IsChecked = false;
                return;
            }
        }

        public void dtgMain_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.OpenFile(SelectedItem);
            }
            catch (Exception ex)
            {
                SetStatus(false);
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
        }

        /// <summary>
        /// Limits a copied row to the cell of the current column. The single matching clipboard
        /// cell replaces the whole row content, so a copy yields one value instead of the full row.
        /// </summary>
        public void dtgMain_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            int cellIndex = UcMain.dtgMain.CurrentCell.Column.DisplayIndex;
            DataGridColumn column = UcMain.dtgMain.Columns[cellIndex];
            DataGridClipboardCellContent cellContent = e.ClipboardRowContent
                .Where(item => item.Column == column)
                .First();
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.Add(cellContent);
        }

        //----------FUNCTIONS--------
        private void DangNhapNick()
        {
            Thread thr = new Thread(new ThreadStart(() =>
            {
                string sError = "";
                try
                {
                    BridetraEnumNickType nickType = BridetraEnumNickType.FaceBook;
                    if (SelectedLoaiHd.Id.Equals("2"))
                    {
                        nickType = BridetraEnumNickType.TikTok;
                    }

                    if (nickType == BridetraEnumNickType.FaceBook)
                    {
                        this.DangNhapNickFaceBook().GetAwaiter().GetResult();
                    }
                    else
                    {
                        this.DangNhapNickTikTok().GetAwaiter().GetResult();
                    }
                }
                catch (Exception ex)
                {
                    sError = "Đăng nhập không thành công!\n" + ex.ToString();
                }
                UcMain.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (!string.IsNullOrEmpty(sError))
                    {
                        MessageBox.Show(sError, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    UcMain.grdMain.Visibility = Visibility.Visible;
                    UcMain.grdTotal.Visibility = Visibility.Visible;
                    SetStatus(false);

                }));
            }))
            { IsBackground = true };
            thr.Start();
        }

        /// <summary>
        /// Builds a Nick record from the current Id_Nick, the logged-in account and company, and
        /// the selected type, then stores it on the server. It returns the record on success, or
        /// shows an error and returns null.
        /// </summary>
        private async Task<Nick> SaveData(string Key_Nick, string Ten_Hien_Thi)
        {
            string profile = BridetraLibrary.GetProfileNameFaceById(Id_Nick);
            int Type_Nick = 0;
            string Ten_Loai = "";

            if (SelectedLoaiHd != null)
            {
                // int.Parse throws on a non-numeric type id. Without a selected type, Type_Nick
                // stays 0 and Ten_Loai stays empty.
                Type_Nick = int.Parse(SelectedLoaiHd.Id.Trim());
                Ten_Loai = SelectedLoaiHd.Ten_Loai;
            }

            Nick nick = new Nick()
            {
                Id = Id_Nick,
                Id_Account = PublicVariable.PubAccountCurrent.Id,
                IdKey_Company = PublicVariable.PubIdCompanyCurrent,
                Key_Nick = Key_Nick,
                UserName = "",
                Password = "",
                Profile = profile,
                Ten_Hien_Thi = Ten_Hien_Thi,
                Type_Nick = Type_Nick,
                Ten_Loai = Ten_Loai,
                IsActive = true,
                Ghi_Chu = "",
                CreatedBy = PublicVariable.PubIdUserCurrent,
                ModifiedBy = -1
            };
            // The same Id_Nick is sent each time, so logging in again with an existing id goes
            // through the insert-or-update path.
            if (NickModel.Instance.InsertUpdateDataServer(nick))
            {
                return nick;
            }
            else
            {
                MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Validates what the login produced before anything is saved, checking in this order: key
        /// present, key at least 9 characters long, a generated Id_Nick, and a display name. The
        /// first failure shows its own message and returns false. Example: the key "12345678" has 8
        /// characters and is rejected.
        /// </summary>
        private bool CheckSaveDataOffline(string Key_Nick, string Ten_Hien_Thi)
        {
            if (string.IsNullOrEmpty(Key_Nick))
            {
                MessageBox.Show("Không lấy được Id Nick, vui lòng thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if (Key_Nick.Length < 9)
            {
                MessageBox.Show("Id Nick không hợp lệ, vui lòng thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            if (string.IsNullOrEmpty(Id_Nick))
            {
                MessageBox.Show("Đã có lỗi khi tạo ID nick, vui lòng thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if (string.IsNullOrEmpty(Ten_Hien_Thi))
            {
                MessageBox.Show("Không lấy được tên tài khoản, vui lòng thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Opens a browser login in the profile folder derived from Id_Nick, reads the account key
        /// and name from the returned page, validates them, and saves the nick. Title_Nick is
        /// cleared before the result is known and set again only when the save succeeds.
        /// </summary>
        private async Task DangNhapNickFaceBook()
        {
            MessageBox.Show("Hệ thống sẽ mở trình duyệt để bạn đăng nhập tài khoản!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
            string sKeyHtml = "";
            try
            {
                var result = await BridetraFaceConnection.LoginManualAsync(BridetraLibrary.GetProfileNameFaceById(Id_Nick), "");
                // When the login fails, sKeyHtml stays empty and the profile parser runs on an
                // empty string, so CheckSaveDataOffline decides what the user sees.
                if (result.Success)
                {
                    // The parser receives the account cookie value on the first line, followed by
                    // the page source.
                    sKeyHtml = $"c_user={result.CUser}\npageSource: {result.Html}";
                }

                var (key, name) = BridetraFaceConnection.GetProfileFromHtml(sKeyHtml);
                string Ten_Hien_Thi = name;

                bool kq = CheckSaveDataOffline(key, Ten_Hien_Thi);
                if (kq)
                {
                    Nick newNick = await this.SaveData(key, Ten_Hien_Thi);
                    Title_Nick = "";
                    if (newNick != null)
                    {
                        Title_Nick = CreateTitleNick(key, Ten_Hien_Thi);
                        // On success the nick id is remembered for the FaceBook type, so the
                        // search worker and later sessions can find it.
                        BridetraLibrary.SaveValueToXmlFile(string.Format("Id_Nick_{0}", BridetraEnumNickType.FaceBook), Id_Nick);
                        MessageBox.Show("Bạn đã đăng nhập thành công tài khoản Facebook!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile("Lỗi: " + ex.ToString());
                MessageBox.Show("Lỗi: " + ex.ToString(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Only shows a notice. The TikTok type has no login flow.
        /// </summary>
        private async Task DangNhapNickTikTok()
        {
            MessageBox.Show("Hiện chưa xây dựng tính năng tra cứu cho nền tảng này!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
        }


        /// <summary>
        /// Converts a date to Unix seconds at midnight of that day in a fixed UTC+07:00 offset,
        /// dropping the time of day. Example: 2024-03-05 14:30 becomes 2024-03-05 00:00+07:00,
        /// which is 2024-03-04 17:00 UTC.
        /// </summary>
        private static long ToUnixVN(DateTime d) =>
    new DateTimeOffset(DateTime.SpecifyKind(d.Date, DateTimeKind.Unspecified), TimeSpan.FromHours(7)).ToUnixTimeSeconds();

        /// <summary>
        /// Search worker. It picks the first stored nick of the selected type, checks that the nick
        /// has a local browser profile, and fetches invoices for the chosen range. Batches are
        /// passed to ProgressChanged, which builds the rows. The result is "DONE" or a string
        /// starting with "Error 1", "Error 2" or "Error 3", and the completion handler branches on
        /// those prefixes.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            string Key_Nick = "";
            string Ten_Hien_Thi = "";

            ProcessDetail = "Kiểm tra trạng thái nick...";
            try
            {
                BridetraEnumNickType nickType = BridetraEnumNickType.FaceBook;
                if (SelectedLoaiHd.Id.Equals("2"))
                {
                    nickType = BridetraEnumNickType.TikTok;
                }
                // This local list is separate from the ListNick property, which keeps all nicks of
                // every type.
                ObservableCollection<Nick> ListNick = new ObservableCollection<Nick>(NickModel.Instance.GetListModel(nickType).ToList());
                if (ListNick == null || ListNick.Count == 0)
                {
                    e.Result = "Error 1: Chưa có Nick bạn cần đăng nhập và chạy lại tra cứu!";
                    return;
                }
                // The first nick of the type is always used, whatever nick was chosen before, and
                // its id becomes the saved default for that type.
                SelectedNick = ListNick.FirstOrDefault();
                Key_Nick = SelectedNick.Key_Nick;
                Ten_Hien_Thi = SelectedNick.Ten_Hien_Thi;
                Id_Nick = SelectedNick.Id;
                BridetraLibrary.SaveValueToXmlFile(string.Format("Id_Nick_{0}", nickType), Id_Nick);
            }
            catch (Exception ex)
            {
                e.Result = "Error 1: Lỗi khi khởi tạo Nick tra cứu!\n" + ex.ToString();
                return;
            }

            if (string.IsNullOrEmpty(Id_Nick))
            {
                e.Result = "Error 1: Có Nick nhưng Id trắng bạn cần đăng nhập và chạy lại tra cứu!";
                return;
            }

            string userDataDir = BridetraLibrary.GetProfileNameFaceById(Id_Nick);
            // "Error 1" results make the completion handler offer a new login. Here the nick
            // exists but this machine has no profile folder for it.
            if (!BridetraFaceConnection.FolderProfileExists(userDataDir))
            {
                e.Result = "Error 1: Có Nick nhưng chưa đăng nhập tại máy hiện thời, bạn cần đăng nhập và chạy lại tra cứu!";
                return;
            }

            ProcessDetail = "Bắt đầu tải hóa đơn...";
            Title_Nick = CreateTitleNick(Key_Nick, Ten_Hien_Thi);

            DateTime fromDate = DateTime.MinValue;
            DateTime toDate = DateTime.MinValue;
            // For option 10 the chosen dates are cut to midnight. Other positive options use the
            // library dates as they are, though ToUnixVN drops the time part anyway.
            if (Loai_Thoi_Gian > 0)
            {
                fromDate = Tu_Ngay;
                toDate = Den_Ngay;
                if (Loai_Thoi_Gian == 10)
                {
                    fromDate = new DateTime(Tu_Ngay.Year, Tu_Ngay.Month, Tu_Ngay.Day, 0, 0, 0, DateTimeKind.Local);
                    toDate = new DateTime(Den_Ngay.Year, Den_Ngay.Month, Den_Ngay.Day, 0, 0, 0, DateTimeKind.Local);
                }
            }

            // Clearing the list and the totals before fetching empties the grid while the new
            // batches arrive.
            List = new ObservableCollection<Invoice>();
            TinhTongTien();

            long fromUnix = ToUnixVN(fromDate);
            // One day is added so the end bound is midnight after the last chosen day. Example: To
            // = 31 Jan gives an end of 1 Feb 00:00 +07:00, so invoices dated 31 Jan are included.
            long toUnix = ToUnixVN(toDate.AddDays(1));

            string timeRange = $"{fromUnix}_{toUnix}";
            ProcessDetail = "Đang tải hóa đơn...";
            try
            {
                // The callback runs on the worker thread. ReportProgress hands each batch to
                // Worker_ProgressChanged on the thread that created the worker, so List is changed
                // there and not here.
                var result = BridetraFaceConnection.GetInvoiceAdsAsync(exportInvoice =>
                {
                    var bw = sender as BackgroundWorker;
                    bw.ReportProgress(0, exportInvoice);

                }, timeRange, Key_Nick, userDataDir, "").GetAwaiter().GetResult();
                if (!string.IsNullOrEmpty(result.Error))
                {
                    e.Result = "Error 2: Tài khoản có thể đã bị đăng xuất, xin vui lòng đăng nhập lại!\n" + result.Error;
                    return;
                }
            }
            catch (Exception ex)
            {
                e.Result = "Error 3: Quá trình tải hóa đơn gặp lỗi, vui lòng thử lại!\n" + ex.ToString();
                return;
            }

            e.Result = "DONE";
        }

        /// <summary>
        /// Handles one progress item from the search. A string containing "msg" is a status line.
        /// Anything else is a JSON array of invoice objects, each turned into an Invoice row unless
        /// it fails the filters below.
        /// </summary>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string exportInvoices = e.UserState as string;
            if (string.IsNullOrWhiteSpace(exportInvoices)) return;

            if (exportInvoices.Contains("msg"))
            {
                // The first four characters are dropped as the prefix. Example: "msg: Loading page
                // 2" becomes "Loading page 2". Any text that contains "msg" anywhere takes this
                // path.
                ProcessDetail = exportInvoices.Substring(4).Trim();
                return;
            }

            if (List == null)
                List = new ObservableCollection<Invoice>();

            // Each element is a flat dictionary. Missing keys below fall back to empty strings, or
            // to null for the payment status.
            var listExportInvoice = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(exportInvoices);
            if (listExportInvoice == null) return;

            foreach (var exportInvoice in listExportInvoice)
            {
                if (!exportInvoice.TryGetValue("transactionId", out var transactionObj)) continue;

                var transactionId = transactionObj?.ToString();
                if (string.IsNullOrEmpty(transactionId)) continue;

                // The set is cleared when a new search starts, and a transaction is remembered
                // only once its row is kept. The set also dedupes rows across progress batches.
                if (_idEmailSet.Contains(transactionId)) continue;

                // Only rows whose status contains the paid text are kept, and rows whose method
                // contains the manual-payment text are dropped. Line breaks in the method are
                // turned into spaces first so the check also matches wrapped text.
                var paymentStatus = exportInvoice.ContainsKey("paymentStatus") ? exportInvoice["paymentStatus"]?.ToString() : "";
                var paymentMethod = exportInvoice.ContainsKey("paymentMethod") ? exportInvoice["paymentMethod"]?.ToString() : "";
                paymentMethod = paymentMethod.Replace("\n", " ");
                if (!paymentStatus.Contains("Đã thanh toán") || paymentMethod.Contains("Thanh toán thủ công")) continue;

                var dateStr = exportInvoice.ContainsKey("date") ? exportInvoice["date"]?.ToString() : "";
                var amountStr = exportInvoice.ContainsKey("amount") ? exportInvoice["amount"]?.ToString() : "";
                var linkPdfInvoice = exportInvoice.ContainsKey("invoiceUrl") ? exportInvoice["invoiceUrl"]?.ToString() : "";
                var vatId = exportInvoice.ContainsKey("vatId") ? exportInvoice["vatId"]?.ToString() : "";
                var linkDetail = exportInvoice.ContainsKey("linkDetail") ? exportInvoice["linkDetail"]?.ToString() : "";

                string[] formats = { "d 'Tháng' M, yyyy", "d 'Tháng' MM, yyyy", "d 'Tháng' M yyyy", "d 'Tháng' MM yyyy" };
                // The date must match one of these Vietnamese month formats exactly, with no time
                // part. A row with any other date text is skipped.
                DateTime invoiceDate;
                if (!DateTime.TryParseExact(dateStr, formats, new CultureInfo("vi-VN"), DateTimeStyles.None, out invoiceDate)) continue;
                // Every non-digit is stripped, so separators and currency marks vanish: "1.234.567
                // ₫" becomes 1234567. A row whose amount has no digits is skipped.
                long amount;
                if (!long.TryParse(System.Text.RegularExpressions.Regex.Replace(amountStr ?? "", @"[^\d]", ""), out amount)) continue;
                _idEmailSet.Add(transactionId);
                Invoice invNewRow = new Invoice();
                invNewRow.Ma_Tte = "VND";
                invNewRow.Ty_Gia = 1;
                // The VAT id serves as the invoice number when present, otherwise the transaction
                // id. Id_Email always holds the transaction id and is the key used to find rows
                // during selection and download.
                invNewRow.So_Hoa_Don = !string.IsNullOrEmpty(vatId) ? vatId : transactionId;
                invNewRow.Id_Email = transactionId;
                invNewRow.IdKey_Company = PubIdCompanyCurrent;
                // Ghi_Chu holds the invoice PDF link. DownloadPdfFromUrl and the export use it to
                // fetch the PDF.
                invNewRow.Ghi_Chu = linkPdfInvoice;
                invNewRow.Ngay_Hoa_Don = invoiceDate;
                invNewRow.Httt = paymentMethod;
                invNewRow.SLuong = 1;
                invNewRow.Tong_Tien = amount;
                invNewRow.ThTien = amount;
                // Rows paid with ad credit are recorded with no tax, so the whole amount is the
                // pre-tax value.
                if (paymentMethod.Contains("Tín dụng quảng cáo"))
                {
                    invNewRow.Tien_Thue = 0;
                    invNewRow.Tien_Tthue = amount;
                    invNewRow.TThue_Dong = amount;
                }
                else
                {
                    // Otherwise the amount is split by dividing by 1.1 and rounding to whole
                    // units, and tax is the remainder. Example: 1,100,000 gives a pre-tax value of
                    // 1,000,000 and tax of 100,000. Example: 550,001 / 1.1 = 500,000.909, which
                    // rounds to 500,001, leaving 50,000 as tax.
                    invNewRow.Tien_Thue = amount - (Math.Round(amount / 1.1m, 0));
                    invNewRow.Tien_Tthue = Math.Round(amount / 1.1m, 0);
                    invNewRow.TThue_Dong = amount - (Math.Round(amount / 1.1m, 0));
                }
                invNewRow.DGia = invNewRow.Tien_Tthue;
                invNewRow.MsgWarning = "Cần lấy chi tiết hóa đơn để cập nhật chính xác thông tin người mua, người bán";

                // Seller name, address and tax code are fixed for every row built here. The PDF
                // parsers search for the same seller name.
                invNewRow.Ten_Nban = "Meta Platforms Ireland Limited";
                invNewRow.Dchi_Nban = "Merrion Road Dublin 4 D04 X2K5 Ireland";
                invNewRow.Mst_Nban = "9000000327";
                invNewRow.InfoInvoiceBan = string.Format("{0} \nĐịa chỉ: {1} \nMã số thuế: {2}"
                    , invNewRow.Ten_Nban
                    , invNewRow.Dchi_Nban
                    , invNewRow.Mst_Nban);

                List<dynamic> listCompany = new List<dynamic>();
                try
                {
                    // Buyer details come from the first ad-account record stored for this nick key
                    // and the current company's tax code. If the lookup throws or returns nothing,
                    // the row keeps an empty buyer and the default warning text, and the error is
                    // only logged.
                    listCompany = new List<dynamic>((List<dynamic>)AccountAdsModel.Instance.GetListModel(SelectedNick.Key_Nick, "", PubCompanyCurrent.Ma_So_Thue.Trim()));
                    if (listCompany != null && listCompany.Count > 0)
                    {
                        invNewRow.Ten_Nmua = listCompany.FirstOrDefault().Ten_Cong_Ty;
                        invNewRow.Ten_Nmua = invNewRow.Ten_Nmua.Trim();

                        invNewRow.Dchi_Nmua = listCompany.FirstOrDefault().Dc_Cong_Ty;
                        invNewRow.Dchi_Nmua = invNewRow.Dchi_Nmua.Trim();

                        invNewRow.Mst_Nmua = listCompany.FirstOrDefault().Ma_So_Thue;
                        invNewRow.Mst_Nmua = invNewRow.Mst_Nmua.Trim();

                        invNewRow.InfoInvoiceMua = string.Format("{0} \nĐịa chỉ: {1} \nMã số thuế: {2}"
                        , listCompany.FirstOrDefault().Ten_Cong_Ty
                        , listCompany.FirstOrDefault().Dc_Cong_Ty
                        , listCompany.FirstOrDefault().Ma_So_Thue);
                        invNewRow.IsWarning = listCompany.FirstOrDefault().IsWarning;
                        invNewRow.MsgWarning = listCompany.FirstOrDefault().MsgWarning;
                        invNewRow.THHDVu = listCompany.FirstOrDefault().THHDVu;
                    }
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }

                // Both links are kept as compact JSON on the row, so they survive the JSON cache
                // round trip.
                string jsonExportInvoice = new JObject()
                {
                    ["linkDetail"] = linkDetail,
                    ["linkPdf"] = linkPdfInvoice
                }.ToString(Newtonsoft.Json.Formatting.None);

                invNewRow.JsonInvoice = jsonExportInvoice;

                if (List == null)
                    List = new ObservableCollection<Invoice>();

                List.Add(invNewRow);

                ProcessDetail = $"Đã tải được {List.Count} hóa đơn...";
            }
        }

        /// <summary>
        /// Runs after the search worker on the UI thread. For "Error 1" it offers a login, and a
        /// Yes stops here without merging or saving. "Error 2" and "Error 3" are shown and
        /// processing continues. Then a background thread merges cached rows, refreshes PDF state,
        /// saves every row, and sorts and totals the list on the UI thread.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ProcessDetail = "Hoàn tất tải hóa đơn";
            // e.Result is always a string set by Worker_DoWork, so ToString returns the message
            // itself.
            if (e.Result.ToString().Contains("Error 1"))
            {
                if (MessageBox.Show(e.Result.ToString() + ", bạn có muốn đăng nhập lại Nick tra cứu không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // A missing id is replaced by a new GUID, which gives the login a new profile
                    // folder.
                    if (string.IsNullOrEmpty(Id_Nick))
                    {
                        Id_Nick = Guid.NewGuid().ToString();
                    }
                    DangNhapNick();
                    return;
                }
            }
            if (e.Result.ToString().Contains("Error 2") || e.Result.ToString().Contains("Error 3"))
            {
                MessageBox.Show(e.Result.ToString(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            new Thread(new ThreadStart(delegate
            {
                this.ProcessDetail = "Đang lưu dữ liệu...";

                if (List == null)
                    List = new ObservableCollection<Invoice>();

                try
                {
                    DateTime fromDate = DateTime.MinValue;
                    DateTime toDate = DateTime.MinValue;
                    if (Loai_Thoi_Gian > 0)
                    {
                        fromDate = Tu_Ngay;
                        toDate = Den_Ngay;
                        if (Loai_Thoi_Gian == 10)
                        {
                            fromDate = new DateTime(Tu_Ngay.Year, Tu_Ngay.Month, Tu_Ngay.Day, 0, 0, 0, DateTimeKind.Local);
                            toDate = new DateTime(Den_Ngay.Year, Den_Ngay.Month, Den_Ngay.Day, 0, 0, 0, DateTimeKind.Local);
                        }
                    }
                    // Cached rows for the same type and date range are read from the local JSON
                    // store. The range is rebuilt the same way as in the worker, but without the
                    // extra day.
                    List<InvoiceNTNNJson> list = new List<InvoiceNTNNJson>(InvoiceNTNNJsonModel.Instance.GetListModel(SelectedLoaiHd.Id, fromDate, toDate));
                    if (list.Count > 0)
                    {
                        foreach (InvoiceNTNNJson item in list)
                        {
                            Invoice invNewRow = JsonConvert.DeserializeObject<Invoice>(item.Json);
                            // A cached row matches a fetched row on invoice date (day only) and
                            // invoice number. A match copies the seller, buyer, warning and
                            // service-period fields from the cache, so details parsed from an
                            // earlier PDF survive a new search. A cached row with no match is
                            // appended through the dispatcher, because List is bound to the grid.
                            Invoice existingInvoice = List.FirstOrDefault(x => x.Ngay_Hoa_Don.Date == invNewRow.Ngay_Hoa_Don.Date && x.So_Hoa_Don == invNewRow.So_Hoa_Don);
                            if (existingInvoice != null)
                            {
                                existingInvoice.Ten_Nban = invNewRow.Ten_Nban;
                                existingInvoice.Dchi_Nban = invNewRow.Dchi_Nban;
                                existingInvoice.Mst_Nban = invNewRow.Mst_Nban;
                                existingInvoice.Ten_Nmua = invNewRow.Ten_Nmua;
                                existingInvoice.Dchi_Nmua = invNewRow.Dchi_Nmua;
                                existingInvoice.Mst_Nmua = invNewRow.Mst_Nmua;
                                existingInvoice.IsWarning = invNewRow.IsWarning;
                                existingInvoice.MsgWarning = invNewRow.MsgWarning;
                                existingInvoice.THHDVu = invNewRow.THHDVu;
                            }
                            else
                            {
                                UcMain.Dispatcher.Invoke(new System.Action(() =>
                                {
                                    List.Add(invNewRow);
                                }));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }

                // Every row, fetched or cached, gets its PDF flag and file name from its temp
                // folder and is written back to the JSON cache. A failed save is ignored for that
                // row.
                if (List.Count > 0)
                {
                    foreach (Invoice it in List)
                    {
                        it.IsExistsPdf = this.IsExitstPdf(it);
                        string folderTemp = BridetraHttpToThue.GenarateFolderFileTemp(it, AppDomain.CurrentDomain.BaseDirectory + "temp");
                        it.PdfFileName = BridetraLibrary.GetPdfFileNameExitst(folderTemp);
                        try
                        {
                            string sJson = JsonConvert.SerializeObject(it, Newtonsoft.Json.Formatting.Indented);
                            InvoiceNTNNJsonModel.Instance.InsertUpdateData(it.So_Hoa_Don, it.Ngay_Hoa_Don, SelectedLoaiHd.Id, sJson);
                        }
                        catch
                        {

                        }
                    }
                }

                UcMain.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (List.Count > 0)
                    {
                        // The sort uses Ngay_Hoa_Don and replaces the collection, so the grid
                        // rebinds to the new instance.
                        List = new ObservableCollection<Invoice>(List.OrderByDescending(x => x.Ngay_Hoa_Don));
                        BridetraLibrary.SelectFirstRowDataGrid(UcMain.dtgMain, 0);
                    }

                    TinhTongTien();

                    UcMain.grdMain.Visibility = Visibility.Visible;
                    UcMain.grdTotal.Visibility = Visibility.Visible;
                    SetStatus(false);
                }));
            }))
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Initial load on a background thread. It sets the default time option 3, whose setter
        /// fills the dates, loads all nicks, then selects the first invoice type, whose setter
        /// picks that type's nick. The combo boxes and column formats are set on the UI thread
        /// afterward, and the grids are shown then.
        /// </summary>
        private void KhoiTaoDuLieuBanDau()
        {
            new Thread(new ThreadStart(delegate
            {
                this.ProcessDetail = "Đang lấy khởi tạo dữ liệu...";

                // Setting Loai_Thoi_Gian first makes the condition below true, and the
                // SelectedThoiGian setter then recomputes it from the chosen option.
                Loai_Thoi_Gian = 3;
                ListThoiGian = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_THOIGIAN_LOC"));

                if (Loai_Thoi_Gian != 0)
                {
                    SelectedThoiGian = PhanLoaiModel.Instance.GetItemModel_ById(Loai_Thoi_Gian.ToString(), "LOAI_THOIGIAN_LOC");
                }

                ListNick = new ObservableCollection<Nick>(NickModel.Instance.GetListModel().ToList());

                ListLoaiHd = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_THUE_NHA_THAU"));
                SelectedLoaiHd = ListLoaiHd.FirstOrDefault();

                UcMain.Dispatcher.Invoke(new Action(() =>
                {
                    FormatForColumnNumber();
                    ShowDataComboBox();

                    UcMain.grdMain.Visibility = Visibility.Visible;
                    UcMain.grdTotal.Visibility = Visibility.Visible;
                    SetStatus(false);
                }));

            }))
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Pushes the lookup lists and the current choices into the two custom combo boxes and
        /// shows the default value. Neither box accepts an empty choice.
        /// </summary>
        private void ShowDataComboBox()
        {
            UcMain.cboThoiGian.TableName = BridetraEnumListName.PHAN_LOAI;
            UcMain.cboThoiGian.ListLookup = ListThoiGian;
            UcMain.cboThoiGian.SelectedLookup = SelectedThoiGian;
            UcMain.cboThoiGian.IsAllowEmpty = false;
            UcMain.cboThoiGian.IsLookUp = false;
            UcMain.cboThoiGian.ShowDataDefault(SelectedThoiGian, ListThoiGian);

            UcMain.cboLoaiHd.TableName = BridetraEnumListName.PHAN_LOAI;
            UcMain.cboLoaiHd.ListLookup = ListLoaiHd;
            UcMain.cboLoaiHd.SelectedLookup = SelectedLoaiHd;
            UcMain.cboLoaiHd.IsAllowEmpty = false;
            UcMain.cboLoaiHd.IsLookUp = false;
            UcMain.cboLoaiHd.ShowDataDefault(SelectedLoaiHd, ListLoaiHd);
        }

        /// <summary>
        /// Applies the application's currency format string to the tax and total columns. Each
        /// column's binding is read, changed and assigned back.
        /// </summary>
        private void FormatForColumnNumber()
        {
            Binding binding = (Binding)UcMain.colTien_Thue.Binding;
            binding.StringFormat = PubStrFormatCurrency;
            UcMain.colTien_Thue.Binding = binding;

            binding = (Binding)UcMain.colTong_Tien.Binding;
            binding.StringFormat = PubStrFormatCurrency;
            UcMain.colTong_Tien.Binding = binding;
        }

        /// <summary>
        /// Returns true when the invoice's temp folder exists and holds at least one *.pdf file.
        /// Only the last file name seen is kept, and it is used just to test for emptiness. The
        /// folder path is written to the log on every call.
        /// </summary>
        private bool IsExitstPdf(Invoice _ItemCur)
        {
            string folderTemp = AppDomain.CurrentDomain.BaseDirectory + "temp";
            string folder = BridetraHttpToThue.GenarateFolderFileTemp(_ItemCur, folderTemp);
            BridetraLibrary.CreateLogFile(folder);
            string file = "";
            if (Directory.Exists(folder))
            {
                DirectoryInfo info = new DirectoryInfo(folder);
                foreach (var fileInfo in info.GetFiles("*.pdf"))
                {
                    file = fileInfo.Name;
                }
            }
            if (!string.IsNullOrEmpty(file))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the account caption. Example: name "Shop A" with key "1000123456" gives "Tài
        /// khoản: Shop A (1000123456)". When either part is empty, only the other part follows the
        /// prefix.
        /// </summary>
        private string CreateTitleNick(string key_Nick, string ten_Hien_Thi)
        {
            if (string.IsNullOrEmpty(key_Nick))
            {
                return "Tài khoản: " + ten_Hien_Thi;
            }
            if (string.IsNullOrEmpty(ten_Hien_Thi))
            {
                return "Tài khoản: " + key_Nick;
            }
            if (string.IsNullOrEmpty(key_Nick) && string.IsNullOrEmpty(ten_Hien_Thi))
            {
                return "";
            }
            else
            {
                return "Tài khoản: " + ten_Hien_Thi + " (" + key_Nick + ")";
            }
        }

        /// <summary>
        /// Switches the control between a busy state (grid and action buttons disabled, progress
        /// panel visible) and an idle one. Every run that calls SetStatus(true) must reach
        /// SetStatus(false) on every path, or the buttons stay disabled.
        /// </summary>
        private void SetStatus(bool isStart = true)
        {
            if (isStart)
            {
                this.UcMain.grdMain.IsEnabled = false;
                this.UcMain.grdProBar.Visibility = Visibility.Visible;
                this.UcMain.btnFilter.IsEnabled = false;
                this.UcMain.btnExport.IsEnabled = false;
                this.UcMain.btnDownAll.IsEnabled = false;
                this.UcMain.btnDownAllPdf.IsEnabled = false;
                this.UcMain.btnRelogin.IsEnabled = false;
            }
            else
            {
                this.UcMain.grdMain.IsEnabled = true;
                this.UcMain.grdProBar.Visibility = Visibility.Hidden;
                this.UcMain.btnFilter.IsEnabled = true;
                this.UcMain.btnExport.IsEnabled = true;
                this.UcMain.btnDownAll.IsEnabled = true;
                this.UcMain.btnDownAllPdf.IsEnabled = true;
                this.UcMain.btnRelogin.IsEnabled = true;
            }
        }

        /// <summary>
        /// Resets the four totals, then sums the pre-tax, tax and gross amounts over the current
        /// List and counts its rows. A null list leaves all totals at zero.
        /// </summary>
        private void TinhTongTien()
        {
            Tong_Tien_Tthue = 0;
            Tong_So_Hdon = 0;
            Tong_Tien_Thue = 0;
            Tong_Tong_Tien = 0;
            if (List != null)
            {
                Tong_Tien_Tthue = List.Sum(x => x.Tien_Tthue);
                Tong_So_Hdon = List.Count;
                Tong_Tien_Thue = List.Sum(x => x.Tien_Thue);
                Tong_Tong_Tien = List.Sum(x => x.Tong_Tien);
            }
        }

        /// <summary>
        /// Downloads the invoice PDF from the link in Ghi_Chu into the given folder, using the
        /// current nick's browser profile. It parses the PDF text for the service period and buyer
        /// details, updates the row and its warning, and saves the row to the JSON cache. It
        /// returns the PDF path, and callers test that path with File.Exists before using it.
        /// </summary>
        private string DownloadPdfFromUrl(string pathSaveFile, Invoice item)
        {
            string fileTexTPrint = "";
            string userDataDir = BridetraLibrary.GetProfileNameFaceById(Id_Nick);

            // tạo thư mục nếu chưa có
            if (!Directory.Exists(pathSaveFile))
            {
                // A failed folder creation is ignored, and the download call then meets the
                // missing folder itself.
                try { Directory.CreateDirectory(pathSaveFile); } catch { }
            }

            // tải file PDF về
            BridetraFaceConnection.DownloadPdfInvoiceAdsAsync(
                item.Ghi_Chu,
                pathSaveFile,
                userDataDir
            ).GetAwaiter().GetResult();

            fileTexTPrint = BridetraLibrary.GetPdfFileNameExitst(pathSaveFile);
            item.PdfFileName = fileTexTPrint;

            // The returned path is built from the file name found in the folder after the
            // download, not from a name chosen here.
            fileTexTPrint = Path.Combine(pathSaveFile, fileTexTPrint);

            if (File.Exists(fileTexTPrint))
            {
                item.IsExistsPdf = true;
                var contentPdf = ExtraPdfInvoice.PdfToString(fileTexTPrint);
                BridetraLibrary.CreateLogFile(contentPdf);

                try
                {
                    // === Đọc thêm thời gian giao dịch từ nội dung PDF ===
                    string pdfText = contentPdf;

                    // Matches a period written as "Từ HH:MM d tháng M, yyyy đến HH:MM d tháng M,
                    // yyyy", ignoring case. Example: "Từ 00:00 1 tháng 3, 2024 đến 23:59 31 tháng
                    // 3, 2024" is stored whole in THHDVu. When there is no match, THHDVu keeps its
                    // old value.
                    string tkmRegex = @"Từ\s+\d{2}:\d{2}\s+\d{1,2}\s+tháng\s+\d{1,2},\s+\d{4}\s+đến\s+\d{2}:\d{2}\s+\d{1,2}\s+tháng\s+\d{1,2},\s+\d{4}";
                    Match tkmRegexMatchList = Regex.Match(
                        pdfText,
                        tkmRegex,
                        RegexOptions.IgnoreCase
                    );
                    string tkm = "";
                    if (tkmRegexMatchList.Success)
                    {
                        tkm = tkmRegexMatchList.Value.Trim();
                    }
                    if (!string.IsNullOrEmpty(tkm)) item.THHDVu = tkm;

                    //Xu ly thong tin nguoi mua
                    string Ten_Nmua = "", Dchi_Nmua = "", Mst_Nmua = "";

                    // The payment method picks the parser, because ad-credit PDFs and card-paid
                    // PDFs lay out the buyer block differently. A null Httt throws here and is
                    // swallowed by the catch below.
                    if (item.Httt.ToLower().Contains("tín dụng quảng cáo"))
                    {
                        (Ten_Nmua, Dchi_Nmua, Mst_Nmua) = ParseBuyerInfoLayout_TinDung(contentPdf);

                    }
                    else
                    {
                        (Ten_Nmua, Dchi_Nmua, Mst_Nmua) = ParseBuyerInfoLayout_Visa(contentPdf);
                    }

                    // Only fields the parser found overwrite the row, so values from the account
                    // lookup or the cache stay when parsing fails.
                    if (!string.IsNullOrEmpty(Ten_Nmua))
                    {
                        item.Ten_Nmua = Ten_Nmua;
                    }
                    if (!string.IsNullOrEmpty(Mst_Nmua))
                    {
                        item.Mst_Nmua = Mst_Nmua;
                    }
                    if (!string.IsNullOrEmpty(Dchi_Nmua))
                    {
                        item.Dchi_Nmua = Dchi_Nmua;
                    }
                    item.InfoInvoiceMua = string.Format("{0} \nĐịa chỉ: {1} \nMã số thuế: {2}"
                        , item.Ten_Nmua
                        , item.Dchi_Nmua
                        , item.Mst_Nmua);
                    // The warning is rebuilt from this parse alone. It is cleared when all three
                    // buyer fields were found, and otherwise lists each missing field on its own
                    // line.
                    item.IsWarning = false;
                    item.MsgWarning = "";
                    if (string.IsNullOrEmpty(Ten_Nmua) || string.IsNullOrEmpty(Mst_Nmua) || string.IsNullOrEmpty(Dchi_Nmua))
                    {
                        string s = "Cần kiểm tra lại thông tin hóa đơn";
                        item.IsWarning = true;
                        if (string.IsNullOrEmpty(Ten_Nmua))
                        {
                            s += "\nChưa kiểm tra được tên người mua";
                        }
                        if (string.IsNullOrEmpty(Mst_Nmua))
                        {
                            s += "\nChưa kiểm tra được MST người mua";
                        }
                        if (string.IsNullOrEmpty(Dchi_Nmua))
                        {
                            s += "\nChưa kiểm tra được địa chỉ người mua";
                        }
                        item.MsgWarning = s;
                    }
                }
                catch
                {
                }
                try
                {
                    string sJson = JsonConvert.SerializeObject(item, Newtonsoft.Json.Formatting.Indented);
                    InvoiceNTNNJsonModel.Instance.InsertUpdateData(item.So_Hoa_Don, item.Ngay_Hoa_Don, SelectedLoaiHd.Id, sJson);
                }
                catch
                {
                }

            }

            return fileTexTPrint;
        }

        /// <summary>
        /// Parses buyer details from the ad-credit PDF layout, where the seller and buyer columns
        /// are extracted side by side into the same lines. It returns three empty strings when a
        /// step fails.
        /// </summary>
        private (string Ten_Nmua, string Dchi_Nmua, string Mst_Nmua) ParseBuyerInfoLayout_TinDung(string contentPdf)
        {
            string Ten_Nmua = "";
            string Dchi_Nmua = "";
            string Mst_Nmua = "";

            try
            {
                // Loại bỏ dòng trống và trim khoảng trắng đầu/cuối để dễ xử lý
                var lines = contentPdf
                    .Split('\n')
                    .Select(x => x.Trim())
                    .Where(x => !string.IsNullOrEmpty(x))
                    .ToList();

                // ==========================
                // 1 Lấy mã số thuế người mua (Tax ID)
                // ==========================
                var taxIdMatches = Regex.Matches(contentPdf, @"Tax ID:\s*([0-9\-]+)");
                // The second "Tax ID:" match belongs to the buyer, and dashes are removed.
                // Example: "Tax ID: 0101-234-567" as the second match gives "0101234567". With
                // fewer than two matches, the tax code stays empty.
                if (taxIdMatches.Count >= 2)
                    Mst_Nmua = taxIdMatches[1].Groups[1].Value.Replace("-", "").Trim();

                // ==========================
                // 2 Lấy tên + địa chỉ người mua
                // ==========================
                // Tìm dòng chứa tên công ty người bán
                int idxCompanyBan = lines.FindIndex(x => x.Contains("Meta Platforms Ireland Limited"));

                if (idxCompanyBan >= 0)
                {
                    // Dòng chứa tên công ty người mua
                    string companyBuyerLine = lines[idxCompanyBan];

                    // Phần sau chữ Limited là tên công ty mua
                    int limitedIndex = companyBuyerLine.IndexOf("Limited");
                    // The 7 skips the word "Limited". Example: "…Limited ABC Trading Co" gives
                    // "ABC Trading Co". When nothing follows the word, the name stays empty.
                    if (limitedIndex >= 0 && companyBuyerLine.Length > limitedIndex + 7)
                        Ten_Nmua = companyBuyerLine.Substring(limitedIndex + 7).Trim();

                    // Lấy địa chỉ: các dòng kế tiếp sau dòng tên công ty
                    List<string> addrLines = new List<string>();
                    // Address lines are collected until the first line containing "Tax ID". Lines
                    // with the seller name, the tax-registration phrase or the PDF generator
                    // footer are left out.
                    for (int i = idxCompanyBan + 1; i < lines.Count; i++)
                    {
                        // Nếu gặp dòng Tax ID thì dừng
                        if (lines[i].Contains("Tax ID"))
                            break;

                        // Nếu gặp dòng tên công ty người bán thì bỏ qua
                        if (!lines[i].Contains("Meta Platforms Ireland Limited") &&
                            !lines[i].Contains("đăng ký thuế") && !lines[i].Contains("Powered by TCPDF"))
                            addrLines.Add(lines[i]);
                    }

                    // Ghép thành địa chỉ
                    Dchi_Nmua = string.Join(" ", addrLines);
                    // The seller's own address parts share these lines, so each part is replaced
                    // by a comma, " ," is tightened to ",", and "Phường," loses its comma again. A
                    // leading ", " is then removed and runs of whitespace are collapsed.
                    Dchi_Nmua = Dchi_Nmua
                        .Replace("Merrion Road", ",")
                        .Replace("Dublin 4", ",")
                        .Replace("D04 X2K5", ",")
                        .Replace("Ireland", ",")
                        .Replace(" ,", ",")
                        .Replace("Phường,", "Phường").ToString();
                    if (Dchi_Nmua.StartsWith(", "))
                    {
                        Dchi_Nmua = Dchi_Nmua.Substring(2).ToString().Trim();
                    }
                    // Loại khoảng trắng thừa
                    Dchi_Nmua = Regex.Replace(Dchi_Nmua, @"\s+", " ").Trim();
                }
            }
            catch
            {
                // Bỏ qua nếu có lỗi parsing để không làm dừng chương trình
            }

            return (Ten_Nmua, Dchi_Nmua, Mst_Nmua);
        }

        /// <summary>
        /// Parses buyer details from the card-payment PDF layout, where the buyer name sits on the
        /// line just before the seller name, and the address lies between the seller name and the
        /// seller-country tax label. It returns three empty strings when a step fails.
        /// </summary>
        private (string Ten_Nmua, string Dchi_Nmua, string Mst_Nmua) ParseBuyerInfoLayout_Visa(string contentPdf)
        {
            string Ten_Nmua = "";
            string Dchi_Nmua = "";
            string Mst_Nmua = "";

            try
            {
                // Loại bỏ dòng trống và trim khoảng trắng đầu/cuối
                var lines = contentPdf
                    .Split('\n')
                    .Select(x => x.Trim())
                    .Where(x => !string.IsNullOrEmpty(x))
                    .ToList();

                // ==========================
                // 1 Lấy tên công ty người mua
                // => Là dòng ngay trước dòng chứa "Meta Platforms Ireland Limited"
                // ==========================
                int idxCompanyBuyer = lines.FindIndex(x => x.Contains("Meta Platforms Ireland Limited"));
                // An index of 0 means the seller name is on the first line, so no name line comes
                // before it and the name stays empty.
                if (idxCompanyBuyer > 0)
                    Ten_Nmua = lines[idxCompanyBuyer - 1];

                // ==========================
                // 2 Lấy mã số thuế người mua
                // => Sau "Ireland Tax ID:"
                // ==========================
                Match taxMatch = Regex.Match(contentPdf, @"Ireland Tax ID:\s*([0-9\-]+)");
                // Only the first tax label match is used, and its dashes are removed.
                if (taxMatch.Success)
                {
                    Mst_Nmua = taxMatch.Groups[1].Value;
                    Mst_Nmua = Mst_Nmua.Replace("-", "");
                }

                // ==========================
                // 3 Lấy địa chỉ người mua
                // => Nằm giữa 2 dòng:
                //    "Meta Platforms Ireland Limited" và "Ireland Tax ID"
                // ==========================
                Match addrMatch = Regex.Match(
                    contentPdf,
                    @"Meta Platforms Ireland Limited\s*(.*?)\s*Ireland Tax ID",
                    RegexOptions.Singleline
                );

                if (addrMatch.Success)
                {
                    Dchi_Nmua = Regex.Replace(addrMatch.Groups[1].Value, @"\s+", " ").Trim();
                    // Same cleanup of the seller's address parts as in the ad-credit parser, but
                    // without removing a leading ", ".
                    Dchi_Nmua = Dchi_Nmua
                        .Replace("Merrion Road", ",")
                        .Replace("Dublin 4", ",")
                        .Replace("D04 X2K5", ",")
                        .Replace("Ireland", ",")
                        .Replace(" ,", ",")
                        .Replace("Phường,", "Phường").ToString();
                }
            }
            catch
            {
                // Bỏ qua lỗi parsing
            }

            return (Ten_Nmua, Dchi_Nmua, Mst_Nmua);
        }

        /// <summary>
        /// Starts a download of the chosen type for the selected rows. With one or no row selected,
        /// the selection is reset to the current row only. A folder is asked for only when more
        /// than one row is selected. A single file is saved later through a save dialog in the
        /// completion handler.
        /// </summary>
        private void DownloadFile(string extensionFile)
        {
            if (List.Where(x => x.IsSelected).ToList().Count <= 1)
            {
                List.Where(S => S.IsSelected).Select(S =>
                {
                    S.IsSelected = false;
                    return S;
                }).ToList();

                List.Where(S => S.Id_Email == SelectedItem.Id_Email).Select(S =>
                {
                    S.IsSelected = true;
                    return S;
                }).ToList();
            }

            NumberFileDownload = 0;
            TotalFileDownload = List.Where(x => x.IsSelected).ToList().Count;
            try
            {
                // On a "continue downloading" retry the folder is still set, so the dialog is
                // skipped. Cancelling the dialog clears the check-all box and returns before the
                // busy state is set.
                if (string.IsNullOrEmpty(folderDefaultSave))
                {
                    if (List.Where(x => x.IsSelected).ToList().Count > 1)
                    {
                        System.Windows.Forms.FolderBrowserDialog FBD = new System.Windows.Forms.FolderBrowserDialog();
                        FBD.ShowNewFolderButton = true;
                        FBD.Description = "Chon thu muc luu file tai ve";
                        FBD.SelectedPath = BridetraLibrary.ReadValueFromXmlFile("SelectedPath");
                        if (FBD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            folderDefaultSave = FBD.SelectedPath;
                            BridetraLibrary.SaveValueToXmlFile("SelectedPath", folderDefaultSave);
                        }
                        else
                        {
                            folderDefaultSave = "";
                            UcMain.chkCheckAll.IsChecked = false;
                        }
                        if (string.IsNullOrEmpty(folderDefaultSave)) return;
                    }
                }
            }
            catch { }


            SetStatus(true);
            ProcessDetail = string.Format("Đang tải hóa đơn dạng {0}...", extensionFile);
            Worker = new BackgroundWorker();
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            Worker.DoWork += Worker_SaveFile_DoWork;
            Worker.ProgressChanged += Worker_SaveFile_ProgressChanged;
            Worker.RunWorkerCompleted += Worker_SaveFile_RunWorkerCompleted;
            // The initial MyFileDownload carries only the type and folder. The worker replaces it
            // with one per finished file.
            Worker.RunWorkerAsync(new MyFileDownload(extensionFile, folderDefaultSave, null));
        }

        /// <summary>
        /// For each selected row, it finds or creates the file in the row's temp folder. XML is
        /// generated when missing, and a PDF is downloaded when missing and a link exists. Each
        /// file that exists afterward is reported with its row. The last reported item, or the
        /// initial argument when none was reported, becomes the result.
        /// </summary>
        private void Worker_SaveFile_DoWork(object sender, DoWorkEventArgs e)
        {
            ProcessDetail = "Bắt đầu tải hóa đơn...";

            MyFileDownload myFileDownload = e.Argument as MyFileDownload;
            int dem = 0;
            // The loop enumerates List while ProgressChanged clears IsSelected on rows on the UI
            // thread. The Where filter is evaluated lazily, so the rows it yields depend on that
            // timing.
            foreach (var item in List.Where(x => x.IsSelected))
            {
                dem++;
                string fileNamePdfTemp = "";

                string subfolderTemp = Environment.CurrentDirectory + "\\temp";
                subfolderTemp = BridetraHttpToThue.GenarateFolderFileTemp(item, subfolderTemp);

                if (myFileDownload.Extention.ToLower().Equals(".xml"))
                {
                    fileNamePdfTemp = subfolderTemp + "\\invoice.xml";
                }
                else
                {
                    fileNamePdfTemp = BridetraLibrary.GetPdfFileNameExitst(subfolderTemp);
                    fileNamePdfTemp = Path.Combine(subfolderTemp, fileNamePdfTemp);
                }

                if (!File.Exists(fileNamePdfTemp) && myFileDownload.Extention.ToLower().Equals(".xml"))
                {
                    ProcessDetail = string.Format("Đang tải File ({3}): {0} ({1}/{2})", fileNamePdfTemp, dem, TotalFileDownload, ".xml");
                    this.CreateXmlFile(item);
                }
                else if (!File.Exists(fileNamePdfTemp) && myFileDownload.Extention.ToLower().Equals(".pdf") && (!string.IsNullOrEmpty(item.Ghi_Chu)))
                {
                    ProcessDetail = string.Format("Đang tải File ({3}): {0} ({1}/{2})", fileNamePdfTemp, dem, TotalFileDownload, ".pdf");
                    fileNamePdfTemp = DownloadPdfFromUrl(subfolderTemp, item);
                }

                if (File.Exists(fileNamePdfTemp))
                {
                    MyFileDownload mynew = new MyFileDownload(myFileDownload.Extention, myFileDownload.FolderDefaultSave, myFileDownload.Email);
                    mynew.Invoice = item;
                    mynew.FolderSource = Path.GetDirectoryName(fileNamePdfTemp);
                    mynew.FileNameDownload = fileNamePdfTemp;
                    myFileDownload = mynew;

                    NumberFileDownload++;

                    BackgroundWorker worker = sender as BackgroundWorker;
                    worker.ReportProgress(dem, mynew);
                }

            }
            e.Result = myFileDownload;
        }

        /// <summary>
        /// Copies a finished file into the chosen folder under the name from GeneralFileNameXml
        /// plus the extension, overwriting any file already there, then clears the row's selection.
        /// After the run, the rows still selected are the ones that failed.
        /// </summary>
        private void Worker_SaveFile_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            MyFileDownload mynew = e.UserState as MyFileDownload;

            ProcessDetail = string.Format("Đã tải xong File: {0} ({1}/{2})", Path.GetFileName(mynew.FolderSource), e.ProgressPercentage, TotalFileDownload);

            try
            {
                if (File.Exists(mynew.FileNameDownload) && !string.IsNullOrEmpty(mynew.FolderDefaultSave))
                {
                    string newFileName = BridetraHttpToThue.GeneralFileNameXml(mynew.Invoice);
                    newFileName = string.Format(@"{0}\{1}{2}", mynew.FolderDefaultSave, newFileName, mynew.Extention);
                    if (!string.IsNullOrEmpty(newFileName) && Directory.Exists(Path.GetDirectoryName(newFileName)))
                    {
                        System.IO.File.Copy(mynew.FileNameDownload, newFileName, true);
                    }
                }
                List.Where(S => S.Id_Email == mynew.Invoice.Id_Email).Select(S =>
                {
                    S.IsSelected = false;
                    return S;
                }).ToList();
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile("Có lỗi trong quá trình tải File!\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Ends a download run. A worker error resets the state and stops. A multi-file run with
        /// rows still selected offers a retry with the same type and folder. A single file is
        /// offered through a save dialog. Several files offer to open their folder. The check-all
        /// box and folder are reset at the end.
        /// </summary>
        private void Worker_SaveFile_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ProcessDetail = "Hoàn tất tải hóa đơn";

            if (e.Error != null)
            {
                BridetraLibrary.CreateLogFile("Có lỗi trong quá trình tải File!\n" + e.Error.ToString());
                MessageBox.Show("Không thể tải được File!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                SetStatus(false);
                UcMain.chkCheckAll.IsChecked = false;
                this.folderDefaultSave = "";
                return;
            }

            MyFileDownload myDownload = (MyFileDownload)e.Result;

            int count = List.Where(x => x.IsSelected).ToList().Count;
            // Example: 5 rows requested and 3 files made, so 2 rows stay selected and the user is
            // asked. Yes calls DownloadFile again, which keeps the folder and processes only those
            // 2 rows. A single-row run never reaches this prompt.
            if (count > 0 && TotalFileDownload > 1 && TotalFileDownload != NumberFileDownload)
            {
                if (MessageBox.Show(string.Format("Vẫn còn chưa tải được {0} hóa đơn, bạn có muốn tải tiếp không?", count), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    DownloadFile(myDownload.Extention);
                    return;
                }
            }

            if (NumberFileDownload == 0)
            {
                MessageBox.Show("Không thể tải được File!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                if (TotalFileDownload == 1)
                {
                    if (MessageBox.Show("Tải File thành công bạn có muốn lưu về máy không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        try
                        {
                            System.Windows.Forms.SaveFileDialog oSaveFile = new System.Windows.Forms.SaveFileDialog();
                            if (myDownload.Extention.ToLower().Equals(".xml"))
                            {
                                oSaveFile.Filter = "Xml File|*.Xml";
                                oSaveFile.FileName = BridetraHttpToThue.GeneralFileNameXml(myDownload.Invoice);
                            }
                            else
                            {
                                oSaveFile.Filter = "Pdf File|*.Pdf";
                                oSaveFile.FileName = Path.GetFileName(myDownload.FileNameDownload);
                            }
                            oSaveFile.Title = string.Format("Lưu file hóa đơn {0}", myDownload.Extention);
                            string filename = "";
                            if (oSaveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                filename = oSaveFile.FileName;
                            }
                            if (!string.IsNullOrEmpty(filename) && Directory.Exists(Path.GetDirectoryName(filename)))
                            {
                                File.Copy(myDownload.FileNameDownload, filename, true);
                                bool IsExistsPdf = false;
                                // Saving a single PDF also marks every row with that transaction
                                // id as having a PDF.
                                if (myDownload.Extention.ToLower().Contains(".pdf"))
                                {
                                    IsExistsPdf = true;
                                    List.Where(S => S.Id_Email == myDownload.Invoice.Id_Email).Select(S =>
                                    {
                                        S.IsExistsPdf = IsExistsPdf;
                                        return S;
                                    }).ToList();
                                }
                                BridetraLibrary.OpenFolder(Path.GetDirectoryName(filename));
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                else
                {
                    if (MessageBox.Show(string.Format("Tải được {0} file / {1} dòng đã chọn! Bạn có muốn mở thư mục chứa những File này không?", NumberFileDownload, TotalFileDownload), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        BridetraLibrary.OpenFolder(myDownload.FolderDefaultSave);
                    }
                }
            }

            SetStatus(false);
            UcMain.chkCheckAll.IsChecked = false;
            this.folderDefaultSave = "";
        }

        /// <summary>
        /// Target path of the Excel export. It survives a retry so the save dialog is not shown
        /// again, and it is cleared when the user opens the saved file or by ExportCommand before a
        /// new export.
        /// </summary>
        private string sFullPathFileName = "";
        /// <summary>
        /// Exports every row in List to a workbook. Rows without a cached PDF first have their PDF
        /// downloaded on a background thread so buyer details can be parsed. If some stay without a
        /// PDF, the user may retry, and the retry rebuilds the workbook from scratch. Otherwise the
        /// workbook is saved to the chosen path.
        /// </summary>
        private void ExportExcel()
        {
            if (string.IsNullOrEmpty(sFullPathFileName))
            {
                System.Windows.Forms.SaveFileDialog oSaveFile = new System.Windows.Forms.SaveFileDialog();
                oSaveFile.Filter = "Xlsx File|*.xlsx|Xls File|*.xls";
                oSaveFile.Title = "Chon duong dan luu File";
                // The default name includes the current time with "/", spaces and ":" removed. The
                // exact text depends on the current culture's date format.
                oSaveFile.FileName = string.Format("bangkedau{0}_{1}",
                    "vao",
                    DateTime.Now.ToString().Replace("/", "").Replace(" ", "").Replace(":", ""));
                if (oSaveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    sFullPathFileName = oSaveFile.FileName;
                }
            }
            if (string.IsNullOrEmpty(sFullPathFileName))
            {
                return;
            }

            ProcessDetail = "Đang kết xuất dữ liệu ra Excel...";
            this.SetStatus(true);
            int nTotal = 0;
            string sThoiGian = "";
            // The chosen time option's caption is passed to the workbook builder. Without a range
            // it stays empty.
            if (Loai_Thoi_Gian != 0)
            {
                sThoiGian = SelectedThoiGian.Ten_Loai;
            }
            new Thread(new ThreadStart(delegate
            {
                if (List.Where(x => !x.IsExistsPdf).ToList().Count > 0)
                {
                    int dem = 0;
                    var listExport = List.Where(x => !x.IsExistsPdf).ToList();
                    nTotal = listExport.Count;
                    foreach (Invoice item in listExport)
                    {
                        dem++;
                        string subFolderTemp = Environment.CurrentDirectory + "\\temp";
                        subFolderTemp = BridetraHttpToThue.GenarateFolderFileTemp(item, subFolderTemp);
                        string fileNamePdfTemp = BridetraLibrary.GetPdfFileNameExitst(subFolderTemp);
                        fileNamePdfTemp = Path.Combine(subFolderTemp, fileNamePdfTemp);
                        if (!File.Exists(fileNamePdfTemp) && !string.IsNullOrEmpty(item.Ghi_Chu))
                        {
                            ProcessDetail = string.Format("Đang lấy chi tiết hóa đơn kết xuất ({0}), còn lại {1} hóa đơn...", fileNamePdfTemp, nTotal);
                            try
                            {
                                fileNamePdfTemp = DownloadPdfFromUrl(subFolderTemp, item);
                            }
                            catch (Exception ex)
                            {
                                BridetraLibrary.CreateLogFile(ex.ToString());
                            }
                        }
                        if (File.Exists(fileNamePdfTemp))
                        {
                            // nTotal starts at the number of rows without a PDF and drops by one
                            // for each row whose PDF now exists. What remains is the number of
                            // rows reported as still missing details.
                            nTotal--;
                            List.Where(S => S.Id_Email == item.Id_Email).Select(S =>
                            {
                                S.IsExistsPdf = true;
                                S.IsSelected = false;
                                return S;
                            }).ToList();
                        }
                    }
                }

                // The workbook always covers all rows of List, not only the selected ones, and is
                // built before the user decides on a retry.
                XLWorkbook workbook = BridetraHttpToThue.GetWorkbookExport_NTNN(List, sThoiGian);
                UcMain.Dispatcher.Invoke(new System.Action(() =>
                {
                    try
                    {
                        if (nTotal > 0)
                        {
                            if (MessageBox.Show(string.Format("Vẫn còn {0} hóa đơn chưa lấy được thông tin chi tiết, bạn có muốn tải lại các hóa đơn này không?", nTotal), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                ExportExcel();
                                return;
                            }
                        }
                        workbook.SaveAs(sFullPathFileName);
                    }
                    catch
                    {
                        MessageBox.Show("Không thể lưu được File Excel!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        SetStatus(false);
                        return;
                    }
                    SetStatus(false);
                    if (MessageBox.Show("Đã lưu xong File kết xuất, bạn có muốn mở luôn không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        FileInfo f = new FileInfo(sFullPathFileName);
                        if (f.Exists)
                        {
                            Process.Start(new ProcessStartInfo(sFullPathFileName) { UseShellExecute = true });
                        }
                        sFullPathFileName = "";
                    }
                }));
            }))
            { IsBackground = true }.Start();
        }


        private void Worker_DownOneFileXml_DoWork(object sender, DoWorkEventArgs e)
        {
            ProcessDetail = "Bắt đầu tải hóa đơn...";

            int result = 0; //Không xóa
            if (SelectedItem.Nguon_Hoa_Don == 2)
            {
                result = 2; //Lỗi không xóa hết được
                if (InvoiceServerModel.Instance.DeleteModel(PublicVariable.PubAccountCurrent.IsProMax, SelectedItem.Id_Email))
                {
                    result = 1; //Đã xóa xong
                    (sender as BackgroundWorker).ReportProgress(0, (object)SelectedItem);
                }
            }
            e.Result = result;
        }

        private void Worker_DownOneFileXml_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            int result = (int)e.Result;
            ProcessDetail = "Hoàn tất xóa hóa đơn!";
            if (result == 0)
            {
                MessageBox.Show("Bạn chỉ có thể xóa hóa đơn mà mình tự thêm!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (result == 2)
            {
                MessageBox.Show("Quá trình xóa bị lỗi!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            SetStatus(false);
            TinhTongTien();
        }

        /// <summary>
        /// Opens the modal check-invoice window for the current row. It requires a row with an
        /// invoice number, and subscribes to the window's accept events so that confirming a buyer
        /// name or address updates every matching row.
        /// </summary>
        private void ShowWarning()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Bạn cần chọn hóa đơn!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (string.IsNullOrEmpty(SelectedItem.So_Hoa_Don))
            {
                MessageBox.Show("Bạn cần chọn hóa đơn!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            ViewCheckInvoiceWindow windowCheckInvoice = new ViewCheckInvoiceWindow(SelectedItem);
            (windowCheckInvoice.Viewmodel as ViewCheckInvoiceViewModel).AcceptNameEvent += UcInvoiceViewModel_AcceptNameEvent;
            (windowCheckInvoice.Viewmodel as ViewCheckInvoiceViewModel).AcceptAddressEvent += UcInvoiceViewModel_AcceptAddressEvent;
            windowCheckInvoice.Owner = BridetraLibrary.GetWindowParent(UcMain);
            windowCheckInvoice.ShowInTaskbar = false;
            windowCheckInvoice.ShowDialog();
        }

        /// <summary>
        /// Opens the current row's PDF at once when a cached one exists. Otherwise it generates the
        /// XML on a background thread, which can fetch invoice details, and opens it on the UI
        /// thread. The isPrint and printName arguments go to the XML viewer.
        /// </summary>
        private void OpenFile(Invoice _ItemCurr, bool isPrint = false, string printName = "")
        {
            this.SetStatus(true);

            ProcessDetail = "Đang mở File .Pdf hóa đơn...";

            string fileNameTemp = Environment.CurrentDirectory + "\\temp";
            // The folder here comes from GeneralFileNameXml, the same name CreateXmlFile uses for
            // the folder it writes into.
            fileNameTemp = Path.Combine(fileNameTemp, BridetraHttpToThue.GeneralFileNameXml(_ItemCurr));
            string subFolderTemp = fileNameTemp;

            string fileNamePdfTemp = BridetraLibrary.GetPdfFileNameExitst(subFolderTemp);
            if (!string.IsNullOrEmpty(fileNamePdfTemp))
            {
                fileNamePdfTemp = Path.Combine(subFolderTemp, fileNamePdfTemp);
            }

            if (File.Exists(fileNamePdfTemp))
            {
                BridetraLibrary.OpenMyFilePdf(fileNamePdfTemp);
                this.SetStatus(false);
                ProcessDetail = "";
                return;
            }

            ProcessDetail = "Đang mở File .Xml hóa đơn...";
            string fileNameXml = string.Format(@"{0}\invoice.xml", subFolderTemp);

            new Thread(new ThreadStart(delegate
            {
                CreateXmlFile(_ItemCurr);

                UcMain.Dispatcher.Invoke(new System.Action(() =>
                {
                    try
                    {
                        BridetraHttpToThue.OpenXmlFile(fileNameXml, "", isPrint, printName, _ItemCurr);
                    }
                    catch (Exception e1)
                    {
                        BridetraLibrary.CreateLogFile(e1.ToString());
                    }

                    this.SetStatus(false);
                    ProcessDetail = "";
                }));

            }))
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Fetches invoice details with the current nick's profile, caches the row as JSON, and
        /// writes a one-line invoice XML to invoice.xml in the row's temp folder. A file that
        /// exists is reused only when the row already has a service description, so rows without
        /// one are fetched and regenerated on every call.
        /// </summary>
        private void CreateXmlFile(Invoice _ItemCurr)
        {
            string folderXml = Environment.CurrentDirectory + "\\temp";
            string folder = BridetraHttpToThue.GeneralFileNameXml(_ItemCurr);
            string fileNameNew = string.Format(@"{0}\{1}\invoice.xml", folderXml, folder);
            if (System.IO.File.Exists(fileNameNew) && !string.IsNullOrEmpty(_ItemCurr.THHDVu))
            {
                return;
            }

            string userDataDir = BridetraLibrary.GetProfileNameFaceById(Id_Nick);
            // The detail fetch runs synchronously on the calling thread, which is a background
            // thread in every caller here.
            BridetraFaceConnection.GetDetailInvoiceAdsAsync(_ItemCurr, userDataDir, "").GetAwaiter().GetResult();

            int Thue_Suat = 0;
            // The amount in words is built from the total rounded to whole units. Example:
            // 1,234,567.5 rounds to the even value 1,234,568 under the default rounding.
            string Tong_So_Tien_Bang_Chu = TienChu.DocTienBangChu(Convert.ToInt64(Math.Round(_ItemCurr.Tong_Tien, 0)), " đồng");
            string sTHHDVu = _ItemCurr.THHDVu;
            string Tuy_Chon = "-1";
            string DVTinh = "";
            string SLuong = "";
            decimal DGia = 0;
            // With a service description the single line becomes a one-unit item priced at the
            // total, and the row itself gets that unit and quantity. Without one, the line option
            // is "-1" and the unit, quantity and price are left empty.
            if (!string.IsNullOrEmpty(sTHHDVu))
            {
                Tuy_Chon = "1";
                DVTinh = "Lần";
                SLuong = "1";
                _ItemCurr.DVTinh = DVTinh;
                _ItemCurr.SLuong = 1;
                DGia = _ItemCurr.Tong_Tien;
            }
            try
            {
                string sJson = JsonConvert.SerializeObject(_ItemCurr, Newtonsoft.Json.Formatting.Indented);
                InvoiceNTNNJsonModel.Instance.InsertUpdateData(_ItemCurr.So_Hoa_Don, _ItemCurr.Ngay_Hoa_Don, SelectedLoaiHd.Id, sJson);
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }

            try
            {
                // The rate is 0 and the tax amounts are 0 in every place, and the total appears as
                // line amount, pre-tax total and grand total. Placeholders {19} to {27} come after
                // {18} in the argument list. Only the buyer fields and the description pass
                // through SecurityElement.Escape.
                string contentXml = string.Format(
                            @"<?xml-stylesheet type='text/xsl' href='NTNN_FACE' ?><HDon><DLHDon><TTChung><PBan>2.0.0</PBan><THDon>Hóa đơn GTGT</THDon><KHMSHDon>{0}</KHMSHDon><KHHDon>{1}</KHHDon><SHDon>{2}</SHDon><NLap>{3}</NLap><DVTTe>{19}</DVTTe><TGia>{20}</TGia><HTTToan></HTTToan></TTChung><NDHDon><NBan><Ten>{4}</Ten><MST>{5}</MST><DChi>{21}</DChi><SDThoai></SDThoai></NBan><NMua><Ten>{6}</Ten><MST>{7}</MST><DChi>{22}</DChi><DCTDTu></DCTDTu></NMua><DSHHDVu><HHDVu><TChat>{23}</TChat><STT>1</STT><THHDVu>{24}</THHDVu><DVTinh>{25}</DVTinh><SLuong>{26}</SLuong><DGia>{27}</DGia><TLCKhau>0</TLCKhau><STCKhau>0</STCKhau><TSuat>{8}%</TSuat><ThTien>{9}</ThTien><TTKhac><TTin><TTruong>Amount</TTruong><KDLieu>numeric</KDLieu><DLieu>{10}</DLieu></TTin><TTin><TTruong>VATAmount</TTruong><KDLieu>numeric</KDLieu><DLieu>{11}</DLieu></TTin></TTKhac></HHDVu></DSHHDVu><TToan><THTTLTSuat><LTSuat><TSuat>{12}%</TSuat><TThue>{13}</TThue><ThTien>{14}</ThTien></LTSuat></THTTLTSuat><TgTCThue>{15}</TgTCThue><TgTThue>{16}</TgTThue><TgTTTBSo>{17}</TgTTTBSo><TgTTTBChu>{18}</TgTTTBChu></TToan></NDHDon></DLHDon><MCCQT></MCCQT><Fkey></Fkey></HDon>",
                            _ItemCurr.Mau_So,
                            _ItemCurr.So_Seri,
                            _ItemCurr.So_Hoa_Don,
                            _ItemCurr.Ngay_Hoa_Don.ToString("yyyy-MM-dd"),
                            _ItemCurr.Ten_Nban,
                            _ItemCurr.Mst_Nban,
                            System.Security.SecurityElement.Escape(_ItemCurr.Ten_Nmua),
                            System.Security.SecurityElement.Escape(_ItemCurr.Mst_Nmua),
                            Thue_Suat,
                            _ItemCurr.Tong_Tien,
                            _ItemCurr.Tong_Tien,
                            _ItemCurr.Tong_Tien,
                            Thue_Suat,
                            0,
                            _ItemCurr.Tong_Tien,
                            _ItemCurr.Tong_Tien,
                            0,
                            _ItemCurr.Tong_Tien,
                            Tong_So_Tien_Bang_Chu,
                            _ItemCurr.Ma_Tte,
                            _ItemCurr.Ty_Gia,
                            _ItemCurr.Dchi_Nban,
                            System.Security.SecurityElement.Escape(_ItemCurr.Dchi_Nmua),
                            Tuy_Chon,
                            System.Security.SecurityElement.Escape(_ItemCurr.THHDVu),
                            DVTinh,
                            SLuong,
                            DGia
                            );

                if (!Directory.Exists(string.Format(@"{0}\{1}", folderXml, folder)))
                {
                    Directory.CreateDirectory(string.Format(@"{0}\{1}", folderXml, folder));
                }
                // The old file is deleted first, and a failed delete is ignored. The writer then
                // overwrites with append set to false anyway, using UTF-8.
                try
                {
                    File.Delete(fileNameNew);
                }
                catch
                {
                }

                using (StreamWriter outputFile = new StreamWriter(fileNameNew, false, Encoding.UTF8))
                {
                    outputFile.Write(contentXml);
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
        }

        /// <summary>
        /// Files found by the print worker. They are collected in ProgressChanged and printed one
        /// by one in the completion handler, on the UI thread.
        /// </summary>
        private List<string> ListFileXmlPrint = new List<string>();
        /// <summary>
        /// Starts a print or PDF-export run. The options are packed into a string dictionary for
        /// the worker, with "1" meaning true. More than three rows need a paid version. With no
        /// selection, the current row is selected. Cancelling the printer dialog starts nothing,
        /// but that fallback selection remains.
        /// </summary>
        private void PrintInvoice(string sTypePrint, bool isPrint, bool isExportPdf, string sFolderExportPdf = "")
        {
            string PrintMess1 = isPrint ? "1" : "";
            string PrintMess2 = isExportPdf ? "1" : "";

            int count = List.Where(x => x.IsSelected).ToList().Count;
            if (count > 3)
            {
                if (PubVersionCurrent == BridetraEnumVersion.Free)
                {
                    DrareTiaLib.ThongBaoGoiStarter(UcMain, "", "");
                    TotalFileDownload = 0;
                    return;
                }
            }
            if (List.Where(x => x.IsSelected).ToList().Count == 0)
            {
                List.Where(S => S.Id_Email == SelectedItem.Id_Email).Select(S =>
                {
                    S.IsSelected = true;
                    return S;
                }).ToList();
            }

            string PrinterNameDeFault = "";
            PrintDialog printDialog = new PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                PrinterNameDeFault = printDialog.PrintQueue.Name;
                Dictionary<string, string> dicParams = new Dictionary<string, string>()
                {
                    {"PrinterName",PrinterNameDeFault },
                    {"TypePrint",sTypePrint },
                    {"IsPrint",PrintMess1 },
                    {"IsExportPdf",PrintMess2 },
                    {"FolderExportPdf",sFolderExportPdf}
                };
                SetStatus(true);
                ProcessDetail = "Đang xử lý in dữ liệu...";
                WorkerPrint = new BackgroundWorker();
                WorkerPrint.WorkerReportsProgress = true;
                WorkerPrint.WorkerSupportsCancellation = true;
                WorkerPrint.DoWork += WorkerPrint_DoWork;
                WorkerPrint.ProgressChanged += WorkerPrint_ProgressChanged;
                WorkerPrint.RunWorkerCompleted += WorkerPrint_RunWorkerCompleted;
                WorkerPrint.RunWorkerAsync(dicParams);
            }
        }

        /// <summary>
        /// Resolves a printable file for each selected row, in this order: the stored PdfFileName
        /// if that file exists, then a PDF found in the temp folder, then a download when the type
        /// is ".pdf". An XML file is used instead when no PDF was found, or when the type is ".xml"
        /// or empty, and it is generated if missing. Each row whose file exists is reported with
        /// its path in ThongTu.
        /// </summary>
        private void WorkerPrint_DoWork(object sender, DoWorkEventArgs e)
        {
            ListFileXmlPrint = new List<string>();
            TotalFilePrint = 0;
            Dictionary<string, string> dicParams = (Dictionary<string, string>)e.Argument;
            string PrinterName = dicParams["PrinterName"];
            string TypePrint = dicParams["TypePrint"];
            bool IsPrint = "1".Equals(dicParams["IsPrint"]) ? true : false;
            bool IsExportPdf = "1".Equals(dicParams["IsExportPdf"]) ? true : false;
            string FolderExportPdf = dicParams["FolderExportPdf"];

            int dem = 0;
            foreach (var item in List.Where(x => x.IsSelected))
            {
                dem++;
                ProcessDetail = "Bắt đầu tải hóa đơn (" + TypePrint + ") số: " + item.So_Hoa_Don + " - " + BridetraLibrary.DateTimeToShortString(item.Ngay_Hoa_Don);

                string subFolderTemp = Environment.CurrentDirectory + "\\temp";
                subFolderTemp = BridetraHttpToThue.GenarateFolderFileTemp(item, subFolderTemp);

                string fileNamePdfTemp = "";
                if (!string.IsNullOrEmpty(item.PdfFileName))
                {
                    fileNamePdfTemp = string.Format("{0}\\{1}", subFolderTemp, item.PdfFileName);
                    if (!File.Exists(fileNamePdfTemp))
                    {
                        fileNamePdfTemp = "";
                    }
                }

                if (string.IsNullOrEmpty(fileNamePdfTemp))
                {
                    fileNamePdfTemp = BridetraLibrary.GetPdfFileNameExitst(subFolderTemp);
                }

                if (TypePrint.Contains(".pdf") && string.IsNullOrEmpty(fileNamePdfTemp))
                {
                    fileNamePdfTemp = DownloadPdfFromUrl(subFolderTemp, item);
                }

                // Example: type "" with a cached PDF still prints the XML, while type ".pdf" with
                // no PDF and no working download falls back to XML.
                if (string.IsNullOrEmpty(fileNamePdfTemp) || TypePrint.Contains(".xml") || string.IsNullOrEmpty(TypePrint))
                {
                    fileNamePdfTemp = string.Format("{0}\\invoice.xml", subFolderTemp);
                    if (!File.Exists(fileNamePdfTemp))
                    {
                        this.CreateXmlFile(item);
                        if (!File.Exists(fileNamePdfTemp))
                        {
                            fileNamePdfTemp = "";
                        }
                    }
                }

                BridetraLibrary.CreateLogFile("XML PATH CHECK: " + fileNamePdfTemp + "\nFILE EXISTS: " + File.Exists(fileNamePdfTemp).ToString());
                if (!string.IsNullOrEmpty(fileNamePdfTemp) && File.Exists(fileNamePdfTemp))
                {
                    if (fileNamePdfTemp.ToLower().Contains(".pdf"))
                    {
                        item.PdfFileName = Path.GetFileName(fileNamePdfTemp);
                    }
                    else
                    {
                        item.XmlFileName = Path.GetFileName(fileNamePdfTemp);
                    }

                    item.ThongTu = fileNamePdfTemp;
                    BackgroundWorker worker = sender as BackgroundWorker;
                    worker.ReportProgress(dem, item);
                }
            }
            // The count of scanned rows is added to the result, so the completion handler can
            // report how many rows were not printed.
            dicParams.Add("nTotalRecord", dem.ToString());
            e.Result = dicParams;
        }

        /// <summary>
        /// Counts and queues each reported file that still exists, then clears the row's selection
        /// so a later run skips it.
        /// </summary>
        private void WorkerPrint_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Invoice item = e.UserState as Invoice;

            string fileNamePdfTemp = item.ThongTu;
            if (File.Exists(fileNamePdfTemp))
            {
                TotalFilePrint++;

                ListFileXmlPrint.Add(fileNamePdfTemp);
                List.Where(S => S.Id_Email == item.Id_Email).Select(S =>
                {
                    S.IsSelected = false;
                    return S;
                }).ToList();
            }
        }

        /// <summary>
        /// Prints or renders every queued file on the UI thread. XML goes through the viewer with
        /// the print and export flags, and PDFs go to the external printer program. Each failure is
        /// logged and lowers the success count. Example: 5 rows scanned, 4 files queued, 1 print
        /// throwing leaves 3, so the message reports 2 failures.
        /// </summary>
        private void WorkerPrint_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                BridetraLibrary.CreateLogFile("Có lỗi trong quá trình tải File!\n" + e.Error.ToString());
                MessageBox.Show("Không thể tải được File!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                SetStatus(false);
                return;
            }
            Dictionary<string, string> dicParams = (Dictionary<string, string>)e.Result;
            string PrinterName = dicParams["PrinterName"];
            string TypePrint = dicParams["TypePrint"];
            bool IsPrint = "1".Equals(dicParams["IsPrint"]) ? true : false;
            bool IsExportPdf = "1".Equals(dicParams["IsExportPdf"]) ? true : false;
            string FolderExportPdf = dicParams["FolderExportPdf"];
            int nTotalRecord = 0;
            try
            {
                nTotalRecord = int.Parse(dicParams["nTotalRecord"].ToString());
            }
            catch { }

            foreach (string item in ListFileXmlPrint)
            {
                ProcessDetail = string.Format("Đang in {0}", item);
                if (Path.GetExtension(item).ToLower().Equals(".xml"))
                {
                    try
                    {
                        BridetraHttpToThue.OpenXmlFile(item, "", IsPrint, PrinterName, null, IsExportPdf, FolderExportPdf);
                    }
                    catch (Exception e1)
                    {
                        BridetraLibrary.CreateLogFile(e1.ToString() + "/n" + item);
                        TotalFilePrint--;
                    }
                }
                else
                {
                    try
                    {
                        PrintUsingSumatraPDF(item, PrinterName, CancellationToken.None);
                    }
                    catch (Exception e1)
                    {
                        BridetraLibrary.CreateLogFile(e1.ToString() + "/n" + item);
                        TotalFilePrint--;
                    }
                }
            }

            ProcessDetail = string.Format("Hoàn tất in {0} hóa đơn", TotalFilePrint);
            if (nTotalRecord > TotalFilePrint)
            {
                MessageBox.Show(string.Format("Có {0} hóa đơn gặp lỗi không thể in, vui lòng thử lại!", nTotalRecord - TotalFilePrint), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            // After an export run, the folder is offered only when at least one file was produced.
            if (IsExportPdf)
            {
                if (TotalFilePrint > 0 && MessageBox.Show(string.Format("Kết xuất được {0} file hóa đơn! Bạn có muốn mở thư mục chứa những File này không?", TotalFilePrint), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    BridetraLibrary.OpenFolder(FolderExportPdf);
                }
            }
            SetStatus(false);
        }

        /// <summary>
        /// Prints a PDF through the bundled executable in the x64 or x86 folder under the working
        /// directory, chosen by pointer size. It blocks the calling thread until the job appears in
        /// the queue and completes, the process exits, or cancellation is requested.
        /// </summary>
        public void PrintUsingSumatraPDF(string fullFilePathForPrintProcess, string printerName, CancellationToken cancellationToken)
        {
            // The queue is looked up among local and connected printers by short or full name. If
            // none matches, the default queue is used. This variable holds that queue, not a
            // server.
            var localPrintServer = new LocalPrintServer().GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections })
                .FirstOrDefault(q => q.Name == printerName || q.FullName == printerName) ?? LocalPrintServer.GetDefaultPrintQueue();

            string is64 = "";
            if (IntPtr.Size == 8)
            {
                is64 = "x64";
            }
            else if (IntPtr.Size == 4)
            {
                is64 = "x86";
            }

            // Preparing process info for printing PDF.
            var printingProcessInfo = new Process();
            printingProcessInfo.StartInfo.FileName = string.Format("{0}/{1}/SumatraPDF.exe", Environment.CurrentDirectory, is64);
            printingProcessInfo.StartInfo.UseShellExecute = true;
            printingProcessInfo.StartInfo.CreateNoWindow = true;
            printingProcessInfo.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // The printer name and file path are quoted so paths with spaces survive. The program
            // is asked to exit when printing is done.
            printingProcessInfo.StartInfo.Arguments = "-print-to \"" + printerName + "\" -exit-when-done \"" + fullFilePathForPrintProcess + "\"";
            printingProcessInfo.Start();

            // Wait until document will be added to queue or exit with timeout.
            PrintSystemJobInfo sumatraPrintJob = null;
            // The loop polls the chosen printer's queue every 50 ms until a job whose name equals
            // the file name appears, or the printing process exits, or cancellation is requested.
            while (!printingProcessInfo.HasExited && sumatraPrintJob is null)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                localPrintServer.Refresh();
                foreach (PrintSystemJobInfo printJob in localPrintServer.GetPrintJobInfoCollection())
                {
                    // Printing queue document names are the same as process input file name (see `sumatrapdf -print-to` arguments).
                    if (printJob.Name.Substring(printJob.Name.LastIndexOf("\\") + 1) == Path.GetFileName(fullFilePathForPrintProcess))
                    {
                        sumatraPrintJob = printJob;
                    }
                }
                Thread.Sleep(50);
            }

            // If document was added to queue, then wait until it will be printed.
            while (!(sumatraPrintJob is null) && !sumatraPrintJob.IsCompleted && !cancellationToken.IsCancellationRequested)
            {
                Thread.Sleep(50);
            }
        }
    }
}
