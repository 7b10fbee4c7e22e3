/*
 * Edits one account's rights to companies and menus. When the window loads, a BackgroundWorker
 * reads the companies of the account and of its admin account, plus the account's menu rights. On
 * completion it builds one UserRights row per admin company, ticked when the account already has
 * that company. Saving requires at least one ticked company, then writes company and menu rights
 * on a separate thread and closes the window on success. The progress bar is shown and the control
 * groups are disabled for the duration of each load and save.
 */
using Bridetra.BaseViewModel;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;

namespace Bridetra.ZalneVia.ViewModel
{
    public class UserRightsViewModel : BaseViewModel.BaseViewModel
    {
        #region ==========  VARIABLE DECLARE ==========
        private Account _ItemAccount;
        private ObservableCollection<UserRights> _ListAccCom;
        private ObservableCollection<UserRights> _ListAccMenu;
        private string _Title_UserRights;
        private UserRightsWindow _WindowCur;
        /// <summary>
        /// Companies the account already holds; NapDuLieu fills it and Worker_RunWorkerCompleted
        /// reads it when building rows.
        /// </summary>
        private ObservableCollection<AccountCompany> listAccComTmp;
        /// <summary>
        /// Companies of the account named by Id_Admin; these decide which rows the company list
        /// shows.
        /// </summary>
        private ObservableCollection<AccountCompany> listAccComAdminTmp;
        #endregion *****
        #region ==========  ICommand COMMAND  ==========
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        #endregion *****
        #region ==========  PROPERTY DECLARE  ==========
        public Account ItemAccount
        {
            get => _ItemAccount;
            set
            {
                _ItemAccount = value;
                OnPropertyChanged("ItemAccount");
            }
        }
        public ObservableCollection<UserRights> ListAccCom
        {
            get => _ListAccCom;
            set
            {
                _ListAccCom = value;
                OnPropertyChanged("ListAccCom");
            }
        }
        public ObservableCollection<UserRights> ListAccMenu
        {
            get => _ListAccMenu;
            set
            {
                _ListAccMenu = value;
                OnPropertyChanged("ListAccMenu");
            }
        }
        public string Title_UserRights
        {
            get => _Title_UserRights;
            set
            {
                _Title_UserRights = value;
                OnPropertyChanged("Title_UserRights");
            }
        }
        public UserRightsWindow WindowCur
        {
            get => _WindowCur;
            set
            {
                _WindowCur = value;
                OnPropertyChanged("WindowCur");
            }
        }
        #endregion *****
        #region ==========  PRIVATE FUNCTION  ==========
        /// <summary>
        /// Returns true only when at least one company row is ticked. Any exception, such as
        /// ListAccCom still being null before the load completes, is shown and counts as not
        /// savable.
        /// </summary>
        private bool CheckSave()
        {
            try
            {
                if (ListAccCom.Where(x => x.IsAccess).ToList().Count == 0)
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("bool CheckSave()\n" + ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Returns an empty string on success, or the exception text prefixed with this method's
        /// name; the caller tells the two apart by emptiness. If the menu update throws, the
        /// company update has already been made.
        /// </summary>
        private string LuuDuLieu()
        {
            try
            {
                // CẬP NHẬT CÔNG TY
                UserRightsModel.Instance.UpdateCompanyRights(ListAccCom);
                // CẬP NHẬT CẤU HÌNH MENU
                UserRightsModel.Instance.UpdateMenuRights(ListAccMenu);
                return "";
            }
            catch (Exception ex)
            {
                return "string LuuDuLieu()\n" + ex.ToString();
            }
        }
        private void LuuDuLieuByThread()
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;
            string strSave = "";
            // strSave is written on this thread and read in the dispatcher callback, which runs
            // only after it has been assigned.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                strSave = LuuDuLieu();
                WindowCur.Dispatcher.Invoke(() =>
                {
                    if (string.IsNullOrEmpty(strSave))
                    {
                        // Only a successful save closes the window. On failure the message is
                        // shown and the controls are re-enabled, so the user can retry.
                        WindowCur.Close();
                    }
                    else
                    {
                        MessageBox.Show(strSave);
                    }
                    WindowCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowCur.grdActionButton.IsEnabled = true;
                    WindowCur.grdMainControls.IsEnabled = true;
                });
            })
            { IsBackground = true };
            thread.Start();
        }
        private bool CheckSaveData()
        {
            // Always true, so the Save command can always run; the real check happens in
            // CheckSave.
            return true;
        }
        private bool NapDuLieu()
        {
            try
            {
                // Reads the links for the account and for its admin by their Ids. Any failure is
                // shown here and reported to the worker as false.
                listAccComTmp = new ObservableCollection<AccountCompany>(AccountCompanyModel.Instance.GetListModel_ByIdAccount(ItemAccount.Id));
                listAccComAdminTmp = new ObservableCollection<AccountCompany>(AccountCompanyModel.Instance.GetListModel_ByIdAccount(ItemAccount.Id_Admin));
                // CẤU HÌNH MENU CHỨC NĂNG
                ListAccMenu = new ObservableCollection<UserRights>(UserRightsModel.Instance.GetListModel_ByMenu(ItemAccount.Id));
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("bool NapDuLieu()\n" + ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Replaced by a fresh worker on each load, so its handlers are never attached twice to the
        /// same worker.
        /// </summary>
        private BackgroundWorker Worker = new BackgroundWorker();
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread and fills only the temporary lists and ListAccMenu; the rows
            // for the company list are built later on the window's thread.
            e.Result = NapDuLieu();
        }
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The list is reset before the result check, so a failed load leaves an empty company
            // list rather than an old one.
            ListAccCom = new ObservableCollection<UserRights>();
            if ((e.Result as bool?) != true)
            {
                WindowCur.grdProBar.Visibility = Visibility.Hidden;
                WindowCur.grdActionButton.IsEnabled = true;
                WindowCur.grdMainControls.IsEnabled = true;
                return;
            }
            // Builds one row per admin company. For example, with admin companies A, B and C and
            // an account holding only B, three rows are added and only B has IsAccess true.
            foreach (AccountCompany item in listAccComAdminTmp)
            {
                bool bIsAccess = false;
                if (listAccComTmp.Where(x => x.IdKey_Company == item.IdKey_Company).ToList().Count > 0)
                {
                    bIsAccess = true;
                }
                // IdKey and ObjectOrder both take the admin link's IdKey, and the company is
                // identified by IdKey_Company with ObjectType "COMPANY".
                ListAccCom.Add(new UserRights()
                {
                    IdKey = item.IdKey,
                    Id_Account = ItemAccount.Id,
                    IdKey_Object = item.IdKey_Company,
                    ObjectType = "COMPANY",
                    IsAccess = bIsAccess,
                    RoleAction = "",
                    ObjectOrder = item.IdKey,
                    IsMyReadOnly = false,
                    ObjectName = item.Company_Name
                });
            }
            WindowCur.grdProBar.Visibility = Visibility.Hidden;
            WindowCur.grdActionButton.IsEnabled = true;
            WindowCur.grdMainControls.IsEnabled = true;
        }
        private void NapDuLieuByThread()
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;
            Worker = new BackgroundWorker();
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            Worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
            Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
            Worker.RunWorkerAsync();
        }
        #endregion *****
        public UserRightsViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                WindowCur = p as UserRightsWindow;
                // Takes the account from the window, so the window must set ItemAccount before it
                // loads; the title shows the account's display name and Ten_Dn_Decry.
                ItemAccount = WindowCur.ItemAccount;
                Title_UserRights = string.Format("Phân quyền người sử dụng: {0} ({1})", ItemAccount.Ten_Hien_Thi, ItemAccount.Ten_Dn_Decry);
                NapDuLieuByThread();
            });
            SaveCommand = new RelayCommand<Window>((p) =>
            {
                return CheckSaveData();
            }, (p) =>
            {
                try
                {
                    if (CheckSave())
                    {
                        LuuDuLieuByThread();
                    }
                    else
                    {
                        MessageBox.Show("Có lỗi không thể lưu, cần chọn 1 công ty cho tài khoản này!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            });
            CancelCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                // Closes the window passed as the command parameter without calling LuuDuLieu.
                p.Close();
            });
        }
    }
}
