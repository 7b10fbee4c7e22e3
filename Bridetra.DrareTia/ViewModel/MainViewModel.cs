using Bridetra.BaseViewModel;
using Bridetra.BridetraSolution;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.Lib;
using Bridetra.Resource;
using Bridetra.ZalneVia.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrowserListWindow = Bridetra.ZalneVia.BrowserListWindow;
using DoiMatKhauWindow = Bridetra.ZalneVia.DoiMatKhauWindow;
using EditAccountWindow = Bridetra.ZalneVia.EditAccountWindow;
using EventLogWindow = Bridetra.ZalneVia.EventLogWindow;
using SystemSettingWindow = Bridetra.ZalneVia.SystemSettingWindow;
using QuanLyCongTyViewModel = Bridetra.ZalneVia.ViewModel.QuanLyCongTyViewModel;
using Menu = Bridetra.ZalneVia.DTO.Menu;
using TienTe = Bridetra.ZalneVia.DTO.TienTe;
using VariableList = Bridetra.ZalneVia.DTO.VariableList;
using ZalneViaLib = Bridetra.ZalneVia.ZalneViaLib;

namespace Bridetra.DrareTia.ViewModel
{
    /// <summary>
    /// View model of DrareTia's main window (the counterpart of ZalneVia's MainCrmViewModel) and of
    /// its company dialog (AddCompanyWindow). On load it reads the settings, the user's companies
    /// and the product licence into PublicVariable, shows the plan and expiry notices, and only
    /// then builds the tabs, whose view models read that state.
    /// </summary>
    public class MainViewModel : BaseViewModel.BaseViewModel
    {
        #region 1. Khai báo
        /// <summary>
        /// Class name passed to the error window as the source of a failure.
        /// </summary>
        private string sClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
        /// <summary>
        /// True means closing the main window ends the program; logging out clears it for one
        /// close, and the closing command sets it back.
        /// </summary>
        private bool isShutdown = true;
        /// <summary>
        /// Set once a company is saved from the dialog; callers of AddCompany read it after the
        /// dialog closes, and CreateInterfaceByCompany clears it when it shows the account-creation
        /// notice.
        /// </summary>
        private bool bCreateNewCompany = false;
        /// <summary>
        /// One field for the load, tax-code check and save workers; each run replaces the previous
        /// reference.
        /// </summary>
        private BackgroundWorker Worker;

        public ICommand LoadedWindowCommand { get; set; }
        public ICommand ClosingWindowCommand { get; set; }
        public ICommand LoadedAddCompanyWindowCommand { get; set; }
        public ICommand CloseAddCompanyWindowCommand { get; set; }
        public ICommand AddCompanyCommand { get; set; }
        public ICommand VietnamCommand { get; set; }
        public ICommand AddCompanyViewCommand { get; set; }
        public ICommand DanhSachCongTyViewCommand { get; set; }
        public ICommand QuanLyNguoiDungViewCommand { get; set; }
        public ICommand ThietLapHeThongViewCommand { get; set; }
        public ICommand EventLogViewCommand { get; set; }
        public ICommand AccountAiViewCommand { get; set; }
        public ICommand AccountDetailCommand { get; set; }
        public ICommand ChangePasswordCommand { get; set; }
        public ICommand VerifyAccountCommand { get; set; }
        public ICommand UpgradeCommand { get; set; }
        public ICommand ZaloConnectCommand { get; set; }
        public ICommand LogoutCommand { get; set; }
        public ICommand ExitCommand { get; set; }

        private MainWindow _WindowCur;
        public MainWindow WindowCur
        {
            get { return _WindowCur; }
            set { _WindowCur = value; }
        }
        private AddCompanyWindow _WindowAddCompanyCur;
        public AddCompanyWindow WindowAddCompanyCur
        {
            get { return _WindowAddCompanyCur; }
            set { _WindowAddCompanyCur = value; }
        }

        private string _Title_Main;
        public string Title_Main { get { return _Title_Main; } set { _Title_Main = value; OnPropertyChanged("Title_Main"); } }
        private string _Ten_Nguoi_Dung;
        public string Ten_Nguoi_Dung { get { return _Ten_Nguoi_Dung; } set { _Ten_Nguoi_Dung = value; OnPropertyChanged("Ten_Nguoi_Dung"); } }
        private string _Str_License;
        public string Str_License { get { return _Str_License; } set { _Str_License = value; OnPropertyChanged("Str_License"); } }
        private string _Str_Ngay_Het_Han;
        public string Str_Ngay_Het_Han { get { return _Str_Ngay_Het_Han; } set { _Str_Ngay_Het_Han = value; OnPropertyChanged("Str_Ngay_Het_Han"); } }
        private Visibility _VisibledNgayHetHan = Visibility.Collapsed;
        public Visibility VisibledNgayHetHan { get { return _VisibledNgayHetHan; } set { _VisibledNgayHetHan = value; OnPropertyChanged("VisibledNgayHetHan"); } }
        private bool _IsLoadedCompany;
        public bool IsLoadedCompany { get { return _IsLoadedCompany; } set { _IsLoadedCompany = value; OnPropertyChanged("IsLoadedCompany"); } }

