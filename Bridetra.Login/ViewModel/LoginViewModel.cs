using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace Bridetra.Login.ViewModel
{
    /// <summary>
    /// View model of the log-in window. CreateAccountWindow and ForgotPasswordWindow take this same
    /// instance as their DataContext, so the log-in name typed or created in one window shows in
    /// the others. A successful log-in sets the signed-in state of PublicVariable and opens the
    /// product choice; the chosen product is handed on through AccessProductEvent.
    /// </summary>
    public class LoginViewModel : BaseViewModel.BaseViewModel
    {
        #region -- Declare variable --
        private LoginWindow _WindowCur;
        private CreateAccountWindow _WindowCreateAccountCur;
        private ForgotPasswordWindow _WindowForgotPasswordCur;

        private string _Ten_Dang_Nhap;
        private bool _Save_Password;
        private string _StringProcess;

        private string _Ten_Hien_Thi;
        private string _Dien_Thoai;
        private string _Email;
        private string _Dia_Chi;
        private string _Id_Partner;

        private string _Email_Reset;
        private string _Ma_So_Xac_Thuc;
        private string _NoteEmail;

        /// <summary>
        /// The account whose e-mail received the reset code. It is set when the code is sent, so
        /// the new password goes to the account that owns the address.
        /// </summary>
        private Account _AccountReset;

        /// <summary>
        /// The code last mailed for a password reset. It is empty when no code is live, so a typed
        /// code can only match while the countdown runs.
        /// </summary>
        private string sMaSoXacThuc = "";

        /// <summary>Seconds left before a new code may be sent (the same 240 s as the e-mail verification).</summary>
        private int nSecondTick = 240;

        DispatcherTimer dispatcherTimer;

        /// <summary>Set when the log-in window itself is closed, so nothing shows it again afterwards.</summary>
        private bool isClosedLogin = false;
        #endregion -- Declare variable --

        #region -- Declare Command --
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand LoginCommand { get; set; }
        public ICommand TaoTaiKhoanCommand { get; set; }
        public ICommand QuenMatKhauCommand { get; set; }

        public ICommand LoadedCreateAccountCommand { get; set; }
        public ICommand DangKyCommand { get; set; }

        public ICommand LoadedForgotPasswordCommand { get; set; }
        public ICommand SendEmailCommand { get; set; }
        public ICommand ResetPasswordCommand { get; set; }

        public ICommand HuyBoCommand { get; set; }
        #endregion

        #region -- Properties --
        public LoginWindow WindowCur { get { return _WindowCur; } set { _WindowCur = value; OnPropertyChanged("WindowCur"); } }
        public CreateAccountWindow WindowCreateAccountCur { get { return _WindowCreateAccountCur; } set { _WindowCreateAccountCur = value; OnPropertyChanged("WindowCreateAccountCur"); } }
        public ForgotPasswordWindow WindowForgotPasswordCur { get { return _WindowForgotPasswordCur; } set { _WindowForgotPasswordCur = value; OnPropertyChanged("WindowForgotPasswordCur"); } }

        public string Ten_Dang_Nhap { get => _Ten_Dang_Nhap; set { _Ten_Dang_Nhap = value; OnPropertyChanged("Ten_Dang_Nhap"); } }
        public bool Save_Password { get => _Save_Password; set { _Save_Password = value; OnPropertyChanged("Save_Password"); } }
        public string StringProcess { get => _StringProcess; set { _StringProcess = value; OnPropertyChanged("StringProcess"); } }

        public string Ten_Hien_Thi { get => _Ten_Hien_Thi; set { _Ten_Hien_Thi = value; OnPropertyChanged("Ten_Hien_Thi"); } }
        public string Dien_Thoai { get => _Dien_Thoai; set { _Dien_Thoai = value; OnPropertyChanged("Dien_Thoai"); } }
        public string Email { get => _Email; set { _Email = value; OnPropertyChanged("Email"); } }
        public string Dia_Chi { get => _Dia_Chi; set { _Dia_Chi = value; OnPropertyChanged("Dia_Chi"); } }
        public string Id_Partner { get => _Id_Partner; set { _Id_Partner = value; OnPropertyChanged("Id_Partner"); } }

        public string Email_Reset { get => _Email_Reset; set { _Email_Reset = value; OnPropertyChanged("Email_Reset"); } }
        public string Ma_So_Xac_Thuc { get => _Ma_So_Xac_Thuc; set { _Ma_So_Xac_Thuc = value; OnPropertyChanged("Ma_So_Xac_Thuc"); } }
        public string NoteEmail { get => _NoteEmail; set { _NoteEmail = value; OnPropertyChanged("NoteEmail"); } }

        /// <summary>
        /// Raised on the UI thread when a product is chosen; the sender is the chosen SanPham,
        /// already stored in PublicVariable.PubSanPhamCurrent. App opens that product's main window.
        /// </summary>
        public event EventHandler AccessProductEvent;
        #endregion

        #region --Funtions--

        #region Log in
        /// <summary>
        /// The checks made before any query. Returns an empty string when the input may be sent,
        /// otherwise the message to show.
        /// </summary>
        public static string CheckDataLogin(string ten_Dang_Nhap, string mat_Khau)
        {
            if (string.IsNullOrEmpty(ten_Dang_Nhap))
            {
                return "Không được để trống tên đăng nhập!";
            }
            if (string.IsNullOrEmpty(mat_Khau))
            {
                return "Không được để trống mật khẩu!";
            }
            return "";
        }

        /// <summary>
        /// Looks the account up by the encrypted, lower-cased log-in name and the encrypted
        /// password, the stored form (as QuanLyNguoiDungViewModel writes it). The query runs off
        /// the UI thread; the result is applied through the dispatcher.
        /// </summary>
        private void LoginByThread(string sMat_Khau)
        {
            WindowCur.proBar.Visibility = Visibility.Visible;
            WindowCur.cmdLogin.IsEnabled = false;
            StringProcess = "Đang kiểm tra tài khoản...";

            string sTen_Dang_Nhap = Ten_Dang_Nhap;
            Account accountLogin = null;
            string strErro = "";
            Thread thread = new Thread(() =>
            {
                try
                {
                    accountLogin = AccountModel.Instance.GetItemModel_ByUserPas(BridetraLibrary.EncryptString(sTen_Dang_Nhap.ToLower()), BridetraLibrary.EncryptString(sMat_Khau));
                }
                catch (Exception ex)
                {
                    strErro = "void LoginByThread()\n" + ex.ToString();
                }

                WindowCur.Dispatcher.Invoke((Action)delegate ()
                {
                    WindowCur.proBar.Visibility = Visibility.Hidden;
                    WindowCur.cmdLogin.IsEnabled = true;
                    StringProcess = "";

                    if (!string.IsNullOrEmpty(strErro))
                    {
                        MessageBox.Show(strErro, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    if (accountLogin == null)
                    {
                        MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Login_Failed"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    if (!accountLogin.IsActive)
                    {
                        MessageBox.Show("Tài khoản này đã ngừng sử dụng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // The signed-in state every product window starts from.
                    PublicVariable.PubAccountCurrent = accountLogin;
                    PublicVariable.PubIdUserCurrent = accountLogin.IdKey;
                    PublicVariable.PubUserRoleCurrent = (PublicVariable.BridetraEnumRole)Convert.ToInt32(accountLogin.Id_Role);

                    SetInfoLogin(sTen_Dang_Nhap, sMat_Khau);
                    OpenSelectProducts();
                });
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Reads the remembered log-in from the user's settings file. Only the exact text "True"
        /// turns remembering on.
        /// </summary>
        private void GetInfoLogin()
        {
            Save_Password = BridetraLibrary.ReadValueFromXmlFile("save_password_login").Equals("True");
            if (Save_Password)
            {
                Ten_Dang_Nhap = BridetraLibrary.DecryptString(BridetraLibrary.ReadValueFromXmlFile("ten_dang_nhap_login"));
                WindowCur.txtMat_Khau.Password = BridetraLibrary.DecryptString(BridetraLibrary.ReadValueFromXmlFile("mat_khau_login"));
            }
        }

        /// <summary>
        /// Remembers the log-in (in encrypted form) when asked; otherwise empty values are written
        /// over any log-in remembered earlier.
        /// </summary>
        private void SetInfoLogin(string sTen_Dang_Nhap, string sMat_Khau)
        {
            string sTen = "";
            string sMatKhau = "";
            if (Save_Password)
            {
                sTen = BridetraLibrary.EncryptString(sTen_Dang_Nhap);
                sMatKhau = BridetraLibrary.EncryptString(sMat_Khau);
            }
            BridetraLibrary.SaveValueToXmlFile("ten_dang_nhap_login", sTen);
            BridetraLibrary.SaveValueToXmlFile("mat_khau_login", sMatKhau);
            BridetraLibrary.SaveValueToXmlFile("save_password_login", Save_Password.ToString());
        }

        /// <summary>
        /// The log-in window stays open but hidden (x:Name "loginWindow"), as the product windows
        /// expect: logging out shows it again. The product choice (x:Name "selectProducts") is
        /// made new for each log-in.
        /// </summary>
        private void OpenSelectProducts()
        {
            WindowCur.Hide();

            // "True" in the settings file means the default product opens without the choice.
            bool bShowSelect = !BridetraLibrary.ReadValueFromXmlFile("IsOpenDefaultProduct").Equals("True");
            SelectProductsWindow selectProductsWindow = new SelectProductsWindow(bShowSelect);
            (selectProductsWindow.Viewmodel as SelectProductsViewModel).AccessProductEvent += (s, e) =>
            {
                AccessProductEvent?.Invoke(s, e);
            };
            // Closing the product choice by the user brings the log-in back. A product window that
            // closes it while it stays shown (a company change closes every other window; log-out
            // shows the log-in itself) leaves the log-in hidden.
            selectProductsWindow.Closed += (s, e) =>
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (window != s && window.IsVisible)
                        return;
                }
                if (!isClosedLogin)
                {
                    WindowCur.Show();
                }
            };
            selectProductsWindow.Show();
        }
        #endregion

        #region Create account
        /// <summary>
        /// The checks made before any query. Returns an empty string when the account may be
        /// created, otherwise the message to show. An empty e-mail is allowed; a non-empty one must
        /// be well formed.
        /// </summary>
        public static string CheckDataCreateAccount(string ten_Hien_Thi, string ten_Dang_Nhap, string mat_Khau, string nhap_Lai_Mat_Khau, string email)
        {
            if (string.IsNullOrEmpty(ten_Hien_Thi))
            {
                return "Không được để trống tên hiển thị!";
            }
            if (string.IsNullOrEmpty(ten_Dang_Nhap))
            {
                return "Không được để trống tên đăng nhập!";
            }
            if (string.IsNullOrEmpty(mat_Khau))
            {
                return "Không được để trống mật khẩu!";
            }
            if (ten_Dang_Nhap.Trim().Contains(" "))
            {
                return "Tên đăng nhập không được chứa dấu cách!";
            }
            if (!mat_Khau.Equals(nhap_Lai_Mat_Khau))
            {
                return "Nhập lại mật khẩu không đúng!";
            }
            if (!string.IsNullOrEmpty(email) && !BridetraLibrary.IsValidEmail(email))
            {
                return "Email liên lạc không đúng định dạng!";
            }
            return "";
        }

        /// <summary>
        /// Returns an empty string on success, otherwise the message to show. The new account is
        /// the administrator of its own network; it links to a company and a product when its
        /// first company is created in the product.
        /// </summary>
        private string SaveAccount(string sMat_Khau)
        {
            try
            {
                if (AccountModel.Instance.CheckExist_ByTenDangNhap(BridetraLibrary.EncryptString(Ten_Dang_Nhap.ToLower()), ""))
                {
                    return "Tên đăng nhập đã tồn tại, vui lòng thử lại!";
                }
                if (!string.IsNullOrEmpty(Email) && AccountModel.Instance.CheckExistEmail(Email.ToLower(), ""))
                {
                    return "Email này đã tồn tại, vui lòng thử lại!";
                }
                if (!string.IsNullOrEmpty(Id_Partner) && !AccountModel.Instance.CheckIsPartner_ById(Id_Partner))
                {
                    return "Mã đối tác không tồn tại!";
                }

                Account item = new Account
                {
                    Id = Guid.NewGuid().ToString(),
                    Id_Role = ((int)PublicVariable.BridetraEnumRole.Administrator).ToString(),
                    Ten_Dang_Nhap = BridetraLibrary.EncryptString(Ten_Dang_Nhap.ToLower()),
                    Ten_Hien_Thi = Ten_Hien_Thi,
                    Mat_Khau = BridetraLibrary.EncryptString(sMat_Khau),
                    Dia_Chi = Dia_Chi,
                    Email = string.IsNullOrEmpty(Email) ? "" : Email.ToLower(),
                    Dien_Thoai = Dien_Thoai,
                    Ghi_Chu = "",
                    Id_Partner = Id_Partner,
                    IsAccount = true,
                    IsActive = true,
                    IsStaff = false,
                    CreatedBy = -1,
                    ModifiedBy = -1,
                    IsVerified = false
                };
                if (!AccountModel.Instance.InsertData(item, -1))
                {
                    return "Tạo tài khoản không thành công!";
                }
                return "";
            }
            catch (Exception ex)
            {
                return "string SaveAccount()\n" + ex.ToString();
            }
        }

        private void SaveAccountByThread(string sMat_Khau)
        {
            WindowCreateAccountCur.grdProBar.Visibility = Visibility.Visible;
            WindowCreateAccountCur.grdActionButton.IsEnabled = false;
            WindowCreateAccountCur.grdMainControls.IsEnabled = false;

            string strSave = "";
            Thread thread = new Thread(() =>
            {
                strSave = SaveAccount(sMat_Khau);

                WindowCreateAccountCur.Dispatcher.Invoke((Action)delegate ()
                {
                    WindowCreateAccountCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowCreateAccountCur.grdActionButton.IsEnabled = true;
                    WindowCreateAccountCur.grdMainControls.IsEnabled = true;

                    if (!string.IsNullOrEmpty(strSave))
                    {
                        MessageBox.Show(strSave, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    MessageBox.Show("Bạn đã tạo tài khoản thành công, hãy đăng nhập để sử dụng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
                    // Ten_Dang_Nhap is shared with the log-in window, which now shows the new name.
                    WindowCur.txtMat_Khau.Password = "";
                    WindowCreateAccountCur.Close();
                });
            });
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion

        #region Forgot password
        /// <summary>
        /// Only the format is checked here; that a verified account owns the address is checked
        /// on the thread that sends the code.
        /// </summary>
        private bool CheckSendEmail()
        {
            if (BridetraLibrary.IsValidEmail(Email_Reset) == false)
            {
                MessageBox.Show("Email liên lạc không đúng định dạng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mails a six-digit code to the address when a verified account owns it. Returns an
        /// empty string on success, otherwise the message to show.
        /// </summary>
        private string SendEmail(string sEmail)
        {
            try
            {
                if (!AccountModel.Instance.CheckVerified_ByEmail(sEmail))
                {
                    return "Email này chưa được xác thực cho tài khoản nào!";
                }
                _AccountReset = AccountModel.Instance.GetItemModel_ByEmail(sEmail);
                if (_AccountReset == null)
                {
                    return "Email này chưa được xác thực cho tài khoản nào!";
                }

                sMaSoXacThuc = RandomNumberGenerator.GetInt32(1000000).ToString("000000");
                BridetraLibrary.BridetraSendEmail(sEmail, "Bridetra: Mã số đặt lại mật khẩu",
                    string.Format("Mã số đặt lại mật khẩu của bạn là: {0}", sMaSoXacThuc));
                return "";
            }
            catch (Exception ex)
            {
                sMaSoXacThuc = "";
                return "string SendEmail()\n" + ex.ToString();
            }
        }

        /// <summary>
        /// Any earlier code is cleared before sending. After a send the countdown starts; the send
        /// button comes back when it ends, and the code then expires.
        /// </summary>
        private void SendEmailByThread()
        {
            WindowForgotPasswordCur.grdProBar.Visibility = Visibility.Visible;
            WindowForgotPasswordCur.grdActionButton.IsEnabled = false;
            WindowForgotPasswordCur.grdMainControls.IsEnabled = false;
            WindowForgotPasswordCur.txtNoteEmail.Visibility = Visibility.Hidden;

            sMaSoXacThuc = "";
            nSecondTick = 240;
            string sEmail = Email_Reset.Trim().ToLower();
            string strSend = "";

            Thread thread = new Thread(() =>
            {
                strSend = SendEmail(sEmail);

                WindowForgotPasswordCur.Dispatcher.Invoke((Action)delegate ()
                {
                    WindowForgotPasswordCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowForgotPasswordCur.grdActionButton.IsEnabled = true;
                    WindowForgotPasswordCur.grdMainControls.IsEnabled = true;

                    if (!string.IsNullOrEmpty(strSend))
                    {
                        MessageBox.Show(strSend, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    dispatcherTimer = new DispatcherTimer();
                    dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                    dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
                    dispatcherTimer.Start();

                    WindowForgotPasswordCur.txtNoteEmail.Visibility = Visibility.Visible;
                });
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            WindowForgotPasswordCur.cmdSendEmail.IsEnabled = false;
            WindowForgotPasswordCur.cmdSendEmail.Content = string.Format("(Còn {0}s)", nSecondTick);
            nSecondTick -= 1;

            if (nSecondTick <= 0)
            {
                StopCountDown();
            }
        }

        /// <summary>Ends the countdown: the code expires and the send button comes back.</summary>
        private void StopCountDown()
        {
            sMaSoXacThuc = "";
            nSecondTick = 240;
            dispatcherTimer?.Stop();
            WindowForgotPasswordCur.cmdSendEmail.IsEnabled = true;
            WindowForgotPasswordCur.cmdSendEmail.Content = "Gửi";
            WindowForgotPasswordCur.txtNoteEmail.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Gives the account a new random password, stores it in the encrypted form and mails it
        /// with the log-in name. Returns an empty string on success, otherwise the message to show.
        /// </summary>
        private string ResetPassword()
        {
            try
            {
                string sMatKhauMoi = RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789", 8);
                if (!AccountModel.Instance.PasswordChange(_AccountReset.Ten_Dang_Nhap, BridetraLibrary.EncryptString(sMatKhauMoi)))
                {
                    return "Đặt lại mật khẩu không thành công!";
                }
                BridetraLibrary.BridetraSendEmail(_AccountReset.Email, "Bridetra: Mật khẩu mới",
                    string.Format("Tên đăng nhập: {0}\nMật khẩu mới của bạn là: {1}\nHãy đổi mật khẩu sau khi đăng nhập.", BridetraLibrary.DecryptString(_AccountReset.Ten_Dang_Nhap), sMatKhauMoi));
                return "";
            }
            catch (Exception ex)
            {
                return "string ResetPassword()\n" + ex.ToString();
            }
        }

        private void ResetPasswordByThread()
        {
            WindowForgotPasswordCur.grdProBar.Visibility = Visibility.Visible;
            WindowForgotPasswordCur.grdActionButton.IsEnabled = false;
            WindowForgotPasswordCur.grdMainControls.IsEnabled = false;

            string strSave = "";
            Thread thread = new Thread(() =>
            {
                strSave = ResetPassword();

                WindowForgotPasswordCur.Dispatcher.Invoke((Action)delegate ()
                {
                    WindowForgotPasswordCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowForgotPasswordCur.grdActionButton.IsEnabled = true;
                    WindowForgotPasswordCur.grdMainControls.IsEnabled = true;

                    if (!string.IsNullOrEmpty(strSave))
                    {
                        MessageBox.Show(strSave, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // A code is used once.
                    StopCountDown();
                    Ma_So_Xac_Thuc = "";
                    Ten_Dang_Nhap = BridetraLibrary.DecryptString(_AccountReset.Ten_Dang_Nhap);
                    WindowCur.txtMat_Khau.Password = "";

                    MessageBox.Show("Mật khẩu mới đã được gửi tới Email của bạn!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
                    WindowForgotPasswordCur.Close();
                });
            });
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion

        /// <summary>Opens a link of the log-in windows in the default browser.</summary>
        private void HyperLink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }

        private static Hyperlink CreateHyperlink(string sText, string sUri, System.Windows.Navigation.RequestNavigateEventHandler handler)
        {
            Hyperlink link = new Hyperlink { NavigateUri = new Uri(sUri) };
            link.Inlines.Add(sText);
            link.RequestNavigate += handler;
            return link;
        }
        #endregion

        #region --Constructor--
        public LoginViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowCur = p as LoginWindow;
                WindowCur.Closed += (s, e) => { isClosedLogin = true; };
                WindowCur.proBar.Visibility = Visibility.Hidden;
                StringProcess = "";

                // Clearing the inlines keeps a second Loaded from adding the links twice.
                WindowCur.txtSupport.Inlines.Clear();
                WindowCur.txtSupport.Inlines.Add(CreateHyperlink("Hỗ trợ qua Zalo", PublicVariable.PubConstLinkZalo, HyperLink_RequestNavigate));
                WindowCur.txtGuide.Inlines.Clear();
                WindowCur.txtGuide.Inlines.Add(CreateHyperlink("Hướng dẫn sử dụng", PublicVariable.PubConstLinkSupport, HyperLink_RequestNavigate));
                WindowCur.lblQuenMatKhau.Inlines.Clear();
                Hyperlink linkQuenMatKhau = new Hyperlink { Command = QuenMatKhauCommand, CommandParameter = WindowCur };
                linkQuenMatKhau.Inlines.Add("Quên mật khẩu?");
                WindowCur.lblQuenMatKhau.Inlines.Add(linkQuenMatKhau);

                GetInfoLogin();
            });

            LoginCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                string sMat_Khau = WindowCur.txtMat_Khau.Password;
                string strCheck = CheckDataLogin(Ten_Dang_Nhap, sMat_Khau);
                if (!string.IsNullOrEmpty(strCheck))
                {
                    MessageBox.Show(strCheck, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                LoginByThread(sMat_Khau);
            });

            TaoTaiKhoanCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                new CreateAccountWindow(WindowCur) { Owner = WindowCur, ShowInTaskbar = false }.ShowDialog();
            });

            QuenMatKhauCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                new ForgotPasswordWindow(WindowCur) { Owner = WindowCur, ShowInTaskbar = false }.ShowDialog();
            });

            LoadedCreateAccountCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowCreateAccountCur = p as CreateAccountWindow;
                WindowCreateAccountCur.grdProBar.Visibility = Visibility.Hidden;

                WindowCreateAccountCur.txtDataPolicy.Inlines.Clear();
                WindowCreateAccountCur.txtDataPolicy.Inlines.Add(CreateHyperlink("Chính sách dữ liệu", PublicVariable.PubConstDataPolicy, HyperLink_RequestNavigate));
                WindowCreateAccountCur.txtTerms.Inlines.Clear();
                WindowCreateAccountCur.txtTerms.Inlines.Add("Khi đăng ký, bạn đồng ý với chính sách dữ liệu dưới đây.");
            });

            DangKyCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                string sMat_Khau = WindowCreateAccountCur.txtMat_Khau.Password;
                string strCheck = CheckDataCreateAccount(Ten_Hien_Thi, Ten_Dang_Nhap, sMat_Khau, WindowCreateAccountCur.txtNhap_Lai_Mat_Khau.Password, Email);
                if (!string.IsNullOrEmpty(strCheck))
                {
                    MessageBox.Show(strCheck, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                SaveAccountByThread(sMat_Khau);
            });

            LoadedForgotPasswordCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowForgotPasswordCur = p as ForgotPasswordWindow;
                WindowForgotPasswordCur.grdProBar.Visibility = Visibility.Hidden;
                sMaSoXacThuc = "";
                nSecondTick = 240;
                Ma_So_Xac_Thuc = "";
                NoteEmail = "Mã số đã được gửi tới Email, vui lòng kiểm tra cả thư mục thư rác!";
                WindowForgotPasswordCur.txtNoteEmail.Visibility = Visibility.Hidden;
                // The countdown of an earlier window must not tick against this one.
                dispatcherTimer?.Stop();
            });

            SendEmailCommand = new RelayCommand<Window>((p) =>
            {
                // An empty e-mail disables the send button; the format is checked on click.
                return !string.IsNullOrEmpty(Email_Reset);
            }, (p) =>
            {
                if (CheckSendEmail())
                {
                    SendEmailByThread();
                }
            });

            ResetPasswordCommand = new RelayCommand<Window>((p) =>
            {
                return !string.IsNullOrEmpty(Ma_So_Xac_Thuc);
            }, (p) =>
            {
                if (string.IsNullOrEmpty(sMaSoXacThuc) || !Ma_So_Xac_Thuc.Trim().Equals(sMaSoXacThuc))
                {
                    MessageBox.Show("Mã số xác thực không chính xác!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                ResetPasswordByThread();
            });

            HuyBoCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                p?.Close();
            });
        }
        #endregion
    }
}
