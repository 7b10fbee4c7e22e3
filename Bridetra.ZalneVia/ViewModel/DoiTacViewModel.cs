/*
 * Backs the partner list screens: a browser grid that lists, filters, merges and deletes partner
 * records, and an editor window that inserts or updates one record. ListAll holds every record
 * loaded from DoiTacModel, while List is the copy bound to the grid, so filtering and reloading
 * replace List without touching ListAll. Selecting a row copies the record into the flat field
 * properties, and SaveData builds or updates a record from those properties. Loading, saving and
 * deleting run on background threads and hand their results back through the window's Dispatcher,
 * with a progress bar shown and buttons disabled meanwhile. The merge and filter dialogs use this
 * instance as DataContext and report the user's choice through the bHuyGopMa and bHuyLoc flags,
 * which the opening method reads after ShowDialog returns.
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
using System.Windows.Media;

namespace Bridetra.ZalneVia.ViewModel
{
    /// <summary>
    /// One instance serves the browser window and the editor and dialogs opened from it;
    /// LoadedWindowCommand stores the browser in WindowBrowserCur and LoadedEditWindowCommand
    /// stores the editor in WindowEditorCur, and the other commands read those stored windows, so
    /// the matching Loaded command has to run first.
    /// </summary>
    public class DoiTacViewModel : BaseViewModel.BaseViewModel
    { 
        #region Gọi sự kiện double click có sẵn
        /// <summary>
        /// SỰ kiện dùng lại của Form đã utility
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dtgMain_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // In lookup mode a double-click acts like SelectCommand, and in management mode it
            // acts like EditCommand; any other list type does nothing.
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.LookupData)
            {
                CallSelectedItemEvent();
            }
            else if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.ManagementList)
            { 
                // Without a selected record or a loaded list there is nothing to edit, so a
                // warning is shown and no editor opens.
                if (SelectedItem == null || List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Refreshes the field properties from the selected row before the editor opens, so
                // the editor starts from this record's values.
                GetDataToVariable();

                EditorListWindow window = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Update, WindowBrowserCur);
                window.Show();
            }
        } 
        #endregion

        #region Khai báo control, biến, list duyệt dữ liệu, commnand để đổ vào giao diện
 
        // Load data can bien
        private ObservableCollection<DoiTac> _ListAll;
        /// <summary>
        /// _List is the grid's source, while _ListAll keeps the full loaded set that reloads,
        /// filters and clearing a filter start from.
        /// </summary>
        private ObservableCollection<DoiTac> _List;
        private DoiTac _SelectedItem; // Chứa thông tin bản ghi hiện thời

       // Load data can bien
        private ObservableCollection<DoiTuong> _ListDoiTuong;
        /// <summary>
        /// Position and company lookups fill the editor's two combo boxes; the selected items
        /// supply Id_Cvu and Id_Dtuong when saving.
        /// </summary>
        private DoiTuong _SelectedDoiTuong;

          // Load data ChucVu
        private ObservableCollection<ChucVu> _ListChucVu;
        private ChucVu _SelectedChucVu;

        // Merger Data
        private ObservableCollection<MergerList> _ListGopNew;
        /// <summary>
        /// Candidate target codes for a merge, fetched each time MergerData opens the merge dialog.
        /// </summary>
        private MergerList _SelectedGopNew;

        // Filter Data
        private ObservableCollection<FieldFilter> _ListClauseFilter;
        /// <summary>
        /// _ListClauseFilter collects every accepted filter clause, and _ListFieldFilter holds the
        /// grid's text columns offered as filter fields.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListFieldFilter;
        private FieldFilter _SelectedFieldFilter;

        // Lưu các biến từng trường sẽ thêm và sửa
        private string _Id;
        private string _Ho_Ten;
        private string _Dia_Chi;
        private string _Dia_Chi1;
        private string _Tel;
        private string _Email;
        private string _Zalo;
        private string _Link_Face;
        private string _Id_Dtuong;
        private string _Id_Cvu;
        private string _Ten_Dtuong;
        private string _Ten_Cvu;
        private string _Ghi_Chu;
        /// <summary>
        /// CreatedBy and ModifiedBy are set to the current user's id whenever GetDataToVariable
        /// runs, not copied from the record.
        /// </summary>
        private int _CreatedBy;
        private int _ModifiedBy;

        // Thông tin trạng thái của window
        private string _Window_Info;

        #region Thanh trang thai

        // Control Status
        private Visibility _VisibleVerify;
        /// <summary>
        /// All three status visibilities are set to Collapsed when the browser loads.
        /// </summary>
        private Visibility _VisibleSetDefault;
        private Visibility _VisibleResetDefault;

        // Lookup Window
        private BrowserListWindow _WindowBrowserCur;                          // UC CODE: Của window duyệt lưới hiện thời
        /// <summary>
        /// These window references are assigned by the Loaded commands; their properties raise no
        /// change notification.
        /// </summary>
        private EditorListWindow _WindowEditorCur;                          // UC CODE: Của window duyệt lưới hiện thời
        private Visibility _VisibleLookUp;


        /// <summary>
        /// Id and name of the record being merged away; the id is passed to MergerListModel both to
        /// fetch candidates and to accept the merge.
        /// </summary>
        private string _Ma_Gop_Old;
        private string _Ten_Gop_Old;
        /// <summary>
        /// Text typed in the filter dialog; a record matches when its chosen field contains this
        /// text, ignoring case.
        /// </summary>
        private string _Gia_Tri_Loc;
        private string _Title_Browser;
        private string _Title_Edit;
         
        /// <summary>
        /// Made visible only when the browser's ListNameWindow is Bridetra_Account.
        /// </summary>
        private Visibility _VisibleAccount;

        #endregion

        #region Public parameters

        /// <summary>
        /// Biến để thoát khi xem xác nhận gộp mã
        /// </summary>
        bool bHuyGopMa = true;

        /// <summary>
        /// Biến để thoát khi xem xác nhận lọc mã
        /// </summary>
        bool bHuyLoc = true;

        /// <summary>
        /// Biến khi lưu
        /// </summary>
        string timeStamp = "";
        #endregion

        // Commmand Quản trị
        public ICommand ActivatedWindowCommand { get; set; }
        public ICommand LoadedEditWindowCommand { get; set; }
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand AddCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand EditCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand SelectCommand { get; set; }

        /// <summary>
        /// FilterCommand and MergerCommand open modal dialogs; the accept, cancel and exit commands
        /// below are run from inside those dialogs and close them.
        /// </summary>
        public ICommand FilterCommand { get; set; }
        public ICommand MergerCommand { get; set; }

        /// <summary>
        /// ChapNhanGopMaCommand clears bHuyGopMa and HuyGopMaCommand sets it, and MergerData reads
        /// the flag once the dialog has closed.
        /// </summary>
        public ICommand ChapNhanGopMaCommand { get; set; }
        public ICommand HuyGopMaCommand { get; set; }

        /// <summary>
        /// Accepting sets bHuyLoc to false, while clearing and exiting set it to true; FilterData
        /// checks it after ShowDialog returns.
        /// </summary>
        public ICommand ChapNhanLocCommand { get; set; }
        public ICommand HuyLocCommand { get; set; }
        public ICommand ThoatLocCommand { get; set; }

        // Command các chức năng chung
        public ICommand PrintCommand { get; set; }
        /// <summary>
        /// Like PrintCommand, these commands only show a message box with the command's name.
        /// </summary>
        public ICommand PreviewCommand { get; set; }
        public ICommand ImportCommand { get; set; }
        public ICommand ExportCommand { get; set; }

        #endregion

        #region Các property của từng controls
        // Danh sách
        /// <summary>
        /// Nguồn lưu tạm các bản ghi duyệt, chỉ lưu ở đây
        /// </summary>
        public ObservableCollection<DoiTac> ListAll
        {
            // Replaced on each load; SaveData and the delete path then add, move and remove items
            // in place.
            get => _ListAll; set { _ListAll = value; OnPropertyChanged(nameof(ListAll)); }
        }

        /// <summary>
        /// Nguồn đổ vào lưới, tất cả biến đổi mới sẽ diễn ra  ở đây
        /// </summary>
        public ObservableCollection<DoiTac> List
        {
            // Assigned a fresh collection on load, on filter and on clearing a filter, so the grid
            // rebinds each time.
            get => _List;
            set { _List = value; OnPropertyChanged(nameof(List)); }
        }

        /// <summary>
        /// Khi click chuột vào lưới sẽ đổ dữ liệu vào selectedItem
        /// </summary>
        public DoiTac SelectedItem
        {
            get => _SelectedItem;
            set
            {
                _SelectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                // Each non-null selection copies the record into the field properties and rewrites
                // Window_Info with its 1-based position, for example the third of 10 rows gives
                // "Bản ghi: 3/10 - " followed by Ho_Ten. Setting null leaves the fields and
                // Window_Info as they were.
                if (SelectedItem != null)
                {
                    GetDataToVariable();
                    int totalItem = List == null ? 0 : List.Count;
                    // The row is looked up by Id rather than by reference; if no row in List has
                    // that Id, IndexOf returns -1 and the position shows as 0.
                    int indexItem = List == null ? 0 : List.IndexOf(List.Where(x => x.Id == SelectedItem.Id).FirstOrDefault());
                    Window_Info = string.Format("Bản ghi: {0}/{1} - {2}", indexItem + 1, totalItem, SelectedItem.Ho_Ten);
                }
            }
        }


        // Load data can bien
        public ObservableCollection<DoiTuong> ListDoiTuong
        {
            get => _ListDoiTuong;
            set { _ListDoiTuong = value; OnPropertyChanged(nameof(ListDoiTuong)); }
        }

        /// <summary>
        /// SaveData takes Id_Dtuong and Ten_Dtuong from this item, and CheckSaveData refuses to
        /// save while it is null.
        /// </summary>
        public DoiTuong SelectedDoiTuong
        {
            get => _SelectedDoiTuong;
            set
            {
                _SelectedDoiTuong = value;
                OnPropertyChanged(nameof(SelectedDoiTuong));
            }
        }

        public ObservableCollection<ChucVu> ListChucVu
        {
            get => _ListChucVu;
            set { _ListChucVu = value; OnPropertyChanged(nameof(ListChucVu)); }
        }

        /// <summary>
        /// SaveData takes Id_Cvu and Ten_Cvu from this item, and CheckSaveData refuses to save
        /// while it is null.
        /// </summary>
        public ChucVu SelectedChucVu
        {
            get => _SelectedChucVu;
            set
            {
                _SelectedChucVu = value;
                OnPropertyChanged(nameof(SelectedChucVu));
            }
        }

        // New Merger Model
        public ObservableCollection<MergerList> ListGopNew
        {
            get => _ListGopNew;
            set
            {
                _ListGopNew = value;
                OnPropertyChanged(nameof(ListGopNew));
            }
        }

        /// <summary>
        /// Merge target: its Ma is passed to AcceptMerger, and ChapNhanGopMaCommand can execute
        /// only while this is set.
        /// </summary>
        public MergerList SelectedGopNew
        {
            get => _SelectedGopNew;
            set
            {
                _SelectedGopNew = value;
                OnPropertyChanged(nameof(SelectedGopNew));
            }
        }

        // Filter Data
        public ObservableCollection<FieldFilter> ListClauseFilter
        {
            get => _ListClauseFilter;
            set
            {
                _ListClauseFilter = value;
                OnPropertyChanged(nameof(ListClauseFilter));
            }
        }
        public ObservableCollection<FieldFilter> ListFieldFilter
        {
            get => _ListFieldFilter;
            set
            {
                _ListFieldFilter = value;
                OnPropertyChanged(nameof(ListFieldFilter));
            }
        }
        /// <summary>
        /// Its Ma is used as the record property name in ExecuteDynamicQueryFilter and is stored in
        /// the clause history.
        /// </summary>
        public FieldFilter SelectedFieldFilter
        {
            get => _SelectedFieldFilter;
            set
            {
                _SelectedFieldFilter = value;
                OnPropertyChanged(nameof(SelectedFieldFilter));
            }
        }


        // Tạo biến
        /// <summary>
        /// Biến string id, dùng cho tất cả trường
        /// </summary>
        public string Id
        {
            // On insert SaveData overwrites Id with a new Guid string, and SaveDataByThread then
            // uses it to find the row to focus.
            get => _Id;
            set
            {
                _Id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Thông tin Ho_Ten, dùng cho trường họ tên đối tác
        /// </summary>
        public string Ho_Ten
        {
            get => _Ho_Ten; set
            {
                _Ho_Ten = value;
                OnPropertyChanged(nameof(Ho_Ten));
            }
        }
 
        public string Dia_Chi
        {
            get => _Dia_Chi; set
            {
                _Dia_Chi = value;
                OnPropertyChanged(nameof(Dia_Chi));
            }
        }

        public string Dia_Chi1
        {
            get => _Dia_Chi1; set
            {
                _Dia_Chi1 = value;
                OnPropertyChanged(nameof(Dia_Chi1));
            }
        }
        
        public string Tel
        {
            get => _Tel; set
            {
                _Tel = value;
                OnPropertyChanged(nameof(Tel));
            }
        }

        public string Email
        {
            get => _Email; set
            {
                _Email = value;
                OnPropertyChanged(nameof(Email));
            }
        }
        public string Zalo
        {
            get => _Zalo; set
            {
                _Zalo = value;
                OnPropertyChanged(nameof(Zalo));
            }
        }

        public string Link_Face
        {
            get => _Link_Face; set
            {
                _Link_Face = value;
                OnPropertyChanged(nameof(Link_Face));
            }
        }

        public string Id_Dtuong
        {
            get => _Id_Dtuong; set
            {
                _Id_Dtuong = value;
                OnPropertyChanged(nameof(Id_Dtuong));
            }
        }

        public string Id_Cvu
        {
            get => _Id_Cvu; set
            {
                _Id_Cvu = value;
                OnPropertyChanged(nameof(Id_Cvu));
            }
        }
        public string Ten_Cvu
        {
            get => _Ten_Cvu; set
            {
                _Ten_Cvu = value;
                OnPropertyChanged(nameof(Ten_Cvu));
            }
        }

        public string Ten_Dtuong
        {
            get => _Ten_Dtuong; set
            {
                _Ten_Dtuong = value;
                OnPropertyChanged(nameof(Ten_Dtuong));
            }
        }

        public string Ghi_Chu
        {
            get => _Ghi_Chu; set
            {
                _Ghi_Chu = value;
                OnPropertyChanged(nameof(Ghi_Chu));
            }
        }
        
        /// <summary>
        /// Thông tin người chỉnh sửa bản ghi
        /// </summary>
        public int ModifiedBy
        {
            get => _ModifiedBy;
            set
            {
                _ModifiedBy = value;
                OnPropertyChanged(nameof(ModifiedBy));
            }
        }

        /// <summary>
        /// Thông tin người tạo bản ghi
        /// </summary>
        public int CreatedBy
        {
            get => _CreatedBy;
            set
            {
                _CreatedBy = value;
                OnPropertyChanged(nameof(CreatedBy));
            }
        }

        public Visibility VisibleAccount
        {
            get { return _VisibleAccount; }
            set
            {
                _VisibleAccount = value;
                OnPropertyChanged(nameof(VisibleAccount));
            }
        }

        /// <summary>
        /// Biến ẩn hiện khi chọn dữ liệu
        /// </summary>
        public Visibility VisibleLookUp
        {
            get => _VisibleLookUp;
            set
            {
                _VisibleLookUp = value;
                OnPropertyChanged(nameof(VisibleLookUp));
            }
        }

        /// <summary>
        /// Set by LoadedEditWindowCommand; its EnumDataAction decides between the insert and update
        /// paths in validation and saving.
        /// </summary>
        public EditorListWindow WindowEditorCur
        {
            get => _WindowEditorCur;
            set { _WindowEditorCur = value; }
        }

        public BrowserListWindow WindowBrowserCur
        {
            get => _WindowBrowserCur;
            set { _WindowBrowserCur = value; }
        }

        public string Ma_Gop_Old
        {
            get => _Ma_Gop_Old; set
            {
                _Ma_Gop_Old = value;
                OnPropertyChanged(nameof(Ma_Gop_Old));
            }
        }

        public string Ten_Gop_Old
        {
            get => _Ten_Gop_Old; set
            {
                _Ten_Gop_Old = value;
                OnPropertyChanged(nameof(Ten_Gop_Old));
            }
        }

        /// <summary>
        /// Bound to the filter dialog's value box; ChapNhanLocCommand can execute only while it is
        /// non-empty.
        /// </summary>
        public string Gia_Tri_Loc
        {
            get => _Gia_Tri_Loc;
            set
            {
                _Gia_Tri_Loc = value;
                OnPropertyChanged(nameof(Gia_Tri_Loc));
            }
        }

        public string Title_Browser
        {
            get => _Title_Browser;
            set
            {
                _Title_Browser = value;
                OnPropertyChanged(nameof(Title_Browser));
            }
        }

        public string Title_Edit
        {
            get => _Title_Edit;
            set
            {
                _Title_Edit = value;
                OnPropertyChanged(nameof(Title_Edit));
            }
        }

     

        #region Thanh Trang thai
        /// <summary>
        /// Visible reset default
        /// </summary>
        public Visibility VisibleResetDefault
        {
            get { return _VisibleResetDefault; }
            set
            {
                _VisibleResetDefault = value;
                OnPropertyChanged(nameof(VisibleResetDefault));
            }
        }

        /// <summary>
        /// Visible set default data
        /// </summary>
        public Visibility VisibleSetDefault
        {
            get { return _VisibleSetDefault; }
            set
            {
                _VisibleSetDefault = value;
                OnPropertyChanged(nameof(VisibleSetDefault));
            }
        }

        /// <summary>
        /// Visible verify
        /// </summary>
        public Visibility VisibleVerify
        {
            get { return _VisibleVerify; }
            set
            {
                _VisibleVerify = value;
                OnPropertyChanged(nameof(VisibleVerify));
            }
        }

        /// <summary>
        /// Text tại dòng thông tin window
        /// </summary>
        public string Window_Info
        {
            // Also set to "Chưa có bản ghi nào!" when a load leaves List empty.
            get { return _Window_Info; }
            set
            {
                _Window_Info = value;
                OnPropertyChanged(nameof(Window_Info));
            }
        }
        #endregion
        #endregion
 
        #region Hàm xử lý cho from browser
        /// <summary>
        /// Gọi sự kiện trả dữ liệu về click vào datagrid
        /// </summary>
        void CallSelectedItemEvent()
        {
            // Only lookup mode returns a value: ListAll and the chosen record are passed to
            // RaiseSelectedItemLookupEvent and the browser closes. A failure shows the exception
            // text and leaves the window open.
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.LookupData)
            {
                try
                {
                    RaiseSelectedItemLookupEvent(ListAll, SelectedItem);
                    WindowBrowserCur.Close();
                }
                catch (Exception exx)
                {
                    MessageBox.Show("Đang không thể chọn được giá trị danh mục\n" + exx.ToString(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Lấy dữ liệu từ item sang các thành phần riêng lẻ
        /// </summary>
        void GetDataToVariable()
        {
            // Exceptions are logged and not rethrown, so a failure part-way leaves the later field
            // properties holding the previous record's values.
            try
            {
                // Assigning a blank DoiTac goes through the SelectedItem setter, which runs this
                // method once for that blank record before the outer call continues with the same
                // values.
                if (SelectedItem == null)
                    SelectedItem = new DoiTac();

                Id = SelectedItem.Id;
                Ho_Ten = SelectedItem.Ho_Ten;
                Dia_Chi = SelectedItem.Dia_Chi;
                Dia_Chi1 = SelectedItem.Dia_Chi1;
                Email = SelectedItem.Email;
                Zalo = SelectedItem.Zalo;
                Tel = SelectedItem.Tel;
                Link_Face = SelectedItem.Link_Face;
                Ghi_Chu = SelectedItem.Ghi_Chu;
                
                // Both audit ids come from the logged-in user; on insert both are saved, and on
                // update only ModifiedBy is copied onto the item.
                CreatedBy = PublicVariable.PubIdUserCurrent;
                ModifiedBy = PublicVariable.PubIdUserCurrent;

                Id_Cvu= SelectedItem.Id_Cvu;
                // The combo selections are re-read by id from the models, so they follow the
                // record; CheckSaveData refuses to save if either lookup yields null.
                SelectedChucVu = ChucVuModel.Instance.GetItemModel_ById(Id_Cvu);

                Id_Dtuong = SelectedItem.Id_Dtuong;
                SelectedDoiTuong = DoiTuongModel.Instance.GetItemModel_ById(Id_Dtuong);

            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
        }

        /// <summary>
        /// Hiện thị dữ liệu ở combobox, đi kèm load lần 2
        /// </summary>
        /// <param name="f"></param>
        void ShowDataComboBox(EditorListWindow f)
        {
            // With a selection, both combo selections are refreshed by id before the two combo
            // boxes in grdMainControls are filled; without one, the current selections are shown
            // as they are.
            if (SelectedItem != null)
            {
                SelectedDoiTuong = DoiTuongModel.Instance.GetItemModel_ById(SelectedItem.Id_Dtuong);
                SelectedChucVu = ChucVuModel.Instance.GetItemModel_ById(SelectedItem.Id_Cvu);
            }

            ZalneViaLib.ShowDataComboBox(f.grdMainControls, SelectedChucVu, ListChucVu, PublicVariable.BridetraEnumListName.Gdm_Chuc_Vu);

            ZalneViaLib.ShowDataComboBox(f.grdMainControls, SelectedDoiTuong, ListDoiTuong, PublicVariable.BridetraEnumListName.Gdm_Doi_Tuong);
        }
        #endregion
        #region Hàm đổ dữ liệu cho browser
        /// <summary>
        /// Đổ dữ liệu bản ghi
        /// </summary>
        void LoadDataBrowser()    {


            // Nạp dữ liệu chi tiết

          ListAll = new ObservableCollection<DoiTac>(DoiTacModel.Instance.GetListModel());

            // The partner list is fetched first, then the position and company lookups; this runs
            // on the loader thread, and an exception in any fetch ends it, so the lists after it
            // keep their previous contents.
            ListChucVu = new ObservableCollection<ChucVu>(ChucVuModel.Instance.GetListModel());
            ListDoiTuong = new ObservableCollection<DoiTuong>(DoiTuongModel.Instance.GetListModel());

             
        }

        /// <summary>
        /// Đổ dữ liệu bản ghi theo thread
        /// </summary>
        void LoadDataBrowserByThread()
        {
            // The progress bar stays visible and the action buttons stay disabled until the
            // Dispatcher callback below undoes both, which runs whether or not the load failed.
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            // Chuyển đổi sang đa luồng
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
                    ListAll = ListAll ?? new ObservableCollection<DoiTac>();
                }

                // Grid-bound state is only changed through the browser's Dispatcher; rebuilding
                // List from ListAll here also drops any active filter from the grid.
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    // Đổ dữ liệu từ list all vào list
                    List = new ObservableCollection<DoiTac>(ListAll);
                    if (List.Count == 0)
                        Window_Info = "Chưa có bản ghi nào!";

                    // Đọc file xml
                    Layout.LoadStructureDataGridBrowser(WindowBrowserCur);

                    // Sau khi load thì focus lại dòng nào
                    BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, 0);

                    // The column layout is read and the first row selected before the browser is
                    // unlocked again.
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            })
            { IsBackground = true };
            // IsBackground lets the process exit without waiting for this thread to finish.
            thread.Start();
        }
        #endregion
        #region Hàm kiểm tra dữ liệu nhập form sửa
        /// <summary>
        /// Kiểm tra dữ liệu nhập form sửa hoặc form thêm
        /// </summary>
        /// <returns></returns>
        bool CheckValidateData()
        {
            // Serves as SaveCommand's CanExecute, so it runs whenever WPF requeries commands and
            // shows no messages; name, address and phone must be non-empty in both modes, and
            // Update also needs a selected record.
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Insert)
            {
                if (string.IsNullOrEmpty(Ho_Ten) || string.IsNullOrEmpty(Dia_Chi) || string.IsNullOrEmpty(Tel) )
                    return false; // bắt buộc nhập 
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Update)
            {
                if (string.IsNullOrEmpty(Ho_Ten) || string.IsNullOrEmpty(Dia_Chi) || string.IsNullOrEmpty(Tel) || SelectedItem == null)
                    return false;  

                IEnumerable<DoiTac> result = List.Where(x => x.Id == SelectedItem.Id);
                if (result != null)
                {
                    var total = result.Count();

                    // In Update mode the result is true once the required fields and the selection
                    // are present.
                    return true;
                }
            }
            return true;
        }
        #endregion
        #region Hàm kiểm tra ràng buộc khi ẩn hiện dữ liệu form sửa
        /// <summary>
        /// Kiểm tra ràng buộc khi ẩn hiện dữ liệu
        /// </summary>
        /// <returns></returns>
        bool CheckSaveData() {
            // The row's current timestamp in Gdm_Doi_Tac must still equal the one read when the
            // editor opened; any change made since then blocks the save. This check comes before
            // the combo checks, so a changed record is reported first.
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Update)
            {
                if (DataProvider.Instance.GetTimestamp("Gdm_Doi_Tac", "Id", SelectedItem.Id).Equals(timeStamp) == false)
                {
                    MessageBox.Show("Bản ghi này đã có sự thay đổi bạn không thể lưu, hãy thoát ra và thử lại", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            // Position and company must both be chosen, because SaveData reads the Id of each.
            if (SelectedChucVu == null)
            {
                MessageBox.Show("Không được bỏ trắng trường chức vụ!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            } 
            if (SelectedDoiTuong == null)
            {
                MessageBox.Show("Không được bỏ trắng trường công ty!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }
        #endregion
        #region Hàm thực hiện Save dữ liệu từ Browser sang form thêm/sửa
        /// <summary>
        /// Thực hiện lưu dữ liệu, trả về mã item vừa thêm hoặc đã đc sửa
        /// </summary>
        /// <returns></returns>
        DoiTac SaveData()
        {
            // Runs on SaveDataByThread's worker thread and returns the stored item, or null after
            // showing an error or when the action is neither Insert nor Update.
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Insert)
            {
                // Tạo Id tự động
                Id = Guid.NewGuid().ToString();
               
                // The new record belongs to the current company, starts active and has the three
                // Id_Loai fields empty; its Ten_Cvu and Ten_Dtuong are not set here.
                DoiTac itemSave = new DoiTac()
                {
                    IdKey_Company = PublicVariable.PubIdCompanyCurrent,
                    Id = Id,
                    Ho_Ten = Ho_Ten, 
                    Dia_Chi = Dia_Chi,
                    Dia_Chi1 = Dia_Chi1,
                    Link_Face= Link_Face,
                    Zalo = Zalo,
                    Tel= Tel,
                    Email = Email,
                    Id_Cvu = SelectedChucVu.Id,
                    Id_Dtuong = SelectedDoiTuong.Id,
                    Id_Loai1 = "",
                    Id_Loai2 = "",
                    Id_Loai3 = "",
                    IsActive = true,
                    Ghi_Chu = Ghi_Chu,
                    CreatedBy = CreatedBy,
                    ModifiedBy = ModifiedBy,
               };

                // The record is added to ListAll only after the insert succeeds; List is extended
                // later on the UI thread by SaveDataByThread.
                if (DoiTacModel.Instance.InsertData(itemSave)) 
                {
                    ListAll.Add(itemSave);
                    return itemSave;
                }
                else
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Update)
            {
                // itemCurrent is the instance held in List, so the assignments below change the
                // grid's own object; SingleOrDefault throws if two rows share this Id.
                DoiTac itemCurrent = List.Where(x => x.Id == SelectedItem.Id).SingleOrDefault();

                // Gán lại các giá trị mới cho item hiện thời
               
                itemCurrent.Ho_Ten = Ho_Ten; 
                itemCurrent.Dia_Chi = Dia_Chi;
                itemCurrent.Dia_Chi1 = Dia_Chi1;
                itemCurrent.Link_Face= Link_Face;
                itemCurrent.Zalo = Zalo;
                itemCurrent.Tel= Tel;
                itemCurrent.Email = Email;
                itemCurrent.Ghi_Chu = Ghi_Chu;
                itemCurrent.ModifiedBy = ModifiedBy;
                // Unlike insert, update also copies the position and company names, so those grid
                // columns change without a reload.
                itemCurrent.Id_Cvu = SelectedChucVu.Id;
                itemCurrent.Ten_Cvu = SelectedChucVu.Ten_Chuc_Vu;
                itemCurrent.Id_Dtuong = SelectedDoiTuong.Id;
                itemCurrent.Ten_Dtuong = SelectedDoiTuong.Ten_Doi_Tuong; 

                if (DoiTacModel.Instance.UpdateData(itemCurrent)) 
                {
                    // Update item
                    SelectedItem.Ho_Ten = Ho_Ten;
                    // Đẩy bản ghi hiện tại ra cuối, để làm biến đổi list, từ đó cho view cập nhật
                    ListAll.Remove(ListAll.Where(x => x.Id == itemCurrent.Id).FirstOrDefault());
                    // The ListAll entry is found by Id, so it is replaced even when ListAll holds
                    // a different object from the one in List.
                    ListAll.Add(itemCurrent);
                    return itemCurrent;
                }
                else
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            return null;
        }
        /// <summary>
        /// Thực hiện lưu dữ liệu, theo Thread
        /// </summary>
        void SaveDataByThread()
        {
            // Khóa các button không cho thao tác
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            // Editor controls stay locked for the whole save and are unlocked in the Dispatcher
            // callback; when saving fails, the editor stays open for another try.
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;
            DoiTac itemSave = null;
            // Chuyển đổi sang đa luồng
            Thread thread = new Thread(() =>
            {
                itemSave = SaveData();
                WindowEditorCur.Dispatcher.Invoke(() =>
                {
                    if (itemSave != null)
                    {
                        // Nếu thêm mới thì thêm bản ghi mới vào list gốc này, sửa thì không vì list Gốc đã chỉnh sửa rồi
                        if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Insert)
                            List.Add(itemSave);

                        // The editor closes before focus moves, so the selection lands in the
                        // browser grid.
                        WindowEditorCur.Close();
                        // The saved row is found by Id; after an insert, Id holds the new Guid, so
                        // focus moves to the appended row, and an Id missing from List gives -1.
                        int indexFocus = string.IsNullOrEmpty(Id) == true ? 0 : List.IndexOf(List.Where(x => x.Id == Id).FirstOrDefault());
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, indexFocus);
                    }

                    WindowEditorCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;
                });
            })
            { IsBackground = true };
            thread.Start();
        }
        #endregion
        #region Hàm thực hiện xóa bản ghi
        /// <summary>
        /// Lượt kiểm tra xem có dữ liệu á Row nào ko mới cho thực hiện xóa
        /// </summary>
        /// <returns></returns>
        bool CheckDeleteData()
        {
            // Three gates in order: a selection, the user's confirmation, and no linked data for
            // this id.
            if (SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return false;

            // A count above zero for this id in the current company blocks deletion, and the
            // message suggests editing or merging instead.
            if (DataProvider.Instance.CheckExistsData_ByCode("Id", SelectedItem.Id, PublicVariable.PubIdCompanyCurrent) > 0)
            {
                MessageBox.Show("Danh mục này đã có dữ liệu phát sinh nên không thể xóa, hãy thực hiện sửa hoặc gộp mã!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Thực hiện xóa dữ liệu
        /// </summary>
        void DeleteDataByThread()
        {
            // Deletes SelectedItem as it is when the worker runs, then updates both lists on the
            // UI thread; it is reached from DeleteCommand after CheckDeleteData and from
            // MergerData.
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            // Chuyển đổi sang đa luồng
            bool bResultDelete = false;
            Thread thread = new Thread(() =>
            {
                bResultDelete = DoiTacModel.Instance.DeleteData(SelectedItem.Id);

                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    // The index is taken before removal so focus can stay at the same position:
                    // deleting index 4 of 5 rows leaves 4, so it is clamped to 3, and emptying the
                    // list gives -1.
                    int indexCur = List.IndexOf(SelectedItem);
                    if (bResultDelete)
                    {
                        // Xóa tuyệt đối nguồn all
                        var itemDelete = ListAll.Where(x => x.Id == SelectedItem.Id).FirstOrDefault();
                        if (itemDelete != null)
                            ListAll.Remove(itemDelete);
                        // Xóa trên nguồn
                        List.Remove(SelectedItem);

                        // Sau khi xóa thì focus lại dòng nào
                        // Dựa vào số lượng phần tử trong list
                        if (indexCur > List.Count - 1)
                            indexCur = List.Count - 1;
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, indexCur);
                    }
                    else
                        MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);

                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            })
            { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Hàm xử lý khi gộp mã
        /// </summary>
        void MergerData()
        {
            // Merging needs a selected source record; the rest of the method depends on the
            // dialog's answer, which comes back through bHuyGopMa.
            if (SelectedItem == null)
            {
                MessageBox.Show("Bạn phải chọn mã cần gộp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            Ma_Gop_Old = SelectedItem.Id;
            Ten_Gop_Old = SelectedItem.Ho_Ten;
            // Candidates come from MergerListModel for Gdm_Doi_Tac given the old id, and the first
            // one is preselected; an empty result stops before any dialog opens.
            ListGopNew = new ObservableCollection<MergerList>(MergerListModel.Instance.GetListModel(PublicVariable.BridetraEnumListName.Gdm_Doi_Tac, Ma_Gop_Old));
            SelectedGopNew = ListGopNew.FirstOrDefault();
            if (ListGopNew.Count == 0 || SelectedGopNew == null)
            {
                MessageBox.Show("Không lấy được hoặc không tồn tại danh sách mã gộp, hãy thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            GopMaWindow window = new GopMaWindow
            {
                Viewmodel = WindowBrowserCur.Viewmodel as DoiTacViewModel
            };
            window.Viewmodel = WindowBrowserCur.Viewmodel as DoiTacViewModel;
            // The dialog shares this view model, so its commands set SelectedGopNew and bHuyGopMa
            // on this same instance.
            window.DataContext = window.Viewmodel;

            window.cbMergerListNew.TableName = PublicVariable.BridetraEnumListName.Common_Merger_NewList; 
            window.cbMergerListNew.IsAllowEmpty = false;
            window.cbMergerListNew.IsLookUp = false;
            window.cbMergerListNew.ShowDataDefault(SelectedGopNew);

            BridetraControlsLib.SetFocusControl(window.grdMainControls, "cbMergerListNew");
            // ShowDialog blocks until one of the dialog commands closes the window.
            window.ShowDialog();

            // Kiểm tra có gộp mã ko, =1 ko gộp, 0 gộp
            if (bHuyGopMa == true)
                return;
            // The flag returns to true so the next dialog counts as cancelled unless it is
            // accepted again.
            bHuyGopMa = true;
            // Chèn tham sô để gạch mã cũ, đưa vào lịch sử hủy mã và đưa vào kho mã mới
            MergerListModel.Instance.AcceptMerger(PublicVariable.BridetraEnumListName.Gdm_Doi_Tac, Ma_Gop_Old, SelectedGopNew.Ma);

            // Hỏi muốn tự xóa dữ liệu cũ đi ko
            if (MessageBox.Show($"Bạn có muốn xóa mã cần gộp không? ({Ma_Gop_Old})", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Deletion goes straight to DeleteDataByThread, without CheckDeleteData's
                // confirmation and usage checks, and removes the old record that is still
                // selected.
                DeleteDataByThread();
            }

        }

        /// <summary> Hàm hỗ trợ lọc dữ liệu động</summary>
        List<DoiTac> ExecuteDynamicQueryFilter(string TargetProperty, string Value)
        {
            // Reads TargetProperty by reflection on each record of ListAll, treats a null value as
            // an empty string, and keeps records whose lowercased text contains the lowercased
            // Value; for example Value "90" matches Tel "0901". TargetProperty must name a public
            // property of DoiTac.
            return ListAll.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x, null)?.ToString() ?? "").ToLower().Contains(Value.ToLower())).ToList<DoiTac>();
        }

        /// <summary>
        /// Khi click vào nút lọc
        /// </summary>
        void FilterData()
        {
            // Tạo mảng ghi log lọc
            if (ListClauseFilter == null)
                ListClauseFilter = new ObservableCollection<FieldFilter>();

            // Tạo danh sách trường lọc động
            ListFieldFilter = new ObservableCollection<FieldFilter>();
            // Only text columns are offered; each contributes its binding path, later used as the
            // property name, and its header text.
            foreach (var col in WindowBrowserCur.dtgMain.Columns)
            {
                Binding binding = new Binding();
                if (col is DataGridTextColumn)
                {
                    binding = (Binding)(col as DataGridTextColumn).Binding;
                    ListFieldFilter.Add(new FieldFilter(binding.Path.Path.ToString(), col.Header.ToString(), "", null));
                }
                else
                    continue;
            }
            DataGridCellInfo cellInfo = WindowBrowserCur.dtgMain.CurrentCell;
            DataGridColumn ColumnCur = cellInfo.Column;
            // Preselects the field whose header matches the current cell's column; for other
            // column types the first text column is used.
            if (ColumnCur is DataGridTextColumn)
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(ColumnCur.Header.ToString())).FirstOrDefault();
            else
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();

            LocDuLieuWindow window = new LocDuLieuWindow
            {
                Viewmodel = WindowBrowserCur.Viewmodel as DoiTacViewModel
            };
            window.Viewmodel = WindowBrowserCur.Viewmodel as DoiTacViewModel;
            window.DataContext = window.Viewmodel;

            window.cbFieldFilter.TableName = PublicVariable.BridetraEnumListName.Common_ClauseFilter;
            window.cbFieldFilter.IsAllowEmpty = false;
            window.cbFieldFilter.IsLookUp = false;
            window.cbFieldFilter.ShowDataDefault(SelectedFieldFilter);

            // Focus starts in the value box, since the field is already preselected.
            BridetraControlsLib.SetFocusControl(window.grdMainControls, "txtGia_Tri_Loc");
            window.ShowDialog();

            // Kiểm tra có lọc ko, =1 ko lọc, 0 thì lọc
            if (bHuyLoc == true)
                return;

            // The flag returns to true so the next dialog counts as cancelled unless it is
            // accepted again.
            bHuyLoc = true;

            // The clause is recorded, but the query below applies only this clause to ListAll, so
            // a new filter replaces the previous one in the grid rather than narrowing it.
            ListClauseFilter.Add(new FieldFilter(SelectedFieldFilter.Ma, "", Gia_Tri_Loc, null));

            List = new ObservableCollection<DoiTac>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
        }
        #endregion

        #region Hàm dựng Formload
        /// <summary>
        /// Constructor
        /// </summary>
        public DoiTacViewModel()
        {
            // ############################### Các hàm sự kiện trên view mặc định ##################################
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // Lấy window hiện thời từ view truyền vào
                WindowBrowserCur = p as BrowserListWindow;

                // The selected-row color is parsed from the PubColorGridSelectedRow string and
                // stored under BridetraColorGridSelectedRow in the application resources.
                System.Windows.Application.Current.Resources["BridetraColorGridSelectedRow"] = (SolidColorBrush)(new BrushConverter().ConvertFromString(PublicVariable.PubColorGridSelectedRow));

                // The select controls are shown only when the browser was opened to pick a value.
                if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.LookupData)
                    VisibleLookUp = Visibility.Visible;
                else
                    VisibleLookUp = Visibility.Collapsed;

                VisibleAccount = Visibility.Collapsed;
                if (WindowBrowserCur.ListNameWindow == PublicVariable.BridetraEnumListName.Bridetra_Account)
                    VisibleAccount = Visibility.Visible;

                // All status-bar buttons start hidden on this screen.
                VisibleResetDefault = VisibleSetDefault = Visibility.Collapsed;
                VisibleVerify = Visibility.Collapsed;

                // Đổ dữ liệu vào lưới
                LoadDataBrowserByThread();

                // The window's language resources follow the current thread's culture name.
                BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);

                Title_Browser = "Danh mục đối tác: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, F6-Gộp mã, F8-Xóa, Esc-Thoát";
                // Records in the event log that this list was opened.
                EventLogModel.Instance.InsertData("DoiTacViewCommand");
            });

            // Hàm mở window edit , quản trị thêm bản ghi
            AddCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // With a selection, the field properties take the selected record's values, and
                // SaveData builds the new record from them unless they are changed; Id is always
                // replaced with a new Guid.
                if (SelectedItem != null)
                    GetDataToVariable();
                // Show opens the editor non-modally, so the browser stays usable while it is open.
                EditorListWindow window = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Insert, WindowBrowserCur);
                window.Show();
            });

            EditCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // Same checks and steps as the grid's double-click in management mode.
                if (SelectedItem == null || List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                GetDataToVariable();

                EditorListWindow window = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Update, WindowBrowserCur);
                window.Show();
            });

            DeleteCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // Deletion runs only after every check in CheckDeleteData passes.
                if (CheckDeleteData() == true)
                    DeleteDataByThread();
            });

            FilterCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                FilterData();
            });

            CloseCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur.Close();
            });

            RefreshCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // Reloads from the models, replacing ListAll and rebuilding List, which clears any
                // filter shown in the grid.
                LoadDataBrowserByThread();
            });

            SelectCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                CallSelectedItemEvent();
            });

            // Disabled while no row is selected.
            MergerCommand = new RelayCommand<Window>((p) => { if (SelectedItem == null) return false; else return true; }, (p) =>
            {
                MergerData();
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
            // ################################ Các hàm sự kiện trên form thêm ###################################
            LoadedEditWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
              {
                  try
                  {
                      BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);

                      WindowEditorCur = p as EditorListWindow;
                      if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Insert)
                          Title_Edit = "Thêm đối tác mới";
                      else
                      {
                          // The row's timestamp is captured when the editor loads in Update mode;
                          // CheckSaveData compares against it at save time.
                          timeStamp = DataProvider.Instance.GetTimestamp("Gdm_Doi_Tac", "Id", SelectedItem.Id);
                          Title_Edit = "Sửa đối tác";
                      }
                      BridetraLibrary.CreateLogFile("LoadedEditWindowCommand: toi day");
                      // The editor layout is built first, then the combo boxes are filled and
                      // focus goes to the name box.
                      Layout.LoadStructureGridEditor(WindowEditorCur);
                      BridetraLibrary.CreateLogFile("LoadedEditWindowCommand: toi day1");

                      ShowDataComboBox(WindowEditorCur);

                      BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtHo_Ten");
                  }
                  catch (Exception ex)
                  {
                      // Errors here are logged only, and the editor stays open.
                      BridetraLibrary.CreateLogFile(ex.ToString());
                  }
              });

            // The save button is enabled only while CheckValidateData passes; CheckSaveData's
            // timestamp and combo checks run on click, before the background save.
            SaveCommand = new RelayCommand<Window>((p) => { return CheckValidateData(); }, (p) =>
            {
                if (CheckSaveData() == false)
                    return;

                SaveDataByThread();
            });

            CancelCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // Closes without saving; the field properties keep what was typed until the next
                // selection change refreshes them.
                WindowEditorCur.Close();
            });

            // Xác nhận hủy gộp mã
            HuyGopMaCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // Cancelling closes the merge dialog and leaves bHuyGopMa true, so MergerData
                // stops after ShowDialog returns.
                GopMaWindow wd = p as GopMaWindow;
                wd.Close();
                bHuyGopMa = true;
            });

            // Chấp nhận gộp mã
            ChapNhanGopMaCommand = new RelayCommand<Window>((p) => { if (SelectedGopNew == null) return false; else return true; }, (p) =>
            {
                // Repeats the CanExecute check before asking for confirmation.
                if (SelectedGopNew == null)
                {
                    MessageBox.Show("Bạn phải chọn mã muốn gộp đến!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // The confirmation names both the old code and the target code, and answering No
                // leaves the dialog open.
                if (MessageBox.Show($"Bạn có chắc chắn muốn gộp dữ liệu {Ma_Gop_Old} vào {SelectedGopNew.Ma} không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                GopMaWindow wd = p as GopMaWindow;
                wd.Close();
                // Closing with the flag cleared tells MergerData to perform the merge.
                bHuyGopMa = false;
            });

            // Hủy lọc dữ liệu đang được chọn
            HuyLocCommand = new RelayCommand<Window>((p) => { if (ListClauseFilter.Count == 0) return false; else return true; }, (p) =>
            {
                // Clears every filter: the dialog closes, List is rebuilt from ListAll and the
                // clause history is emptied; enabled only while at least one clause is recorded.
                LocDuLieuWindow wd = p as LocDuLieuWindow;
                wd.Close();
                List = new ObservableCollection<DoiTac>(ListAll);
                ListClauseFilter.Clear();
                bHuyLoc = true;
            });

            // Thoát khỏi cửa sổ lọc hiện tại
            ThoatLocCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // Leaves the filter dialog without changing List or the clause history.
                LocDuLieuWindow wd = p as LocDuLieuWindow;
                wd.Close();
                bHuyLoc = true;
            });

            // Chấp nhận lọc tìm kiếm
            ChapNhanLocCommand = new RelayCommand<Window>((p) => { if (SelectedFieldFilter == null || string.IsNullOrEmpty(Gia_Tri_Loc)) return false; else return true; }, (p) =>
            {
                // These checks repeat the CanExecute conditions with a message for each missing
                // value.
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

                LocDuLieuWindow wd = p as LocDuLieuWindow;
                wd.Close();
                // Closing with the flag cleared tells FilterData to apply the chosen field and
                // value.
                bHuyLoc = false;
            });

        }
        #endregion
    }
}