        #region Công ty (AddCompanyWindow)
        private string _Ten_Cong_Ty;
        public string Ten_Cong_Ty { get { return _Ten_Cong_Ty; } set { _Ten_Cong_Ty = value; OnPropertyChanged("Ten_Cong_Ty"); } }
        private string _Dia_Chi;
        public string Dia_Chi { get { return _Dia_Chi; } set { _Dia_Chi = value; OnPropertyChanged("Dia_Chi"); } }
        private string _Ma_So_Thue;
        public string Ma_So_Thue { get { return _Ma_So_Thue; } set { _Ma_So_Thue = value; OnPropertyChanged("Ma_So_Thue"); } }
        private string _Dien_Thoai;
        public string Dien_Thoai { get { return _Dien_Thoai; } set { _Dien_Thoai = value; OnPropertyChanged("Dien_Thoai"); } }
        private string _Website;
        public string Website { get { return _Website; } set { _Website = value; OnPropertyChanged("Website"); } }
        private string _Ghi_Chu;
        public string Ghi_Chu { get { return _Ghi_Chu; } set { _Ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); } }
        private ObservableCollection<TienTe> _ListTienTe;
        public ObservableCollection<TienTe> ListTienTe { get { return _ListTienTe; } set { _ListTienTe = value; OnPropertyChanged("ListTienTe"); } }
        private TienTe _SelectedTienTe;
        public TienTe SelectedTienTe { get { return _SelectedTienTe; } set { _SelectedTienTe = value; OnPropertyChanged("SelectedTienTe"); } }
        private ObservableCollection<Language> _ListLanguage;
        public ObservableCollection<Language> ListLanguage { get { return _ListLanguage; } set { _ListLanguage = value; OnPropertyChanged("ListLanguage"); } }
        private Language _SelectedLanguage;
        public Language SelectedLanguage { get { return _SelectedLanguage; } set { _SelectedLanguage = value; OnPropertyChanged("SelectedLanguage"); } }
        #endregion

        private ObservableCollection<Company> _ListCompany;
        public ObservableCollection<Company> ListCompany { get { return _ListCompany; } set { _ListCompany = value; OnPropertyChanged("ListCompany"); } }
        /// <summary>The menu rows (Ght_Menu) the plan check reads, found by their Key_Command.</summary>
        private List<Menu> ListMenu = new List<Menu>();
        #endregion

