/*
 * Drives a list browser of TienTe records and the editor, merge and filter dialogs opened from it,
 * all bound to one view model instance. Loading, saving and deleting run on background threads
 * that call the model singletons, then switch back through the window's Dispatcher to refresh List
 * and re-enable the buttons. ListAll holds every loaded record and List holds what the grid shows,
 * so filtering narrows List from ListAll and cancelling the filter copies ListAll back. The editor
 * binds to flat properties that GetDataToVariable copies from SelectedItem, and SaveData writes
 * them back into a record. The merge and filter dialogs are modal: their commands only close the
 * dialog and set bHuyGopMa or bHuyLoc, which the opening method reads once ShowDialog returns.
 */
using Bridetra.BaseViewModel;
using Bridetra.Controls;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Bridetra.ZalneVia.ViewModel
{
    public class TienTeViewModel : BaseViewModel.BaseViewModel
    {
        #region Khai báo các biến toàn cục
        /// <summary>
        /// Row timestamp read when the editor opens in Edit mode. CheckSaveData reads it again and
        /// refuses the save if the two differ. It stays empty for Insert, which never compares it.
        /// </summary>
        private string timeStamp = "";
        /// <summary>
        /// Outcome of the merge dialog: true means cancelled or closed. Only ChapNhanGopMaCommand
        /// sets it false, and MergerData sets it back to true after reading it, so every new dialog
        /// starts out as cancelled.
        /// </summary>
        private bool bHuyGopMa = true;
        /// <summary>
        /// Outcome of the filter dialog, following the same rule as bHuyGopMa: ChapNhanLocCommand
        /// sets it false, and FilterData reads it and resets it after ShowDialog.
        /// </summary>
        private bool bHuyLoc = true;
        #endregion //Khai báo các biến toàn cục
        #region Gọi các sự kiện
        //Call double click item
        public void dtgMain_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Does nothing unless the browser was opened as a lookup list, because
            // CallSelectedItemEvent checks BrowserListType first.
            CallSelectedItemEvent();
        }
        /// <summary>
        /// Each command is assigned once in the constructor. The browser, editor, merge and filter
        /// windows bind to them, and the Loaded commands must run before the others because they
        /// store the window references.
        /// </summary>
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
        #endregion //Gọi các sự kiện

        #region Biến và thuộc tính
        /// <summary>
        /// Full record set from the last load. Saves and deletes update it together with List, so a
        /// later filter, or a cancelled one, works on current data.
        /// </summary>
        private ObservableCollection<TienTe> _ListAll;
        public ObservableCollection<TienTe> ListAll
        {
            get { return _ListAll; }
            set { _ListAll = value; OnPropertyChanged("ListAll"); }
        }
        /// <summary>
        /// Rows shown in the grid: either a copy of ListAll or a filtered subset of it. Load,
        /// filter and filter cancel replace it with a new collection, so bindings pick up the
        /// change through the property notification.
        /// </summary>
        private ObservableCollection<TienTe> _List;
        public ObservableCollection<TienTe> List
        {
            get { return _List; }
            set { _List = value; OnPropertyChanged("List"); }
        }
        private TienTe _SelectedItem;
        public TienTe SelectedItem
        {
            get { return _SelectedItem; }
            // Besides notifying, a non-null value is copied into the editor fields and described
            // in Window_Info. Example: the third of five rows gives position 3/5 followed by its
            // code and name.
            set
            {
                _SelectedItem = value;
                OnPropertyChanged("SelectedItem");
                if (SelectedItem != null)
                {
                    GetDataToVariable();
                    int iCountRec = (List == null) ? 0 : List.Count;
                    // The position is found by Id in List. A record that is not in List, such as
                    // one filtered out, gives IndexOf -1, which is shown as position 0.
                    int iIndexCurrent = (List == null) ? 0 : List.IndexOf(List.Where(x => x.Id == SelectedItem.Id).FirstOrDefault());
                    Window_Info = String.Format("Bản ghi: {0}/{1} - {2}: {3}", iIndexCurrent + 1, iCountRec, SelectedItem.Ma_Tien_Te, SelectedItem.Ten_Tien_Te);
                }
            }
        }
        /// <summary>
        /// Candidate targets for a merge, loaded by MergerData for the code being merged.
        /// SelectedGopNew is the chosen target and starts as the first candidate.
        /// </summary>
        private ObservableCollection<MergerList> _ListGopNew;
        public ObservableCollection<MergerList> ListGopNew
        {
            get { return _ListGopNew; }
            set { _ListGopNew = value; OnPropertyChanged("ListGopNew"); }
        }
        private MergerList _SelectedGopNew;
        public MergerList SelectedGopNew
        {
            get { return _SelectedGopNew; }
            set { _SelectedGopNew = value; OnPropertyChanged("SelectedGopNew"); }
        }
        /// <summary>
        /// Clauses from accepted filters. FilterData appends one each time and HuyLocCommand clears
        /// them. Each filter runs against ListAll with only its own clause, so List reflects the
        /// latest clause.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListClauseFilter;
        public ObservableCollection<FieldFilter> ListClauseFilter
        {
            get { return _ListClauseFilter; }
            set { _ListClauseFilter = value; OnPropertyChanged("ListClauseFilter"); }
        }
        /// <summary>
        /// Rebuilt on every FilterData call from the grid's text columns. An entry's Ten is
        /// compared with a column header, and its Ma is used as the property name to filter on.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListFieldFilter;
        public ObservableCollection<FieldFilter> ListFieldFilter
        {
            get { return _ListFieldFilter; }
            set { _ListFieldFilter = value; OnPropertyChanged("ListFieldFilter"); }
        }
        private FieldFilter _SelectedFieldFilter;
        public FieldFilter SelectedFieldFilter
        {
            get { return _SelectedFieldFilter; }
            set { _SelectedFieldFilter = value; OnPropertyChanged("SelectedFieldFilter"); }
        }
        /// <summary>
        /// Editor-bound copies of the selected record's fields. On Insert, SaveData takes CreatedBy
        /// and ModifiedBy from the current user and -1 instead of these fields. On Edit, ModifiedBy
        /// is written back as copied.
        /// </summary>
        private string _Ma_Tien_Te;
        private string _Ten_Tien_Te;
        private decimal _Ty_Gia;
        private string _Ghi_Chu;
        private int _CreatedBy;
        private int _ModifiedBy;

        public string Ghi_Chu
        {
            get { return _Ghi_Chu; }
            set { _Ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); }
        }
        public int CreatedBy
        {
            get { return _CreatedBy; }
            set { _CreatedBy = value; OnPropertyChanged("CreatedBy"); }
        }
        public int ModifiedBy
        {
            get { return _ModifiedBy; }
            set { _ModifiedBy = value; OnPropertyChanged("ModifiedBy"); }
        }
        public string Ma_Tien_Te
        {
            get { return _Ma_Tien_Te; }
            set { _Ma_Tien_Te = value; OnPropertyChanged("Ma_Tien_Te"); }
        }
        public string Ten_Tien_Te
        {
            get { return _Ten_Tien_Te; }
            set { _Ten_Tien_Te = value; OnPropertyChanged("Ten_Tien_Te"); }
        }
        public decimal Ty_Gia
        {
            get { return _Ty_Gia; }
            set { _Ty_Gia = value; OnPropertyChanged("Ty_Gia"); }
        }

        /// <summary>
        /// Visible only when the browser was opened as a LookUpList; LoadedWindowCommand sets it.
        /// </summary>
        private Visibility _VisibleLookUp;
        public Visibility VisibleLookUp
        {
            get { return _VisibleLookUp; }
            set { _VisibleLookUp = value; OnPropertyChanged("VisibleLookUp"); }
        }
        /// <summary>
        /// Set when the editor's Loaded command runs, and its setter raises no change notification.
        /// CheckValidateData, the save path and CancelCommand all dereference it, so they depend on
        /// an editor having loaded.
        /// </summary>
        private EditorListWindow _WindowEditorCur;
        public EditorListWindow WindowEditorCur
        {
            get { return _WindowEditorCur; }
            set { _WindowEditorCur = value; }
        }
        /// <summary>
        /// Set by LoadedWindowCommand. The browser-side commands and the threaded load and delete
        /// use it, so that command has to run first.
        /// </summary>
        private BrowserListWindow _WindowBrowserCur;
        public BrowserListWindow WindowBrowserCur
        {
            get { return _WindowBrowserCur; }
            set { _WindowBrowserCur = value; }
        }
        private string _Title_Browser;
        private string _Title_Edit;
        /// <summary>
        /// Code and name of the record being merged, captured by MergerData before the dialog opens
        /// and shown in its confirmation text.
        /// </summary>
        private string _Ma_Gop_Old;
        private string _Ten_Gop_Old;
        /// <summary>
        /// Text typed in the filter dialog. ExecuteDynamicQueryFilter matches it as a
        /// case-insensitive substring.
        /// </summary>
        private string _Gia_Tri_Loc;

        public string Title_Edit
        {
            get { return _Title_Edit; }
            set { _Title_Edit = value; OnPropertyChanged("Title_Edit"); }
        }
        public string Title_Browser
        {
            get { return _Title_Browser; }
            set { _Title_Browser = value; OnPropertyChanged("Title_Browser"); }
        }
        public string Ma_Gop_Old
        {
            get { return _Ma_Gop_Old; }
            set { _Ma_Gop_Old = value; OnPropertyChanged("Ma_Gop_Old"); }
        }
        public string Ten_Gop_Old
        {
            get { return _Ten_Gop_Old; }
            set { _Ten_Gop_Old = value; OnPropertyChanged("Ten_Gop_Old"); }
        }
        public string Gia_Tri_Loc
        {
            get { return _Gia_Tri_Loc; }
            set { _Gia_Tri_Loc = value; OnPropertyChanged("Gia_Tri_Loc"); }
        }

        /// <summary>
        /// Toolbar visibility flags. On load VisibleAccount is shown only for the user list, and
        /// the other three are always collapsed.
        /// </summary>
        private Visibility _VisibleAccount;
        private Visibility _VisibleResetDefault;
        private Visibility _VisibleSetDefault;
        private Visibility _VisibleVerify;
        private string _Window_Info;

        public Visibility VisibleAccount
        {
            get { return _VisibleAccount; }
            set { _VisibleAccount = value; OnPropertyChanged("VisibleAccount"); }
        }
        public Visibility VisibleResetDefault
        {
            get { return _VisibleResetDefault; }
            set { _VisibleResetDefault = value; OnPropertyChanged("VisibleResetDefault"); }
        }
        public Visibility VisibleSetDefault
        {
            get { return _VisibleSetDefault; }
            set { _VisibleSetDefault = value; OnPropertyChanged("VisibleSetDefault"); }
        }
        public Visibility VisibleVerify
        {
            get { return _VisibleVerify; }
            set { _VisibleVerify = value; OnPropertyChanged("VisibleVerify"); }
        }

        /// <summary>
        /// Status text: the current record's position and code, or a notice when the loaded list is
        /// empty.
        /// </summary>
        public string Window_Info
        {
            get { return _Window_Info; }
            set { _Window_Info = value; OnPropertyChanged("Window_Info"); }
        }
        #endregion //Biến và thuộc tính

        #region Khởi tạo
        /// <summary>
        /// Every command is built here, with CanExecute as the first lambda and the action as the
        /// second. Most CanExecute lambdas always return true; Save, Merger, ChapNhanGopMa, HuyLoc
        /// and ChapNhanLoc depend on state.
        /// </summary>
        public TienTeViewModel()
        {
            #region Khi ViewBrowser được Loaded! 
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // p is cast to BrowserListWindow without a check. Every later browser action goes
                // through this stored reference.
                WindowBrowserCur = p as BrowserListWindow;

                if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.LookUpList)
                {
                    VisibleLookUp = Visibility.Visible;
                }
                else
                {
                    VisibleLookUp = Visibility.Collapsed;
                }
                // Collapsed first and then shown only for the user list, so a browser of any other
                // list always hides it.
                VisibleAccount = Visibility.Collapsed;
                if (WindowBrowserCur.ListNameWindow == PublicVariable.BridetraEnumListName.BridetraUserList)
                {
                    VisibleAccount = Visibility.Visible;
                }
                VisibleResetDefault = VisibleSetDefault = Visibility.Collapsed;
                VisibleVerify = Visibility.Collapsed;

                // Starts the background load and returns at once. Language resources, title and
                // event log are set while the load is still running.
                LoadDataBrowserByThread();
                BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);
                Title_Browser = "Danh mục tiền tệ: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, F6-Gộp mã, F8-Xóa, Esc-Thoát";
                EventLogModel.Instance.InsertData("TienTeViewCommand");
            });
            #endregion //Khi ViewBrowser Loaded
            #region Thêm mới
            AddCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // Copies the current selection into the editor fields before opening in Insert
                // mode. The editor's Loaded command then clears only the code, so name, Ty_Gia and
                // Ghi_Chu start with the selected record's values.
                GetDataToVariable();
                EditorListWindow Wd = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Insert, WindowBrowserCur);
                Wd.Show();
            });
            #endregion //Thêm mới
            #region Sửa
            EditCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // Edit needs a selected record and a loaded List; otherwise only a warning is
                // shown and no editor opens.
                if (SelectedItem == null || List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                GetDataToVariable();
                EditorListWindow Wd = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Edit, WindowBrowserCur);
                Wd.Show();
            });
            #endregion //Sửa
            #region Xóa dữ liệu
            DeleteCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // CheckDeleteData asks for confirmation and checks usage on the UI thread; the
                // delete itself runs on a thread only after both pass.
                if (CheckDeleteData()) DeleteDataByThread();
            });
            #endregion //Xóa dữ liệu
            #region Loc dữ liệu
            FilterCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                FilterData();
            });
            #endregion //Loc dữ liệu
            #region Đóng của sổ ViewBrowser (Window1)
            CloseCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur.Close();
            });
            #endregion //Đóng của sổ
            #region Refresh
            RefreshCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // Reloads ListAll and rebuilds List from it, so a filtered view is replaced by all
                // rows. ListClauseFilter is left as it is.
                LoadDataBrowserByThread();
            });
            #endregion //Refresh

            #region Khi ViewEdit được Loaded! Bao gồm cả thêm mới lẫn chỉnh sửa
            LoadedEditWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);
                WindowEditorCur = p as EditorListWindow;

                // Insert clears only the code. Edit records the row's current timestamp, which
                // CheckSaveData later compares with a fresh read to catch changes made in the
                // meantime.
                if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Insert)
                {
                    Title_Edit = "Thêm mã tiền tệ mới";
                    Ma_Tien_Te = "";
                }
                else
                {
                    // Relies on SelectedItem being set; EditCommand returns early when it is null.
                    timeStamp = DataProvider.Instance.GetTimestamp("Gdm_Tien_Te", "Id", SelectedItem.Id);
                    Title_Edit = "Sửa mã tiền tệ";
                }
                Layout.LoadStructureGridEditor(WindowEditorCur);
                BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtMa_Tien_Te");
            });
            #endregion //Khi ViewEdit được Loaded
            #region Lưu (Cho cả thêm mới và chỉnh sửa)
            // Save stays disabled until CheckValidateData passes on the field values.
            // CheckSaveData then runs the database checks on the UI thread before the save moves
            // to a background thread.
            SaveCommand = new RelayCommand<Window>((p) => { return CheckValidateData(); }, (p) =>
            {
                if (CheckSaveData()) SaveDataByThread();
            });
            #endregion //Lưu
            #region Hủy thao tác
            CancelCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowEditorCur.Close();
            });
            #endregion //Hủy thao tác

            #region Chọn giá trị cho lookup
            SelectCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                CallSelectedItemEvent();
            });
            #endregion //Chọn giá trị cho lookup
            #region Gộp mã
            MergerCommand = new RelayCommand<Window>((p) =>
            {
                // Merge is enabled only while a record is selected; MergerData checks this again.
                return SelectedItem == null ? false : true;
            }, (p) =>
            {
                MergerData();
            });
            HuyGopMaCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                (p as GopMaWindow).Close();
                // Leaves the flag true, so MergerData returns without merging once ShowDialog
                // ends.
                bHuyGopMa = true;
            });
            ChapNhanGopMaCommand = new RelayCommand<Window>((p) => { return SelectedGopNew == null ? false : true; }, (p) =>
            {
                if (SelectedGopNew == null)
                {
                    MessageBox.Show("Bạn phải chọn mã muốn gộp đến!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Answering No leaves the dialog open and the flag unchanged. Yes closes it and
                // marks the merge as accepted.
                if (MessageBox.Show(String.Format("Bạn có chắc chắn muốn gộp dữ liệu {0} vào {1} không?", Ma_Gop_Old, SelectedGopNew.Ma), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                 MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;
                (p as GopMaWindow).Close();
                bHuyGopMa = false;
            });
            #endregion //Gộp mã
            #region Lọc dữ liệu
            // Enabled only after at least one filter has been accepted. ListClauseFilter exists by
            // then because FilterData creates it before opening the dialog.
            HuyLocCommand = new RelayCommand<Window>((p) => { return ListClauseFilter.Count == 0 ? false : true; }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                // Restores every row from ListAll and forgets all clauses; the flag stays true so
                // FilterData applies nothing.
                List = new ObservableCollection<TienTe>(ListAll);
                ListClauseFilter.Clear();
                bHuyLoc = true;
            });
            ThoatLocCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                // Closes without touching List, so the current view, filtered or not, stays as it
                // was.
                bHuyLoc = true;
            });
            ChapNhanLocCommand = new RelayCommand<Window>((p) =>
            {
                // Accept is enabled only with both a field and a non-empty value. The action
                // repeats the same two checks with messages.
                return SelectedFieldFilter == null || string.IsNullOrEmpty(Gia_Tri_Loc) ? false : true;
            }, (p) =>
            {
                if (string.IsNullOrEmpty(Gia_Tri_Loc))
                {
                    MessageBox.Show("Không có giá trị cần lọc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (SelectedFieldFilter == null)
                {
                    MessageBox.Show("Không có thông tin trường cần lọc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                (p as LocDuLieuWindow).Close();
                // Marks the filter as accepted; FilterData adds the clause and rebuilds List after
                // ShowDialog returns.
                bHuyLoc = false;
            });
            #endregion //Lọc dữ liệu
        }
        #endregion //Khởi tạo

        #region Chọn giá trị lookup
        /// <summary>
        /// Raised with the chosen record when a lookup selection is made.
        /// </summary>
        public event SelectedItemHandler SelectedItemEvent;
        /// <summary>
        /// Acts only for lookup browsers. It hands the full list and the selection to the base
        /// class's lookup event, raises SelectedItemEvent, then closes the browser. Any exception
        /// shows the details and keeps the browser open, and a handler that already ran stays run.
        /// </summary>
        private void CallSelectedItemEvent()
        {
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.LookUpList)
            {
                try
                {
                    RaiseSelectedItemLookupEvent(ListAll, SelectedItem);
                    // DrareTia lookups subscribe here with a single-item handler.
                    SelectedItemEvent?.Invoke(SelectedItem);
                    WindowBrowserCur.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Đang không thể chọn được giá trị danh mục\n" + ex.ToString(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }
        #endregion //Chọn giá trị lookup

        #region Load Data
        /// <summary>
        /// Copies the selected record into the editor-bound properties, which the editor and
        /// SaveData use instead of the record itself.
        /// </summary>
        private void GetDataToVariable()
        {
            if (SelectedItem == null)
            {
                // Assigning runs the setter, which calls back into this method once. By then
                // SelectedItem is non-null, so the nesting stops and the fields are copied from
                // the empty record.
                SelectedItem = new TienTe();
            }
            Ma_Tien_Te = SelectedItem.Ma_Tien_Te;
            Ten_Tien_Te = SelectedItem.Ten_Tien_Te;
            Ty_Gia = SelectedItem.Ty_Gia;
            Ghi_Chu = SelectedItem.Ghi_Chu;
            CreatedBy = SelectedItem.CreatedBy;
            ModifiedBy = SelectedItem.ModifiedBy;
        }
        private void LoadDataBrowser()
        {
            // Runs on the background thread and replaces ListAll with a new collection filled from
            // TienTeModel.
            ListAll = new ObservableCollection<TienTe>(TienTeModel.Instance.GetListModel());
        }
        /// <summary>
        /// Progress bar on and buttons off until the UI-thread callback restores them. A load that
        /// throws is logged, and the callback still restores them.
        /// </summary>
        private void LoadDataBrowserByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            Thread t = new Thread(() =>
            {
                try
                {
                    LoadDataBrowser();
                }
                catch (Exception ex)
                {
                    // A failed load is logged; the list keeps what it held, or starts empty.
                    BridetraLibrary.CreateLogFile(ex.ToString());
                    ListAll = ListAll ?? new ObservableCollection<TienTe>();
                }
                // List, the grid and the buttons belong to the window, so they are updated through
                // its Dispatcher. List is copied from ListAll, which drops any filtered view.
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    List = new ObservableCollection<TienTe>(ListAll);
                    if (List.Count == 0) Window_Info = "Chưa có bản ghi nào!";
                    Layout.LoadStructureDataGridBrowser(WindowBrowserCur, "");
                    // Layout is applied first and then the first row is selected, which runs the
                    // SelectedItem setter and fills Window_Info and the editor fields.
                    BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, 0);
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });

            });
            // A background thread does not keep the process alive when the windows close.
            t.IsBackground = true;
            t.Start();
        }
        #endregion //Load Data
        #region Save Data
        /// <summary>
        /// Used as Save's CanExecute. Insert needs a code, a name and a non-zero Ty_Gia; Edit also
        /// needs a selected record. Example: Ty_Gia 0 with both texts filled returns false and Save
        /// stays disabled.
        /// </summary>
        private bool CheckValidateData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Insert)
            {
                if (String.IsNullOrEmpty(Ma_Tien_Te) == true || String.IsNullOrEmpty(Ten_Tien_Te) == true || Ty_Gia == 0)
                    return false;
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit)
            {
                if (String.IsNullOrEmpty(Ten_Tien_Te) == true || String.IsNullOrEmpty(Ma_Tien_Te) == true || SelectedItem == null || Ty_Gia == 0)
                    return false;
                {
                    var query = List.Where(x => x.Id == SelectedItem.Id);
                    if (query != null && query.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Order matters: for Edit, the concurrency check against the timestamp from editor load
        /// comes first, and only then the duplicate-code check. A false result from
        /// GetCountList_ByCode is reported with the existing-code message and blocks the save.
        /// </summary>
        private bool CheckSaveData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit)
            {
                if (!(DataProvider.Instance.GetTimestamp("Gdm_Tien_Te", "Id", SelectedItem.Id).Equals(timeStamp)))
                {
                    MessageBox.Show("Bản ghi này đã có sự thay đổi bạn không thể lưu, hãy thoát ra và thử lại", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Insert)
            {
                if (TienTeModel.Instance.GetCountList_ByCode(Ma_Tien_Te) == false)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_ExitsCode"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit)
            {
                // The Edit form also passes the record's Id along with the code.
                if (TienTeModel.Instance.GetCountList_ByCode(Ma_Tien_Te, SelectedItem.Id) == false)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_ExitsCode"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Runs on the background thread. Insert builds a record with a new Guid string Id, the
        /// current user and company, and ModifiedBy -1, and adds it to ListAll only after
        /// InsertData succeeds; List gets it later in the UI callback.
        /// </summary>
        private TienTe SaveData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Insert)
            {
                TienTe itemSave = new TienTe()
                {
                    Id = Guid.NewGuid().ToString(),
                    Ma_Tien_Te = Ma_Tien_Te,
                    Ten_Tien_Te = Ten_Tien_Te,
                    Ty_Gia = Ty_Gia,
                    Ghi_Chu = Ghi_Chu,
                    CreatedBy = PublicVariable.PubIdUserCurrent,
                    ModifiedBy = -1,
                    IdKey_Company = PublicVariable.PubIdCompanyCurrent
                };
                if (TienTeModel.Instance.InsertData(itemSave) == true)
                {
                    ListAll.Add(itemSave);
                    return itemSave;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                               MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit)
            {
                // The row in List is changed in place before UpdateData runs. Rows in List and
                // ListAll are the same objects when List was copied from ListAll.
                TienTe itemCurrent = List.Where(x => x.Id == SelectedItem.Id).SingleOrDefault();

                itemCurrent.Ma_Tien_Te = Ma_Tien_Te;
                itemCurrent.Ten_Tien_Te = Ten_Tien_Te;
                itemCurrent.Ty_Gia = Ty_Gia;
                itemCurrent.Ghi_Chu = Ghi_Chu;
                itemCurrent.ModifiedBy = ModifiedBy;

                if (TienTeModel.Instance.UpdateData(itemCurrent) == true)
                {
                    SelectedItem.Ten_Tien_Te = Ten_Tien_Te;

                    // Removing and re-adding by Id moves the record to the end of ListAll.
                    ListAll.Remove(ListAll.Where(x => x.Id == itemCurrent.Id).FirstOrDefault());
                    ListAll.Add(itemCurrent);
                    return itemCurrent;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                               MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            // Any action other than Insert or Edit saves nothing and reports null.
            return null;
        }
        private void SaveDataByThread()
        {
            // The editor's progress bar is shown and its buttons and inputs are disabled until the
            // UI callback restores them.
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;
            TienTe itemSave = null;
            Thread t = new Thread(() =>
            {
                itemSave = SaveData();
                WindowEditorCur.Dispatcher.Invoke(() =>
                {
                    if (itemSave != null)
                    {
                        // Only Insert adds to List, because Edit already changed the shared object
                        // in place.
                        if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Insert) List.Add(itemSave);
                        WindowEditorCur.Close();
                        // Selects the first row whose code equals the saved code. Example: saving
                        // a code that sits in the fourth row selects index 3.
                        int iIndex = String.IsNullOrEmpty(Ma_Tien_Te) ? 0 : List.IndexOf(List.Where(x => x.Ma_Tien_Te == Ma_Tien_Te).FirstOrDefault());
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, iIndex);
                    }
                    WindowEditorCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;
                });
            });
            t.IsBackground = true;
            t.Start();
        }
        #endregion //Save Data

        #region Delete Data
        bool CheckDeleteData()
        {
            // Checks run in order: a selection must exist, the user must confirm, and then the
            // code must not be used elsewhere. CheckExistsData_ByCode above zero blocks the
            // delete.
            if (SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                               MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if (MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                 MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return false;
            if (DataProvider.Instance.CheckExistsData_ByCode("Ma_Tien_Te", SelectedItem.Ma_Tien_Te, PublicVariable.PubIdCompanyCurrent) > 0)
            {
                MessageBox.Show("Danh mục này đã có dữ liệu phát sinh nên không thể xóa, hãy thực hiện sửa hoặc gộp mã!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                               MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes SelectedItem on a background thread and updates both lists on the UI thread. It
        /// is also called from MergerData, where only that method's Yes/No question comes before
        /// it.
        /// </summary>
        private void DeleteDataByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            bool bResultDelete = false;
            Thread t = new Thread(() =>
            {
                bResultDelete = TienTeModel.Instance.DeleteData(SelectedItem.Id);
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    // The index is taken before removal so the selection can stay at the same
                    // position afterwards.
                    int iIndex = List.IndexOf(SelectedItem);
                    if (bResultDelete)
                    {
                        TienTe itemDel = ListAll.Where(x => x.Id == SelectedItem.Id).FirstOrDefault();
                        if (itemDel != null) ListAll.Remove(itemDel);
                        List.Remove(SelectedItem);
                        // Clamps to the new last row. Example: with 5 rows, deleting index 4
                        // leaves 4 rows and selects index 3; deleting the only row gives -1.
                        if (iIndex > List.Count - 1)
                        {
                            iIndex = List.Count - 1;
                        }
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, iIndex);
                    }
                    else
                    {
                        MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                      MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            });
            t.IsBackground = true;
            t.Start();
        }
        #endregion //Delete Data

        #region Gộp mã
        /// <summary>
        /// Captures the selected code, loads merge candidates, and opens the modal merge dialog. If
        /// it was accepted, calls AcceptMerger with the old and new codes and offers to delete the
        /// old record.
        /// </summary>
        void MergerData()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Bạn phải chọn mã cần gộp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                               MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            Ma_Gop_Old = SelectedItem.Ma_Tien_Te;
            Ten_Gop_Old = SelectedItem.Ten_Tien_Te;

            ListGopNew = new ObservableCollection<MergerList>(MergerListModel.Instance.GetListModel(PublicVariable.BridetraEnumListName.BridetraTienTeList, Ma_Gop_Old));
            SelectedGopNew = ListGopNew.FirstOrDefault();
            // Stops with a message when no candidate is returned, so the dialog never opens with
            // an empty list.
            if (ListGopNew.Count == 0 || SelectedGopNew == null)
            {
                MessageBox.Show("Không lấy được hoặc không tồn tại danh sách mã gộp, hãy thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                               MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            GopMaWindow Wd = new GopMaWindow();
            // The dialog's DataContext is the browser's Viewmodel cast to this type, and its
            // commands and SelectedGopNew are read from there.
            Wd.DataContext = Wd.Viewmodel = (WindowBrowserCur.Viewmodel as TienTeViewModel);
            Wd.cbMergerListNew.TableName = PublicVariable.BridetraEnumListName.BridetraGopMaList;
            Wd.cbMergerListNew.IsAllowEmpty = false;
            Wd.cbMergerListNew.IsLookUp = false;
            Wd.cbMergerListNew.ShowDataDefault(SelectedGopNew);
            BridetraControlsLib.SetFocusControl(Wd.grdMainControls, "cbMergerListNew");
            Wd.Owner = WindowBrowserCur;
            Wd.ShowInTaskbar = false;
            // Blocks until the dialog closes; bHuyGopMa then tells whether it was accepted.
            Wd.ShowDialog();

            if (bHuyGopMa == true) return;
            // Reset so the next merge dialog starts as cancelled.
            bHuyGopMa = true;
            MergerListModel.Instance.AcceptMerger(PublicVariable.BridetraEnumListName.BridetraTienTeList, Ma_Gop_Old, SelectedGopNew.Ma);
            if (MessageBox.Show(String.Format("Bạn có muốn xóa mã cần gộp không? ({0})", Ma_Gop_Old), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                              MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Deletes SelectedItem, which is still the merged-away record unless the selection
                // changed.
                DeleteDataByThread();
            }
        }
        #endregion //Gộp mã

        #region Lọc dữ liệu
        /// <summary>
        /// Reads TargetProperty by reflection from each record in ListAll, turns null into an empty
        /// string, and compares lower-cased text. Example: a value "AbcD" with Value "bc" gives
        /// "abcd" containing "bc", so the row matches. Non-string values are compared through
        /// ToString.
        /// </summary>
        private List<TienTe> ExecuteDynamicQueryFilter(string TargetProperty, String Value)
        {
            return ListAll.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x, null) ?? "").ToString().ToLower().Contains(Value.ToLower())).ToList();
        }
        void FilterData()
        {
            // Created on first use, so HuyLocCommand's CanExecute has a collection to count.
            if (ListClauseFilter == null)
            {
                ListClauseFilter = new ObservableCollection<FieldFilter>();
            }
            ListFieldFilter = new ObservableCollection<FieldFilter>();
            #region DataGridTextColumn
            // Only text columns become filter fields; other column types are skipped.
            foreach (DataGridColumn col in (WindowBrowserCur.dtgMain).Columns)
            {
                Binding BindingCur = new Binding();
                if (col is DataGridTextColumn)
                {
                    BindingCur = (Binding)((col as DataGridTextColumn).Binding);
                    ListFieldFilter.Add(new FieldFilter(BindingCur.Path.Path.ToString(), col.Header.ToString()));
                }
            }
            #endregion //DataGridTextColumn
            var currentCellInfo = (WindowBrowserCur.dtgMain).CurrentCell;
            var columnCur = currentCellInfo.Column;
            // Preselects the field of the current cell's column by header. When the current column
            // is not a text column, the first field is used.
            if (columnCur is DataGridTextColumn)
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(columnCur.Header.ToString())).FirstOrDefault();
            else
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();

            LocDuLieuWindow Wd = new LocDuLieuWindow();
            Wd.DataContext = Wd.Viewmodel = (WindowBrowserCur.Viewmodel as TienTeViewModel);
            Wd.cbFieldFilter.TableName = PublicVariable.BridetraEnumListName.BridetraLocList;
            Wd.cbFieldFilter.IsAllowEmpty = false;
            Wd.cbFieldFilter.IsLookUp = false;
            Wd.cbFieldFilter.ShowDataDefault(SelectedFieldFilter);
            BridetraControlsLib.SetFocusControl(Wd.grdMainControls, "txtGia_Tri_Loc");
            Wd.Owner = WindowBrowserCur;
            Wd.ShowInTaskbar = false;
            // Blocks until the filter dialog closes; bHuyLoc then tells whether a filter was
            // accepted.
            Wd.ShowDialog();

            if (bHuyLoc == true) return;
            // Reset so the next filter dialog starts as cancelled.
            bHuyLoc = true;
            ListClauseFilter.Add(new FieldFilter(SelectedFieldFilter.Ma, "", Gia_Tri_Loc));
            // Filters ListAll, not the current List, so this result replaces the previous filtered
            // view.
            List = new ObservableCollection<TienTe>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
        }
        #endregion //Lọc dữ liệu
    }
}
