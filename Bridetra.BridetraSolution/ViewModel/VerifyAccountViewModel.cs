/*
 * Verifies an account's email by mailing a six-digit code and checking the code the user types
 * back. LoadedWindowCommand binds to the window, copies the account from its ItemAccCur and loads
 * the stored verified flag on a thread. SendEmailCommand checks the address format and asks
 * AccountModel on a BackgroundWorker whether the address is already verified. If it is not, the
 * command mails a code, remembers the code and the address, and starts a 240-second countdown that
 * clears the code when it ends. VerifyCommand compares the typed code and current address with the
 * remembered pair, marks the account verified through AccountModel and raises CapNhatEmailEvent.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Resource;
using System.IO;
using System.Windows.Input;
using System;
using Bridetra.Lib;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Media;
using System.ComponentModel;
using System.Security.Cryptography;

namespace Bridetra.BridetraSolution.ViewModel
{
    public class VerifyAccountViewModel : BaseViewModel.BaseViewModel
    {
        #region -- Declare variable --
        private Account _ItemAccount;
        private string _Email;
        private bool _IsVerified;
        private string _Ten_Hien_Thi;
        private string _NoteIgnore;
        private string _Ma_So_Xac_Thuc;
        private string _NoteEmail;

        /// <summary>
        /// Seconds left before the mailed code expires. It drops by one per timer tick and is reset
        /// to 240 when a code is sent, verified or expires.
        /// </summary>
        private int nSecondTick = 240;

        private string _Title_Window;
        /// <summary>
        /// The last mailed code. It is emptied when a new send starts, on expiry and after a
        /// successful verification, so a stale code cannot match non-empty input.
        /// </summary>
        private string sMaSoXacThuc;

        /// <summary>
        /// This is the email address the live code was mailed to.
        /// </summary>
        private string sEmailXacThuc;

        /// <summary>
        /// Created anew on the UI thread after each send. It ticks every second to drive the
        /// countdown.
        /// </summary>
        DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Replaced by a new instance on each send request, with its handlers attached just before
        /// it starts.
        /// </summary>
        BackgroundWorker Worker = new BackgroundWorker();

        private VerifiedAccountWindow _WindowCur;

        /// <summary>
        /// Written by Worker_DoWork on the worker thread and read afterwards in
        /// Worker_RunWorkerCompleted. True means the address is already verified, so no code is
        /// sent.
        /// </summary>
        private bool _bExistsEmail;
        #endregion -- Declare variable --

        #region -- Declare Command --
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand VerifyCommand { get; set; }
        public ICommand HuyBoCommand { get; set; }
        public ICommand SendEmailCommand { get; set; }

        #endregion

        #region -- Properties --
        /// <summary>
        /// Setting the account also copies its Email and Ten_Hien_Thi into the bound properties.
        /// The edited Email reaches the account only after a successful verification.
        /// </summary>
        public Account ItemAccount { get => _ItemAccount; set 
            { 
                _ItemAccount = value; 
                OnPropertyChanged("ItemAccount");

                Email = ItemAccount.Email;
                Ten_Hien_Thi = ItemAccount.Ten_Hien_Thi;
            } }

        public VerifiedAccountWindow WindowCur { get { return _WindowCur; } set { _WindowCur = value; OnPropertyChanged("WindowCur"); } }

        public string Email { get => _Email; set { _Email = value; OnPropertyChanged("Email"); } }

        public bool IsVerified { get => _IsVerified; set { _IsVerified = value; OnPropertyChanged("IsVerified"); } }
        public string Title_Window { get => _Title_Window; set { _Title_Window = value; OnPropertyChanged("Title_Window"); } }

        public string Ten_Hien_Thi { get => _Ten_Hien_Thi; set { _Ten_Hien_Thi = value; OnPropertyChanged("Ten_Hien_Thi"); } }
        public string NoteIgnore { get => _NoteIgnore; set { _NoteIgnore = value; OnPropertyChanged("NoteIgnore"); } }
        public string Ma_So_Xac_Thuc { get => _Ma_So_Xac_Thuc; set { _Ma_So_Xac_Thuc = value; OnPropertyChanged("Ma_So_Xac_Thuc"); } }
        public string NoteEmail { get => _NoteEmail; set { _NoteEmail = value; OnPropertyChanged("NoteEmail"); } }
        #endregion
        #region --Funtions--

        /// <summary>
        /// Raised on the UI thread after a successful verification, with the updated Account as
        /// sender.
        /// </summary>
        public event EventHandler CapNhatEmailEvent;

        /// <summary>
        /// Sets the green verified text or the red unverified text from IsVerified. It writes to
        /// window controls, so it is called only on the UI thread.
        /// </summary>
        private void SetStatusVerify()
        {
            if(IsVerified == true)
            {
                WindowCur.txtStatus.Text = "Tài khoản đã xác thực Email!";
                WindowCur.txtStatus.Foreground = new SolidColorBrush(Colors.Green);
            }
            else
            {
                WindowCur.txtStatus.Text = "Tài khoản chưa xác thực Email!";
                WindowCur.txtStatus.Foreground = new SolidColorBrush(Colors.Red);
            }
        }

        /// <summary>
        /// Always true, so VerifyCommand's only real gate is CheckValidateData.
        /// </summary>
        private bool CheckSaveData()
        {

            return true;
        }

        /// <summary>
        /// Runs on a worker thread. The typed code and the current Email must both equal the pair
        /// that SendEmail stored, so editing the address after sending makes the check fail. After
        /// expiry the stored code is empty; because input is kept non-empty, the user then gets the
        /// incorrect-code message. Returns an empty string on success, otherwise a message to show.
        /// </summary>
        private string SaveData()
        {
            try
            {
                if (Ma_So_Xac_Thuc.Equals(sMaSoXacThuc) && string.Equals(Email, sEmailXacThuc))
                {
                    // Read before SetVerify_ByIdKey changes it, so SetSoHoaDon_ById runs only when
                    // the account was not verified beforehand. This matches the first-verification
                    // benefit described in NoteIgnore.
                    bool bChecked = AccountModel.Instance.CheckVerified_ById(ItemAccount.Id);

                    if (AccountModel.Instance.SetVerify_ByIdKey(ItemAccount.Id, Email))
                    {
                        if(bChecked == false)
                        {
                            AccountModel.Instance.SetSoHoaDon_ById(ItemAccount.Id);
                        }    

                        IsVerified = true;
                    }
                    else
                    {
                        return "Xác thực không thành công!";
                    }    
                }    
                else
                {
                    return "Mã số xác thực không chính xác!";
                }    

                return "";
            }
            catch (Exception ex)
            {
                return "string SaveData()\n" + ex.ToString();
            }
        }

        /// <summary>
        /// Locks the input grids while SaveData runs on a thread. On the UI thread it then either
        /// shows the error or, on success, clears the code, resets the countdown, stops the timer,
        /// updates ItemAccount and raises CapNhatEmailEvent. The status text and controls are
        /// refreshed in both cases, and the window stays open.
        /// </summary>
        private void SaveDataByThread()
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;

            string strSave = "";
            Thread thread = new Thread(() =>
            {
                strSave = SaveData();

                WindowCur.Dispatcher.Invoke((Action)delegate ()
                {
                    if (!string.IsNullOrEmpty(strSave))
                    {
                        MessageBox.Show(strSave, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    }    
                    else
                    {
                        sMaSoXacThuc = "";
                        nSecondTick = 240;
                        dispatcherTimer.Stop();
                        Ma_So_Xac_Thuc = "";
                        WindowCur.txtNoteEmail.Visibility = Visibility.Hidden;
                        WindowCur.cmdSendEmail.IsEnabled = true;
                        WindowCur.cmdSendEmail.Content = "Gửi mã số";

                        // ItemAccount receives the new address only here, so CapNhatEmailEvent
                        // listeners see the email that was just verified.
                        ItemAccount.Email = Email;
                        ItemAccount.IsVerified = IsVerified;

                        CapNhatEmailEvent?.Invoke(ItemAccount, new EventArgs());

                        MessageBox.Show("Bạn đã xác thực tài khoản thành công!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
                    }    

                    SetStatusVerify();
                    WindowCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowCur.grdActionButton.IsEnabled = true;
                    WindowCur.grdMainControls.IsEnabled = true;
                    
                });
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Keeps VerifyCommand disabled until a code is typed, which also keeps SaveData from
        /// calling Equals on a null Ma_So_Xac_Thuc.
        /// </summary>
        private bool CheckValidateData()
        {
            if(String.IsNullOrEmpty(Ma_So_Xac_Thuc))
            {
                return false;
            }    

            return true;
        }

        /// <summary>
        /// Loads the stored verified flag for ItemAccount.Id into IsVerified. If this throws, it
        /// shows the exception, leaves IsVerified unchanged and returns false, which
        /// NapDuLieuByThread does not inspect.
        /// </summary>
        private bool NapDuLieu()
        {
            try
            {
                IsVerified = AccountModel.Instance.CheckVerified_ById(ItemAccount.Id);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("bool NapDuLieu()\n" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Runs on load. The flag is read on a thread, then SetStatusVerify and the grid resets run
        /// through the Dispatcher.
        /// </summary>
        private void NapDuLieuByThread()
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;

            Thread thread = new Thread(() =>
            {
                NapDuLieu();

                WindowCur.Dispatcher.Invoke((Action)delegate ()
                {
                    SetStatusVerify();

                    WindowCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowCur.grdActionButton.IsEnabled = true;
                    WindowCur.grdMainControls.IsEnabled = true;
                });
            });
            thread.IsBackground = true;
            thread.Start();
        }



        /// <summary>
        /// Runs on a worker thread. Four random bytes are read as an unsigned int and reduced
        /// modulo 1,000,000, giving 0 to 999999. The "000000" format pads this to six digits, so 42
        /// becomes 000042. The code and its target address are stored before mailing, and the mail
        /// uses the same formatting.
        /// </summary>
        private void SendEmail()
        {
            int nRandomNum;
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] arrBytes = new byte[4];
                rng.GetBytes(arrBytes);
                nRandomNum = (int)(BitConverter.ToUInt32(arrBytes, 0) % 1000000);
            }
            sMaSoXacThuc = nRandomNum.ToString("000000");
            sEmailXacThuc = Email;

            BridetraLibrary.BridetraSendEmail(Email,"Bridetra Invoice: Mã số xác thực Email tài khoản", 
                string.Format("Mã số xác thực của bạn là: {0}",nRandomNum.ToString("000000")));
        }

        /// <summary>
        /// Warns and returns false when IsValidEmail rejects the address or throws. The command's
        /// CanExecute has already ruled out an empty Email.
        /// </summary>
        private bool CheckSendEmail()
        {
            try
            {
                if(BridetraLibrary.IsValidEmail(Email) == false)
                {
                    MessageBox.Show("Email liên lạc không đúng định dạng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }     

                return true;
            }
            catch(Exception ex)
            {
                MessageBox.Show("bool CheckSendEmail()\n" + ex.ToString());
                return false;
            }    
        }

        /// <summary>
        /// Clears the previous code first, so an old code stops matching immediately. The timer is
        /// built inside the Dispatcher delegate so its ticks run on the UI thread and can update
        /// the send button.
        /// </summary>
        private void SendEmailByThread()
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;

            WindowCur.txtNoteEmail.Visibility = Visibility.Hidden;

            sMaSoXacThuc = "";
            nSecondTick = 240;

            Thread thread = new Thread(() =>
            {
                SendEmail();

                WindowCur.Dispatcher.Invoke((Action)delegate ()
                {
                    dispatcherTimer = new DispatcherTimer();
                    dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                    dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
                    dispatcherTimer.Start();

                    WindowCur.txtNoteEmail.Visibility = Visibility.Visible;

                    WindowCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowCur.grdActionButton.IsEnabled = true;
                    WindowCur.grdMainControls.IsEnabled = true;
                });
            });
            thread.IsBackground = true;
            thread.Start();
        }


        /// <summary>
        /// Shows the remaining seconds on the disabled send button, then decrements. Starting from
        /// 240, the first tick shows (Còn 240s); the 240th shows (Còn 1s) and drops the counter to
        /// 0, so a code lasts about four minutes.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            WindowCur.cmdSendEmail.IsEnabled = false;
            WindowCur.cmdSendEmail.Content = string.Format("(Còn {0}s)", nSecondTick);
            nSecondTick -= 1;

            // On expiry, the stored code is emptied so no input can match. The counter and button
            // are reset and the timer stops.
            if(nSecondTick <= 0)
            {
                WindowCur.cmdSendEmail.IsEnabled = true;
                WindowCur.cmdSendEmail.Content = "Gửi mã số";
                sMaSoXacThuc = "";
                nSecondTick = 240;
                dispatcherTimer.Stop();
                WindowCur.txtNoteEmail.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region -- Worker --

        /// <summary>
        /// Runs on the BackgroundWorker thread and only records whether this Email is already
        /// verified.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            _bExistsEmail = AccountModel.Instance.CheckVerified_ByEmail(Email);
        }

        /// <summary>
        /// The worker was started from the UI thread, so this handler runs there and can touch
        /// controls. It re-enables the send button, then either warns that the email is verified or
        /// starts sending a code.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WindowCur.cmdSendEmail.IsEnabled = true;

            if(_bExistsEmail)
            {
                MessageBox.Show("Email này đã được xác thực!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }    
            else
            {
                SendEmailByThread();
            }    
        }

        #endregion

        #region --Constructor--
        public VerifyAccountViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                // The as cast yields null if the parameter is not a VerifiedAccountWindow.
                WindowCur = p as VerifiedAccountWindow;

                Title_Window = "Xác thực Email cho tài khoản sử dụng!";

                // {0} is PubCompanyNameCur and {1} is PubInvoiceNumberFreeVerifiedAccount, the
                // extra count the text promises for the first verification.
                NoteIgnore = string.Format("Lợi ích của việc xác thực Email:\n- {0} được cộng thêm {1} số hóa đơn với lần xác thực đầu tiên " +
                    "\n- Phục hồi mật khẩu đăng nhập trong trường hợp quên hoặc mất" +
                    "\n- Bảo mật tài khoản tránh bị đăng nhập từ các thiết bị chưa xác thực" +
                    "\n- Duy trì Email để nhận các thông báo quan trọng từ BridetraSoft", 
                    PublicVariable.PubCompanyNameCur, PublicVariable.PubInvoiceNumberFreeVerifiedAccount);

                NoteEmail = "Vui lòng kiểm tra cả thư mục thư rác!";
                WindowCur.txtNoteEmail.Visibility = Visibility.Hidden;

                // ItemAccCur is set by the window constructor before loading. Assigning it here
                // fills Email and Ten_Hien_Thi before the thread reads the verified flag.
                ItemAccount = WindowCur.ItemAccCur;

                NapDuLieuByThread();
            });

            VerifyCommand = new RelayCommand<Window>((p) =>
            {
                return CheckValidateData();
            }, (p) =>
            {
                if (CheckSaveData())
                {
                    SaveDataByThread();
                }    
            });

            HuyBoCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                WindowCur.Close();
            });

            SendEmailCommand = new RelayCommand<Window>((p) =>
            {
                // The command stays disabled while Email is empty; the format check happens on
                // execute.
                if (string.IsNullOrEmpty(Email))
                    return false;

                return true;
            }, (p) =>
            {
                if (CheckSendEmail())
                {
                    // The button stays disabled until Worker_RunWorkerCompleted, so clicks cannot
                    // start a second check meanwhile.
                    WindowCur.cmdSendEmail.IsEnabled = false;

                    Worker = new BackgroundWorker();
                    Worker.WorkerReportsProgress = true;
                    Worker.WorkerSupportsCancellation = true;
                    Worker.DoWork += Worker_DoWork;
                    Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
                    Worker.RunWorkerAsync();
                }
            });
        }
        #endregion
    }
}
