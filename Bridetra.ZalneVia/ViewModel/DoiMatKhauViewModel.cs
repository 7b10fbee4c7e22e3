/*
 * A WPF view model for a password-change window. When the window loads, it takes the window's
 * account and decrypts the login name and stored password for later comparison. It gets the old,
 * new and repeated new passwords from PasswordBox change commands. XnDoiMatKhauCommand validates
 * the input, then saves the encrypted new password on a background thread and passes the result
 * back to the UI thread through the window's Dispatcher. WindowCur is set only by
 * LoadedWindowCommand, so that command must run before any other command or background method,
 * since they all dereference it.
 */
#pragma warning disable 168
#pragma warning disable 219
namespace Bridetra.ZalneVia.ViewModel
{
    using Bridetra.BaseViewModel;
    using Bridetra.DrareTia.DTO;
    using Bridetra.DrareTia.Model;
    using Bridetra.Lib;
    using Bridetra.Resource;
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Holds the typed passwords as plain strings in memory, while the account object keeps its
    /// values encrypted.
    /// </summary>
    public class DoiMatKhauViewModel :
              BaseViewModel
    {
        #region PropertyRegion
        private Account _ItemAccount;
        public Account ItemAccount
        {
            get
            {
                return _ItemAccount;
            }

            set
            {
                _ItemAccount = value;
                OnPropertyChanged("ItemAccount");
                // Raises the change for ItemAccount first, then fills the two decrypted fields; a
                // null value throws here because ItemAccount's members are read straight away.
                Ten_Dang_Nhap = Bridetra.Lib.BridetraLibrary.DecryptString(ItemAccount.Ten_Dang_Nhap);
                Mat_Khau_Hien_Thoi = Bridetra.Lib.BridetraLibrary.DecryptString(ItemAccount.Mat_Khau);
            }
        }
        private string _Mat_Khau_Hien_Thoi;
        /// <summary>
        /// Decrypted stored password; CheckPasswordChange compares the typed old password against
        /// it, so it must be non-null by then.
        /// </summary>
        public string Mat_Khau_Hien_Thoi
        {
            get
            {
                return _Mat_Khau_Hien_Thoi;
            }

            set
            {
                _Mat_Khau_Hien_Thoi = value;
                OnPropertyChanged("Mat_Khau_Hien_Thoi");
            }
        }
        private string _Mat_Khau_Cu;
        public string Mat_Khau_Cu
        {
            get
            {
                return _Mat_Khau_Cu;
            }

            set
            {
                _Mat_Khau_Cu = value;
                OnPropertyChanged("Mat_Khau_Cu");
            }
        }
        private string _Lai_Mat_Khau_Moi;
        public string Lai_Mat_Khau_Moi
        {
            get
            {
                return _Lai_Mat_Khau_Moi;
            }

            set
            {
                _Lai_Mat_Khau_Moi = value;
                OnPropertyChanged("Lai_Mat_Khau_Moi");
            }
        }
        private string _Mat_Khau_Moi;
        public string Mat_Khau_Moi
        {
            get
            {
                return _Mat_Khau_Moi;
            }

            set
            {
                _Mat_Khau_Moi = value;
                OnPropertyChanged("Mat_Khau_Moi");
            }
        }
        private string _Ten_Dang_Nhap;
        public string Ten_Dang_Nhap
        {
            get
            {
                return _Ten_Dang_Nhap;
            }

            set
            {
                _Ten_Dang_Nhap = value;
                OnPropertyChanged("Ten_Dang_Nhap");
            }
        }
        private string _Title_Window;
        private DoiMatKhauWindow _WindowCur;
        public DoiMatKhauWindow WindowCur
        {
            get
            {
                return _WindowCur;
            }

            set
            {
                _WindowCur = value;
                OnPropertyChanged("WindowCur");
            }
        }

        public string Title_Window
        {
            get
            {
                return _Title_Window;
            }

            set
            {
                _Title_Window = value;
                OnPropertyChanged("Title_Window");
            }
        }
        #endregion

        #region Command
        public System.Windows.Input.ICommand XnDoiMatKhauCommand { get; set; }
        public System.Windows.Input.ICommand HuyDoiMatKhauCommand { get; set; }
        public System.Windows.Input.ICommand MatKhauCuChangedCommand { get; set; }
        public System.Windows.Input.ICommand MatKhauMoiChangedCommand { get; set; }
        public System.Windows.Input.ICommand LaiMatKhauMoiChangedCommand { get; set; }
        public System.Windows.Input.ICommand LoadedWindowCommand { get; set; }
        #endregion

        #region Function
        /// <summary>
        /// Runs three checks in order and stops at the first failure, showing a warning and
        /// returning false. The checks are: the old password must match the current one, the new
        /// one must differ from the old, and the repeat must match the new. Equals is an ordinal,
        /// case-sensitive comparison. For example, with current "abc", old "abc" and new "abc", the
        /// first check passes and the second fails.
        /// </summary>
        private bool CheckPasswordChange()
        {
            if (!Mat_Khau_Hien_Thoi.Equals(Mat_Khau_Cu))
            {
                MessageBox.Show("Mật khẩu cũ không đúng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (Mat_Khau_Moi.Equals(Mat_Khau_Cu))
            {
                MessageBox.Show("Mật khẩu mới phải khác mật khẩu cũ!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (!Mat_Khau_Moi.Equals(Lai_Mat_Khau_Moi))
            {
                MessageBox.Show("Nhập lại mật khẩu mới không đúng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Written on the worker thread and read inside the Dispatcher callback that the same
        /// thread invokes, so the read always sees that run's result.
        /// </summary>
        private bool _bPassWordChange;
        /// <summary>
        /// Shows the progress bar and locks both control grids before starting the thread, so the
        /// user cannot resubmit while the save is running.
        /// </summary>
        private void SaveDataByThread()
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;

            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;
            new Thread(() =>
            {
                // The login name is lower-cased before encryption, but the new password is not, so
                // password case is kept.
                _bPassWordChange = AccountModel.Instance.PasswordChange(Bridetra.Lib.BridetraLibrary.EncryptString(_Ten_Dang_Nhap.ToLower()), Bridetra.Lib.BridetraLibrary.EncryptString(Mat_Khau_Moi));
                // Dispatcher.Invoke is synchronous, so the worker thread waits here until the UI
                // block finishes.
                WindowCur.Dispatcher.Invoke(() =>
                {
                    if (_bPassWordChange)
                    {
                       MessageBox.Show("Mật khẩu mới đã được đổi thành công!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
                       // Mat_Khau is kept encrypted, as it is stored.
                       PublicVariable.PubAccountCurrent.Mat_Khau = Bridetra.Lib.BridetraLibrary.EncryptString(Mat_Khau_Moi);
                       // The window closes before the grids below are re-enabled, so those lines
                       // still run against the closed window.
                       WindowCur.Close();
                    }
                    else
                    {
                        MessageBox.Show("Đổi mật khẩu không thành công!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    // Runs on both success and failure, so after a failed save the user can edit
                    // and try again.
                    WindowCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowCur.grdActionButton.IsEnabled = true;
                    WindowCur.grdMainControls.IsEnabled = true;
                });
            })
            { IsBackground = true }.Start();
        }
        #endregion

        #region Worker
        private BackgroundWorker Worker = new BackgroundWorker();
        #endregion

        #region Constructor
        public DoiMatKhauViewModel()
        {
            // The parameter must be a DoiMatKhauWindow, because WindowCur is read right after the
            // cast to get ItemAccCur.
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowCur = p as DoiMatKhauWindow;
                Title_Window = "Đổi mật khẩu đăng nhập";
                ItemAccount = WindowCur.ItemAccCur;
                NapDuLieuByThread();
            });

            // CanExecute is false while any of the three inputs is null or empty, so
            // CheckPasswordChange never sees a null typed password.
            XnDoiMatKhauCommand = new RelayCommand<Window>((p) =>
            {
                if (String.IsNullOrEmpty(Mat_Khau_Cu) || String.IsNullOrEmpty(Mat_Khau_Moi) || String.IsNullOrEmpty(Lai_Mat_Khau_Moi))
                {
                    return false;
                }

                return true;
            }, (p) =>
            {
                // If validation fails, it only shows a message; no thread starts and the controls
                // stay enabled.
                if (CheckPasswordChange())
                {
                    SaveDataByThread();
                }
            });
            HuyDoiMatKhauCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                WindowCur.Close();
            });

            // PasswordBox.Password is not a dependency property and cannot be bound, so the view
            // pushes each change through this command and the next two.
            MatKhauCuChangedCommand = new RelayCommand<System.Windows.Controls.PasswordBox>((p) =>
            {
                return true;
            }, (p) =>
            {
                Mat_Khau_Cu = p.Password;
            });

            MatKhauMoiChangedCommand = new RelayCommand<System.Windows.Controls.PasswordBox>((p) =>
            {
                return true;
            }, (p) =>
            {
                Mat_Khau_Moi = p.Password;
            });

            LaiMatKhauMoiChangedCommand = new RelayCommand<System.Windows.Controls.PasswordBox>((p) =>
            {
                return true;
            }, (p) =>
            {
                Lai_Mat_Khau_Moi = p.Password;
            });
        }

        #endregion

        #region Function
        private bool NapDuLieu()
        {
            try
            {

                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("bool NapDuLieu()\n" + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Uses the same lock-then-unlock pattern as SaveDataByThread. The boolean result of
        /// NapDuLieu is ignored, and the controls are re-enabled either way.
        /// </summary>
        private void NapDuLieuByThread()
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;

            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;
            new Thread(() =>
            {
                NapDuLieu();
                // Control changes must happen on the UI thread, so the unlock goes through the
                // window's Dispatcher rather than the worker thread.
                WindowCur.Dispatcher.Invoke(() =>
                {
                    WindowCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowCur.grdActionButton.IsEnabled = true;
                    WindowCur.grdMainControls.IsEnabled = true;
                });
            })
            { IsBackground = true }.Start();
        }

        #endregion



    }
}
#pragma warning restore 168
#pragma warning restore 219
