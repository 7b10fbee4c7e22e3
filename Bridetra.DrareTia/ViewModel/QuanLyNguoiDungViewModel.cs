/*
 * Manages user accounts for a WPF browser window and its dialogs. It loads the logged-in account
 * and, for a network admin, the accounts tied to that admin, then serves add, edit, delete,
 * filter, rights, verification and password-change commands. ListAll holds every loaded account
 * and List holds the rows the grid shows, so filters rebuild List from ListAll while saves and
 * deletes update both. Slow database calls run on threads or BackgroundWorkers, and their results
 * return to the UI through the dispatcher or the worker's completion event. The filter and
 * password dialogs report accept or cancel through flag fields that are read once ShowDialog
 * returns.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.Model;
using Bridetra.ZalneVia.Model;
using Role = Bridetra.ZalneVia.DTO.Role;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Bridetra.DrareTia.DTO;
using static Bridetra.Resource.PublicVariable;
using BrowserListWindow = Bridetra.ZalneVia.BrowserListWindow;
using LocDuLieuWindow = Bridetra.ZalneVia.LocDuLieuWindow;
using DoiMatKhauWindow = Bridetra.ZalneVia.DoiMatKhauWindow;
using VerifiedAccountWindow = Bridetra.BridetraSolution.VerifiedAccountWindow;


namespace Bridetra.DrareTia.ViewModel
{
    public class QuanLyNguoiDungViewModel : BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Row timestamp read when the editor opens on an existing account. CheckSaveDataOffline
        /// compares it with a fresh read and refuses the save if they differ, so changes saved
        /// elsewhere in the meantime are not overwritten.
        /// </summary>
        private string timeStamp = "";
        private bool bHuyGopMa = true;
        /// <summary>
        /// Cancel flag for the filter dialog, resting at true. Only ChapNhanLocCommand sets it
        /// false. FilterData reads it after ShowDialog returns and sets it back to true before
        /// filtering, so a dialog closed any other way applies nothing.
        /// </summary>
        private bool bHuyLoc = true;
        /// <summary>
        /// Same pattern for the password dialog. Worker_CheckPasswordChange_RunWorkerCompleted sets
        /// it false only after the old password checks out, and PasswordChange reads and resets it
        /// once the dialog closes.
        /// </summary>
        private bool bHuyDoiMatKhau = true;
        /// <summary>
        /// Written by Worker_CheckDelete_DoWork on the worker thread and read in its completion
        /// handler. True means the account being deleted is the only admin, which blocks the
        /// delete.
        /// </summary>
        private bool bResultCheckDelete;
        /// <summary>
        /// True when Worker_DoWork finds the login name or the email already taken.
        /// Worker_RunWorkerCompleted then shows _sMessageErro and stops the save.
        /// </summary>
        private bool _bExistsAccount;
        public event SelectedItemHandler SelectedItemEvent;
        /// <summary>
        /// Handles the verification window's email update. The updated Account arrives as sender
        /// and is selected, which also refreshes the form fields through GetDataToVariable. Its
        /// Email and IsVerified are then copied onto the rows with the same Id in both collections.
        /// A null sender is ignored.
        /// </summary>
        private void Viewmodel_CapNhatEmailEvent(object sender, EventArgs e)
        {
            if (sender != null)
            {
                Account itemAccount = sender as Account;
                SelectedItem = itemAccount;
                // Select runs its lambda lazily, so ToList is what makes the assignments happen,
                // and the list it builds is discarded. The same walk then runs over List, the
                // collection the grid shows.
                ListAll.Where(S => S.Id == itemAccount.Id).Select(S =>
                {
                    S.Email = itemAccount.Email;
                    S.IsVerified = itemAccount.IsVerified;
                    return S;
                }).ToList();
                List.Where(S => S.Id == itemAccount.Id).Select(S =>
                {
                    S.Email = itemAccount.Email;
                    S.IsVerified = itemAccount.IsVerified;
                    return S;
                }).ToList();
            }
        }

        #region<<<=====Commands======>>>
        public ICommand LoadedEditWindowCommand { get; set; }
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand AddCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand EditCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand FilterCommand { get; set; }
        public ICommand SelectCommand { get; set; }
        public ICommand MergerCommand { get; set; }
        public ICommand ChapNhanGopMaCommand { get; set; }
        public ICommand HuyGopMaCommand { get; set; }
        public ICommand ChapNhanLocCommand { get; set; }
        public ICommand HuyLocCommand { get; set; }
        public ICommand ThoatLocCommand { get; set; }
        public ICommand PasswordChangeCommand { get; set; }
        public ICommand RoleCommand { get; set; }
        public ICommand MatKhauCuChangedCommand { get; set; }
        public ICommand MatKhauMoiChangedCommand { get; set; }
        public ICommand LaiMatKhauMoiChangedCommand { get; set; }
        public ICommand XnDoiMatKhauCommand { get; set; }
        public ICommand HuyDoiMatKhauCommand { get; set; }
        public ICommand VerifyCommand { get; set; }
        #endregion

        #region<<<=====Source======>>>
        /// <summary>
        /// Every account loaded for this session: the current account first, then, for a network
        /// admin, the accounts returned for that admin. Filters read from here, so this collection
        /// stays complete while List is narrowed.
        /// </summary>
        private ObservableCollection<Account> _ListAll;
        public ObservableCollection<Account> ListAll
        {
            get { return _ListAll; }
            set
            { _ListAll = value; OnPropertyChanged("ListAll"); }

        }
        /// <summary>
        /// Rows shown in the grid, rebuilt from ListAll after each load, filter and filter reset.
        /// The ObservableCollection copy constructor copies references, and Account is a class, so
        /// its items are the same objects as in ListAll.
        /// </summary>
        private ObservableCollection<Account> _List;
        public ObservableCollection<Account> List
        {
            get
            { return _List; }
            set
            { _List = value; OnPropertyChanged("List"); }
        }
        private Account _SelectedItem;
        /// <summary>
        /// Setting a non-null account also copies its values into the form properties through
        /// GetDataToVariable, so selecting a grid row prepares the edit form. Setting null leaves
        /// the previous values in place.
        /// </summary>
        public Account SelectedItem
        {
            get { return _SelectedItem; }
            set
            { _SelectedItem = value; OnPropertyChanged("SelectedItem"); if (SelectedItem != null) GetDataToVariable(); }
        }
        /// <summary>
        /// Role choices for the editor's combo box, reloaded together with the accounts in
        /// LoadDataBrowser.
        /// </summary>
        private ObservableCollection<Role> _ListRole;
        public ObservableCollection<Role> ListRole
        {
            get { return _ListRole; }
            set
            { _ListRole = value; OnPropertyChanged("ListRole"); }
        }
        private Role _SelectedRole;
        public Role SelectedRole
        {
            get { return _SelectedRole; }
            set
            { _SelectedRole = value; OnPropertyChanged("SelectedRole"); }
        }
        private ObservableCollection<MergerList> _ListGopNew;
        public ObservableCollection<MergerList> ListGopNew
        {
            get
            { return _ListGopNew; }
            set { _ListGopNew = value; OnPropertyChanged("ListGopNew"); }
        }
        private MergerList _SelectedGopNew;
        public MergerList SelectedGopNew
        {
            get
            { return _SelectedGopNew; }
            set { _SelectedGopNew = value; OnPropertyChanged("SelectedGopNew"); }
        }
        /// <summary>
        /// Clauses accepted through the filter dialog. FilterData creates the collection on first
        /// use and appends one entry per accepted filter. HuyLocCommand is enabled only while it
        /// holds at least one entry, and it clears the collection when it restores the full list.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListClauseFilter;
        public ObservableCollection<FieldFilter> ListClauseFilter
        {
            get
            {
                return _ListClauseFilter;
            }
            set { _ListClauseFilter = value; OnPropertyChanged("ListClauseFilter"); }
        }
        /// <summary>
        /// Fields offered by the filter dialog, rebuilt on each FilterData call from the grid's
        /// text columns. A field is matched by Ten against a column header and filtered by Ma as a
        /// property name, which comes from the column's binding path.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListFieldFilter;
        public ObservableCollection<FieldFilter> ListFieldFilter
        {
            get
            {
                return _ListFieldFilter;
            }
            set { _ListFieldFilter = value; OnPropertyChanged("ListFieldFilter"); }
        }
        private FieldFilter _SelectedFieldFilter;
        public FieldFilter SelectedFieldFilter
        {
            get { return _SelectedFieldFilter; }
            set { _SelectedFieldFilter = value; OnPropertyChanged("SelectedFieldFilter"); }
        }

        private string _Ghi_Chu;
        public string Ghi_Chu
        {
            get { return _Ghi_Chu; }
            set
            { _Ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); }
        }
        private int _CreatedBy;
        public int CreatedBy
        {
            get
            { return _CreatedBy; }
            set { _CreatedBy = value; OnPropertyChanged("CreatedBy"); }
        }
        private int _ModifiedBy;
        public int ModifiedBy
        {
            get
            { return _ModifiedBy; }
            set { _ModifiedBy = value; OnPropertyChanged("ModifiedBy"); }
        }
        /// <summary>
        /// Visible only when the browser window opens as a lookup, set from its BrowserListType in
        /// LoadedWindowCommand.
        /// </summary>
        private Visibility _VisibleLookUp;
        public Visibility VisibleLookUp
        {
            get { return _VisibleLookUp; }
            set { _VisibleLookUp = value; OnPropertyChanged("VisibleLookUp"); }
        }
        /// <summary>
        /// Editor window currently open, handed over by LoadedEditWindowCommand. CheckValidateData
        /// treats null as not ready, and the save path reads its EnumDataAction to choose between
        /// insert and update.
        /// </summary>
        private EditorListWindow _WindowEditorCur;
        public EditorListWindow WindowEditorCur
        {
            get { return _WindowEditorCur; }
            set { _WindowEditorCur = value; }
        }
        /// <summary>
        /// Browser window this view model serves, set when it loads. Commands use it for the
        /// progress bar, the action buttons and the grid, and as the owner of dialogs.
        /// </summary>
        private BrowserListWindow _WindowBrowserCur;
        public BrowserListWindow WindowBrowserCur
        {
            get { return _WindowBrowserCur; }
            set { _WindowBrowserCur = value; }
        }
        private string _Title_Edit;
        public string Title_Edit
        {
            get { return _Title_Edit; }
            set
            { _Title_Edit = value; OnPropertyChanged("Title_Edit"); }
        }
        private string _Title_Browser;
        public string Title_Browser
        {
            get { return _Title_Browser; }
            set
            { _Title_Browser = value; OnPropertyChanged("Title_Browser"); }
        }
        private string _Ten_Gop_Old;
        public string Ten_Gop_Old
        {
            get { return _Ten_Gop_Old; }
            set
            { _Ten_Gop_Old = value; OnPropertyChanged("Ten_Gop_Old"); }
        }
        private string _Ma_Gop_Old;
        public string Ma_Gop_Old
        {
            get { return _Ma_Gop_Old; }
            set
            { _Ma_Gop_Old = value; OnPropertyChanged("Ma_Gop_Old"); }
        }

        /// <summary>
        /// Text typed into the filter dialog. Matching is a case-insensitive substring test against
        /// the chosen field.
        /// </summary>
        private string _Gia_Tri_Loc;
        public string Gia_Tri_Loc
        {
            get { return _Gia_Tri_Loc; }
            set
            { _Gia_Tri_Loc = value; OnPropertyChanged("Gia_Tri_Loc"); }
        }

        /// <summary>
        /// Id of the account under edit. GetDataToVariable copies it from the selected row,
        /// SaveData replaces it with a new GUID on create, and Worker_DoWork passes it to the
        /// uniqueness checks on modify.
        /// </summary>
        private string _Id;
        public string Id
        {
            get { return _Id; }
            set
            { _Id = value; OnPropertyChanged("Id"); }
        }
        private string _Id_Role;
        public string Id_Role
        {
            get { return _Id_Role; }
            set
            { _Id_Role = value; OnPropertyChanged("Id_Role"); }
        }
        private string _Ten_Dang_Nhap;
        public string Ten_Dang_Nhap
        {
            get { return _Ten_Dang_Nhap; }
            set
            { _Ten_Dang_Nhap = value; OnPropertyChanged("Ten_Dang_Nhap"); }
        }
        private string _Mat_Khau;
        public string Mat_Khau
        {
            get { return _Mat_Khau; }
            set
            { _Mat_Khau = value; OnPropertyChanged("Mat_Khau"); }
        }
        private string _Ten_Hien_Thi;
        public string Ten_Hien_Thi
        {
            get { return _Ten_Hien_Thi; }
            set
            { _Ten_Hien_Thi = value; OnPropertyChanged("Ten_Hien_Thi"); }
        }
        private string _Dien_Thoai;
        public string Dien_Thoai
        {
            get { return _Dien_Thoai; }
            set
            { _Dien_Thoai = value; OnPropertyChanged("Dien_Thoai"); }
        }
        private string _Email;
        public string Email
        {
            get { return _Email; }
            set
            { _Email = value; OnPropertyChanged("Email"); }
        }

        private string _Dia_Chi;
        public string Dia_Chi
        {
            get { return _Dia_Chi; }
            set
            { _Dia_Chi = value; OnPropertyChanged("Dia_Chi"); }
        }

        /// <summary>
        /// Repeat of Mat_Khau on the create form. CheckValidateData requires both to be non-empty,
        /// and CheckSaveDataOffline requires them to match exactly.
        /// </summary>
        private string _Lai_Mat_Khau;
        public string Lai_Mat_Khau
        {
            get
            { return _Lai_Mat_Khau; }
            set
            { _Lai_Mat_Khau = value; OnPropertyChanged("Lai_Mat_Khau"); }
        }
        /// <summary>
        /// Shown only when the browser window's IsMergerCode is set.
        /// </summary>
        private Visibility _VisibleMerger;
        public Visibility VisibleMerger
        {
            get { return _VisibleMerger; }
            set
            { _VisibleMerger = value; OnPropertyChanged("VisibleMerger"); }
        }

        /// <summary>
        /// The three password-change fields are filled by the PasswordBox commands rather than by
        /// bindings, because PasswordBox.Password is not a dependency property and cannot be a WPF
        /// binding target.
        /// </summary>
        private string _Mat_Khau_Moi;
        public string Mat_Khau_Moi
        {
            get { return _Mat_Khau_Moi; }
            set
            { _Mat_Khau_Moi = value; OnPropertyChanged("Mat_Khau_Moi"); }
        }
        private string _Lai_Mat_Khau_Moi;
        public string Lai_Mat_Khau_Moi
        {
            get
            { return _Lai_Mat_Khau_Moi; }
            set
            { _Lai_Mat_Khau_Moi = value; OnPropertyChanged("Lai_Mat_Khau_Moi"); }
        }
        private string _Mat_Khau_Cu;
        public string Mat_Khau_Cu
        {
            get { return _Mat_Khau_Cu; }
            set
            { _Mat_Khau_Cu = value; OnPropertyChanged("Mat_Khau_Cu"); }
        }
        private Visibility _VisibleVerify;
        public Visibility VisibleVerify
        {
            get { return _VisibleVerify; }
            set { _VisibleVerify = value; OnPropertyChanged("VisibleVerify"); }
        }
        private Visibility _VisibleResetDefault;
        public Visibility VisibleResetDefault
        {
            get { return _VisibleResetDefault; }
            set
            { _VisibleResetDefault = value; OnPropertyChanged("VisibleResetDefault"); }
        }
        private Visibility _VisibleSetDefault;
        public Visibility VisibleSetDefault
        {
            get { return _VisibleSetDefault; }
            set { _VisibleSetDefault = value; OnPropertyChanged("VisibleSetDefault"); }
        }

        private bool _IsVerified;
        public bool IsVerified
        {
            get { return _IsVerified; }
            set { _IsVerified = value; OnPropertyChanged("IsVerified"); }
        }
        /// <summary>
        /// Password dialog handling the current change. XnDoiMatKhauCommand stores it so the worker
        /// completion handlers can re-enable its buttons and close it. PasswordChange reaches it
        /// again after ShowDialog returns.
        /// </summary>
        private DoiMatKhauWindow _WindowDoiMatKhau;
        public DoiMatKhauWindow WindowDoiMatKhau
        {
            get { return _WindowDoiMatKhau; }
            set
            { _WindowDoiMatKhau = value; OnPropertyChanged("WindowDoiMatKhau"); }
        }
        #endregion

        #region<<<=====Contructor======>>>
        /// <summary>
        /// Builds every command. Each RelayCommand takes a CanExecute predicate first and then the
        /// action. Nothing is loaded here: data arrives when the browser window's Loaded fires
        /// LoadedWindowCommand.
        /// </summary>
        public QuanLyNguoiDungViewModel()
        {
            #region<<<=====Command=Loaded_Browser===>>>
            // Runs when the browser window loads, and the parameter must be a BrowserListWindow
            // because its members are read at once. The visibilities are set before the threaded
            // load starts, so the toolbar matches the window's mode while the grid is still
            // filling.
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; },
            (p) =>
            {
                WindowBrowserCur = p as BrowserListWindow;
                if (WindowBrowserCur.BrowserListType == BridetraEnumBrowserListType.LOOKUP_EDIT)
                    VisibleLookUp = Visibility.Visible;
                else
                    VisibleLookUp = Visibility.Collapsed;
                if (WindowBrowserCur.IsMergerCode)
                    VisibleMerger = Visibility.Visible;
                else
                    VisibleMerger = Visibility.Collapsed;
                // Both default buttons are hidden on this screen.
                VisibleResetDefault = VisibleSetDefault = Visibility.Collapsed;
                LoadDataBrowserByThread();
                BridetraLibrary.GetResourceLanguage(p, System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                Title_Browser = "Quản lý người sử dụng: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, F8-Xóa, Esc-Thoát";
                WindowBrowserCur.grdWindow_Info.Visibility = Visibility.Collapsed;
                // Records that the user-management view was opened.
                EventLogModel.Instance.InsertData("QuanLyNguoiDungViewCommand");
            });
            #endregion
            #region<<<=====Command=Add===>>>
            // Only a network admin may add accounts. The selected row's values are copied first.
            // LoadedEditWindowCommand then blanks the name, password, address, phone and email
            // fields for a create, while Ghi_Chu and the role keep the selected row's values.
            AddCommand = new RelayCommand<object>((p) => 
            {
                if (PublicVariable.PubUserRoleCurrent != BridetraEnumRole.AMIN_NETWORK)
                    return false;
                return true;
            },
            (p) =>
            {
                GetDataToVariable();
                // The editor receives the action to perform and the browser as its parent.
                // LoadedEditWindowCommand later reads this action back from the window's
                // EnumDataAction.
                EditorListWindow frmEditor = new EditorListWindow(BridetraEnumDataAction.CREATED_DATA, WindowBrowserCur);
                frmEditor.Show();
            });
            #endregion
            #region<<<=====Command=Edit===>>>
            // Always enabled, so the grid's double-click handler can reach it. A missing selection
            // is reported with a message instead of disabling the command.
            EditCommand = new RelayCommand<object>((p) => { return true; },
            (p) =>
            {
                if (SelectedItem == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                GetDataToVariable();
                EditorListWindow frmEditor = new EditorListWindow(BridetraEnumDataAction.MODIFIED_DATA, WindowBrowserCur);
                frmEditor.Show();
            });
            #endregion
            #region<<<=====Command=Delete===>>>
            // Only a network admin may delete. CheckDeleteData requires a selection and a
            // confirmation. A row with the admin role then goes through a worker check that it is
            // not the only admin, while any other row is deleted at once.
            DeleteCommand = new RelayCommand<object>((p) => 
            {
                if (PublicVariable.PubUserRoleCurrent != BridetraEnumRole.AMIN_NETWORK)
                    return false;
                return true;
            },
            (p) =>
            {
                if (CheckDeleteData())
                    if (short.Parse(SelectedItem.Id_Role) == (short)BridetraEnumRole.AMIN_NETWORK)
                    {
                        // The progress bar and the disabled buttons stay until the completion
                        // handler, which either warns or hands off to DeleteDataByThread.
                        WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
                        WindowBrowserCur.grdActionButton.IsEnabled = false;
                        // Reset so a result left from an earlier check cannot carry into this one.
                        bResultCheckDelete = false;
                        // A fresh worker for each run. Handlers attached to an earlier instance
                        // stay on that instance, so they never fire twice on the new one.
                        Worker = new BackgroundWorker();
                        Worker.WorkerReportsProgress = true;
                        Worker.WorkerSupportsCancellation = true;
                        Worker.DoWork += new DoWorkEventHandler(Worker_CheckDelete_DoWork);
                        Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_CheckDelete_RunWorkerCompleted);
                        Worker.RunWorkerAsync();
                    }
                    else
                        DeleteDataByThread();
            });
            #endregion
            #region<<<=====Command=Filter===>>>
            // Opens the filter dialog; FilterData blocks until it closes.
            FilterCommand = new RelayCommand<object>((p) => { return true; },
            (p) =>
            {
                FilterData();
            });
            #endregion
            #region<<<=====Command=Close===>>>
            CloseCommand = new RelayCommand<object>((p) => { return true; },
            (p) =>
            {
                WindowBrowserCur.Close();
            });
            #endregion
            #region<<<=====Command=Refresh===>>>
            // Reloads both collections from the database. This also drops any filter shown in the
            // grid, since List is rebuilt from the fresh ListAll, while ListClauseFilter keeps its
            // entries.
            RefreshCommand = new RelayCommand<Window>((p) => { return true; },
            (p) =>
            {
                LoadDataBrowserByThread();
            });
            #endregion

            #region<<<=====Command=Password_Change===>>>
            // Enabled only with a row selected, although PasswordChange opens the dialog for the
            // logged-in account.
            PasswordChangeCommand = new RelayCommand<Window>((p) => 
            {
                if (SelectedItem == null)
                    return false;
                return true;
            },
            (p) =>
            {
                PasswordChange();
            });
            #endregion
            #region<<<=====Command=User_Rights===>>>
            // Rights can be edited only by a network admin, only with a row selected, and never on
            // an admin-role row. The role is compared as text against the enum's number.
            RoleCommand = new RelayCommand<Window>((p) => 
            {
                if (PublicVariable.PubUserRoleCurrent != BridetraEnumRole.AMIN_NETWORK)
                    return false;
                if (SelectedItem == null)
                    return false;
                if (SelectedItem.Id_Role == ((int)BridetraEnumRole.AMIN_NETWORK).ToString())
                    return false;
                return true;
            },
            (p) =>
            {
                UserRightsWindow frmEditor = new UserRightsWindow(SelectedItem);
                frmEditor.Show();
            });
            #endregion

            #region<<<=====Command=Loaded_Editor===>>>
            // Runs when an editor window loads, and the parameter must be an EditorListWindow. For
            // a create the text fields start blank. For a modify the row's timestamp is captured,
            // so CheckSaveDataOffline can detect changes saved elsewhere before this save.
            LoadedEditWindowCommand = new RelayCommand<Window>((p) => { return true; },
            (p) =>
            {
                BridetraLibrary.GetResourceLanguage(p, System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                WindowEditorCur = p as EditorListWindow;

                if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.CREATED_DATA)
                {
                    Title_Edit = "Thêm người dùng mới";
                    Ten_Dang_Nhap = "";
                    Lai_Mat_Khau = "";
                    Mat_Khau = "";
                    Ten_Hien_Thi = "";
                    Dia_Chi = "";
                    Dien_Thoai = "";
                    Email = "";
                }
                else
                {
                    timeStamp = DataProvider.Instance.GetTimestamp("Ght_Account", "Id", SelectedItem.Id);
                    Title_Edit = "Sửa người dùng";
                }
                Layout.LoadStructureGridEditor(WindowEditorCur);
                ShowDataComboBox(WindowEditorCur);
                BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtTen_Dang_Nhap");
            });
            #endregion
            #region<<<=====Command=SaveData===>>>
            // CheckValidateData doubles as CanExecute, so Save stays disabled until the required
            // fields are filled. The action runs the local checks, then a worker checks the login
            // name and email against the database, and only after that does SaveDataByThread
            // write.
            SaveCommand = new RelayCommand<Window>((p) => { return CheckValidateData(); },
            (p) =>
            {
                if (CheckSaveDataOffline())
                {
                    WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
                    WindowEditorCur.grdActionButton.IsEnabled = false;
                    WindowEditorCur.grdMainControls.IsEnabled = false;
                    Worker = new BackgroundWorker();
                    Worker.WorkerReportsProgress = true;
                    Worker.WorkerSupportsCancellation = true;
                    Worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
                    Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
                    Worker.RunWorkerAsync();
                }
            });
            #endregion
            #region<<<===Command=CloseEditor===>>
            // Closes the editor without saving; the view model fields keep whatever was typed.
            CancelCommand = new RelayCommand<object>((p) => { return true; },
            (p) =>
            {
                WindowEditorCur.Close();
            });
            #endregion

            #region<<<===Command=HuyLoc===>>
            // Resets the filter: closes the dialog, rebuilds List from every loaded account and
            // clears the clause list. bHuyLoc stays true, so FilterData returns without filtering
            // again.
            HuyLocCommand = new RelayCommand<Window>((p) => 
            {
                if (ListClauseFilter.Count == 0)
                    return false;
                return true;
            },
            (p) =>
            {
                (p as LocDuLieuWindow).Close();
                List = new ObservableCollection<Account>(ListAll);
                ListClauseFilter.Clear();
                bHuyLoc = true;
            });
            #endregion
            #region<<<==Command=ThoatLoc===>>
            // Closes the filter dialog and leaves the grid unchanged.
            ThoatLocCommand = new RelayCommand<Window>((p) => { return true; },
            (p) =>
            {
                (p as LocDuLieuWindow).Close();
                bHuyLoc = true;
            });
            #endregion
            #region<<<=Command=ChapNhanLoc===>>
            // Enabled only with a field chosen and a value typed, and the action repeats both
            // checks with warnings. Setting bHuyLoc false after the close tells FilterData, which
            // is still waiting on ShowDialog, to apply the filter.
            ChapNhanLocCommand = new RelayCommand<Window>((p) => 
            {
                if (SelectedFieldFilter == null || string.IsNullOrEmpty(Gia_Tri_Loc))
                    return false;
                return true;
            },
            (p) =>
            {
                if (String.IsNullOrEmpty(Gia_Tri_Loc))
                {
                    MessageBox.Show("Không có giá trị cần lọc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (SelectedFieldFilter == null)
                {
                    MessageBox.Show("Không có thông tin trường cần lọc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                (p as LocDuLieuWindow).Close();
                bHuyLoc = false;
            });
            #endregion

            #region<<<===Command=XnDoiMatKhau===>>
            // Confirm button of the password dialog, enabled once all three fields hold text. The
            // local checks run first, then a worker verifies the old password against the
            // database, and its completion handler closes the dialog on success.
            XnDoiMatKhauCommand = new RelayCommand<Window>((p) => 
            {
                if (String.IsNullOrEmpty(Mat_Khau_Cu) || String.IsNullOrEmpty(Mat_Khau_Moi) || String.IsNullOrEmpty(Lai_Mat_Khau_Moi))
                    return false;
                return true;
            },
            (p) =>
            {
                WindowDoiMatKhau = p as DoiMatKhauWindow;
                if (CheckPasswordChange())
                {
                    WindowDoiMatKhau.cmdChapNhan.IsEnabled = false;
                    WindowDoiMatKhau.cmdHuyBo.IsEnabled = false;
                    Worker = new BackgroundWorker();
                    Worker.WorkerReportsProgress = true;
                    Worker.WorkerSupportsCancellation = true;
                    Worker.DoWork += new DoWorkEventHandler(Worker_CheckPasswordChange_DoWork);
                    Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_CheckPasswordChange_RunWorkerCompleted);
                    Worker.RunWorkerAsync();
                }
            });
            #endregion
            #region<<<=====CommandHuyDoiMatKhau=====>>>
            // Cancel leaves bHuyDoiMatKhau true, so PasswordChange does nothing after the dialog
            // closes.
            HuyDoiMatKhauCommand = new RelayCommand<Window>((p) => { return true; },
            (p) =>
            {
                (p as DoiMatKhauWindow).Close();
                bHuyDoiMatKhau = true;
            });
            #endregion

            #region<<<===Command=MatKhauCuChanged==>>
            // Each change event pushes the box's current text into the matching property.
            MatKhauCuChangedCommand = new RelayCommand<PasswordBox>((p) => { return true; },
            (p) =>
            {
                Mat_Khau_Cu = p.Password;
            });
            #endregion
            #region<<<=Command=MatKhauMoiChanged===>>
            MatKhauMoiChangedCommand = new RelayCommand<PasswordBox>((p) => { return true; },
            (p) =>
            {
                Mat_Khau_Moi = p.Password;
            });
            #endregion

            #region<<<====Command=LaiMatKhauChanged=>>
            LaiMatKhauMoiChangedCommand = new RelayCommand<PasswordBox>((p) => { return true; },
            (p) =>
            {
                Lai_Mat_Khau_Moi = p.Password;
            });
            #endregion
            #region<<<====Command=VerifyCommand=>>
            // Verification is allowed only on the logged-in account's own row. The dialog receives
            // PubAccountCurrent, and its email-update event is routed to
            // Viewmodel_CapNhatEmailEvent, so the grid shows the new email and verified state
            // without a reload.
            VerifyCommand = new RelayCommand<Window>((p) =>
            {
                return SelectedItem != null && SelectedItem.Id.Equals(PublicVariable.PubAccountCurrent.Id);
            },
            (p) =>
            {
                if (SelectedItem == null)
                {
                    MessageBox.Show("Bạn chưa chọn tài khoản cần xác thực!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                VerifiedAccountWindow frmVerify = new VerifiedAccountWindow(PublicVariable.PubAccountCurrent);
                frmVerify.Viewmodel.CapNhatEmailEvent += Viewmodel_CapNhatEmailEvent;
                frmVerify.Owner = WindowBrowserCur;
                frmVerify.ShowInTaskbar = false;
                frmVerify.ShowDialog();
            });
            #endregion
        }
        #endregion

        #region<<<=====FUNCTIONS=====>>>
        /// <summary>
        /// The browser window hands its grid's double click here: it opens the selected account
        /// for editing.
        /// </summary>
        public void dtgMain_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (EditCommand.CanExecute(null))
                EditCommand.Execute(null);
        }
        /// <summary>
        /// Copies the selected account into the form properties and resolves its Role object from
        /// Id_Role. It is called from the SelectedItem setter and before the editor opens.
        /// </summary>
        private void GetDataToVariable()
        {
            if (SelectedItem != null)
            {
                Id = SelectedItem.Id;
                Id_Role = SelectedItem.Id_Role;
                SelectedRole = RoleModel.Instance.GetItemModel_ById(Id_Role);
                Ten_Hien_Thi = SelectedItem.Ten_Hien_Thi;
                Ten_Dang_Nhap = SelectedItem.Ten_Dang_Nhap;
                Mat_Khau = SelectedItem.Mat_Khau;
                Dien_Thoai = SelectedItem.Dien_Thoai;
                Email = SelectedItem.Email;
                Dia_Chi = SelectedItem.Dia_Chi;
                Ghi_Chu = SelectedItem.Ghi_Chu;
                CreatedBy = SelectedItem.CreatedBy;
                ModifiedBy = SelectedItem.ModifiedBy;
                IsVerified = SelectedItem.IsVerified;
            }
        }
        /// <summary>
        /// Resets SelectedRole from the selected row, then fills the editor's role combo box with
        /// ListRole and that selection. With no row selected, whatever SelectedRole already holds
        /// is shown.
        /// </summary>
        private void ShowDataComboBox(EditorListWindow f)
        {
            if (SelectedItem != null)
                SelectedRole = RoleModel.Instance.GetItemModel_ById(SelectedItem.Id_Role);
            DrareTiaLib.ShowDataComboBox(f.grdMainControls, SelectedRole, ListRole, BridetraEnumListName.ROLE, false, false);
        }
        #region<<<=====Browser Functions=======>>>
        /// <summary>
        /// Fills ListAll and ListRole, running on the background thread started by
        /// LoadDataBrowserByThread. Login names are stored encrypted and are decrypted here for
        /// display; SaveData encrypts them again before writing.
        /// </summary>
        private void LoadDataBrowser()
        {
            ListAll = new ObservableCollection<Account>();
            #region<<<=====Thêm tài khoản hiện thời vào và quản trị nếu có=======>>>
            // The logged-in account always comes first. Its login name is decrypted on a copy, so
            // PubAccountCurrent keeps the encrypted name the rest of the program reads.
            Account itemAccountCur = Newtonsoft.Json.JsonConvert.DeserializeObject<Account>(Newtonsoft.Json.JsonConvert.SerializeObject(PublicVariable.PubAccountCurrent));
            itemAccountCur.Ten_Dang_Nhap = BridetraLibrary.DecryptString(itemAccountCur.Ten_Dang_Nhap);
            ListAll.Add(itemAccountCur);
            // Other accounts appear only for a network admin; anyone else sees just their own row.
            if (PublicVariable.PubUserRoleCurrent == BridetraEnumRole.AMIN_NETWORK)
                foreach (Account it in new ObservableCollection<Account>(AccountModel.Instance.GetListModel_ByIdAdmin(PublicVariable.PubAccountCurrent.Id)))
                {
                    it.Ten_Dang_Nhap = BridetraLibrary.DecryptString(it.Ten_Dang_Nhap);
                    ListAll.Add(it);
                }
            #endregion
            ListRole = new ObservableCollection<Role>(RoleModel.Instance.GetListModel());
        }
        /// <summary>
        /// Shows the progress bar and disables the action buttons, loads on a background thread,
        /// then returns through the dispatcher to publish List, build the grid columns and select
        /// the first row. IsBackground keeps the thread from holding the process open if the window
        /// closes during the load.
        /// </summary>
        private void LoadDataBrowserByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            Thread thread = new Thread(() =>
            {
                try
                {
                    LoadDataBrowser();
                }
                catch (Exception ex)
                {
                    // A failed load is logged; the list keeps what it held, or starts empty.
                    BridetraLibrary.CreateLogFile(ex.ToString());
                    ListAll = ListAll ?? new ObservableCollection<Account>();
                }
                WindowBrowserCur.Dispatcher.Invoke(new Action(() =>
                {
                    // List becomes a fresh copy of ListAll, so any filter shown before the reload
                    // is gone.
                    List = new ObservableCollection<Account>(ListAll);
                    Layout.LoadStructureDataGridBrowser(WindowBrowserCur, "");
                    BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, 0);
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                }));
            });
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion
        #region<<<=====Browser Functions=======>>>
        #region<<<=====Editor Functions===>>>
        /// <summary>
        /// Save's CanExecute. A create needs the login name, password, its repeat and the display
        /// name. A modify needs the login name, the display name and a selection. Checks that need
        /// a message or the database wait for CheckSaveDataOffline and the worker.
        /// </summary>
        private bool CheckValidateData()
        {
            // The Save button asks before the editor's Loaded has handed its window over.
            if (WindowEditorCur == null)
                return false;
            if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.CREATED_DATA)
            {
                if (string.IsNullOrEmpty(Ten_Dang_Nhap) || string.IsNullOrEmpty(Ten_Dang_Nhap) || string.IsNullOrEmpty(Mat_Khau) || string.IsNullOrEmpty(Mat_Khau) || string.IsNullOrEmpty(Ten_Hien_Thi) || string.IsNullOrEmpty(Ten_Hien_Thi) || string.IsNullOrEmpty(Lai_Mat_Khau) || string.IsNullOrEmpty(Lai_Mat_Khau))
                    return false;
            }
            else if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.MODIFIED_DATA)
            {
                if (string.IsNullOrEmpty(Ten_Dang_Nhap) || string.IsNullOrEmpty(Ten_Hien_Thi) || SelectedItem == null)
                    return false;
                IEnumerable<Account> find = List.Where(x => x.Id == SelectedItem.Id);
                if (find != null)
                {
                    int ibi = find.Count();
                    return true;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks that show a message and stop the save, in this order. For a modify, the stored
        /// timestamp must still equal the one taken when the editor opened. A role must be chosen,
        /// and a non-empty email must pass IsValidEmail. The trimmed login name may not contain a
        /// space. For a create, the password and its repeat must match exactly, case included.
        /// </summary>
        private bool CheckSaveDataOffline()
        {
            if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.MODIFIED_DATA)
            {
                // Example: the editor opened with timestamp A, then another user saved and the row
                // now reads B. A does not equal B, so this save is refused until the editor is
                // reopened.
                if (!DataProvider.Instance.GetTimestamp("Ght_Account", "Id", SelectedItem.Id).Equals(timeStamp))
                {
                    MessageBox.Show("Bản ghi này đã có sự thay đổi bạn không thể lưu, hãy thoát ra và thử lại", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            if (SelectedRole == null)
            {
                MessageBox.Show("Không được bỏ trắng Quyền của tài khoản!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            #region<<<=====Kiểm tra Email đúng định dạng không=======>>>
            if (!string.IsNullOrEmpty(Email) &&!BridetraLibrary.IsValidEmail(Email))
            {
                MessageBox.Show("Email liên lạc không đúng định dạng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            #endregion

            // Trimming first means leading or trailing spaces pass and only inner ones are
            // rejected: "an " passes, "a n" does not.
            if (Ten_Dang_Nhap.Trim().Contains(" "))
            {
                MessageBox.Show("Tên đăng nhập không được chứa dấu cách!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.CREATED_DATA)
            {
                if (!Mat_Khau.Equals(Lai_Mat_Khau))
                {
                    MessageBox.Show("Nhập lại mật khẩu không đúng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Writes the form to the database and mirrors it into ListAll, returning the saved account
        /// or null on failure. It runs on the background thread started by SaveDataByThread. Login
        /// names and passwords are encrypted on the way in, and the login name is lowercased first,
        /// so "An" and "an" name the same account.
        /// </summary>
        private Account SaveData()
        {
            #region<<<=====Medthod Add=======>>
            if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.CREATED_DATA)
            {
                // The new account's key is a fresh GUID string, also kept in Id.
                Id = Guid.NewGuid().ToString();

                // New accounts start active and unverified, with CreatedBy set to the current user
                // and ModifiedBy -1.
                Account item = new Account
                {
                    Id = Id,
                    Id_Role = SelectedRole.Id,
                    Ten_Role = SelectedRole.Ten_Role,
                    Ten_Dang_Nhap = BridetraLibrary.EncryptString(Ten_Dang_Nhap.ToLower()),
                    Ten_Hien_Thi = Ten_Hien_Thi,
                    Mat_Khau = BridetraLibrary.EncryptString(Mat_Khau),
                    Dia_Chi = Dia_Chi,
                    Email = Email.ToLower(),
                    Dien_Thoai = Dien_Thoai,
                    Ghi_Chu = Ghi_Chu,
                    IsAccount = true,
                    IsActive = true,
                    IsStaff = true,
                    CreatedBy = PublicVariable.PubIdUserCurrent,
                    ModifiedBy = -1,
                    IsVerified = false
                };
                if (AccountModel.Instance.InsertData(item, -1))
                {
                    // Links the new account to the current company. If this fails an error is
                    // shown, but the account row is already inserted and is still listed and
                    // returned.
                    if(!AccountCompanyModel.Instance.InsertData(Id, PublicVariable.PubIdCompanyCurrent, 0, 0))
                        MessageBox.Show("Tạo tài khoản không thành công!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    // Decrypted back, so the grid shows the plain name and SaveDataByThread can
                    // look the row up by Ten_Dang_Nhap.
                    item.Ten_Dang_Nhap = BridetraLibrary.DecryptString(item.Ten_Dang_Nhap);
                    // Only ListAll is updated here; SaveDataByThread adds the same object to List
                    // on the UI thread.
                    ListAll.Add(item);
                    return item;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            #endregion
            #region<<<=====Medthod Edit=======>>
            else if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.MODIFIED_DATA)
            {
                // The row is taken from List by Id and its fields are overwritten in place.
                // Because List and ListAll share objects, the change shows in both.
                Account itemCurrent = List.Where(x => x.Id == SelectedItem.Id).SingleOrDefault();
                itemCurrent.Ten_Hien_Thi = Ten_Hien_Thi;
                // This object now carries the encrypted name for UpdateData. After a successful
                // update the plain name is written back onto SelectedItem for display.
                itemCurrent.Ten_Dang_Nhap = BridetraLibrary.EncryptString(Ten_Dang_Nhap.ToLower());
                itemCurrent.Dia_Chi = Dia_Chi;
                // A verified email is kept as stored; the typed one is applied only while the
                // account is unverified.
                if (!AccountModel.Instance.CheckVerified_ById(itemCurrent.Id))
                    itemCurrent.Email = Email;
                itemCurrent.Dien_Thoai = Dien_Thoai;
                itemCurrent.Ghi_Chu = Ghi_Chu;
                itemCurrent.ModifiedBy = ModifiedBy;
                itemCurrent.Id_Role = SelectedRole.Id;
                itemCurrent.Ten_Role = SelectedRole.Ten_Role;

                if (AccountModel.Instance.UpdateData(itemCurrent))
                {
                    SelectedItem.Ten_Dang_Nhap = Ten_Dang_Nhap;
                    // Replaces the ListAll entry with the same Id by the updated object, which
                    // moves it to the end. Example: with ListAll [A, B, C] and B edited, ListAll
                    // becomes [A, C, B], while List keeps its order.
                    ListAll.Remove(ListAll.Where(x => x.Id == itemCurrent.Id).FirstOrDefault());
                    ListAll.Add(itemCurrent);
                    return itemCurrent;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            #endregion
            return null;
        }
        /// <summary>
        /// Runs SaveData on a background thread and finishes on the UI thread. On success a new
        /// account is appended to List, the editor closes and the saved row is selected. The
        /// progress bar and controls are restored whether SaveData returned an account or null, so
        /// a failed save leaves the editor usable.
        /// </summary>
        private void SaveDataByThread()
        {
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;
            Account itemSave = null;
            Thread thread = new Thread(() =>
            {
                itemSave = SaveData();
                WindowEditorCur.Dispatcher.Invoke(new Action(() =>
                {
                    if (itemSave != null)
                    {
                        if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.CREATED_DATA)
                            List.Add(itemSave);
                        WindowEditorCur.Close();
                        // Selects the saved row by its plain login name. An empty name selects row
                        // 0, and a name that is not found gives IndexOf(null), which is -1.
                        int selectedIndex = string.IsNullOrEmpty(Ten_Dang_Nhap) ? 0 : List.IndexOf(List.Where(x => x.Ten_Dang_Nhap == Ten_Dang_Nhap).FirstOrDefault());
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, selectedIndex);
                    }
                    WindowEditorCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;
                }));
            });
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion
        /// <summary>
        /// Filters ListAll by a property named at run time. Each account's value is read by
        /// reflection, null becomes an empty string, and both sides are lowercased for a substring
        /// test. Example: field Dia_Chi with value "AB" keeps an account whose Dia_Chi is "cab".
        /// TargetProperty must name a public property of Account; otherwise GetProperty returns
        /// null and the call throws.
        /// </summary>
        private List<Account> ExecuteDynamicQueryFilter(string TargetProperty, string Value)
        {
            return ListAll.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x) ?? "").ToString().ToLower().Contains(Value.ToLower())).ToList();
        }
        /// <summary>
        /// Builds the field list from the grid's text columns and preselects the current cell's
        /// column, or the first field. It then opens the filter dialog modally and, after the
        /// dialog closes, applies the filter if ChapNhanLocCommand accepted it.
        /// </summary>
        private void FilterData()
        {
            if (ListClauseFilter == null)
                ListClauseFilter = new ObservableCollection<FieldFilter>();
            ListFieldFilter = new ObservableCollection<FieldFilter>();
            foreach (DataGridColumn dgc in WindowBrowserCur.dtgMain.Columns)
            {
                DataGridTextColumn dgc1 = new DataGridTextColumn();
                Binding b = new Binding();
                // Only text columns are offered, because their Binding path names the Account
                // property to filter on; other column types are skipped.
                if (dgc is DataGridTextColumn)
                {
                    dgc1 = dgc as DataGridTextColumn;
                    b = dgc1.Binding as Binding;
                    ListFieldFilter.Add(new FieldFilter(b.Path.Path.ToString(), dgc.Header.ToString()));
                }
            }
            // When the current cell is in a text column, its header is matched against each
            // field's Ten, and a header shared by two columns picks the first.
            DataGridCellInfo dgci = WindowBrowserCur.dtgMain.CurrentCell;
            DataGridColumn columnCur = dgci.Column;
            if (columnCur is DataGridTextColumn)
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(columnCur.Header.ToString())).FirstOrDefault();
            else
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();
            LocDuLieuWindow frmFilter = new LocDuLieuWindow();
            // The dialog is bound to the browser window's view model cast to this type, so its
            // commands and Gia_Tri_Loc work on that instance.
            frmFilter.Viewmodel = WindowBrowserCur.Viewmodel as QuanLyNguoiDungViewModel;
            frmFilter.DataContext = WindowBrowserCur.Viewmodel as QuanLyNguoiDungViewModel;
            frmFilter.cbFieldFilter.TableName = BridetraEnumListName.ACCOUNT;
            frmFilter.cbFieldFilter.ListLookup = ListFieldFilter;
            frmFilter.cbFieldFilter.SelectedLookup = SelectedFieldFilter;
            frmFilter.cbFieldFilter.IsAllowEmpty = false;
            frmFilter.cbFieldFilter.IsLookUp = false;
            frmFilter.cbFieldFilter.ShowDataDefault(SelectedFieldFilter, ListFieldFilter);
            BridetraControlsLib.SetFocusControl(frmFilter.grdMainControls, "txtGia_Tri_Loc");
            frmFilter.Owner = WindowBrowserCur;
            frmFilter.ShowInTaskbar = false;
            frmFilter.ShowDialog();
            // ShowDialog blocks until the dialog closes. Only an accept leaves bHuyLoc false, and
            // it is reset at once so the next dialog starts as cancelled.
            if (bHuyLoc)
                return;
            bHuyLoc = true;
            // Each accepted filter runs against ListAll, not the current List, so the grid shows
            // matches for the latest clause only. ListClauseFilter records each clause and enables
            // the reset command.
            ListClauseFilter.Add(new FieldFilter(SelectedFieldFilter.Ma, "", Gia_Tri_Loc));
            List = new ObservableCollection<Account>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
        }
        /// <summary>
        /// Requires a selection and a Yes to the confirmation; either failure shows or asks through
        /// a message box and returns false.
        /// </summary>
        private bool CheckDeleteData()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return false;
            return true;
        }
        /// <summary>
        /// Deletes the selected account on a background thread, then on the UI thread removes it
        /// from both collections and selects the row that took its place. On failure a warning is
        /// shown and the lists stay as they were.
        /// </summary>
        private void DeleteDataByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            bool bResultDelete = false;
            Thread thread = new Thread(() =>
            {
                bResultDelete = AccountModel.Instance.DeleteData(SelectedItem.Id);
                WindowBrowserCur.Dispatcher.Invoke(new Action(() =>
                {
                    // The index is taken before removal. Example: deleting the last of five rows
                    // gives index 4; List then has 4 rows, so the index is clamped to 3. Deleting
                    // the only row gives -1.
                    int intIndex = List.IndexOf(SelectedItem);
                    if (bResultDelete)
                    {
                        Account itemFind = ListAll.Where(x => x.Id == SelectedItem.Id).FirstOrDefault();
                        if (itemFind != null)
                            ListAll.Remove(itemFind);
                        List.Remove(SelectedItem);
                        if (intIndex > List.Count - 1)
                            intIndex = List.Count - 1;
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, intIndex);
                    }
                    else
                        MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                }));
            });
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// Runs on the worker thread; the completion handler reads the result.
        /// </summary>
        private void Worker_CheckDelete_DoWork(object sender, DoWorkEventArgs e)
        {
            bResultCheckDelete = AccountModel.Instance.CheckIsOnlyAdmin();
        }
        /// <summary>
        /// The completion handler runs on the UI thread, so message boxes and window controls can
        /// be used directly. True means the account is the only admin and the delete stops;
        /// otherwise the normal threaded delete starts.
        /// </summary>
        private void Worker_CheckDelete_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (bResultCheckDelete)
                MessageBox.Show("User này là User quản trị duy nhất, bạn không thể xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
            else
                DeleteDataByThread();
            WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
            WindowBrowserCur.grdActionButton.IsEnabled = true;
        }
        /// <summary>
        /// Uniqueness checks before a save, run on the worker thread: first the encrypted lowercase
        /// login name, then a non-empty email. The first taken value sets _bExistsAccount and its
        /// message and ends the checks. On modify the edited account's Id goes along; on create the
        /// local Id keeps its initial value.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            string Id = "";
            if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.MODIFIED_DATA)
                Id = this.Id;
            // The name is encrypted the same way as in SaveData, so it compares with stored names.
            _bExistsAccount = AccountModel.Instance.CheckExist_ByTenDangNhap(BridetraLibrary.EncryptString(Ten_Dang_Nhap.ToLower()), Id);
            if (_bExistsAccount)
            {
                _sMessageErro = "Tên đăng nhập đã tồn tại, vui lòng thử lại!";
                return;
            }
            if (!string.IsNullOrEmpty(Email))
            {
                _bExistsAccount = AccountModel.Instance.CheckExistEmail(Email, Id);
                if (_bExistsAccount)
                    _sMessageErro = "Email này đã tồn tại, vui lòng thử lại!";
            }
        }
        /// <summary>
        /// Message for a failed uniqueness check. It is read only when _bExistsAccount is true, and
        /// each path that sets that flag true also sets this message.
        /// </summary>
        private string _sMessageErro = "";
        /// <summary>
        /// Restores the editor, then either reports the duplicate or starts SaveDataByThread, which
        /// locks the editor again while it writes.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WindowEditorCur.grdProBar.Visibility = Visibility.Collapsed;
            WindowEditorCur.grdActionButton.IsEnabled = true;
            WindowEditorCur.grdMainControls.IsEnabled = true;
            if (_bExistsAccount)
            {
                MessageBox.Show(_sMessageErro, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            SaveDataByThread();
        }
        #endregion
        /// <summary>
        /// Shared by the delete check, the save check and both password steps; each of them assigns
        /// a new instance before starting.
        /// </summary>
        private BackgroundWorker Worker = new BackgroundWorker();

        #region<<<=====Kiểm tra đúng mặt khẩu không câu===>>>>
        /// <summary>
        /// Result of the password update, set on the worker thread.
        /// </summary>
        private bool _bPassWordChange;
        /// <summary>
        /// True when the login name and old password together match a stored account.
        /// </summary>
        private bool _bExistsOldAccount;
        /// <summary>
        /// Local checks before the database one: the new password must differ from the old one and
        /// equal its repeat, and both comparisons are exact and case-sensitive.
        /// </summary>
        private bool CheckPasswordChange()
        {
            if(Mat_Khau_Moi.Equals(Mat_Khau_Cu))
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
        #endregion
        /// <summary>
        /// Opens the password dialog for the logged-in account and waits. bHuyDoiMatKhau is false
        /// only after XnDoiMatKhauCommand has verified the old password and closed the dialog. In
        /// that case the flag is reset and a worker writes the new password, and the button lines
        /// act on the closed dialog kept in WindowDoiMatKhau.
        /// </summary>
        private void PasswordChange()
        {
            new DoiMatKhauWindow(PublicVariable.PubAccountCurrent) { Owner = WindowBrowserCur, ShowInTaskbar = false }.ShowDialog();
            if (bHuyDoiMatKhau)
                return;
            bHuyDoiMatKhau = true;
            WindowDoiMatKhau.cmdChapNhan.IsEnabled = false;
            WindowDoiMatKhau.cmdHuyBo.IsEnabled = false;
            Worker = new BackgroundWorker();
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            Worker.DoWork += new DoWorkEventHandler(Worker_PasswordChange_DoWork);
            Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_PasswordChange_RunWorkerCompleted);
            Worker.RunWorkerAsync();
        }
        /// <summary>
        /// Writes the new password, encrypted, for the account found by the encrypted lowercase
        /// Ten_Dang_Nhap. That field holds the selected row's name, copied by GetDataToVariable.
        /// </summary>
        private void Worker_PasswordChange_DoWork(object sender, DoWorkEventArgs e)
        {
            _bPassWordChange = AccountModel.Instance.PasswordChange(BridetraLibrary.EncryptString(Ten_Dang_Nhap.ToLower()), BridetraLibrary.EncryptString(Mat_Khau_Moi));
        }
        /// <summary>
        /// Re-enables the dialog's buttons and reports whether the update succeeded.
        /// </summary>
        private void Worker_PasswordChange_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WindowDoiMatKhau.cmdChapNhan.IsEnabled = true;
            WindowDoiMatKhau.cmdHuyBo.IsEnabled = true;
            if (_bPassWordChange)
            {
                MessageBox.Show("Mật khẩu mới đã được đổi thành công!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            MessageBox.Show("Đổi mật khẩu không thành công!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Checks the old password: the login name and the old password are encrypted the same way
        /// SaveData stores them and looked up together.
        /// </summary>
        private void Worker_CheckPasswordChange_DoWork(object sender, DoWorkEventArgs e)
        {
            _bExistsOldAccount = AccountModel.Instance.CheckExistsAccount_ByUserPas(BridetraLibrary.EncryptString(Ten_Dang_Nhap.ToLower()), BridetraLibrary.EncryptString(Mat_Khau_Cu));
        }
        /// <summary>
        /// On a wrong old password the dialog stays open for another try. On a match it closes and
        /// clears the cancel flag, which lets PasswordChange go on with the update.
        /// </summary>
        private void Worker_CheckPasswordChange_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WindowDoiMatKhau.cmdChapNhan.IsEnabled = true;
            WindowDoiMatKhau.cmdHuyBo.IsEnabled = true;
            if (!_bExistsOldAccount)
            {
                MessageBox.Show("Mật khẩu cũ không đúng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            WindowDoiMatKhau.Close();
            bHuyDoiMatKhau = false;
        }


        #endregion
    }
}
