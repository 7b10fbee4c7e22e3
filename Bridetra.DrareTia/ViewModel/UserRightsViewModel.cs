/*
 * Lets an administrator edit one account's per-company and per-menu rights. The window passed to
 * LoadedWindowCommand supplies the account, and both rights lists are loaded on a background
 * thread while progress is shown and inputs are disabled. Saving writes both lists back through
 * UserRightsModel, also off the UI thread, and closes the window only if no error text comes back.
 * Load errors are shown in a message box; save errors are returned as text and shown by the
 * caller.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.ZalneVia.Model;
using UserRights = Bridetra.ZalneVia.DTO.UserRights;
using Bridetra.Lib;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Bridetra.DrareTia.ViewModel
{
    public class UserRightsViewModel : BaseViewModel.BaseViewModel
    {
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Taken from the window on load; its Id keys both rights queries.
        /// </summary>
        private Account _ItemAccount;

        private ObservableCollection<UserRights> _ListAccCom;

        private ObservableCollection<UserRights> _ListAccMenu;

        private string _Title_UserRights;
        private UserRightsWindow _WindowCur;

        public Account ItemAccount
        {
            get { return _ItemAccount; }
            set
            {
                _ItemAccount = value;
                OnPropertyChanged("ItemAccount");
            }
        }

        public ObservableCollection<UserRights> ListAccCom
        {
            get { return _ListAccCom; }
            set
            {
                _ListAccCom = value;
                OnPropertyChanged("ListAccCom");
            }
        }

        public ObservableCollection<UserRights> ListAccMenu
        {
            get { return _ListAccMenu; }
            set
            {
                _ListAccMenu = value;
                OnPropertyChanged("ListAccMenu");
            }
        }

        public string Title_UserRights
        {
            get { return _Title_UserRights; }
            set
            {
                _Title_UserRights = value;
                OnPropertyChanged("Title_UserRights");
            }
        }

        public UserRightsWindow WindowCur
        {
            get { return _WindowCur; }
            set
            {
                _WindowCur = value;
                OnPropertyChanged("WindowCur");
            }
        }

        /// <summary>
        /// The try body returns true before anything can throw, so save is never blocked here.
        /// </summary>
        bool CheckSave()
        {
            try
            {

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("bool CheckSave()" + "\n" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string on success; otherwise it returns the method name and exception
        /// text. Company rights are written before menu rights, so a failure in the second call
        /// leaves the first update in place.
        /// </summary>
        private string LuuDuLieu()
        {
            try
            {
                UserRightsModel.Instance.UpdateCompanyRights(ListAccCom);
                UserRightsModel.Instance.UpdateMenuRights(ListAccMenu);
                return "";
            }
            catch (Exception ex)
            {
                return "string LuuDuLieu()" + "\n" + ex.ToString();
            }
        }

        /// <summary>
        /// The window stays open on failure so the user can retry; controls are re-enabled in both
        /// cases.
        /// </summary>
        private void LuuDuLieuByThread()
        {
            WindowCur.grdProBar.Visibility = System.Windows.Visibility.Visible;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;
            string strSave = "";
            Thread loadThread = new Thread(() =>
            {
                strSave = LuuDuLieu();

                WindowCur.Dispatcher.Invoke(new Action(() =>
                {
                    if (string.IsNullOrEmpty(strSave))
                    {
                        WindowCur.Close();
                    }
                    else
                    {
                        MessageBox.Show(strSave);
                    }
                    WindowCur.grdProBar.Visibility = System.Windows.Visibility.Hidden;
                    WindowCur.grdActionButton.IsEnabled = true;
                    WindowCur.grdMainControls.IsEnabled = true;
                }));
            });
            loadThread.IsBackground = true;
            loadThread.Start();
        }

        bool CheckSaveData()
        {
            return true;
        }

        /// <summary>
        /// Replaces both collections with new ones rather than filling the old ones, so bindings
        /// update through OnPropertyChanged.
        /// </summary>
        private bool NapDuLieu()
        {
            try
            {
                ListAccCom = new ObservableCollection<UserRights>(UserRightsModel.Instance.GetListModel_ByCompany(ItemAccount.Id));
                ListAccMenu = new ObservableCollection<UserRights>(UserRightsModel.Instance.GetListModel_ByMenu(ItemAccount.Id));
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("bool NapDuLieu()" + "\n" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// NapDuLieu's bool result is ignored; the controls are re-enabled even after a load error,
        /// which NapDuLieu already reported.
        /// </summary>
        private void NapDuLieuByThread()
        {
            WindowCur.grdProBar.Visibility = System.Windows.Visibility.Visible;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;
            Thread loadThread = new Thread(() =>
            {
                NapDuLieu();

                WindowCur.Dispatcher.Invoke(new Action(() =>
                {
                    WindowCur.grdProBar.Visibility = System.Windows.Visibility.Hidden;
                    WindowCur.grdActionButton.IsEnabled = true;
                    WindowCur.grdMainControls.IsEnabled = true;
                }));
            });
            loadThread.IsBackground = true;
            loadThread.Start();
        }

        public UserRightsViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // The cast to UserRightsWindow must succeed, since ItemAccount and all grid
                // controls are read from it.
                WindowCur = p as UserRightsWindow;
                ItemAccount = WindowCur.ItemAccount;
                Title_UserRights = String.Format("Phân quyền người sử dụng: {0} ({1})",ItemAccount.Ten_Hien_Thi, ItemAccount.Ten_Dang_Nhap);
                NapDuLieuByThread();
            });

            // CheckSaveData always returns true, so the Save command is always enabled.
            SaveCommand = new RelayCommand<Window>((p) => { return CheckSaveData(); }, (p) =>
            {
                try
                {
                    if (CheckSave())
                    {
                        LuuDuLieuByThread();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            });

            CancelCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                p.Close();
            });
        }
    }
}
