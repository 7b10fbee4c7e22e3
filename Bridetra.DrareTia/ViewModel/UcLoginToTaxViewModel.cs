/*
 * Runs the tax-site login panel: it resets a shared HTTP client, fetches a captcha on a background
 * thread, and then posts the user name, password and captcha to log in. On login it fetches the
 * account profile and accepts it only when the profile id matches the current company's tax code.
 * On success it stores or clears the saved credentials and raises LoginEvent with true as the
 * sender; the exit command raises it with false. SetStartup must run before Login, since Login
 * reuses the client and its CKey that SetStartup prepares. Any failure goes back through
 * SetStartup to fetch a fresh captcha.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Bridetra.DrareTia.ViewModel
{
    public class UcLoginToTaxViewModel : BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Set from the control passed to LoadedLoginCommand; every UI update below dereferences
        /// it, so the view-model is unusable before that command runs.
        /// </summary>
        public UcLoginToTax _UcLogin;
        private const string TEMP_DIR = "BridetraInvoice";
        private ImageSource _ImgCaptchaSource;
        private string _Captcha;
        private string _Password;
        private string _UserName;
        private bool _Save_Password;
        /// <summary>
        /// Counts captcha reloads triggered by error results; it is only ever incremented, so after
        /// five such reloads an error result falls through to the SVG load branch instead of
        /// retrying again.
        /// </summary>
        private int step;

        public ICommand LoadedWindowCommand { get; set; }
        public ICommand LoginThueCommand { get; set; }
        public ICommand ThoatLoginThueCommand { get; set; }
        public ICommand LoadedLoginCommand { get; set; }
        public ICommand PasswordChangedCommand { get; set; }

        /// <summary>
        /// Subscribers receive a boxed bool as the sender: true after a verified login, false when
        /// the user exits.
        /// </summary>
        private event EventHandler loginEvent;
        public event EventHandler LoginEvent
        {
            add
            {
                this.loginEvent += value;
            }
            remove
            {
                this.loginEvent -= value;
            }
        }

        public UcLoginToTax UcLogin
        {
            get { return _UcLogin; }
            set
            {
                _UcLogin = value;
                OnPropertyChanged("UcLogin");
            }
        }

        public ImageSource ImgCaptchaSource
        {
            get { return _ImgCaptchaSource; }
            set
            {
                _ImgCaptchaSource = value;
                OnPropertyChanged("ImgCaptchaSource");
            }
        }

        public string Captcha
        {
            get { return _Captcha; }
            set
            {
                _Captcha = value;
                OnPropertyChanged("Captcha");
            }
        }

        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                OnPropertyChanged("Password");
            }
        }

        public string UserName
        {
            get { return _UserName; }
            set
            {
                _UserName = value;
                OnPropertyChanged("UserName");
            }
        }

        public bool Save_Password
        {
            get { return _Save_Password; }
            set
            {
                _Save_Password = value;
                OnPropertyChanged("Save_Password");
            }
        }

        /// <summary>
        /// Prepares a fresh login attempt: disables the button, shows the progress bar, replaces
        /// the shared client and clears its token and key, then loads the captcha off the UI
        /// thread. Every UI change after the network work is marshalled back through the
        /// Dispatcher.
        /// </summary>
        private void SetStartup()
        {
            UcLogin.btnLogin.IsEnabled = false;
            UcLogin.proBar.Visibility = Visibility.Visible;
            UcLogin.lblText.Visibility = Visibility.Hidden;
            // The client is replaced on every call, so a retry never reuses cookies or tokens from
            // an earlier session.
            BridetraHttpToThue.PubBridetraTaxHttpClient = BridetraHttpToThue.KhoiTaoHttpToTax();
            BridetraHttpToThue.PubBridetraTaxHttpClient.TokenKey = "";
            BridetraHttpToThue.PubBridetraTaxHttpClient.CKey = "";
            Thread loadCaptcha = new Thread(() =>
            {
                string pathSaveFileCaptcha = Environment.CurrentDirectory + "\\temp\\captcha";
                string resultGetCaptcha = "";
                try
                {
                    // The home page is requested first, before the captcha, on the same client;
                    // its result is not inspected.
                    var resultHomePage = BridetraHttpToThue.GetHomePageAsync(BridetraHttpToThue.PubBridetraTaxHttpClient).Result;

                    // Up to five attempts are made. A result starting with "ERRO" counts as a failed
                    // attempt. Any other result ends the loop by jumping the counter to 5.
                    int timeErrorConnect = 0;
                    while (timeErrorConnect < 5)
                    {
                        resultGetCaptcha = BridetraHttpToThue.GetCaptCha(BridetraHttpToThue.PubBridetraTaxHttpClient, pathSaveFileCaptcha).Result;
                        if (resultGetCaptcha.Trim().StartsWith("ERRO"))
                        {
                            timeErrorConnect++;
                        }
                        else
                        {
                            timeErrorConnect = 5;
                        }
                    }

                }
                catch (Exception ex)
                {
                    resultGetCaptcha = "ERRO: Không tải được Captchar!/n" + ex.ToString();
                }

                // Control returns to the UI thread here because the controls and the ImageSource
                // belong to the dispatcher thread.
                UcLogin.Dispatcher.Invoke(new Action(() =>
                {
                    // An error result triggers a message and a recursive SetStartup; that call
                    // disables the controls again, so the re-enabling lines that follow are soon
                    // undone by it.
                    if (resultGetCaptcha.StartsWith("ERRO") && step < 5)
                    {
                        MessageBox.Show(resultGetCaptcha, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        step++;
                        SetStartup();
                    }
                    else
                    {
                        try
                        {
                            // The captcha is read back from the file the download wrote into the
                            // temp folder, so this path must match where GetCaptCha saves it.
                            var pathNewFile = string.Format("{0}\\captchar.svg", pathSaveFileCaptcha);
                            BridetraHttpToThue.PubBridetraTaxHttpClient.ImgCaptchaSource = BridetraHttpToThue.LoadSvg(pathNewFile);
                            ImgCaptchaSource = BridetraHttpToThue.PubBridetraTaxHttpClient.ImgCaptchaSource;
                        }
                        catch (Exception ex)
                        {
                            BridetraLibrary.CreateLogFile(ex.ToString(), "");
                        }
                    }

                    UcLogin.txtCaptcha.Focus();
                    UcLogin.btnLogin.IsEnabled = true;
                    UcLogin.proBar.Visibility = Visibility.Hidden;
                    UcLogin.lblText.Visibility = Visibility.Visible;
                }));

            });
            loadCaptcha.IsBackground = true;
            loadCaptcha.Start();
        }

        /// <summary>
        /// Posts the credentials on a background thread, then validates the profile on the UI
        /// thread; each failure path calls SetStartup, because a used captcha cannot be submitted
        /// again.
        /// </summary>
        private void Login()
        {
            BridetraHttpToThue.PubBridetraTaxHttpClient.TokenKey = "";
            UcLogin.btnLogin.IsEnabled = false;
            UcLogin.proBar.Visibility = Visibility.Visible;
            UcLogin.lblText.Visibility = Visibility.Hidden;
            Thread loadThread = new Thread(() =>
            {
                string resultLogin = "";
                string resultProfile = "";
                try
                {
                    // CKey was set on the shared client during captcha loading and pairs the typed
                    // captcha with the image shown.
                    resultLogin = BridetraHttpToThue.PostToLogin(BridetraHttpToThue.PubBridetraTaxHttpClient, BridetraHttpToThue.PubBridetraTaxHttpClient.CKey, Captcha, UserName, Password).Result;
                }
                catch (Exception)
                {
                    resultLogin = "ERRO: Không thể đăng nhập được trang TCT, Hãy thử thực hiện đăng nhập lại!";
                }
                // The profile is requested if the login text is not an error, or if a token was
                // set anyway, so a token alone is enough to continue.
                if (!resultLogin.StartsWith("ERRO") || !string.IsNullOrEmpty(BridetraHttpToThue.PubBridetraTaxHttpClient.TokenKey))
                {
                    resultProfile = BridetraHttpToThue.GetProfile(BridetraHttpToThue.PubBridetraTaxHttpClient).Result;
                }

                UcLogin.Dispatcher.Invoke(new Action(() =>
                {
                    if (resultLogin.StartsWith("ERRO"))
                    {
                        // Substring(5) drops the four-letter error marker and the character after
                        // it. For "ERRO: Không thể…" the user sees "Không thể…".
                        MessageBox.Show(resultLogin.Substring(5).Trim(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        SetStartup();
                        return;
                    }
                    if (resultProfile.StartsWith("ERRO"))
                    {
                        MessageBox.Show("Không lấy được thông tin doanh nghiệp, hãy thử thực hiện lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        SetStartup();
                        return;
                    }
                    // Rejects a valid login for a different taxpayer: the profile id must equal
                    // the current company's trimmed tax code exactly.
                    if (BridetraHttpToThue.GetIdProfileFromJson(resultProfile).Equals(PublicVariable.PubCompanyCurrent.Ma_So_Thue.Trim()))
                    {
                        // Credentials are saved or cleared only after the taxpayer check passes,
                        // so a wrong account never overwrites the stored entry.
                        SetInfoLogin();
                        if (loginEvent != null)
                        {
                            loginEvent(true, new EventArgs());
                        }
                    }
                    else
                    {
                        MessageBox.Show("Đây không phải tài khoản của " + PublicVariable.PubCompanyCurrent.Ten_Cong_Ty, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        SetStartup();
                    }
                    UcLogin.btnLogin.IsEnabled = true;
                    UcLogin.proBar.Visibility = Visibility.Hidden;
                    UcLogin.lblText.Visibility = Visibility.Visible;
                }));
            });
            loadThread.IsBackground = true;
            loadThread.Start();
        }

        /// <summary>
        /// Restores saved credentials stored under the company Id as one string
        /// "user_bridetra_password". For "abc_bridetra_xyz", index is 3, the user is "abc" and the
        /// password starts at 3 + 10, giving "xyz".
        /// </summary>
        private void GetInfoLogin()
        {
            string infoLogin = UnprotectLoginInfo(BridetraLibrary.ReadValueFromXmlFile(PublicVariable.PubCompanyCurrent.Id));
            if (!string.IsNullOrEmpty(infoLogin))
            {
                int index = infoLogin.IndexOf("_bridetra_");
                // Requiring index > 0 skips entries with an empty user name or no separator.
                if (index > 0)
                {
                    UserName = infoLogin.Substring(0, index);
                    Password = infoLogin.Substring(index + "_bridetra_".Length);
                    // The PasswordBox is filled directly because its Password cannot be
                    // data-bound; Password is set as well so validation sees it.
                    UcLogin.txtPassword.Password = infoLogin.Substring(index + "_bridetra_".Length);
                }
            }
            string strSavePassTax = BridetraLibrary.ReadValueFromXmlFile("save_password_thue");
            if (strSavePassTax.Equals("True"))
            {
                Save_Password = true;
            }
        }

        /// <summary>
        /// When Save_Password is off, an empty string is written under the company Id, which clears
        /// any stored credentials.
        /// </summary>
        private void SetInfoLogin()
        {
            string infoLogin = "";
            if (Save_Password)
            {
                infoLogin = ProtectLoginInfo(UserName + "_bridetra_" + Password);
            }
            BridetraLibrary.SaveValueToXmlFile(PublicVariable.PubCompanyCurrent.Id, infoLogin);
            string strValue = "False";
            if (Save_Password)
            {
                strValue = "True";
            }
            BridetraLibrary.SaveValueToXmlFile("save_password_thue", strValue);
        }

        /// <summary>
        /// Encrypts with Windows DPAPI for the current user, so only the same Windows account can
        /// read the value back; empty input passes through unchanged.
        /// </summary>
        private static string ProtectLoginInfo(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Any value that is not Base64 or fails to decrypt is returned as is, so a plain-text
        /// stored value still parses in GetInfoLogin.
        /// </summary>
        private static string UnprotectLoginInfo(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return value;
            }
            catch (CryptographicException)
            {
                return value;
            }
        }

        void HyperLink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            if (MessageBox.Show("Bạn có muốn liên lạc với chúng tôi qua Zalo để được hỗ trợ lấy lại tài khoản trên trang của TCT không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Topmost is cleared so the browser opened next is not hidden behind this window.
                BridetraLibrary.GetWindowParent(UcLogin).Topmost = false;
                Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
            }
        }

        void HyperLink1_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            BridetraLibrary.GetWindowParent(UcLogin).Topmost = false;
            Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
        }

        public UcLoginToTaxViewModel()
        {
            // Empty fields are checked in order (user name, password, captcha), and only the first
            // missing one is reported.
            LoginThueCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (string.IsNullOrEmpty(UserName))
                {
                    MessageBox.Show("Tên đăng nhập không được bỏ trắng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (string.IsNullOrEmpty(Password))
                {
                    MessageBox.Show("Mật khẩu không được bỏ trắng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (string.IsNullOrEmpty(Captcha))
                {
                    MessageBox.Show("Mã số kiểm tra (captcha) không được bỏ trắng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                Login();
            });

            ThoatLoginThueCommand = new RelayCommand<UserControl>((p) => { return true; }, (p) =>
            {
                if (loginEvent != null)
                {
                    loginEvent(false, new EventArgs());
                }
            });

            PasswordChangedCommand = new RelayCommand<PasswordBox>((p) => { return true; }, (p) =>
            {
                // Keeps Password in sync with the PasswordBox on every change, since it cannot be
                // bound.
                Password = p.Password;
            });

            // The order matters: UcLogin must be set before GetInfoLogin writes to txtPassword and
            // before SetStartup touches controls.
            LoadedLoginCommand = new RelayCommand<UserControl>((p) => { return true; }, (p) =>
            {
                UcLogin = p as UcLoginToTax;
                GetInfoLogin();
                SetStartup();
                UcLogin.txtQuenTaiKhoan.Inlines.Clear();
                var hyperKemTra = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkZalo) };
                hyperKemTra.Inlines.Add("Quên tài khoản trên trang hoadondientu.gdt.gov.vn");
                hyperKemTra.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(HyperLink_RequestNavigate);
                UcLogin.txtQuenTaiKhoan.Inlines.Add(hyperKemTra);

                UcLogin.txtDieuKhoan.Inlines.Clear();
                var hyperKemTra1 = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstDataPolicy) };
                hyperKemTra1.Inlines.Add("Xem điều khoản");
                hyperKemTra1.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(HyperLink1_RequestNavigate);
                UcLogin.txtDieuKhoan.Inlines.Add(hyperKemTra1);
                // Runs after GetInfoLogin, so the tax code always replaces any stored user name in
                // the field.
                UserName = PublicVariable.PubCompanyCurrent.Ma_So_Thue.Trim();
            });
        }
    }
}
