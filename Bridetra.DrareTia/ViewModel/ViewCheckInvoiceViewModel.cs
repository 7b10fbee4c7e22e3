/*
 * Backs a WPF window that shows one invoice and a set of checks on it, each drawn as an icon
 * (verify, warning or disabled bitmap) with a caption, plus an overall status text and colour.
 * When the window loads, the loaded command copies the invoice's fields and checks the buyer name
 * and address acceptance, the seller's certificate JSON, the signing, code-issue and invoice
 * dates, and an EscapeCompanyModel lookup. It then starts one worker that reads stored seller tax
 * data and another, through SetStartFindTaxCode, that downloads a captcha. With that captcha the
 * user can run a live seller lookup whose HTML answer is parsed, saved and shown by
 * UpdateInfoNban. Toggle handlers write buyer name and address acceptance onto the invoice and
 * post it to a server, and the workers finish by handing UI updates to the window's Dispatcher.
 */
namespace Bridetra.DrareTia.ViewModel
{
    #region Using
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Controls.Primitives;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.IO;
    using Bridetra.BaseViewModel;
    using Bridetra.Lib;
    using System;
    using Bridetra.Resource;
    using System.Text.RegularExpressions;
    using Bridetra.Controls;
    using System.Threading;
    using Bridetra.DrareTia.Model;
    using Bridetra.DrareTia.DTO;
    using System.Media;
    using System.Drawing;
    using Newtonsoft.Json.Linq;
    using System.Text;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using System.Runtime.Serialization.Json;
    using System.Xml;
    #endregion
    /// <summary>
    /// Every property setter in this class calls BaseViewModel's OnPropertyChanged, even when the
    /// value is unchanged, so bound controls refresh on each assignment.
    /// </summary>
    public class ViewCheckInvoiceViewModel : BaseViewModel
    {
        #region NTN
        /// <summary>
        /// Must run before anything else: it stores the window in WindowCur, and the other
        /// commands, the toggle handlers and SetStartFindTaxCode all dereference WindowCur and
        /// SelectedItem.
        /// </summary>
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        /// <summary>
        /// Runs the live seller lookup with the captcha text the user typed into TcNnt_Captcha.
        /// </summary>
        public ICommand TraCuuNntCommand { get; set; }
        /// <summary>
        /// The invoice handed over by the window; the toggles and seller lookups write acceptance
        /// flags and seller-check fields back onto this same object.
        /// </summary>
        private Invoice _SelectedItem;
        public Invoice SelectedItem { get => _SelectedItem; set { _SelectedItem = value; OnPropertyChanged("SelectedItem"); } }

        /// <summary>
        /// Made visible by GetInfoTaxCustomer when the lookup page answers with its red captcha
        /// warning; hidden again whenever a new lookup starts.
        /// </summary>
        private Visibility _VisibleWarnCaptcha;
        public Visibility VisibleWarnCaptcha { get => _VisibleWarnCaptcha; set { _VisibleWarnCaptcha = value; OnPropertyChanged("VisibleWarnCaptcha"); } }

        /// <summary>
        /// Visible while a captcha download is running; SetStartFindTaxCode shows it and collapses
        /// it once the download ends, with or without an error.
        /// </summary>
        private Visibility _VisibleBtnCaptcha;
        public Visibility VisibleBtnCaptcha { get => _VisibleBtnCaptcha; set { _VisibleBtnCaptcha = value; OnPropertyChanged("VisibleBtnCaptcha"); } }

        /// <summary>
        /// Bound to the captcha input and passed unchanged to GetInfoTaxCustomer; it is only valid
        /// for the most recently downloaded captcha image.
        /// </summary>
        private string _TcNnt_Captcha;
        public string TcNnt_Captcha { get => _TcNnt_Captcha; set { _TcNnt_Captcha = value; OnPropertyChanged("TcNnt_Captcha"); } }

        private ImageSource _ImgCaptchaSource;
        public ImageSource ImgCaptchaSource { get => _ImgCaptchaSource; set { _ImgCaptchaSource = value; OnPropertyChanged("ImgCaptchaSource"); } }

        /// <summary>
        /// Caption of the seller-status section: UpdateInfoNban rebuilds it with the check date,
        /// and SetStartFindTaxCode replaces it with a maintenance message after repeated captcha
        /// errors.
        /// </summary>
        private string _Title_KtNban;
        public string Title_KtNban { get => _Title_KtNban; set { _Title_KtNban = value; OnPropertyChanged("Title_KtNban"); } }


        /// <summary>
        /// Seller name, address, managing office and status as returned by a tax lookup, kept apart
        /// from Ten_Nban and Dchi_Nban, which come from the invoice.
        /// </summary>
        private string _Ten_Nban_Kt;
        public string Ten_Nban_Kt { get => _Ten_Nban_Kt; set { _Ten_Nban_Kt = value; OnPropertyChanged("Ten_Nban_Kt"); } }

        private string _Dchi_Nban_Kt;
        public string Dchi_Nban_Kt { get => _Dchi_Nban_Kt; set { _Dchi_Nban_Kt = value; OnPropertyChanged("Dchi_Nban_Kt"); } }

        private string _Ccuc_Nban;
        public string Ccuc_Nban { get => _Ccuc_Nban; set { _Ccuc_Nban = value; OnPropertyChanged("Ccuc_Nban"); } }

        private DateTime _Ngay_Cap_Ma;
        public DateTime Ngay_Cap_Ma { get => _Ngay_Cap_Ma; set { _Ngay_Cap_Ma = value; OnPropertyChanged("Ngay_Cap_Ma"); } }

        private string _Trang_Thai;
        public string Trang_Thai { get => _Trang_Thai; set { _Trang_Thai = value; OnPropertyChanged("Trang_Thai"); } }

        /// <summary>
        /// UpdateInfoNban counts the seller as active only when the lower-cased text contains "đang
        /// hoạt động"; any other text adds a warning.
        /// </summary>
        private string _Ttrang_Nban;
        public string Ttrang_Nban { get => _Ttrang_Nban; set { _Ttrang_Nban = value; OnPropertyChanged("Ttrang_Nban"); } }


        /// <summary>
        /// Icon and text for the tax-authority code row; both are set in the code-issue section of
        /// the loaded command.
        /// </summary>
        private ImageSource _MaCqt_ImgSour;
        public ImageSource MaCqt_ImgSour { get => _MaCqt_ImgSour; set { _MaCqt_ImgSour = value; OnPropertyChanged("MaCqt_ImgSour"); } }
        private string _Ma_Cqt;
        public string Ma_Cqt { get => _Ma_Cqt; set { _Ma_Cqt = value; OnPropertyChanged("Ma_Cqt"); } }

        /// <summary>
        /// Caption and icon of the check comparing the signing date with the invoice date.
        /// </summary>
        private string _Title_NgayKyLap;
        public string Title_NgayKyLap { get => _Title_NgayKyLap; set { _Title_NgayKyLap = value; OnPropertyChanged("Title_NgayKyLap"); } }
        private ImageSource _NgayKyLap_ImgSour;
        public ImageSource NgayKyLap_ImgSour { get => _NgayKyLap_ImgSour; set { _NgayKyLap_ImgSour = value; OnPropertyChanged("NgayKyLap_ImgSour"); } }

