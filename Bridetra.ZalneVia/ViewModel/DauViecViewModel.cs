/*
 * Loads DauViec records and PhanLoai categories on a worker thread, then lists them in a browser
 * window and edits them in an editor window. ListAll holds every loaded record. List is what the
 * grid shows: a copy of ListAll or the result of a filter. Picking a row copies its values into
 * separate editable properties, which the editor binds and SaveData reads back. Saves and deletes
 * call the model singletons on background threads, then update ListAll, List and the grid through
 * the window's Dispatcher. LoadedWindowCommand must set WindowBrowserCur before any other command
 * runs, and LoadedEditWindowCommand must set WindowEditorCur before saving. The modal merge and
 * filter dialogs report accept or cancel through the bHuyGopMa and bHuyLoc flags, which MergerData
 * and FilterData read once ShowDialog returns.
 */
using Bridetra.BaseViewModel;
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
using System.Windows.Media;

namespace Bridetra.ZalneVia.ViewModel
{
    /// <summary>
    /// One instance holds state for the browser window and for the merge and filter dialogs opened
    /// from it, which get WindowBrowserCur.Viewmodel as their DataContext, so their commands act on
    /// this same state.
    /// </summary>
    public class DauViecViewModel : BaseViewModel.BaseViewModel
    {
        #region Properties       

        /// <summary>
        /// Unfiltered cache of every loaded record; filtering always searches it, and saves and
        /// deletes keep it in step with the database.
        /// </summary>
        private ObservableCollection<DauViec> _ListAll;
        /// <summary>
        /// Collection bound to the grid, either a full copy of ListAll or the current filter
        /// result; the two are separate collections, so adding to or removing from one does not
        /// change the other.
        /// </summary>
        private ObservableCollection<DauViec> _List;
        private DauViec _SelectedItem;

        private ObservableCollection<PhanLoai> _ListPhanLoai;
        private PhanLoai _SelectedPhanLoai;

        private ObservableCollection<MergerList> _ListGopNew;
        private MergerList _SelectedGopNew;

        /// <summary>
        /// Filter clauses applied since the last clear; while it has entries, HuyLocCommand is
        /// enabled.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListClauseFilter;
        /// <summary>
        /// Filterable fields, rebuilt from the grid's text columns each time the filter dialog
        /// opens.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListFieldFilter;        
        private FieldFilter _SelectedFieldFilter;

        /// <summary>
        /// Editable copies of the selected record's values, filled by GetDataToVariable; the editor
        /// binds to these and SaveData builds or updates the record from them.
        /// </summary>
        private string _Id;
        private string _Ten_Dau_Viec;
        private string _Ten_Loai_Dviec;
        private string _Id_Loai_Dviec;        
        private string _Ghi_Chu;

        /// <summary>
        /// Both are set to the current user id each time values are copied from the selection.
        /// </summary>
        private int _CreatedBy;
        private int _ModifiedBy;

        private string _Window_Info;
        private Visibility _VisibleVerify;
        private Visibility _VisibleSetDefault;
        private Visibility _VisibleResetDefault;

        /// <summary>
        /// Set when the browser window loads; almost every command and worker callback uses it, so
        /// it must be set before they run.
        /// </summary>
        private BrowserListWindow _WindowBrowserCur;
        private EditorListWindow _WindowEditorCur;
        private Visibility _VisibleLookUp;

        /// <summary>
        /// Code and name of the record being merged, kept while the merge dialog is open and passed
        /// to AcceptMerger afterwards.
        /// </summary>
        private string _Ma_Gop_Old;
        private string _Ten_Gop_Old;
        /// <summary>
        /// Text typed in the filter dialog, matched as a case-insensitive substring.
        /// </summary>
        private string _Gia_Tri_Loc;
        private string _Title_Browser;
        private string _Title_Edit;
        private Visibility _VisibleAccount;

        #endregion

        #region Events

