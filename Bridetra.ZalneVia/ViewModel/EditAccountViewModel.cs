/*
 * Edits an existing account's profile fields and saves them. Loading copies the account into
 * bindable properties, decrypting the login name, then a background thread decides whether the
 * email may be edited. Each field setter can recompute IsEnabledVerify, and that value gates
 * VerifyCommand. A save runs in three stages: synchronous format checks on the UI thread, a
 * BackgroundWorker that checks the login name and email through AccountModel, and then a thread
 * that writes the account. Both threads show the window's progress grid and disable its controls,
 * and restore them through the dispatcher.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows;
using Bridetra.Lib;
using Bridetra.Resource;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.BaseViewModel;

namespace Bridetra.ZalneVia.ViewModel
{
    public class EditAccountViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region[boolean & String]
        /// <summary>
        /// The account being edited; its setter fills the field properties below, and SaveData
        /// writes the edits back into this same instance.
        /// </summary>
        private Account _ItemAccount;
        private string _Email;
        private string _Ghi_Chu;

        private string _Dien_Thoai;
        private string _Ten_Hien_Thi;
        private string _Ten_Dang_Nhap;
        private string _Dia_Chi;

        private string _Title_Window;

        private bool _IsEnabledEmail;

        private bool _IsEnabledVerify;

        /// <summary>
        /// Stays true until the ItemAccount setter finishes, so the setters of Ghi_Chu, Dia_Chi and
        /// Dien_Thoai skip the IsEnabledVerify recompute during the initial load.
        /// </summary>
        private bool isFirst = true;

        /// <summary>
        /// Set by the DoWork handler on the worker thread and read by the RunWorkerCompleted
        /// handler, which runs after DoWork has finished.
        /// </summary>
        string _sMessageErro = "";

        #endregion

        #region[Commands]
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand VerifyCommand { get; set; }

        public ICommand HuyBoCommand { get; set; }
        #endregion
        #region[Properties]
        public Account ItemAccount
        {
            get => _ItemAccount;
            set
            {
                // The required fields (Email, Ten_Hien_Thi, Ten_Dang_Nhap) skip the recompute here
                // because their previous value is still null on the first load. The optional
                // fields skip it because isFirst is cleared only at the end.
                _ItemAccount = value;
                OnPropertyChanged("ItemAccount");
                Email = ItemAccount.Email;
                // Email starts disabled; NapDuLieu enables it only for an account that is not
                // verified.
                IsEnabledEmail = false;
                Ghi_Chu = ItemAccount.Ghi_Chu;
                Ten_Hien_Thi = ItemAccount.Ten_Hien_Thi;
                // The stored login name is encrypted; SaveData encrypts it again, lowercased, when
                // saving.
                Ten_Dang_Nhap = BridetraLibrary.DecryptString(ItemAccount.Ten_Dang_Nhap);
                Dia_Chi = ItemAccount.Dia_Chi;
                Dien_Thoai = ItemAccount.Dien_Thoai;

                isFirst = false;
            }
        }

        public bool IsEnabledVerify
        {
            get => _IsEnabledVerify;
            set
            {
                _IsEnabledVerify = value;
                OnPropertyChanged("IsEnabledVerify");
            }
        }

        public bool IsEnabledEmail
        {
            get => _IsEnabledEmail;
            set
            {
                _IsEnabledEmail = value;
                OnPropertyChanged("IsEnabledEmail");
            }
        }

        public string Email
        {
            get => _Email;
            set
            {
                string preValue = _Email;
                _Email = value;
                OnPropertyChanged("Email");
                // Compares with string.Equals, so null values are allowed. A change away from an
                // empty previous value does not re-evaluate IsEnabledVerify.
                if (!string.Equals(_Email, preValue) && !string.IsNullOrEmpty(preValue))
                {
                    IsEnabledVerify = CheckValidateData();
                }
            }
        }

        public string Dien_Thoai
        {
            get => _Dien_Thoai;
            set
            {
                string preValue = _Dien_Thoai;
                _Dien_Thoai = value;
                OnPropertyChanged("Dien_Thoai");
                // Optional fields enable saving only when the required fields are filled.
                if (!string.Equals(_Dien_Thoai, preValue) && !isFirst)
                {
                    IsEnabledVerify = CheckValidateData();
                }
            }
        }

        public string Dia_Chi
        {
            get => _Dia_Chi;
            set
            {
                string preValue = _Dia_Chi;
                _Dia_Chi = value;
                OnPropertyChanged("Dia_Chi");
                if (!string.Equals(_Dia_Chi, preValue) && !isFirst)
                {
                    IsEnabledVerify = CheckValidateData();
                }
            }
        }

        public string Ten_Dang_Nhap
        {
            get => _Ten_Dang_Nhap;
            set
            {
                string preValue = _Ten_Dang_Nhap;
                _Ten_Dang_Nhap = value;
                OnPropertyChanged("Ten_Dang_Nhap");
                // Unlike Email, this calls Equals on the new value, so the value assigned must not
                // be null.
                if (!_Ten_Dang_Nhap.Equals(preValue) && !string.IsNullOrEmpty(preValue))
                {
                    IsEnabledVerify = CheckValidateData();
                }
            }
        }

        public EditAccountWindow WindowCur
        {
            get => _WindowCur;
            set
            {
                _WindowCur = value;
                OnPropertyChanged("WindowCur");
            }
        }

        public string Ghi_Chu
        {
            get => _Ghi_Chu;
            set
            {
                string preValue = _Ghi_Chu;
                _Ghi_Chu = value;
                OnPropertyChanged("Ghi_Chu");
                if (!string.Equals(_Ghi_Chu, preValue) && !isFirst)
                {
                    IsEnabledVerify = CheckValidateData();
                }
            }
        }

        public string Title_Window
        {
            get => _Title_Window;
            set
            {
                _Title_Window = value;
                OnPropertyChanged("Title_Window");
            }
        }
        public string Ten_Hien_Thi
        {
            get => _Ten_Hien_Thi;
            set
            {
                string preValue = _Ten_Hien_Thi;
                _Ten_Hien_Thi = value;
                OnPropertyChanged("Ten_Hien_Thi");
                // Same pattern as Ten_Dang_Nhap: Equals is called on the new value, which must not
                // be null.
                if (!_Ten_Hien_Thi.Equals(preValue) && !string.IsNullOrEmpty(preValue))
                {
                    IsEnabledVerify = CheckValidateData();
                }
            }
        }
        #endregion

        #region[Method]

        /// <summary>
        /// Result of the last uniqueness check from DoWork; it is reset to false whenever the
        /// completion handler stops the save.
        /// </summary>
        bool _bCheckExistsAccount = false;
        EditAccountWindow _WindowCur;
        /// <summary>
        /// Only the login name, display name and email are required; null or "" in any of them
        /// disables saving. For example, clearing Email to "" returns false.
        /// </summary>
        private bool CheckValidateData()
        {
            if (string.IsNullOrEmpty(Ten_Dang_Nhap) || string.IsNullOrEmpty(Ten_Hien_Thi) || string.IsNullOrEmpty(Email))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called before any background work. The email is format-checked only when it is present,
        /// and any whitespace character rejects the login name, so "an nguyen" fails.
        /// </summary>
        private bool CheckSaveDataOffline()
        {
            if (!string.IsNullOrEmpty(Email)
                && !BridetraLibrary.IsValidEmail(Email))
            {
                MessageBox.Show("Email liên lạc không đúng định dạng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if(Ten_Dang_Nhap.Any(Char.IsWhiteSpace))
            {
                MessageBox.Show("Tên đăng nhập không được chứa khoảng trắng (Dấu cách)!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs on the save thread, so the failure message box is shown from that thread. When the
        /// update fails, ItemAccount still holds the edited values and the method returns null.
        /// </summary>
        private Account SaveData()
        {
            ItemAccount.Ten_Hien_Thi = Ten_Hien_Thi;
            // Lowercasing before encryption matches the value the DoWork check searches for; a
            // login typed as "Admin" is stored as the encryption of "admin".
            ItemAccount.Ten_Dang_Nhap = BridetraLibrary.EncryptString(Ten_Dang_Nhap.ToLower());
            ItemAccount.Dia_Chi = Dia_Chi;
            ItemAccount.Email = Email;
            ItemAccount.Dien_Thoai = Dien_Thoai;
            ItemAccount.Ghi_Chu = Ghi_Chu;

            if (AccountModel.Instance.UpdateData(ItemAccount))
            {
                return ItemAccount;
            }
            else
            {
                MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return null;
        }

        /// <summary>
        /// After the save, the dispatcher callback publishes a successful result as the current
        /// account and disables VerifyCommand until the next edit. It re-enables the controls
        /// whether the save succeeded or not.
        /// </summary>
        private void SaveDataByThread()
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;
            Account itemSave = null;
            System.Threading.Thread t1 = new System.Threading.Thread(() =>
            {
                itemSave = SaveData();
                WindowCur.Dispatcher.Invoke(() =>
                {
                    if (itemSave != null)
                    {
                        PublicVariable.PubAccountCurrent = itemSave;
                        IsEnabledVerify = false;
                    }
                    WindowCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowCur.grdActionButton.IsEnabled = true;
                    WindowCur.grdMainControls.IsEnabled = true;
                });
            })
            {
                // A background thread does not keep the process alive if the window closes
                // mid-save.
                IsBackground = true
            };
            t1.Start();

        }

        /// <summary>
        /// Runs on a background thread. Email is set to disabled first, so an exception from
        /// CheckVerified_ById leaves it disabled, shows the message and returns false.
        /// </summary>
        private bool NapDuLieu()
        {
            try
            {
                IsEnabledEmail = false;
                if (!AccountModel.Instance.CheckVerified_ById(ItemAccount.Id))
                {
                    IsEnabledEmail = true;
                }
                
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("bool NapDuLieu()\n"+ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Uses the same overlay pattern as SaveDataByThread; the result of NapDuLieu is not used.
        /// </summary>
        private void NapDuLieuByThread()
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;
            System.Threading.Thread t1 = new System.Threading.Thread(() =>
            {
                NapDuLieu();
                WindowCur.Dispatcher.Invoke(() =>
                {
                    WindowCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowCur.grdActionButton.IsEnabled = true;
                    WindowCur.grdMainControls.IsEnabled = true;
                });
            })
            {
                IsBackground = true
            };
            t1.Start();

        }
        #endregion

        #region[Background Worker]
        /// <summary>
        /// A new worker is created on each verify, so each instance has its two handlers attached
        /// only once.
        /// </summary>
        private BackgroundWorker Worker = new BackgroundWorker();
        public EditAccountViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                // The order matters: WindowCur must be set before NapDuLieuByThread touches its
                // grids, and ItemAccount must be assigned before NapDuLieu reads its Id. The
                // window passed in must be an EditAccountWindow exposing ItemAccCur.
                WindowCur = p as EditAccountWindow;
                Title_Window = "Cập nhật thông tin tài khoản";
                IsEnabledVerify = false;
                ItemAccount = WindowCur.ItemAccCur;
                NapDuLieuByThread();
            });
            VerifyCommand = new RelayCommand<Window>((p) =>
            {
                // The command is executable only while the required fields are filled and some
                // field has changed since loading or the last successful save.
                return IsEnabledVerify;
            }, (p) =>
            {
                // Format errors are reported synchronously here and start no worker.
                if (CheckSaveDataOffline())
                {
                    Worker = new BackgroundWorker();
                    Worker.WorkerReportsProgress = true;
                    Worker.WorkerSupportsCancellation = true;
                    Worker.DoWork += Worker_CheckCreateAccount_DoWork;
                    Worker.RunWorkerCompleted += Worker_CheckCreateAccount_RunWorkerCompleted;
                    Worker.RunWorkerAsync();
                }
            });
            HuyBoCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            { 
                // Closes the window without saving; edits are kept only if a save already
                // succeeded.
                WindowCur.Close(); 
            });
        }

        /// <summary>
        /// Runs on the worker thread. The login name is checked first and returns early, so at most
        /// one message is produced. The email is compared trimmed and lowercased, while SaveData
        /// stores Email as typed.
        /// </summary>
        private void Worker_CheckCreateAccount_DoWork(object sender, DoWorkEventArgs e)
        {
            _bCheckExistsAccount = false;
            _sMessageErro = "";
            // The login name is lowercased before encryption, so the check compares against a
            // lowercased encrypted value, as SaveData stores it.
            string pass = BridetraLibrary.EncryptString(Ten_Dang_Nhap.ToLower());
            _bCheckExistsAccount = AccountModel.Instance.CheckExist_ByTenDangNhap(pass, ItemAccount.Id);
            if (_bCheckExistsAccount)
            {
                _sMessageErro = "Tên đăng nhập đã tồn tại, vui lòng thử lại!";
                return;
            }
            if (string.IsNullOrEmpty(Email) == false)
            {
                // Both checks pass ItemAccount.Id along with the value being looked up.
                _bCheckExistsAccount = AccountModel.Instance.CheckExistEmail(Email.Trim().ToLower(), ItemAccount.Id);
                if (_bCheckExistsAccount)
                {
                    _sMessageErro = "Email này đã tồn tại, vui lòng thử lại!";
                }
            }
        }

        private void Worker_CheckCreateAccount_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A non-empty _sMessageErro means a uniqueness check failed and nothing is saved. An
            // exception in DoWork lands in e.Error, which is shown and also stops the save.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                     MessageBoxButton.OK, MessageBoxImage.Error);
                _bCheckExistsAccount = false;
                return;
            }
            if (!string.IsNullOrEmpty(_sMessageErro))
            {
                MessageBox.Show(_sMessageErro, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                     MessageBoxButton.OK, MessageBoxImage.Exclamation);
                _bCheckExistsAccount = false;
                return;
            }
            // Reached only when DoWork raised no exception and set no message, so both checks
            // passed.
            SaveDataByThread();
            
        }
        #endregion
    }
}