        /// <summary>
        /// Caption and icon of the check comparing the signing date with the code-issue date.
        /// </summary>
        private string _Title_NgayCapKy;
        public string Title_NgayCapKy { get => _Title_NgayCapKy; set { _Title_NgayCapKy = value; OnPropertyChanged("Title_NgayCapKy"); } }
        private ImageSource _NgayCapKy_ImgSour;
        public ImageSource NgayCapKy_ImgSour { get => _NgayCapKy_ImgSour; set { _NgayCapKy_ImgSour = value; OnPropertyChanged("NgayCapKy_ImgSour"); } }

        private string _Title_NgayCapMa;
        public string Title_NgayCapMa { get => _Title_NgayCapMa; set { _Title_NgayCapMa = value; OnPropertyChanged("Title_NgayCapMa"); } }
        private ImageSource _NgayCapMa_ImgSour;
        public ImageSource NgayCapMa_ImgSour { get => _NgayCapMa_ImgSour; set { _NgayCapMa_ImgSour = value; OnPropertyChanged("NgayCapMa_ImgSour"); } }


        /// <summary>
        /// Caption and icon of the check that the signing date lies inside the certificate's
        /// validity period.
        /// </summary>
        private string _Title_HlKy;
        public string Title_HlKy { get => _Title_HlKy; set { _Title_HlKy = value; OnPropertyChanged("Title_HlKy"); } }
        private ImageSource _HlKy_ImgSour;
        public ImageSource HlKy_ImgSour { get => _HlKy_ImgSour; set { _HlKy_ImgSour = value; OnPropertyChanged("HlKy_ImgSour"); } }

        /// <summary>
        /// Always set to the warning bitmap; whether it shows is governed by VisibleWarCks.
        /// </summary>
        private ImageSource _WarCks_ImgSour;
        public ImageSource WarCks_ImgSour { get => _WarCks_ImgSour; set { _WarCks_ImgSour = value; OnPropertyChanged("WarCks_ImgSour"); } }

        private string _Title_NgayKy;
        public string Title_NgayKy { get => _Title_NgayKy; set { _Title_NgayKy = value; OnPropertyChanged("Title_NgayKy"); } }
        /// <summary>
        /// Certificate subject CN, issuer CN, validity text and serial number parsed from Cks_Nban,
        /// or fixed explanatory text when the invoice has no certificate.
        /// </summary>
        private string _Subject_Cks;
        public string Subject_Cks { get => _Subject_Cks; set { _Subject_Cks = value; OnPropertyChanged("Subject_Cks"); } }

        private string _Ncc_Cks;
        public string Ncc_Cks { get => _Ncc_Cks; set { _Ncc_Cks = value; OnPropertyChanged("Ncc_Cks"); } }

        private string _HieuLuc_Cks;
        public string HieuLuc_Cks { get => _HieuLuc_Cks; set { _HieuLuc_Cks = value; OnPropertyChanged("HieuLuc_Cks"); } }
        private string _Serial_Cks;
        public string Serial_Cks { get => _Serial_Cks; set { _Serial_Cks = value; OnPropertyChanged("Serial_Cks"); } }

        /// <summary>
        /// Icons and captions for the buyer address and name rows; they start as warning and turn
        /// to verify only when the matching acceptance flag is true.
        /// </summary>
        private ImageSource _Dchi_ImgSour;
        public ImageSource Dchi_ImgSour { get => _Dchi_ImgSour; set { _Dchi_ImgSour = value; OnPropertyChanged("Dchi_ImgSour"); } }
        private ImageSource _Ten_ImgSour;
        public ImageSource Ten_ImgSour { get => _Ten_ImgSour; set { _Ten_ImgSour = value; OnPropertyChanged("Ten_ImgSour"); } }
        private string _Title_Ten;
        public string Title_Ten { get => _Title_Ten; set { _Title_Ten = value; OnPropertyChanged("Title_Ten"); } }
        private string _Title_Dchi;
        public string Title_Dchi { get => _Title_Dchi; set { _Title_Dchi = value; OnPropertyChanged("Title_Dchi"); } }
        private string _Title_TenDchi;
        public string Title_TenDchi { get => _Title_TenDchi; set { _Title_TenDchi = value; OnPropertyChanged("Title_TenDchi"); } }
        /// <summary>
        /// Mirror the invoice's IsCheckDc_Nmua and IsCheckTen_Nmua; the worker threads in the
        /// update methods read these copies to pick endpoints and icons.
        /// </summary>
        private bool _IsAcceptAdress;
        public bool IsAcceptAdress { get => _IsAcceptAdress; set { _IsAcceptAdress = value; OnPropertyChanged("IsAcceptAdress"); } }
        private bool _IsAcceptName;
        public bool IsAcceptName { get => _IsAcceptName; set { _IsAcceptName = value; OnPropertyChanged("IsAcceptName"); } }
        /// <summary>
        /// Follows Application Activated and Deactivated, which the constructor subscribes to.
        /// </summary>
        private bool _isAppActive = true;
        public bool IsAppActive { get => _isAppActive; set { _isAppActive = value; OnPropertyChanged("IsAppActive"); } }

