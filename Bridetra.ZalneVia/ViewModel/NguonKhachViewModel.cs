/*
 * A WPF view model for one catalogue of NguonKhach records. It drives a browse grid, a non-modal
 * editor window, and two modal dialogs: GopMaWindow for merging and LocDuLieuWindow for filtering.
 * Every command is wired in the constructor, and slow database work runs on background threads
 * that hand their results back through the window's Dispatcher. ListAll holds every loaded record
 * and List holds the rows the grid shows, which can be a filtered subset. GetDataToVariable copies
 * the selected row into flat editor properties, and SaveData reads them back. The modal dialogs
 * share this instance as DataContext and report accept or cancel through the bHuyGopMa and bHuyLoc
 * flags, which the opener reads after ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using Bridetra.BaseViewModel;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Bridetra.Lib;
using System.Windows.Media;
using System.Threading;
using Bridetra.Controls;
using Bridetra.Resource;

namespace Bridetra.ZalneVia.ViewModel
{
    /// <summary>
    /// Each property setter calls the base class's OnPropertyChanged with its own name, so bound
    /// controls refresh whenever a value is assigned.
    /// </summary>
    public class NguonKhachViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region ViewModel
        /// <summary>
        /// Each command is a RelayCommand: the first lambda is its can-execute test and the second
        /// is the action.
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
        public ICommand PrintCommand { get; set; }
        public ICommand PreviewCommand { get; set; }
        public ICommand ImportCommand { get; set; }
        public ICommand ExportCommand { get; set; }
        #endregion

        #region BrowserListWindow
        /// <summary>
        /// Holds the full data set loaded for the browse window. Refresh, removing the filter and
        /// filtering all rebuild List from it, and save and delete update it alongside List.
        /// </summary>
        private ObservableCollection<NguonKhach> _ListAll;
        public ObservableCollection<NguonKhach> ListAll { get => _ListAll; set { _ListAll = value; OnPropertyChanged("ListAll"); } }

        /// <summary>
        /// The collection bound to the grid. Applying or removing a filter replaces it with a new
        /// collection rather than editing it, so it may hold fewer rows than ListAll.
        /// </summary>
        private ObservableCollection<NguonKhach> _List;
        public ObservableCollection<NguonKhach> List { get => _List; set { _List = value; OnPropertyChanged("List"); } }

        private NguonKhach _SelectedItem;
        /// <summary>
        /// Besides storing the row, a non-null value copies that row into the editor properties and
        /// rewrites the record counter in Window_Info.
        /// </summary>
        public NguonKhach SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                _SelectedItem = value;
                OnPropertyChanged("SelectedItem");
                // Assigning null leaves the editor fields and the counter showing the previous
                // record.
                if (SelectedItem != null)
                {
                    GetDataToVariable();

                    int iCountAll = List == null ? 0 : List.Count;
                    // Finds the position by Id rather than by reference. A row absent from List
                    // gives IndexOf -1, so the counter reads 0/N; the third of ten rows reads 3/10
                    // followed by its name.
                    int iIndexCur = List == null ? 0 : List.IndexOf(List.Where(x => x.Id == SelectedItem.Id).FirstOrDefault());
                    Window_Info = string.Format("Bản ghi: {0}/{1} - {2}", iIndexCur + 1, iCountAll, SelectedItem.Ten_Nguon_Khach);
                }
            }
        }

        /// <summary>
        /// Candidate target codes for a merge, loaded by MergerData for the record being merged
        /// away.
        /// </summary>
        private ObservableCollection<MergerList> _ListGopNew;
        public ObservableCollection<MergerList> ListGopNew { get => _ListGopNew; set { _ListGopNew = value; OnPropertyChanged("ListGopNew"); } }

        /// <summary>
        /// The merge target picked in GopMaWindow. ChapNhanGopMaCommand can run only while this is
        /// set.
        /// </summary>
        private MergerList _SelectedGopNew;
        public MergerList SelectedGopNew { get => _SelectedGopNew; set { _SelectedGopNew = value; OnPropertyChanged("SelectedGopNew"); } }

        /// <summary>
        /// Gains one clause each time a filter is accepted and is emptied by HuyLocCommand, whose
        /// can-execute test depends on its count.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListClauseFilter;
        public ObservableCollection<FieldFilter> ListClauseFilter { get => _ListClauseFilter; set { _ListClauseFilter = value; OnPropertyChanged("ListClauseFilter"); } }

        /// <summary>
        /// Rebuilt on every FilterData call from the grid's current text columns.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListFieldFilter;
        public ObservableCollection<FieldFilter> ListFieldFilter { get => _ListFieldFilter; set { _ListFieldFilter = value; OnPropertyChanged("ListFieldFilter"); } }

        private FieldFilter _SelectedFieldFilter;
        public FieldFilter SelectedFieldFilter { get => _SelectedFieldFilter; set { _SelectedFieldFilter = value; OnPropertyChanged("SelectedFieldFilter"); } }

        /// <summary>
        /// Assigned by LoadedWindowCommand. Most methods below dereference it, so they depend on
        /// that command having run first.
        /// </summary>
        private BrowserListWindow _WindowBrowserCur;
        public BrowserListWindow WindowBrowserCur { get => _WindowBrowserCur; set => _WindowBrowserCur = value; }

        private string _Window_Info;
        public string Window_Info { get => _Window_Info; set { _Window_Info = value; OnPropertyChanged("Window_Info"); } }

        /// <summary>
        /// These flags are set when the browse window loads; only VisibleLookUp and VisibleAccount
        /// can become Visible for this list.
        /// </summary>
        private Visibility _VisibleVerify;
        public Visibility VisibleVerify { get => _VisibleVerify; set { _VisibleVerify = value; OnPropertyChanged("VisibleVerify"); } }

        private Visibility _VisibleSetDefault;
        public Visibility VisibleSetDefault { get => _VisibleSetDefault; set { _VisibleSetDefault = value; OnPropertyChanged("VisibleSetDefault"); } }

        private Visibility _VisibleResetDefault;
        public Visibility VisibleResetDefault { get => _VisibleResetDefault; set { _VisibleResetDefault = value; OnPropertyChanged("VisibleResetDefault"); } }

        private Visibility _VisibleAccount;
        public Visibility VisibleAccount { get => _VisibleAccount; set { _VisibleAccount = value; OnPropertyChanged("VisibleAccount"); } }

        public Visibility _VisibleLookUp;
        public Visibility VisibleLookUp { get => _VisibleLookUp; set { _VisibleLookUp = value; OnPropertyChanged("VisibleLookUp"); } }
        #endregion

        #region EditorListWindow
        /// <summary>
        /// Assigned when the editor loads. CheckValidateData, CheckSaveData and SaveData read its
        /// EnumDataAction to choose between the add path and the edit path.
        /// </summary>
        private EditorListWindow _WindowEditorCur;
        public EditorListWindow WindowEditorCur { get => _WindowEditorCur; set => _WindowEditorCur = value; }

        private string _Title_Browser;
        public string Title_Browser { get => _Title_Browser; set { _Title_Browser = value; OnPropertyChanged("Title_Browser"); } }

        private string _Title_Edit;
        public string Title_Edit { get => _Title_Edit; set { _Title_Edit = value; OnPropertyChanged("Title_Edit"); } }
        #endregion

        /// <summary>
        /// Id of the record being merged away. MergerData sets it from SelectedItem, and it appears
        /// in the merge and delete confirmation texts.
        /// </summary>
        private string _Ma_Gop_Old;
        public string Ma_Gop_Old { get => _Ma_Gop_Old; set { _Ma_Gop_Old = value; OnPropertyChanged("Ma_Gop_Old"); } }

        private string _Ten_Gop_Old;
        public string Ten_Gop_Old { get => _Ten_Gop_Old; set { _Ten_Gop_Old = value; OnPropertyChanged("Ten_Gop_Old"); } }

        /// <summary>
        /// Text typed in the filter dialog. It is matched as a case-insensitive substring of the
        /// chosen field.
        /// </summary>
        private string _Gia_Tri_Loc;
        public string Gia_Tri_Loc { get => _Gia_Tri_Loc; set { _Gia_Tri_Loc = value; OnPropertyChanged("Gia_Tri_Loc"); } }

        /// <summary>
        /// Editor-bound copies of the selected record's fields. SaveData reads them back, and after
        /// an add Id also locates the new row for reselection.
        /// </summary>
        private string _Id;
        public string Id { get => _Id; set { _Id = value; OnPropertyChanged("Id"); } }

        private int _IdKey_Company;
        public int IdKey_Company { get => _IdKey_Company; set { _IdKey_Company = value; OnPropertyChanged("IdKey_Company"); } }

        private string _Ten_Nguon_Khach;
        public string Ten_Nguon_Khach { get => _Ten_Nguon_Khach; set { _Ten_Nguon_Khach = value; OnPropertyChanged("Ten_Nguon_Khach"); } }

        private string _Ghi_Chu;
        public string Ghi_Chu { get => _Ghi_Chu; set { _Ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); } }

        private int _CreatedBy;
        public int CreatedBy { get => _CreatedBy; set { _CreatedBy = value; OnPropertyChanged("CreatedBy"); } }

        private int _ModifiedBy;
        public int ModifiedBy { get => _ModifiedBy; set { _ModifiedBy = value; OnPropertyChanged("ModifiedBy"); } }

        /// <summary>
        /// Both flags start true, which means cancelled. Only the accept commands set them false
        /// before closing their dialog. Closing a dialog any other way leaves them true, so the
        /// opener treats it as a cancel.
        /// </summary>
        private bool bHuyGopMa = true;
        private bool bHuyLoc = true;
        /// <summary>
        /// Row timestamp read when the editor opens in edit mode. CheckSaveData compares it again
        /// just before saving.
        /// </summary>
        private string timeStamp = "";

        #region Ctor
        public NguonKhachViewModel()
        {

            #region LoadedWindowCommand
            // The window is stored first because LoadDataBrowserByThread and every later command
            // read WindowBrowserCur.
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur = p as BrowserListWindow;

                // Replaces an application-wide resource, so every grid using it picks up the
                // selected-row color from the PublicVariable setting.
                Application.Current.Resources["BridetraColorGridSelectedRow"] = (SolidColorBrush)new BrushConverter().ConvertFromString(PublicVariable.PubColorGridSelectedRow);

                // The lookup-only controls are shown only when the window was opened to pick a
                // value.
                if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.OnLookUp)
                    VisibleLookUp = Visibility.Visible;
                else
                    VisibleLookUp = Visibility.Collapsed;

                VisibleAccount = Visibility.Collapsed;
                if (WindowBrowserCur.ListNameWindow == PublicVariable.BridetraEnumListName.Gdm_Account)
                    VisibleAccount = Visibility.Visible;

                VisibleVerify = VisibleSetDefault = VisibleResetDefault = Visibility.Collapsed;

                // Starts the load in the background, so the language and title steps below run
                // before the rows arrive.
                LoadDataBrowserByThread();

                BridetraLibrary.GetResourceLanguage(p, System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                Title_Browser = "Danh mục nguồn khách: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, F6-Gộp mã, F8-Xóa, Esc-Thoát";
                EventLogModel.Instance.InsertData("NguonKhachViewCommand");
            });
            #endregion
            #region AddCommand
            // If nothing is selected, GetDataToVariable creates an empty record first. Otherwise
            // the editor properties start with the selected row's values.
            AddCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                BridetraLibrary.CreateLogFile("AddCommand1");
                GetDataToVariable();
                BridetraLibrary.CreateLogFile("AddCommand2");

                // Show is non-modal, so the browse window stays usable while the editor is open.
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Add, WindowBrowserCur);
                f.Show();
            });
            #endregion
            #region EditCommand
            EditCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // Editing needs a selected row, because the editor and the timestamp lookup both
                // use SelectedItem.Id.
                if (SelectedItem == null || List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                GetDataToVariable();

                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Edit, WindowBrowserCur);
                f.Show();
            });
            #endregion
            #region SelectCommand
            SelectCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                CallSelectedItemEvent();
            });
            #endregion
            #region DeleteCommand
            // Every check, including the confirmation prompt and the related-data lookup, runs on
            // the UI thread before any background work starts.
            DeleteCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (CheckDeleteData())
                    DeleteDataByThread();
            });
            #endregion
            #region FilterCommand
            FilterCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                FilterData();
            });
            #endregion
            #region CloseCommand
            CloseCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur.Close();
            });
            #endregion
            #region RefreshCommand
            RefreshCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                LoadDataBrowserByThread();
            });
            #endregion
            #region PrintCommand
            PrintCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                MessageBox.Show("PrintCommand");
            });
            #endregion
            #region PreviewCommand
            PreviewCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                MessageBox.Show("PreviewCommand");
            });
            #endregion
            #region ImportCommand
            ImportCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                MessageBox.Show("ImportCommand");
            });
            #endregion
            #region ExportCommand
            ExportCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                MessageBox.Show("ExportCommand");
            });
            #endregion
            #region MergerCommand
            // With no row selected, the can-execute test disables merging. MergerData still
            // repeats the check.
            MergerCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedItem == null)
                    return false;

                return true;
            }, (p) =>
                {
                    MergerData();
                });
            #endregion

            #region LoadedEditWindowCommand
            // Language resources are applied before the layout is built so the editor's controls
            // show translated text.
            LoadedEditWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                BridetraLibrary.GetResourceLanguage(p, System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                WindowEditorCur = p as EditorListWindow;

                if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Add)
                    Title_Edit = "Thêm nguồn khách mới";
                else
                {
                    // Reached only in edit mode, which EditCommand and the double-click handler
                    // open only after checking SelectedItem.
                    timeStamp = Bridetra.ZalneVia.Model.DataProvider.Instance.GetTimestamp("Gdm_Nguon_Khach", "Id", SelectedItem.Id);
                    Title_Edit = "Sửa nguồn khách";
                }

                BridetraLibrary.CreateLogFile("LoadedEditWindowCommand1");
                Layout.LoadStructureGridEditor(WindowEditorCur);

                BridetraLibrary.CreateLogFile("LoadedEditWindowCommand2");
                // Puts the cursor in the name box, the one field that CheckValidateData requires.
                BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtTen_Nguon_Khach");
            });
            #endregion
            #region SaveCommand
            // The can-execute test is CheckValidateData, so Save stays disabled while the name is
            // empty. The timestamp check runs only when Save is pressed.
            SaveCommand = new RelayCommand<Window>((p) => { return CheckValidateData(); }, (p) =>
            {
                if (CheckSaveData())
                    SaveDataByThread();
            });
            #endregion
            #region CancelCommand
            CancelCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowEditorCur.Close();
            });
            #endregion

            #region HuyGopMaCommand
            // Cancelling sets the flag back to true. MergerData reads it only after ShowDialog
            // returns.
            HuyGopMaCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                (p as GopMaWindow).Close();
                bHuyGopMa = true;
            });
            #endregion
            #region ChapNhanGopMaCommand
            // Answering No to the confirmation returns without closing, so the dialog stays open
            // and another target can be chosen.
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

                if (MessageBox.Show(string.Format("Bạn có chắc chắn muốn gộp dữ liệu {0} vào {1} không?", Ma_Gop_Old, SelectedGopNew.Ma), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                   MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                (p as GopMaWindow).Close();
                // The merge itself is not done here. MergerData runs AcceptMerger once the dialog
                // has closed and it sees this flag false.
                bHuyGopMa = false;
            });
            #endregion

            #region HuyLocCommand
            // Removes every accumulated filter at once: the grid shows all of ListAll again and
            // the clause list is emptied.
            HuyLocCommand = new RelayCommand<Window>((p) =>
            {
                if (ListClauseFilter.Count == 0)
                    return false;

                return true;
            }, (p) =>
            {
                (p as LocDuLieuWindow).Close();

                // Copies ListAll into a new collection, so later edits to List's membership do not
                // touch ListAll.
                List = new ObservableCollection<NguonKhach>(ListAll);
                ListClauseFilter.Clear();
                bHuyLoc = true;
            });
            #endregion
            #region ThoatLocCommand
            // Leaves the current List and clause list as they were; only the dialog closes.
            ThoatLocCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                bHuyLoc = true;
            });
            #endregion
            #region ChapNhanLocCommand
            // Only closes the dialog and marks it accepted. FilterData reads SelectedFieldFilter
            // and Gia_Tri_Loc after ShowDialog returns and applies the filter there.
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
            #endregion
        }
        #endregion

        #region Event
        /// <summary>
        /// In lookup mode a double-click returns the row. In user-window mode it opens the editor.
        /// Any other mode does nothing.
        /// </summary>
        public void dtgMain_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.OnLookUp)
                CallSelectedItemEvent();
            else
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.OnUserWindow)
            {
                if (SelectedItem == null || List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                GetDataToVariable();

                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Edit, WindowBrowserCur);
                f.Show();
            }
        }
        #endregion

        #region Process
        /// <summary>
        /// Has an effect only in lookup mode. An exception raised while handing over the selection
        /// is shown in a message box instead of propagating, and the window then stays open.
        /// </summary>
        private void CallSelectedItemEvent()
        {
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.OnLookUp)
            {
                try
                {
                    // Passes the full ListAll, not the filtered List, along with the chosen row.
                    RaiseSelectedItemLookupEvent(ListAll, SelectedItem);
                    WindowBrowserCur.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Đang không thể chọn được giá trị danh mục\n" + ex.ToString(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        #region GetDataBrowser

        /// <summary>
        /// Copies only Id, name, note and the two user ids. IdKey_Company is not copied; SaveData
        /// takes the company from PublicVariable on insert.
        /// </summary>
        private void GetDataToVariable()
        {
            // Assigning through the property runs the setter, which calls this method again for
            // the new empty record. The counter then reads 0/N because that record is not in List.
            if (SelectedItem == null)
                SelectedItem = new NguonKhach();

            Id = SelectedItem.Id;
            Ten_Nguon_Khach = SelectedItem.Ten_Nguon_Khach;
            Ghi_Chu = SelectedItem.Ghi_Chu;
            CreatedBy = SelectedItem.CreatedBy;
            ModifiedBy = SelectedItem.ModifiedBy;
        }

        /// <summary>
        /// Runs on the worker thread and replaces ListAll with a fresh collection from
        /// NguonKhachModel.
        /// </summary>
        private void LoadDataBrowser()
        {
            ListAll = new ObservableCollection<NguonKhach>(NguonKhachModel.Instance.GetListModel());
        }

        /// <summary>
        /// Shows the progress bar and disables the action buttons before the thread starts. They
        /// are restored only inside the Dispatcher callback. The thread is a background thread, so
        /// it does not keep the process alive on exit.
        /// </summary>
        private void LoadDataBrowserByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            new Thread(() =>
            {
                try
                {
                    LoadDataBrowser();
                }
                catch (Exception ex)
                {
                    // A failed load is logged; the list keeps what it held, or starts empty.
                    BridetraLibrary.CreateLogFile(ex.ToString());
                    // Keeps a non-null ListAll so the List rebuild below cannot fail on a null
                    // source.
                    ListAll = ListAll ?? new ObservableCollection<NguonKhach>();
                }

                WindowBrowserCur.Dispatcher.Invoke(new System.Action(() =>
                {
                    // Rebuilding from ListAll shows every record, so any filter shown before a
                    // refresh is no longer applied to the grid.
                    List = new ObservableCollection<NguonKhach>(ListAll);
                    if (List.Count == 0)
                        Window_Info = "Chưa có bản ghi nào!";

                    // The column layout is applied after List is assigned, and the first row is
                    // selected only after that.
                    Layout.LoadStructureDataGridBrowser(WindowBrowserCur, "");

                    BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain);

                    WindowBrowserCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                }));
            })
            { IsBackground = true }.Start();
        }
        #endregion

        #region SaveData
        /// <summary>
        /// Add needs only a non-empty name. Edit also needs a selected row. Any other action
        /// passes.
        /// </summary>
        private bool CheckValidateData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Add)
            {
                if (string.IsNullOrEmpty(Ten_Nguon_Khach))
                    return false;
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit)
            {
                if (string.IsNullOrEmpty(Ten_Nguon_Khach) || SelectedItem == null)
                    return false;

                var checkRecord = List.Where(x => x.Id == SelectedItem.Id);
                if (checkRecord != null)
                {
                    int bRecord = checkRecord.Count();
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// A concurrency guard for edits. If the row's timestamp differs from the one captured when
        /// the editor opened, the user is warned and the save is refused. Adds always pass.
        /// </summary>
        private bool CheckSaveData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit)
            {
                if (!ZalneVia.Model.DataProvider.Instance.GetTimestamp("Gdm_Nguon_Khach", "Id", SelectedItem.Id).Equals(timeStamp))
                {
                    MessageBox.Show("Bản ghi này đã có sự thay đổi bạn không thể lưu, hãy thoát ra và thử lại", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs on the worker thread. It returns the saved record, or null when the database call
        /// fails or the action is neither Add nor Edit.
        /// </summary>
        private NguonKhach SaveData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Add)
            {
                // The new GUID is stored in the Id property as well as on the record, so
                // SaveDataByThread can find the new row in List afterwards.
                Id = Guid.NewGuid().ToString();
                NguonKhach newItem = new NguonKhach()
                {
                    Id = Id,
                    Ten_Nguon_Khach = Ten_Nguon_Khach,
                    Ghi_Chu = Ghi_Chu,
                    CreatedBy = PublicVariable.PubIdUserCurrent,
                    ModifiedBy = -1,
                    IdKey_Company = PublicVariable.PubIdCompanyCurrent
                };

                // Only ListAll is updated here; SaveDataByThread adds the record to List on the UI
                // thread.
                if (NguonKhachModel.Instance.InsertData(newItem))
                {
                    ListAll.Add(newItem);
                    return newItem;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit)
            {
                // Expects at most one row with this Id in List. A duplicate makes SingleOrDefault
                // throw.
                var itemCurrent = List.Where(x => x.Id == SelectedItem.Id).SingleOrDefault();

                // The row is changed in place, so the grid row and the object sent to UpdateData
                // are the same instance.
                itemCurrent.Ten_Nguon_Khach = Ten_Nguon_Khach;
                itemCurrent.Ghi_Chu = Ghi_Chu;

                itemCurrent.ModifiedBy = PublicVariable.PubIdUserCurrent;

                if (NguonKhachModel.Instance.UpdateData(itemCurrent))
                {
                    SelectedItem.Ten_Nguon_Khach = Ten_Nguon_Khach;
                    // Swaps the ListAll entry with the same Id for the List instance and appends
                    // it, so the edited record moves to the end of ListAll and both lists then
                    // share one object.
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

            return null;
        }

        /// <summary>
        /// Locks the editor while the save runs and unlocks it on the UI thread afterwards. On
        /// failure the editor stays open with its controls re-enabled, so the user can retry.
        /// </summary>
        private void SaveDataByThread()
        {
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;

            NguonKhach itemSave = null;
            new Thread(() =>
            {
                itemSave = SaveData();

                WindowEditorCur.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (itemSave != null)
                    {
                        // Only adds need appending here, because an edit already changed its row
                        // inside List.
                        if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Add)
                            List.Add(itemSave);

                        WindowEditorCur.Close();

                        // Reselects the saved row by Id. A new row appended to a five-row List is
                        // found at index 5.
                        int iIndex = string.IsNullOrEmpty(Id) ? 0 : List.IndexOf(List.Where(x => x.Id == Id).FirstOrDefault());
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, iIndex);
                    }

                    WindowEditorCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;
                }));
            })
            { IsBackground = true }.Start();
        }
        #endregion

        #region DeleteData
        /// <summary>
        /// Three gates run in order: a row must be selected, the user must confirm, and the Id must
        /// have no related data. The database lookup runs only after the user confirms.
        /// </summary>
        private bool CheckDeleteData()
        {
            // Kiểm tra xem đã chọn bản ghi để xóa hay chưa
            if (SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Xác nhận có xóa dữ liệu hay không?
            if (MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
               MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return false;

            // Kiểm tra trong bảng liên quan có mã này hay không ?
            if (ZalneVia.Model.DataProvider.Instance.CheckExistsData_ByCode("Id", SelectedItem.Id, PublicVariable.PubIdCompanyCurrent) > 0)
            {
                MessageBox.Show("Danh mục này đã có dữ liệu phát sinh nên không thể xóa, hãy thực hiện sửa hoặc gộp mã!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes whatever SelectedItem is when the worker thread runs. It does not run the
        /// CheckDeleteData gates itself.
        /// </summary>
        private void DeleteDataByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            bool bResultDelete = false;
            new Thread(() =>
            {
                bResultDelete = NguonKhachModel.Instance.DeleteData(SelectedItem.Id);

                WindowBrowserCur.Dispatcher.Invoke(new System.Action(() =>
                {
                    #region Execute
                    // The position is taken before removal so the selection can stay near the
                    // deleted row.
                    int iIndexRowCur = List.IndexOf(SelectedItem);

                    if (bResultDelete)
                    {
                        // ListAll is searched by Id because it may hold a different instance with
                        // that Id than List does.
                        var itemCurrent = ListAll.Where(x => x.Id == SelectedItem.Id).FirstOrDefault();
                        if (itemCurrent != null) ListAll.Remove(itemCurrent);

                        List.Remove(SelectedItem);

                        // Clamps the position to the shortened list. Deleting index 4 of five rows
                        // leaves four rows, so row 3 is selected. Deleting the only row gives -1.
                        if (iIndexRowCur > List.Count - 1)
                            iIndexRowCur = List.Count - 1;
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, iIndexRowCur);
                    }
                    else
                    {
                        MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    #endregion

                    WindowBrowserCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                }));
            })
            { IsBackground = true }.Start();
        }
        #endregion

        #region MergerData
        /// <summary>
        /// Loads the merge targets for the current Id and preselects the first one. If the list is
        /// empty, it stops with a warning. Otherwise it opens GopMaWindow modally, and after the
        /// dialog closes with acceptance it calls AcceptMerger and offers to delete the old record.
        /// </summary>
        private void MergerData()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Bạn phải chọn mã cần gộp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            Ma_Gop_Old = SelectedItem.Id;
            Ten_Gop_Old = SelectedItem.Ten_Nguon_Khach;

            // The candidate list is requested with StaffList as the list name and the old Id.
            ListGopNew = new ObservableCollection<MergerList>(MergerListModel.Instance.GetListModel(PublicVariable.BridetraEnumListName.StaffList, Ma_Gop_Old));
            SelectedGopNew = ListGopNew.FirstOrDefault();
            if (ListGopNew.Count == 0 || SelectedGopNew == null)
            {
                MessageBox.Show("Không lấy được hoặc không tồn tại danh sách mã gộp, hãy thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            GopMaWindow f = new GopMaWindow();
            // Shares the browse window's view model, so the dialog's commands set SelectedGopNew
            // and bHuyGopMa on it.
            f.DataContext = f.Viewmodel = WindowBrowserCur.Viewmodel as NguonKhachViewModel;

            f.cbMergerListNew.TableName = PublicVariable.BridetraEnumListName.Gdm_Nguon_Khach;
            f.cbMergerListNew.IsAllowEmpty = false;
            f.cbMergerListNew.IsLookUp = false;
            // Shows the preselected target, so the dialog opens with a valid choice already made.
            f.cbMergerListNew.ShowDataDefault(SelectedGopNew);

            BridetraControlsLib.SetFocusControl(f.grdMainControls, "cbMergerListNew");
            f.ShowDialog();

            // True means the dialog was cancelled or closed without accepting, so nothing is
            // merged.
            if (bHuyGopMa)
                return;

            // Resets the flag so the next merge dialog starts in the cancelled state.
            bHuyGopMa = true;
            MergerListModel.Instance.AcceptMerger(PublicVariable.BridetraEnumListName.StaffList, Ma_Gop_Old, SelectedGopNew.Ma);

            // Deletion here goes straight to DeleteDataByThread, without the confirmation and
            // related-data check in CheckDeleteData.
            if (MessageBox.Show(string.Format("Bạn có muốn xóa mã cần gộp không? ({0})", Ma_Gop_Old), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                DeleteDataByThread();
        }
        #endregion

        #region FilterData
        /// <summary>
        /// Reads the property named TargetProperty through reflection, turns a null value into an
        /// empty string, and lower-cases both sides. For example, the value ab matches a name of
        /// CAB. It always searches ListAll, so each filter replaces the previous view rather than
        /// narrowing it.
        /// </summary>
        private List<NguonKhach> ExecuteDynamicQueryFilter(string TargetProperty, string Value)
        {
            return ListAll.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x, null)?
                                        .ToString() ?? string.Empty).ToLower().Contains(Value.ToLower()))
                                        .ToList();
        }

        /// <summary>
        /// Sự kiện lọc dữ liệu theo trường theo giá trị nhập vào
        /// </summary>
        private void FilterData()
        {
            // Tạo 1 clause filter (mệnh đề lọc) hoặc có từ trước đó thì lấy ra
            if (ListClauseFilter == null)
                ListClauseFilter = new ObservableCollection<FieldFilter>();

            // Lấy danh sách trường cần lọc
            ListFieldFilter = new ObservableCollection<FieldFilter>();
            // Only text columns become filter fields. Each field stores its binding path as the
            // code later passed to reflection and its header as the display name.
            foreach (var item in WindowBrowserCur.dtgMain.Columns)
            {
                var Bind = new Binding();
                if (item is DataGridTextColumn)
                {
                    Bind = ((DataGridTextColumn)item).Binding as Binding;
                    ListFieldFilter.Add(new FieldFilter(Bind.Path.Path.ToString(), item.Header.ToString(), "", null));
                }
            }

            // Tên trường được chọn để lọc
            DataGridCellInfo dataGridCurrentCell = WindowBrowserCur.dtgMain.CurrentCell;
            // Preselects the field whose header matches the grid's current column. Otherwise it
            // takes the first field, which is null when the grid has no text columns.
            DataGridColumn columnCur = dataGridCurrentCell.Column;

            if (columnCur is DataGridTextColumn)
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(columnCur.Header.ToString())).FirstOrDefault();
            else
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();

            // Hiển thị bảng tham số (giá trị để lọc)
            LocDuLieuWindow f = new LocDuLieuWindow();
            // Shares the view model, so the dialog writes Gia_Tri_Loc, SelectedFieldFilter and
            // bHuyLoc back here.
            f.DataContext = f.Viewmodel = WindowBrowserCur.Viewmodel as NguonKhachViewModel;

            f.cbFieldFilter.TableName = PublicVariable.BridetraEnumListName.Gdm_LocDuLieu;
            f.cbFieldFilter.IsAllowEmpty = false;
            f.cbFieldFilter.IsLookUp = false;
            f.cbFieldFilter.ShowDataDefault(SelectedFieldFilter);

            BridetraControlsLib.SetFocusControl(f.grdMainControls, "txtGia_Tri_Loc");
            f.ShowDialog();

            // A cancelled or closed dialog leaves List and the clause list unchanged.
            if (bHuyLoc)
                return;

            // Resets the flag so the next filter dialog starts in the cancelled state.
            bHuyLoc = true;

            // Records the clause and then rebuilds List from the matching rows of ListAll.
            ListClauseFilter.Add(new FieldFilter(SelectedFieldFilter.Ma, "", Gia_Tri_Loc, null));
            List = new ObservableCollection<NguonKhach>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
        }
        #endregion

        #endregion
    }
}
