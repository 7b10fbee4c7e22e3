/*
 * Drives the main application window. Start-up runs a chain of loaders in a fixed order.
 * WorkerCreate reads global settings and the user's companies off the UI thread. LoadCompanyByUser
 * then picks or creates the current company on the UI thread. A plain thread in
 * LoadCompanyByUserInThreading sets the licence state and loads the menu lists, then marshals back
 * to build the side panel and main menu. Those controls come from database rows whose Key_Command
 * text names a command property of this class, and most state is shared through static
 * PublicVariable members. Switching company reruns the same chain with the chosen IdKey, and the
 * remaining commands open list windows, account dialogs and external links, or handle logout and
 * shutdown.
 */
using Bridetra.BaseViewModel;
using Bridetra.ZalneVia.DTO;
using TienTe = Bridetra.ZalneVia.DTO.TienTe;
using Bridetra.ZalneVia.Model;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.BridetraSolution;
using Bridetra.Lib;
using Bridetra.Resource;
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
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Menu = Bridetra.ZalneVia.DTO.Menu;

namespace Bridetra.ZalneVia.ViewModel
{
    public class MainCrmViewModel : BaseViewModel.BaseViewModel
    {
        #region I.Khai báo biến toàn cục
        /// <summary>
        /// Holds this class's simple name, read once by reflection when the instance is created;
        /// CreateInterfaceByCompany passes it to the error window so the report says which class
        /// failed.
        /// </summary>
        private string sClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;

       
        #region 2. Đối tượng tạo
        /// <summary>
        /// Each command property is assigned in the constructor. Panel buttons and menu items built
        /// from database rows bind to them by the Key_Command text, so renaming a ...ViewCommand
        /// property breaks those bindings silently rather than at compile time.
        /// </summary>
        public ICommand RefreshDashboardCommand { get; set; }
        
        //Block sự kiện đóng cửa sổ chính !=null
        public ICommand ClosingWindowCommand { get; set; }
        /// <summary>
        /// The handler behind this command stores the window in WindowCur, which many methods here
        /// dereference, so nothing touching WindowCur can run before the main window has loaded.
        /// </summary>
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand ActivatedWindowCommand { get; set; }
        public ICommand MenuItemLanguageCommand { get; set; }
        public ICommand LoadedAddCompanyWindowCommand { get; set; }
        public ICommand CloseAddCompanyWindowCommand { get; set; }
        public ICommand AddCompanyCommand { get; set; }
        public ICommand NguoiDungHienThoiCommand { get; set; }
        public ICommand HoTroSuDungCommand { get; set; }
        public ICommand ZaloConnectCommand { get; set; }
        public ICommand HuongDanSuDungCommand { get; set; }
        public ICommand LogoutCommand { get; set; }
        public ICommand UpgradeCommand { get; set; }
        public ICommand AccountDetailCommand { get; set; }
        public ICommand VerifyAccountCommand { get; set; }
        public ICommand ChangePasswordCommand { get; set; }
        public ICommand EarningDetailCommand { get; set; }
        public ICommand KhachHangViewCommand { get; set; }
        public ICommand TienTeViewCommand { get; set; }
        public ICommand DoiTuongViewCommand { get; set; }
        public ICommand DoiTacViewCommand { get; set; }
        public ICommand ChucVuViewCommand { get; set; }
        public ICommand BoPhanViewCommand { get; set; }

        public ICommand TuyenDuongViewCommand { get; set; }
        public ICommand DauXeViewCommand { get; set; }
        public ICommand QuanLyNguoiDungViewCommand { get; set; }
        public ICommand DanhSachCongTyViewCommand { get; set; }
        public ICommand EventLogViewCommand { get; set; }
        public ICommand ThietLapHeThongViewCommand { get; set; }
        public ICommand NguonKhachViewCommand { get; set; }
        public ICommand NhanVienViewCommand { get; set; }
        public ICommand DauViecViewCommand { get; set; }
        public ICommand TourViewCommand { get; set; }
        public ICommand TourCtViewCommand { get; set; }
        public ICommand BaoCaoViewCommand { get; set; }
        #endregion

        #region 3. Đối tượng
        /// <summary>
        /// Ten_Cong_Ty through Email are the add-company form's inputs. SaveCompany copies all of
        /// them except Ma_Tien_Te, taking the currency from SelectedTienTe instead, and
        /// CheckValidateDataSaveCompany and CheckSaveCompany read them to decide whether saving may
        /// start.
        /// </summary>
        public string Ten_Cong_Ty
        {
            get { return _Ten_Cong_Ty; }
            // The string given to OnPropertyChanged must match the property name exactly, or bound
            // controls never refresh; each setter in this class follows that rule and new ones
            // must too.
            set { _Ten_Cong_Ty = value; OnPropertyChanged("Ten_Cong_Ty"); }
        }
        public string Dia_Chi
        {
            get { return _Dia_Chi; }
            set { _Dia_Chi = value; OnPropertyChanged("Dia_Chi"); }
        }
        public string Dien_Thoai
        {
            get { return _Dien_Thoai; }
            set { _Dien_Thoai = value; OnPropertyChanged("Dien_Thoai"); }
        }
        /// <summary>
        /// Tax code of the company being added; CheckSaveCompany rejects it when empty, and
        /// Worker_CheckCompany_DoWork checks it against existing companies before any save starts.
        /// </summary>
        public string Ma_So_Thue
        {
            get { return _Ma_So_Thue; }
            set { _Ma_So_Thue = value; OnPropertyChanged("Ma_So_Thue"); }
        }
        public string Website
        {
            get { return _Website; }
            set { _Website = value; OnPropertyChanged("Website"); }
        }
        public string Ma_Tien_Te
        {
            get { return _Ma_Tien_Te; }
            set { _Ma_Tien_Te = value; OnPropertyChanged("Ma_Tien_Te"); }
        }
        public string Ghi_Chu
        {
            get { return _Ghi_Chu; }
            set { _Ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); }
        }
        /// <summary>
        /// AddCompany sets this to '@' followed by PubDomainEmailReceivedEmail before the form
        /// opens; LoadCompanyByUser joins a company's Email with the same domain to form
        /// PubEmailRecevedInvoice.
        /// </summary>
        public string ExtensionEmail
        {
            get { return _ExtensionEmail; }
            set { _ExtensionEmail = value; OnPropertyChanged("ExtensionEmail"); }
        }
        /// <summary>
        /// Must be non-empty and pass IsValidEmailBridetra, both checked in CheckSaveCompany before
        /// the duplicate tax-code check runs.
        /// </summary>
        public string Email
        {
            get { return _Email; }
            set { _Email = value; OnPropertyChanged("Email"); }
        }
        /// <summary>
        /// Counts seconds since the main window loaded; dispatcherTimer_Tick adds one on each tick
        /// of the one-second timer.
        /// </summary>
        private int soGiaySuDungChuongTrinh { get; set; }
        #endregion

        private string _Ten_Cong_Ty;
        private string _Dia_Chi;
        private string _Dien_Thoai;
        private string _Ma_So_Thue;
        private string _Website;
        private string _Ma_Tien_Te;
        private string _Ghi_Chu;
        private string _Email;
        private string _ExtensionEmail;
        private MainCrmWindow _WindowCur;
        /// <summary>
        /// True from the main window's load until the first CreateInterfaceByCompany run ends;
        /// while true, picking the already-current company in the start-up picker builds the
        /// interface directly.
        /// </summary>
        private bool isFirstLoadCompany = false;
        /// <summary>
        /// When true, closing the main window runs CloseWindowProject. LogoutCommand sets it false
        /// just before closing, so the closing handler only resets it and the login window stays
        /// open.
        /// </summary>
        private bool isShutdown = true;
        /// <summary>
        /// Set by LoadCompanyByUser when the user has several companies and none is marked default;
        /// LoadCompanyByUserInThreading then opens the company picker instead of building the
        /// interface, and clears the flag.
        /// </summary>
        private bool isShowSelectCompany = false;
        /// <summary>
        /// Shared by the change-company, duplicate tax-code and save workers; each start assigns a
        /// new BackgroundWorker, so the field only refers to the most recently started one.
        /// </summary>
        private BackgroundWorker Worker;
        public AddCompanyWindow WindowAddCompanyCur
        {
            get { return _WindowAddCompanyCur; }
            set { _WindowAddCompanyCur = value; OnPropertyChanged("WindowAddCompanyCur"); }
        }

        /// <summary>
        /// Visible only for verified accounts; LoadCompanyByUserInThreading sets it after reading
        /// the product account.
        /// </summary>
        public Visibility VisibledNgayHetHan
        {
            get { return _VisibledNgayHetHan; }
            set { _VisibledNgayHetHan = value; OnPropertyChanged("VisibledNgayHetHan"); }
        }
        
        public string Ten_Nguoi_Dung
        {
            get { return _Ten_Nguoi_Dung; }
            set { _Ten_Nguoi_Dung = value; OnPropertyChanged("Ten_Nguoi_Dung"); }
        }

        public string Str_Ngay_Het_Han
        {
            get { return _Str_Ngay_Het_Han; }
            set { _Str_Ngay_Het_Han = value; OnPropertyChanged("Str_Ngay_Het_Han"); }
        }
        /// <summary>
        /// Progress text; KhoiTaoDuLieu_TheoUser fills it from the current language resources
        /// before loading user data.
        /// </summary>
        public string StringProcess
        {
            get { return _StringProcess; }
            set { _StringProcess = value; OnPropertyChanged("StringProcess"); }
        }
        /// <summary>
        /// Holds 'Pro Max', or the Standar or Starter enum name, as chosen by the licence rules in
        /// LoadCompanyByUserInThreading.
        /// </summary>
        public string Str_License
        {
            get { return _Str_License; }
            set { _Str_License = value; OnPropertyChanged("Str_License"); }
        }
        #region 4.Xử lý
        #region 4.1 Sự kiện
        public MainCrmWindow WindowCur
        {
            get { return _WindowCur; }
            set { _WindowCur = value; OnPropertyChanged("WindowCur"); }
        }
        private string _Str_License;
        private string _StringProcess;
        private string _Str_Ngay_Het_Han;
        private string _Ten_Nguoi_Dung;
        private Visibility _VisibledNgayHetHan;
        private AddCompanyWindow _WindowAddCompanyCur;
        private bool _isAppActive = true;
        /// <summary>
        /// Starts true; the Application.Deactivated handler added in the constructor is the only
        /// code in this class that changes it, and it only sets it false.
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
        #endregion 2.1 Sự kiện
        #region 4.2 Collection

        private ObservableCollection<TienTe> _ListTienTe;
        /// <summary>
        /// Currency rows for the add-company combo box, reloaded each time ShowDataComboBox runs.
        /// </summary>
        public ObservableCollection<TienTe> ListTienTe
        {
            get { return _ListTienTe; }
            set { _ListTienTe = value; OnPropertyChanged("ListTienTe"); }
        }

        private TienTe _SelectedTienTe;
        /// <summary>
        /// Currency chosen in the add-company form; CheckSaveCompany stops on null and SaveCompany
        /// stores its Ma_Tien_Te on the new company.
        /// </summary>
        public TienTe SelectedTienTe
        {
            get
            {
                return _SelectedTienTe;
            }

            set
            {
                _SelectedTienTe = value;
                OnPropertyChanged("SelectedTienTe");
            }
        }

        private ObservableCollection<Language> _ListLanguage;
        /// <summary>
        /// Filled by bKhoiTaoDuLieuInSql for the main window and again by ShowDataComboBox for the
        /// add-company form; LoadCompanyByUserInThreading scans it to select the main window's
        /// language.
        /// </summary>
        public ObservableCollection<Language> ListLanguage
        {
            get { return _ListLanguage; }
            set { _ListLanguage = value; OnPropertyChanged("ListLanguage"); }
        }

        private Language _SelectedLanguage;
        /// <summary>
        /// Language for a new company, preset from PubCultureDefault when the add-company window
        /// loads; its Culture becomes the saved company's Culture.
        /// </summary>
        public Language SelectedLanguage
        {
            get
            {
                return _SelectedLanguage;
            }

            set
            {
                _SelectedLanguage = value;
                OnPropertyChanged("SelectedLanguage");
            }
        }
        private Language _SelectedLanguageMain;
        public Language SelectedLanguageMain
        {
            get
            {
                return _SelectedLanguageMain;
            }

            set
            {
                _SelectedLanguageMain = value;
                OnPropertyChanged("SelectedLanguageMain");
                // Assigning SelectedLanguageMain switches the main window's resources at once, so
                // setting it acts as a command; the value must be non-null because its Culture is
                // read here.
                ApplyLanguage(WindowCur, SelectedLanguageMain.Culture.ToString());
            }
        }

