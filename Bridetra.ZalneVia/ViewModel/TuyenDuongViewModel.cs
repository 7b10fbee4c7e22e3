/*
 * Drives a list browser for TuyenDuong records, together with its editor, merge dialog and filter
 * dialog. ListAll holds every record loaded through TuyenDuongModel, and List is the copy bound to
 * the grid, rebuilt from ListAll on load, on filter and on undoing a filter. Loading, saving and
 * deleting run on background threads. Each then returns to the window's dispatcher to update the
 * collections, restore the grid selection and re-enable the buttons. The merge and filter dialogs
 * are modal and bound to the browser's view model: their accept commands clear a cancel flag
 * before closing, and the opening method reads that flag and resets it after ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bridetra.BaseViewModel;
using Bridetra.Controls;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using Bridetra.Lib;
using Bridetra.Resource;

namespace Bridetra.ZalneVia.ViewModel
{
    /// <summary>
    /// Class xử lý logic, cập nhật và thao tác dữ liệu giao diện
    /// </summary>
    public class TuyenDuongViewModel : BaseViewModel.BaseViewModel
    {
        #region Custom event browser

        /// <summary>
        /// Forwards a grid double-click to the same path as SelectCommand, which acts only when the
        /// browser was opened as a lookup.
        /// </summary>
        public void dtgMain_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CallSelectedItemEvent();
        }

        #endregion

        #region Khai báo Command

        /// <summary>
        /// Every command is built in the constructor; most CanExecute handlers return true, except
        /// Save, merge, accept-merge, undo-filter and accept-filter, which depend on the current
        /// input state.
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

        #endregion

        #region Khai báo biến ViewModel

        /// <summary>
        /// Every loaded record. It is the source for filtering, for undoing a filter and for the
        /// lookup result, and it is kept in step by hand after insert, update and delete.
        /// </summary>
        ObservableCollection<TuyenDuong> _ListAll;
        public ObservableCollection<TuyenDuong> ListAll 
        {   get 
            { return _ListAll;  }
            set
            { _ListAll = value; OnPropertyChanged("ListAll"); }
        }
        /// <summary>
        /// The grid's collection, always built as a new collection over ListAll's items or a
        /// filtered subset of them. The two share item objects, so a field edit on an item shows in
        /// both, while adding or removing must be done on each collection.
        /// </summary>
        ObservableCollection<TuyenDuong> _List;
        public ObservableCollection<TuyenDuong> List
        { get
            { return _List; }
            set
            { _List = value; OnPropertyChanged("List"); }
        }

        /// <summary>
        /// A non-null value copies its fields into the flat edit properties and writes the record
        /// position into Window_Info; a null value only raises the change notification.
        /// </summary>
        TuyenDuong _SelectedItem;
        public TuyenDuong SelectedItem
        {   get
            { return _SelectedItem; }
            set
            {
                _SelectedItem = value; OnPropertyChanged("SelectedItem");
                if (SelectedItem != null)
                {
                    GetDataToVariable();
                    int nTotal = List != null ? List.Count : 0; 
                    // The position is found by Id rather than by reference, so the third of five
                    // rows shows 3/5. When no row in List has that Id, IndexOf gets null, returns
                    // -1, and the shown position becomes 0.
                    int nIndexCurrent = List != null ? List.IndexOf(List.Where(x => x.Id == SelectedItem.Id).FirstOrDefault()) : 0;
                    Window_Info = string.Format("Bản ghi: {0}/{1} - {2}", nIndexCurrent+1, nTotal, SelectedItem.Ten_Tuyen);
                }
            }
        }

        /// <summary>
        /// Merge targets offered by the merge dialog, fetched for the record being merged away.
        /// SelectedGopNew starts as the first of them and holds the chosen target once the dialog
        /// closes.
        /// </summary>
        ObservableCollection<MergerList> _ListGopNew;
        public ObservableCollection<MergerList> ListGopNew
        {
            get
            { return _ListGopNew; }
            set
            { _ListGopNew = value; OnPropertyChanged("ListGopNew"); }
        }
        MergerList _SelectedGopNew;
        public MergerList SelectedGopNew
        {
            get
            { return _SelectedGopNew; }
            set
            { _SelectedGopNew = value; OnPropertyChanged("SelectedGopNew"); }
        }

        /// <summary>
        /// Filter clauses applied so far. It is created on first use in FilterData, and
        /// HuyLocCommand is enabled only while it has entries and clears it when the filter is
        /// undone.
        /// </summary>
        ObservableCollection<FieldFilter> _ListClauseFilter;
        public ObservableCollection<FieldFilter> ListClauseFilter
        {
            get
            { return _ListClauseFilter; }
            set
            { _ListClauseFilter = value; OnPropertyChanged("ListClauseFilter"); }
        }

        /// <summary>
        /// Filterable fields, rebuilt on each FilterData call from the grid's text columns. Ten is
        /// matched against column headers and Ma is used as the property name to filter on.
        /// </summary>
        ObservableCollection<FieldFilter> _ListFieldFilter;
        public ObservableCollection<FieldFilter> ListFieldFilter
        {
            get
            { return _ListFieldFilter; }
            set
            { _ListFieldFilter = value; OnPropertyChanged("ListFieldFilter"); }
        }
        FieldFilter _SelectedFieldFilter;
        public FieldFilter SelectedFieldFilter
        {
            get
            { return _SelectedFieldFilter; }
            set
            { _SelectedFieldFilter = value; OnPropertyChanged("SelectedFieldFilter"); }
        }

        string _Window_Info;
        public string Window_Info
        {   get
            { return _Window_Info; }
            set
            { _Window_Info = value; OnPropertyChanged("Window_Info"); }
        }


        /// <summary>
        /// These visibilities are set only in LoadedWindowCommand: lookup controls show only in
        /// lookup mode, the account ones only for the Account list name, and the verify and default
        /// buttons stay collapsed.
        /// </summary>
        public Visibility _VisibleLookUp;
        public Visibility VisibleLookUp
        {
            get
            { return _VisibleLookUp; }
            set
            { _VisibleLookUp = value; OnPropertyChanged("VisibleLookUp"); }
        }
        Visibility _VisibleVerify;
        public Visibility VisibleVerify
        {
            get
            { return _VisibleVerify; }
            set
            { _VisibleVerify = value; OnPropertyChanged("VisibleVerify"); }
        }
        Visibility _VisibleSetDefault;
        public Visibility VisibleSetDefault
        {
            get
            { return _VisibleSetDefault; }
            set
            { _VisibleSetDefault = value; OnPropertyChanged("VisibleSetDefault"); }
        }
        Visibility _VisibleResetDefault;
        public Visibility VisibleResetDefault
        {
            get
            { return _VisibleResetDefault; }
            set
            { _VisibleResetDefault = value; OnPropertyChanged("VisibleResetDefault"); }
        }
        Visibility _VisibleAccount;
        public Visibility VisibleAccount
        {
            get
            { return _VisibleAccount; }
            set
            { _VisibleAccount = value; OnPropertyChanged("VisibleAccount"); }
        }

        /// <summary>
        /// Flat copies of the selected record's fields. GetDataToVariable fills them, and SaveData
        /// builds or updates a record from them; Id also tells SaveDataByThread which row to
        /// reselect.
        /// </summary>
        string _Id;
        public string Id
        {   get
            { return _Id; }
            set
            { _Id = value; OnPropertyChanged("Id"); }
        }
        int _IdKey_Company;
        public int IdKey_Company {
            get
            { return _IdKey_Company; }
            set
            { _IdKey_Company = value; OnPropertyChanged("IdKey_Company"); }
        }
        string _Ten_Tuyen;
        public string Ten_Tuyen
        {   get
            { return _Ten_Tuyen; }
            set
            { _Ten_Tuyen = value; OnPropertyChanged("Ten_Tuyen"); }
        }
        string _Ma_Tuyen;
        public string Ma_Tuyen
        { get
            { return _Ma_Tuyen; }
            set
            { _Ma_Tuyen = value; OnPropertyChanged("Ma_Tuyen"); }
        }
        string _Ghi_Chu;
        public string Ghi_Chu
        { get
            { return _Ghi_Chu; }
            set
            { _Ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); }
        }
        int _CreatedBy;
        public int CreatedBy
        {   get
            { return _CreatedBy; }
            set
            { _CreatedBy = value; OnPropertyChanged("CreatedBy"); }
        }
        int _ModifiedBy;
        public int ModifiedBy {
            get
            { return _ModifiedBy; }
            set
            { _ModifiedBy = value; OnPropertyChanged("ModifiedBy"); }
        }


        /// <summary>
        /// Set from the loaded command's window parameter and raises no change notification. The
        /// load, delete, merge and filter paths all use it, so it must be set first.
        /// </summary>
        BrowserListWindow _WindowBrowserCur;
        public BrowserListWindow WindowBrowserCur
        {
            get
            { return _WindowBrowserCur; }
            set
            { _WindowBrowserCur = value; }
        }
        /// <summary>
        /// Set when the editor's loaded command runs. Validation, save and cancel read its
        /// EnumDataAction and controls.
        /// </summary>
        EditorListWindow _WindowEditorCur;
        public EditorListWindow WindowEditorCur
        {
            get
            { return _WindowEditorCur; }
            set
            { _WindowEditorCur = value; }
        }

        string _Title_Browser;
        public string Title_Browser
        {
            get
            { return _Title_Browser; }
            set
            { _Title_Browser = value; OnPropertyChanged("Title_Browser"); }
        }
        string _Title_Edit;
        public string Title_Edit
        {
            get
            { return _Title_Edit; }
            set
            { _Title_Edit = value; OnPropertyChanged("Title_Edit"); }
        }


        /// <summary>
        /// Holds the Id, not the code, of the record being merged away; Ten_Gop_Old holds its name,
        /// for the confirmation text.
        /// </summary>
        string _Ma_Gop_Old;
        public string Ma_Gop_Old
        {
            get
            { return _Ma_Gop_Old; }
            set
            { _Ma_Gop_Old = value; OnPropertyChanged("Ma_Gop_Old"); }
        }
        string _Ten_Gop_Old;
        public string Ten_Gop_Old
        {
            get
            { return _Ten_Gop_Old; }
            set
            { _Ten_Gop_Old = value; OnPropertyChanged("Ten_Gop_Old"); }
        }

        /// <summary>
        /// Cancel flags for the modal merge and filter dialogs, where true means cancelled. Only
        /// the accept commands clear them, and the opening method sets them back to true after
        /// reading. Each dialog therefore counts as cancelled unless accepted, including when it is
        /// closed by its own close button.
        /// </summary>
        bool bHuyGopMa = true;
        bool bHuyLoc = true; 


        /// <summary>
        /// Text searched for by the filter dialog. ExecuteDynamicQueryFilter matches it as a
        /// case-insensitive substring.
        /// </summary>
        string _Gia_Tri_Loc;
        public string Gia_Tri_Loc
        {
            get
            { return _Gia_Tri_Loc; }
            set
            { _Gia_Tri_Loc = value; OnPropertyChanged("Gia_Tri_Loc"); }
        }

        #endregion

        #region Khai báo hàm ViewModel

        public TuyenDuongViewModel()
        {
            #region Load thông tin Window

            // The parameter must be a BrowserListWindow. WindowBrowserCur is set before
            // LoadDataBrowserByThread because that method uses its progress bar, buttons and grid
            // straight away.
            LoadedWindowCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {

                WindowBrowserCur = p as BrowserListWindow;
                if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.LOOKUP)
                {
                    VisibleLookUp = Visibility.Visible;
                }
                else
                {
                    VisibleLookUp = Visibility.Collapsed;
                }

                VisibleAccount = Visibility.Collapsed;
                if (WindowBrowserCur.ListNameWindow == PublicVariable.BridetraEnumListName.Account)
                {
                    VisibleAccount = Visibility.Visible;
                }
                VisibleResetDefault = VisibleSetDefault = Visibility.Collapsed;
                VisibleVerify = Visibility.Collapsed;

                LoadDataBrowserByThread();

                // The load thread's UI update goes through Dispatcher.Invoke, so it cannot run
                // until this handler returns and the UI thread is free.
                BridetraLibrary.GetResourceLanguage(p, System.Threading.Thread.CurrentThread.CurrentCulture.Name); ;
                Title_Browser = "Danh mục tuyến đường: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, F6-Gộp mã, F8-Xóa, Esc-Thoát";

                EventLogModel.Instance.InsertData("TuyenDuongViewCommand");

            });

            #endregion

            #region Thiết lập thêm, sửa, xóa

            AddCommand = new RelayCommand<Window>((p) =>
            {

                return true;
            }, (p) =>
            {
                // The editor opens in INSERT mode with the edit properties copied from the current
                // selection, so the new-record form starts with the selected row's values. With no
                // selection, GetDataToVariable first assigns an empty TuyenDuong as SelectedItem.
                BridetraLibrary.CreateLogFile(@"AddCommand1");
                GetDataToVariable();
                BridetraLibrary.CreateLogFile(@"AddCommand2");
                EditorListWindow viewWindow = new EditorListWindow(PublicVariable.BridetraEnumDataAction.INSERT, WindowBrowserCur);
                viewWindow.Show();
            });

            EditCommand = new RelayCommand<Window>((p) =>
            {

                return true;
            }, (p) =>
            {
                // Editing needs both a selection and a loaded List. Otherwise a warning text from
                // resources is shown and no editor opens.
                if (SelectedItem == null || List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                GetDataToVariable();
                EditorListWindow viewWindow = new EditorListWindow(PublicVariable.BridetraEnumDataAction.UPDATE, WindowBrowserCur);
                viewWindow.Show();
            });

            SelectCommand = new RelayCommand<Window>((p) =>
            {

                return true;
            }, (p) =>
            {
                CallSelectedItemEvent();

            });

            DeleteCommand = new RelayCommand<object>((p) =>
            {

                return true;
            }, (p) =>
            {
                // Deletion starts only after CheckDeleteData passes its selection, confirmation
                // and usage checks.
                if (CheckDeleteData())
                {
                    DeleteDataByThread();
                }
            });

            FilterCommand = new RelayCommand<object>((p) =>
            {

                return true;
            }, (p) =>
            {

                // FilterData blocks in a modal dialog and applies the accepted clause itself.
                FilterData();


            });

            CloseCommand = new RelayCommand<object>((p) =>
            {

                return true;
            }, (p) =>
            {
                WindowBrowserCur.Close();
            });

            RefreshCommand = new RelayCommand<Window>((p) =>
            {

                return true;
            }, (p) =>
            {
                LoadDataBrowserByThread();
            });

            LoadedEditWindowCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {

                BridetraLibrary.GetResourceLanguage(p, System.Threading.Thread.CurrentThread.CurrentCulture.Name); ;

                WindowEditorCur = p as EditorListWindow;
                // For any action other than INSERT, the record's current timestamp is read for
                // SelectedItem.Id and kept in timeStamp. CheckSaveData later compares it with a
                // fresh read to detect changes made since the editor opened.
                if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.INSERT)
                {
                    Title_Edit = "Thêm tuyến đường mới";
                }
                else
                {
                    timeStamp = DataProvider.Instance.GetTimestamp("Gdm_Tuyen_Duong", "Id", SelectedItem.Id);

                    Title_Edit = "Sửa tuyến đường";
                }
                BridetraLibrary.CreateLogFile(@"LoadedEditWindowCommand1");
                Layout.LoadStructureGridEditor(WindowEditorCur);
                BridetraLibrary.CreateLogFile(@"LoadedEditWindowCommand2");
                BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtMa_Tuyen");
            });

            SaveCommand = new RelayCommand<Window>((p) =>
            {

                // CanExecute re-runs CheckValidateData, so Save stays disabled until Ten_Tuyen and
                // Ma_Tuyen are both non-empty and, for UPDATE, a record is selected.
                return CheckValidateData();
            }, (p) =>
            {
                // The timestamp check runs on the UI thread before the save thread starts, so a
                // refused save leaves the editor open with its input intact.
                if (CheckSaveData())
                {
                    SaveDataByThread();
                }
            });
            CancelCommand = new RelayCommand<object>((p) =>
            {

                return true;
            }, (p) =>
            {
                WindowEditorCur.Close();
            });

            #endregion

            #region Thiết lập hợp nhất dữ liệu
            MergerCommand = new RelayCommand<Window>((p) =>
            {
                // Merge is enabled only with a selection; MergerData checks again and warns when
                // called without one.
                if (SelectedItem == null)
                {
                    return false;
                }
                return true;
            }, (p) =>
            {
                MergerData();

            });
            HuyGopMaCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                (p as GopMaWindow).Close();
                // Closing without accepting keeps bHuyGopMa true, so MergerData returns right
                // after ShowDialog with nothing merged.
                bHuyGopMa = true;
            });
            ChapNhanGopMaCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedGopNew == null)
                {
                    return false;
                }
                return true;
            }, (p) =>
            {
                if (SelectedGopNew == null)
                {
                    MessageBox.Show("Bạn phải chọn mã muốn gộp đến!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Answering No leaves the dialog open for another choice. Only Yes closes it with
                // the flag cleared, which MergerData treats as acceptance.
                if (MessageBox.Show(string.Format("Bạn có chắc chắn muốn gộp dữ liệu {0} vào {1} không?", Ma_Gop_Old, SelectedGopNew.Ma), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }
                (p as GopMaWindow).Close();
                bHuyGopMa = false;
            });

            #endregion

            #region Thiết lập bộ lọc dữ liệu
            HuyLocCommand = new RelayCommand<Window>((p) =>
            {
                // Undoing is offered only after at least one clause has been applied.
                if (ListClauseFilter.Count == 0)
                {
                    return false;
                }
                return true;
            }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                //Load lại danh sách
                List = new ObservableCollection<TuyenDuong>(ListAll);
                //Xóa điều kiện lọc
                ListClauseFilter.Clear();
                // List is restored from ListAll and the clauses are cleared right here, so the
                // flag stays true and FilterData has nothing left to do after ShowDialog.
                bHuyLoc = true;
            });

            ThoatLocCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                // Leaves List and ListClauseFilter as they were; only the dialog closes.
                bHuyLoc = true;
            });
            ChapNhanLocCommand = new RelayCommand<Window>((p) =>
            {
                // The accept button needs both a field and a value; the execute handler repeats
                // both checks with a warning for each.
                if (SelectedFieldFilter == null || string.IsNullOrEmpty(Gia_Tri_Loc))
                {
                    return false;
                }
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
                // The cleared flag tells FilterData to apply Gia_Tri_Loc to SelectedFieldFilter
                // once ShowDialog returns.
                bHuyLoc = false;
            });
            #endregion
        }

        #endregion

        #region Load dữ liệu

        /// <summary>
        /// In lookup mode, hands ListAll and the current selection to RaiseSelectedItemLookupEvent
        /// and then closes the browser; outside lookup mode it does nothing. If raising the event
        /// throws, the close is skipped and the exception text is shown in a warning.
        /// </summary>
        private void CallSelectedItemEvent()
        {
            //Thực  hiện gọi sự kiện trả về trong lookup
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.LOOKUP)
            {
                try
                {
                    //Thực  hiện gọi sự kiện trả về trong lookup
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
        /// When nothing is selected, assigning a new TuyenDuong triggers the SelectedItem setter,
        /// which calls this method once for that empty item; the copy below then repeats it. Only
        /// these six fields are copied, and IdKey_Company is not.
        /// </summary>
        private void GetDataToVariable()
        {
            if (SelectedItem == null)
            {
                SelectedItem = new TuyenDuong();
            }

            Id = SelectedItem.Id;
            Ma_Tuyen = SelectedItem.Ma_Tuyen;
            Ten_Tuyen = SelectedItem.Ten_Tuyen;
            Ghi_Chu = SelectedItem.Ghi_Chu;
            CreatedBy = SelectedItem.CreatedBy;
            ModifiedBy = SelectedItem.ModifiedBy;
        }

        /// <summary>
        /// Runs on the load thread and replaces ListAll with whatever the model returns; List is
        /// built from it afterwards on the UI thread.
        /// </summary>
        private void LoadDataBrowser()
        {
            ListAll = new ObservableCollection<TuyenDuong>(TuyenDuongModel.Instance.GetListModel());
        }
        /// <summary>
        /// Shows the progress bar and disables the action buttons first. The dispatcher callback
        /// always re-enables them, because a load exception is caught and logged before that
        /// callback runs.
        /// </summary>
        private void LoadDataBrowserByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            System.Threading.Thread trLoadDataBrowser = new System.Threading.Thread(() =>
            {
                try
                {
                    LoadDataBrowser();
                }
                catch (Exception ex)
                {
                    // A failed load is logged; the list keeps what it held, or starts empty.
                    BridetraLibrary.CreateLogFile(ex.ToString());
                    ListAll = ListAll ?? new ObservableCollection<TuyenDuong>();
                }

                WindowBrowserCur.Dispatcher.Invoke(new Action(() =>
                {
                    // A reload always shows every record in ListAll, whatever filter was applied
                    // before.
                    List = new ObservableCollection<TuyenDuong>(ListAll);

                    // With rows present, Window_Info is left for the SelectedItem setter to
                    // update.
                    if (List.Count == 0)
                    { Window_Info = "Chưa có bản ghi nào!"; }

                    Layout.LoadStructureDataGridBrowser(WindowBrowserCur, "");
                    BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, 0);

                    WindowBrowserCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                }));
            });
            // Background threads do not keep the process alive once the windows close.
            trLoadDataBrowser.IsBackground = true;
            trLoadDataBrowser.Start();

        }
        /// <summary>
        /// Serves as SaveCommand's CanExecute, so it shows no messages and only reads the flat
        /// properties and List. INSERT needs Ten_Tuyen and Ma_Tuyen; UPDATE also needs a selection.
        /// Any other action value passes.
        /// </summary>
        private bool CheckValidateData()
        {           
            //Kiểm tra dữ liệu người dùng nhập
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.INSERT)
            {
                //Nếu là thêm thì kiểm tra trường dữ liệu yêu cầu nhập
                if (string.IsNullOrEmpty(Ten_Tuyen)) { return false; }
                if (string.IsNullOrEmpty(Ma_Tuyen)) { return false; }
               
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.UPDATE)
            {
                //Nếu là cập nhật thì kiểm tra mã tồn tại hay không, rồi thực hiện đổ dữ liệu vào
                if (string.IsNullOrEmpty(Ten_Tuyen) || string.IsNullOrEmpty(Ma_Tuyen) || SelectedItem == null)
                { return false; }

                IEnumerable<TuyenDuong> queryUpdate = List.Where(x => x.Id == SelectedItem.Id);
                if (queryUpdate != null)
                {
                    if(queryUpdate.Count()>0)
                    {
                        return true;
                    }                 
                }
                
            }
            return true;
        }
        /// <summary>
        /// Only UPDATE is checked: the stored timestamp must still equal the one read now from
        /// Gdm_Tuyen_Duong for the same Id, or a warning is shown and saving is refused. INSERT
        /// always passes.
        /// </summary>
        private bool CheckSaveData()
        {
           //Kiểm tra đã có thay đổi trong dữ liệu
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.UPDATE)
            {
                if (!DataProvider.Instance.GetTimestamp("Gdm_Tuyen_Duong",
                "Id", SelectedItem.Id).Equals(timeStamp))
                {
                    MessageBox.Show("Bản ghi này đã có sự thay đổi bạn không thể lưu, hãy thoát ra và thử lại", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs on the save thread. For INSERT, a new GUID string becomes the Id and is also stored
        /// in the Id property, so the new row can be reselected. CreatedBy and the company come
        /// from PublicVariable, and ModifiedBy starts at -1. It returns the saved item, or null
        /// after an error message when the model reports failure.
        /// </summary>
        private TuyenDuong SaveData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.INSERT)
            {
                Id = Guid.NewGuid().ToString();
                TuyenDuong itemInsert = new TuyenDuong()
                {
                    Id = Id,
                    Ma_Tuyen = Ma_Tuyen,
                    Ten_Tuyen = Ten_Tuyen,
                    Ghi_Chu = Ghi_Chu,                 
                    CreatedBy = PublicVariable.PubIdUserCurrent,
                    ModifiedBy = -1,
                    
                    IdKey_Company = PublicVariable.PubIdCompanyCurrent
                    
                };
                // Only ListAll gets the new item here; SaveDataByThread adds it to List on the UI
                // thread.
                if (TuyenDuongModel.Instance.InsertData(itemInsert))
                {
                    ListAll.Add(itemInsert);
                    return itemInsert;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.UPDATE)
            {
                // The item is found in List by Id, and only Ten_Tuyen, Ghi_Chu and ModifiedBy are
                // written; Ma_Tuyen and CreatedBy stay as loaded. SingleOrDefault throws if two
                // rows share an Id.
                TuyenDuong itemCurrent = List.Where(x => x.Id == SelectedItem.Id).SingleOrDefault();
                itemCurrent.Ten_Tuyen = Ten_Tuyen;
                itemCurrent.Ghi_Chu = Ghi_Chu;

                itemCurrent.ModifiedBy = PublicVariable.PubIdUserCurrent;

                if (TuyenDuongModel.Instance.UpdateData(itemCurrent))
                {
                    //Cập nhật thông tin tại selected index 
                    SelectedItem.Ten_Tuyen = Ten_Tuyen;

                    //Cập nhật thông tin tại ListAll
                    ListAll.Remove(ListAll.Where(x => x.Id == itemCurrent.Id).FirstOrDefault());
                    // Removing the ListAll entry by Id and adding itemCurrent back moves the
                    // record to the end of ListAll, while its position in List does not change.
                    ListAll.Add(itemCurrent);

                    return itemCurrent;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }

            }
            // Any other action value saves nothing and returns null, which SaveDataByThread
            // reports as a failure.
            return null;

        }
        /// <summary>
        /// Disables the whole editor while the save thread runs. An exception inside SaveData is
        /// logged and leaves itemSave null, so the user then sees the generic failure message.
        /// </summary>
        private void SaveDataByThread()
        {
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;

            TuyenDuong itemSave = null;

            System.Threading.Thread trLoadDataBrowser = new System.Threading.Thread(() =>
            {
                //Kiểm tra và tiến hành insert/update
                try
                {
                    itemSave= SaveData();
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }

                WindowEditorCur.Dispatcher.Invoke(new Action(() =>
                {
                    if (itemSave != null)
                    {
                        if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.INSERT)
                        {
                            // Only an insert needs adding to List; an update already changed the
                            // item object that List shares with ListAll.
                            List.Add(itemSave);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Không thể lưu được dữ liệu!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    
                    // The editor closes whether or not the save succeeded, and the browser row is
                    // then chosen by Id. An insert selects the appended row, an update selects the
                    // edited row, and an empty Id selects row 0.
                    WindowEditorCur.Close();

                    int nIndex = string.IsNullOrEmpty(Id) ? 0 : List.IndexOf(List.Where(x => x.Id == Id).FirstOrDefault());
                    BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, nIndex);

                    WindowEditorCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;
                }));
            });
            trLoadDataBrowser.IsBackground = true;
            trLoadDataBrowser.Start();

        }

        /// <summary>
        /// Three gates run in order: a selection, a Yes to the confirmation, and a zero count from
        /// CheckExistsData_ByCode for this Id in the current company. Any count above zero blocks
        /// deletion with a warning.
        /// </summary>
        private bool CheckDeleteData()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            { return false; }


            //Kiểm tra dữ liệu đã có vouchercó hay không
            if (DataProvider.Instance.CheckExistsData_ByCode("Id", SelectedItem.Id, PublicVariable.PubIdCompanyCurrent) > 0)
            {
                MessageBox.Show("Danh mục này đã có dữ liệu phát sinh nên không thể xóa, hãy thực hiện sửa hoặc gộp mã!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Deletes SelectedItem's record on a background thread and reads SelectedItem again in the
        /// dispatcher callback, with the action buttons disabled in between.
        /// </summary>
        private void DeleteDataByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            bool bResultDelete = false;

            System.Threading.Thread trRunDelete = new System.Threading.Thread(() =>
            {
              
                bResultDelete= TuyenDuongModel.Instance.DeleteData(SelectedItem.Id);

                WindowBrowserCur.Dispatcher.Invoke(new Action(() =>
                {
                    // The index is taken before removal and clamped to the new last row. Deleting
                    // row 4 of 5 leaves 4 rows and selects row 3; deleting a middle row selects
                    // the row that moved into its place.
                    int nSlectedIndex=List.IndexOf(SelectedItem);
                    if (bResultDelete)
                    {
                        //Cập nhật lại danh sách
                        TuyenDuong itemSearch = ListAll.Where(x => x.Id == SelectedItem.Id).FirstOrDefault(); ;
                        if (itemSearch != null)
                        {
                            ListAll.Remove(itemSearch);
                        }
                        List.Remove(SelectedItem);
                        if (nSlectedIndex > List.Count - 1) { nSlectedIndex = List.Count - 1; }
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, nSlectedIndex);
                    }
                    else
                    {
                        MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    WindowBrowserCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                }));
            });
            trRunDelete.IsBackground = true;
            trRunDelete.Start();
        }

        /// <summary>
        /// Runs on the UI thread. It records the selected record's Id and name, loads merge
        /// candidates for that Id and preselects the first, and stops with a warning if none come
        /// back. The merge itself runs only when the dialog was closed through
        /// ChapNhanGopMaCommand.
        /// </summary>
        private void MergerData()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Bạn phải chọn mã cần gộp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            Ma_Gop_Old = SelectedItem.Id;
            Ten_Gop_Old = SelectedItem.Ten_Tuyen;
            //Lấy danh sách và gán mã gộp New
            ListGopNew = new ObservableCollection<MergerList>(MergerListModel.Instance.GetListModel(PublicVariable.BridetraEnumListName.TuyenDuong, Ma_Gop_Old));
            SelectedGopNew = ListGopNew.FirstOrDefault();
            
            if (ListGopNew.Count == 0 || SelectedGopNew==null)
            {
                MessageBox.Show("Không lấy được hoặc không tồn tại danh sách mã gộp, hãy thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;

            }
            // The dialog is bound to the browser's view model, so its accept and cancel commands
            // and SelectedGopNew act on the flags and properties read below.
            GopMaWindow svWindow = new GopMaWindow {  Viewmodel = WindowBrowserCur.Viewmodel as TuyenDuongViewModel, DataContext= WindowBrowserCur.Viewmodel as TuyenDuongViewModel };
            svWindow.cbMergerListNew.TableName = PublicVariable.BridetraEnumListName.MergerListNew;
            svWindow.cbMergerListNew.IsAllowEmpty = false;
            svWindow.cbMergerListNew.IsLookUp = false;
            svWindow.cbMergerListNew.ShowDataDefault(SelectedGopNew);
            BridetraControlsLib.SetFocusControl(svWindow.grdMainControls, "cbMergerListNew");

            svWindow.ShowDialog();
            if (bHuyGopMa)
            {
                return;
            }
            // Resetting the flag before merging makes the next merge dialog start as cancelled
            // again.
            bHuyGopMa = true;
            //Thực hiện gộp mã 
            MergerListModel.Instance.AcceptMerger(PublicVariable.BridetraEnumListName.TuyenDuong, Ma_Gop_Old, SelectedGopNew.Ma);

            // Deleting afterwards goes through DeleteDataByThread, which removes SelectedItem,
            // still the merged-away record because the modal dialog blocked the browser.
            if (MessageBox.Show(string.Format("Bạn có muốn xóa mã cần gộp không? ({0})", Ma_Gop_Old), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            else
            {
                DeleteDataByThread();
            }

        }

        /// <summary>
        /// Reads the property named TargetProperty from each item by reflection, turns null into an
        /// empty string and keeps items whose text contains Value, ignoring case; "ab" matches
        /// "xAbc" but not "a b". TargetProperty must name a public property of the item type and
        /// Value must not be null. It searches ListAll, not the current List.
        /// </summary>
        private List<TuyenDuong> ExecuteDynamicQueryFilter(string TargetProperty, string Value)
        {
            return ListAll.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x, null) ?? "").ToString().ToLower().Contains(Value.ToLower())).ToList();
        }

        /// <summary>
        /// Lists only DataGridTextColumn columns as fields, using each binding path and header. It
        /// preselects the current cell's column when that is a text column, or else the first
        /// field, then opens the filter dialog modally on this view model.
        /// </summary>
        private void FilterData()
        {
            if (ListClauseFilter == null)
            {
                ListClauseFilter = new ObservableCollection<FieldFilter>();
            }
            #region Đổ danh sách trường cần lọc
            ListFieldFilter = new ObservableCollection<FieldFilter>();
            foreach (DataGridColumn col in WindowBrowserCur.dtgMain.Columns)
            {
                Binding bd = new Binding();
                if (col is DataGridTextColumn)
                {
                    bd = (col as DataGridTextColumn).Binding as Binding;
                    ListFieldFilter.Add(new FieldFilter(bd.Path.Path.ToString(), col.Header.ToString(), "", null));
                }
            }

            //Lưu giá trị cột đang được chọn
            DataGridCellInfo cellInfo = WindowBrowserCur.dtgMain.CurrentCell;
            var columnCur = cellInfo.Column;
            if (columnCur is DataGridTextColumn)
            {
                // Matching is by header text; if no header matches, SelectedFieldFilter is null
                // and the accept button stays disabled until a field is chosen.
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(columnCur.Header.ToString())).FirstOrDefault();
            }
            else
            {
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();
            }

            #endregion

            //Mở cửa sổ lọc
            LocDuLieuWindow svWindow = new LocDuLieuWindow { Viewmodel = WindowBrowserCur.Viewmodel as TuyenDuongViewModel, DataContext = WindowBrowserCur.Viewmodel as TuyenDuongViewModel };
            svWindow.cbFieldFilter.TableName = PublicVariable.BridetraEnumListName.FieldFilter;
            svWindow.cbFieldFilter.IsAllowEmpty = false;
            svWindow.cbFieldFilter.IsLookUp = false;
            svWindow.cbFieldFilter.ShowDataDefault(SelectedFieldFilter);

            BridetraControlsLib.SetFocusControl(svWindow.grdMainControls, "txtGia_Tri_Loc");

            svWindow.ShowDialog();
            if (bHuyLoc)
            {
                return;
            }
            bHuyLoc = true;

            //đưa giá trị lọc vào list
            ListClauseFilter.Add(new FieldFilter( SelectedFieldFilter.Ma,"",Gia_Tri_Loc, null));
            // List is built from ListAll by this one clause, so a second filter replaces the first
            // rather than narrowing it; earlier clauses stay only in ListClauseFilter.
            List = new ObservableCollection<TuyenDuong>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
        }

        /// <summary>
        /// Timestamp read when the editor opened for update; it stays empty until then and is
        /// compared against in CheckSaveData.
        /// </summary>
        string timeStamp = "";
        #endregion
    }
}
