/*
 * Backs a browser window that lists Company records and an editor window that adds or edits one,
 * plus a filter dialog (LocDuLieuWindow) and a GopMaWindow dialog. A background thread fills
 * ListAll, ListTienTe and ListLanguage. The dispatcher then copies ListAll into List, which the
 * grid shows and which filters replace. Selecting a row copies its fields into the bound editing
 * properties. The editor's SaveCommand checks those properties, then a worker thread rejects a
 * duplicate Email or Ma_So_Thue before SaveData inserts or updates and the dispatcher adjusts List
 * and the grid selection. Both windows are reached through WindowBrowserCur and WindowEditorCur,
 * which the loaded commands set, so those commands must run before any command that touches a
 * window.
 */
using Bridetra.BaseViewModel;
using Bridetra.Controls;
using Bridetra.ZalneVia.DTO;
using TienTe = Bridetra.ZalneVia.DTO.TienTe;
using Bridetra.ZalneVia.Model;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Bridetra.ZalneVia.ViewModel
{
    /// <summary>
    /// One instance serves the browser, the editor and the filter dialog. The editor reads the same
    /// Ten_Cong_Ty, Email and combo selections that selecting a browser row fills, and saving
    /// writes back into the browser's List and grid.
    /// </summary>
    public class QuanLyCongTyViewModel : BaseViewModel.BaseViewModel
    {
        #region properties
        /// <summary>
        /// _ListAll holds every Company loaded for the user, and inserts, updates and deletes keep
        /// it current. _List is the copy bound to the grid; filters replace it with a subset, and
        /// reloads replace it with a fresh copy of _ListAll.
        /// </summary>
        private ObservableCollection<Company> _ListAll;
        private ObservableCollection<Company> _List;
        private Company _SelectedItem;

        //Nếu thực hiện một trong các hành động sau thì biến mặc định là false
        private bool isSelectClick = false;

        /// <summary>
        /// Filled by LoadDataBrowser and handed to the currency combo in ShowDataComboBox; SaveData
        /// takes Ma_Tien_Te from the selected entry.
        /// </summary>
        private ObservableCollection<TienTe> _ListTienTe;

        private TienTe _SelectedTienTe;

        private ObservableCollection<Language> _ListLanguage;

        private Language _SelectedLanguage;

        /// <summary>
        /// Bound to the GopMaWindow list; a non-null _SelectedGopNew is what enables
        /// ChapNhanGopMaCommand.
        /// </summary>
        private ObservableCollection<MergerList> _ListGopNew;

        private MergerList _SelectedGopNew;

        /// <summary>
        /// Each accepted filter adds one clause here. HuyLocCommand is enabled only while it holds
        /// at least one clause, and it clears them all.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListClauseFilter;

        /// <summary>
        /// Rebuilt by FilterData on every call from the grid's text columns. Ma is the binding path
        /// and Ten is the column header.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListFieldFilter;

        private FieldFilter _SelectedFieldFilter;

        private string _Id;

        private string _Ten_Cong_Ty;

        private string _Ma_So_Thue;

        private string _Website;

        private string _Ma_Tien_Te;

        private string _Culture;

        private string _Dien_Thoai;

        private string _Email;

        private string _Dia_Chi;

        private string _Ghi_Chu;

        private int _CreatedBy;

        private int _ModifiedBy;

        /// <summary>
        /// Snapshot of Ma_So_Thue taken when a row is selected. On update, CheckSaveData compares
        /// it with the edited value.
        /// </summary>
        private string _Ma_So_Thue_Old;

        /// <summary>
        /// Record position text shown in the browser, built by the SelectedItem setter.
        /// </summary>
        private string _Window_Info;

        /// <summary>
        /// Visibility flags bound to browser buttons. GetDataToVariable and SetDefaultCompany keep
        /// the set-default and reset-default pair opposite to each other.
        /// </summary>
        private Visibility _VisibleVerify;
        private Visibility _VisibleSetDefault;
        private Visibility _VisibleResetDefault;
        private Visibility _VisibleEdit;
        private Visibility _VisibleDelete;
        private Visibility _VisibleAccount;
        private Visibility _VisibleLookUp;
        /// <summary>
        /// Set by LoadedEditWindowCommand and LoadedWindowCommand. Every progress bar, grid
        /// selection and Close call goes through these two fields.
        /// </summary>
        private EditorListWindow _WindowEditorCur;
        private BrowserListWindow _WindowBrowserCur;
        private string _Title_Edit;
        private string _Title_Browser;
        /// <summary>
        /// Shown as the source code in the ChapNhanGopMaCommand confirmation message.
        /// </summary>
        private string _Ma_Gop_Old;
        private string _Ten_Gop_Old;
        /// <summary>
        /// Text the user types in the filter dialog. ChapNhanLocCommand requires it to be
        /// non-empty.
        /// </summary>
        private string _Gia_Tri_Loc;
        private Visibility _VisibleMerger;
        private string timeStamp = "";
        /// <summary>
        /// Both flags mean the dialog was cancelled, and only the accept commands set them to
        /// false. FilterData reads bHuyLoc after ShowDialog returns and sets it back to true, so
        /// each dialog session starts as cancelled.
        /// </summary>
        private bool bHuyGopMa = true;
        private bool bHuyLoc = true;

        //Sử dụng sự kiện BackgroundWorker để phục vụ cho phần Delete tạm
        private BackgroundWorker Worker = new BackgroundWorker();

        //Biến chứa giá trị kiểm tra sau khi xóa data
        private bool bResultDelete = false;

        /// <summary>
        /// Lệnh mới cho quá trình load màn hình edit
        /// </summary>
        public ICommand LoadedEditWindowCommand { get; set; }
        /// <summary>
        /// All of these are assigned in the constructor as RelayCommand instances. Each takes a
        /// CanExecute delegate first and an execute delegate second.
        /// </summary>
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
        public ICommand ChapNhanGopMaCommand { get; set; }
        public ICommand HuyGopMaCommand { get; set; }
        public ICommand ChapNhanLocCommand { get; set; }
        public ICommand HuyLocCommand { get; set; }
        public ICommand ThoatLocCommand { get; set; }
        public ICommand ResetDefaultCommand { get; set; }
        public ICommand SetDefaultCommand { get; set; }

        /// <summary>
        /// Lệnh mới để hỗ trợ SelectItem
        /// </summary>
        public ICommand ClosedWindowCommand { get; set; }
        /// <summary>
        /// Each setter raises PropertyChanged. Replacing List therefore rebinds the grid wholesale
        /// instead of editing its rows.
        /// </summary>
        public ObservableCollection<Company> ListAll { get => _ListAll; set { _ListAll = value; OnPropertyChanged(nameof(ListAll)); } }
        public ObservableCollection<Company> List { get => _List; set { _List = value; OnPropertyChanged(nameof(List)); } }
        /// <summary>
        /// Setting a non-null item refreshes every editing field, the record-position text and the
        /// Ma_So_Thue_Old snapshot. Setting null leaves all of them unchanged.
        /// </summary>
        public Company SelectedItem
        {
            get => _SelectedItem;
            set
            {
                _SelectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                if (SelectedItem != null)
                {
                    GetDataToVariable();

                    // Finds the item by Id. FirstOrDefault yields null when the item is not in
                    // List, IndexOf then returns -1, and the text shows position 0. Example: the
                    // third row of a five-row List gives "Bản ghi: 3/5 - " followed by the name.
                    int TotalSum = List == null ? 0 : List.Count;
                    int SelectedIndex = List == null ? 0 : List.IndexOf(List.Where(x => x.Id == SelectedItem.Id).FirstOrDefault());
                    Window_Info = string.Format("Bản ghi: {0}/{1} - {2}", SelectedIndex + 1, TotalSum, SelectedItem.Ten_Cong_Ty);
                    // Taken after GetDataToVariable so that the snapshot equals the stored
                    // Ma_So_Thue of the row just selected.
                    Ma_So_Thue_Old = Ma_So_Thue;
                }
            }
        }

        public ObservableCollection<TienTe> ListTienTe { get => _ListTienTe; set { _ListTienTe = value; OnPropertyChanged(nameof(ListTienTe)); } }
        public TienTe SelectedTienTe { get => _SelectedTienTe; set { _SelectedTienTe = value; OnPropertyChanged(nameof(SelectedTienTe)); } }
        public ObservableCollection<Language> ListLanguage { get => _ListLanguage; set { _ListLanguage = value; OnPropertyChanged(nameof(ListLanguage)); } }
        public Language SelectedLanguage { get => _SelectedLanguage; set { _SelectedLanguage = value; OnPropertyChanged(nameof(SelectedLanguage)); } }
        public ObservableCollection<MergerList> ListGopNew { get => _ListGopNew; set { _ListGopNew = value; OnPropertyChanged(nameof(ListGopNew)); } }
        public MergerList SelectedGopNew { get => _SelectedGopNew; set { _SelectedGopNew = value; OnPropertyChanged(nameof(SelectedGopNew)); } }
        public ObservableCollection<FieldFilter> ListClauseFilter { get => _ListClauseFilter; set { _ListClauseFilter = value; OnPropertyChanged(nameof(ListClauseFilter)); } }
        public ObservableCollection<FieldFilter> ListFieldFilter { get => _ListFieldFilter; set { _ListFieldFilter = value; OnPropertyChanged(nameof(ListFieldFilter)); } }
        public FieldFilter SelectedFieldFilter { get => _SelectedFieldFilter; set { _SelectedFieldFilter = value; OnPropertyChanged(nameof(SelectedFieldFilter)); } }
        public string Ghi_Chu { get => _Ghi_Chu; set { _Ghi_Chu = value; OnPropertyChanged(nameof(Ghi_Chu)); } }
        public int CreatedBy { get => _CreatedBy; set { _CreatedBy = value; OnPropertyChanged(nameof(CreatedBy)); } }
        public int ModifiedBy { get => _ModifiedBy; set { _ModifiedBy = value; OnPropertyChanged(nameof(ModifiedBy)); } }
        /// <summary>
        /// On insert, SaveData overwrites Id with a new Guid string. SaveDataByThread then uses Id
        /// to find the saved row in List.
        /// </summary>
        public string Id { get => _Id; set { _Id = value; OnPropertyChanged(nameof(Id)); } }
        public string Dien_Thoai { get => _Dien_Thoai; set { _Dien_Thoai = value; OnPropertyChanged(nameof(Dien_Thoai)); } }
        public string Email { get => _Email; set { _Email = value; OnPropertyChanged(nameof(Email)); } }
        public string Dia_Chi { get => _Dia_Chi; set { _Dia_Chi = value; OnPropertyChanged(nameof(Dia_Chi)); } }
        public string Ten_Cong_Ty { get => _Ten_Cong_Ty; set { _Ten_Cong_Ty = value; OnPropertyChanged(nameof(Ten_Cong_Ty)); } }
        public string Ma_So_Thue { get => _Ma_So_Thue; set { _Ma_So_Thue = value; OnPropertyChanged(nameof(Ma_So_Thue)); } }
        public string Website { get => _Website; set { _Website = value; OnPropertyChanged(nameof(Website)); } }
        public string Ma_Tien_Te { get => _Ma_Tien_Te; set { _Ma_Tien_Te = value; OnPropertyChanged(nameof(Ma_Tien_Te)); } }
        public string Culture { get => _Culture; set { _Culture = value; OnPropertyChanged(nameof(Culture)); } }

        public string Ma_So_Thue_Old { get => _Ma_So_Thue_Old; set { _Ma_So_Thue_Old = value; OnPropertyChanged(nameof(Ma_So_Thue_Old)); } }

        public Visibility VisibleLookUp { get => _VisibleLookUp; set { _VisibleLookUp = value; OnPropertyChanged(nameof(VisibleLookUp)); } }

        /// <summary>
        /// Mục đích xác định cửa sổ cần đóng
        /// </summary>
        public EditorListWindow WindowEditorCur { get => _WindowEditorCur; set => _WindowEditorCur = value; }
        /// <summary>
        /// Plain setter with no change notification, because only code reads this window reference.
        /// </summary>
        public BrowserListWindow WindowBrowserCur { get => _WindowBrowserCur; set => _WindowBrowserCur = value; }
        public string Title_Edit { get => _Title_Edit; set { _Title_Edit = value; OnPropertyChanged(nameof(Title_Edit)); } }
        public string Title_Browser { get => _Title_Browser; set { _Title_Browser = value; OnPropertyChanged(nameof(Title_Browser)); } }
        public string Ten_Gop_Old { get => _Ten_Gop_Old; set { _Ten_Gop_Old = value; OnPropertyChanged(nameof(Ten_Gop_Old)); } }
        public string Ma_Gop_Old { get => _Ma_Gop_Old; set { _Ma_Gop_Old = value; OnPropertyChanged(nameof(Ma_Gop_Old)); } }
        public string Gia_Tri_Loc { get => _Gia_Tri_Loc; set { _Gia_Tri_Loc = value; OnPropertyChanged(nameof(Gia_Tri_Loc)); } }
        /// <summary>
        /// Shown only when the browser window was opened with IsMergerCode set.
        /// </summary>
        public Visibility VisibleMerger { get => _VisibleMerger; set { _VisibleMerger = value; OnPropertyChanged(nameof(VisibleMerger)); } }

        public Visibility VisibleAccount { get => _VisibleAccount; set { _VisibleAccount = value; OnPropertyChanged(nameof(VisibleAccount)); } }

        /// <summary>
        /// Xử lý ẩn xóa trên browser list
        /// </summary>
        public Visibility VisibleDelete { get => _VisibleDelete; set { _VisibleDelete = value; OnPropertyChanged(nameof(VisibleDelete)); } }

        /// <summary>
        /// Xử lý thêm button đặt lại mặc định
        /// </summary>
        public Visibility VisibleResetDefault { get => _VisibleResetDefault; set { _VisibleResetDefault = value; OnPropertyChanged(nameof(VisibleResetDefault)); } }

        /// <summary>
        /// Xử lý thêm button đặt mặc định 
        /// </summary>
        public Visibility VisibleSetDefault { get => _VisibleSetDefault; set { _VisibleSetDefault = value; OnPropertyChanged(nameof(VisibleSetDefault)); } }

        public Visibility VisibleEdit { get => _VisibleEdit; set { _VisibleEdit = value; OnPropertyChanged(nameof(VisibleEdit)); } }

        public Visibility VisibleVerify { get => _VisibleVerify; set { _VisibleVerify = value; OnPropertyChanged(nameof(VisibleVerify)); } }

        public string Window_Info { get => _Window_Info; set { _Window_Info = value; OnPropertyChanged(nameof(Window_Info)); } }

        /// <summary>
        /// Event lần này để hỗ trợ SelectedItem
        /// </summary>
        public event SelectedItemHandler SelectedItemEvent;
        #endregion
        #region Constructor
        /// <summary>
        /// Builds every command. None of them runs until a window binds and invokes it.
        /// </summary>
        public QuanLyCongTyViewModel()
        {
            // p must be a BrowserListWindow; otherwise the cast yields null and the IsMergerCode
            // check throws.
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur = p as BrowserListWindow;
                if (WindowBrowserCur.IsMergerCode)
                {
                    VisibleMerger = Visibility.Visible;
                }
                else
                {
                    VisibleMerger = Visibility.Collapsed;
                }

                // The account button is shown only when this browser lists HeThongCongTy.
                VisibleAccount = Visibility.Collapsed;
                if (WindowBrowserCur.ListNameWindow == PublicVariable.BridetraEnumListName.HeThongCongTy)
                {
                    VisibleAccount = Visibility.Visible;
                }
                VisibleLookUp = Visibility.Visible;
                // Collapsing VisibleDelete also disables DeleteCommand, because its CanExecute
                // checks this flag.
                VisibleDelete = Visibility.Collapsed;
                VisibleVerify = Visibility.Collapsed;

                // The load returns at once and the grid fills later on the dispatcher, so the
                // title and language resources below are set while the load is still running.
                LoadDataBrowserByThread();
                BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);

                Title_Browser = "Quản lý công ty: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, Esc-Thoát";
                if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.SelectItem)
                {
                    Title_Browser = "Chọn công ty cần làm việc: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, Esc-Thoát";
                }
                // Cleared on every open so that a select from an earlier session cannot make
                // ClosedWindowCommand report a row.
                isSelectClick = false;
                EventLogModel.Instance.InsertData("DanhSachCongTyViewCommand");
            });

            // Only AdminRole users can add. The same role gate guards edit and delete.
            AddCommand = new RelayCommand<object>((p) =>
            {
                if (PublicVariable.PubUserRoleCurrent != PublicVariable.BridetraEnumRole.AdminRole)
                    return false;
                return true;
            }, (p) =>
            {
                // An unverified account may still create its first Company, because the check
                // applies only when List already has rows. Example: List.Count 0 skips the notice,
                // and List.Count 1 shows it.
                if (List.Count > 0 && !PublicVariable.PubAccountCurrent.IsVerified)
                {
                    ZalneViaLib.ThongBaoXacMinhTaiKhoan(WindowBrowserCur);
                    return;
                }
                // Copies the selected row into the fields. For an insert, LoadedEditWindowCommand
                // then blanks the text fields, so only Ghi_Chu and the currency and language
                // selections carry over to the new record.
                GetDataToVariable();
                // Show is modeless, so the browser stays open and active while the editor is up.
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.InsertData, WindowBrowserCur);
                f.Show();
            });

            EditCommand = new RelayCommand<object>((p) =>
            {
                if (PublicVariable.PubUserRoleCurrent != PublicVariable.BridetraEnumRole.AdminRole)
                    return false;
                return true;
            }, (p) =>
            {
                // With nothing selected, a warning replaces the editor.
                if (SelectedItem == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                GetDataToVariable();
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.UpdateData, WindowBrowserCur);
                f.Show();
            });

            // Enabled only for AdminRole and only while VisibleDelete is not Collapsed.
            DeleteCommand = new RelayCommand<object>((p) =>
            {
                if (PublicVariable.PubUserRoleCurrent != PublicVariable.BridetraEnumRole.AdminRole)
                    return false;
                if (VisibleDelete == Visibility.Collapsed)
                    return false;
                return true;
            }, (p) =>
            {
                CheckDeleteData();
            });

            FilterCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                FilterData();
            });

            CloseCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur.Close();
            });

            // Reloads from the models and rebuilds List from the new ListAll. The grid then shows
            // every row, while ListClauseFilter keeps any clauses it already held.
            RefreshCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                LoadDataBrowserByThread();
            });

            // p must be the EditorListWindow being loaded; every later editor command reads it
            // through WindowEditorCur.
            LoadedEditWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);
                WindowEditorCur = p as EditorListWindow;
                // An insert starts with blank text fields. An update keeps the values that
                // GetDataToVariable copied from the selected row.
                if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.InsertData)
                {
                    Title_Edit = "Thêm công ty mới";
                    Ten_Cong_Ty = "";
                    Dia_Chi = "";
                    Dien_Thoai = "";
                    Email = "";
                    Website = "";
                    Ma_So_Thue = "";
                }
                else
                {
                    Title_Edit = "Sửa công ty";
                }

                /// Load layout
                Layout.LoadStructureGridEditor(WindowEditorCur);
                // Runs after the grid layout is built, so the combo controls exist inside
                // grdMainControls when they are filled.
                ShowDataComboBox(WindowEditorCur);

                /// Focus control
                BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtTen_Cong_Ty");
            });

            // CheckValidateData serves as CanExecute and only returns a bool. CheckSaveData runs
            // on click, shows a message for the first failing check and stops there.
            SaveCommand = new RelayCommand<Window>((p) => { return CheckValidateData(); }, (p) =>
            {
                if (CheckSaveData())
                {
                    SaveDataByThread();
                }
            });

            CancelCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowEditorCur.Close();
            });

            // Enabled only while a row is selected.
            SelectCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedItem == null)
                    return false;
                return true;
            }, (p) =>
            {
                // Set before Close so that ClosedWindowCommand, which runs when the window closes,
                // reports the selection rather than the current company.
                isSelectClick = true;
                WindowBrowserCur.Close();
            });

            // Runs only when something has subscribed to SelectedItemEvent. After a select it
            // reports SelectedItem, or the first row if none is selected. Otherwise it reports the
            // row whose IdKey equals PubIdCompanyCurrent, which is null when that row is not in
            // List.
            ClosedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                if (SelectedItemEvent != null)
                {
                    if (isSelectClick)
                    {
                        if (SelectedItem == null)
                        {
                            // Assigning through the property also runs the setter, which refreshes
                            // the editing fields and Window_Info.
                            SelectedItem = List.FirstOrDefault();
                        }
                        SelectedItemEvent(SelectedItem);
                    }
                    else
                    {
                        SelectedItemEvent(List.Where(x => x.IdKey == PublicVariable.PubIdCompanyCurrent).FirstOrDefault());
                    }
                }
            });

            HuyGopMaCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                (p as GopMaWindow).Close();
                // Marks the GopMaWindow session as cancelled.
                bHuyGopMa = true;
            });

            // Enabled only while a target is selected. The execute delegate repeats that check,
            // then asks for confirmation; answering No leaves the dialog open.
            ChapNhanGopMaCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedGopNew == null)
                    return false;
                return true;
            }, (p) =>
            {
                if (SelectedGopNew == null)
                {
                    MessageBox.Show("Bạn phải chọn mã muốn gộp đến!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (MessageBox.Show(string.Format("Bạn có chắc chắn muốn gộp dữ liệu {0} vào {1} không?", Ma_Gop_Old, SelectedGopNew.Ma), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
                (p as GopMaWindow).Close();
                bHuyGopMa = false;
            });

            // Restores the full list and drops every clause. bHuyLoc stays true, so FilterData
            // adds no clause after this dialog closes.
            HuyLocCommand = new RelayCommand<Window>((p) =>
            {
                if (ListClauseFilter.Count == 0)
                    return false;
                return true;
            }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                List = new ObservableCollection<Company>(ListAll);
                ListClauseFilter.Clear();
                bHuyLoc = true;
            });

            // Closes the dialog and leaves List and ListClauseFilter as they were.
            ThoatLocCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                bHuyLoc = true;
            });

            // Enabled only with a field and a non-empty value. Setting bHuyLoc to false is what
            // makes FilterData apply the filter once ShowDialog returns.
            ChapNhanLocCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedFieldFilter == null || string.IsNullOrEmpty(Gia_Tri_Loc))
                    return false;
                return true;
            }, (p) =>
            {
                if (string.IsNullOrEmpty(Gia_Tri_Loc))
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

            // Both default commands need a selected row, and SetDefaultCompany acts on
            // SelectedItem.
            ResetDefaultCommand = new RelayCommand<Window>((p) => { return SelectedItem != null; }, (p) =>
            {
                SetDefaultCompany(false);
            });

            SetDefaultCommand = new RelayCommand<Window>((p) => { return SelectedItem != null; }, (p) =>
            {
                SetDefaultCompany(true);
            });
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Event lần này để hỗ trợ SelectedItem
        /// Ngoài ra bộ lệnh command này cũng có tác động trên DataGrid
        /// </summary>
        public void dtgMain_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same effect as SelectCommand, but with no check on SelectedItem. ClosedWindowCommand
            // falls back to the first row when nothing is selected.
            isSelectClick = true;
            WindowBrowserCur.Close();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Load dữ liệu cho browser window
        /// </summary>
        private void LoadDataBrowser()
        {
            // Runs on the worker thread started by LoadDataBrowserByThread. It replaces all three
            // collections with new ones from the model singletons, and any exception goes back to
            // that thread's catch.
            ListAll = new ObservableCollection<Company>(CompanyModel.Instance.GetListModel_ByIdKeyUser());
            ListTienTe = new ObservableCollection<TienTe>(TienTeModel.Instance.GetListModel());
            ListLanguage = new ObservableCollection<Language>(LanguageModel.Instance.GetListModel());
        }

        /// <summary>
        /// Load dữ liệu cho browser window bằng thread
        /// </summary>
        private void LoadDataBrowserByThread()
        {
            /// Show thanh trạng thái lên
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            // The progress bar and disabled buttons stay until the dispatcher callback below
            // restores them. That callback runs after both a successful and a failed load.
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            new Thread(() =>
            {
                // A background thread does not keep the process alive if the application closes
                // mid-load.
                Thread.CurrentThread.IsBackground = true;

                try
                {
                    LoadDataBrowser();
                }
                catch (Exception ex)
                {
                    // A failed load is logged; the list keeps what it held, or starts empty.
                    BridetraLibrary.CreateLogFile(ex.ToString());
                    ListAll = ListAll ?? new ObservableCollection<Company>();
                }
                // Invoke runs the delegate on the UI thread and waits for it, so List, the grid
                // layout and the selection change where the grid lives.
                WindowBrowserCur.Dispatcher.Invoke(new Action(delegate
                {
                    /// Dùng để sort dữ liệu
                    List = new ObservableCollection<Company>(ListAll);

                    /// Load layout
                    Layout.LoadStructureDataGridBrowser(WindowBrowserCur, "");

                    // Reselects the row of the current company, matched by IdKey against
                    // PubIdCompanyCurrent.
                    int index = List.IndexOf(List.Where(x => x.IdKey == PublicVariable.PubIdCompanyCurrent).FirstOrDefault());
                    BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, index);

                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                }));
            }).Start();
        }

        /// <summary>
        /// Lấy giá trị gán cho các variable
        /// </summary>
        private void GetDataToVariable()
        {
            // With no selection, every field keeps its previous value.
            if (SelectedItem != null)
            {
                Id = SelectedItem.Id;
                Ten_Cong_Ty = SelectedItem.Ten_Cong_Ty;
                Dia_Chi = SelectedItem.Dia_Chi;
                Ma_So_Thue = SelectedItem.Ma_So_Thue;
                Dien_Thoai = SelectedItem.Dien_Thoai;
                Email = SelectedItem.Email;
                Website = SelectedItem.Website;
                Ma_Tien_Te = SelectedItem.Ma_Tien_Te;
                // The currency and language entries are fetched again by code and by culture, so
                // the combos get model entries rather than the Company's raw strings.
                SelectedTienTe = TienTeModel.Instance.GetListModel_ByCode(Ma_Tien_Te);
                Culture = SelectedItem.Culture;
                SelectedLanguage = LanguageModel.Instance.GetListModel_ByCulture(Culture);
                Ghi_Chu = SelectedItem.Ghi_Chu;
                CreatedBy = SelectedItem.CreatedBy;
                ModifiedBy = SelectedItem.ModifiedBy;
                // Exactly one of the set-default and reset-default buttons is visible, depending
                // on whether the row is the default.
                if (SelectedItem.IsDefault)
                {
                    VisibleResetDefault = Visibility.Visible;
                    VisibleSetDefault = Visibility.Collapsed;
                }
                else
                {
                    VisibleResetDefault = Visibility.Collapsed;
                    VisibleSetDefault = Visibility.Visible;
                }
                VisibleEdit = Visibility.Visible;
            }
        }

        /// <summary>
        /// Xử lý ngoại lệ set giá trị khi SelectedItem ở màn hình browser bị null
        /// </summary>
        private void ShowDataComboBox(EditorListWindow f)
        {
            // Refreshed again because the editor opens after selection. With nothing selected, any
            // earlier SelectedTienTe and SelectedLanguage are shown as they are.
            if (SelectedItem != null)
            {
                SelectedTienTe = TienTeModel.Instance.GetListModel_ByCode(SelectedItem.Ma_Tien_Te);
            }
            ZalneViaLib.ShowDataComboBox(f.grdMainControls, SelectedTienTe, ListTienTe, PublicVariable.BridetraEnumListName.CompaTienTe);
            if (SelectedItem != null)
            {
                SelectedLanguage = LanguageModel.Instance.GetListModel_ByCulture(SelectedItem.Culture);
            }
            ZalneViaLib.ShowDataComboBox(f.grdMainControls, SelectedLanguage, ListLanguage, PublicVariable.BridetraEnumListName.HeThongNgoaiNgu, true, false);

        }

        /// <summary>
        /// Thiết lập mặc định công ty
        /// </summary>
        private void SetDefaultCompany(bool isSet)
        {
            /// Show thanh trạng thái lên
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            // Buttons stay disabled until the dispatcher callback at the end of the worker thread.
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            new Thread(() =>
            {
                Thread.CurrentThread.IsBackground = true;

                // Leaves at most one default across List and ListAll: rows matching the Id get
                // isSet and all others get false. Example: A is default and B is set, so A becomes
                // false and B true; resetting B then leaves no default.
                SelectedItem.IsDefault = isSet;
                // ToList forces the lazy Select to run. Without it the lambdas that assign
                // IsDefault would never execute.
                List.Where(S => S.Id == SelectedItem.Id).Select(S => { S.IsDefault = isSet; return S; }).ToList();
                List.Where(S => S.Id != SelectedItem.Id).Select(S => { S.IsDefault = false; return S; }).ToList();
                ListAll.Where(S => S.Id == SelectedItem.Id).Select(S => { S.IsDefault = isSet; return S; }).ToList();
                ListAll.Where(S => S.Id != SelectedItem.Id).Select(S => { S.IsDefault = false; return S; }).ToList();
                if (isSet)
                {
                    VisibleSetDefault = Visibility.Collapsed;
                    VisibleResetDefault = Visibility.Visible;
                }
                else
                {
                    VisibleSetDefault = Visibility.Visible;
                    VisibleResetDefault = Visibility.Collapsed;
                }
                // Stores the change through AccountCompanyModel after the local lists and buttons
                // have been updated.
                AccountCompanyModel.Instance.SetDefaultCompany(SelectedItem,isSet);

                WindowBrowserCur.Dispatcher.Invoke(new Action(delegate
                {
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                }));
            }).Start();
        }

        #region Utility Methods
        /// <summary>
        /// Called as SaveCommand's CanExecute, so it may run often and shows no messages. An insert
        /// needs Ten_Cong_Ty and Dia_Chi; an update also needs a selected row.
        /// </summary>
        private bool CheckValidateData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.InsertData)
            {
                if (string.IsNullOrEmpty(Ten_Cong_Ty) || string.IsNullOrEmpty(Ten_Cong_Ty))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(Dia_Chi) || string.IsNullOrEmpty(Dia_Chi))
                {
                    return false;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.UpdateData)
            {
                if (string.IsNullOrEmpty(Ten_Cong_Ty) || string.IsNullOrEmpty(Dia_Chi) || SelectedItem == null)
                {
                    return false;
                }
                if (List.Where(x => x.Id == SelectedItem.Id) != null)
                {
                    if (List.Where(x => x.Id == SelectedItem.Id).Count() > 0)
                    {
                        /// Pass
                    }
                }
                else
                {
                    return false;
                }
            }

            //Ngược lại trả về true
            return true;
        }

        /// <summary>
        /// Kiểm tra nếu sửa Old key sẽ hiển thị thông báo
        /// </summary>
        private bool CheckSaveData()
        {
            // Không cho sửa mã số thuế sau khi đã tạo
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.UpdateData)
            {
                // Trimmed values are compared, so surrounding spaces alone are not a change.
                // Example: "0101 " and "0101" pass. Both values must be non-null here.
                if (Ma_So_Thue_Old.Trim() != Ma_So_Thue.Trim())
                {
                    // The message appends the old and new values joined by ':'.
                    MessageBox.Show("Không thể sửa được mã số thuế đã khai báo, vui lòng liên hệ nhà cung cấp!" + Ma_So_Thue_Old.Trim() + ":" + Ma_So_Thue.Trim(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.InsertData)
            {
                // The limit counts ListAll, all companies loaded for this user, not the filtered
                // List. With CompanyNumber 3 and three companies loaded, a fourth insert is
                // refused.
                if (ListAll.Count >= PublicVariable.PubAccountCurrent.CompanyNumber)
                {
                    string Content = string.Format("Bạn chỉ tạo được tối đa {0} công ty, nếu cần tạo thêm xin vui lòng liên hệ tới bộ phận hỗ trợ!", PublicVariable.PubAccountCurrent.CompanyNumber);
                    MessageBox.Show(Content, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }


            // The remaining checks run in a fixed order: currency, language, Email present, Email
            // format through IsValidEmailBridetra, then Ma_So_Thue present. The first failure
            // shows a message and returns false.
            if (SelectedTienTe == null)
            {
                MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Empty_MaTienTe"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (SelectedLanguage == null)
            {
                MessageBox.Show("Không được để trống ngôn ngữ mặc định", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (string.IsNullOrEmpty(Email))
            {
                MessageBox.Show("Không được để trống Email!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            else if (!string.IsNullOrEmpty(Email))
            {
                if (!BridetraLibrary.IsValidEmailBridetra(Email))
                {
                    MessageBox.Show("Email liên lạc không đúng định dạng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            if (string.IsNullOrEmpty(Ma_So_Thue))
            {
                MessageBox.Show("Không được để trống mã số thuế!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs on the SaveDataByThread worker and returns the saved Company, or null when a model
        /// call reports failure or the editor action is neither insert nor update.
        /// </summary>
        private Company SaveData()
        {
            /// Câu lệnh Insert data
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.InsertData)
            {
                // The new Guid also goes into the Id property, which SaveDataByThread uses
                // afterwards to find the row to select.
                Id = Guid.NewGuid().ToString();
                // On insert, Email is stored in lower case, ModifiedBy is -1, CreatedBy is the
                // current user, and Mac_Address comes from GetMACAddress.
                Company itemInsert = new Company()
                {
                    Id = Id,
                    Ten_Cong_Ty = Ten_Cong_Ty,
                    Dia_Chi = Dia_Chi,
                    Ma_So_Thue = Ma_So_Thue,
                    Dien_Thoai = Dien_Thoai,
                    Email = Email.ToLower(),
                    Website = Website,
                    Ma_Tien_Te = SelectedTienTe.Ma_Tien_Te,
                    Culture = SelectedLanguage.Culture,
                    Mac_Address = BridetraLibrary.GetMACAddress(),
                    Id_Loai_Tk = ((int)PublicVariable.BridetraEnumAccountType.BusinessAccount).ToString(),
                    Ghi_Chu = Ghi_Chu,
                    IsActive = true,
                    CreatedBy = PublicVariable.PubIdUserCurrent,
                    ModifiedBy = -1
                };

                if (CompanyModel.Instance.InsertData(itemInsert))
                {

                    // The IdKey is read back by Id after the insert and is then used to link the
                    // current account with MeterRole and to seed default data.
                    int id_key = CompanyModel.Instance.GetIdKey_ById(Id);
                    itemInsert.IdKey = id_key;
                    // A null return makes SaveDataByThread keep the editor open. Because neither
                    // duplicate flag is set in that case, no message is shown.
                    if (!AccountCompanyModel.Instance.InsertData(PublicVariable.PubAccountCurrent.Id, id_key, (int)PublicVariable.BridetraEnumRole.MeterRole, 0))
                        return null;

                    /// Đẩy dữ liệu mặc định vào
                    MainCrmModel.Instance.GetDataListDefault(id_key, PublicVariable.PubAccountCurrent.IdKey, itemInsert);

                    // Only ListAll is updated here. The grid-bound List gets the new item on the
                    // dispatcher in SaveDataByThread.
                    ListAll.Add(itemInsert);
                    return itemInsert;
                }
                else
                {
                    return null;
                }

            }
            /// Câu lệnh updaate data
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.UpdateData)
            {
                // The object is edited in place, so the grid row already bound to it reflects the
                // new values without being re-added.
                Company itemCurrent = List.Where(x => x.Id == SelectedItem.Id).SingleOrDefault();
                itemCurrent.Ten_Cong_Ty = Ten_Cong_Ty;
                itemCurrent.Dia_Chi = Dia_Chi;
                itemCurrent.Email = Email;
                itemCurrent.Dien_Thoai = Dien_Thoai;
                itemCurrent.Ma_So_Thue = Ma_So_Thue;
                // On update, as on insert, the currency and culture come from the combo selections.
                itemCurrent.Ma_Tien_Te = SelectedTienTe.Ma_Tien_Te;
                itemCurrent.Website = Website;
                itemCurrent.Culture = SelectedLanguage.Culture;
                itemCurrent.Ghi_Chu = Ghi_Chu;
                // ModifiedBy keeps the value that GetDataToVariable copied from the selected row.
                itemCurrent.ModifiedBy = ModifiedBy;
                if (CompanyModel.Instance.UpdateData(itemCurrent))
                {
                    SelectedItem.Ten_Cong_Ty = Ten_Cong_Ty;
                    // Removing and re-adding moves the object to the end of ListAll. If it is the
                    // current company, PubCompanyCurrent is then pointed at it.
                    ListAll.Remove(ListAll.Where(x => x.Id == itemCurrent.Id).FirstOrDefault());
                    ListAll.Add(itemCurrent);

                    /// Cập nhật tên công ty trên tiêu đề header
                    if (itemCurrent.IdKey == PublicVariable.PubIdCompanyCurrent)
                        PublicVariable.PubCompanyCurrent = itemCurrent;
                    return itemCurrent;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Kiểm tra trùng email và mã số thuế trước khi lưu
        /// </summary>
        private void SaveDataByThread()
        {
            /// Disabled các button
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            // The editor's buttons and fields stay disabled until the dispatcher callback
            // re-enables them.
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;

            /// Lấy ID để kiểm tra
            string id_Check = "";
            // Both duplicate checks receive id_Check: empty on insert, and the selected row's Id
            // on update.
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.UpdateData)
            {
                id_Check = SelectedItem.Id;
            }

            /// Khai báo biến để trả về kết quả
            Company itemSave = null;

            new Thread(() =>
            {
                Thread.CurrentThread.IsBackground = true;

                // Email is checked first, Ma_So_Thue only when Email is unique, and SaveData only
                // when both are unique. At most one flag is true, so at most one warning appears;
                // if both values are duplicates, only the Email warning shows.
                bool _bCheckExitstMst = false;
                bool _bCheckExitstEmail = CompanyModel.Instance.CheckExistEmail(Email, id_Check);
                if (!_bCheckExitstEmail)
                {
                    _bCheckExitstMst = CompanyModel.Instance.CheckExistMst(Ma_So_Thue, id_Check);
                    if (!_bCheckExitstMst)
                    {
                        itemSave = SaveData();
                    }
                }


                // The UI work runs through Invoke on the editor's dispatcher, because the result
                // touches List and both windows.
                WindowEditorCur.Dispatcher.Invoke(new Action(delegate
                {
                    if (itemSave != null)
                    {
                        if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.InsertData)
                        {
                            // Only an insert adds to List; an update changed the object already in
                            // it.
                            List.Add(itemSave);
                        }
                        WindowEditorCur.Close();
                        // Id was set by SaveData on insert or by GetDataToVariable on update, and
                        // it selects the saved row in the browser grid.
                        int index = string.IsNullOrEmpty(Id) == true ? 0 : List.IndexOf(List.Where(x => x.Id == Id).FirstOrDefault());
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, index);
                    }
                    else
                    {
                        if (_bCheckExitstMst)
                        {
                            MessageBox.Show("Mã số thuế này đã tồn tại, vui lòng liên hệ nhà cung cấp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        if (_bCheckExitstEmail)
                        {
                            MessageBox.Show("Email đã tồn tại, vui lòng thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    // Runs on both paths. After a failed save the editor stays open with its
                    // controls usable again.
                    WindowEditorCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;
                }));
            }).Start();
        }



        /// <summary>
        /// Thực thi lệnh filter
        /// </summary>
        private List<Company> ExecuteDynamicQueryFilter(string TargetProperty, string Value)
        {
            // Matches by case-insensitive substring on the property named by the column binding
            // path; a null value matches as "". It throws if the property is missing. It always filters
            // ListAll, so only the newest clause applies even though ListClauseFilter keeps every
            // clause.
            return ListAll.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x, null) ?? "").ToString().ToLower().Contains(Value.ToLower())).ToList();
        }

        /// <summary>
        /// Xử lý Filter
        /// </summary>
        private void FilterData()
        {
            // Created before the dialog opens, because HuyLocCommand's CanExecute reads
            // ListClauseFilter.Count.
            if (ListClauseFilter == null)
            {
                ListClauseFilter = new ObservableCollection<FieldFilter>();
            }

            /// Load data 1. Load các filter và column
            ListFieldFilter = new ObservableCollection<FieldFilter>();
            // Only DataGridTextColumn columns become filter fields, each keyed by its binding
            // path, which ExecuteDynamicQueryFilter later uses as a property name.
            foreach (DataGridColumn column in WindowBrowserCur.dtgMain.Columns)
            {
                Binding bind = new Binding();
                if (column is DataGridTextColumn)
                {
                    bind = (column as DataGridTextColumn).Binding as Binding;
                    ListFieldFilter.Add(new FieldFilter(bind.Path.Path.ToString(), column.Header.ToString(),"",null));
                }                
            }

            /// Load data 3. Lấy giá trị đã select trên browser
            DataGridCellInfo Info = WindowBrowserCur.dtgMain.CurrentCell;
            // Preselects the field of the grid's current column, matched by header text; the first
            // match wins if two headers are equal. Any other column type falls back to the first
            // field.
            DataGridColumn ColumnCur = Info.Column;
            if (ColumnCur is DataGridTextColumn)
            {
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(ColumnCur.Header.ToString())).FirstOrDefault();
            }
            else
            {
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();
            }

            /// Load data 3. mở ra màn hình sửa filter
            BridetraLibrary.CreateLogFile("toi day");
            // The dialog shares this view model, so its commands set bHuyLoc, Gia_Tri_Loc and
            // SelectedFieldFilter on this same instance.
            LocDuLieuWindow f = new LocDuLieuWindow();
            BridetraLibrary.CreateLogFile("toi day1");
            f.Viewmodel = WindowBrowserCur.Viewmodel as QuanLyCongTyViewModel;
            f.DataContext = f.Viewmodel;
            BridetraLibrary.CreateLogFile("toi day2");
            f.cbFieldFilter.TableName = PublicVariable.BridetraEnumListName.LocField;
            f.cbFieldFilter.IsAllowEmpty = false;
            f.cbFieldFilter.IsLookUp = false;
            f.cbFieldFilter.ShowDataDefault(SelectedFieldFilter);
            BridetraLibrary.CreateLogFile("toi day3");
            /// Focus control
            BridetraControlsLib.SetFocusControl(f.grdMainControls, "txtGia_Tri_Loc");
            BridetraLibrary.CreateLogFile("toi day4");
            // Owner plus ShowDialog makes the dialog modal, and this method waits until one of the
            // three filter commands closes it.
            f.Owner = WindowBrowserCur;
            f.ShowInTaskbar = false;
            f.ShowDialog();

            // A cancelled dialog leaves List and ListClauseFilter unchanged.
            if (bHuyLoc)
            {
                return;
            }
            else
            {
                // Reset before applying, so the next dialog session again starts as cancelled.
                bHuyLoc = true;
                // The clause records the field key and value, and List becomes the matching subset
                // of ListAll.
                ListClauseFilter.Add(new FieldFilter(SelectedFieldFilter.Ma, "", Gia_Tri_Loc,null));
                List = new ObservableCollection<Company>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
            }
        }

        /// <summary>
        /// Returns true only when a row is selected, the user confirms, and the current user is not
        /// the sole admin according to AccountModel.
        /// </summary>
        private bool CheckDeleteData()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            else
            {
                if (MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return false;
            }

            /// Kiểm tra quyền (Chỉ có user có quyền admin mới được xóa hay không và chỉ có duy nhất 1 user phải tồn tại)

            if (PublicVariable.PubUserRoleCurrent == PublicVariable.BridetraEnumRole.AdminRole)
            {
                // For an AdminRole user, the delete is refused when CheckIsOnlyAdmin reports true.
                if (AccountModel.Instance.CheckIsOnlyAdmin())
                {
                    MessageBox.Show("User này là User quản trị duy nhất, bạn không thể xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            return true;
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the BackgroundWorker thread and stores only the success flag; the completed
            // handler acts on it.
            bResultDelete = AccountModel.Instance.DeleteData(SelectedItem.Id);
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The index is taken before removal so that the selection can stay near the deleted
            // row.
            int index = List.IndexOf(SelectedItem);

            if (bResultDelete)
            {
                /// Xóa data
                Company itemRemove = ListAll.Where(x => x.Id == SelectedItem.Id).FirstOrDefault();
                if (itemRemove != null)
                {
                    ListAll.Remove(itemRemove);
                }
                List.Remove(SelectedItem);
                // Clamps to the new last row. Example: deleting row 4 of five leaves four rows, so
                // index becomes 3.
                if (index > List.Count - 1) index = List.Count - 1;
                BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, index);
            }
            else
            {
                MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // Restores the browser controls whether or not the delete succeeded.
            WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
            WindowBrowserCur.grdActionButton.IsEnabled = true;
        }
        #endregion
        #endregion
    }
}
