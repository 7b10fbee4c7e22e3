/*
 * Backs a WPF window that lists AI account records. Loading fills List from AccountAiModel.
 * AddCommand opens a browser for manual login and saves the account it finds. OptionCommand
 * reopens an existing account's browser profile, and XoaCommand deletes the selected record and
 * its profile folder. Each long operation calls DisableControl on the UI thread, works on a
 * background thread, then returns through WindowCur's Dispatcher to report any error, call
 * EnableControl and reset ProcessDetail. LoadedWindowCommand must set WindowCur before any other
 * command runs. Profile folders sit under "Fb_Profiles" and are named from the record Id by
 * GetProfileNameGeminiById, so the Id links a row to its folder on disk.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Bridetra.DrareTia.ViewModel
{
    public class AccountAiViewModel : BaseViewModel.BaseViewModel
    {
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand AddCommand { get; set; }
        public ICommand TestCommand { get; set; }
        public ICommand XoaCommand { get; set; }
        public ICommand OptionCommand { get; set; }
        /// <summary>
        /// Starts true and is kept current by the Application Activated and Deactivated handlers
        /// attached in the constructor.
        /// </summary>
        private bool _isAppActive = true;
        public bool IsAppActive
        {
            get { return _isAppActive; }
            set
            {
                _isAppActive = value;
                OnPropertyChanged("IsAppActive");
            }
        }
        private ObservableCollection<AccountAi> _List;
        public ObservableCollection<AccountAi> List
        {
            get { return _List; }
            set { _List = value; OnPropertyChanged("List"); }
        }

        private AccountAi _SelectedItem;
        public AccountAi SelectedItem
        {
            get { return _SelectedItem; }
            set { _SelectedItem = value; OnPropertyChanged("SelectedItem"); }
        }
        private string _ProcessDetail;
        public string ProcessDetail
        {
            get => _ProcessDetail;
            set { _ProcessDetail = value; OnPropertyChanged("ProcessDetail"); }
        }

        /// <summary>
        /// Null until LoadedWindowCommand assigns it. DisableControl, EnableControl and every
        /// dispatcher call in this class dereference it.
        /// </summary>
        private AccountAiWindow _WindowCur;
        public AccountAiWindow WindowCur
        {
            get { return _WindowCur; }
            set { _WindowCur = value; OnPropertyChanged("WindowCur"); }
        }

        private string _Title_Window;
        public string Title_Window
        {
            get { return _Title_Window; }
            set { _Title_Window = value; OnPropertyChanged("Title_Window"); }
        }


        /// <summary>
        /// Opens SelectedItem's existing browser profile so the account can be set up again. The
        /// worker thread blocks until OpenProfileForSetupAsync completes. A null SelectedItem
        /// throws inside the try, so the user sees it as the error message instead of a crash.
        /// </summary>
        private void ThietLap()
        {
            DisableControl();
            this.ProcessDetail = "Bắt đầu thiết lập cấu hình tài khoản...";
            new Thread(() =>
            {
                string sError = "";
                try
                {
                    // The path is relative, so the profile folder resolves against the process's
                    // current working directory.
                    string profile = Path.Combine("Fb_Profiles", BridetraLibrary.GetProfileNameGeminiById(SelectedItem.Id));
                    // GetAwaiter().GetResult() rethrows the task's own exception rather than
                    // wrapping it in an AggregateException, so ex.ToString() in the catch shows
                    // the real cause.
                    BridetraAccountAiConnection.OpenProfileForSetupAsync(profile).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    sError = "Thực hiện không thành công!\n" + ex.ToString();
                }

                // The dispatcher must run EnableControl and the message box because they touch
                // window controls. Invoke keeps the worker thread alive until the UI step
                // finishes.
                this.WindowCur.Dispatcher.Invoke(() =>
                {
                    if (!string.IsNullOrEmpty(sError))
                    {
                        MessageBox.Show(sError, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                            MessageBoxButton.OK, MessageBoxImage.Error);

                    }
                    this.EnableControl();
                    this.ProcessDetail = "Đã sẵn sàng!";
                });
            })
            { IsBackground = true }.Start();
        }


        /// <summary>
        /// Runs the manual login flow on a background thread. DangNhapNickGemini catches its own
        /// failures, so this catch only sees exceptions raised outside that method's try block.
        /// </summary>
        private void DangNhapNick()
        {
            DisableControl();
            this.ProcessDetail = "Bắt đầu đăng nhập tài khoản AI...";
            new Thread(() =>
            {
                string sError = "";
                try
                {
                    DangNhapNickGemini().GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    sError = "Đăng nhập không thành công!\n" + ex.ToString();
                }

                this.WindowCur.Dispatcher.Invoke(() =>
                {
                    if (!string.IsNullOrEmpty(sError))
                    {
                        MessageBox.Show(sError, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                            MessageBoxButton.OK, MessageBoxImage.Error);

                    }
                    this.EnableControl();
                    this.ProcessDetail = "Đã sẵn sàng!";
                });
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Shows a notice, creates a new Id and a profile path from it, then waits for
        /// LoginManualAsync. A successful login with both a name and an email is saved and added to
        /// List. Any other outcome ends in a warning or error box, and the failure is logged.
        /// </summary>
        private async Task DangNhapNickGemini()
        {
            AccountAi itemSave;
            MessageBox.Show("Hệ thống sẽ mở trình duyệt để bạn đăng nhập tài khoản!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                            MessageBoxButton.OK, MessageBoxImage.Information);
            try
            {
                // The Id is created before login so the profile folder written during login and
                // the saved record share one Id, which ThietLap and DeleteDataByThread later use
                // to find the folder.
                string Id_Nick = Guid.NewGuid().ToString();
                string profilePath = Path.Combine("Fb_Profiles", BridetraLibrary.GetProfileNameGeminiById(Id_Nick));

                string sError = "";
                // Nothing in this method calls Cancel on the source, so the login runs until
                // LoginManualAsync returns on its own.
                using (System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource())
                {
                    var loginResult = await BridetraAccountAiConnection.LoginManualAsync(
                        entryUrl: "https://gemini.google.com/app",
                        profilePath: profilePath,
                        recoveryEmail: "",
                        cancellationToken: cts.Token,
                        captureSnapshot: true
                    );

                    // A null result counts as a failure, and the null-conditional at the error
                    // message then falls back to a generic reason.
                    if ((loginResult != null) && loginResult.Success)
                    {
                        BridetraLibrary.CreateLogFile($"{"Ten_Tai_Khoan:" + loginResult.Name + "-" + "Email:" + loginResult.Email}", "");
                        // A record is saved only when both Name and Email are non-empty. Otherwise
                        // sError is set and nothing is added to the list.
                        if (string.IsNullOrEmpty(loginResult.Name) || string.IsNullOrEmpty(loginResult.Email))
                        {
                            sError = "Không tìm thấy tên và Email tài khoản";
                        }
                        else
                        {
                            itemSave = await SaveData(Id_Nick, loginResult.Name, loginResult.Email);
                            if (itemSave is not null)
                            {
                                // List is bound to the window, so the add is sent to the
                                // application dispatcher because this code runs on the background
                                // thread started by DangNhapNick.
                                Application.Current.Dispatcher.Invoke(() => { List.Add(itemSave); });
                            }

                        }
                    }
                    else
                    {
                        sError = "Đăng nhập không thành công: " + (loginResult?.Error ?? "không rõ lý do");
                        BridetraLibrary.CreateLogFile($"{sError}", "");
                    }

                    // Both failure branches share this single warning box. After a successful save
                    // sError stays empty and no box appears.
                    if (!string.IsNullOrEmpty(sError))
                    {
                        MessageBox.Show(sError, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                            MessageBoxButton.OK, MessageBoxImage.Warning);

                    }

                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile($"Lỗi: {ex}", "");
                MessageBox.Show($"Lỗi: {ex}", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK, MessageBoxImage.Error);

            }
        }

        /// <summary>
        /// Builds a new AccountAi owned by PublicVariable.PubAccountCurrent, with Phan_Loai 3,
        /// IsActive true and blank status and note, then inserts it. On a failed insert it shows an
        /// error and returns null, which the caller treats as "do not add". The method awaits
        /// nothing, so it completes synchronously.
        /// </summary>
        private async Task<AccountAi> SaveData(string sId, string sName, string sEmail)
        {
            int iLoaiTk = 3;
            AccountAi itemSaveNew = new AccountAi
            {
                Id = sId,
                Id_Acc = PublicVariable.PubAccountCurrent.Id,
                Ten_Tai_Khoan = sName,
                Trang_Thai = "",
                Email = sEmail,
                Phan_Loai = iLoaiTk,
                IsActive = true,
                Ghi_Chu = "",
            };

            bool bResultSaveNew = AccountAiModel.Instance.InsertData(itemSaveNew);
            if (!bResultSaveNew)
            {
                MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            return itemSaveNew;
        }





        /// <summary>
        /// Reads every record from GetListModel on a background thread. It replaces List with a new
        /// collection, whose setter raises the change notification so the bound grid switches to
        /// the new instance.
        /// </summary>
        private void LayDuLieu()
        {
            DisableControl();
            this.ProcessDetail = "Đang lẫy dữ liệu tài khoản AI...";
            new Thread(() =>
            {
                string sError = "";
                try
                {
                    var list = AccountAiModel.Instance.GetListModel().ToList();
                    List = new ObservableCollection<AccountAi>(list);
                }
                catch (Exception ex)
                {
                    sError = "Chương trình gặp lỗi!\n" + ex.ToString();
                    BridetraLibrary.CreateLogFile($"{sError}", "");
                }

                // BeginInvoke queues the UI update and lets the worker thread end without waiting
                // for it.
                this.WindowCur.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!string.IsNullOrEmpty(sError))
                    {
                        MessageBox.Show($"{sError}", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);

                    }
                    this.EnableControl();
                    this.ProcessDetail = "Đã sẵn sàng!";
                }));
            })
            { IsBackground = true }.Start();
        }
        /// <summary>
        /// Locks both control grids and shows the progress bar. EnableControl reverses this. Both
        /// must run on the UI thread.
        /// </summary>
        private void DisableControl()
        {
            WindowCur.grdMainControls.IsEnabled = false;
            WindowCur.proBar.Visibility = Visibility.Visible;
            WindowCur.grdActionButton.IsEnabled = false;
        }
        private void EnableControl()
        {
            WindowCur.grdActionButton.IsEnabled = true;
            WindowCur.grdMainControls.IsEnabled = true;
            WindowCur.proBar.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Returns true only when a row is selected and the user answers Yes. It runs on the UI
        /// thread before any worker starts, so the delete never begins without confirmation.
        /// </summary>
        private bool CheckDeleteData()
        {
            if (this.SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                       MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if ((MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// bResultDelete is captured by the thread lambda and stays false if DeleteData throws,
        /// which leads to the warning branch. The profile path is worked out before the row is
        /// deleted so the folder can be removed afterwards.
        /// </summary>
        private void DeleteDataByThread()
        {
            DisableControl();
            this.ProcessDetail = "Đang chuẩn bị xóa bản ghi đã chọn...";
            bool bResultDelete = false;
            new Thread(() =>
            {
                string extensionProfile = "";
                try
                {
                    extensionProfile = Path.Combine("Fb_Profiles", BridetraLibrary.GetProfileNameGeminiById(SelectedItem.Id));
                    bResultDelete = AccountAiModel.Instance.DeleteData(this.SelectedItem.Id);
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile($"{ex}", "");
                }

                this.WindowCur.Dispatcher.Invoke(() =>
                {
                    // The index is read before removal so selection can move to the row that takes
                    // the deleted one's place. Example: with 5 rows, deleting index 4 leaves Count
                    // 4, so the index is clamped to 3.
                    int i_indexCurrent = this.List.IndexOf(this.SelectedItem);
                    if (bResultDelete)
                    {
                        var itemLocal = this.List.Where(x => x.Id == SelectedItem.Id).FirstOrDefault();
                        if (itemLocal != null)
                        {
                            this.List.Remove(itemLocal);
                        }

                        this.List.Remove(this.SelectedItem);

                        if (i_indexCurrent > (List.Count - 1))
                        {
                            i_indexCurrent = List.Count - 1;
                        }
                        BridetraLibrary.SelectFirstRowDataGrid(WindowCur.dtgMain, i_indexCurrent);
                        try
                        {
                            // The folder is deleted recursively, and any error is swallowed so the
                            // UI is still re-enabled and the message reset below.
                            Directory.Delete(extensionProfile, true);
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                 MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    this.EnableControl();
                    this.ProcessDetail = "Đã sẵn sàng!";
                });
            })
            { IsBackground = true }.Start();
        }


        /// <summary>
        /// Tracks application focus and wires the commands. Every canExecute returns true, and only
        /// LoadedWindowCommand uses its window parameter.
        /// </summary>
        public AccountAiViewModel()
        {
            Application.Current.Activated += (s, e) => IsAppActive = true;
            Application.Current.Deactivated += (s, e) => IsAppActive = false;
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // The as-cast yields null for any other window type, and the later WindowCur calls
                // depend on it not being null.
                WindowCur = p as AccountAiWindow;
                this.Title_Window = "Danh sách tài khoản AI";
                LayDuLieu();
            });
            CloseCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowCur.Close();
            });
            AddCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                DangNhapNick();
            });
            XoaCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                if (CheckDeleteData())
                {
                    DeleteDataByThread();
                }
            });

            OptionCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                ThietLap();
            });
        }


    }
}
