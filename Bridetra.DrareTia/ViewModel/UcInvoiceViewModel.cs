using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.Lib;
using Bridetra.ZalneVia.Model;
using ClosedXML.Excel;
using DoiTuong = Bridetra.ZalneVia.DTO.DoiTuong;
using PhanLoai = Bridetra.ZalneVia.DTO.PhanLoai;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.DrareTia.ViewModel
{
    /// <summary>
    /// The main invoice screen: purchase and sales invoices kept for the company, chosen by period,
    /// kind and filters, with their totals; checked against the tax portal (the ones missing locally
    /// are offered for saving), downloaded as XML or PDF, exported to Excel or to the accounting
    /// software, added from an invoice XML or the portal's invoice-list workbook, and opened in the
    /// invoice dialogs (view, check, related invoices, seller checks).
    /// </summary>
    public class UcInvoiceViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region Commands
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand FilterCommand { get; set; }
        public ICommand ExportCommand { get; set; }
        public ICommand DownloadAllCommand { get; set; }
        public ICommand DownloadAllPdfCommand { get; set; }
        public ICommand ExPmktCommand { get; set; }
        public ICommand CheckTaxCommand { get; set; }
        public ICommand AddInvoiceCommand { get; set; }
        public ICommand ViewMenuCommand { get; set; }
        public ICommand DeltailMenuCommand { get; set; }
        public ICommand HoaDonLienQuanMenuCommand { get; set; }
        public ICommand CheckNguoiBanMenuCommand { get; set; }
        public ICommand CheckOtherMenuCommand { get; set; }
        public ICommand ToKhaiMenuCommand { get; set; }
        #endregion

        #region Variables
        private ObservableCollection<PhanLoai> _ListThoiGian;
        private PhanLoai _SelectedThoiGian;
        private ObservableCollection<PhanLoai> _ListLoaiHd;
        private PhanLoai _SelectedLoaiHd;
        private ObservableCollection<DoiTuong> _ListDoiTuong;
        private DoiTuong _SelectedDoiTuong;
        private ObservableCollection<Invoice> _List;
        private Invoice _SelectedItem;
        private string _Ma_So_Thue;
        private string _So_Hoa_Don;
        private string _So_Seri;
        private DateTime _Tu_Ngay;
        private DateTime _Den_Ngay;
        private int _Loai_Thoi_Gian;
        private Visibility _VisibiledDate;
        private string _ProcessDetail;
        private string _Title;
        private int _Tong_So_Hdon;
        private int _Tong_So_Hdon_Huy;
        private int _Tong_So_Hdon_Cbao;
        private decimal _Tong_Tien_Tthue;
        private decimal _Tong_Tien_Thue;
        private decimal _Tong_Tong_Tien;
        private bool _isAppActive = true;
        private UcInvoice _UcMain;

        /// <summary>
        /// The work to run again once the tax portal log-in succeeds.
        /// </summary>
        private Action _ActionAfterLogin;

        /// <summary>
        /// Every invoice of the period and kind, before the text filters.
        /// </summary>
        private List<Invoice> _ListAll = new List<Invoice>();

        /// <summary>
        /// Matched exactly against Trang_Thai; a status in any other wording or casing counts as
        /// not cancelled in the totals.
        /// </summary>
        private const string TrangThaiHuy = "Hóa đơn đã bị hủy";
        #endregion

        #region Properties
        public ObservableCollection<PhanLoai> ListThoiGian { get => _ListThoiGian; set { _ListThoiGian = value; OnPropertyChanged("ListThoiGian"); } }
        public PhanLoai SelectedThoiGian
        {
            get => _SelectedThoiGian;
            set
            {
                _SelectedThoiGian = value;
                OnPropertyChanged("SelectedThoiGian");
                Loai_Thoi_Gian = 0;
                if (_SelectedThoiGian != null)
                {
                    // Throws when an Id is not a whole number in Int16 range. With no selection
                    // the value stays 0, which CheckThoiGian refuses.
                    Loai_Thoi_Gian = Int16.Parse(_SelectedThoiGian.Id);
                }
                // The date pickers show only for a period marked IsTimerOption; every other period
                // hides them.
                VisibiledDate = Visibility.Collapsed;
                if (_SelectedThoiGian != null && _SelectedThoiGian.IsTimerOption)
                {
                    VisibiledDate = Visibility.Visible;
                }
                // "Tất cả" (9) has no bounds: the portal is asked for at most one year, so it is
                // refused like no period at all.
                if (Loai_Thoi_Gian == 9)
                {
                    Loai_Thoi_Gian = 0;
                }
                // The free range (10) keeps the dates the user enters.
                if (Loai_Thoi_Gian != 10)
                {
                    Tu_Ngay = BridetraLibrary.GetDateTimeToFilter(Loai_Thoi_Gian, "Tu_Ngay");
                    Den_Ngay = BridetraLibrary.GetDateTimeToFilter(Loai_Thoi_Gian, "Den_Ngay");
                }
            }
        }
        public ObservableCollection<PhanLoai> ListLoaiHd { get => _ListLoaiHd; set { _ListLoaiHd = value; OnPropertyChanged("ListLoaiHd"); } }
        public PhanLoai SelectedLoaiHd { get => _SelectedLoaiHd; set { _SelectedLoaiHd = value; OnPropertyChanged("SelectedLoaiHd"); } }
        public ObservableCollection<DoiTuong> ListDoiTuong { get => _ListDoiTuong; set { _ListDoiTuong = value; OnPropertyChanged("ListDoiTuong"); } }
        public DoiTuong SelectedDoiTuong { get => _SelectedDoiTuong; set { _SelectedDoiTuong = value; OnPropertyChanged("SelectedDoiTuong"); } }
        public ObservableCollection<Invoice> List { get => _List; set { _List = value; OnPropertyChanged("List"); } }
        public Invoice SelectedItem { get => _SelectedItem; set { _SelectedItem = value; OnPropertyChanged("SelectedItem"); } }
        public string Ma_So_Thue { get => _Ma_So_Thue; set { _Ma_So_Thue = value; OnPropertyChanged("Ma_So_Thue"); } }
        public string So_Hoa_Don { get => _So_Hoa_Don; set { _So_Hoa_Don = value; OnPropertyChanged("So_Hoa_Don"); } }
        public string So_Seri { get => _So_Seri; set { _So_Seri = value; OnPropertyChanged("So_Seri"); } }
        public DateTime Tu_Ngay { get => _Tu_Ngay; set { _Tu_Ngay = value; OnPropertyChanged("Tu_Ngay"); } }
        public DateTime Den_Ngay { get => _Den_Ngay; set { _Den_Ngay = value; OnPropertyChanged("Den_Ngay"); } }
        public int Loai_Thoi_Gian { get => _Loai_Thoi_Gian; set { _Loai_Thoi_Gian = value; OnPropertyChanged("Loai_Thoi_Gian"); } }
        public Visibility VisibiledDate { get => _VisibiledDate; set { _VisibiledDate = value; OnPropertyChanged("VisibiledDate"); } }
        public string ProcessDetail { get => _ProcessDetail; set { _ProcessDetail = value; OnPropertyChanged("ProcessDetail"); } }
        public string Title { get => _Title; set { _Title = value; OnPropertyChanged("Title"); } }
        public int Tong_So_Hdon { get => _Tong_So_Hdon; set { _Tong_So_Hdon = value; OnPropertyChanged("Tong_So_Hdon"); } }
        public int Tong_So_Hdon_Huy { get => _Tong_So_Hdon_Huy; set { _Tong_So_Hdon_Huy = value; OnPropertyChanged("Tong_So_Hdon_Huy"); } }
        public int Tong_So_Hdon_Cbao { get => _Tong_So_Hdon_Cbao; set { _Tong_So_Hdon_Cbao = value; OnPropertyChanged("Tong_So_Hdon_Cbao"); } }
        public decimal Tong_Tien_Tthue { get => _Tong_Tien_Tthue; set { _Tong_Tien_Tthue = value; OnPropertyChanged("Tong_Tien_Tthue"); } }
        public decimal Tong_Tien_Thue { get => _Tong_Tien_Thue; set { _Tong_Tien_Thue = value; OnPropertyChanged("Tong_Tien_Thue"); } }
        public decimal Tong_Tong_Tien { get => _Tong_Tong_Tien; set { _Tong_Tong_Tien = value; OnPropertyChanged("Tong_Tong_Tien"); } }
        public bool IsAppActive { get => _isAppActive; set { _isAppActive = value; OnPropertyChanged("IsAppActive"); } }
        public UcInvoice UcMain { get => _UcMain; set => _UcMain = value; }

        /// <summary>
        /// 1 purchase invoices, 2 sales invoices.
        /// </summary>
        public int Loai_Hoa_Don
        {
            get
            {
                return SelectedLoaiHd != null && SelectedLoaiHd.Id.Equals("2") ? 2 : 1;
            }
        }
        #endregion

        public UcInvoiceViewModel()
        {
            // These handlers are on the application, so the application holds this view model for
            // as long as it runs.
            Application.Current.Activated += (s, e) => { IsAppActive = true; };
            Application.Current.Deactivated += (s, e) => { IsAppActive = false; };

            // Only the first Loaded with a control sets UcMain; every later call returns early.
            LoadedWindowCommand = new RelayCommand<UserControl>((p) => { return p != null; }, (p) =>
            {
                // Loaded runs again each time the screen is shown; the data is set up once.
                if (UcMain != null) return;
                UcMain = p as UcInvoice;
                SetStatus(true);
                KhoiTaoDuLieuBanDau();
            });

            FilterCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!CheckThoiGian()) return;
                LayDuLieu();
            });

            CheckTaxCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (PubVersionCurrent == BridetraEnumVersion.Free)
                {
                    DrareTiaLib.ThongBaoGoiStarter(UcMain, "", "");
                    return;
                }
                if (!CheckThoiGian()) return;
                // When the log-in window had to be shown, this returns false and the check runs
                // again through the log-in event instead. Calling it here as well would run it
                // twice.
                if (!DangNhapThue(KiemTraVoiThue)) return;
                KiemTraVoiThue();
            });

            ExportCommand = new RelayCommand<object>((p) => { return List != null && List.Count > 0; }, (p) =>
            {
                ExportExcel();
            });

            DownloadAllCommand = new RelayCommand<object>((p) => { return List != null && List.Count > 0; }, (p) =>
            {
                // With no row chosen, the select-all box is ticked so the whole list is taken, and
                // the selection is read again after it.
                if (GetListSelected().Count == 0) UcMain.chkCheckAll.IsChecked = true;
                // A Starter plan downloads at most 3 invoices at once, as on the contractor screen.
                if (GetListSelected().Count > 3 && PubVersionCurrent == BridetraEnumVersion.Free)
                {
                    DrareTiaLib.ThongBaoGoiStarter(UcMain, "", "");
                    return;
                }
                if (!DangNhapThue(DownloadXml)) return;
                DownloadXml();
            });

            DownloadAllPdfCommand = new RelayCommand<object>((p) => { return List != null && List.Count > 0; }, (p) =>
            {
                if (PubVersionCurrent == BridetraEnumVersion.Free)
                {
                    DrareTiaLib.ThongBaoGoiStarter(UcMain, "", "");
                    return;
                }
                if (GetListSelected().Count == 0) UcMain.chkCheckAll.IsChecked = true;
                List<Invoice> listDown = GetListSelected();
                // A missing JsonInvoice is passed as "", so both lists keep the same length and
                // order.
                DownloadPdfWindow window = new DownloadPdfWindow(listDown.Select(x => x.JsonInvoice ?? "").ToList(), listDown);
                window.Owner = BridetraLibrary.GetWindowParent(UcMain);
                window.ShowInTaskbar = false;
                window.ShowDialog();
                // Unticked whatever the dialog did, so the next command starts from the user's own
                // selection.
                UcMain.chkCheckAll.IsChecked = false;
            });

            ExPmktCommand = new RelayCommand<object>((p) => { return List != null && List.Count > 0; }, (p) =>
            {
                List<Invoice> listExport = GetListSelected();
                // With no row chosen, the whole shown list is exported, not the unfiltered
                // _ListAll.
                if (listExport.Count == 0) listExport = List.ToList();
                // "V" is passed for purchase invoices and "R" for sales invoices.
                ExportTypeWindow window = new ExportTypeWindow(new ObservableCollection<Invoice>(listExport), Loai_Hoa_Don == 1 ? "V" : "R");
                window.Owner = BridetraLibrary.GetWindowParent(UcMain);
                window.ShowInTaskbar = false;
                window.ShowDialog();
            });

            AddInvoiceCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                ThemHoaDon();
            });

            ViewMenuCommand = new RelayCommand<object>((p) => { return SelectedItem != null; }, (p) =>
            {
                OpenFile(SelectedItem);
            });

            DeltailMenuCommand = new RelayCommand<object>((p) => { return SelectedItem != null; }, (p) =>
            {
                ViewCheckInvoiceWindow window = new ViewCheckInvoiceWindow(SelectedItem);
                (window.Viewmodel as ViewCheckInvoiceViewModel).AcceptNameEvent += UcInvoiceViewModel_AcceptNameEvent;
                (window.Viewmodel as ViewCheckInvoiceViewModel).AcceptAddressEvent += UcInvoiceViewModel_AcceptAddressEvent;
                window.Owner = BridetraLibrary.GetWindowParent(UcMain);
                window.ShowInTaskbar = false;
                window.ShowDialog();
                // The accepted buyer names and addresses are kept with the invoices.
                foreach (Invoice item in ListAccepted.Distinct())
                    InvoiceModel.Instance.UpdateJson(item);
                // Emptied so the next check window starts with nothing pending.
                ListAccepted.Clear();
                // Warnings and totals are worked out again because the accepted flags changed rows
                // other than the one opened.
                InvoiceModel.Instance.GetContentWarning(List);
                TinhTongTien();
            });

            HoaDonLienQuanMenuCommand = new RelayCommand<object>((p) => { return SelectedItem != null; }, (p) =>
            {
                // After log-in the whole command runs again, with whatever row is selected at that
                // time.
                if (!DangNhapThue(() => HoaDonLienQuanMenuCommand.Execute(null))) return;
                HoaDonLienQuanWindow window = new HoaDonLienQuanWindow(new ObservableCollection<Invoice>() { SelectedItem });
                window.Owner = BridetraLibrary.GetWindowParent(UcMain);
                window.ShowInTaskbar = false;
                window.ShowDialog();
            });

            CheckNguoiBanMenuCommand = new RelayCommand<object>((p) => { return List != null && List.Count > 0; }, (p) =>
            {
                List<Invoice> listCheck = GetListSelected();
                if (listCheck.Count == 0) listCheck = List.ToList();
                CheckNguoiBanWindow window = new CheckNguoiBanWindow(listCheck);
                window.Owner = BridetraLibrary.GetWindowParent(UcMain);
                window.ShowInTaskbar = false;
                window.ShowDialog();
                // The seller checks write into the same invoices.
                InvoiceModel.Instance.GetContentWarning(List);
                TinhTongTien();
            });

            CheckOtherMenuCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                CheckOtherWindow window = new CheckOtherWindow();
                window.Owner = BridetraLibrary.GetWindowParent(UcMain);
                window.ShowInTaskbar = false;
                window.ShowDialog();
            });

            ToKhaiMenuCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                ToKhaiWindow window = new ToKhaiWindow();
                window.Owner = BridetraLibrary.GetWindowParent(UcMain);
                window.ShowInTaskbar = false;
                window.ShowDialog();
            });
        }

        #region Khởi tạo
        private void KhoiTaoDuLieuBanDau()
        {
            ProcessDetail = "Đang khởi tạo dữ liệu...";
            // Reading runs off the UI thread; the controls are touched only inside
            // Dispatcher.Invoke.
            new Thread(() =>
            {
                try
                {
                    ListThoiGian = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_THOIGIAN_LOC"));
                    // This month is preselected.
                    SelectedThoiGian = ListThoiGian.FirstOrDefault(x => x.Id.Equals("2")) ?? ListThoiGian.FirstOrDefault();
                    ListLoaiHd = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_HOA_DON"));
                    SelectedLoaiHd = ListLoaiHd.FirstOrDefault();
                    ListDoiTuong = new ObservableCollection<DoiTuong>(DoiTuongModel.Instance.GetListModel());
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
                // Runs after a failed read too, so the screen is always unlocked.
                UcMain.Dispatcher.Invoke(() =>
                {
                    Title = string.Format("Hóa đơn điện tử - {0}", PubCompanyCurrent?.Ten_Cong_Ty);
                    FormatForColumnNumber();
                    ShowDataComboBox();
                    SetStatus(false);
                    // With period 0 (none, or "Tất cả") nothing is read until the user picks a
                    // period.
                    if (Loai_Thoi_Gian != 0) LayDuLieu();
                });
            })
            { IsBackground = true }.Start();
        }

        private void ShowDataComboBox()
        {
            UcMain.cboThoiGian.TableName = BridetraEnumListName.PHAN_LOAI;
            UcMain.cboThoiGian.IsAllowEmpty = false;
            UcMain.cboThoiGian.IsLookUp = false;
            UcMain.cboThoiGian.ShowDataDefault(SelectedThoiGian, ListThoiGian);

            UcMain.cboLoaiHd.TableName = BridetraEnumListName.PHAN_LOAI;
            UcMain.cboLoaiHd.IsAllowEmpty = false;
            UcMain.cboLoaiHd.IsLookUp = false;
            UcMain.cboLoaiHd.ShowDataDefault(SelectedLoaiHd, ListLoaiHd);

            UcMain.cboDoiTuong.TableName = BridetraEnumListName.DOI_TUONG;
            UcMain.cboDoiTuong.IsAllowEmpty = true;
            UcMain.cboDoiTuong.IsLookUp = false;
            UcMain.cboDoiTuong.ShowDataDefault(SelectedDoiTuong, ListDoiTuong);
        }

        private void FormatForColumnNumber()
        {
            foreach (DataGridTextColumn column in new[] { UcMain.colTien_Tthue, UcMain.colTien_Thue, UcMain.colTien_Ckkm, UcMain.colTien_Phi, UcMain.colTong_Tien })
            {
                // Each column must use a Binding, or this cast throws. The binding is assigned
                // back after its StringFormat is changed.
                Binding binding = (Binding)column.Binding;
                binding.StringFormat = PubStrFormatCurrency;
                column.Binding = binding;
            }
        }

        /// <summary>
        /// Locks the grid and the buttons while work runs; every path that ends work calls it with
        /// false.
        /// </summary>
        private void SetStatus(bool isStart = true)
        {
            UcMain.grdMain.IsEnabled = !isStart;
            UcMain.grdProBar.Visibility = isStart ? Visibility.Visible : Visibility.Hidden;
            UcMain.btnFilter.IsEnabled = !isStart;
            UcMain.btnExport.IsEnabled = !isStart;
            UcMain.btnDownAll.IsEnabled = !isStart;
            UcMain.btnDownAllPdf.IsEnabled = !isStart;
            UcMain.btnAddInvoice.IsEnabled = !isStart;
            UcMain.btnExPmkt.IsEnabled = !isStart;
            UcMain.btnCheckTax.IsEnabled = !isStart;
            // Only the end of work clears the progress text. A start keeps the text set before the
            // call.
            if (!isStart) ProcessDetail = "";
        }

        /// <summary>
        /// A period is needed, and at most one year.
        /// </summary>
        private bool CheckThoiGian()
        {
            if (Loai_Thoi_Gian == 0)
            {
                MessageBox.Show("Khoảng thời gian bạn chọn không phù hợp để tra cứu, hãy chọn khoảng thời gian tối đa 1 năm!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            // TimeSpan.Days drops the part under a day, so a range of 365 days and 23 hours passes
            // and one of 366 days is refused. An end before the start is refused too.
            if (Den_Ngay < Tu_Ngay || (Den_Ngay - Tu_Ngay).Days > 365)
            {
                MessageBox.Show("Chỉ có thể tra cứu trong thời gian 1 năm!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        private List<Invoice> GetListSelected()
        {
            // A null List gives an empty selection rather than throwing.
            return List == null ? new List<Invoice>() : List.Where(x => x.IsSelected).ToList();
        }

        private void TinhTongTien()
        {
            // All six totals are reset first, so a null List shows zeros instead of the previous
            // figures.
            Tong_So_Hdon = 0;
            Tong_So_Hdon_Huy = 0;
            Tong_So_Hdon_Cbao = 0;
            Tong_Tien_Tthue = 0;
            Tong_Tien_Thue = 0;
            Tong_Tong_Tien = 0;
            if (List != null)
            {
                // The invoice count includes cancelled invoices.
                Tong_So_Hdon = List.Count;
                Tong_So_Hdon_Huy = List.Count(x => TrangThaiHuy.Equals(x.Trang_Thai));
                Tong_So_Hdon_Cbao = List.Count(x => x.IsWarning);
                // Cancelled invoices count in no amount.
                Tong_Tien_Tthue = List.Where(x => !TrangThaiHuy.Equals(x.Trang_Thai)).Sum(x => x.Tien_Tthue);
                Tong_Tien_Thue = List.Where(x => !TrangThaiHuy.Equals(x.Trang_Thai)).Sum(x => x.Tien_Thue);
                Tong_Tong_Tien = List.Where(x => !TrangThaiHuy.Equals(x.Trang_Thai)).Sum(x => x.Tong_Tien);
            }
        }
        #endregion

        #region Lấy dữ liệu
        /// <summary>
        /// Reads the kept invoices of the period and kind, then applies the text filters.
        /// </summary>
        private void LayDuLieu()
        {
            SetStatus(true);
            ProcessDetail = "Đang lấy dữ liệu hóa đơn...";
            // Copied on the UI thread so the read uses the values at the time of the click, even
            // if the user changes them while it runs.
            int loaiHoaDon = Loai_Hoa_Don;
            DateTime tuNgay = Tu_Ngay;
            DateTime denNgay = Den_Ngay;
            new Thread(() =>
            {
                List<Invoice> listAll = new List<Invoice>();
                try
                {
                    // On failure the list is replaced with an empty one and the error is logged.
                    listAll = InvoiceModel.Instance.GetListModel(loaiHoaDon, tuNgay, denNgay);
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
                UcMain.Dispatcher.Invoke(() =>
                {
                    _ListAll = listAll;
                    // The text filters are read when the data arrives, not when the read started.
                    List = new ObservableCollection<Invoice>(LocDuLieu(_ListAll, Ma_So_Thue, So_Hoa_Don, So_Seri, SelectedDoiTuong?.Ma_So_Thue));
                    InvoiceModel.Instance.GetContentWarning(List);
                    TinhTongTien();
                    UcMain.chkCheckAll.IsChecked = false;
                    SetStatus(false);
                });
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Invoices whose seller or buyer tax code holds maSoThue, whose number and series hold
        /// soHoaDon and soSeri, and whose seller or buyer is the contact with tax code mstDoiTuong;
        /// an empty filter keeps every invoice.
        /// </summary>
        public static List<Invoice> LocDuLieu(IEnumerable<Invoice> list, string maSoThue, string soHoaDon, string soSeri, string mstDoiTuong)
        {
            // The filters are chained lazily and run once by the ToList call at the end.
            IEnumerable<Invoice> result = list;
            if (!string.IsNullOrWhiteSpace(maSoThue))
            {
                // string.Contains is ordinal, so the tax code matches any part of the seller or
                // buyer code, case-sensitive.
                result = result.Where(x => (x.Mst_Nban ?? "").Contains(maSoThue.Trim()) || (x.Mst_Nmua ?? "").Contains(maSoThue.Trim()));
            }
            if (!string.IsNullOrWhiteSpace(soHoaDon))
            {
                result = result.Where(x => (x.So_Hoa_Don ?? "").Contains(soHoaDon.Trim()));
            }
            if (!string.IsNullOrWhiteSpace(soSeri))
            {
                // Both sides are upper-cased, so the series matches regardless of case.
                result = result.Where(x => (x.So_Seri ?? "").ToUpper().Contains(soSeri.Trim().ToUpper()));
            }
            if (!string.IsNullOrWhiteSpace(mstDoiTuong))
            {
                // The contact must match the seller or buyer tax code exactly after trimming, not
                // as a part.
                result = result.Where(x => mstDoiTuong.Trim().Equals((x.Mst_Nban ?? "").Trim()) || mstDoiTuong.Trim().Equals((x.Mst_Nmua ?? "").Trim()));
            }
            return result.ToList();
        }
        #endregion

        #region Đăng nhập thuế
        /// <summary>
        /// True when the tax portal session is logged in. Otherwise the log-in window is shown and
        /// actionAfterLogin runs once it succeeds.
        /// </summary>
        private bool DangNhapThue(Action actionAfterLogin)
        {
            if (BridetraHttpToThue.IsLogin(BridetraHttpToThue.PubBridetraTaxHttpClient))
            {
                return true;
            }
            // Only one action waits for log-in; a later call replaces an earlier one that never
            // ran.
            _ActionAfterLogin = actionAfterLogin;
            LoginHddtGdtWindow pLoginHddtGdtWindow = new LoginHddtGdtWindow();
            LoginToTaxViewModel pLoginToTaxViewModel = new LoginToTaxViewModel();
            pLoginHddtGdtWindow.Viewmodel = pLoginToTaxViewModel;
            pLoginHddtGdtWindow.DataContext = pLoginToTaxViewModel;
            // Each log-in window gets its own view model, so the handler is attached once per
            // window.
            pLoginToTaxViewModel.LoginEvent += UcInvoiceViewModel_LoginEvent;
            pLoginHddtGdtWindow.Owner = BridetraLibrary.GetWindowParent(UcMain);
            pLoginHddtGdtWindow.ShowInTaskbar = false;
            pLoginHddtGdtWindow.ShowDialog();
            return false;
        }

        private void UcInvoiceViewModel_LoginEvent(object sender, EventArgs e)
        {
            // Taken and cleared before the result is checked, so the action runs at most once and
            // is dropped when log-in fails.
            Action action = _ActionAfterLogin;
            _ActionAfterLogin = null;
            // The log-in result arrives as a boxed bool in sender; anything else counts as
            // failure.
            if (sender is bool && (bool)sender && action != null)
            {
                // Queued on the dispatcher rather than run inside the event handler.
                UcMain.Dispatcher.BeginInvoke(action);
            }
        }
        #endregion

        #region Kiểm tra với cơ quan thuế
        /// <summary>
        /// Lists the period's invoices of the portal: the kept ones found there are marked checked
        /// and updated from the portal, and the ones not kept yet are shown in HoaDonThieuWindow to
        /// be saved.
        /// </summary>
        private void KiemTraVoiThue()
        {
            SetStatus(true);
            ProcessDetail = "Đang lấy danh sách hóa đơn từ hoadondientu.gdt.gov.vn...";
            int loaiHoaDon = Loai_Hoa_Don;
            DateTime tuNgay = Tu_Ngay;
            DateTime denNgay = Den_Ngay;
            // A copy of the list as it is now; a reload that replaces _ListAll while this runs
            // does not change what is compared. The invoices themselves are shared with the shown
            // list.
            List<Invoice> listLocal = _ListAll.ToList();
            new Thread(() =>
            {
                string sMess = "";
                List<Invoice> listNotExists = new List<Invoice>();
                try
                {
                    BridetraHttpClient client = BridetraHttpToThue.PubBridetraTaxHttpClient;
                    // Result blocks this worker thread, not the UI.
                    string json = BridetraHttpToThue.GetListInvoice(client, loaiHoaDon, tuNgay, denNgay).Result;
                    if (json.StartsWith("ERRO"))
                    {
                        // The text after the seventh character is passed as the message JSON. A
                        // reply of 7 characters or fewer passes an empty string.
                        sMess = BridetraHttpToThue.GetMessageFromJson(json.Length > 7 ? json.Substring(7) : "", json);
                    }
                    else
                    {
                        List<Invoice> listTax = BridetraHttpToThue.JsonToListInvoice(json, loaiHoaDon);
                        int dem = 0;
                        foreach (Invoice inv in listTax)
                        {
                            dem++;
                            // The list has no signature; it comes with the invoice's details.
                            if (string.IsNullOrEmpty(inv.Cks_Nban))
                            {
                                // Set from the worker thread; the progress text then shows which
                                // invoice is being read and how far along the check is.
                                ProcessDetail = string.Format("Đang lấy chi tiết hóa đơn {0} ({1}/{2})...", inv.So_Hoa_Don, dem, listTax.Count);
                                string detail = BridetraHttpToThue.GetDetailInvoice(client, inv).Result;
                                // When the detail fails, the invoice keeps only what the list
                                // gave.
                                if (!detail.StartsWith("ERRO"))
                                {
                                    // The single detail object is wrapped as a one-element JSON
                                    // array for the parser.
                                    BridetraHttpToThue.CopyInfoThue(InvoiceModel.Instance.JsonToRelateInvoice("[" + detail + "]").First(), inv);
                                }
                            }
                        }
                        // Returns the portal invoices not kept locally. The kept ones found there
                        // are then picked out through IsExistsOnTax.
                        listNotExists = BridetraHttpToThue.SoSanhVoiThue(listLocal, listTax);
                        foreach (Invoice item in listLocal.Where(x => x.IsExistsOnTax))
                        {
                            // Saved on the worker thread, one invoice at a time. A throw stops the
                            // rest and shows the query failure message.
                            InvoiceModel.Instance.SaveInvoiceAndCustomer(item.Id_Email, item, null, item.Nguon_Hoa_Don);
                        }
                    }
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                    // Any exception replaces a message the portal may have given.
                    sMess = "Không truy vấn được trang hoadondientu.gdt.gov.vn, hãy thử lại!";
                }
                UcMain.Dispatcher.Invoke(() =>
                {
                    // Runs even after a failure, because IsExistsOnTax may have changed for some
                    // rows.
                    InvoiceModel.Instance.GetContentWarning(List);
                    TinhTongTien();
                    SetStatus(false);
                    if (!string.IsNullOrEmpty(sMess))
                    {
                        MessageBox.Show(sMess, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        // An expired session is logged in again, then checked again.
                        if (!BridetraHttpToThue.IsLogin(BridetraHttpToThue.PubBridetraTaxHttpClient) && DangNhapThue(KiemTraVoiThue))
                        {
                            KiemTraVoiThue();
                        }
                        return;
                    }
                    // Kept invoices the portal did not list; they are counted for the message but
                    // not changed.
                    int nKhongCo = listLocal.Count(x => !x.IsExistsOnTax);
                    string strWarning = string.Format("Có {0} hóa đơn trên hoadondientu.gdt.gov.vn chưa được lưu; {1} hóa đơn đã lưu không có trên hoadondientu.gdt.gov.vn.", listNotExists.Count, nKhongCo);
                    HoaDonThieu(listNotExists, tuNgay, denNgay, strWarning);
                });
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Shows the invoices not kept yet for saving; the list is read again once some were saved.
        /// </summary>
        private void HoaDonThieu(List<Invoice> listNotExists, DateTime tuNgay, DateTime denNgay, string strWarning)
        {
            bool isReload = false;
            // The dialog gets the kept invoices as they are when it opens, to compare against.
            HoaDonThieuWindow window = new HoaDonThieuWindow(new ObservableCollection<Invoice>(_ListAll), listNotExists, BridetraHttpToThue.PubBridetraTaxHttpClient, tuNgay, denNgay, strWarning);
            // The dialog's own commands never close it: its view model hands the save and the
            // exit to the caller through these events.
            (window.Viewmodel as HoaDonThieuViewModel).FinishDownloadEvent += (s, e) => { isReload = true; window.Close(); };
            (window.Viewmodel as HoaDonThieuViewModel).CloseDownloadEvent += (s, e) => { window.Close(); };
            window.Owner = BridetraLibrary.GetWindowParent(UcMain);
            window.ShowInTaskbar = false;
            window.ShowDialog();
            // Set only by FinishDownloadEvent; closing without saving keeps the current list.
            if (isReload)
            {
                LayDuLieu();
            }
        }
        #endregion

        #region Thêm hóa đơn
        /// <summary>
        /// Adds invoices from an invoice XML or from the invoice-list workbook exported by the
        /// portal; the ones not kept yet are shown in HoaDonThieuWindow to be saved.
        /// </summary>
        private void ThemHoaDon()
        {
            Microsoft.Win32.OpenFileDialog oOpenFile = new Microsoft.Win32.OpenFileDialog();
            oOpenFile.Filter = "Hóa đơn điện tử (*.xml)|*.xml|Bảng kê hoadondientu.gdt.gov.vn (*.xlsx)|*.xlsx";
            oOpenFile.Title = "Chọn File hóa đơn";
            if (oOpenFile.ShowDialog() != true) return;
            string fileName = oOpenFile.FileName;
            List<Invoice> listNew = new List<Invoice>();
            try
            {
                // The extension is compared case-insensitively; any other file is read as an
                // invoice XML.
                if (Path.GetExtension(fileName).ToLower().Equals(".xlsx"))
                {
                    string json = BangKeExcelReader.DocExcelHoaDonRaJson(fileName);
                    if (json.StartsWith("ERRO"))
                    {
                        // The first five characters of the reply are dropped before it is shown.
                        MessageBox.Show("Không đọc được File bảng kê!\n" + json.Substring(5).Trim(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    listNew = BridetraHttpToThue.JsonToListInvoice(json, Loai_Hoa_Don);
                }
                else
                {
                    // Only the first invoice of the file is taken. A file with none throws and is
                    // reported as unreadable.
                    Invoice inv = BridetraHttpToThue.ReadXmlToListInvoice(fileName, null).First();
                    // Sales (2) when the seller tax code equals the current company's, otherwise
                    // purchase (1). With no company, the code is compared with "".
                    inv.Loai_Hoa_Don = (inv.Mst_Nban ?? "").Trim().Equals((PubCompanyCurrent?.Ma_So_Thue ?? "").Trim()) ? 2 : 1;
                    inv.InfoInvoiceBan = string.Format("{0} \nĐịa chỉ: {1} \nMã số thuế: {2}", inv.Ten_Nban, inv.Dchi_Nban, inv.Mst_Nban);
                    inv.InfoInvoiceMua = string.Format("{0} \nĐịa chỉ: {1} \nMã số thuế: {2}", inv.Ten_Nmua, inv.Dchi_Nmua, inv.Mst_Nmua);
                    inv.XmlFileName = Path.GetFileName(fileName);
                    // The XML is kept where the screens look for an invoice's file.
                    string folder = BridetraHttpToThue.GenarateFolderFileTemp(inv, Environment.CurrentDirectory + "\\temp");
                    // Overwrites a copy already in that folder.
                    File.Copy(fileName, Path.Combine(folder, "invoice.xml"), true);
                    listNew.Add(inv);
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
                MessageBox.Show("Không đọc được File hóa đơn!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The keys of the kept invoices; each new invoice is compared by the same
            // BridetraHttpToThue.KeyInvoice key.
            HashSet<string> keys = new HashSet<string>(_ListAll.Select(BridetraHttpToThue.KeyInvoice));
            // Duplicates inside the file are merged, keeping the first; then only invoices not
            // already kept remain.
            List<Invoice> listNotExists = listNew.GroupBy(BridetraHttpToThue.KeyInvoice).Select(g => g.First()).Where(x => !keys.Contains(BridetraHttpToThue.KeyInvoice(x))).ToList();
            if (listNotExists.Count == 0)
            {
                MessageBox.Show("Các hóa đơn trong File đã có trong dữ liệu!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // The dialog's range comes from the new invoices' own dates and is not held to the
            // one-year rule of CheckThoiGian.
            DateTime tuNgay = listNotExists.Min(x => x.Ngay_Hoa_Don);
            DateTime denNgay = listNotExists.Max(x => x.Ngay_Hoa_Don);
            HoaDonThieu(listNotExists, tuNgay, denNgay, string.Format("Có {0} hóa đơn trong File {1} chưa được lưu.", listNotExists.Count, Path.GetFileName(fileName)));
        }
        #endregion

        #region Tải file
        /// <summary>
        /// Downloads the XML of the selected invoices from the portal (a file already downloaded is
        /// reused) and copies them into a folder the user picks.
        /// </summary>
        private void DownloadXml()
        {
            List<Invoice> listDown = GetListSelected();
            // Nothing is asked when no row is chosen, including after a log-in where the selection
            // was cleared.
            if (listDown.Count == 0) return;
            string folderDefaultSave = "";
            System.Windows.Forms.FolderBrowserDialog FBD = new System.Windows.Forms.FolderBrowserDialog();
            FBD.ShowNewFolderButton = true;
            FBD.Description = "Chon thu muc luu file tai ve";
            // The last folder is offered again; it is saved only when the user confirms.
            FBD.SelectedPath = BridetraLibrary.ReadValueFromXmlFile("SelectedPath");
            if (FBD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                folderDefaultSave = FBD.SelectedPath;
                BridetraLibrary.SaveValueToXmlFile("SelectedPath", folderDefaultSave);
            }
            // A cancelled dialog, or a folder that no longer exists, ends here and clears the
            // select-all box.
            if (string.IsNullOrEmpty(folderDefaultSave) || !Directory.Exists(folderDefaultSave))
            {
                UcMain.chkCheckAll.IsChecked = false;
                return;
            }
            SetStatus(true);
            new Thread(() =>
            {
                int nDown = 0;
                int dem = 0;
                string pathTemp = Environment.CurrentDirectory + "\\temp";
                foreach (Invoice item in listDown)
                {
                    dem++;
                    ProcessDetail = string.Format("Đang tải File XML hóa đơn {0} ({1}/{2})...", item.So_Hoa_Don, dem, listDown.Count);
                    try
                    {
                        // An XML already in the temp folder is copied without asking the portal.
                        string fileXml = Path.Combine(BridetraHttpToThue.GetFolderFileTemp(item, pathTemp), "invoice.xml");
                        if (!File.Exists(fileXml))
                        {
                            MyFileDownload myFileDownload = new MyFileDownload(".xml", folderDefaultSave, null);
                            myFileDownload.Invoice = item;
                            // The download unzips into the temp folder, and the invoice.xml inside
                            // it is what gets copied.
                            fileXml = Path.Combine(BridetraHttpToThue.DownloadAndUnzipOneFile(myFileDownload, pathTemp).Result, "invoice.xml");
                        }
                        // Overwrites a file of the same name in the chosen folder.
                        File.Copy(fileXml, Path.Combine(folderDefaultSave, BridetraHttpToThue.GeneralFileNameXml(item) + ".xml"), true);
                        // Only rows that were copied are unselected; a failed row stays selected.
                        item.IsSelected = false;
                        nDown++;
                    }
                    catch (Exception ex)
                    {
                        // One failed invoice is logged and the others still run.
                        BridetraLibrary.CreateLogFile(ex.ToString());
                    }
                }
                UcMain.Dispatcher.Invoke(() =>
                {
                    SetStatus(false);
                    if (nDown == 0)
                    {
                        MessageBox.Show("Không thể tải được File!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (MessageBox.Show(string.Format("Tải được {0} file / {1} dòng đã chọn! Bạn có muốn mở thư mục chứa những File này không?", nDown, listDown.Count), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        BridetraLibrary.OpenFolder(folderDefaultSave);
                    }
                    UcMain.chkCheckAll.IsChecked = false;
                });
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Shows the invoice's XML in the invoice report, downloading it first when it is not in the
        /// temp folder yet.
        /// </summary>
        private void OpenFile(Invoice _SelectedItem)
        {
            string pathSaveFile = Environment.CurrentDirectory + "\\temp";
            // This is the same folder where an added XML is copied and where downloads are
            // unzipped.
            string fullPathOldFileName = Path.Combine(BridetraHttpToThue.GetFolderFileTemp(_SelectedItem, pathSaveFile), "invoice.xml");
            if (File.Exists(fullPathOldFileName))
            {
                BridetraHttpToThue.OpenXmlFile(fullPathOldFileName, "", false, "", _SelectedItem);
                return;
            }
            // After log-in this reruns for the same invoice, not for the row selected at that
            // time.
            if (!DangNhapThue(() => OpenFile(_SelectedItem))) return;
            SetStatus(true);
            ProcessDetail = "Đang mở file XML...";
            new Thread(() =>
            {
                // Created outside the try so the UI step can still read FolderSource and ErroMsg
                // after a failed download.
                MyFileDownload myFileDownload = new MyFileDownload(".xml", "", null);
                try
                {
                    myFileDownload.Invoice = _SelectedItem;
                    myFileDownload.FolderSource = BridetraHttpToThue.DownloadAndUnzipOneFile(myFileDownload, pathSaveFile).Result;
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
                UcMain.Dispatcher.Invoke(() =>
                {
                    SetStatus(false);
                    try
                    {
                        // When the download failed, FolderSource may be unset and opening throws;
                        // the catch then shows ErroMsg.
                        BridetraHttpToThue.OpenXmlFile(Path.Combine(myFileDownload.FolderSource, "invoice.xml"), "", false, "", _SelectedItem);
                    }
                    catch (Exception ex)
                    {
                        BridetraLibrary.CreateLogFile(ex.ToString());
                        MessageBox.Show("Không mở được File hóa đơn!\n" + myFileDownload.ErroMsg, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                });
            })
            { IsBackground = true }.Start();
        }

        private void ExportExcel()
        {
            System.Windows.Forms.SaveFileDialog oSaveFile = new System.Windows.Forms.SaveFileDialog();
            oSaveFile.Filter = "Xlsx File|*.xlsx";
            oSaveFile.Title = "Chon duong dan luu File";
            // The default name is "bangkevao_" or "bangkera_" followed by the time in
            // yyyyMMddHHmmss.
            oSaveFile.FileName = string.Format("bangke{0}_{1}", Loai_Hoa_Don == 1 ? "vao" : "ra", DateTime.Now.ToString("yyyyMMddHHmmss"));
            if (oSaveFile.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            string sFullPathFileName = oSaveFile.FileName;
            try
            {
                // Only the shown, filtered list is exported. The title is empty when no period is
                // chosen.
                XLWorkbook workbook = BridetraHttpToThue.GetWorkbookExport_NTNN(List, SelectedThoiGian == null ? "" : string.Format("{0} ({1} - {2})", SelectedThoiGian.Ten_Loai, BridetraLibrary.DateTimeToString(Tu_Ngay, true), BridetraLibrary.DateTimeToString(Den_Ngay, true)));
                workbook.SaveAs(sFullPathFileName);
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
                MessageBox.Show("Không thể lưu được File Excel!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (MessageBox.Show("Đã lưu xong File kết xuất, bạn có muốn mở luôn không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // UseShellExecute is needed so the workbook opens in its associated program; on
                // .NET Core the default is false.
                Process.Start(new ProcessStartInfo(sFullPathFileName) { UseShellExecute = true });
            }
        }
        #endregion

        #region Events
        /// <summary>The invoices whose accepted buyer name or address changed in the check window.</summary>
        private readonly List<Invoice> ListAccepted = new List<Invoice>();

        private void UcInvoiceViewModel_AcceptAddressEvent(object sender, EventArgs e)
        {
            Invoice invCheck = sender as Invoice;
            // The accepted choice is spread to every row with the same buyer address.
            ListAccepted.AddRange(List.Where(x => (x.Dchi_Nmua ?? "").Trim().Equals((invCheck.Dchi_Nmua ?? "").Trim())).Select(S =>
            {
                S.IsCheckDc_Nmua = invCheck.IsCheckDc_Nmua;
                return S;
            }).ToList());
            // Warnings are worked out again at once, because rows other than the open one may have
            // changed.
            InvoiceModel.Instance.GetContentWarning(List);
        }

        private void UcInvoiceViewModel_AcceptNameEvent(object sender, EventArgs e)
        {
            Invoice invCheck = sender as Invoice;
            // The same rule as for addresses, matching on the trimmed buyer name.
            ListAccepted.AddRange(List.Where(x => (x.Ten_Nmua ?? "").Trim().Equals((invCheck.Ten_Nmua ?? "").Trim())).Select(S =>
            {
                S.IsCheckTen_Nmua = invCheck.IsCheckTen_Nmua;
                return S;
            }).ToList());
            InvoiceModel.Instance.GetContentWarning(List);
        }
        #endregion
    }
}