        /// <summary>
        /// Double-click behaves by browse mode: in Lookup it hands the selected row back to the
        /// caller and closes the browser; in Normal it opens the editor in Sửa mode like
        /// EditCommand; any other mode does nothing.
        /// </summary>
        public void dtgMain_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.Lookup)
            {
                CallSelectedItemEvent();
            }
            else if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.Normal)
            {
                if (SelectedItem == null || List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Recopies the row's values first so the editor opens with the row that was
                // double-clicked, not stale values.
                GetDataToVariable();
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Sửa, WindowBrowserCur);
                f.Show();
            }
        }

        /// <summary>
        /// Command mở màn hình Window
        /// </summary>
        public ICommand ActivatedWindowCommand { get; set; }

        /// <summary>
        /// Runs when an editor window loads; for edits it records the row's timestamp, which
        /// CheckSaveData compares against later.
        /// </summary>
        public ICommand LoadedEditWindowCommand { get; set; }
        /// <summary>
        /// Command mở màn hình Window
        /// </summary>
        public ICommand LoadedWindowCommand { get; set; }

        /// <summary>
        /// Command add new item
        /// </summary>
        public ICommand AddCommand { get; set; }

        /// <summary>
        /// Command save item info
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Command cancel 
        /// </summary>
        public ICommand CancelCommand { get; set; }
        /// <summary>
        /// Command edit item info
        /// </summary>
        public ICommand EditCommand { get; set; }
        /// <summary>
        /// Command refresh list
        /// </summary>
        public ICommand RefreshCommand { get; set; }

        /// <summary>
        /// Command delete item info
        /// </summary>
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Command close window
        /// </summary>
        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// Returns the selected row to the caller when the browser is in Lookup mode.
        /// </summary>
        public ICommand SelectCommand { get; set; }

        public ICommand FilterCommand { get; set; }

        /// <summary>
        /// MergerCommand opens the merge dialog; the accept and cancel commands close it and set
        /// bHuyGopMa.
        /// </summary>
        public ICommand MergerCommand { get; set; }
        public ICommand ChapNhanGopMaCommand { get; set; }
        public ICommand HuyGopMaCommand { get; set; }
        
        /// <summary>
        /// Filter dialog commands: accept and apply the filter, clear all filters, or just close.
        /// </summary>
        public ICommand ChapNhanLocCommand { get; set; }
        public ICommand HuyLocCommand { get; set; }
        public ICommand ThoatLocCommand { get; set; }
        public ICommand PrintCommand { get; set; }
        public ICommand PreviewCommand { get; set; }
        public ICommand ImportCommand { get; set; }
        public ICommand ExportCommand { get; set; }

        #endregion

        #region Propeties
        /// <summary>
        /// Every loaded record; the source for filters and for resetting List.
        /// </summary>
        public ObservableCollection<DauViec> ListAll
        {
            get { return _ListAll; }
            set { _ListAll = value; OnPropertyChanged("ListAll"); }
        }

        /// <summary>
        /// Rows shown in the grid; replacing it rebinds the grid.
        /// </summary>
        public ObservableCollection<DauViec> List
        {
            get { return _List; }
            set { _List = value; OnPropertyChanged("List"); }
        }

        /// <summary>
        /// Besides storing the row, a non-null assignment copies its values into the editable
        /// properties and rewrites the status line.
        /// </summary>
        public DauViec SelectedItem
        {
            get
            {
                return _SelectedItem;
            }

            set
            {
                _SelectedItem = value;
                OnPropertyChanged("SelectedItem");
                // Assigning null leaves the editable properties and Window_Info as they were.
                if (SelectedItem != null)
                {
                    GetDataToVariable();
                    // With no List the count is 0, so the status reads as zero records.
                    int count = List == null ? 0 : List.Count;
                    // The row is located by Id rather than by reference. If it is missing,
                    // IndexOf(null) gives -1 and the display shows 0. Example: third of 10 rows
                    // gives "Bản ghi: 3/10 - " followed by the name.
                    int iPos = List == null ? 0 : List.IndexOf(List.Where(x => x.Id == SelectedItem.Id).FirstOrDefault());
                    Window_Info = string.Format("Bản ghi: {0}/{1} - {2}", iPos + 1, count, SelectedItem.Ten_Dau_Viec);
                }
            }
        }       

        /// <summary>
        /// Categories of group "LOAI_DAU_VIEC", loaded with the records and used to fill the
        /// editor's combo box.
        /// </summary>
        public ObservableCollection<PhanLoai> ListPhanLoai
        {
            get => _ListPhanLoai;
            set
            {
                _ListPhanLoai = value;
                OnPropertyChanged("ListPhanLoai");
            }
        }

        /// <summary>
        /// Category chosen in the editor; saving requires it and copies its Id and Ten_Loai into
        /// the record.
        /// </summary>
        public PhanLoai SelectedPhanLoai
        {
            get => _SelectedPhanLoai;
            set
            {
                _SelectedPhanLoai = value;
                OnPropertyChanged("SelectedPhanLoai");
            }
        }

        /// <summary>
        /// Candidate target codes for merging Ma_Gop_Old, refetched each time the merge dialog
        /// opens.
        /// </summary>
        public ObservableCollection<MergerList> ListGopNew
        {
            get { return _ListGopNew; }
            set
            {
                _ListGopNew = value;
                OnPropertyChanged("ListGopNew");
            }
        }

        /// <summary>
        /// Merge target; its Ma is the code the old record is merged into.
        /// </summary>
        public MergerList SelectedGopNew
        {
            get { return _SelectedGopNew; }
            set
            {
                _SelectedGopNew = value;
                OnPropertyChanged("SelectedGopNew");
            }
        }

        /// <summary>
        /// Clauses recorded by accepted filters.
        /// </summary>
        public ObservableCollection<FieldFilter> ListClauseFilter
        {
            get => _ListClauseFilter;
            set { _ListClauseFilter = value; OnPropertyChanged("ListClauseFilter"); }
        }

        /// <summary>
        /// Fields offered in the filter dialog's combo box.
        /// </summary>
        public ObservableCollection<FieldFilter> ListFieldFilter
        {
            get => _ListFieldFilter;
            set { _ListFieldFilter = value; OnPropertyChanged("ListFieldFilter"); }
        }

        /// <summary>
        /// Field chosen in the filter dialog; its Ma is used as a DauViec property name by
        /// ExecuteDynamicQueryFilter.
        /// </summary>
        public FieldFilter SelectedFieldFilter
        {
            get { return _SelectedFieldFilter; }
            set
            {
                _SelectedFieldFilter = value;
                OnPropertyChanged("SelectedFieldFilter");
            }
        }       
        /// <summary>
        /// After an add it holds the new Guid, which SaveDataByThread uses to reselect the new row.
        /// </summary>
        public string Id
        {
            get { return _Id; }
            set { _Id = value; OnPropertyChanged("Id"); }
        }

        /// <summary>
        /// Editable fields bound by the editor; GetDataToVariable fills them from SelectedItem.
        /// </summary>
        public string Ten_Dau_Viec { get => _Ten_Dau_Viec; set { _Ten_Dau_Viec = value; OnPropertyChanged("Ten_Dau_Viec"); } }
        public string Ten_Loai_Dviec { get => _Ten_Loai_Dviec; set { _Ten_Loai_Dviec = value; OnPropertyChanged("Ten_Loai_Dviec"); } }
        public string Id_Loai_Dviec { get => _Id_Loai_Dviec; set { _Id_Loai_Dviec = value; OnPropertyChanged("Id_Loai_Dviec"); } }
        public string Ghi_Chu { get => _Ghi_Chu; set { _Ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); } }
        public int ModifiedBy { get => _ModifiedBy; set { _ModifiedBy = value; OnPropertyChanged("ModifiedBy"); } }
        public int CreatedBy { get => _CreatedBy; set { _CreatedBy = value; OnPropertyChanged("CreatedBy"); } }
        /// <summary>
        /// Visible only when the browser window's list name is TAIKHOAN; set on load.
        /// </summary>
        public Visibility VisibleAccount
        {
            get => _VisibleAccount;
            set { _VisibleAccount = value; OnPropertyChanged("VisibleAccount"); }
        }
        /// <summary>
        /// Visible only when the browser is in Lookup mode, set on load.
        /// </summary>
        public Visibility VisibleLookUp
        {
            get => _VisibleLookUp;
            set { _VisibleLookUp = value; OnPropertyChanged("VisibleLookUp"); }
        }
        /// <summary>
        /// Plain properties without change notification; the windows assign them from the Loaded
        /// commands.
        /// </summary>
        public EditorListWindow WindowEditorCur { get => _WindowEditorCur; set => _WindowEditorCur = value; }
        public BrowserListWindow WindowBrowserCur { get => _WindowBrowserCur; set => _WindowBrowserCur = value; }
        /// <summary>
        /// Code of the record being merged, shown in the merge dialog and passed as the source code
        /// to AcceptMerger.
        /// </summary>
        public string Ma_Gop_Old
        {
            get { return _Ma_Gop_Old; }
            set
            {
                _Ma_Gop_Old = value;
                OnPropertyChanged("Ma_Gop_Old");
            }
        }
        /// <summary>
        /// Name of the record being merged, shown in the merge dialog.
        /// </summary>
        public string Ten_Gop_Old
        {
            get { return _Ten_Gop_Old; }
            set
            {
                _Ten_Gop_Old = value;
                OnPropertyChanged("Ten_Gop_Old");
            }
        }
        /// <summary>
        /// Filter text; ChapNhanLocCommand is disabled while it is empty.
        /// </summary>
        public string Gia_Tri_Loc
        {
            get { return _Gia_Tri_Loc; }
            set
            {
                _Gia_Tri_Loc = value;
                OnPropertyChanged("Gia_Tri_Loc");
            }
        }
        /// <summary>
        /// Browser title with the key shortcuts, set once when the browser loads.
        /// </summary>
        public string Title_Browser
        {
            get { return _Title_Browser; }
            set
            {
                _Title_Browser = value;
                OnPropertyChanged("Title_Browser");
            }
        }
        /// <summary>
        /// Editor title, chosen by the editor's action on load.
        /// </summary>
        public string Title_Edit
        {
            get { return _Title_Edit; }
            set
            {
                _Title_Edit = value;
                OnPropertyChanged("Title_Edit");
            }
        }
        /// <summary>
        /// Set to Collapsed on browser load, and never changed elsewhere in this class.
        /// </summary>
        public Visibility VisibleResetDefault
        {
            get => _VisibleResetDefault; set
            {
                _VisibleResetDefault = value;
                OnPropertyChanged("VisibleResetDefault");
            }
        }
        public Visibility VisibleSetDefault
        {
            get => _VisibleSetDefault; set
            {
                _VisibleSetDefault = value;
                OnPropertyChanged("VisibleSetDefault");
            }
        }
        public Visibility VisibleVerify
        {
            get => _VisibleVerify; set
            {
                _VisibleVerify = value;
                OnPropertyChanged("VisibleVerify");
            }
        }
        /// <summary>
        /// Status line: the record position text, or the empty-list message after a load.
        /// </summary>
        public string Window_Info { get => _Window_Info; set { _Window_Info = value; OnPropertyChanged("Window_Info"); } }

        #endregion

        #region Methods
        /// <summary>
        /// Only acts in Lookup mode. It raises the lookup event with the full ListAll and the
        /// current selection, then closes the browser. If that throws, the error text is shown and
        /// the browser stays open.
        /// </summary>
        private void CallSelectedItemEvent()
        {
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.Lookup)
            {
                try
                {
                    RaiseSelectedItemLookupEvent(ListAll, SelectedItem);
                    WindowBrowserCur.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Đang không thể chọn được giá trị danh mục\n" + ex.ToString(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        /// <summary>
        /// Copies the selected record into the editable properties and resolves its category for
        /// the combo box; any exception is logged and leaves the properties partly filled.
        /// </summary>
        private void GetDataToVariable()
        {
            try
            {
                // Assigning through the property runs the setter, which calls this method again
                // for the blank record before control returns here.
                if (SelectedItem == null) SelectedItem = new DauViec();

                Id = SelectedItem.Id;                
                Ten_Dau_Viec = SelectedItem.Ten_Dau_Viec;                
                Ghi_Chu = SelectedItem.Ghi_Chu;
                // Both creator and modifier become the current user, whether the editor adds or
                // edits.
                CreatedBy = PublicVariable.PubIdUserCurrent;
                ModifiedBy = PublicVariable.PubIdUserCurrent;

                Id_Loai_Dviec = SelectedItem.Id_Loai_Dviec;
                
                // Resolves the stored category Id within group "LOAI_DAU_VIEC" so the combo box
                // shows the record's category.
                SelectedPhanLoai = PhanLoaiModel.Instance.GetItemModel_ById(Id_Loai_Dviec, "LOAI_DAU_VIEC");
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
        }
        /// <summary>
        /// Re-resolves the category from SelectedItem itself, not from the edited Id_Loai_Dviec,
        /// then fills the combo box inside the editor's grdMainControls from ListPhanLoai.
        /// </summary>
        private void ShowDataComboBox(EditorListWindow f)
        {
            if (SelectedItem != null)
            {
                SelectedPhanLoai = PhanLoaiModel.Instance.GetItemModel_ById(SelectedItem.Id_Loai_Dviec, "LOAI_DAU_VIEC");
            }

            ZalneViaLib.ShowDataComboBox(f.grdMainControls, SelectedPhanLoai, ListPhanLoai, PublicVariable.BridetraEnumListName.LOAI_DVIEC, false, false);
        }


        /// <summary>
        /// Runs on the worker thread and replaces both cached collections with fresh ones; List is
        /// left alone until the UI-thread callback copies ListAll into it.
        /// </summary>
        private void LoadDataBrowser()
        {
            ListAll = new ObservableCollection<DauViec>(DauViecModel.Instance.GetListModel());                        
            ListPhanLoai = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_DAU_VIEC"));
        }
        /// <summary>
        /// The progress bar shows and the action buttons are disabled until the dispatcher callback
        /// finishes, which blocks a second refresh, or an edit, over a half-loaded list. A load
        /// failure inside the worker is logged and the progress bar and buttons are reset.
        /// </summary>
        private void LoadDataBrowserByThread()
        {
            try
            {
                WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
                WindowBrowserCur.grdActionButton.IsEnabled = false;
                // The worker does the database reads, then hands the results back to the UI thread
                // through Dispatcher.Invoke, because the grid and controls belong to that thread.
                Thread t = new Thread(() =>
                {
                    try
                    {
                        LoadDataBrowser();
                    }
                    catch (Exception exLoad)
                    {
                        BridetraLibrary.CreateLogFile(exLoad.ToString());
                        WindowBrowserCur.Dispatcher.Invoke(() =>
                        {
                            WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                            WindowBrowserCur.grdActionButton.IsEnabled = true;
                        });
                        return;
                    }

                    WindowBrowserCur.Dispatcher.Invoke(() =>
                    {
                        // Any active filter result is discarded; the grid shows every loaded
                        // record again.
                        List = new ObservableCollection<DauViec>(ListAll);
                        if (List.Count == 0)
                        {
                            // Only the empty case is written here; otherwise selecting the first
                            // row sets Window_Info through the SelectedItem setter.
                            Window_Info = "Chưa có bản ghi nào!";
                        }
                        // The grid layout is applied before the first row is selected, so
                        // selection lands on the arranged grid.
                        Layout.LoadStructureDataGridBrowser(WindowBrowserCur);
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain);

                        WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                        WindowBrowserCur.grdActionButton.IsEnabled = true;
                    });
                });
                // A background thread does not keep the process alive if the window is closed
                // mid-load.
                t.IsBackground = true;
                t.Start();
            }
            catch (Exception ex)
            {
                // Only covers starting the worker on the UI thread; failures inside the worker are
                // handled there.
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
        }


        /// <summary>
        /// Used as SaveCommand's CanExecute, so Save stays disabled while Ten_Dau_Viec is empty,
        /// and, for Sửa, while nothing is selected. Any other action counts as valid.
        /// </summary>
        private bool CheckValidateData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Thêm)
            {
                if (string.IsNullOrEmpty(Ten_Dau_Viec))
                {
                    return false;
                }
            }

            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Sửa)
            {
                if (string.IsNullOrEmpty(Ten_Dau_Viec) || SelectedItem == null)
                {
                    return false;
                }

                var query = List.Where(x => x.Id == SelectedItem.Id);
                if (query != null)
                {
                    int count = query.Count();
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs before each save. For Sửa, the row's current database timestamp must still equal
        /// the one read when the editor loaded; otherwise someone changed the row, and saving is
        /// refused. Every save also needs a category. An exception is logged and the method then
        /// returns true.
        /// </summary>
        private bool CheckSaveData()
        {
            try
            {
                if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Sửa)
                {
                    if (!DataProvider.Instance.GetTimestamp("Gdm_Dau_Viec", "Id", SelectedItem.Id).Equals(timeStamp))
                    {
                        MessageBox.Show("Bản ghi này đã có sự thay đổi bạn không thể lưu, hãy thoát ra và thử lại", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }

                if (SelectedPhanLoai == null)
                {
                    MessageBox.Show("Không được bỏ trắng trường phân loại công việc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
            return true;
        }
        /// <summary>
        /// Runs on the save worker thread. For Thêm it inserts a new record with a fresh Guid and
        /// the current company. For Sửa it updates the matching record. On success the record is
        /// returned; on failure an error is shown and null is returned. Any other action returns
        /// null.
        /// </summary>
        private DauViec SaveData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Thêm)
            {
                // The new Guid is stored in Id as well, so the UI callback can find and select the
                // new row.
                Id = Guid.NewGuid().ToString();

                DauViec newItemDTO = new DauViec
                {
                    IdKey_Company = PublicVariable.PubIdCompanyCurrent,
                    Id = Id,
                    Ten_Dau_Viec = Ten_Dau_Viec,                    
                    Id_Loai_Dviec = SelectedPhanLoai.Id,
                    Ten_Loai_Dviec = SelectedPhanLoai.Ten_Loai,
                    Id_Loai1 = "",
                    Id_Loai2 = "",
                    Id_Loai3 = "",
                    IsActive = true,
                    Ghi_Chu = Ghi_Chu,
                    CreatedBy = CreatedBy,
                    ModifiedBy = ModifiedBy
                };

                // Only ListAll is updated here; SaveDataByThread appends the record to List on the
                // UI thread.
                if (DauViecModel.Instance.InsertData(newItemDTO))
                {
                    ListAll.Add(newItemDTO);
                    return newItemDTO;
                }
                MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Sửa)
            {
                // The edit is written onto the instance in List, found by Id, so that row carries
                // the new values.
                DauViec itemCurrent = List.Where(x => x.Id == SelectedItem.Id).SingleOrDefault();

                itemCurrent.Ten_Dau_Viec= Ten_Dau_Viec;
                itemCurrent.Ghi_Chu = Ghi_Chu;
                itemCurrent.ModifiedBy = ModifiedBy;
                itemCurrent.Id_Loai_Dviec = SelectedPhanLoai.Id;
                itemCurrent.Ten_Loai_Dviec = SelectedPhanLoai.Ten_Loai;

                if (DauViecModel.Instance.UpdateData(itemCurrent))
                {                    
                    SelectedItem.Ten_Dau_Viec = Ten_Dau_Viec;
                    
                    // Replaces the ListAll entry that has the same Id with the edited instance;
                    // the replacement goes to the end of ListAll.
                    ListAll.Remove(ListAll.Where(x => x.Id == itemCurrent.Id).FirstOrDefault());
                    ListAll.Add(itemCurrent);

                    return itemCurrent;
                }
                MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            return null;
        }
        /// <summary>
        /// Locks the editor while SaveData runs on a worker. On success the callback adds new
        /// records to List, closes the editor and selects the saved row in the browser. On failure
        /// the editor stays open, and its controls are re-enabled either way.
        /// </summary>
        private void SaveDataByThread()
        {
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;

            DauViec itemSave = null;
            Thread t = new Thread(() =>
            {
                itemSave = SaveData();
                WindowEditorCur.Dispatcher.Invoke(() =>
                {
                    if (itemSave != null)
                    {
                        if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Thêm)
                        {
                            List.Add(itemSave);
                        }
                        WindowEditorCur.Close();

                        // The saved row is found by Id. Example: after adding to a 5-row List, the
                        // new row is appended and pos is 5. If the Id is not found, IndexOf(null)
                        // yields -1.
                        int pos = string.IsNullOrEmpty(Id) ? 0 : List.IndexOf(List.Where(x => x.Id == Id).FirstOrDefault());
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, pos);
                    }
                    WindowEditorCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;
                });
            });
            t.IsBackground = true;
            t.Start();
        }
        /// <summary>
        /// Checks in order: a row must be selected, the user must confirm, and the record must have
        /// no dependent data, meaning CheckExistsData_ByCode returns 0. The first failing check
        /// stops the delete.
        /// </summary>
        private bool CheckDeleteData()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            var result = MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.No) return false;

            if (DataProvider.Instance.CheckExistsData_ByCode("Id", SelectedItem.Id, PublicVariable.PubIdCompanyCurrent) > 0)
            {
                MessageBox.Show("Danh mục này đã có dữ liệu phát sinh nên không thể xóa, hãy thực hiện sửa hoặc gộp mã!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes the selected record on a worker. On success it removes the record from ListAll
        /// by Id and from List by reference, then selects a neighbouring row. MergerData also calls
        /// it directly, without the CheckDeleteData checks.
        /// </summary>
        private void DeleteDataByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            bool bResultDelete = false;
            Thread t = new Thread(() =>
            {
                bResultDelete = DauViecModel.Instance.DeleteData(SelectedItem.Id);
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    // The position is taken before removal so the row now in that place can be
                    // selected.
                    int pos = List.IndexOf(SelectedItem);
                    if (bResultDelete)
                    {
                        var itemCurrent = ListAll.Where(x => (x.Id == SelectedItem.Id)).FirstOrDefault();
                        if (itemCurrent != null)
                        {
                            ListAll.Remove(itemCurrent);
                        }

                        List.Remove(SelectedItem);
                        // Clamps past the end. Example: deleting row 4 of 5 (zero-based) leaves 4
                        // rows, so pos becomes 3. Deleting the only row gives -1.
                        if (pos > List.Count - 1) pos = List.Count - 1;
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, pos);
                    }
                    else
                    {
                        MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Merges the selected record into another code. It fetches candidate targets, shows the
        /// modal merge dialog, and, if the dialog was accepted, calls AcceptMerger and offers to
        /// delete the old record.
        /// </summary>
        private void MergerData()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Bạn phải chọn mã cần gộp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            Ma_Gop_Old = SelectedItem.Id;
            Ten_Gop_Old = SelectedItem.Ten_Dau_Viec;

            // Candidates are fetched for the DAU_VIEC list and the old code; an empty result stops
            // the merge before the dialog opens.
            ListGopNew = new ObservableCollection<MergerList>(MergerListModel.Instance.GetListModel(PublicVariable.BridetraEnumListName.DAU_VIEC, Ma_Gop_Old));
            SelectedGopNew = ListGopNew.FirstOrDefault();
            if (ListGopNew.Count == 0 || SelectedGopNew == null)
            {
                MessageBox.Show("Không lấy được hoặc không tồn tại danh sách mã gộp, hãy thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The dialog shares this view model, so the combo selection writes SelectedGopNew and
            // the accept or cancel commands set bHuyGopMa here.
            GopMaWindow f = new GopMaWindow
            {
                Viewmodel = WindowBrowserCur.Viewmodel as DauViecViewModel,
                DataContext = WindowBrowserCur.Viewmodel as DauViecViewModel
            };
            f.cbMergerListNew.TableName = PublicVariable.BridetraEnumListName.MERGER_DAU_VIEC;
            f.cbMergerListNew.IsAllowEmpty = false;
            f.cbMergerListNew.IsLookUp = false;
            f.cbMergerListNew.ShowDataDefault(SelectedGopNew);

            BridetraControlsLib.SetFocusControl(f.grdMainControls, "cbMergerListNew");
            // ShowDialog blocks until the dialog closes. The flag then tells whether it was
            // accepted: only ChapNhanGopMaCommand clears it, and closing any other way leaves it
            // true.
            f.ShowDialog();

            if (bHuyGopMa) return;
            // Resets the flag to its cancelled state so the next merge must be accepted again.
            bHuyGopMa = true;

            // Merges Ma_Gop_Old into the chosen target's Ma, then optionally deletes the old
            // record.
            MergerListModel.Instance.AcceptMerger(PublicVariable.BridetraEnumListName.DAU_VIEC, Ma_Gop_Old, SelectedGopNew.Ma);
            var result = MessageBox.Show(string.Format("Bạn có muốn xóa mã cần gộp không? ({0})", Ma_Gop_Old), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes) DeleteDataByThread();
        }
        /// <summary>
        /// Looks up the named property on each record by reflection. A null value counts as "".
        /// Both sides are lowercased before a substring test. Example: value "ab" matches "CAB". It
        /// searches ListAll, so each new filter replaces the previous result rather than narrowing
        /// it.
        /// </summary>
        private List<DauViec> ExecuteDynamicQueryFilter(string TargetProperty, string Value)
        {
            return ListAll.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x, null)?.ToString() ?? "").ToLower().Contains(Value.ToLower())).ToList();
        }

        /// <summary>
        /// Builds the filter field list from the grid, preselects the current cell's column, and
        /// shows the modal filter dialog. If the dialog was accepted, it records the clause and
        /// replaces List with the matching records.
        /// </summary>
        private void FilterData()
        {
            if (ListClauseFilter == null) ListClauseFilter = new ObservableCollection<FieldFilter>();
            ListFieldFilter = new ObservableCollection<FieldFilter>();

            foreach (DataGridColumn col in WindowBrowserCur.dtgMain.Columns)
            {
                Binding b = new Binding();
                // Only text columns become filter fields; other column types are skipped.
                if (col is DataGridTextColumn)
                {
                    // Each field is made from the column's binding path, which later serves as the
                    // property name, and its header text.
                    b = (Binding)((DataGridTextColumn)col).Binding;
                    ListFieldFilter.Add(new FieldFilter(b.Path.Path.ToString(), col.Header.ToString(), "", null));
                }
            }

            DataGridCellInfo dtgCell = WindowBrowserCur.dtgMain.CurrentCell;
            DataGridColumn columnCur = dtgCell.Column;
            if (columnCur is DataGridTextColumn)
            {
                // The field whose Ten equals the current column's header is preselected; if the
                // current cell is not in a text column, the first field is used instead.
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(columnCur.Header.ToString())).FirstOrDefault();
            }
            else
            {
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();
            }

            LocDuLieuWindow f = new LocDuLieuWindow();
            f.Viewmodel = WindowBrowserCur.Viewmodel as DauViecViewModel;
            f.DataContext = (BaseViewModel.BaseViewModel)f.Viewmodel;
            f.cbFieldFilter.TableName = PublicVariable.BridetraEnumListName.LIST_FIELD_DAU_VIEC;
            f.cbFieldFilter.IsAllowEmpty = false;
            f.cbFieldFilter.IsLookUp = false;
            f.cbFieldFilter.ShowDataDefault(SelectedFieldFilter);

            BridetraControlsLib.SetFocusControl(f.grdMainControls, "txtGia_Tri_Loc");
            f.ShowDialog();
            // bHuyLoc stays true unless ChapNhanLocCommand cleared it; it is then reset so the
            // next dialog starts cancelled.
            if (bHuyLoc) return;
            bHuyLoc = true;

            ListClauseFilter.Add(new FieldFilter(SelectedFieldFilter.Ma, "", Gia_Tri_Loc, null));
            List = new ObservableCollection<DauViec>(
                ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
        }
        #endregion

        #region Constructor 
        /// <summary>
        /// Dialog result flags: true means cancelled; only the accept commands set them to false.
        /// </summary>
        private bool bHuyGopMa = true;
        private bool bHuyLoc = true;
        /// <summary>
        /// Timestamp of the edited row, read when the editor loads and compared by CheckSaveData
        /// before saving.
        /// </summary>
        private string timeStamp = "";

        /// <summary>
        /// Wires all commands; most CanExecute checks always return true, while Save, merge and
        /// filter acceptance depend on current state.
        /// </summary>
        public DauViecViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {

                WindowBrowserCur = p as BrowserListWindow;
                // Replaces an application-wide resource, so every grid using
                // BridetraColorGridSelectedRow picks up the configured colour.
                Application.Current.Resources["BridetraColorGridSelectedRow"] = (SolidColorBrush)new BrushConverter().ConvertFromString(PublicVariable.PubColorGridSelectedRow);

                if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.Lookup)
                {
                    VisibleLookUp = Visibility.Visible;
                }
                else
                {
                    VisibleLookUp = Visibility.Collapsed;
                }

                VisibleAccount = Visibility.Collapsed;
                if (WindowBrowserCur.ListNameWindow == PublicVariable.BridetraEnumListName.TAIKHOAN)
                {
                    VisibleAccount = Visibility.Visible;

                }
                VisibleResetDefault = VisibleSetDefault = Visibility.Collapsed;
                VisibleVerify = Visibility.Collapsed;
                // The load starts asynchronously, so the language resources and title below are
                // applied while the records are still loading.
                LoadDataBrowserByThread();

                BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);
                Title_Browser = "Danh mục loại công việc: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, F6-Gộp mã, F8-Xóa, Esc-Thoát";

                EventLogModel.Instance.InsertData("DauViecViewCommand");
            });

            // Copies the selected record's values first, so the add form starts from that record's
            // values; with no selection, the previous values remain.
            AddCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (SelectedItem != null) GetDataToVariable();
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Thêm, WindowBrowserCur);
                f.Show();
            });
            // Same path as a Normal-mode double-click: requires a selection, copies its values,
            // and opens the editor in Sửa mode.
            EditCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (SelectedItem == null || List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                GetDataToVariable();
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Sửa, WindowBrowserCur);
                f.Show();
            });

            DeleteCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // Deletion runs only after every check in CheckDeleteData passes.
                if (CheckDeleteData())
                {
                    DeleteDataByThread();
                }
            });

            FilterCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                FilterData();
            });

            CloseCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur.Close();
            });

            // Reloads from the database and replaces List with the full set, dropping any filter
            // result from the grid.
            RefreshCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                LoadDataBrowserByThread();
            });

            PrintCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                MessageBox.Show("PrintCommand");
            });

            PreviewCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                MessageBox.Show("PreviewCommand");
            });

            ImportCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                MessageBox.Show("ImportCommand");
            });

            ExportCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                MessageBox.Show("ExportCommand");
            });

            // Enabled only with a selected row; MergerData repeats the check.
            MergerCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedItem == null) return false;
                return true;
            }, (p) =>
            {
                MergerData();
            });

            SelectCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                CallSelectedItemEvent();
            });

            // Runs when the editor window loads: stores the window, picks the title by action,
            // captures the edit timestamp, lays out the editor, fills the category combo and
            // focuses the name box. Any exception is logged.
            LoadedEditWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                try
                {
                    BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);
                    WindowEditorCur = p as EditorListWindow;
                    if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Thêm)
                    {
                        Title_Edit = "Thêm loại công việc mới";
                    }
                    else
                    {
                        // Reads the timestamp now so a change made by someone else while this
                        // editor is open can be detected at save time.
                        timeStamp = DataProvider.Instance.GetTimestamp("Gdm_Dau_Viec", "Id", SelectedItem.Id);
                        Title_Edit = "Sửa loại công việc";
                    }

                    BridetraLibrary.CreateLogFile("LoadedEditWindowCommand: toi day");
                    Layout.LoadStructureGridEditor(WindowEditorCur);
                    BridetraLibrary.CreateLogFile("LoadedEditWindowCommand: toi day1");
                    ShowDataComboBox(WindowEditorCur);

                    BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtTen_Dau_Viec");
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
            });

            // Save is enabled only while CheckValidateData passes; on execute, CheckSaveData must
            // also pass before the threaded save starts.
            SaveCommand = new RelayCommand<Window>((p) =>
            {
                return CheckValidateData();
            }, (p) =>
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

            // Closing and marking the merge as cancelled makes MergerData return without merging.
            HuyGopMaCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                GopMaWindow f = p as GopMaWindow;
                f.Close();
                bHuyGopMa = true;
            });

            // Enabled only with a target selected. A No in the confirmation leaves the dialog
            // open.
            ChapNhanGopMaCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedGopNew == null) return false;
                return true;
            }, (p) =>
            {
                if (SelectedGopNew == null)
                {
                    MessageBox.Show("Bạn phải chọn mã muốn gộp đến!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var result = MessageBox.Show(string.Format("Bạn có chắc chắn muốn gộp dữ liệu {0} vào {1} không?", Ma_Gop_Old, SelectedGopNew.Ma), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.No) return;

                GopMaWindow f = p as GopMaWindow;
                f.Close();
                // The flag takes effect even though it is set after Close, because ShowDialog in
                // MergerData returns only after this handler finishes.
                bHuyGopMa = false;
            });

            // Enabled only when a filter has been applied. It restores the full list in the grid,
            // forgets all clauses and closes the dialog without applying a new filter.
            HuyLocCommand = new RelayCommand<Window>((p) =>
            {
                if (ListClauseFilter.Count == 0) return false;
                return true;
            }, (p) =>
            {
                LocDuLieuWindow f = p as LocDuLieuWindow;
                f.Close();

                List = new ObservableCollection<DauViec>(ListAll);
                ListClauseFilter.Clear();

                bHuyLoc = true;
            });
            // Closes the filter dialog and keeps the current List unchanged.
            ThoatLocCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                LocDuLieuWindow f = p as LocDuLieuWindow;
                f.Close();
                bHuyLoc = true;
            });

            // Enabled only when a field and a value are set; execution checks both again. Closing
            // with the flag cleared lets FilterData apply the filter.
            ChapNhanLocCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedFieldFilter == null || string.IsNullOrEmpty(Gia_Tri_Loc)) return false;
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


                LocDuLieuWindow f = p as LocDuLieuWindow;
                f.Close();
                bHuyLoc = false;
            });
        }

        #endregion
    }
}
