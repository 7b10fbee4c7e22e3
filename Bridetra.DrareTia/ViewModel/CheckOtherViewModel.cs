using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using PhanLoai = Bridetra.ZalneVia.DTO.PhanLoai;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Bridetra.DrareTia.ViewModel
{
    /// <summary>
    /// Other lookups: an invoice on the tax portal's public lookup (with its captcha), the status of
    /// a list of tax codes on tracuunnt.gdt.gov.vn, and the lookup site itself in a browser.
    /// </summary>
    public class CheckOtherViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand FindCommand { get; set; }
        public ICommand StartCommand { get; set; }
        public ICommand ExportCommand { get; set; }

        private CheckOtherWindow _WindowCur;
        public CheckOtherWindow WindowCur { get => _WindowCur; set { _WindowCur = value; OnPropertyChanged("WindowCur"); } }

        #region Tra cứu hóa đơn
        private ObservableCollection<PhanLoai> _ListLoaiHdon;
        public ObservableCollection<PhanLoai> ListLoaiHdon { get => _ListLoaiHdon; set { _ListLoaiHdon = value; OnPropertyChanged("ListLoaiHdon"); } }
        private PhanLoai _SelectedLoaiHdon;
        public PhanLoai SelectedLoaiHdon { get => _SelectedLoaiHdon; set { _SelectedLoaiHdon = value; OnPropertyChanged("SelectedLoaiHdon"); } }
        private string _Mst_Nban;
        public string Mst_Nban { get => _Mst_Nban; set { _Mst_Nban = value; OnPropertyChanged("Mst_Nban"); } }
        private string _So_Seri;
        public string So_Seri { get => _So_Seri; set { _So_Seri = value; OnPropertyChanged("So_Seri"); } }
        private string _So_Hoa_Don;
        public string So_Hoa_Don { get => _So_Hoa_Don; set { _So_Hoa_Don = value; OnPropertyChanged("So_Hoa_Don"); } }
        private string _TTien_Thue;
        public string TTien_Thue { get => _TTien_Thue; set { _TTien_Thue = value; OnPropertyChanged("TTien_Thue"); } }
        private string _TTien_Ttoan;
        public string TTien_Ttoan { get => _TTien_Ttoan; set { _TTien_Ttoan = value; OnPropertyChanged("TTien_Ttoan"); } }
        private string _Captcha;
        public string Captcha { get => _Captcha; set { _Captcha = value; OnPropertyChanged("Captcha"); } }
        private ImageSource _ImgCaptchaSource;
        public ImageSource ImgCaptchaSource { get => _ImgCaptchaSource; set { _ImgCaptchaSource = value; OnPropertyChanged("ImgCaptchaSource"); } }
        private string _KetQua;
        public string KetQua { get => _KetQua; set { _KetQua = value; OnPropertyChanged("KetQua"); } }
        private BridetraHttpClient ClientTraCuu;
        #endregion

        #region Kiểm tra mã số thuế
        private string _Mst_Kiem_Tra;
        public string Mst_Kiem_Tra { get => _Mst_Kiem_Tra; set { _Mst_Kiem_Tra = value; OnPropertyChanged("Mst_Kiem_Tra"); } }
        private ObservableCollection<Invoice> _ListMst = new ObservableCollection<Invoice>();
        public ObservableCollection<Invoice> ListMst { get => _ListMst; set { _ListMst = value; OnPropertyChanged("ListMst"); } }
        private CheckNguoiBanViewModel _CheckNguoiBan = new CheckNguoiBanViewModel();
        public CheckNguoiBanViewModel CheckNguoiBan { get => _CheckNguoiBan; }
        #endregion

        public CheckOtherViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return p != null; }, (p) =>
            {
                if (WindowCur != null) return;
                WindowCur = p as CheckOtherWindow;
                // Kinds of invoice of the portal's lookup (khmshdon).
                ListLoaiHdon = new ObservableCollection<PhanLoai>()
                {
                    new PhanLoai() { Id = "1", Ten_Loai = "Hóa đơn giá trị gia tăng" },
                    new PhanLoai() { Id = "2", Ten_Loai = "Hóa đơn bán hàng" },
                    new PhanLoai() { Id = "3", Ten_Loai = "Hóa đơn bán tài sản công" },
                    new PhanLoai() { Id = "4", Ten_Loai = "Hóa đơn bán hàng dự trữ quốc gia" },
                    new PhanLoai() { Id = "5", Ten_Loai = "Tem, vé, thẻ, phiếu thu và các chứng từ khác" },
                    new PhanLoai() { Id = "6", Ten_Loai = "Phiếu xuất kho" }
                };
                SelectedLoaiHdon = ListLoaiHdon.First();
                WindowCur.cbLoai_Hdon.IsAllowEmpty = false;
                WindowCur.cbLoai_Hdon.IsLookUp = false;
                WindowCur.cbLoai_Hdon.ShowDataDefault(SelectedLoaiHdon, ListLoaiHdon);
                CheckNguoiBan.SetOwner(WindowCur, WindowCur.proBar2, ListMst);
                WindowCur.grdBrowser3.Children.Add(new WebBrowser() { Source = new Uri(BridetraHttpTraCuuNnt.UrlMstDn) });
                LayCaptcha();
            });

            FindCommand = new RelayCommand<object>((p) => { return WindowCur != null; }, (p) =>
            {
                if (string.IsNullOrWhiteSpace(Mst_Nban) || string.IsNullOrWhiteSpace(So_Hoa_Don) || string.IsNullOrWhiteSpace(Captcha))
                {
                    MessageBox.Show("Hãy nhập MST người bán, số hóa đơn và mã captcha!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                TraCuuHoaDon();
            });

            StartCommand = new RelayCommand<object>((p) => { return WindowCur != null && !CheckNguoiBan.IsRunning; }, (p) =>
            {
                ListMst.Clear();
                foreach (string mst in Regex.Split(Mst_Kiem_Tra ?? "", @"[\s,;]+").Where(x => x.Length > 0).Distinct())
                {
                    ListMst.Add(new Invoice() { Mst_Nban = mst, Ngay_Hoa_Don = DateTime.Today });
                }
                CheckNguoiBan.LayThongTinDaLuu(ListMst);
                CheckNguoiBan.BatDauKiemTra(ListMst.Select(x => x.Mst_Nban));
            });

            ExportCommand = new RelayCommand<object>((p) => { return ListMst.Count > 0 && !CheckNguoiBan.IsRunning; }, (p) =>
            {
                CheckNguoiBanViewModel.ExportExcel(ListMst);
            });
        }

        /// <summary>
        /// A new session of the portal and its captcha.
        /// </summary>
        private void LayCaptcha()
        {
            WindowCur.btnFind.IsEnabled = false;
            WindowCur.proBarButton.IsIndeterminate = true;
            ClientTraCuu = BridetraHttpToThue.KhoiTaoHttpToTax();
            string pathCaptcha = Environment.CurrentDirectory + "\\temp\\captcha";
            new Thread(() =>
            {
                string result = BridetraHttpToThue.GetCaptCha(ClientTraCuu, pathCaptcha).Result;
                WindowCur.Dispatcher.Invoke(() =>
                {
                    if (result.StartsWith("ERRO"))
                    {
                        KetQua = result.Substring(5).Trim();
                    }
                    else
                    {
                        try
                        {
                            ImgCaptchaSource = BridetraHttpToThue.LoadSvg(pathCaptcha + "\\captchar.svg");
                        }
                        catch (Exception ex)
                        {
                            BridetraLibrary.CreateLogFile(ex.ToString());
                        }
                    }
                    Captcha = "";
                    WindowCur.btnFind.IsEnabled = true;
                    WindowCur.proBarButton.IsIndeterminate = false;
                });
            })
            { IsBackground = true }.Start();
        }

        private void TraCuuHoaDon()
        {
            WindowCur.btnFind.IsEnabled = false;
            WindowCur.proBar1.IsIndeterminate = true;
            KetQua = "Đang tra cứu với hoadondientu.gdt.gov.vn...";
            string khmshdon = SelectedLoaiHdon?.Id ?? "1";
            new Thread(() =>
            {
                string result = BridetraHttpToThue.TraCuuHoaDon(ClientTraCuu, khmshdon, Mst_Nban, So_Seri, So_Hoa_Don, TTien_Thue, TTien_Ttoan, Captcha).Result;
                string sKetQua;
                if (result.StartsWith("ERRO"))
                {
                    // "ERRO: text" is the client's own message; "ERRO - json" is the portal's reply.
                    sKetQua = result.StartsWith("ERRO:") ? result.Substring(5).Trim() : BridetraHttpToThue.GetMessageFromJson(result.Length > 7 ? result.Substring(7) : "", "Không tìm thấy hóa đơn!");
                }
                else
                {
                    try
                    {
                        Invoice inv = InvoiceModel.Instance.JsonToRelateInvoice("[" + result + "]").First();
                        sKetQua = string.Format("Tồn tại hóa đơn ký hiệu {0}, số {1}, ngày {2} của {3}\nTrạng thái: {4}\nKết quả kiểm tra: {5}",
                            inv.So_Seri, inv.So_Hoa_Don, BridetraLibrary.DateTimeToString(inv.Ngay_Hoa_Don, true), inv.Ten_Nban, inv.Trang_Thai, inv.TThai_Xly);
                    }
                    catch
                    {
                        sKetQua = "Không tìm thấy hóa đơn!";
                    }
                }
                WindowCur.Dispatcher.Invoke(() =>
                {
                    KetQua = sKetQua;
                    WindowCur.proBar1.IsIndeterminate = false;
                    // A captcha serves one lookup.
                    LayCaptcha();
                });
            })
            { IsBackground = true }.Start();
        }
    }
}