        public event EventHandler ProcessWorkEvent;
        /// <summary>
        /// Both events are raised on the UI thread after the server update, with the invoice as
        /// sender.
        /// </summary>
        public event EventHandler AcceptNameEvent;
        public event EventHandler AcceptAddressEvent;
        #endregion
        /// <summary>
        /// Wires the application activation events and builds the commands; no checks run until the
        /// window invokes LoadedWindowCommand.
        /// </summary>
        public ViewCheckInvoiceViewModel()
        {
            Application.Current.Activated += (s, e) => {
                IsAppActive = true;
            };
            Application.Current.Deactivated += (s, e) => {
                IsAppActive = false;
            };
            // All evaluation sits in one try, so any exception, including the null WindowCur left
            // when the parameter is not a ViewCheckInvoiceWindow, stops the remaining checks and
            // is only logged.
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowCur = p as ViewCheckInvoiceWindow;
                try {
                    // Invoices whose seller tax code contains this value collapse the VisibleDvao
                    // section and skip both seller lookups on the background thread.
                    string mstNTNN = "9000000327";
                    SelectedItem = WindowCur.InvoiceCur;
                    // Accumulates the overall verdict: each check below can only turn it from
                    // false to true, never back.
                    bool isWarningInvoice = false;
                    So_Hoa_Don = SelectedItem.So_Hoa_Don;
                    So_Seri = SelectedItem.So_Seri;
                    Mau_So = SelectedItem.Mau_So;
                    Ngay_Hoa_Don = SelectedItem.Ngay_Hoa_Don;
                    Ngay_Ky = SelectedItem.Ngay_Ky;
                    Ngay_Cap_Ma = SelectedItem.Ngay_Cap_Ma;
                    Tien_Hang = SelectedItem.Tien_Tthue;
                    Tien_Thue = SelectedItem.Tien_Thue;
                    Tong_Tien = SelectedItem.Tong_Tien;
                    TThai_Xly = SelectedItem.TThai_Xly;
                    Trang_Thai = SelectedItem.Trang_Thai;
                    Ten_Nban = SelectedItem.Ten_Nban;
                    Mst_Nban = SelectedItem.Mst_Nban;
                    Dchi_Nban = SelectedItem.Dchi_Nban;
                    Ten_Nmua = SelectedItem.Ten_Nmua;
                    Mst_Nmua = SelectedItem.Mst_Nmua;
                    Dchi_Nmua = SelectedItem.Dchi_Nmua;
                    VisibleDvao = Visibility.Visible;
                    // VisibleDvao starts visible and is collapsed for Loai_Hoa_Don 2 or for a
                    // seller code containing mstNTNN.
                    if (SelectedItem.Loai_Hoa_Don == 2 || SelectedItem.Mst_Nban.Contains(mstNTNN)) {
                        VisibleDvao = Visibility.Collapsed;
                    }
                    #region Tên, địa chỉ người mua
                    Title_TenDchi = string.Format("Tên và địa chỉ người mua");
                    // minDateTime (1900-01-01) stands for "no date" throughout, so the check date
                    // is appended only for a real value.
                    if (SelectedItem.DateCheck_Nmua > minDateTime) {
                        Title_TenDchi = string.Format("{0} (Ngày kiểm tra: {1})", Title_TenDchi, BridetraLibrary.DateTimeToString(SelectedItem.DateCheck_Nmua, true));
                    }
                    // Defaults to the warning caption and icon; only an accepted address switches
                    // them to the plain caption and verify icon.
                    Title_Dchi = "Địa chỉ sai: ";
                    Dchi_ImgSour = bmpWarning;
                    IsAcceptAdress = SelectedItem.IsCheckDc_Nmua;
                    if (SelectedItem.IsCheckDc_Nmua) { //Nếu đã chấp nhận địa chỉ trên VAT thì trả về màu bình thường
                        Dchi_ImgSour = bmpVerify;
                        Title_Dchi = "Địa chỉ: ";
                    }
                    // For example, if the address is not accepted the flag becomes true here and
                    // stays true whatever the later checks find.
                    isWarningInvoice = (isWarningInvoice) ? true : !(SelectedItem.IsCheckDc_Nmua);
                    Title_Ten = "Tên sai: ";
                    Ten_ImgSour = bmpWarning;
                    IsAcceptName = SelectedItem.IsCheckTen_Nmua;
                    if (SelectedItem.IsCheckTen_Nmua) { //Nếu đã chấp nhận tên trên VAT thì trả về màu bình thường
                        Ten_ImgSour = bmpVerify;
                        Title_Ten = "Tên: ";
                    }
                    isWarningInvoice = (isWarningInvoice) ? true : !(SelectedItem.IsCheckTen_Nmua);
                    #endregion
                    #region Thông tin CKS
                    #region Ngày ký, nhà cung cấp chữ ký số, hiệu lực của chữ ký số
                    // A signing date at or before minDateTime is shown as a blank date pattern
                    // instead of 1900-01-01.
                    Title_NgayKy = BridetraLibrary.DateTimeToString(SelectedItem.Ngay_Ky, true);
                    if (SelectedItem.Ngay_Ky <= minDateTime) {
                        Title_NgayKy = ".../.../......";
                    }
                    // Cks_Nban is read as a JSON object with Subject, SerialNumber, Issuer,
                    // NotAfter and NotBefore keys; the datetime and text locals keep their
                    // defaults if any step fails.
                    if (!string.IsNullOrEmpty(SelectedItem.Cks_Nban))
                    {
                        DateTime datetimeTo = minDateTime;
                        DateTime datetimeFrom = minDateTime;
                        string Subject = "";
                        string Issuer = "";
                        string SerialNumber = "";
                        try {
                            // JsonReaderWriterFactory turns the JSON into an XML reader, so
                            // XElement.Load yields a root whose child elements are named after the
                            // JSON keys, which the XPath calls below select.
                            var stream = new MemoryStream(Encoding.UTF8.GetBytes(SelectedItem.Cks_Nban));
                            var quotas = new XmlDictionaryReaderQuotas();
                            // Step 1 - Convert JSON into XML
                            var jsonReader = JsonReaderWriterFactory.CreateJsonReader(stream, quotas);
                            XElement xml = XElement.Load(jsonReader);
                            // Step 2 - Read needed stuff with XPath
                            Subject = xml.XPathSelectElement("Subject").Value;
                            // Keeps the text between "CN=" and the next comma, e.g. "CN=Seller,
                            // O=Org, C=VN" becomes "Seller"; the issuer at 221 is cut the same
                            // way.
                            Subject = Subject.Substring(Subject.IndexOf("CN=") + 3);
                            Subject = Subject.Substring(0, Subject.IndexOf(","));
                            SerialNumber = xml.XPathSelectElement("SerialNumber").Value;
                            Issuer = xml.XPathSelectElement("Issuer").Value;
                            Issuer = Issuer.Substring(Issuer.IndexOf("CN=") + 3);
                            Issuer = Issuer.Substring(0, Issuer.IndexOf(","));
                            // The "T" separator is replaced, but only the first ten characters
                            // (yyyy-MM-dd) are parsed, with " 00:00:00" appended to match the
                            // format's literal tail, so both bounds fall at midnight.
                            var sNotAfter = xml.XPathSelectElement("NotAfter").Value.Replace("T", " ");
                            var sNotBefore = xml.XPathSelectElement("NotBefore").Value.Replace("T", " ");
                            datetimeTo = DateTime.ParseExact(sNotAfter.Substring(0, 10) + " 00:00:00", "yyyy-MM-dd 00:00:00", System.Globalization.CultureInfo.CurrentCulture);
                            datetimeFrom = DateTime.ParseExact(sNotBefore.Substring(0, 10) + " 00:00:00", "yyyy-MM-dd 00:00:00", System.Globalization.CultureInfo.CurrentCulture);
                        }
                        catch
                        {

                        }
                        // When parsing failed, both bounds are still minDateTime and the validity
                        // text shows them as such.
                        HieuLuc_Cks = string.Format("Từ ngày {0} đến ngày {1}", BridetraLibrary.DateTimeToString(datetimeFrom, true), BridetraLibrary.DateTimeToString(datetimeTo, true));
                        Subject_Cks = Subject;
                        Ncc_Cks = Issuer;
                        Serial_Cks = SerialNumber;
                        #region Xử lý ngày ký trên chữ ký số trùng khớp
                        // The check passes only when the invoice signing date lies within the
                        // inclusive range from NotBefore to NotAfter, both at midnight; with
                        // failed parsing both bounds are minDateTime.
                        Title_HlKy = "Hiện tại không kiểm tra được thông tin ngày hiệu lực của CKS";
                        HlKy_ImgSour = bmpWarning;
                        if (Ngay_Ky >= datetimeFrom && Ngay_Ky <= datetimeTo) {
                            HlKy_ImgSour = bmpVerify;
                            Title_HlKy = "Ngày ký hợp lệ (Tại thời điểm ký CKS còn hiệu lực)";
                        }
                        // The warning is detected by comparing against the bmpWarning instance
                        // itself, so these bitmap fields must not be replaced with new objects.
                        isWarningInvoice = (isWarningInvoice) ? true : (HlKy_ImgSour==bmpWarning);
                        #endregion
                        #region Xử lý chứ ký số trùng với thông tin người bán
                        // The comparison is exact and case-sensitive after trimming; any
                        // difference between the certificate CN and the invoice seller name shows
                        // the warning row.
                        WarCks_ImgSour = bmpWarning;
                        VisibleWarCks = Visibility.Collapsed;
                        if (!Subject_Cks.Trim().Equals(Ten_Nban.Trim())) { //Tên chữ ký số không trùng với tên người bán trên hóa đơn
                            VisibleWarCks = Visibility.Visible;
                        }
                        #endregion
                    }
                    else {
                        // With no certificate, IsKtra_Thue picks the wording: when true the fields
                        // say no certificate information exists and the invoice is flagged; when
                        // false they say the data has not yet been checked against the portal
                        // named in the text, and no flag is added.
                        if (SelectedItem.IsKtra_Thue)
                        {
                            HieuLuc_Cks = "Không có thông tin về CKS người bán";
                            Subject_Cks = "Không có thông tin về CKS người bán";
                            Ncc_Cks = "Không có thông tin về CKS người bán";
                            Serial_Cks = "Không có thông tin về CKS người bán";
                            Title_HlKy = "Hiệu lực của ngày ký: Không kiểm tra được vì không có thông tin CKS";
                            HlKy_ImgSour = bmpVerifyDis;
                            NgayCapMa_ImgSour = bmpWarning;
                            isWarningInvoice = (isWarningInvoice) ? true : true;
                        }
                        else if (!SelectedItem.IsKtra_Thue)
                        {
                            HieuLuc_Cks = "Chưa kiểm tra với dữ liệu trên hoadondientu.gdt.gov.vn";
                            Subject_Cks = "Chưa kiểm tra với dữ liệu trên hoadondientu.gdt.gov.vn";
                            Ncc_Cks = "Chưa kiểm tra với dữ liệu trên hoadondientu.gdt.gov.vn";
                            Serial_Cks = "Chưa kiểm tra với dữ liệu trên hoadondientu.gdt.gov.vn";
                            Title_HlKy = "Hiệu lực của ngày ký: Chưa kiểm tra được với dữ liệu trên hoadondientu.gdt.gov.vn";
                            HlKy_ImgSour = bmpVerifyDis;
                            NgayCapMa_ImgSour = bmpVerifyDis;
                        }
                    }
                    #endregion
                    #region Ngày cấp mã
                    Title_NgayCapMa = ".../.../......";
                    // Date-only copies, so a signature at 09:00 and a code issued at 17:00 on the
                    // same day compare equal.
                    DateTime date_ngay_cap_ma = new DateTime(SelectedItem.Ngay_Cap_Ma.Year, SelectedItem.Ngay_Cap_Ma.Month, SelectedItem.Ngay_Cap_Ma.Day, 0, 0, 0);
                    DateTime date_ngay_ky = new DateTime(SelectedItem.Ngay_Ky.Year, SelectedItem.Ngay_Ky.Month, SelectedItem.Ngay_Ky.Day, 0, 0, 0);
                    // Only a real code-issue date turns this icon to verify; otherwise it keeps
                    // whatever the certificate section assigned.
                    if (date_ngay_cap_ma > minDateTime) { //Ngày cấp mã đầy đủ
                        NgayCapMa_ImgSour = bmpVerify;
                        Title_NgayCapMa = BridetraLibrary.DateTimeToString(date_ngay_cap_ma, true);
                    }
                    // Branch order matters: matching dates win first, then an empty signing date,
                    // then an empty code-issue date; if both exist and differ, the warning set
                    // here remains. This result does not feed isWarningInvoice.
                    NgayCapKy_ImgSour = bmpWarning;
                    Title_NgayCapKy = String.Format("Ngày ký khác ngày cấp mã (ngày ký: {0}; ngày cấp mã: {1})", BridetraLibrary.DateTimeToString(SelectedItem.Ngay_Ky, true), BridetraLibrary.DateTimeToString(SelectedItem.Ngay_Cap_Ma, true));
                    if (date_ngay_ky == date_ngay_cap_ma && date_ngay_ky > minDateTime) { //Ngày ký trong hóa đơn = ngày cấp mã
                        NgayCapKy_ImgSour = bmpVerify;
                        Title_NgayCapKy = String.Format("Ngày ký trùng với ngày cấp mã (ngày {0})", BridetraLibrary.DateTimeToString(SelectedItem.Ngay_Ky, true));
                    }
                    else if (date_ngay_ky <= minDateTime) { //Ngày ký trống
                        NgayCapKy_ImgSour = bmpVerifyDis;
                        Title_NgayCapKy = "Ngày ký trống - Không kiểm tra được ngày ký và ngày cấp mã";
                    }
                    else if (date_ngay_cap_ma <= minDateTime) {//Không có ngày cấp mã    
                        NgayCapKy_ImgSour = bmpVerifyDis;
                        if (SelectedItem.IsKtra_Thue)
                        {
                            Title_NgayCapKy = "Ngày cấp mã trống - Không kiểm tra được ngày ký và ngày cấp mã";
                        }
                        else {
                            Title_NgayCapKy = "Ngày cấp mã và ngày ký: Chưa kiểm tra được với dữ liệu trên hoadondientu.gdt.gov.vn";
                        }
                    }
                    // This processing state overrides the code and date rows, marking them all as
                    // verified with explanatory captions.
                    if (TThai_Xly.Equals("Tổng cục thuế đã nhận không mã")) {
                        MaCqt_ImgSour = bmpVerify;
                        Ma_Cqt = "Tổng cục thuế đã nhận không mã";
                        NgayCapMa_ImgSour = bmpVerify;
                        Title_NgayCapMa = ".../.../......";
                        NgayCapKy_ImgSour = bmpVerify;
                        Title_NgayCapKy = "Ngày cấp mã trống (Tổng cục thuế đã nhận không mã)";
                    }
                    else {
                        // Otherwise Ma_Cqt is replaced only when the invoice carries a code, and
                        // the icon is verify either way.
                        MaCqt_ImgSour = bmpVerify;
                        if (!string.IsNullOrEmpty(SelectedItem.Ma_Cqt)) {
                            Ma_Cqt = SelectedItem.Ma_Cqt;
                        }
                    }
                    #endregion
                    #region
                    // Signing date against invoice date, both compared as whole days.
                    NgayKyLap_ImgSour = bmpWarning;
                    Title_NgayKyLap = String.Format("Ngày ký khác ngày hóa đơn (ngày ký: {0}; ngày hóa đơn: {1})", BridetraLibrary.DateTimeToString(SelectedItem.Ngay_Ky, true), BridetraLibrary.DateTimeToString(Ngay_Hoa_Don, true));
                    DateTime date_ngay_hoa_don = new DateTime(SelectedItem.Ngay_Hoa_Don.Year, SelectedItem.Ngay_Hoa_Don.Month, SelectedItem.Ngay_Hoa_Don.Day, 0, 0, 0);
                    if (date_ngay_ky == date_ngay_hoa_don) { //Ngày ký trong hóa đơn = ngày hóa đơn 
                        NgayKyLap_ImgSour = bmpVerify;
                        Title_NgayKyLap = String.Format("Ngày ký trùng với ngày hóa đơn (ngày {0})", BridetraLibrary.DateTimeToString(SelectedItem.Ngay_Ky, true));
                    }
                    else if (date_ngay_ky <= minDateTime) { //Ngày ký trống
                        NgayKyLap_ImgSour = bmpVerifyDis;
                        Title_NgayKyLap = "Ngày ký trống - Không kiểm tra được ngày ký và ngày hóa đơn";
                    }
                    // Any difference sets the flag, including an empty signing date (minDateTime)
                    // against a real invoice date.
                    isWarningInvoice = (isWarningInvoice) ? true : (date_ngay_ky != date_ngay_hoa_don);
                    #endregion
                    #endregion
                    // The escape row stays hidden unless the lookup below finds a record.
                    VsbEscStatus = Visibility.Collapsed;
                    #region Kiểm tra tình trạng bỏ trốn
                    try { 
                        // A record counts as a hit only if it carries a non-empty Ma_So_Thue;
                        // lookup exceptions are logged and add no warning.
                        var objEscape = EscapeCompanyModel.Instance.GetItemModel_ByMst(SelectedItem.Mst_Nban);
                        if (objEscape != null && !string.IsNullOrEmpty(objEscape.Ma_So_Thue)) {
                            Escape_Status = string.Format("Thuộc diện bỏ trốn theo (theo {0}) - Dữ liệu tham khảo cần kiểm tra lại", objEscape.Van_Ban);
                            VsbEscStatus = Visibility.Visible;
                            isWarningInvoice = (isWarningInvoice) ? true : true;
                        }
                    }
                    catch (Exception ex) { BridetraLibrary.CreateLogFile(ex.ToString(), ""); }
                    #endregion
                    #region Cảnh bảo cần kiểm tra
                    // A first verdict shown while the seller check runs; the background thread
                    // recomputes it after adding the seller-status result.
                    if (isWarningInvoice) {
                        ColorInvoice = new BrushConverter().ConvertFromString(sColorWarning) as SolidColorBrush;
                        StatusInvoice = "CẢNH BÁO CẦN KIỂM TRA";
                    }
                    else {
                        ColorInvoice = new BrushConverter().ConvertFromString(sColorVerified) as SolidColorBrush;
                        StatusInvoice = "HÓA ĐƠN HỢP LỆ";
                    }
                    #endregion
                    // SetStartFindTaxCode re-enables grdCaptCha in its finally block, so the
                    // disable at 361 must come after that call; the grid is unlocked again when
                    // the stored seller lookup completes.
                    WindowCur.grdProBar.Visibility = Visibility.Visible;
                    WindowCur.grdChkNban.Visibility = Visibility.Collapsed;
                    SetStartFindTaxCode();
                    VisibleWarnCaptcha = Visibility.Collapsed;
                    WindowCur.grdCaptCha.IsEnabled = false;
                    // Reads stored seller data through TaxCusModel.GetListModel without a captcha,
                    // copies a match that has a name into this view model and the invoice, then
                    // renders the seller section on the UI thread. isWarningInvoice is the
                    // captured local, so earlier flags carry over.
                    Thread ThreadTraCuu = new Thread(() => {
                        try
                        {
                            if (!SelectedItem.Mst_Nban.Contains(mstNTNN)) {
                                var cus = new TaxCus();
                                string mst = SelectedItem.Mst_Nban;
                                if (!string.IsNullOrEmpty(mst))
                                {
                                    List<TaxCus> lstInput = new List<TaxCus>();
                                    lstInput.Add(new TaxCus() { Ma_So_Thue = mst });
                                    // When the list is empty, FirstOrDefault yields null, reading
                                    // it below throws into the catch, and the UI block still runs.
                                    cus = Bridetra.DrareTia.Model.TaxCusModel.Instance.GetListModel(lstInput).FirstOrDefault();
                                };
                                if (!string.IsNullOrEmpty(cus.Ten_Doi_Tuong))
                                {
                                    Ttrang_Nban = cus.Tinh_Trang;
                                    Ten_Nban_Kt = cus.Ten_Doi_Tuong;
                                    Dchi_Nban_Kt = cus.Dia_Chi;
                                    Ccuc_Nban = cus.Ccuc_Qly;
                                    SelectedItem.IsKtra_Nban = true;
                                    SelectedItem.DateCheck_Nban = cus.Ngay_Ktra;
                                    SelectedItem.Ccuc_Nban = cus.Ccuc_Qly;
                                    SelectedItem.Ttrang_Nban = cus.Tinh_Trang;
                                }
                            }
                            
                        }
                        catch (Exception ex) {
                            BridetraLibrary.CreateLogFile("ViewCheckInvoiceViewModel/n" + ex.ToString(), "");
                        }
                        #region Kiểm tra thông tin người bán
                        // Dispatcher.Invoke blocks this worker until the UI thread has finished
                        // the block.
                        WindowCur.Dispatcher.Invoke(() =>
                        {
                            try {
                                if (!SelectedItem.Mst_Nban.Contains(mstNTNN)) {
                                    // UpdateInfoNban returns the flag passed in, turned true when
                                    // the seller is not active.
                                    isWarningInvoice = UpdateInfoNban(isWarningInvoice);
                                }
                                if (isWarningInvoice) {
                                    ColorInvoice = new BrushConverter().ConvertFromString(sColorWarning) as SolidColorBrush;
                                    StatusInvoice = "CẢNH BÁO CẦN KIỂM TRA";
                                }
                                else {
                                    ColorInvoice = new BrushConverter().ConvertFromString(sColorVerified) as SolidColorBrush;
                                    StatusInvoice = "HÓA ĐƠN HỢP LỆ";
                                }
                            }
                            catch (Exception ex) {
                                BridetraLibrary.CreateLogFile(ex.ToString(), "");
                            }
                            // Always runs, even after a logged failure, so the progress bar never
                            // stays up.
                            WindowCur.grdProBar.Visibility = Visibility.Collapsed;
                            WindowCur.grdChkNban.Visibility = Visibility.Visible;
                            WindowCur.grdCaptCha.IsEnabled = true;
                        });
                        #endregion
                    });
                    ThreadTraCuu.IsBackground = true;
                    ThreadTraCuu.Start();
                }
                catch(Exception ex) 
                {
                    BridetraLibrary.CreateLogFile(ex.ToString(), "");
                }
            });
            // Casts the parameter directly; anything other than a ViewCheckInvoiceWindow throws
            // here.
            CloseCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                (p as ViewCheckInvoiceWindow).Close();
            });
            #region Tra cứu thuế

            // Starts isWarningInvoice at false and never recolours the overall status; only the
            // seller section is refreshed.
            TraCuuNntCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowCur.grdProBar.Visibility = Visibility.Visible;
                WindowCur.grdChkNban.Visibility = Visibility.Collapsed;
                VisibleWarnCaptcha = Visibility.Collapsed;
                WindowCur.grdCaptCha.IsEnabled = false;
                bool isWarningInvoice = false; string sResultSave = "";
                Thread threadData = new Thread(() => {
                    // Uses the shared BridetraTcNntHttpClient session that downloaded the current
                    // captcha, so the typed text must match that image.
                    var cus = GetInfoTaxCustomer(SelectedItem.Mst_Nban, TcNnt_Captcha);
                    // Null, or a record with no name (a rejected captcha), leaves the invoice and
                    // stored data untouched.
                    if (cus != null && !string.IsNullOrEmpty(cus.Ten_Doi_Tuong))
                    {
                        Ttrang_Nban = cus.Tinh_Trang;
                        Ten_Nban_Kt = cus.Ten_Doi_Tuong;
                        Dchi_Nban_Kt = cus.Dia_Chi;
                        Ccuc_Nban = cus.Ccuc_Qly;
                        SelectedItem.IsKtra_Nban = true;
                        SelectedItem.Ccuc_Nban = cus.Ccuc_Qly;
                        SelectedItem.Ttrang_Nban = cus.Tinh_Trang;
                        SelectedItem.DateCheck_Nban = cus.Ngay_Ktra;
                        // The fresh result is saved through TaxCusModel and the returned status
                        // string is only logged.
                        sResultSave = TaxCusModel.Instance.InsertUpdateData(cus);
                        BridetraLibrary.CreateLogFile("sResultSave:" + sResultSave, "");
                    }
                    WindowCur.Dispatcher.Invoke(() => {
                        #region Trường hợp lỗi thì cần lather captcha mới
                        // SetStartFindTaxCode builds a new HTTP client with cleared TokenKey and
                        // CKey, so the next lookup needs the text of the newly fetched image.
                        SetStartFindTaxCode();
                        #endregion
                        isWarningInvoice = UpdateInfoNban(isWarningInvoice);
                        WindowCur.grdProBar.Visibility = Visibility.Collapsed;
                        WindowCur.grdChkNban.Visibility = Visibility.Visible;
                        WindowCur.grdCaptCha.IsEnabled = true;
                    });
                });
                threadData.IsBackground = true;
                threadData.Start();
            });
            #endregion
        }

        private Visibility _VisibleDvao;
        public Visibility VisibleDvao { get => _VisibleDvao; set { _VisibleDvao = value; OnPropertyChanged("VisibleDvao"); } }

        private Visibility _VisibleWarCks;
        public Visibility VisibleWarCks { get => _VisibleWarCks; set { _VisibleWarCks = value; OnPropertyChanged("VisibleWarCks"); } }
        private string _TThai_Xly;
        public string TThai_Xly { get => _TThai_Xly; set { _TThai_Xly = value; OnPropertyChanged("TThai_Xly"); } }


        private DateTime _Ngay_Ky;
        public DateTime Ngay_Ky { get => _Ngay_Ky; set { _Ngay_Ky = value; OnPropertyChanged("Ngay_Ky"); } }

        private DateTime _Ngay_Hoa_Don;
        public DateTime Ngay_Hoa_Don { get => _Ngay_Hoa_Don; set { _Ngay_Hoa_Don = value; OnPropertyChanged("Ngay_Hoa_Don"); } }

        private string _Mau_So;
        public string Mau_So { get => _Mau_So; set { _Mau_So = value; OnPropertyChanged("Mau_So"); } }

        private string _So_Seri;
        public string So_Seri { get => _So_Seri; set { _So_Seri = value; OnPropertyChanged("So_Seri"); } }

        private string _So_Hoa_Don;
        public string So_Hoa_Don { get => _So_Hoa_Don; set { _So_Hoa_Don = value; OnPropertyChanged("So_Hoa_Don"); } }

        private decimal _Tien_Hang;
        public decimal Tien_Hang { get => _Tien_Hang; set { _Tien_Hang = value; OnPropertyChanged("Tien_Hang"); } }

        private decimal _Tien_Thue;
        public decimal Tien_Thue { get => _Tien_Thue; set { _Tien_Thue = value; OnPropertyChanged("Tien_Thue"); } }

        private decimal _Tong_Tien;
        public decimal Tong_Tien { get => _Tong_Tien; set { _Tong_Tien = value; OnPropertyChanged("Tong_Tien"); } }

        private string _Mst_Nmua;
        public string Mst_Nmua { get => _Mst_Nmua; set { _Mst_Nmua = value; OnPropertyChanged("Mst_Nmua"); } }

        private string _Ten_Nmua;
        public string Ten_Nmua { get => _Ten_Nmua; set { _Ten_Nmua = value; OnPropertyChanged("Ten_Nmua"); } }

        private string _Dchi_Nmua;
        public string Dchi_Nmua { get => _Dchi_Nmua; set { _Dchi_Nmua = value; OnPropertyChanged("Dchi_Nmua"); } }

        private string _Mst_Nban;
        public string Mst_Nban { get => _Mst_Nban; set { _Mst_Nban = value; OnPropertyChanged("Mst_Nban"); } }

        private string _Ten_Nban;
        public string Ten_Nban { get => _Ten_Nban; set { _Ten_Nban = value; OnPropertyChanged("Ten_Nban"); } }

        private string _Dchi_Nban;
        public string Dchi_Nban { get => _Dchi_Nban; set { _Dchi_Nban = value; OnPropertyChanged("Dchi_Nban"); } }

        private string _Escape_Status;
        public string Escape_Status { get => _Escape_Status; set { _Escape_Status = value; OnPropertyChanged("Escape_Status"); } }

        private Visibility _VsbEscStatus;
        public Visibility VsbEscStatus { get => _VsbEscStatus; set { _VsbEscStatus = value; OnPropertyChanged("VsbEscStatus"); } }

        /// <summary>
        /// Each toggle handler sets the flag on the invoice first, because the update methods copy
        /// it into IsAcceptName or IsAcceptAdress before posting.
        /// </summary>
        public void togName_Checked(object sender, RoutedEventArgs e)
        {
            SelectedItem.IsCheckTen_Nmua = true;
            UpdateAcceptTenNban();

        }
        public void togName_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectedItem.IsCheckTen_Nmua = false;
            UpdateAcceptTenNban();
        }
        public void togAddress_Checked(object sender, RoutedEventArgs e)
        {
            SelectedItem.IsCheckDc_Nmua = true;
            UpdateAcceptDchiNban();
        }
        public void togAddress_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectedItem.IsCheckDc_Nmua = false;
            UpdateAcceptDchiNban();
        }
        #region Code NTN
        /// <summary>
        /// Overall verdict text and brush, set together from isWarningInvoice using sColorWarning
        /// or sColorVerified.
        /// </summary>
        public string StatusInvoice { get => _StatusInvoice; set { _StatusInvoice = value; OnPropertyChanged("StatusInvoice"); } }
        string _StatusInvoice;
        public string ProcessDetail { get => _ProcessDetail; set { _ProcessDetail = value; OnPropertyChanged("ProcessDetail"); } }
        string _ProcessDetail;
        public ViewCheckInvoiceWindow WindowCur { get => _WindowCur; set { _WindowCur = value; OnPropertyChanged("WindowCur"); } }
        ViewCheckInvoiceWindow _WindowCur;
        /// <summary>
        /// Freshness of the seller check; UpdateInfoNban sets it to unchecked, needs rechecking, or
        /// checked.
        /// </summary>
        public string StringCheckNban { get { return _StringCheckNban; } set { _StringCheckNban = value; OnPropertyChanged("StringCheckNban"); } }
        private string _StringCheckNban;

        public System.Windows.Media.Brush ColorInvoice { get => _ColorInvoice; set { _ColorInvoice = value; OnPropertyChanged("ColorInvoice"); } }
        System.Windows.Media.Brush _ColorInvoice;
        public System.Windows.Media.Brush ColorCheckNban { get => _ColorCheckNban; set { _ColorCheckNban = value; OnPropertyChanged("ColorCheckNban"); } }
        System.Windows.Media.Brush _ColorCheckNban;
        public System.Windows.Media.Brush ColorStatusNban { get => _ColorStatusNban; set { _ColorStatusNban = value; OnPropertyChanged("ColorStatusNban"); } }
        System.Windows.Media.Brush _ColorStatusNban;
        #endregion
        #region TraCuuNnt
        /// <summary>
        /// Locks the lookup button, replaces the HTTP client, and downloads a captcha on a worker
        /// thread; the result handling runs on the UI thread and retries itself on a result
        /// starting with "ERRO".
        /// </summary>
        void SetStartFindTaxCode()
        {
            try
            {
                WindowCur.btnTraCuu.IsEnabled = false;
                VisibleBtnCaptcha = Visibility.Visible;
                // A new client each time discards any previous lookup session.
                BridetraTcNntHttpClient = BridetraHttpToThue.KhoiTaoHttpToTax();
                BridetraTcNntHttpClient.TokenKey = "";
                BridetraTcNntHttpClient.CKey = "";
                Thread ThRunnable = new Thread(() =>
                {
                    // The image is written under temp\captcha in the current working directory,
                    // which depends on how the process was started.
                    string sPathCaptcha = Environment.CurrentDirectory + "\\temp\\captcha";
                    // Blocking on .Result holds only this worker, not the UI thread.
                    string sResult = BridetraHttpTraCuuNnt.GetCaptCha_TraCuuNnt(BridetraTcNntHttpClient, sPathCaptcha).Result;
                    WindowCur.Dispatcher.Invoke(() =>
                    {
                        // step is only ever incremented, so the five-retry budget covers every
                        // fetch made by this view model: errors at step 0 to 4 retry, and an error
                        // at step 5 or more shows the maintenance title.
                        if (sResult.Substring(0, 4).Equals("ERRO") && step < 5)
                        {
                            BridetraLibrary.CreateLogFile("SetStartFindTaxCode" + step.ToString() + ":" + sResult, "");
                            step++;
                            // The retry fetches its own captcha and unlocks the form itself.
                            SetStartFindTaxCode();
                            return;
                        }
                        if (sResult.Substring(0, 4).Equals("ERRO") && step >= 5)
                        {
                            Title_KtNban = "Tra cứu tình trạng hoạt động của người bán (Đang bảo trì HT...)";
                        }
                        else
                        {
                            // The fetch stores the decoded image on the client, which is copied
                            // here for the bound Image control.
                            ImgCaptchaSource = BridetraTcNntHttpClient.ImgCaptchaSource;
                        }
                        WindowCur.btnTraCuu.IsEnabled = true;
                        VisibleBtnCaptcha = Visibility.Collapsed;
                    });
                });
                ThRunnable.IsBackground = true;
                ThRunnable.Start();
            }
            catch (Exception ex)
            {
                Title_KtNban = "Tra cứu tình trạng hoạt động của người bán (Đang bảo trì HT...)";
                BridetraLibrary.CreateLogFile(ex.ToString(), "");
            }
            finally {
                // This runs as soon as the worker starts, not when the captcha arrives, so the
                // grid is enabled before the image appears.
                WindowCur.grdCaptCha.IsEnabled = true;
            }
        }

        #endregion
        // Trang tra cứu người bán
        
        private TaxCus GetInfoTaxCustomer(string maSoThue, string sCaptcha)
        {
            TaxCus cus = new TaxCus();
            // Each result gets a new Guid and a UTC check time before the request is sent, so a
            // failed lookup still yields those values on the record.
            cus.Id = Guid.NewGuid().ToString();
            cus.Ngay_Ktra = BridetraLibrary.GetDatetimeUtc();
            cus.IsActive = true;
            cus.Dien_Thoai = "";
            cus.Email = "";
            cus.Ma_So_Thue = maSoThue;
            string url = string.Format("https://tracuunnt.gdt.gov.vn/tcnnt/mstdn.jsp");
            string sResult = "";
            try
            {
                sResult = BridetraHttpTraCuuNnt.PostDataTraCuuNnt(url, maSoThue, sCaptcha, BridetraTcNntHttpClient).Result;
            }
            catch (Exception bridetraEx)
            {
                BridetraLibrary.CreateLogFile(bridetraEx.ToString(), "");
            };
            if (string.IsNullOrEmpty(sResult))
            {
                return null;
            }
            BridetraLibrary.CreateLogFile("sResult: " + sResult, "");
            // A red paragraph starting with "Vui" marks a rejected captcha; the warning property
            // is set from this worker thread.
            if (Regex.Matches(sResult, "<p style='color:red;'>Vui(.*?)</p>", RegexOptions.Singleline).Count > 0)
            {
                sResult = "";
                VisibleWarnCaptcha = Visibility.Visible;
            }
            else
            {
                // Takes the first table whose class attribute is ta_border, then its first row of
                // six td cells: index, tax code, name, address, managing office, status.
                Match result = Regex.Match(sResult, "<table[^>]*class=\"ta_border\"[^>]*>(.*?)</table>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (!result.Success) return null;
                // Rows built from th cells do not match the td pattern, so a header row is skipped
                // and the first data row is read.
                Match invoiceMatch = Regex.Match(result.Groups[1].Value,
                    @"<tr[^>]*>\s*<td>(?<stt>.*?)</td>\s*<td>(?<mst>.*?)</td>\s*<td>(?<ten>.*?)</td>\s*<td>(?<diachi>.*?)</td>\s*<td>(?<coquan>.*?)</td>\s*<td>(?<tinhtrang>.*?)</td>",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (!invoiceMatch.Success) return null;
                // Tags are removed only from the name cell, e.g. "<a href='x'>Seller</a>" becomes
                // "Seller"; the other cells are only trimmed.
                string res = Regex.Replace(invoiceMatch.Groups["ten"].Value, @"<.*?>", "").Trim();
                cus.Ten_Doi_Tuong = res.Trim();
                cus.Dia_Chi = invoiceMatch.Groups["diachi"].Value.Trim();
                cus.Ccuc_Qly = invoiceMatch.Groups["coquan"].Value.Trim();
                cus.Tinh_Trang = invoiceMatch.Groups["tinhtrang"].Value.Trim();
                cus.Ghi_Chu = "";
            }
            return cus;
        }
        /// <summary>
        /// step counts captcha download errors for SetStartFindTaxCode; the client holds the
        /// session shared by the captcha download and the lookup post.
        /// </summary>
        private int step = 0;
        private BridetraHttpClient BridetraTcNntHttpClient;
        #region Chấp nhận tên địa chỉ người mua
        /// <summary>
        /// Posts the invoice as a one-item list to the name endpoint; the same endpoint serves both
        /// accept and unaccept. Both toggles stay disabled until the post returns, so name and
        /// address updates never overlap.
        /// </summary>
        private void UpdateAcceptTenNban() {
            IsAcceptName = SelectedItem.IsCheckTen_Nmua;
            ObservableCollection<Invoice> lstTemp = new ObservableCollection<Invoice>();
            lstTemp.Add(SelectedItem);
            WindowCur.togAddress.IsEnabled = false;
            WindowCur.togName.IsEnabled = false;
            WindowCur.grdProBarTenDchi.Visibility = Visibility.Visible;
            WindowCur.grdTenDchi.Visibility = Visibility.Collapsed;
            Thread ThreadTraCuuNnt = new Thread(() =>
            {
                // UpdateAcceptNban also receives the current account's IsProMax value; any failure
                // inside it is not caught here and would leave the toggles disabled.
                Bridetra.DrareTia.Model.InvoiceServerModel.Instance.UpdateAcceptNban(PublicVariable.PubAccountCurrent.IsProMax, lstTemp, "post_gps_invoice_accept_name.php");
                WindowCur.Dispatcher.Invoke(() => {
                    Ten_ImgSour = bmpWarning;
                    if (IsAcceptName)
                    {
                        Ten_ImgSour = bmpVerify;
                    }
                    // Subscribers receive the invoice as sender and can refresh their own view of
                    // its acceptance flags.
                    if (AcceptNameEvent != null) { AcceptNameEvent(SelectedItem, new EventArgs()); }
                    WindowCur.grdProBarTenDchi.Visibility = Visibility.Collapsed;
                    WindowCur.grdTenDchi.Visibility = Visibility.Visible;
                    WindowCur.togAddress.IsEnabled = true;
                    WindowCur.togName.IsEnabled = true;
                });
            });
            ThreadTraCuuNnt.IsBackground = true;
            ThreadTraCuuNnt.Start();
        }
        /// <summary>
        /// Same sequence as the name update, but the endpoint follows the flag: the accept endpoint
        /// when true, the not-accept endpoint when false.
        /// </summary>
        private void UpdateAcceptDchiNban() {
            IsAcceptAdress = SelectedItem.IsCheckDc_Nmua;
            BridetraLibrary.CreateLogFile(IsAcceptAdress.ToString() ?? "", "");
            ObservableCollection<Invoice> lstTemp = new ObservableCollection<Invoice>();
            lstTemp.Add(SelectedItem);
            WindowCur.togAddress.IsEnabled = false;
            WindowCur.togName.IsEnabled = false;
            WindowCur.grdProBarTenDchi.Visibility = Visibility.Visible;
            WindowCur.grdTenDchi.Visibility = Visibility.Collapsed;
            Thread ThreadTraCuuNnt = new Thread(() =>
            {
                string apiUrlAccDc = "post_gps_invoice_accept_address.php";
                if (!IsAcceptAdress)
                {
                    apiUrlAccDc = "post_gps_invoice_not_accept_address.php";
                }
                Bridetra.DrareTia.Model.InvoiceServerModel.Instance.UpdateAcceptNban(PublicVariable.PubAccountCurrent.IsProMax, lstTemp, apiUrlAccDc);
                WindowCur.Dispatcher.Invoke(() => {
                    if (IsAcceptAdress)
                    {
                        Dchi_ImgSour = bmpVerify;
                    }
                    else
                    {
                        Dchi_ImgSour = bmpWarning;
                    }
                    if (AcceptAddressEvent != null) { AcceptAddressEvent(SelectedItem, new EventArgs()); }
                    WindowCur.grdProBarTenDchi.Visibility = Visibility.Collapsed;
                    WindowCur.grdTenDchi.Visibility = Visibility.Visible;
                    WindowCur.togAddress.IsEnabled = true;
                    WindowCur.togName.IsEnabled = true;
                });
            });
            ThreadTraCuuNnt.IsBackground = true;
            ThreadTraCuuNnt.Start();
        }
        #endregion
        /// <summary>
        /// Lấy dữ liệu ngày kiểm tra và trạng thái người bán
        /// </summary>
        /// <returns></returns>
        private bool UpdateInfoNban(bool bWarAllInvoice) {
            bool bWarAll = bWarAllInvoice;
            try
            {
                ColorCheckNban = new BrushConverter().ConvertFromString("#afabab") as SolidColorBrush;
                StringCheckNban = "Chưa kiểm tra"; 
                #region Thông tin có trên hóa đơn điện tử
                // Without a completed seller check, the section stays grey with its unchecked text
                // and the flag is returned unchanged.
                if (SelectedItem.IsKtra_Nban == true) {
                    if (SelectedItem.DateCheck_Nban > minDateTime)
                    {
                        // TimeSpan.Days truncates, so a check 60 days and 23 hours old still
                        // counts as fresh and one 61 days old needs rechecking.
                        if ((BridetraLibrary.GetDatetime_UtcLocal() - SelectedItem.DateCheck_Nban).Days > 60)
                        {
                            ColorCheckNban = new BrushConverter().ConvertFromString(sColorWarning) as SolidColorBrush;
                            StringCheckNban = "Cần kiểm tra lại";
                        }
                        else
                        {
                            ColorCheckNban = new BrushConverter().ConvertFromString(sColorVerified) as SolidColorBrush;
                            StringCheckNban = "Đã kiểm tra";
                        }
                    }
                    SelectedItem.IsActive_Nban = false;
                    // IsActive_Nban is reset to false first, so it is true only when this status
                    // text matches.
                    if (Ttrang_Nban.ToLower().Contains("đang hoạt động"))
                    {
                        SelectedItem.IsActive_Nban = true;
                        ColorStatusNban = new BrushConverter().ConvertFromString(sColorVerified) as SolidColorBrush;
                    }
                    else {
                        bWarAll = (bWarAll) ? true : true;
                        ColorStatusNban = new BrushConverter().ConvertFromString(sColorWarning) as SolidColorBrush;

                    }
                } 
                #endregion
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString(), "");
            }
            // The caption is rebuilt in its own try, so it still updates when the block above
            // fails.
            try {
                Title_KtNban = string.Format("Tra cứu tình trạng hoạt động của người bán");
                if (SelectedItem.DateCheck_Nban > minDateTime)
                {
                    Title_KtNban = string.Format("{0} (Ngày kiểm tra {1})", Title_KtNban, BridetraLibrary.DateTimeToString(SelectedItem.DateCheck_Nban, true));
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString(), "");
            }
            return bWarAll;
        }
        #region Variables
        /// <summary>
        /// Shared bitmaps loaded from this assembly's Pictures folder; checks compare against these
        /// instances, so they must stay the same objects. minDateTime is the "no date" value, and
        /// the two strings are the warning and verified hex colours.
        /// </summary>
        ImageSource bmpWarning = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Bridetra.DrareTia;component/Pictures/item_warning.png"));
        ImageSource bmpVerify = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Bridetra.DrareTia;component/Pictures/verify_item.png"));
        ImageSource bmpVerifyDis = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Bridetra.DrareTia;component/Pictures/verify_dis_item.png"));
        DateTime minDateTime = new DateTime(1900, 1, 1, 0, 0, 0);
        string sColorWarning = "#FFA500";
        string sColorVerified = "#068215";
        #endregion
    }
}