        #region 2. Khởi tạo dữ liệu
        /// <summary>
        /// System settings (Ght_VariableList) copied onto PublicVariable by Key_Command, then the
        /// company state reset until a company is chosen.
        /// </summary>
        private void KhoiTaoBienToanCuc_TheoChuongTrinh()
        {
            try
            {
                // One setting that fails to convert stops the whole loop and skips the company
                // reset below; the exception is only logged.
                foreach (VariableList item in VariableListModel.Instance.GetListModel_BySystem())
                    SetPublicVariable(item);
                // -1 marks "no company"; LoadCompanyByUser tests for <= 0 and the company dialog's
                // close command for > 0.
                PublicVariable.PubIdCompanyCurrent = -1;
                PublicVariable.PubDefaultCurrency = "";
                PublicVariable.PubCompanyNameCur = "";
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
        }

        /// <summary>
        /// The user's settings of the current company, then the number formats of its currency.
        /// </summary>
        private void KhoiTaoBienToanCuc_TheoCongTy()
        {
            // Each setting is tried alone, so one bad value does not stop the rest.
            foreach (VariableList item in VariableListModel.Instance.GetListModel_ByUser())
            {
                try { SetPublicVariable(item); } catch { }
            }
            // PubCompanyCurrent must be set before this runs; a null company throws here and
            // reaches CreateInterfaceByCompany's error window.
            Company companyCurrent = PublicVariable.PubCompanyCurrent;
            PublicVariable.PubDefaultCurrency = companyCurrent.Ma_Tien_Te ?? "";
            PublicVariable.PubCompanyNameCur = (companyCurrent.Ten_Cong_Ty ?? "").ToUpper();
            PublicVariable.PubCompanyAddressCur = companyCurrent.Dia_Chi;
            PublicVariable.PubCultureForLanguageDefault = companyCurrent.Culture;
            if (string.IsNullOrEmpty(PublicVariable.PubCultureForLanguageDefault))
                PublicVariable.PubCultureForLanguageDefault = Thread.CurrentThread.CurrentCulture.Name;
            // A company without a mailbox name (set in the company list) has no receiving address.
            PublicVariable.PubEmailRecevedInvoice = string.IsNullOrEmpty(companyCurrent.Email) ? "" : string.Format("{0}@{1}", companyCurrent.Email, PublicVariable.PubDomainEmailReceivedEmail);
            // The tax portal session belongs to the company that logged in: the next portal job
            // asks for the log-in of this company's tax code.
            BridetraHttpToThue.PubBridetraTaxHttpClient = null;
            // Amounts keep no decimals in VND; every other currency shows two.
            if (PublicVariable.PubDefaultCurrency.Equals("VND"))
            {
                // For VND the foreign-currency and exchange-rate formats are not touched and keep
                // their earlier values. Under en-US, 1234567.891 shows as "1,234,568" here and as
                // "1,234,567.89" in the other branch.
                PublicVariable.PubStrFormatAmount = "{0:#,##0}";
                PublicVariable.PubStrFormatCurrency = "{0:#,##0}";
            }
            else
            {
                PublicVariable.PubStrFormatAmount = "{0:#,##0.00}";
                PublicVariable.PubStrFormatCurrency = "{0:#,##0.00}";
                PublicVariable.PubStrFormatForeignCurrency = "{0:#,##0.00}";
                PublicVariable.PubStrFormatExchangeRate = "{0:#,##0.00}";
            }
        }

        /// <summary>
        /// A setting row is matched to a PublicVariable property of the same name as its
        /// Key_Command. Group rows are skipped, an unknown key is ignored, and a value that cannot
        /// convert to the property's type throws.
        /// </summary>
        private static void SetPublicVariable(VariableList item)
        {
            if (item.IsParent)
                return;
            PropertyInfo pro = PublicVariable.Instance.GetType().GetProperty(item.Key_Command);
            if (pro != null)
                pro.SetValue(PublicVariable.Instance, Convert.ChangeType(item.ObjValue, pro.PropertyType), null);
        }

        /// <summary>
        /// The product record of the account (its administrator's for a sub-account) gives the
        /// connection and the licence: days left, expiry date and plan. Pro Max is Diamond;
        /// otherwise Standar, which drops to Starter when no days are left.
        /// </summary>
        private void KhoiTaoLicense()
        {
            Account accountCur = PublicVariable.PubAccountCurrent;
            // A sub-account carries Id_Admin, and its licence is read under the administrator's
            // Id.
            string idAccountFinal = string.IsNullOrEmpty(accountCur.Id_Admin) ? accountCur.Id : accountCur.Id_Admin;
            AccountSanPham accountSanPham = AccountSanPhamModel.Instance.GetListModel(idAccountFinal, PublicVariable.PubSanPhamCurrent.Id).FirstOrDefault();
            if (accountSanPham != null)
            {
                // The connection string is replaced only when the record names a server; otherwise
                // the existing one stays.
                if (!string.IsNullOrEmpty(accountSanPham.ServerName))
                    PublicVariable.PubConnectionSTRSql = string.Format("Data Source={0}; Initial Catalog={1}; user id={2}; password={3}; Integrated Security={4}", accountSanPham.ServerName, accountSanPham.DbName, accountSanPham.User, accountSanPham.Password, accountSanPham.InSecurity);
                // Without a product record the account keeps its own days and expiry date.
                accountCur.So_Ngay_Hhan = accountSanPham.So_Ngay_Hhan;
                accountCur.So_Ngay_Sdung = accountSanPham.So_Ngay_Sdung;
                accountCur.Ngay_Het_Han = accountSanPham.EndDate;
            }
            PublicVariable.PubSoNgayConSuDung = accountCur.So_Ngay_Hhan;
            Str_Ngay_Het_Han = BridetraLibrary.DateTimeToString(accountCur.Ngay_Het_Han, true);
            PublicVariable.PubVersionCurrent = PublicVariable.BridetraEnumVersion.Diamond;
            Str_License = "Pro Max";
            if (!accountCur.IsProMax)
            {
                PublicVariable.PubVersionCurrent = PublicVariable.BridetraEnumVersion.Standar;
                Str_License = PublicVariable.BridetraEnumVersion.Standar.ToString();
                // With 0 or fewer days left a Standar plan becomes Starter, while 1 day keeps
                // Standar. Pro Max is never downgraded here.
                if (accountCur.So_Ngay_Hhan <= 0)
                {
                    PublicVariable.PubVersionCurrent = PublicVariable.BridetraEnumVersion.Starter;
                    Str_License = PublicVariable.BridetraEnumVersion.Starter.ToString();
                }
            }
            // The expiry date is shown only to verified accounts.
            VisibledNgayHetHan = accountCur.IsVerified ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Runs on a worker: settings, user, companies, licence and menu rows.
        /// </summary>
        private void Worker_Create_DoWork(object sender, DoWorkEventArgs e)
        {
            // Must run first: it loads the settings and resets the company to -1 before the
            // companies and licence are read.
            KhoiTaoBienToanCuc_TheoChuongTrinh();
            Account accountCur = PublicVariable.PubAccountCurrent;
            Ten_Nguoi_Dung = (accountCur.Ten_Hien_Thi ?? "").TrimEnd();
            ListCompany = new ObservableCollection<Company>(CompanyModel.Instance.GetListModel_ByIdKeyUser());
            KhoiTaoLicense();
            ListMenu = MenuModel.Instance.GetListModel_Menu_AllItem();
        }

        private void Worker_Create_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The progress bar is hidden on failure as well.
            WindowCur.grdProBar.Visibility = Visibility.Collapsed;
            // Any exception thrown on the worker arrives here and ends the program.
            if (e.Error != null)
            {
                BridetraLibrary.CreateLogFile(e.Error.ToString());
                MessageBox.Show("Không kết nối được cơ sở dữ liệu, vui lòng liên hệ nhà cung cấp?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                Application.Current.Shutdown();
                return;
            }
            // Runs on the thread that started the worker, which the modal company dialog and the
            // tabs need.
            LoadCompanyByUser();
        }

        /// <summary>
        /// The single company, else the default one, else the first; with no company the company
        /// dialog opens first. Without a usable company the program ends.
        /// </summary>
        private void LoadCompanyByUser()
        {
            Company companyLoad = null;
            // With three companies and one marked default, that one is loaded. With none marked,
            // the first is loaded.
            if (ListCompany.Count == 1)
                companyLoad = ListCompany.FirstOrDefault();
            else if (ListCompany.Count > 1)
                companyLoad = ListCompany.Where(x => x.IsDefault).FirstOrDefault() ?? ListCompany.FirstOrDefault();
            if (companyLoad != null)
            {
                PublicVariable.PubIdCompanyCurrent = companyLoad.IdKey;
                PublicVariable.PubCompanyCurrent = companyLoad;
            }
            else
            {
                // The modal dialog returns after a save (SaveCompany sets the current company) or
                // a cancel; the check below handles both.
                AddCompany();
            }
            // Also catches a company with an empty name.
            if (PublicVariable.PubIdCompanyCurrent <= 0 || PublicVariable.PubCompanyCurrent == null || string.IsNullOrEmpty(PublicVariable.PubCompanyCurrent.Ten_Cong_Ty))
            {
                MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Not_Company"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                Application.Current.Shutdown();
                return;
            }
            CreateInterfaceByCompany();
        }

        /// <summary>
        /// Applies the current company, shows the licence notices, then (re)builds the tabs.
        /// </summary>
        private void CreateInterfaceByCompany()
        {
            try
            {
                // Must come first: it sets the company name for the title and the culture for the
                // resources.
                KhoiTaoBienToanCuc_TheoCongTy();
                Title_Main = PublicVariable.PubCompanyNameCur;
                BridetraLibrary.GetResourceLanguage(WindowCur, PublicVariable.PubCultureForLanguageDefault);
                // The verification reminder below is skipped when a licence notice was shown, so
                // only one notice appears.
                bool isShowExit = ShowNoticeLicense();
                KhoiTaoThuMucLamViec();
                // Tabs are rebuilt on every call, including a company switch.
                CreateTabs();
                IsLoadedCompany = true;
                EventLogModel.Instance.InsertData("MainView");
                // A newly created company gets the account-creation notice instead of the
                // verification reminder.
                if (bCreateNewCompany)
                {
                    bCreateNewCompany = false;
                    DrareTiaLib.ThongBaoDangTaoTaiKhoan(WindowCur);
                }
                else if (PublicVariable.PubCompanyCurrent.IsFinished && !isShowExit && !PublicVariable.PubAccountCurrent.IsVerified && IsShowVerifyNotice())
                {
                    DrareTiaLib.ThongBaoXacMinhTaiKhoan(WindowCur);
                }
            }
            catch (Exception ex)
            {
                ShowErroWindow msgErrolWindow = new ShowErroWindow(new ErrorStruct(this.sClassName, "CreateInterfaceByCompany()", ex.ToString())) { Owner = WindowCur, ShowInTaskbar = false };
                msgErrolWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Expired: the renewal notice; 0-5 days left: the expiry warning; a plan with at most a
        /// tenth of its invoices left: the quota warning. Returns whether a notice was shown.
        /// </summary>
        private bool ShowNoticeLicense()
        {
            bool isShowExit = false;
            // With -1 days the renewal notice shows, with 0 to 5 days the expiry warning, and with
            // 6 or more neither.
            if (PublicVariable.PubSoNgayConSuDung < 0)
                isShowExit = DrareTiaLib.ThongBaoHetHan(WindowCur);
            else if (PublicVariable.PubSoNgayConSuDung <= 5)
                isShowExit = DrareTiaLib.ThongBaoSapHetHan(WindowCur);
            Account accountCur = PublicVariable.PubAccountCurrent;
            // A So_Hoa_Don of 0 skips the check. With 100 invoices, 10 left gives 100 <= 100 and
            // warns, while 11 left gives 110 > 100 and does not.
            if (!isShowExit && accountCur.So_Hoa_Don > 0 && accountCur.So_Hoa_Don_Clai * 10 <= accountCur.So_Hoa_Don)
                isShowExit = DrareTiaLib.ThongBaoSapHetDungLuong(WindowCur);
            return isShowExit;
        }

        /// <summary>
        /// The e-mail verification reminder is shown unless the user asked for "later" less than
        /// three days ago.
        /// </summary>
        private bool IsShowVerifyNotice()
        {
            string isShowLater = BridetraLibrary.ReadValueFromXmlFile("IsShowLaterVerifyAcc");
            string dateShowLater = BridetraLibrary.ReadValueFromXmlFile("DateShowLaterVerifyAcc");
            // With no stored date the default lies four days back, already outside the three-day
            // window.
            DateTime date = BridetraLibrary.GetDatetime_UtcLocal().AddDays(-4);
            if (!string.IsNullOrEmpty(dateShowLater))
                date = DateTime.ParseExact(dateShowLater, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
            // Example: "later" chosen on day 10 at 12:00 shows the reminder again after day 13 at
            // 12:00. Any flag other than exactly "True" shows it at once.
            return !bool.TrueString.Equals(isShowLater) || date.AddDays(3) < BridetraLibrary.GetDatetime_UtcLocal();
        }

        /// <summary>
        /// The working folders the tabs write into (captcha images, downloaded files, browser
        /// profiles, logs): some of their code reads them from the working directory, some from the
        /// program folder.
        /// </summary>
        private void KhoiTaoThuMucLamViec()
        {
            // CreateDirectory leaves existing folders alone, so repeated calls, or the same path
            // appearing twice, cost nothing.
            foreach (string root in new[] { Environment.CurrentDirectory, AppDomain.CurrentDomain.BaseDirectory })
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "temp", "captcha"));
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "Fb_Profiles"));
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "debug"));
            }
        }

        /// <summary>
        /// The four work areas are made only now, after the company state is set, because their
        /// view models read it when they load.
        /// </summary>
        private void CreateTabs()
        {
            // Fresh controls each time, so switching company drops the old tabs' state.
            WindowCur.tabDashboard.Content = new UcDashboard();
            WindowCur.tabInvoice.Content = new UcInvoice();
            WindowCur.tabInvoiceThau.Content = LoadedOnce(new UcInvoiceThau(), uc => uc.Viewmodel.LoadedWindowCommand);
            WindowCur.tabEmail.Content = new UcEmail();
            // The invoice tab is selected after each rebuild.
            WindowCur.tabMain.SelectedItem = WindowCur.tabInvoice;
        }

        /// <summary>
        /// The tab raises Loaded each time it is shown again; the work area is set up on the first.
        /// </summary>
        private static T LoadedOnce<T>(T uc, Func<T, ICommand> command) where T : UserControl
        {
            // Declared before being assigned so the handler can refer to itself and unsubscribe.
            RoutedEventHandler loaded = null;
            loaded = (s, e) =>
            {
                // Removed before running, so later Loaded events never run the command again.
                uc.Loaded -= loaded;
                command(uc).Execute(uc);
            };
            uc.Loaded += loaded;
            return uc;
        }

        /// <summary>
        /// A company picked in the company list becomes the current one and the window is rebuilt.
        /// </summary>
        private void MainViewModel_SelectedItemEvent(object objectSelected)
        {
            Company company = objectSelected as Company;
            // Re-picking the current company rebuilds nothing.
            if (company == null || company.IdKey == PublicVariable.PubIdCompanyCurrent)
                return;
            PublicVariable.PubIdCompanyCurrent = company.IdKey;
            PublicVariable.PubCompanyCurrent = company;
            CreateInterfaceByCompany();
        }

        /// <summary>
        /// A function outside the current plan shows the upgrade notice, and one the user has no
        /// right to (Ght_UserRights) the refusal, as ZalneVia's menu does; neither is opened. Only
        /// functions listed in Ght_Menu are checked.
        /// </summary>
        private bool CheckDisabledFunction(object p)
        {
            // The key is the clicked element's Tag; a missing Tag or unknown key matches no row,
            // and the function opens.
            string key = (p as FrameworkElement)?.Tag?.ToString();
            Menu menuItem = ListMenu.Where(x => x.Key_Command == key).FirstOrDefault();
            if (menuItem == null)
                return false;
            if (DrareTiaLib.CheckDisabledFunction(WindowCur, menuItem))
                return true;
            // A true result means the user has the right, so the function is not blocked.
            if (!ZalneViaLib.CheckRightsFunction(menuItem))
                return false;
            MessageBox.Show("Bạn không có quyền truy cập chức năng này!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
            return true;
        }

        private void CloseWindowProject()
        {
            Application.Current.Shutdown();
        }

        private static void OpenLink(string url)
        {
            // Shell execution opens the link in the default browser instead of starting it as a
            // program file.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        #endregion

        #region 3. Thêm công ty
        private void AddCompany()
        {
            // The dialog always starts with empty text; currency and language are chosen when it
            // loads.
            Ten_Cong_Ty = Dia_Chi = Ma_So_Thue = Dien_Thoai = Website = Ghi_Chu = "";
            // Blocks until the dialog closes, so callers can read bCreateNewCompany right after.
            AddCompanyWindow addCompany = new AddCompanyWindow(WindowCur) { Owner = WindowCur, ShowInTaskbar = false };
            addCompany.ShowDialog();
        }

        /// <summary>
        /// Save is enabled once the name, address and tax code are filled.
        /// </summary>
        private bool CheckValidateDataSaveCompany()
        {
            // Text of only spaces counts as filled.
            return !string.IsNullOrEmpty(Ten_Cong_Ty) && !string.IsNullOrEmpty(Dia_Chi) && !string.IsNullOrEmpty(Ma_So_Thue);
        }

        private bool CheckSaveCompany()
        {
            if (SelectedTienTe == null)
            {
                MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Empty_MaTienTe"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (SelectedLanguage == null)
            {
                MessageBox.Show("Không được để trống ngôn ngữ mặc định", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        private bool _bCheckExitstMst;
        private void Worker_CheckCompany_DoWork(object sender, DoWorkEventArgs e)
        {
            // The result is kept in a field and read by the completion handler.
            _bCheckExitstMst = CompanyModel.Instance.CheckExistMst(Ma_So_Thue, "");
        }

        private void Worker_CheckCompany_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_bCheckExitstMst)
            {
                MessageBox.Show("Mã số thuế này đã tồn tại, xin vui lòng liên hệ nhà cung cấp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            SaveCompanyByThread();
        }

        /// <summary>
        /// Inserts the company, links it to the account (as its owner) and to the product, makes it
        /// the current company and seeds its default data. Null (after a message) when a step fails.
        /// </summary>
        private Company SaveCompany()
        {
            // The company is stored without a mailbox name, so it has no receiving address until
            // one is set in the company list.
            Company item = new Company() { Id = Guid.NewGuid().ToString(), Ten_Cong_Ty = Ten_Cong_Ty, Dia_Chi = Dia_Chi, Ma_So_Thue = Ma_So_Thue, Dien_Thoai = Dien_Thoai, Email = "", Website = Website, Ma_Tien_Te = SelectedTienTe.Ma_Tien_Te, Ghi_Chu = Ghi_Chu, CreatedBy = PublicVariable.PubIdUserCurrent, Culture = SelectedLanguage.Culture, ModifiedBy = -1, IsActive = true, Mac_Address = BridetraLibrary.GetMACAddress() };
            if (!CompanyModel.Instance.InsertData(item))
            {
                MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            // The insert reports only success, so the database key is read back through the
            // generated Id.
            int idKeyNew = CompanyModel.Instance.GetIdKey_ById(item.Id);
            if (!AccountCompanyModel.Instance.InsertData(PublicVariable.PubAccountCurrent.Id, idKeyNew, (int)PublicVariable.BridetraEnumRole.MeterRole, 0))
            {
                MessageBox.Show("Tạo tài khoản không thành công!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            // The product link is made only once per account.
            if (!AccountSanPhamModel.Instance.CheckExitsData(PublicVariable.PubAccountCurrent.Id, PublicVariable.PubSanPhamCurrent.Id))
                AccountSanPhamModel.Instance.InsertData(PublicVariable.PubAccountCurrent.Id, PublicVariable.PubSanPhamCurrent, 1, 0);
            PublicVariable.PubIdCompanyCurrent = idKeyNew;
            // Re-read from the database so the current company carries the stored fields,
            // including its IdKey.
            PublicVariable.PubCompanyCurrent = CompanyModel.Instance.GetListModel_ByIdKey(idKeyNew);
            // The new company's currencies and settings are seeded from the templates, as ZalneVia does.
            MainCrmModel.Instance.GetDataListDefault(idKeyNew, PublicVariable.PubAccountCurrent.IdKey, PublicVariable.PubCompanyCurrent);
            return item;
        }

        private Company itemSave;
        private void SaveCompanyByThread()
        {
            // Buttons and fields stay disabled until the worker finishes, which prevents a second
            // save.
            WindowAddCompanyCur.grdProBar.Visibility = Visibility.Visible;
            WindowAddCompanyCur.grdActionButton.IsEnabled = false;
            WindowAddCompanyCur.grdMainControls.IsEnabled = false;
            Worker = new BackgroundWorker();
            Worker.DoWork += (s, e) => { itemSave = SaveCompany(); };
            Worker.RunWorkerCompleted += (s, e) =>
            {
                WindowAddCompanyCur.grdProBar.Visibility = Visibility.Collapsed;
                WindowAddCompanyCur.grdActionButton.IsEnabled = true;
                WindowAddCompanyCur.grdMainControls.IsEnabled = true;
                if (e.Error != null)
                {
                    BridetraLibrary.CreateLogFile(e.Error.ToString());
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Null means SaveCompany already showed a message; the dialog stays open for
                // another try.
                if (itemSave != null)
                {
                    // Set before Close so the code after AddCompany's ShowDialog sees it.
                    bCreateNewCompany = true;
                    // The stored company is added, so the company limit check counts it.
                    ListCompany.Add(PublicVariable.PubCompanyCurrent);
                    WindowAddCompanyCur.Close();
                }
            };
            Worker.RunWorkerAsync();
        }
        #endregion

        #region 4. Xây dựng
        public MainViewModel()
        {
            this.LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // The command receives the main window as its parameter.
                WindowCur = p as MainWindow;
                // The log-in must have set the account before a product window opens.
                if (PublicVariable.PubIdUserCurrent <= 0 || PublicVariable.PubAccountCurrent == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Login_Failed"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    Application.Current.Shutdown();
                    return;
                }
                WindowCur.grdProBar.Visibility = Visibility.Visible;
                Worker = new BackgroundWorker();
                Worker.DoWork += Worker_Create_DoWork;
                Worker.RunWorkerCompleted += Worker_Create_RunWorkerCompleted;
                Worker.RunWorkerAsync();
            });
            // Closing the main window ends the program, except when logging out.
            this.ClosingWindowCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // Reset so the next close ends the program again.
                if (isShutdown)
                    CloseWindowProject();
                else
                    isShutdown = true;
            });

            #region Công ty
            this.LoadedAddCompanyWindowCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowAddCompanyCur = p as AddCompanyWindow;
                ListTienTe = new ObservableCollection<TienTe>(TienTeModel.Instance.GetListTemplateModel());
                ListLanguage = new ObservableCollection<Language>(LanguageModel.Instance.GetListModel());
                WindowAddCompanyCur.cbTien_Te.TableName = PublicVariable.BridetraEnumListName.TienTe;
                WindowAddCompanyCur.cbTien_Te.IsAllowEmpty = true;
                WindowAddCompanyCur.cbTien_Te.IsLookUp = false;
                WindowAddCompanyCur.cbLanguage.TableName = PublicVariable.BridetraEnumListName.Language;
                WindowAddCompanyCur.cbLanguage.IsAllowEmpty = true;
                WindowAddCompanyCur.cbLanguage.IsLookUp = false;
                // A culture whose currency has no template leaves no selection, which
                // CheckSaveCompany refuses.
                string currency = BridetraLibrary.SetCurrencyByCulture();
                SelectedTienTe = ListTienTe.Where(x => x.Ma_Tien_Te == currency).FirstOrDefault();
                SelectedLanguage = ListLanguage.Where(x => x.Culture == PublicVariable.PubCultureDefault).FirstOrDefault();
                WindowAddCompanyCur.txtTen_Cong_Ty.Focus();
            });
            // Enabled only after the dialog's lists have loaded.
            this.VietnamCommand = new RelayCommand<object>((p) => { return ListTienTe != null && ListLanguage != null; }, (p) =>
            {
                SelectedTienTe = ListTienTe.Where(x => x.Ma_Tien_Te == "VND").FirstOrDefault();
                SelectedLanguage = ListLanguage.Where(x => x.Culture == "vi-VN").FirstOrDefault();
            });
            // Without any company yet, cancelling ends the program (there is nothing to work on).
            this.CloseAddCompanyWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // With a current company, the dialog simply closes.
                if (PublicVariable.PubIdCompanyCurrent > 0)
                {
                    p.Close();
                    return;
                }
                // Answering No keeps the dialog open.
                if (MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("Fn_Ask_Exits"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    Application.Current.Shutdown();
            });
            this.AddCompanyCommand = new RelayCommand<object>((p) => { return CheckValidateDataSaveCompany(); }, (p) =>
            {
                if (CheckSaveCompany())
                {
                    Worker = new BackgroundWorker();
                    Worker.DoWork += Worker_CheckCompany_DoWork;
                    Worker.RunWorkerCompleted += Worker_CheckCompany_RunWorkerCompleted;
                    Worker.RunWorkerAsync();
                }
            });
            // The account's company limit, as the company list applies it.
            this.AddCompanyViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // With a limit of 3, a fourth company is refused once three exist.
                if (ListCompany.Count >= PublicVariable.PubAccountCurrent.CompanyNumber)
                {
                    MessageBox.Show(string.Format("Bạn chỉ tạo được tối đa {0} công ty, nếu cần tạo thêm xin vui lòng liên hệ tới bộ phận hỗ trợ!", PublicVariable.PubAccountCurrent.CompanyNumber), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                AddCompany();
                // Only a saved company switches the window to it; cancelling keeps the current
                // one.
                if (bCreateNewCompany)
                    CreateInterfaceByCompany();
            });
            this.DanhSachCongTyViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (CheckDisabledFunction(p))
                    return;
                BrowserListWindow windowSelectCompany = new BrowserListWindow(PublicVariable.BridetraEnumListName.CompanyList, PublicVariable.BridetraEnumBrowserListType.General, false);
                (windowSelectCompany.Viewmodel as QuanLyCongTyViewModel).SelectedItemEvent += MainViewModel_SelectedItemEvent;
                // When this returns true, the new window is not shown.
                if (!DrareTiaLib.CheckShowSingleListWindow(windowSelectCompany))
                    windowSelectCompany.Show();
            });
            #endregion

            #region Hệ thống
            // The user list is DrareTia's own (QuanLyNguoiDungViewModel) in ZalneVia's browser window.
            this.QuanLyNguoiDungViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (CheckDisabledFunction(p))
                    return;
                BrowserListWindow qlnd = new BrowserListWindow(PublicVariable.BridetraEnumListName.UserList, PublicVariable.BridetraEnumBrowserListType.General, false);
                // The list's view model is replaced both as DataContext and as Viewmodel.
                qlnd.DataContext = qlnd.Viewmodel = new QuanLyNguoiDungViewModel();
                if (!DrareTiaLib.CheckShowSingleListWindow(qlnd))
                    qlnd.Show();
            });
            this.ThietLapHeThongViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (CheckDisabledFunction(p))
                    return;
                new SystemSettingWindow() { Owner = WindowCur }.Show();
            });
            this.EventLogViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (CheckDisabledFunction(p))
                    return;
                new EventLogWindow() { Owner = WindowCur }.Show();
            });
            this.AccountAiViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (CheckDisabledFunction(p))
                    return;
                new AccountAiWindow() { Owner = WindowCur }.Show();
            });
            this.ExitCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // Closing goes through ClosingWindowCommand, which ends the program.
                WindowCur.Close();
            });
            #endregion

            #region Tài khoản
            this.AccountDetailCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                new EditAccountWindow(PublicVariable.PubAccountCurrent) { Owner = WindowCur, ShowInTaskbar = false }.ShowDialog();
                // The display name may have changed in the dialog.
                Ten_Nguoi_Dung = (PublicVariable.PubAccountCurrent.Ten_Hien_Thi ?? "").TrimEnd();
            });
            this.ChangePasswordCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                new DoiMatKhauWindow(PublicVariable.PubAccountCurrent) { Owner = WindowCur, ShowInTaskbar = false }.ShowDialog();
            });
            // Sub-accounts (with an administrator) are verified through their administrator.
            this.VerifyAccountCommand = new RelayCommand<object>((p) => { return PublicVariable.PubAccountCurrent != null && string.IsNullOrEmpty(PublicVariable.PubAccountCurrent.Id_Admin); }, (p) =>
            {
                new VerifiedAccountWindow(PublicVariable.PubAccountCurrent) { Owner = WindowCur, ShowInTaskbar = false }.ShowDialog();
                // Verification may have changed in the dialog.
                VisibledNgayHetHan = PublicVariable.PubAccountCurrent.IsVerified ? Visibility.Visible : Visibility.Collapsed;
            });
            this.UpgradeCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                OpenLink(PublicVariable.PubConstLinkUpgrade);
            });
            this.ZaloConnectCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                OpenLink(PublicVariable.PubConstLinkZalo);
            });
            // Logging out closes the product's windows and shows the log-in again.
            this.LogoutCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // Copied to a list because closing windows changes Application.Windows while it is
                // enumerated. The log-in window is found by its Name.
                foreach (Window window in Application.Current.Windows.OfType<Window>().ToList())
                {
                    if (window != WindowCur && !window.Name.Equals("loginWindow"))
                        window.Close();
                }
                foreach (Window window in Application.Current.Windows.OfType<Window>().ToList())
                {
                    if (window.Name.Equals("loginWindow"))
                        window.Show();
                }
                // Set before Close, so the closing command skips the shutdown.
                isShutdown = false;
                WindowCur.Close();
            });
            #endregion
        }
        #endregion
    }
}