        private ObservableCollection<Menu> _LstAllItemPanel;
        /// <summary>
        /// LstAllItemPanel and LstGroupPanel feed CreatePanel, LstAllItemMenu and LstGroupMenu feed
        /// CreateMenu. All four are loaded together in bKhoiTaoDuLieuInSql, and item rows link to
        /// group rows by Id_Parent_Panel or Id_Parent_Menu matching the group's Id.
        /// </summary>
        public ObservableCollection<Menu> LstAllItemPanel
        {
            get { return _LstAllItemPanel; }
            set { _LstAllItemPanel = value; OnPropertyChanged("LstAllItemPanel"); }
        }
        private ObservableCollection<Menu> _LstGroupPanel;
        public ObservableCollection<Menu> LstGroupPanel
        {
            get { return _LstGroupPanel; }
            set { _LstGroupPanel = value; OnPropertyChanged("LstGroupPanel"); }
        }
        private ObservableCollection<Menu> _LstGroupMenu;
        public ObservableCollection<Menu> LstGroupMenu
        {
            get { return _LstGroupMenu; }
            set { _LstGroupMenu = value; OnPropertyChanged("LstGroupMenu"); }
        }
        private ObservableCollection<Menu> _LstAllItemMenu;
        public ObservableCollection<Menu> LstAllItemMenu
        {
            get { return _LstAllItemMenu; }
            set { _LstAllItemMenu = value; OnPropertyChanged("LstAllItemMenu"); }
        }
        private ObservableCollection<AccountCompany> _ListAccCompany;
        public ObservableCollection<AccountCompany> ListAccCompany
        {
            get { return _ListAccCompany; }
            set { _ListAccCompany = value; OnPropertyChanged("ListAccCompany"); }
        }
        private ObservableCollection<Company> _ListCompany;
        /// <summary>
        /// Companies of the logged-in user, loaded by KhoiTaoDuLieu_TheoUser and reloaded after a
        /// first company is created; LoadCompanyByUser picks the starting company from it.
        /// </summary>
        public ObservableCollection<Company> ListCompany
        {
            get { return _ListCompany; }
            set { _ListCompany = value; OnPropertyChanged("ListCompany"); }
        }
        private AccountSanPham _AccountSanPhamCur;
        /// <summary>
        /// Product account row read in LoadCompanyByUserInThreading; its server, database and
        /// credential fields build PubConnectionSTRSql, and its day counts drive the expiry and
        /// licence state.
        /// </summary>
        public AccountSanPham AccountSanPhamCur
        {
            get { return _AccountSanPhamCur; }
            set
            {
                _AccountSanPhamCur = value;
                OnPropertyChanged("AccountSanPhamCur");
            }
        }
        /// <summary>
        /// Handles a company picked in a company list window. It closes other work windows, refuses
        /// to continue while any stays open, then either starts the change-company worker chain or,
        /// during start-up, builds the interface for the current company.
        /// </summary>
        private void MainCrmViewModel_SelectedItemEvent(object objectSelected)
        {
            try
            {
                // Tắt hết các windows hiện đang mở lên
                foreach (Window window in Application.Current.Windows)
                {
                    // Windows are told apart by their XAML Name; only windows named loginWindow
                    // and mainCrmWindow survive this pass.
                    string sWindowName = (window as Window).Name.ToString();
                    if (!sWindowName.Equals("loginWindow") && !sWindowName.Equals("mainCrmWindow"))
                    {
                        (window as Window).Close();
                    }
                }
                //1.Đóng window
                foreach (Window windowCheck in Application.Current.Windows)
                {
                    // Second pass over the windows still registered: one that stayed after Close,
                    // for example because its Closing handler cancelled, stops the switch here
                    // with a warning.
                    string sWindowName = (windowCheck as Window).Name.ToString();
                    if (!sWindowName.Equals("loginWindow") && !sWindowName.Equals("mainCrmWindow"))
                    {
                        MessageBox.Show("Phải đóng các cửa sổ làm việc trước khi chuyển công ty!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
                #region 1.Thay đổi công ty
                // The event object must be a Company; anything else makes the cast give null, the
                // IdKey read throws and the catch below shows the exception.
                int idKeyCompanyChange = (objectSelected as Company).IdKey;
                //1.Đổi công ty khác công ty cũ
                if (idKeyCompanyChange != PublicVariable.PubIdCompanyCurrent)
                {
                    // Stored before the worker starts because Worker_ChangeCompany_DoWork reads
                    // the id from PubIdCompanyCurrent, not from this local.
                    PublicVariable.PubIdCompanyCurrent = idKeyCompanyChange;

                    // Clearing the panel and main area and showing the progress bar keeps the old
                    // company's buttons out of reach while the new one loads;
                    // CreateInterfaceByCompany hides the bar at the end of the chain.
                    WindowCur.stpTreeMain.Children.Clear();
                    WindowCur.grdMainRoom.Children.Clear();
                    WindowCur.grdProBar.Visibility = Visibility.Visible;
                    //Thay đổi cơ chế dùng thread
                    Worker = new BackgroundWorker();
                    // Chain for a switch: this worker loads the Company row, its completion starts
                    // WorkerCreate with the IdKey, that reloads settings and lists, and
                    // CreateInterfaceByCompany finally rebuilds the panel.
                    Worker.WorkerReportsProgress = true;
                    Worker.WorkerSupportsCancellation = true;
                    Worker.DoWork += Worker_ChangeCompany_DoWork;
                    Worker.RunWorkerCompleted += Worker_ChangeCompany_RunWorkerCompleted;
                    Worker.RunWorkerAsync();
                }
                //2.Cùng công ty đó và True
                else if (idKeyCompanyChange == PublicVariable.PubIdCompanyCurrent && isFirstLoadCompany == true)
                {
                    // Tắt hết các windows hiện đang mở lên
                    foreach (Window window in Application.Current.Windows)
                    {
                        // This branch runs when the picked company is already current and
                        // isFirstLoadCompany is still true, which is only before the first
                        // interface build; it repeats the window checks, then calls
                        // CreateInterfaceByCompany with no id so both panel and menu are built as
                        // on a first load.
                        string sWindowName = (window as Window).Name.ToString();
                        if (!sWindowName.Equals("loginWindow") && !sWindowName.Equals("mainCrmWindow"))
                        {
                            (window as Window).Close();
                        }
                    }
                    //1.Đóng window
                    foreach (Window windowCheck in Application.Current.Windows)
                    {
                        string sWindowName = (windowCheck as Window).Name.ToString();
                        if (!sWindowName.Equals("loginWindow") && !sWindowName.Equals("mainCrmWindow"))
                        {
                            MessageBox.Show("Phải đóng các cửa sổ làm việc trước khi chuyển công ty!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }
                    //Tạo lại các panel mới
                    CreateInterfaceByCompany();
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception is shown in a plain message box carrying a method label and the
                // full exception text, not written to the log.
                MessageBox.Show(string.Format("MainViewModel_SelectedCompanyItemEvent\n{0}", ex));
            }
        }
        #endregion
        /// <summary>
        /// Recovers the Menu row stored in the Tag of the button or menu item passed as
        /// CommandParameter. The type test is exact equality, so a subclass of Button or MenuItem
        /// is not matched; those and any other type yield a new empty Menu, and a Tag that is not a
        /// Menu yields null.
        /// </summary>
        private Menu TagToMenuItem(object p)
        {
            Menu itemMenuCurrent = new Menu();
            if (p.GetType() == typeof(Button))
            {
                itemMenuCurrent = (p as Button).Tag as Menu;
            }
            else if (p.GetType() == typeof(MenuItem))
            {
                itemMenuCurrent = (p as MenuItem).Tag as Menu;
            }
            return itemMenuCurrent;
        }
        #region 4.4 methods
        //System timer
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Runs once a second on the UI thread from the timer started in LoadedWindowCommand;
            // both counters rise by one per tick, and PubSoPhutChayChuongTrinh is reset to 0 by
            // KhoiTaoBienToanCuc_TheoChuongTrinh.
            soGiaySuDungChuongTrinh = soGiaySuDungChuongTrinh + 1;
            PublicVariable.PubSoPhutChayChuongTrinh++;
        }
        /// <summary>
        /// Đổi lại trật tự, kiểm tra ngôn ngữ post ở lần sau
        /// </summary>
        /// <param name="cultureName"></param>
        /// <param name="windowCurrent"></param>
        private void ApplyLanguage(Window windowCurrent, String cultureName = null)
        {
            //cultureName == null thì lấy cho window đó
            if (cultureName != null)
            {
                // A non-null culture also becomes the stored default that
                // KhoiTaoBienToanCuc_TheoCongTy and later windows read; a null culture leaves the
                // stored default unchanged and is passed on as null.
                PublicVariable.PubCultureForLanguageDefault = cultureName;
            }
            BridetraLibrary.GetResourceLanguage(windowCurrent, cultureName);
            // Only the main window has the language submenu; each entry's Tag holds a culture
            // name, and the entry equal to the thread's current culture after the resource switch
            // is checked while all others are unchecked.
            if (windowCurrent is MainCrmWindow)
            {
                foreach (var item in (windowCurrent as MainCrmWindow).languageMenuItem.Items)
                {
                    // Every entry under languageMenuItem must be a MenuItem with a non-null Tag; a
                    // Separator there would make cmi null and the Tag read would throw.
                    MenuItem cmi = item as MenuItem;
                    if (cmi.Tag.ToString() == System.Threading.Thread.CurrentThread.CurrentCulture.Name)
                        cmi.IsChecked = true;
                    else cmi.IsChecked = false;
                }
            }
        }
        #endregion

        #region 4.3 methods

       
        /// <summary>
        /// Close tất cả windows đang mở (global)
        /// Nếu đang đăng xuất thì mở form login
        /// </summary>
        private void CloseWindowProject()
        {
            // First pass closes only windows whose type is declared exactly in namespace
            // Bridetra.ZalneVia, not a sub-namespace, and spares the login, product-selection and
            // main windows by name; windows from other namespaces stay open.
            foreach (Window window in Application.Current.Windows)
            {
                string sWindowName = (window as Window).Name.ToString();
                string sTypeWindowName = (window as Window).GetType().Namespace.ToString();
                if (!sWindowName.Equals("loginWindow") && !sWindowName.Equals("selectProducts") && !sWindowName.Equals("mainCrmWindow") && sTypeWindowName.Equals("Bridetra.ZalneVia"))
                {
                    (window as Window).Close();
                }
            }

            //Nếu nói active thì show liền form selectProduct, còn không thì tắt 
            int isAppActive = 0;
            // Counts every window still registered and notes whether any besides the three named
            // ones remains. Example: with login, selectProducts and main still listed the count is
            // 3 and nothing else is open, so selectProducts is shown again; below 3 the
            // application shuts down; with more than 3, or 3 including another window, nothing
            // further happens.
            bool isshowSelect = false;
            foreach (Window window in Application.Current.Windows)
            {
                isAppActive++;
                string sWindowName = (window as Window).Name.ToString();
                if (!sWindowName.Equals("loginWindow") && !sWindowName.Equals("selectProducts") && !sWindowName.Equals("mainCrmWindow"))
                {
                    isshowSelect = true;
                }
            }
            if (isAppActive == 3 && !isshowSelect)
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if ((window as Window).Name.ToString().Equals("selectProducts"))
                    {
                        (window as Window).Show();
                    }
                }
            }
            else if (isAppActive < 3)// còn normal window trên desktop
            {
                Application.Current.Shutdown();
            }
        }
        #endregion
        #endregion

        //Load danh mục
        #region 1.1.4 Sử lý đặt vào View khác
        private void ShowDataComboBox()
        {
            //Đồng tiền nguyên tệ
            ListTienTe = new ObservableCollection<TienTe>(TienTeModel.Instance.GetListTemplateModel());
            // Each combo gets its list name, allows an empty value, turns look-up off and is asked
            // to show the current selection; the language box below repeats the same four steps.
            // WindowAddCompanyCur must already be set, which LoadedAddCompanyWindowCommand does
            // just before calling this.
            WindowAddCompanyCur.cbTien_Te.TableName = PublicVariable.BridetraEnumListName.bienDong;
            WindowAddCompanyCur.cbTien_Te.IsAllowEmpty = true;
            WindowAddCompanyCur.cbTien_Te.IsLookUp = false;
            WindowAddCompanyCur.cbTien_Te.ShowDataDefault(SelectedTienTe);
            //Language
            ListLanguage = new ObservableCollection<Language>(LanguageModel.Instance.GetListModel());
            WindowAddCompanyCur.cbLanguage.TableName = PublicVariable.BridetraEnumListName.language;
            WindowAddCompanyCur.cbLanguage.IsAllowEmpty = true;
            WindowAddCompanyCur.cbLanguage.IsLookUp = false;
            WindowAddCompanyCur.cbLanguage.ShowDataDefault(SelectedLanguage);
        }
        #endregion

        #region 2.4 Account điểm thu nhập
        /// <summary>
        /// Opens the account popup above cmdAccount in two stages: a placeholder with a loading
        /// line appears at once, then a background thread reads the account figures and uses
        /// Dispatcher.Invoke to replace the popup's content. cmdAccount is disabled in between so a
        /// second click cannot open another popup, and is re-enabled at the end of the rebuild.
        /// </summary>
        private void SetProUserCurrent()
        {
            Account itemResult = PublicVariable.PubAccountCurrent;

            #region [--Grid chính --]
            //0. Root
            Grid grdMainPopup = new Grid();
            grdMainPopup.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            grdMainPopup.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            grdMainPopup.Background = Brushes.White;
            #region Bắt đầu 0.1 Dòng 0
            RowDefinition rowDefine0 = new RowDefinition();
            rowDefine0.Height = new GridLength(0, GridUnitType.Auto);
            grdMainPopup.RowDefinitions.Add(rowDefine0);
            #region Bắt đầu 0.1 cột 0 tên người dùng
            var txtBlockTittle = new TextBlock();
            txtBlockTittle.Text = "Đang tải dữ liệu...";
            txtBlockTittle.Margin = new Thickness(20, 20, 20, 5);
            txtBlockTittle.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            grdMainPopup.Children.Add(txtBlockTittle);
            #endregion Bắt đầu 0.1 cột 0 tên người dùng
            #endregion Bắt đầu 0.1 Dòng 0
            #endregion [--Hoàn thành Grid chính --]
            #region [--Load Popup (chưa có dữ liệu)--]
            // The popup width is also the base of the usage bar, which can span the width less its
            // 20-unit left and right margins, 145 units.
            int _widthPopup = 185;
            Popup popupDisplayItem = new Popup();
            popupDisplayItem.Child = grdMainPopup;
            popupDisplayItem.Width = _widthPopup;
            popupDisplayItem.Height = 340;
            // StaysOpen false closes the popup when the user clicks elsewhere; Placement Top with
            // cmdAccount as target puts it above the account button.
            popupDisplayItem.StaysOpen = false;
            popupDisplayItem.Focusable = false;
            popupDisplayItem.Placement = PlacementMode.Top;
            popupDisplayItem.PlacementTarget = WindowCur.cmdAccount;
            popupDisplayItem.IsOpen = true;
            #endregion [--Hoàn thành Popup (chưa có dữ liệu)--]
            #region [--Load dữ liệu vào popup--]
            WindowCur.cmdAccount.IsEnabled = false;

            // The thread only reads PubAccountCurrent; every control is created inside
            // Dispatcher.Invoke because WPF elements must be built and changed on the thread that
            // owns the window.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                Account account = PublicVariable.PubAccountCurrent;
                #region [--Thanh % sử dụng--]
                // Usage percent uses integer division and is computed only when So_Ngay_Hhan is
                // positive. Example: 30 days used of 120 gives 30*100/120 = 25.
                int phanTramSuDung = 0;
                if (PublicVariable.PubAccountCurrent.So_Ngay_Hhan > 0)
                {
                    phanTramSuDung = Math.Abs(PublicVariable.PubAccountCurrent.So_Ngay_Sdung * 100 / (PublicVariable.PubAccountCurrent.So_Ngay_Hhan == 0 ? 1 : PublicVariable.PubAccountCurrent.So_Ngay_Hhan));
                }
                #endregion [--Thanh % sử dụng--]
                bool isVerifiedAccount = PublicVariable.PubAccountCurrent.IsVerified;
                #region [--Xây dựng lại--]
                WindowCur.Dispatcher.Invoke((ThreadStart)(() =>
                {
                    // Clear removes the placeholder text but keeps its RowDefinition, and the code
                    // below adds one more row than it fills, so the grid ends with fourteen Auto
                    // rows of which 0 to 11 hold content; empty Auto rows take no height.
                    grdMainPopup.Children.Clear();
                    //0. Root
                    grdMainPopup.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    grdMainPopup.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    grdMainPopup.Background = Brushes.White;
                    #region [--Tạo phòng chứa các grid lớn--]
                    Grid grdControl = new Grid();
                    RowDefinition rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #endregion [--Tạo phòng chứa các grid lớn--]
                    #region Bắt đầu 0.1 Dòng 0
                    rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #region Bắt đầu 0.1 cột 0 tên người dùng
                    grdControl = new Grid();
                    var txtBlockTittle1 = new TextBlock();
                    txtBlockTittle1.Text = account.Ten_Hien_Thi;
                    txtBlockTittle1.Margin = new Thickness(20, 20, 20, 5);
                    txtBlockTittle1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    grdControl.Children.Add(txtBlockTittle1);
                    Grid.SetRow(grdControl, 0);
                    grdMainPopup.Children.Add(grdControl);
                    #endregion Bắt đầu 0.1 cột 0 tên người dùng
                    #endregion Bắt đầu 0.1 Dòng 0

                    #region Bắt đầu 0.1 Dòng 1
                    rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #region Bắt đầu 0.1 cột 0 email
                    grdControl = new Grid();
                    var txtBlockSwitchRoom = new TextBlock();
                    // An empty or null Email shows a fixed notice instead of a blank line.
                    txtBlockSwitchRoom.Text = string.IsNullOrEmpty(account.Email) ? "Chưa khai báo Email" : account.Email;
                    txtBlockSwitchRoom.Margin = new Thickness(20, 0, 20, 5);
                    txtBlockSwitchRoom.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    txtBlockSwitchRoom.FontSize = 10;
                    txtBlockSwitchRoom.Foreground = System.Windows.Media.Brushes.Gray;
                    grdControl.Children.Add(txtBlockSwitchRoom);
                    Grid.SetRow(grdControl, 1);
                    grdMainPopup.Children.Add(grdControl);
                    #endregion Bắt đầu 0.1 cột 0 email
                    #endregion Bắt đầu 0.1 Dòng 1
                    //-------------Thanh sử dụng----------------
                    #region Bắt đầu 0.1 Dòng 2
                    rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #region Bắt đầu 0.1 cột 0
                    grdControl = new Grid();
                    grdControl.Background = System.Windows.Media.Brushes.Gray;
                    grdControl.Margin = new Thickness(20, 10, 20, 5);
                    var txtRow1Col0 = new TextBlock();
                    txtRow1Col0.Text = "";
                    txtRow1Col0.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    // The bar width scales the percent to 145 units with integer division: 25
                    // percent gives 25*145/100 = 36 units; Math.Max keeps the width from going
                    // negative.
                    txtRow1Col0.Width = Math.Max((phanTramSuDung * (_widthPopup - 40) / 100), 0);
                    txtRow1Col0.FontSize = 10;
                    txtRow1Col0.Height = 3;
                    txtRow1Col0.Background = System.Windows.Media.Brushes.Blue;
                    grdControl.Children.Add(txtRow1Col0);
                    Grid.SetRow(grdControl, 2);
                    grdMainPopup.Children.Add(grdControl);
                    #endregion Bắt đầu 0.1 cột 0

                    #endregion Bắt đầu 0.1 Dòng 2

                    #region Bắt đầu 0.1 Dòng 3
                    rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #region Bắt đầu 0.1 cột 0
                    grdControl = new Grid();
                    var txtRow2Col0 = new TextBlock();
                    // Verified accounts get an empty line; unverified ones see how many extra
                    // invoices verification grants, taken from
                    // PubInvoiceNumberFreeVerifiedAccount.
                    if (PublicVariable.PubAccountCurrent.IsVerified)
                    {
                        txtRow2Col0.FontSize = 10;
                    }
                    else
                    {
                        txtRow2Col0.FontSize = 9;
                        txtRow2Col0.Text = string.Format("Xác thực để +{0} HĐ", PublicVariable.PubInvoiceNumberFreeVerifiedAccount);
                    }
                    txtRow2Col0.Margin = new Thickness(20, 0, 20, 5);
                    txtRow2Col0.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    txtRow2Col0.Foreground = Brushes.Gray;
                    grdControl.Children.Add(txtRow2Col0);
                    Grid.SetRow(grdControl, 3);
                    grdMainPopup.Children.Add(grdControl);
                    #endregion Bắt đầu 0.1 cột 0
                    #endregion Bắt đầu 0.1 Dòng 3

                    #region Bắt đầu 0.1 Dòng 4

                    rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #region Bắt đầu 0.1 cột 0
                    Button btnDetail = new Button();
                    btnDetail.Height = 28;
                    btnDetail.BorderThickness = new Thickness(0);
                    btnDetail.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    btnDetail.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    btnDetail.Margin = new Thickness(0, 0, 0, 0);
                    //c. thêm style check limit
                    Style styleBtn = new ResourceDictionary() { Source = new Uri("pack://application:,,,/Bridetra.DrareTia;component/ResourceXAML/ResourceWithValidate.xaml") }["thirtStyleButton"] as Style;
                    // The style is loaded once and reused for each popup button. Each button binds
                    // its Command by the name of a command property of this class, with no Source
                    // so the path resolves through the DataContext, and passes itself as
                    // CommandParameter.
                    btnDetail.Style = styleBtn;
                    Binding buttonBinding = new Binding();
                    buttonBinding.Path = new PropertyPath("UpgradeCommand");
                    btnDetail.CommandParameter = btnDetail;
                    btnDetail.SetBinding(System.Windows.Controls.Button.CommandProperty, buttonBinding);
                    //Nội dung:dynamic tùy
                    Grid grd = new Grid();
                    // 2.Row Content: dynamic
                    ColumnDefinition colDefine = new ColumnDefinition();
                    colDefine.Width = new GridLength(0, GridUnitType.Auto);
                    grd.ColumnDefinitions.Add(colDefine);
                    grd.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

                    TextBlock txtBlock = new TextBlock();
                    txtBlock.Text = "Mua thêm";
                    txtBlock.Margin = new Thickness(20, 3, 20, 3);
                    System.Windows.Media.Color colorCurrent = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#676767");
                    txtBlock.Foreground = new SolidColorBrush(colorCurrent);
                    Grid.SetColumn(txtBlock, 0);
                    grd.Children.Add(txtBlock);
                    #endregion Bắt đầu 0.1 cột 0
                    btnDetail.Content = grd;

                    grdControl = new Grid();
                    grdControl.Children.Add(btnDetail);
                    Grid.SetRow(grdControl, 4);
                    grdMainPopup.Children.Add(grdControl);
                    #endregion Bắt đầu 0.1 Dòng 4

                    #region Line
                    #region Bắt đầu 0.1 Dòng 5
                    rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #region Bắt đầu 0.1 cột 0
                    grdControl = new Grid();
                    grdControl.Background = System.Windows.Media.Brushes.Gray;
                    grdControl.Margin = new Thickness(0, 10, 0, 10);
                    var txtRow3Col0 = new TextBlock();
                    txtRow3Col0.Text = "";
                    // A 0.25-high empty text block on a gray grid draws the thin divider; the
                    // grid's vertical margins give the space around it.
                    txtRow3Col0.Height = 0.25;
                    grdControl.Children.Add(txtRow3Col0);
                    Grid.SetRow(grdControl, 5);
                    grdMainPopup.Children.Add(grdControl);
                    #endregion Bắt đầu 0.1 cột 0

                    #endregion Bắt đầu 0.1 Dòng 5
                    #endregion Line
                    #region Bắt đầu 0.1 Dòng 6
                    rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #region Bắt đầu 0.1 cột 0
                    btnDetail = new Button();
                    btnDetail.Height = 28;
                    btnDetail.BorderThickness = new Thickness(0);
                    btnDetail.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    btnDetail.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    btnDetail.Margin = new Thickness(0, 3, 0, 3);
                    //c. thêm style check limit
                    btnDetail.Style = styleBtn;
                    buttonBinding = new Binding();
                    buttonBinding.Path = new PropertyPath("VerifyAccountCommand");
                    btnDetail.CommandParameter = btnDetail;
                    btnDetail.SetBinding(System.Windows.Controls.Button.CommandProperty, buttonBinding);
                    //Nội dung:dynamic tùy
                    grd = new Grid();
                    // 2.Row Content: dynamic
                    grd.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    colDefine = new ColumnDefinition();
                    colDefine.Width = new GridLength(0, GridUnitType.Auto);
                    grd.ColumnDefinitions.Add(colDefine);
                    txtBlock = new TextBlock();
                    txtBlock.Text = "Xác thực tài khoản";
                    txtBlock.Margin = new Thickness(20, 3, 5, 3);
                    colorCurrent = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#676767");
                    txtBlock.Foreground = new SolidColorBrush(colorCurrent);
                    Grid.SetColumn(txtBlock, 0);
                    grd.Children.Add(txtBlock);
                    // The check-mark image goes into a second Auto column only for verified
                    // accounts, so unverified rows show text alone.
                    if (isVerifiedAccount)
                    {
                        colDefine = new ColumnDefinition();
                        colDefine.Width = new GridLength(0, GridUnitType.Auto);
                        grd.ColumnDefinitions.Add(colDefine);
                        Image imgVerified = new Image();
                        BitmapImage bitmap = new BitmapImage(new Uri("pack://application:,,,/Bridetra.DrareTia;component/Pictures/verify_item.png"));
                        imgVerified = new Image() { Source = bitmap };
                        imgVerified.Height = 20;
                        imgVerified.Width = 20;
                        imgVerified.Margin = new Thickness(0, 0, 3, 0);
                        Grid.SetColumn(imgVerified, 1);
                        grd.Children.Add(imgVerified);
                    }
                    #endregion Bắt đầu 0.1 cột 0
                    btnDetail.Content = grd;

                    grdControl = new Grid();
                    grdControl.Children.Add(btnDetail);
                    Grid.SetRow(grdControl, 6);
                    grdMainPopup.Children.Add(grdControl);
                    #endregion Bắt đầu 0.1 Dòng 6

                    #region Bắt đầu 0.1 Dòng 7
                    rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #region Bắt đầu 0.1 cột 0
                    btnDetail = new Button();
                    btnDetail.Height = 28;
                    btnDetail.BorderThickness = new Thickness(0);
                    btnDetail.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    btnDetail.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    btnDetail.Margin = new Thickness(0, 3, 0, 3);
                    //c. thêm style check limit
                    btnDetail.Style = styleBtn;
                    buttonBinding = new Binding();
                    buttonBinding.Path = new PropertyPath("AccountDetailCommand");
                    btnDetail.CommandParameter = btnDetail;
                    btnDetail.SetBinding(System.Windows.Controls.Button.CommandProperty, buttonBinding);
                    //Nội dung:dynamic tùy
                    grd = new Grid();
                    // 2.Row Content: dynamic
                    //Làm hẳn 1 grid con sau đó chèn vào để giống m.hình quản lý
                    grd.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    colDefine = new ColumnDefinition();
                    colDefine.Width = new GridLength(0, GridUnitType.Auto);
                    grd.ColumnDefinitions.Add(colDefine);
                    txtBlock = new TextBlock();
                    txtBlock.Text = "Thông tin tài khoản";
                    txtBlock.Margin = new Thickness(20, 3, 5, 3);
                    colorCurrent = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#676767");
                    txtBlock.Foreground = new SolidColorBrush(colorCurrent);
                    Grid.SetColumn(txtBlock, 0);
                    grd.Children.Add(txtBlock);
                    #endregion Bắt đầu 0.1 cột 0
                    btnDetail.Content = grd;

                    grdControl = new Grid();
                    grdControl.Children.Add(btnDetail);
                    Grid.SetRow(grdControl, 7);
                    grdMainPopup.Children.Add(grdControl);
                    #endregion Bắt đầu 0.1 Dòng 7
                    #region Bắt đầu 0.1 Dòng 8
                    rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #region Bắt đầu 0.1 cột 0
                    btnDetail = new Button();
                    btnDetail.Height = 28;
                    btnDetail.BorderThickness = new Thickness(0);
                    btnDetail.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    btnDetail.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    btnDetail.Margin = new Thickness(0, 3, 0, 3);
                    //c. thêm style check limit
                    btnDetail.Style = styleBtn;
                    buttonBinding = new Binding();
                    buttonBinding.Path = new PropertyPath("ChangePasswordCommand");
                    btnDetail.CommandParameter = btnDetail;
                    btnDetail.SetBinding(System.Windows.Controls.Button.CommandProperty, buttonBinding);
                    //Nội dung:dynamic tùy
                    grd = new Grid();
                    // 2.Row Content: dynamic
                    grd.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    colDefine = new ColumnDefinition();
                    colDefine.Width = new GridLength(0, GridUnitType.Auto);
                    grd.ColumnDefinitions.Add(colDefine);
                    txtBlock = new TextBlock();
                    txtBlock.Text = "Đổi mật khẩu";
                    txtBlock.Margin = new Thickness(20, 3, 5, 3);
                    colorCurrent = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#676767");
                    txtBlock.Foreground = new SolidColorBrush(colorCurrent);
                    Grid.SetColumn(txtBlock, 0);
                    grd.Children.Add(txtBlock);
                    #endregion Bắt đầu 0.1 cột 0
                    btnDetail.Content = grd;

                    grdControl = new Grid();
                    grdControl.Children.Add(btnDetail);
                    Grid.SetRow(grdControl, 8);
                    grdMainPopup.Children.Add(grdControl);
                    #endregion Bắt đầu 0.1 Dòng 8
                    #region Bắt đầu 0.1 Dòng 9
                    rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #region Bắt đầu 0.1 cột 0
                    btnDetail = new Button();
                    btnDetail.Height = 28;
                    btnDetail.BorderThickness = new Thickness(0);
                    btnDetail.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    btnDetail.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    btnDetail.Margin = new Thickness(0, 3, 0, 3);
                    //c. thêm style check limit
                    btnDetail.Style = styleBtn;
                    buttonBinding = new Binding();
                    buttonBinding.Path = new PropertyPath("EarningDetailCommand");
                    btnDetail.CommandParameter = btnDetail;
                    btnDetail.SetBinding(System.Windows.Controls.Button.CommandProperty, buttonBinding);
                    //Nội dung:dynamic tùy
                    grd = new Grid();
                    // 2.Row Content: dynamic
                    grd.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    colDefine = new ColumnDefinition();
                    colDefine.Width = new GridLength(0, GridUnitType.Auto);
                    grd.ColumnDefinitions.Add(colDefine);
                    txtBlock = new TextBlock();
                    txtBlock.Text = "Thu nhập của bạn";
                    txtBlock.Margin = new Thickness(20, 3, 5, 3);
                    colorCurrent = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#676767");
                    txtBlock.Foreground = new SolidColorBrush(colorCurrent);
                    Grid.SetColumn(txtBlock, 0);
                    grd.Children.Add(txtBlock);
                    #endregion Bắt đầu 0.1 cột 0
                    btnDetail.Content = grd;

                    grdControl = new Grid();
                    grdControl.Children.Add(btnDetail);
                    Grid.SetRow(grdControl, 9);
                    grdMainPopup.Children.Add(grdControl);
                    #endregion Bắt đầu 0.1 Dòng 9

                    #region Line
                    #region Bắt đầu 0.1 Dòng 10
                    rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #region Bắt đầu 0.1 cột 0
                    grdControl = new Grid();
                    grdControl.Background = System.Windows.Media.Brushes.Gray;
                    grdControl.Margin = new Thickness(0, 10, 0, 10);
                    txtRow3Col0 = new TextBlock();
                    txtRow3Col0.Text = "";
                    txtRow3Col0.Height = 0.25;
                    grdControl.Children.Add(txtRow3Col0);
                    Grid.SetRow(grdControl, 10);
                    grdMainPopup.Children.Add(grdControl);
                    #endregion Bắt đầu 0.1 cột 0

                    #endregion Bắt đầu 0.1 Dòng 10
                    #endregion Line

                    #region Bắt đầu 0.1 Dòng 11
                    rowDefine = new RowDefinition();
                    rowDefine.Height = new GridLength(0, GridUnitType.Auto);
                    grdMainPopup.RowDefinitions.Add(rowDefine);
                    #region Bắt đầu 0.1 cột 0
                    btnDetail = new Button();
                    btnDetail.Height = 28;
                    btnDetail.BorderThickness = new Thickness(0);
                    btnDetail.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    btnDetail.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    btnDetail.Margin = new Thickness(0, 3, 0, 3);
                    //c. thêm style check limit
                    btnDetail.Style = styleBtn;
                    buttonBinding = new Binding();
                    buttonBinding.Path = new PropertyPath("LogoutCommand");
                    btnDetail.CommandParameter = btnDetail;
                    btnDetail.SetBinding(System.Windows.Controls.Button.CommandProperty, buttonBinding);
                    //Nội dung:dynamic tùy
                    grd = new Grid();
                    // 2.Row Content: dynamic
                    //Làm hẳn 1 grid con sau đó chèn vào để giống m.hình quản lý
                    colDefine = new ColumnDefinition();
                    colDefine.Width = new GridLength(0, GridUnitType.Auto);
                    grd.ColumnDefinitions.Add(colDefine);
                    grd.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    txtBlock = new TextBlock();
                    txtBlock.Text = "Đăng xuất";
                    txtBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                    txtBlock.Margin = new Thickness(20, 3, 20, 3);
                    colorCurrent = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#676767");
                    txtBlock.Foreground = new SolidColorBrush(colorCurrent);
                    Grid.SetColumn(txtBlock, 0);
                    grd.Children.Add(txtBlock);
                    #endregion Bắt đầu 0.1 cột 0
                    btnDetail.Content = grd;

                    grdControl = new Grid();
                    grdControl.Children.Add(btnDetail);
                    Grid.SetRow(grdControl, 11);
                    grdMainPopup.Children.Add(grdControl);
                    #endregion Bắt đầu 0.1 Dòng 11
                    // Re-enabled last, inside the dispatcher call, so the account button stays
                    // disabled until the popup content is complete.
                    WindowCur.cmdAccount.IsEnabled = true;
                }
                ));
                #endregion [--Xây dựng lại--]
            });
            // A background thread, so an unfinished load does not keep the process alive when the
            // application shuts down.
            thread.IsBackground = true;
            thread.Start();
            #endregion [--Load dữ liệu vào popup--]
        }
        #endregion

        #region 3.2.1.2 Change Company
        /// <summary>
        /// Result passed from the change-company DoWork to its completion handler; null means the
        /// lookup found no company and the chain stops there.
        /// </summary>
        private Company _companyChange;
        private void Worker_ChangeCompany_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread and only fetches the Company for the id that
            // MainCrmViewModel_SelectedItemEvent stored in PubIdCompanyCurrent.
            _companyChange = CompanyModel.Instance.GetListModel_ByIdKey(PublicVariable.PubIdCompanyCurrent);
        }

        private void Worker_ChangeCompany_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_companyChange != null)
            {
                // PubCompanyCurrent must be set before WorkerCreate starts: with a positive id,
                // LoadCompanyByUser only copies the id and then reads PubCompanyCurrent for title,
                // currency and culture.
                PublicVariable.PubCompanyCurrent = _companyChange;
                WorkerCreate = new BackgroundWorker();
                WorkerCreate.WorkerReportsProgress = true;
                WorkerCreate.WorkerSupportsCancellation = true;
                WorkerCreate.DoWork += WorkerCreate_DoWork;
                WorkerCreate.RunWorkerCompleted += WorkerCreate_RunWorkerCompleted;
                // Passing the IdKey as the argument makes LoadCompanyByUser take the given id
                // instead of picking a default. CreateInterfaceByCompany then keeps the main menu
                // if it is already built, because the main menu is built only once.
                WorkerCreate.RunWorkerAsync(PublicVariable.PubCompanyCurrent.IdKey);
            }
        }
        #endregion

        #region 3.2.1.1 Theo công ty

        /// <summary>
        /// Applies the per-user variable list to PublicVariable by reflection: each non-parent row
        /// names a property in Key_Command, and ObjValue is converted to that property's type with
        /// Convert.ChangeType. The try sits inside the loop, so a row naming no such property or
        /// holding an unconvertible value is skipped silently and later rows still apply.
        /// </summary>
        private void KhoiTaoBienToanCuc_TheoCongTy()
        {
            PropertyInfo pro;
            List<VariableList> listVariableCurrent = new List<VariableList>(VariableListModel.Instance.GetListModel_ByUser());
            foreach (VariableList item in listVariableCurrent)
            {
                if (!item.IsParent)
                {
                    try
                    {
                        pro = PublicVariable.Instance.GetType().GetProperty(item.Key_Command);
                        pro.SetValue(PublicVariable.Instance, Convert.ChangeType(item.ObjValue, pro.PropertyType), null);
                    }
                    catch { }
                }
            }
            // Rounding and number format follow the language culture: vi-VN picks the Vnd pair,
            // and any other value, empty included, picks the Other pair.
            // PubCultureForLanguageDefault is read after the list above has been applied.
            if (PublicVariable.PubCultureForLanguageDefault == "vi-VN")
            {
                PublicVariable.PubLamTronTienNguyenTe = PublicVariable.PubLamTronTienNguyenTeVnd;
                PublicVariable.PubStrNumberFormat = PublicVariable.PubStrNumberFormatVnd;
            }
            else
            {
                PublicVariable.PubLamTronTienNguyenTe = PublicVariable.PubLamTronTienNguyenTeOther;
                PublicVariable.PubStrNumberFormat = PublicVariable.PubStrNumberFormatOther;
            }
            // Check-out and check-in times combine the date-time captured at start-up in
            // KhoiTaoBienToanCuc_TheoChuongTrinh with the times the user declared.
            PublicVariable.PubTimerCheckOut = BridetraLibrary.MyDateTime(PublicVariable.PubNgayGioOnline_KhiChayChuongTrinh, PublicVariable.PubTimerCheckOut_UserDeclare);
            PublicVariable.PubTimerCheckIn = BridetraLibrary.MyDateTime(PublicVariable.PubNgayGioOnline_KhiChayChuongTrinh, PublicVariable.PubTimerCheckIn_UserDeclare);

        }
        /// <summary>
        /// Same reflection pass for the system-wide list, but one try wraps the whole loop: the
        /// first failing row stops the loop and also skips the resets below, leaving the exception
        /// only in the log file.
        /// </summary>
        private void KhoiTaoBienToanCuc_TheoChuongTrinh()
        {
            try
            {
                PropertyInfo pro;
                List<VariableList> listVariableCurrent = new List<VariableList>(VariableListModel.Instance.GetListModel_BySystem());
                foreach (VariableList item in listVariableCurrent)
                {
                    if (!item.IsParent)
                    {
                        pro = PublicVariable.Instance.GetType().GetProperty(item.Key_Command);
                        pro.SetValue(PublicVariable.Instance, Convert.ChangeType(item.ObjValue, pro.PropertyType), null);
                    }
                }

                // Resets company-related globals before every load. This method runs in
                // WorkerCreate_DoWork on start-up and on each company switch, so LoadCompanyByUser
                // must set the company id again afterwards, and the online start time is taken
                // afresh as UTC each run.
                PublicVariable.PubIdCompanyCurrent = -1;
                PublicVariable.PubDefaultCurrency = "";
                PublicVariable.PubCompanyNameCur = "";
                PublicVariable.PubSoPhutChayChuongTrinh = 0;
                PublicVariable.PubNgayGioOnline_KhiChayChuongTrinh = BridetraLibrary.GetDatetimeUtc();
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }

        }
        //1.0 Load Company theo user
        private void LoadCompanyByUser(int idKeyCompanyLoad = 0)
        {
            // Chooses the current company on the UI thread and copies its fields into
            // PublicVariable. With no id: one company is taken as is; with several, the first
            // marked IsDefault; with several and none default, the first plus isShowSelectCompany
            // so the picker opens later; with none, the add-company dialog opens. A positive id
            // only sets PubIdCompanyCurrent and relies on PubCompanyCurrent already holding that
            // company.
            if (idKeyCompanyLoad <= 0)
            {

                // ListCompany must already be set; KhoiTaoDuLieu_TheoUser fills it in the worker
                // that completes just before this runs.
                if (ListCompany.Count() > 0)
                {
                    if (ListCompany.Count() == 1)
                    {
                        PublicVariable.PubIdCompanyCurrent = ListCompany.FirstOrDefault().IdKey;
                        PublicVariable.PubCompanyCurrent = ListCompany.FirstOrDefault();
                    }
                    else
                    {
                        // Example: three companies where the second and third are marked IsDefault
                        // give the second, since FirstOrDefault keeps list order.
                        var wheres = new List<Company>(from n in ListCompany
                                                       where n.IsDefault == true
                                                       select n);

                        if (wheres.Count() > 0)
                        {
                            PublicVariable.PubIdCompanyCurrent = wheres.FirstOrDefault().IdKey;
                            PublicVariable.PubCompanyCurrent = wheres.FirstOrDefault();
                        }
                        else
                        {
                            ////2.Chạy chuyển slect công ty lúc bắt đầu
                            PublicVariable.PubIdCompanyCurrent = ListCompany.FirstOrDefault().IdKey;
                            PublicVariable.PubCompanyCurrent = ListCompany.FirstOrDefault();
                            isShowSelectCompany = true;
                        }
                    }
                }
                else
                {
                    //Không có công ty nào -- Thêm mới công ty
                    AddCompany();
                    // The default lists are seeded once, in LoadCompanyByUserInThreading, after the
                    // product database is in use.
                    bCreateNewCompany = true;
                }
            }
            else
            {
                PublicVariable.PubIdCompanyCurrent = idKeyCompanyLoad;
            }
           
            // After the add-company dialog, whose ShowDialog blocks until it closes, a successful
            // save has set PubIdCompanyCurrent and PubCompanyCurrent; a still non-positive id
            // means no company was chosen or created, so the user is warned and shutdown is
            // requested.
            if (PublicVariable.PubIdCompanyCurrent <= 0)
            {
                MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Not_Company"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                Application.Current.Shutdown();
            }
            Company companyCurrent = PublicVariable.PubCompanyCurrent;
            if (companyCurrent == null || string.IsNullOrEmpty(companyCurrent.Ten_Cong_Ty))
            {
                MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Not_Company"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                Application.Current.Shutdown();
            }
            #region Title
            // Currency, upper-cased name, address and culture become the session-wide values that
            // other windows read.
            PublicVariable.PubDefaultCurrency = companyCurrent.Ma_Tien_Te;
            PublicVariable.PubCompanyNameCur = companyCurrent.Ten_Cong_Ty.ToUpper();
            PublicVariable.PubCompanyAddressCur = companyCurrent.Dia_Chi;

            PublicVariable.PubCultureForLanguageDefault = companyCurrent.Culture;
            // The invoice-receiving address joins the company Email and
            // PubDomainEmailReceivedEmail with '@', the same suffix AddCompany shows in the form.
            PublicVariable.PubEmailRecevedInvoice = string.Format("{0}@{1}", companyCurrent.Email, PublicVariable.PubDomainEmailReceivedEmail);


            // Any currency other than VND switches amount, currency, foreign-currency and
            // exchange-rate formats to two decimals; for VND they keep their current values.
            // Example: with comma grouping and dot decimals, 1234.5 formatted by {0:#,##0.00}
            // shows as 1,234.50.
            if (!PublicVariable.PubDefaultCurrency.ToString().Equals("VND"))
            {
                PublicVariable.PubStrFormatAmount = "{0:#,##0.00}";
                PublicVariable.PubStrFormatCurrency = "{0:#,##0.00}";
                PublicVariable.PubStrFormatForeignCurrency = "{0:#,##0.00}";
                PublicVariable.PubStrFormatExchangeRate = "{0:#,##0.00}";
            }
            WindowCur.Title = PublicVariable.PubCompanyNameCur;
            // A company without a culture falls back to the current thread's culture name, so
            // ApplyLanguage is not handed an empty default.
            if (String.IsNullOrEmpty(PublicVariable.PubCultureForLanguageDefault))
            {
                PublicVariable.PubCultureForLanguageDefault = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            }
            ApplyLanguage(WindowCur, PublicVariable.PubCultureForLanguageDefault);
            #endregion
        }

        /// <summary>
        /// Loads the language list and the four menu and panel lists on the calling thread; returns
        /// false after logging when any load throws, and LoadCompanyByUserInThreading treats false
        /// as a failed database connection.
        /// </summary>
        private bool bKhoiTaoDuLieuInSql()
        {
            try
            {
                //1.Danh mục hệ thống
                ListLanguage = new ObservableCollection<Language>(LanguageModel.Instance.GetListModel());

                LstAllItemPanel = new ObservableCollection<Menu>(MenuModel.Instance.GetListModel_Panel_AllItem());
                LstGroupPanel = new ObservableCollection<Menu>(MenuModel.Instance.GetListModel_Panel_AllGroup());

                LstAllItemMenu = new ObservableCollection<Menu>(MenuModel.Instance.GetListModel_Menu_AllItem());
                LstGroupMenu = new ObservableCollection<Menu>(MenuModel.Instance.GetListModel_Menu_AllGroup());

                return true;
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
                return false;
            }

        }

        /// <summary>
        /// Runs inside WorkerCreate_DoWork: checks that a user and account are present, prepares
        /// the short display name and loads the user's companies into ListCompany. Exceptions are
        /// only logged, so a failed load leaves ListCompany as it was.
        /// </summary>
        private void KhoiTaoDuLieu_TheoUser()
        {
            try
            {
                StringProcess = BridetraLibrary.GetStringFromCurrentResource("Notify_ProcessingData");
                if (PublicVariable.PubIdUserCurrent <= 0)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Login_Failed"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    Application.Current.Shutdown();
                    return;
                }
                Account accountCur = PublicVariable.PubAccountCurrent;
                if (accountCur == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Login_Failed"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    Application.Current.Shutdown();
                    return;
                }
                Ten_Nguoi_Dung = accountCur.Ten_Hien_Thi.ToString().TrimEnd();
                // Names longer than 20 characters keep only their last 20, prefixed with '...'.
                // Example: a 26-character name becomes '...' plus characters 7 to 26, 23
                // characters in all; TrimEnd then drops trailing spaces.
                if (Ten_Nguoi_Dung.Length > 20)
                {
                    Ten_Nguoi_Dung = "..." + Ten_Nguoi_Dung.Substring(Ten_Nguoi_Dung.Length - 20).TrimEnd();
                }
                ListCompany = new ObservableCollection<Company>(CompanyModel.Instance.GetListModel_ByIdKeyUser());

            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }

        }

        #endregion

        #region CreateInterfaceByCompany 1
        /// <summary>
        /// Builds the side panel, and on the first load also the main menu, for PubCompanyCurrent.
        /// idKeyCompanyLoad &gt; 0 means a company switch, so an existing menu is kept.
        /// </summary>
        private void CreateInterfaceByCompany(int idKeyCompanyLoad = 0)
        {
            try
            {
                // Per-user variables are applied before the expiry checks and the panel build,
                // both of which read PublicVariable values.
                KhoiTaoBienToanCuc_TheoCongTy();
                bool isShowExit = false;
                // Remaining days decide the notice: below 0 the expired notice, 0 to 5 the
                // near-expiry notice, above 5 none. Example: 3 days left calls ThongBaoSapHetHan.
                // The flag returned is checked further down and, when true, skips the verification
                // prompt.
                if (PublicVariable.PubSoNgayConSuDung <= 5 && !isShowExit)
                {
                    if (PublicVariable.PubSoNgayConSuDung < 0)
                    {
                        isShowExit = ZalneViaLib.ThongBaoHetHan(WindowCur);
                    }
                    if (PublicVariable.PubSoNgayConSuDung >= 0 && PublicVariable.PubSoNgayConSuDung <= 5)
                    {
                        isShowExit = ZalneViaLib.ThongBaoSapHetHan(WindowCur);
                    }
                }
                // The panel is rebuilt on every call, while the menu below is built only when the
                // condition holds.
                CreatePanel();
                // The main menu is built once: on the first load, or on the first company loaded
                // by IdKey (a company picked at start-up), while languageMenuItem still sits
                // directly in mnuMain.
                if (idKeyCompanyLoad <= 0 || WindowCur.mnuMain.Items.Contains(WindowCur.languageMenuItem))
                {
                    CreateMenu();
                }
                // Clearing this closes the start-up window in which
                // MainCrmViewModel_SelectedItemEvent rebuilds the interface for the same company.
                isFirstLoadCompany = false;
                //Log công việc time ấn vào click open
                EventLogModel.Instance.InsertData("MainView");
                // Hiding the bar and enabling the account button end the busy state set by
                // LoadedWindowCommand or by a company switch.
                WindowCur.grdProBar.Visibility = Visibility.Collapsed;
                WindowCur.cmdAccount.IsEnabled = true;
                //Nếu là account trial 14 ngày cảnh báo or account đã hết hạn
                if (PublicVariable.PubCompanyCurrent.IsFinished && !isShowExit && !PublicVariable.PubAccountCurrent.IsVerified)
                {
                    // The verification prompt is considered only when the company's IsFinished is
                    // set, no expiry notice returned true and the account is unverified; a missing
                    // postpone flag counts as False.
                    string IsShowLaterVerifyAcc = BridetraLibrary.ReadValueFromXmlFile("IsShowLaterVerifyAcc");
                    if (String.IsNullOrEmpty(IsShowLaterVerifyAcc))
                    {
                        IsShowLaterVerifyAcc = "False";
                    }
                    string DateShowLaterVerifyAcc = BridetraLibrary.ReadValueFromXmlFile("DateShowLaterVerifyAcc");
                    // A missing saved date defaults to four days ago, so with the flag True but no
                    // date the three-day wait has passed. Example: now minus 4 days plus 3 days is
                    // one day ago, earlier than now, so the prompt shows.
                    DateTime dateShowLaterVerifyAcc = BridetraLibrary.GetDatetime_UtcLocal().AddDays(-4);
                    if (!String.IsNullOrEmpty(DateShowLaterVerifyAcc))
                    {
                        // The saved date must match yyyy-MM-dd HH:mm:ss exactly; otherwise
                        // ParseExact throws and the catch below shows the error window.
                        dateShowLaterVerifyAcc = DateTime.ParseExact(DateShowLaterVerifyAcc, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
                    }
                    // The prompt appears when the user never postponed it, or postponed it more
                    // than three days ago; any other flag text shows nothing.
                    if (IsShowLaterVerifyAcc.Equals("False") || (IsShowLaterVerifyAcc.Equals("True") && dateShowLaterVerifyAcc.AddDays(3) < BridetraLibrary.GetDatetime_UtcLocal()))
                    {
                        ZalneViaLib.ThongBaoXacMinhTaiKhoan(WindowCur);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown in a modal window owned by the main window, carrying this
                // class's name and a method label.
                ShowErroWindow msgErrolWindow = new ShowErroWindow(
                   new ErrorStruct(this.sClassName, "CreateInterfaceByCompany()", ex.ToString())) { Owner = WindowCur, ShowInTaskbar = false };
                msgErrolWindow.ShowDialog();
            }
        }
        #endregion

        #region 9.2 check form add mới công ty
        //Check
        private bool _bCheckExitstEmail;
        /// <summary>
        /// Result of the duplicate tax-code check, written by the DoWork below on a pool thread and
        /// read by its completion handler on the UI thread.
        /// </summary>
        private bool _bCheckExitstMst;
        private void Worker_CheckCompany_DoWork(object sender, DoWorkEventArgs e)
        {
            _bCheckExitstMst = CompanyModel.Instance.CheckExistMst(Ma_So_Thue, "");
        }

        /// <summary>
        /// A duplicate tax code stops with a warning; otherwise the save worker starts. Chaining
        /// two workers this way means the save never begins before the check has finished.
        /// </summary>
        private void Worker_CheckCompany_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_bCheckExitstMst)
            {
                MessageBox.Show(string.Format("Mã số thuế này đã tồn tại, xin vui lòng liên hệ nhà cung cấp!"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            SaveCompanyByThread();
        }
        #endregion 2.5 check form add mới công ty

        #region 9.1 mở form thêm mới công ty
        /// <summary>
        /// Sets the email suffix so the form shows it from the start, then opens the add-company
        /// window modally, owned by the main window; the caller resumes only when the form closes.
        /// </summary>
        private void AddCompany()
        {
            ExtensionEmail = string.Format("@{0}", PublicVariable.PubDomainEmailReceivedEmail);
            AddCompanyWindow addCompany = new AddCompanyWindow(WindowCur) { Owner = WindowCur, ShowInTaskbar = false };
            addCompany.ShowDialog();
        }
        #endregion 2.1 open form thêm mới

        #region 9.3 Lưu Công ty
        /// <summary>
        /// Checks in a fixed order and stops at the first failure with one message: currency,
        /// language, email present, email format, tax code. Name and address are not checked here
        /// because AddCompanyCommand's CanExecute already requires them.
        /// </summary>
        private bool CheckSaveCompany()
        {
            //1.Tiền tệ
            if (SelectedTienTe == null)
            {
                MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Empty_MaTienTe"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            //2.Ngôn ngữ
            if (SelectedLanguage == null)
            {
                MessageBox.Show(string.Format("Không được để trống ngôn ngữ mặc định"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (String.IsNullOrEmpty(Email))
            {
                MessageBox.Show(string.Format("Không được để trống Email!"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (!String.IsNullOrEmpty(Email) && !BridetraLibrary.IsValidEmailBridetra(Email))
            {
                MessageBox.Show(string.Format("Email liên lạc không đúng định dạng!"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (String.IsNullOrEmpty(Ma_So_Thue))
            {
                MessageBox.Show(string.Format("Không được để trống mã số thuế!"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the company row with a new GUID Id, reads back its database IdKey through that
        /// Id, links the current account to it with the MeterRole role, adds a product-account row
        /// and makes the new company current. Returns null with an error message when the company
        /// insert or the account link fails.
        /// </summary>
        private Company SaveCompany()
        {
            Company itemSave = new Company() { Id = Guid.NewGuid().ToString(), Ten_Cong_Ty = Ten_Cong_Ty, Dia_Chi = Dia_Chi, Ma_So_Thue = Ma_So_Thue, Dien_Thoai = Dien_Thoai, Email = Email, Website = Website, Ma_Tien_Te = SelectedTienTe.Ma_Tien_Te, Ghi_Chu = Ghi_Chu, CreatedBy = PublicVariable.PubIdUserCurrent, Culture = SelectedLanguage.Culture, ModifiedBy = -1, IsActive = true ,Mac_Address = BridetraLibrary.GetMACAddress() };
            if (CompanyModel.Instance.InsertData(itemSave))
            {
                // The generated GUID is the value used to find the IdKey the database assigned to
                // the new row.
                int idKeyTamNew = CompanyModel.Instance.GetIdKey_ById(itemSave.Id);
                if (!AccountCompanyModel.Instance.InsertData(PublicVariable.PubAccountCurrent.Id, idKeyTamNew, (int)PublicVariable.BridetraEnumRole.MeterRole, 0))
                {
                    MessageBox.Show("Tạo tài khoản không thành công!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
               
                AccountSanPhamModel.Instance.InsertData(PublicVariable.PubAccountCurrent.Id, PublicVariable.PubSanPhamCurrent, 1, 0);
                // Setting both globals here is what lets LoadCompanyByUser continue with the new
                // company once the dialog closes.
                PublicVariable.PubIdCompanyCurrent = idKeyTamNew;
                PublicVariable.PubCompanyCurrent = CompanyModel.Instance.GetListModel_ByIdKey(PublicVariable.PubIdCompanyCurrent);
                return itemSave;
            }
            MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
            return null;
        }


        #region Save bằng Thread
        /// <summary>
        /// Result passed from Worker_SaveCompany_DoWork to its completion handler; non-null means
        /// the company was saved.
        /// </summary>
        private Company itemSave;
        /// <summary>
        /// Shows the progress bar and disables buttons and inputs, then saves on a worker so the
        /// dialog stays responsive; the completion handler re-enables them whether or not the save
        /// worked.
        /// </summary>
        private void SaveCompanyByThread()
        {
            WindowAddCompanyCur.grdProBar.Visibility = Visibility.Visible;
            WindowAddCompanyCur.grdActionButton.IsEnabled = false;
            WindowAddCompanyCur.grdMainControls.IsEnabled = false;
            Worker = new BackgroundWorker();
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            Worker.DoWork += Worker_SaveCompany_DoWork;
            Worker.RunWorkerCompleted += Worker_SaveCompany_RunWorkerCompleted;
            Worker.RunWorkerAsync();
        }

        #region 9.7 Kiểm tra dữ liệu có hợp lệ không?
        /// <summary>
        /// Serves as AddCompanyCommand's CanExecute, so the save button is enabled only while both
        /// name and address are non-empty.
        /// </summary>
        private bool CheckValidateDataSaveCompany()
        {
            if (string.IsNullOrEmpty(Ten_Cong_Ty) || string.IsNullOrEmpty(Dia_Chi))
            {
                return false;
            }
            return true;
        }
        #endregion
        private void Worker_SaveCompany_DoWork(object sender, DoWorkEventArgs e)
        {
            itemSave = SaveCompany();
        }

        private void Worker_SaveCompany_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WindowAddCompanyCur.grdProBar.Visibility = Visibility.Collapsed;
            WindowAddCompanyCur.grdActionButton.IsEnabled = true;
            WindowAddCompanyCur.grdMainControls.IsEnabled = true;
            if (itemSave != null)
            {
                // Closing the add-company window on success returns control to the ShowDialog call
                // in AddCompany; on failure the form stays open for another try.
                WindowAddCompanyCur.Close();
            }
        }
        #endregion
        #endregion
        #endregion

        #region 10. Tạo Menu
        /// <summary>
        /// Builds the top menu from LstGroupMenu: one MenuItem per group row, with child items from
        /// LstAllItemMenu whose Id_Parent_Menu equals the group Id and IsMenu is set.
        /// </summary>
        private void CreateMenu()
        {
            MenuItem itemLanguarge = WindowCur.languageMenuItem;
            MenuItem itemExitProgram = WindowCur.exitMenuItem;
            // The language and exit items leave mnuMain first because a WPF item can belong to
            // only one items control at a time; they are re-added under the group with IdKey 7.
            // CreateInterfaceByCompany treats languageMenuItem no longer being in mnuMain as a
            // built menu.
            WindowCur.mnuMain.Items.Remove(WindowCur.languageMenuItem);
            WindowCur.mnuMain.Items.Remove(WindowCur.exitMenuItem);
            foreach (Menu itemGroupMenu in LstGroupMenu)
            {
                MenuItem mnu = new MenuItem();
                // Titles starting with DR_ are resource keys, bound with SetResourceReference so
                // the header follows later language switches; other titles show literally.
                // Title_Short must be at least three characters or Substring throws.
                if (itemGroupMenu.Title_Short.Substring(0, 3).Equals("DR_"))
                {
                    mnu.SetResourceReference(HeaderedItemsControl.HeaderProperty, itemGroupMenu.Title_Short);
                }
                else
                {
                    mnu.Header = itemGroupMenu.Title_Short;
                }
                mnu.Padding = new Thickness(5);
                mnu.Height = 30;

                #region Tạo Item
                List<Menu> itemInGroup = new List<Menu>(from n in LstAllItemMenu
                                                        where n.Id_Parent_Menu == itemGroupMenu.Id && n.IsMenu == true
                                                        select n);

                // A row whose title equals PubSeparatorReportName becomes a separator instead of a
                // clickable item, so separators are placed by list order.
                foreach (Menu itemMenu in itemInGroup)
                {
                    //1. Add separate
                    if (itemMenu.Title_Short.Equals(PublicVariable.PubSeparatorReportName))
                    {
                        mnu.Items.Add(new Separator());
                    }
                    else
                    {
                        //2.Add các item menu
                        MenuItem itemChild = new MenuItem();
                        //a. events
                        Binding buttonBinding = new Binding();
                        // The binding path is the row's Key_Command text, looked up as a command
                        // property through the DataContext; an unknown name leaves the item
                        // without a command, as WPF reports binding failures without throwing.
                        buttonBinding.Path = new PropertyPath(itemMenu.Key_Command);
                        // The item passes itself, and its Tag holds the Menu row, so TagToMenuItem
                        // can recover the row inside the command handler.
                        itemChild.CommandParameter = itemChild;
                        itemChild.SetBinding(MenuItem.CommandProperty, buttonBinding);
                        //b. content name
                        if (itemMenu.Title_Short.Substring(0, 3).Equals("DR_"))
                        {
                            itemChild.SetResourceReference(HeaderedItemsControl.HeaderProperty, itemMenu.Title_Short);
                        }
                        else
                        {
                            itemChild.Header = itemMenu.Title_Short;
                        }
                        //c. tag
                        itemChild.Tag = itemMenu;
                        mnu.Items.Add(itemChild);
                    }
                }
                #endregion Item
                #region language
                // The group whose IdKey is 7 gets the language and exit items after its own
                // children; if no group has that key, both stay out of the menu.
                if (itemGroupMenu.IdKey == 7)
                {
                    mnu.Items.Add(itemLanguarge);
                    mnu.Items.Add(itemExitProgram);
                }
                #endregion language


                WindowCur.mnuMain.Items.Add(mnu);
            }
        }
        #endregion

        #region 11. Tạo Panel
        /// <summary>
        /// Rebuilds the side panel from LstGroupPanel. A group without Key_Command becomes an
        /// Expander listing its child rows; a group with Key_Command becomes a single button.
        /// Groups that CheckLimitedFunction flags get the disabled colour and a ' (*)' header mark.
        /// </summary>
        private void CreatePanel()
        {
            WindowCur.stpTreeMain.Children.Clear();
            foreach (Menu itemGroupPanel in LstGroupPanel)
            {
                // Colour strings are parsed by ColorConverter, so the PublicVariable colour values
                // must be valid WPF colour text or the parse throws.
                System.Windows.Media.Color colorCurrent = (System.Windows.Media.Color)ColorConverter.ConvertFromString(PublicVariable.PubColorPanelGroupEnable);
                if (ZalneViaLib.CheckLimitedFunction(itemGroupPanel))
                {
                    colorCurrent = (System.Windows.Media.Color)ColorConverter.ConvertFromString(PublicVariable.PubColorPanelDisable);
                }
                if (String.IsNullOrEmpty(itemGroupPanel.Key_Command))
                {
                    Expander grp = new Expander();
                    if (itemGroupPanel.Title_Short.Substring(0, 3).Equals("DR_"))
                    {
                        grp.SetResourceReference(HeaderedContentControl.HeaderProperty, itemGroupPanel.Title_Short);
                    }
                    else
                    {
                        grp.Header = itemGroupPanel.Title_Short;
                    }
                    grp.HorizontalAlignment = HorizontalAlignment.Stretch;
                    // The row's IsOpen decides whether the group starts expanded.
                    grp.IsExpanded = itemGroupPanel.IsOpen;
                    grp.Margin = new Thickness(-5, -5, 0, -5);
                    grp.Background = new SolidColorBrush(Colors.Transparent);
                    if (ZalneViaLib.CheckLimitedFunction(itemGroupPanel))
                    {
                        grp.Header += " (*)";
                    }
                    grp.Foreground = new SolidColorBrush(colorCurrent);
                    #region Content items
                    StackPanel stp = new StackPanel();
                    stp.Orientation = Orientation.Vertical;
                    stp.Margin = new Thickness(20, 0, 14, 16);
                    // Children are rows whose Id_Parent_Panel equals the group Id and whose
                    // IsPanel is set, in list order.
                    List<Menu> ListItemChild = new List<Menu>(from n in LstAllItemPanel
                                                              where n.Id_Parent_Panel == itemGroupPanel.Id && n.IsPanel
                                                              select n);
                    foreach (var itemMenu in ListItemChild)
                    {
                        stp.Children.Add(getButtonPanel(itemMenu, colorCurrent));
                    }
                    grp.Content = stp;
                    #endregion Content items
                    WindowCur.stpTreeMain.Children.Add(grp);
                }
                else
                {
                    StackPanel stp = new StackPanel();
                    stp.Orientation = Orientation.Vertical;
                    stp.Margin = new Thickness(13, 0, 14, 5);
                    stp.Children.Add(getButtonPanel(itemGroupPanel, colorCurrent));
                    WindowCur.stpTreeMain.Children.Add(stp);
                }
            }
        }

        /// <summary>
        /// Makes one panel button for a menu row: command bound by Key_Command, the button itself
        /// as parameter, the row in Tag for TagToMenuItem, an icon and the title.
        /// </summary>
        private Button getButtonPanel(Menu itemPanel, System.Windows.Media.Color color)
        {
            #region 1.Create button
            Button btn = new Button
            {
                Height = 28,
                BorderThickness = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 3, 0, 3),
                Tag = itemPanel //Để vào sự kiện sender nhanh hơn
            };
            // b. Style nút
            Style styleMainMenuButton = new ResourceDictionary() { Source = new Uri("pack://application:,,,/Bridetra.ZalneVia;component/ResourceXAML/ResourceWithValidate.xaml") }["firstStyleButton"] as Style;
            // The style dictionary is loaded again for each button; if the firstStyleButton key is
            // absent the cast gives null and the button keeps the default look.
            btn.Style = styleMainMenuButton;
            //c. Event
            Binding buttonBinding = new Binding();
            buttonBinding.Path = new PropertyPath(itemPanel.Key_Command);
            btn.CommandParameter = btn;
            btn.SetBinding(System.Windows.Controls.Button.CommandProperty, buttonBinding);
            #endregion 1.Create button
            #region 2. create Content button
            //Nội dung:dynamic tùy
            Grid grd = new Grid();
            // 2.Row Content: dynamic
            ColumnDefinition colDefine = new ColumnDefinition();
            colDefine.Width = new GridLength(0, GridUnitType.Auto);
            grd.ColumnDefinitions.Add(colDefine);
            grd.HorizontalAlignment = HorizontalAlignment.Stretch;
            Image img = new Image();
            // Icon choice: IsItemReport wins over IsItem, and a row with neither gets the function
            // icon.
            if (itemPanel.IsItemReport)
            {
                BitmapImage bitmap = new BitmapImage(new Uri("pack://application:,,,/Bridetra.ZalneVia;component/Pictures/item_report.png"));
                img = new Image() { Source = bitmap };
            }
            else if (itemPanel.IsItem)
            {
                BitmapImage bitmap = new BitmapImage(new Uri("pack://application:,,,/Bridetra.ZalneVia;component/Pictures/item_list.png"));
                img = new Image() { Source = bitmap };
            }
            else
            {
                BitmapImage bitmap = new BitmapImage(new Uri("pack://application:,,,/Bridetra.ZalneVia;component/Pictures/item_function.png"));
                img = new Image() { Source = bitmap };
            }
            img.Height = 20;
            img.Width = 20;
            img.Margin = new Thickness(7, 0, 3, 3);
            Grid.SetColumn(img, 0);
            grd.Children.Add(img);

            // 2.Row Content: dynamic
            grd.ColumnDefinitions.Add(new ColumnDefinition());
            // The second column is star-sized, so the title takes the width left after the 20-unit
            // icon and its margins.
            var txtBlock = new TextBlock();
            if (itemPanel.Title_Short.Substring(0, 3).Equals("DR_"))
            {
                txtBlock.SetResourceReference(TextBlock.TextProperty, itemPanel.Title_Short);
            }
            else
            {
                txtBlock.Text = itemPanel.Title_Short;
            }
            txtBlock.Margin = new Thickness(0, 3, 7, 3);
            // The colour passed in is replaced here, so item text colour depends only on the
            // checks below and not on the group's limited state.
            color = (System.Windows.Media.Color)ColorConverter.ConvertFromString(PublicVariable.PubColorPanelItemEnable);
            // Under the Starter version, rows not marked IsStarter are greyed and marked ' (*)';
            // DisabledPrograms together with IsDisabled greys a row too, without the mark.
            if (PublicVariable.PubVersionCurrent == PublicVariable.BridetraEnumVersion.Starter)
            {
                if (!itemPanel.IsStarter)
                {
                    color = (System.Windows.Media.Color)ColorConverter.ConvertFromString(PublicVariable.PubColorPanelDisable);
                    txtBlock.Text += " (*)";
                }
            }
            if (BridetraLibrary.DisabledPrograms() && itemPanel.IsDisabled)
            {
                color = (System.Windows.Media.Color)ColorConverter.ConvertFromString(PublicVariable.PubColorPanelDisable);
            }
            txtBlock.Foreground = new SolidColorBrush(color);
            Grid.SetColumn(txtBlock, 1);
            grd.Children.Add(txtBlock);
            #endregion 2. Chỗ này
            //4.Visible button
            btn.Content = grd;
            return btn;
        }
        #endregion 3. Create Panel

        
        #region Load Company by User Thread

        /// <summary>
        /// Runs the slow part of start-up on a background thread: reads the product account, builds
        /// the SQL connection string, sets expiry and licence state, loads the menu lists and, for
        /// a newly created company, seeds default lists. It then marshals to the UI thread to
        /// select the language and either open the company picker or build the interface.
        /// </summary>
        private void LoadCompanyByUserInThreading(int idKeyCompanyLoad = 0)
        {
            bool resultCon = false;
            Thread thread = new Thread(() =>
            {

                #region 1.0 Get thông tin id account sản phẩm

                // A sub-account with Id_Admin reads the admin's product record; Id_Account is then
                // set back to the logged-in account's own Id.
                string idAccountFinal = PublicVariable.PubAccountCurrent.Id;
                if (!string.IsNullOrEmpty(PublicVariable.PubAccountCurrent.Id_Admin))
                {
                    idAccountFinal = PublicVariable.PubAccountCurrent.Id_Admin;
                }

                var tempLst = new ObservableCollection<AccountSanPham>(AccountSanPhamModel.Instance.GetListModel(idAccountFinal, PublicVariable.PubSanPhamCurrent.Id)).ToList();
                // Only the first product-account row returned is used.
                AccountSanPhamCur = new List<AccountSanPham>(tempLst).FirstOrDefault();
                AccountSanPhamCur.Id_Account = PublicVariable.PubAccountCurrent.Id;

                string ServerName = AccountSanPhamCur.ServerName;
                string DbName = AccountSanPhamCur.DbName;
                string User = AccountSanPhamCur.User;
                string Password = AccountSanPhamCur.Password;
                string InSecurity = AccountSanPhamCur.InSecurity;
                // Later database calls use PubConnectionSTRSql, assembled by string.Format from
                // the row's server, database, user, password and integrated-security values.
                PublicVariable.PubConnectionSTRSql = string.Format("Data Source={0}; Initial Catalog={1}; user id={2}; password={3}; Integrated Security={4}", ServerName, DbName, User, Password, InSecurity);
                
                #endregion 1.0 Get thông tin id account sản phẩm

                BridetraLibrary.CreateLogFile(string.Format("{0} - {1} - {2}", AccountSanPhamCur.So_Ngay_Hhan,AccountSanPhamCur.So_Ngay_Sdung, AccountSanPhamCur.EndDate));
                //Load full thông tin ngày hết hạn account
                PublicVariable.PubAccountCurrent.So_Ngay_Hhan = AccountSanPhamCur.So_Ngay_Hhan;
                PublicVariable.PubAccountCurrent.So_Ngay_Sdung = AccountSanPhamCur.So_Ngay_Sdung;
                PublicVariable.PubAccountCurrent.Ngay_Het_Han = AccountSanPhamCur.EndDate;
                // So_Ngay_Hhan doubles as the remaining-day count that CreateInterfaceByCompany
                // checks against 0 and 5.
                PublicVariable.PubSoNgayConSuDung = PublicVariable.PubAccountCurrent.So_Ngay_Hhan;
                Str_Ngay_Het_Han = BridetraLibrary.DateTimeToString(PublicVariable.PubAccountCurrent.Ngay_Het_Han, true);
                // Licence level: IsProMax gives Diamond shown as 'Pro Max'; otherwise Standar,
                // dropped to Starter when So_Ngay_Hhan is 0 or less. Example: a non-ProMax account
                // with -2 days gets Starter, which getButtonPanel uses to grey rows not marked
                // IsStarter.
                PublicVariable.PubVersionCurrent = PublicVariable.BridetraEnumVersion.Diamond;
                Str_License = "Pro Max";
                if (!PublicVariable.PubAccountCurrent.IsProMax)
                {
                    PublicVariable.PubVersionCurrent = PublicVariable.BridetraEnumVersion.Standar;
                    Str_License = PublicVariable.BridetraEnumVersion.Standar.ToString();
                    if (PublicVariable.PubAccountCurrent.So_Ngay_Hhan <= 0)
                    {
                        PublicVariable.PubVersionCurrent = PublicVariable.BridetraEnumVersion.Starter;
                        Str_License = PublicVariable.BridetraEnumVersion.Starter.ToString();
                    }
                }
                VisibledNgayHetHan = Visibility.Visible;
                if (!PublicVariable.PubAccountCurrent.IsVerified)
                {
                    VisibledNgayHetHan = Visibility.Collapsed;
                }
                resultCon = bKhoiTaoDuLieuInSql();
                // bCreateNewCompany was set in LoadCompanyByUser when the user had no company;
                // after a successful list load the company list is re-read so the new company
                // appears in ListCompany.
                if (resultCon && bCreateNewCompany)
                {
                    ListCompany = new ObservableCollection<Company>(CompanyModel.Instance.GetListModel_ByIdKeyUser());

                    MainCrmModel.Instance.GetDataListDefault(PublicVariable.PubCompanyCurrent.IdKey, PublicVariable.PubAccountCurrent.IdKey, PublicVariable.PubCompanyCurrent);

                }
                // Everything after this runs on the UI thread and must stay there: it shows
                // dialogs and builds controls.
                WindowCur.Dispatcher.Invoke((ThreadStart)(() =>
            {
                if (!resultCon)
                {
                    MessageBox.Show("Không kết nối được cơ sở dữ liệu, vui lòng liên hệ nhà cung cấp?",
                        BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    int temp = 0;
                    // Selecting the matching row applies its language at once through the
                    // SelectedLanguageMain setter; if several rows share the culture, each match
                    // applies in turn and the last stays selected.
                    foreach (Language item in ListLanguage)
                    {
                        if (item.Culture.Equals(PublicVariable.PubCultureForLanguageDefault))
                        {
                            SelectedLanguageMain = item;
                        }
                        temp++;
                    }
                    //1.Hiển thị chọn công ty, nếu đầu tiên tạo xong và lưu xong
                    if (isShowSelectCompany)
                    {
                        BridetraLibrary.CreateLogFile("Main: toi day");
                        isShowSelectCompany = false;
                        // The picker opens modally with the ChangeCompany list type, and its
                        // SelectedItemEvent is routed to MainCrmViewModel_SelectedItemEvent, which
                        // builds the interface for whichever company is chosen.
                        BrowserListWindow windowSelectCompany = new BrowserListWindow(PublicVariable.BridetraEnumListName.danhSachCongTy, PublicVariable.BridetraEnumBrowserListType.ChangeCompany, false);
                        QuanLyCongTyViewModel selectCompanyVM = windowSelectCompany.Viewmodel as QuanLyCongTyViewModel;
                        // Đăng ký sự kiện từ ViewModel
                        selectCompanyVM.SelectedItemEvent += MainCrmViewModel_SelectedItemEvent;
                        windowSelectCompany.Owner = WindowCur;
                        windowSelectCompany.ShowDialog();
                    }
                    //2.Show full form
                    else
                    {
                        // idKeyCompanyLoad is 0 on start-up and the chosen IdKey on a switch,
                        // which decides whether the main menu is built again.
                        CreateInterfaceByCompany(idKeyCompanyLoad);
                    }
                }
            }));
            });
            thread.IsBackground = true;
            thread.Start();
            // Runs right after the thread starts, not when its work finishes.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        #endregion

        #region WorkerCreate_DoWork luồng load company
        /// <summary>
        /// Start-up and company-switch loader; its argument is a company IdKey, or 0 to let
        /// LoadCompanyByUser choose.
        /// </summary>
        private BackgroundWorker WorkerCreate;
        private void WorkerCreate_DoWork(object sender, DoWorkEventArgs e)
        {
            KhoiTaoBienToanCuc_TheoChuongTrinh();
            KhoiTaoDuLieu_TheoUser();
            // The argument is passed through unchanged so the completion handler, on the UI
            // thread, knows which company to load.
            e.Result = e.Argument;
        }
        /// <summary>
        /// Set when the user had to create a first company; tells LoadCompanyByUserInThreading to
        /// reload companies and seed default lists.
        /// </summary>
        private bool bCreateNewCompany = false;
        private void WorkerCreate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The two calls stay in this order: LoadCompanyByUser sets the current company and
            // culture that the thread started next reads.
            int idKeyCompanyLoad = (int)e.Result;
            LoadCompanyByUser(idKeyCompanyLoad);
            LoadCompanyByUserInThreading(idKeyCompanyLoad);
        }
        #endregion
        #region 3.1 Xây dựng xử lý

        /// <summary>
        /// Wires every command; no data loads until the main window raises LoadedWindowCommand.
        /// </summary>
        public MainCrmViewModel()
        {

            System.Windows.Application.Current.Deactivated += (s, e) => { IsAppActive = false; };
            #region 02. Xử lý mở form, Activated
            this.LoadedWindowCommand = new RelayCommand<System.Windows.Window>((p) => { return true; }, (p) =>
            {
                WindowCur = p as MainCrmWindow;
                //Set biến đếm thời gian sử dụng chương trình
                DispatcherTimer dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                // The one-second timer ticks on the UI thread and feeds dispatcherTimer_Tick's
                // counters.
                dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
                dispatcherTimer.Start();
                // isFirstLoadCompany stays true, the progress bar visible and the account button
                // disabled until CreateInterfaceByCompany finishes.
                isFirstLoadCompany = true;
                WindowCur.grdProBar.Visibility = Visibility.Visible;
                WindowCur.cmdAccount.IsEnabled = false;
                System.Windows.Forms.Application.UseWaitCursor = true;
                WorkerCreate = new BackgroundWorker();
                WorkerCreate.WorkerReportsProgress = true;
                WorkerCreate.WorkerSupportsCancellation = true;
                WorkerCreate.DoWork += WorkerCreate_DoWork;
                WorkerCreate.RunWorkerCompleted += WorkerCreate_RunWorkerCompleted;
                // Argument 0 means no company chosen yet, so LoadCompanyByUser picks one from the
                // user's list.
                WorkerCreate.RunWorkerAsync(0);

            });
            //Block sự kiện đóng cửa sổ chính !=null
            this.ClosingWindowCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                
                #region Tắt form giao diện
                // LogoutCommand sets isShutdown false before closing; that branch only resets it,
                // so logging out skips CloseWindowProject.
                if (isShutdown)
                {
                    CloseWindowProject();
                }
                else //Show form login
                {
                    isShutdown = true;
                }

                #endregion Tắt form giao diện
            });
            #endregion 02. Xử lý mở form

            #region 3.2.3.1 Sử lý đổi language theo culture
            this.MenuItemLanguageCommand = new RelayCommand<MenuItem>((p) => { return true; }, (p) =>
            {
                // Each language entry's Tag holds the culture name handed to ApplyLanguage for
                // every matching window.
                MenuItem cmi = p as MenuItem;
                foreach (Window window in Application.Current.Windows)
                {
                    // Matches windows whose type text contains the first segment of this
                    // namespace, so windows from the sibling Bridetra assemblies also switch
                    // language.
                    if ((window as Window).ToString().Contains(GetType().Namespace.Substring(0, GetType().Namespace.IndexOf("."))))
                    {
                        Window findedWindow = window as Window;
                        ApplyLanguage(findedWindow, cmi.Tag.ToString());
                    }
                }
            });
            #endregion 2.3.1 Sử lý đổi language theo culture

            #region 7.9 Add công ty

            this.LoadedAddCompanyWindowCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // Stores the add-company window, fills its combo boxes, presets the currency text
                // by culture and the language from PubCultureDefault, then moves focus to the
                // company name.
                WindowAddCompanyCur = p as AddCompanyWindow;
                ShowDataComboBox();
                WindowAddCompanyCur.cbTien_Te.Text = BridetraLibrary.SetCurrencyByCulture();
                SelectedLanguage = LanguageModel.Instance.GetListModel_ByCulture(PublicVariable.PubCultureDefault);
                WindowAddCompanyCur.cbLanguage.Text = SelectedLanguage.DisplayName;
                System.Action delayFocus = () => WindowAddCompanyCur.txtTen_Cong_Ty.Focus();
                // Focus is deferred to ApplicationIdle priority so it runs after the window has
                // finished loading and layout.
                WindowAddCompanyCur.Dispatcher.BeginInvoke(delayFocus, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            });
            this.CloseAddCompanyWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {

                // Answering Yes ends the whole application rather than returning to the main
                // window; No leaves the form open.
                if (MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("Fn_Ask_Exits"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Application.Current.Shutdown();
                }
            });
            // Validation runs in two steps: CanExecute needs name and address, then Execute runs
            // CheckSaveCompany and, if it passes, the duplicate tax-code worker whose completion
            // starts the save.
            this.AddCompanyCommand = new RelayCommand<object>((p) => { return CheckValidateDataSaveCompany(); }, (p) =>
            {
                //Validate
                if (CheckSaveCompany())
                {
                    Worker = new BackgroundWorker();
                    Worker.WorkerReportsProgress = true;
                    Worker.WorkerSupportsCancellation = true;
                    Worker.DoWork += Worker_CheckCompany_DoWork;
                    Worker.RunWorkerCompleted += Worker_CheckCompany_RunWorkerCompleted;
                    Worker.RunWorkerAsync();
                }
            });
            #endregion 2.7.9. Add công ty


            /***********LOGOUT************/
            this.LogoutCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                //1.Đóng form logout
                foreach (Window window in Application.Current.Windows)
                {
                    // Closes every window except login and main, shows the login window again,
                    // then closes the main window with isShutdown false so its closing handler
                    // leaves the application running.
                    string sWindowName = (window as Window).Name.ToString();
                    if (!sWindowName.Equals("loginWindow") && !sWindowName.Equals("mainCrmWindow"))
                    {
                        (window as Window).Close();
                    }
                }
                foreach (Window window in Application.Current.Windows)
                {
                    if ((window as Window).Name.ToString().Equals("loginWindow"))
                    {
                        (window as Window).Show();
                    }
                }
                isShutdown = false;
                WindowCur.Close(); ;
                    
            });
            /***********UpgradeCommand************/
            this.UpgradeCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // UseShellExecute true lets the operating system open the configured link with its
                // default handler.
                Process.Start(new System.Diagnostics.ProcessStartInfo(PublicVariable.PubConstLinkUpgrade) { UseShellExecute = true });
            });

            


            // Account, password and verification dialogs are modal and owned by the main window;
            // the earnings window below is modeless and shown only when CheckShowSingleListWindow
            // returns false.
            this.AccountDetailCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                EditAccountWindow eaw = new EditAccountWindow(PublicVariable.PubAccountCurrent)
                {
                    Owner = WindowCur,
                    ShowInTaskbar = false
                };
                eaw.ShowDialog();
            });
            this.EarningDetailCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                PartnerWindow pw = new PartnerWindow();
                if (!ZalneViaLib.CheckShowSingleListWindow(pw))
                {
                    pw.Show();
                }
            });
            this.ChangePasswordCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                DoiMatKhauWindow dmkw = new DoiMatKhauWindow(PublicVariable.PubAccountCurrent)
                {
                    Owner = WindowCur,
                    ShowInTaskbar = false
                };
                dmkw.ShowDialog();
            });
            #region [--XÁC THỰC--]
            this.VerifyAccountCommand = new RelayCommand<object>((p) =>
            {
                // Sub-accounts, those with a non-empty Id_Admin, cannot verify; CanExecute
                // returning false disables the popup's verify button.
                if (!String.IsNullOrEmpty(PublicVariable.PubAccountCurrent.Id_Admin))
                {
                    return false;
                }
                return true;
            }, (p) =>
            {

                VerifiedAccountWindow vw = new VerifiedAccountWindow(PublicVariable.PubAccountCurrent)
                {
                    Owner = WindowCur,
                    ShowInTaskbar = false
                };
                vw.ShowDialog();
            });
            #endregion [--XÁC THỰC--]

            this.RefreshDashboardCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                MessageBox.Show("RefreshDashboardCommand");
            });
            this.TourCtViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                MessageBox.Show("dang xay dung");
               
            });
            this.TourViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // Each list command checks the clicked row, recovered by TagToMenuItem, with
                // CheckDisabledFunction and opens its window only when that returns false.
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    TourWindow tourWindow = new TourWindow();
                    tourWindow.Show();
                }

            });
            this.KhachHangViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    KhachHangWindow khachHangWindow = new KhachHangWindow();
                    khachHangWindow.Show();
                }

            });
            this.EventLogViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    EventLogWindow eventLogWindow = new EventLogWindow();
                    eventLogWindow.Show();
                }

            });
            this.BaoCaoViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    // Group 1 (Ght_ReportGroup.Stt_Nhom) holds the catalogue reports of the lists.
                    Bridetra.Report.ListReportWindow listReportWindow = new Bridetra.Report.ListReportWindow(1);
                    listReportWindow.Show();
                }

            });
            #region Tiền tệ
            this.TienTeViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    BrowserListWindow tienTeWindow = new BrowserListWindow(PublicVariable.BridetraEnumListName.bienDong, PublicVariable.BridetraEnumBrowserListType.General);
                    // List windows are shown only when CheckShowSingleListWindow returns false;
                    // this one and the user list turn IsMergerCode off first, while the others
                    // keep their default.
                    if (!ZalneViaLib.CheckShowSingleListWindow(tienTeWindow))
                    {
                        tienTeWindow.IsMergerCode = false;
                        tienTeWindow.Show();
                    }
                }
            });
            #endregion Tiền tệ
            this.NguonKhachViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    BrowserListWindow qlnkw = new BrowserListWindow(PublicVariable.BridetraEnumListName.nguonKhach, PublicVariable.BridetraEnumBrowserListType.General);
                    if (!ZalneViaLib.CheckShowSingleListWindow(qlnkw))
                    {
                        qlnkw.Show();
                    }
                }
            });
            this.DauViecViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    BrowserListWindow dauViecWindow = new BrowserListWindow(PublicVariable.BridetraEnumListName.dauViec, PublicVariable.BridetraEnumBrowserListType.General);
                    if (!ZalneViaLib.CheckShowSingleListWindow(dauViecWindow))
                    {
                        dauViecWindow.Show();
                    }
                }
            });
            this.ThietLapHeThongViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    SystemSettingWindow systemSettingWindow = new SystemSettingWindow();
                    systemSettingWindow.Show();
                }
            });
            /***********QuanLyNguoiDungViewCommand************/
            this.QuanLyNguoiDungViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    BrowserListWindow qlnd = new BrowserListWindow(PublicVariable.BridetraEnumListName.quanLyNguoiDung, PublicVariable.BridetraEnumBrowserListType.General);
                    if (!ZalneViaLib.CheckShowSingleListWindow(qlnd))
                    {
                        qlnd.IsMergerCode = false;
                        qlnd.Show();
                    }
                }
            });
            #region Bộ phận
            this.BoPhanViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    BrowserListWindow bvw = new BrowserListWindow(PublicVariable.BridetraEnumListName.boPhan, PublicVariable.BridetraEnumBrowserListType.General, true);
                    if (!ZalneViaLib.CheckShowSingleListWindow(bvw))
                    {
                        bvw.Show();
                    }
                }
            });
            #endregion Chức vụ
            #region Chức vụ
            this.ChucVuViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    BrowserListWindow bvw = new BrowserListWindow(PublicVariable.BridetraEnumListName.chucVu, PublicVariable.BridetraEnumBrowserListType.General, true);
                    if (!ZalneViaLib.CheckShowSingleListWindow(bvw))
                    {
                        bvw.Show();
                    }
                }
            });
            #endregion Chức vụ
            #region Tuyến đường
            this.TuyenDuongViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    BrowserListWindow bvw = new BrowserListWindow(PublicVariable.BridetraEnumListName.tuyenDuong, PublicVariable.BridetraEnumBrowserListType.General, true);
                    if (!ZalneViaLib.CheckShowSingleListWindow(bvw))
                    {
                        bvw.Show();
                    }
                }
            });
            #endregion Chức vụ

            #region Đầu xe
            this.DauXeViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    BrowserListWindow dxvw = new BrowserListWindow(PublicVariable.BridetraEnumListName.dauXe, PublicVariable.BridetraEnumBrowserListType.General, true);
                    if (!ZalneViaLib.CheckShowSingleListWindow(dxvw))
                    {
                        dxvw.Show();
                    }
                }
            });
            #endregion Đầu xe
            this.NhanVienViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    BrowserListWindow nvw = new BrowserListWindow(PublicVariable.BridetraEnumListName.nhanVien, PublicVariable.BridetraEnumBrowserListType.General, true);
                    if (!ZalneViaLib.CheckShowSingleListWindow(nvw))
                    {
                        nvw.Show();
                    }
                }
            });
            #region Khách hàng
            this.DoiTacViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    BrowserListWindow dvw = new BrowserListWindow(PublicVariable.BridetraEnumListName.khachHang, PublicVariable.BridetraEnumBrowserListType.General, true);
                    if (!ZalneViaLib.CheckShowSingleListWindow(dvw))
                    {
                        dvw.Show();
                    }
                }
            });
            #endregion Khách hàng
            #region Đối tượng
            this.DoiTuongViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    BrowserListWindow dvw = new BrowserListWindow(PublicVariable.BridetraEnumListName.doiTuong, PublicVariable.BridetraEnumBrowserListType.General, true);
                    if (!ZalneViaLib.CheckShowSingleListWindow(dvw))
                    {
                        dvw.Show();
                    }
                }
            });
            #endregion Đối tượng

            this.DanhSachCongTyViewCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (!ZalneViaLib.CheckDisabledFunction(WindowCur, TagToMenuItem(p)))
                {
                    // Unlike the start-up picker, this opens the company list modelessly with the
                    // General list type; SelectedItemEvent is subscribed before the single-window
                    // check, so the handler is attached even when the window is not shown.
                    BrowserListWindow windowSelectCompany = new BrowserListWindow(PublicVariable.BridetraEnumListName.danhSachCongTy, PublicVariable.BridetraEnumBrowserListType.General, false);
                    QuanLyCongTyViewModel selectCompanyVM = windowSelectCompany.Viewmodel as QuanLyCongTyViewModel;
                    // Đăng ký sự kiện từ ViewModel
                    selectCompanyVM.SelectedItemEvent += MainCrmViewModel_SelectedItemEvent;
                    if (!ZalneViaLib.CheckShowSingleListWindow(windowSelectCompany))
                    {
                        windowSelectCompany.Show();
                    }
                }
            });


            /***********NguoiDungHienThoiCommand************/
            this.NguoiDungHienThoiCommand = new RelayCommand<object>((p) =>
            {
                return true;
            }, (p) =>
            {
                // Builds and opens the account popup with the current account's figures.
                SetProUserCurrent();
            });
            /***********ZaloConnectCommand************/
            this.ZaloConnectCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                Process.Start(new System.Diagnostics.ProcessStartInfo(PublicVariable.PubConstLinkZalo) { UseShellExecute = true });
            });
            /***********HoTroSuDungCommand************/
            this.HoTroSuDungCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                Process.Start(new System.Diagnostics.ProcessStartInfo(PublicVariable.PubConstLinkSupport) { UseShellExecute = true });
            });
            /***********HuongDanSuDungCommand************/
            this.HuongDanSuDungCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.youtube.com/watch?v=VIDEO_ID&list=PLAYLIST_ID&index=3") { UseShellExecute = true });
            });
        }
        #endregion

    }
}
