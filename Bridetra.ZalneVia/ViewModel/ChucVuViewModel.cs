using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Bridetra.ZalneVia.ViewModel
{
    /// <summary>
    /// Viewmodel xử lý tương ứng với ChucVuModel và ChucVuView, kế thừa BaseViewModel
    /// </summary>
    public class ChucVuViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region Variable
        /// <summary>
        /// Stays true unless the merge dialog's accept command sets it false. MergerData reads it
        /// after ShowDialog returns and sets it back to true, so every new merge dialog starts as
        /// cancelled.
        /// </summary>
        private bool bHuyGopMa = true;                      //Biến lựa chọn Hủy hay thực hiện việc gộp mã
        /// <summary>
        /// Works the same way as bHuyGopMa for the filter dialog. Only ChapNhanLocCommand sets it
        /// false, and FilterData sets it back to true once it has read it.
        /// </summary>
        private bool bHuyLoc = true;                      //Biến lựa chọn Hủy hay thực hiện việc lọc dữ liệu
        /// <summary>
        /// Filled when the editor opens in update mode. CheckSaveData compares it with the stored
        /// timestamp, and a mismatch blocks saving.
        /// </summary>
        private string timeStamp = "";                      //Biến kiểm tra thời gian hiện tại có bị thay đổi bằng với thời gian hiện tại của item không?
        /// <summary>
        /// The full list as loaded from ChucVuModel. Filters always run against this list, and add,
        /// edit and delete keep it in step with List.
        /// </summary>
        private ObservableCollection<ChucVu> _ListAll;      //List toàn bộ dữ liệu của bảng ChucVu
        /// <summary>
        /// The rows the grid shows. It is either a copy of ListAll or the result of the latest
        /// filter.
        /// </summary>
        private ObservableCollection<ChucVu> _List;        //List dữ liệu của bảng ChucVu sau khi có tác động của các chức năng khác
        private ChucVu _SelectedItem;                       //Bản ghi hiện tại của DataGrid
        private ObservableCollection<MergerList> _ListGopNew;   //List dữ liệu sử dụng cho Combobox CBLookup Gộp mã
        private MergerList _SelectedGopNew;                 //Bản ghi hiện tại của List gộp mã
        private ObservableCollection<FieldFilter> _ListClauseFilter; //List dữ liệu dùng để lọc
        private ObservableCollection<FieldFilter> _ListFieldFilter;  //List dữ liệu dùng để đưa các trường vào combo lọc dữ liệu
        private FieldFilter _SelectedFieldFilter;           //Bản ghi cuối cùng chọn ở combo lặc dữ liệu
        private string _Window_Info;                        //Thông báo trạng thái hiện tại của Browser
        private Visibility _VisibleVerify;
        private Visibility _VisibleSetDefault;
        private Visibility _VisibleResetDefault;
        private Visibility _VisibleAccount;
        public Visibility _VisibleLookUp;
        private string _Id;                                 //Field ChucVu.Id
        private int _IdKey_Company;                         //Field ChucVu.IdKey_Company
        private string _Ten_Chuc_Vu;                        //Field ChucVu.Ten_Chuc_Vu
        private string _Ghi_Chu;                            //Field ChucVu.Ghi_Chu
        private int _CreatedBy;                             //Field ChucVu.CreatedBy
        private int _ModifiedBy;                            //Field ChucVu.ModifiedBy
        private BrowserListWindow _WindowBrowserCur;
        private EditorListWindow _WindowEditorCur;
        private String _Title_Browser;                      //Tiêu đề chính của Browser
        private String _Title_Edit;                         //Tiêu đề của Editor
        private String _Ma_Gop_Old;
        private String _Ten_Gop_Old;
        private String _Gia_Tri_Loc;
        #endregion

        #region Link to View (Command, method)      //| Command ngược với các Viewmodel | Đây là phần đặt tên để hiển thị lên thông qua phần Template, % Tương ứng ngược lại với hàm có tên chứa trong các Command, theo liên kết Method bên dưới Command}
        #region BrowserList Events: DoubleClick     //| DoubleClick ngược            
        /// <summary>
        /// Double-click does one of two things. In lookup mode it hands back the row. In browser
        /// mode it opens the editor in update mode.
        /// </summary>
        public void dtgMain_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)    //| MouseDoubleClick, Kích hoạt nếu không dùng command, đối với DataGrid
        {
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.CallFromView)
            {
                CallSelectedItemEvent();
            }
            else if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.Browser)
            {
                // Needs a selected row and a loaded list before the editor can open in update
                // mode.
                if ((SelectedItem == null) || (List == null))
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // Copies the row into the editable properties first, because the editor binds
                    // to those properties and not to the row.
                    GetDataToVariable();
                    EditorListWindow Editor = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Update, WindowBrowserCur);
                    Editor.Show();
                }
            }
        }
        #endregion
        #region Windows Events (Loaded) and Windows Command                     //| Các sự kiện của windows: ngược với file .cs

        #region Protected ICommand, di chuyển tạm ngoài ngữ cảnh
        public System.Windows.Input.ICommand LoadedEditWindowCommand { get; set; }  //| Sự kiện khi Cửa sổ Editor đó được Load xong
        #endregion
        
        #region Public ICommand

        #region Browser Window Commands
        public System.Windows.Input.ICommand LoadedWindowCommand { get; set; }      //| Sự kiện khi Cửa sổ Browser đó được Load xong
        public System.Windows.Input.ICommand AddCommand { get; set; }               //| Command cho button Add New trên Browser
        public System.Windows.Input.ICommand SaveCommand { get; set; }              //| Sự kiện khi Cửa sổ Editor  được lưu
        public System.Windows.Input.ICommand EditCommand { get; set; }              //| Command cho button Edit trên Browser
        public System.Windows.Input.ICommand RefreshCommand { get; set; }           //| Sự kiện khi Cửa sổ Browser nhấn nút làm mới
        public System.Windows.Input.ICommand DeleteCommand { get; set; }            //| Command cho button Delete trên Browser
        public System.Windows.Input.ICommand CancelCommand { get; set; }            //| Sự kiện khi Cửa sổ Editor nhấn nút Hủy
        public System.Windows.Input.ICommand CloseCommand { get; set; }             //| Sự kiện khi nhấn nút Close
        public System.Windows.Input.ICommand FilterCommand { get; set; }            //| Command for Button loc du lieu 
        public System.Windows.Input.ICommand SelectCommand { get; set; }            //| Command cho chọn bản ghi từ LookUp
        public System.Windows.Input.ICommand MergerCommand { get; set; }            //| Command cho button Gop ma trên Browser
        public System.Windows.Input.ICommand ChapNhanGopMaCommand { get; set; }     //| Command cho Button Gop ma de chap nhan gop ma
        public System.Windows.Input.ICommand HuyGopMaCommand { get; set; }          //| Command cho Button Huy Gop Ma
        public System.Windows.Input.ICommand ChapNhanLocCommand { get; set; }      //| Command cho Button Loc Du Lieu
        public System.Windows.Input.ICommand HuyLocCommand { get; set; }            //| Sự kiện khi Cửa sổ Loc Tim Kiem nhấn nút Hủy
        public System.Windows.Input.ICommand ThoatLocCommand { get; set; }
        public System.Windows.Input.ICommand PrintCommand { get; set; }             //| Command cho button In trên Browser
        public System.Windows.Input.ICommand PreviewCommand { get; set; }           //| Command cho button Xem truoc trên Browser
        public System.Windows.Input.ICommand ImportCommand { get; set; }            //| Command cho button Nhap du lieu trên Browser
        public System.Windows.Input.ICommand ExportCommand { get; set; }            //| Command cho button Xuat du lieu trên Browser
        #endregion

        #endregion
        #endregion
        #endregion

        #region Datasource, pulbic field, Validate control
        public ObservableCollection<ChucVu> ListAll        //Biến kiểu ObservableCollection chứa toàn bộ List-data tham gia vào xử lý, trả ra View và được liên kết với ItemSource của View
        {
            get { return _ListAll; }
            set
            {
                _ListAll = value;
                OnPropertyChanged("ListAll");
            }
        }
        public ObservableCollection<ChucVu> List        //Biến kiểu ObservableCollection chứa một phần hoặc toàn bộ List-data tham gia vào xử lý, trả ra View và được liên kết với ItemSource của View
        {
            get { return _List; }
            set
            {
                _List = value;
                OnPropertyChanged("List");
            }
        }
        public ChucVu SelectedItem            //Bản ghi hiện tại của DataGrid
        {
            get { return _SelectedItem; }
            set
            {
                _SelectedItem = value;
                OnPropertyChanged("SelectedItem");
                // The selection can become null while rows are removed or the list is replaced. In
                // that case the status text is left as it was.
                if (SelectedItem != null)
                {
                    //Lấy dữ liệu của bản ghi đó truyền sang các thuộc tính khác để hiển thị
                    GetDataToVariable();
                    //Gán thông tin vị trí bản ghi hiện tại cho Window_Info
                    int nTotalRow = (List == null) ? 0 : List.Count;
                    // The position is found by Id in List. If the row is not in List, IndexOf
                    // returns -1 and the text shows 0. For example, the 3rd of 10 rows shows "Bản
                    // ghi: 3/10 - <name>".
                    int nRowIndex = ((List == null) ? 0 : List.IndexOf(List.Where(x => (x.Id == SelectedItem.Id)).FirstOrDefault()));
                    Window_Info = string.Format("Bản ghi: {0}/{1} - {2}", nRowIndex + 1, nTotalRow, SelectedItem.Ten_Chuc_Vu);
                }
            }
        }

        /// <summary>
        /// Phần xử lý mã gộp mới
        /// </summary>
        public ObservableCollection<MergerList> ListGopNew        //Biến kiểu ObservableCollection chứa toàn bộ List-data tham gia vào xử lý, trả ra View và được liên kết với ItemSource của View
        {
            get { return _ListGopNew; }
            set
            {
                _ListGopNew = value;
                OnPropertyChanged("ListGopNew");
            }
        }
        public MergerList SelectedGopNew            //Bản ghi hiện tại của DataGrid
        {
            get { return _SelectedGopNew; }
            set
            {
                _SelectedGopNew = value;
                OnPropertyChanged("SelectedGopNew");
            }
        }
        
        public ObservableCollection<FieldFilter> ListClauseFilter
        {
            get { return _ListClauseFilter; }
            set
            {
                _ListClauseFilter = value;
                OnPropertyChanged("ListClauseFilter");
            }
        }
        public ObservableCollection<FieldFilter> ListFieldFilter
        {
            get { return _ListFieldFilter; }
            set
            {
                _ListFieldFilter = value;
                OnPropertyChanged("ListFieldFilter");
            }
        }
        public FieldFilter SelectedFieldFilter            //Bản ghi hiện tại của DataGrid
        {
            get { return _SelectedFieldFilter; }
            set
            {
                _SelectedFieldFilter = value;
                OnPropertyChanged("SelectedFieldFilter");
            }
        }
        public Visibility VisibleLookUp
        {
            get { return _VisibleLookUp; }
            set
            {
                _VisibleLookUp = value;
                OnPropertyChanged("VisibleLookUp");
            }
        }
        public string Id                    //Field ChucVu.Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        public int IdKey_Company
        {
            get { return _IdKey_Company; }
            set
            {
                _IdKey_Company = value;
                OnPropertyChanged("IdKey_Company");
            }
        }

        public string Ten_Chuc_Vu              //Field ChucVu.Ten_Chuc_Vu
        {
            get { return _Ten_Chuc_Vu; }
            set
            {
                _Ten_Chuc_Vu = value;
                OnPropertyChanged("Ten_Chuc_Vu");
            }
        }

        public string Ghi_Chu              //Field ChucVu.Ghi_Chu
        {
            get { return _Ghi_Chu; }
            set
            {
                _Ghi_Chu = value;
                OnPropertyChanged("Ghi_Chu");
            }
        }

        public int CreatedBy              //Field ChucVu.CreatedBy
        {
            get { return _CreatedBy; }
            set
            {
                _CreatedBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        public int ModifiedBy              //Field ChucVu.ModifiedBy
        {
            get { return _ModifiedBy; }
            set
            {
                _ModifiedBy = value;
                OnPropertyChanged("ModifiedBy");
            }
        }

        public BrowserListWindow WindowBrowserCur
        {
            get { return _WindowBrowserCur; }
            set
            {
                _WindowBrowserCur = value;
            }
        }

        public EditorListWindow WindowEditorCur
        {
            get { return _WindowEditorCur; }
            set
            {
                _WindowEditorCur = value;
            }
        }

        /// <summary>
        /// Phần xử lý Lọc dữ liệu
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
        /// Phần xử lý Gộp mã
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

        public string Ma_Gop_Old
        {
            get { return _Ma_Gop_Old; }
            set
            {
                _Ma_Gop_Old = value;
                OnPropertyChanged("Ma_Gop_Old");
            }
        }

        

        public string Title_Edit        //Tiêu đề của EditorList
        {
            get { return _Title_Edit; }
            set
            {
                _Title_Edit = value;
                OnPropertyChanged("Title_Edit");
            }
        }
        public string Title_Browser        //Tiêu đề chính của Browser
        {
            get { return _Title_Browser; }
            set
            {
                _Title_Browser = value;
                OnPropertyChanged("Title_Browser");
            }
        }

        public Visibility VisibleAccount
        {
            get { return _VisibleAccount; }
            set
            {
                _VisibleAccount = value;
                OnPropertyChanged("VisibleAccount");
            }
        }


        public Visibility VisibleResetDefault
        {
            get { return _VisibleResetDefault; }
            set
            {
                _VisibleResetDefault = value;
                OnPropertyChanged("VisibleResetDefault");
            }
        }

        public Visibility VisibleSetDefault
        {
            get { return _VisibleSetDefault; }
            set
            {
                _VisibleSetDefault = value;
                OnPropertyChanged("VisibleSetDefault");
            }
        }

        public Visibility VisibleVerify
        {
            get { return _VisibleVerify; }
            set
            {
                _VisibleVerify = value;
                OnPropertyChanged("VisibleVerify");
            }
        }

        public string Window_Info       //Thông báo trạng thái hiện tại của Browser
        {   
            get { return _Window_Info; }
            set
            {
                _Window_Info = value;
                OnPropertyChanged("Window_Info");
            }
        }
        #endregion

        #region SelectedItem and Call SelectedItemEvent, Get and Set Data VM
        /// <summary>
        /// Only does something when the browser was opened as a picker by another screen. It raises
        /// the event with ListAll and the chosen row, then closes the picker.
        /// </summary>
        private void CallSelectedItemEvent()        //Hàm chuyền bản ghi được chọn ra ngoài từ LookUp
        {
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.CallFromView)
            {
                try
                {
                    //Gọi Event từ ViewModel, xứ lý bên Control đang gọi Lookup
                    RaiseSelectedItemLookupEvent(ListAll, (object)SelectedItem);
                    //Đóng Browser
                    WindowBrowserCur.Close();
                }
                catch (System.Exception saveError)
                {
                    System.Windows.MessageBox.Show("Đang không thể chọn được giá trị danh mục\n" + saveError.ToString(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Copies the selected row into the bound editor properties.
        /// </summary>
        private void GetDataToVariable()    //Hàm gán dữ liệu từ SelectedItem cho các thuộc tính khác để View hiển thị
        {
            //Trép phòng trường hợp tạo mới
            if (SelectedItem == null)
            {
                // Assigning here runs the SelectedItem setter again. That setter calls this method
                // a second time with a non-null row, so for Add the editor fields are filled from
                // an empty ChucVu.
                SelectedItem = new ChucVu();
            }
            Id =SelectedItem.Id;
            Ten_Chuc_Vu = SelectedItem.Ten_Chuc_Vu;
            Ghi_Chu = SelectedItem.Ghi_Chu;
            CreatedBy = SelectedItem.CreatedBy;
            ModifiedBy = SelectedItem.ModifiedBy;
        }
        #endregion

        #region Browser: Load Data, FilterData, Select, Delete, Refresh
        private void LoadDataBrowser() //Hàm Load dữ liệu có sẵn vào ObservableCollection và gán cho ItemSource của DataGries, dùng cho Browser
        {
            //Đẩy dữ liệu vào và trả ra View
            ListAll = new ObservableCollection<ChucVu>(ChucVuModel.Instance.GetListModel());
        }

        /// <summary>
        /// Loads the data on a worker thread and hands the result to the UI thread. The progress
        /// bar shows and the action buttons stay disabled until the UI part finishes.
        /// </summary>
        private void LoadDataBrowserByThread() //Hàm Lấy dữ liệu từ Model vào View
        {
            //Hiển thị Progess bar và ẩn Grid chức năng khi gọi function bằng thread
            WindowBrowserCur.grdProBar.Visibility = System.Windows.Visibility.Visible;
            // Disabling the buttons stops refresh, delete and edit from starting while the load is
            // running.
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            //Phải khai báo biến Thread trực tiếp vì sẽ tương tác đến được các thành phần giao diện UI
            Thread threadLoadData = new Thread(() =>
            {
                //Code và hàm thực thi bên trong Thread ở đây
                //Hàm Load dữ liệu
                try
                {
                    LoadDataBrowser();
                }
                catch (Exception ex)
                {
                    // A failed load is logged; the list keeps what it held, or starts empty.
                    BridetraLibrary.CreateLogFile(ex.ToString());
                    ListAll = ListAll ?? new ObservableCollection<ChucVu>();
                }

                //Phải kích hoạt gán dữ liệu View bên dưới UI_Thread, Khai báo hàm hamLoadData_Thread ngay trong inline hoặc hàm khác
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    //Gán dữ liệu trực tiếp cho List hiển thị thay vì gọi Filter function như ở bên dưới
                    List = new ObservableCollection<ChucVu>(ListAll);
                    //Thông báo số lượng bản có(nếu có)
                    if (List.Count == 0)
                    {
                        // Only the empty case sets a message here. Otherwise the status is set
                        // when the first row gets selected below.
                        Window_Info = "Chưa có bản ghi nào!";
                    }

                    //Load Layout bên Controls được chọn
                    Layout.LoadStructureDataGridBrowser(WindowBrowserCur, "");

                    //Đưa giá trị hiện tại của SelectedItem về vị trí ban đầu
                    BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, 0);

                    //Tắt Progess bar và hiển thị Grid chức năng ra
                    WindowBrowserCur.grdProBar.Visibility = System.Windows.Visibility.Collapsed;
                    // Re-enabling happens inside the Dispatcher call, so it waits until List has
                    // been replaced.
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            })
            {
                // As a background thread it does not keep the process alive if the app closes
                // during the load.
                IsBackground = true //Thread chạy phía sau, không ảnh hưởng đến các xử lý bên phía trước
            };
            //Chạy Thread
            threadLoadData.Start();
        }

        /// <summary>
        /// Function kiểm tra dữ liệu nhập vào TextBox có hợp lệ trước khi nhập hay không?
        /// </summary>
        /// <returns></returns>
        private bool CheckValidateData()     //Hàm Kiểm tra dữ liệu đưa vào control trước khi lưu từ editor
        {
            // This serves as SaveCommand's CanExecute, so the Save button stays disabled while the
            // name is empty. A blank name is the only rule for a new row; duplicates are not
            // checked.
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.AddNew)
            {
                //Không kiểm tra trùng lặp ở cấp độ New
                if ( string.IsNullOrEmpty(Ten_Chuc_Vu))  //Kiểm tra dữ liệu đầu vào có hợp lệ hay không
                {
                    return false;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Update)
            {
                // Update also needs a selected row, because the save looks the row up by its Id.
                if (string.IsNullOrEmpty(Ten_Chuc_Vu) || SelectedItem == null)  //Kiểm tra dữ liệu đầu vào có hợp lệ hay không
                {
                    return false;
                }

                // Whether or not the Id is found in List, the method returns true.
                IEnumerable<ChucVu> listCur = List.Where(x => x.Id == SelectedItem.Id);
                if (listCur != null)
                {
                    if (listCur.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Hàm kiểm tra dữ liệu trước khi cập nhật
        /// </summary>
        /// <returns></returns>
        private bool CheckSaveData()
        {
            // check khi edit 
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Update)
            {
                // Optimistic concurrency check. It compares the timestamp stored now with the one
                // read when the editor opened. If another user saved the row in between, this save
                // is refused.
                if (!(DataProvider.Instance.GetTimestamp("Gdm_Chuc_Vu", "Id", SelectedItem.Id).Equals(timeStamp)))
                {
                    // dữ liệu đã bị thay đổi
                    MessageBox.Show("Bản ghi này đã có sự thay đổi bạn không thể lưu, hãy thoát ra và thử lại", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return false;
                }
            }
            return true;
        }

        private ChucVu SaveData()          //Hàm lưu dữ liệu
        {
            // New rows get a fresh GUID string as Id. CreatedBy is the current user, ModifiedBy is
            // -1, and the company is the current one.
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.AddNew)      //Nếu là thêm mới thì....
            {
                //Khơi tạo bản ghi (id mới cần được khởi tạo trước đó)
                Id = Guid.NewGuid().ToString();
                // Id is assigned to the property first so that SaveDataByThread can find the new
                // row in List afterwards and select it.
                ChucVu itemNew = new ChucVu
                {
                    Id = this.Id, Ten_Chuc_Vu = this.Ten_Chuc_Vu, Ghi_Chu= this.Ghi_Chu, CreatedBy = PublicVariable.PubIdUserCurrent, ModifiedBy = -1, IdKey_Company= PublicVariable.PubIdCompanyCurrent,
                };
                
                //Phương thức nhiều Tables
                if (ChucVuModel.Instance.InsertData(itemNew))
                {
                    //Đẩy bản ghi mới vào ListAll để áp dụng cho cả trường hợp lọc
                    ListAll.Add(itemNew);                    
                    // The row goes into ListAll here. The UI-thread step adds it to List, so a new
                    // row shows even when a filter is active.
                    return itemNew;
                    
                }
                else
                {
                    System.Windows.MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    // A null return makes the caller show a generic failure message after this
                    // specific one.
                    return null;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Update)
            {
                //Do bản ghi chọn ra là ao, cần lấy get lấy bản ghi thật từ Source trong danh sách list để chỉnh đúng giá trị
                ChucVu itemCurrent = List.Where(x => x.Id == SelectedItem.Id).SingleOrDefault();
                //Thực hiện update
                itemCurrent.Ten_Chuc_Vu = this.Ten_Chuc_Vu;
                // The row is edited in place in List, so the grid row updates without being added
                // again.
                itemCurrent.Ghi_Chu = this.Ghi_Chu;
                // CreatedBy is left untouched; only ModifiedBy changes, to the current user.
                itemCurrent.ModifiedBy = PublicVariable.PubIdUserCurrent;
                //Phương thức nhiều Tables
                if (ChucVuModel.Instance.UpdateData(itemCurrent))
                {
                    SelectedItem.Ten_Chuc_Vu = Ten_Chuc_Vu;
                    // The old entry in ListAll is swapped for the edited one by Id. Because of the
                    // Add, the edited row moves to the end of ListAll, which changes the order the
                    // next time the filter is cleared.
                    ListAll.Remove(ListAll.Where(x => x.Id == itemCurrent.Id).FirstOrDefault());
                    ListAll.Add(itemCurrent);
                    // Unlike AddNew, the caller does not add this row to List, because it is
                    // already there.
                    return itemCurrent;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return null;
                }
            }
            // Reached only when the editor is in neither AddNew nor Update mode.
            return null;
        }

        /// <summary>
        /// Saves on a worker thread. The editor stays locked (buttons and fields) until the
        /// UI-thread step closes it.
        /// </summary>
        private void SaveDataByThread()             //Hàm thực thi lưu dữ liệu
        {
            //Hiển thị Progess bar và ẩn Grid chức năng khi gọi function bằng thread
            WindowEditorCur.grdProBar.Visibility = System.Windows.Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            // The fields are locked as well, so the values cannot change while SaveData reads
            // them.
            WindowEditorCur.grdMainControls.IsEnabled = false;

            //Phải khai báo biến Thread trực tiếp vì sẽ tương tác đến được các thành phần giao diện UI
            ChucVu itemSave = null;
            Thread threadLoadData = new Thread(() =>
            {
                //Code và hàm thực thi bên trong Thread ở đây
                try
                {
                    // An exception here is logged and leaves itemSave null, so the user sees the
                    // same failure message as for a refused save.
                    itemSave = SaveData();
                }catch(Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
                // The rest touches List and the window, so it runs on the UI thread.
                WindowEditorCur.Dispatcher.Invoke(() =>
                {
                    //Đưa bản ghi vào phần hiển thị sau khi sửa nếu SaveData trả về khác null, nếu không thông báo lỗi
                    if (itemSave != null)
                    {
                        if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.AddNew)
                        {
                            // Only new rows are added. In update mode the row was edited in place
                            // inside List.
                            List.Add(itemSave);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Không thể lưu được dữ liệu!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                    //Đóng Window Editor
                    WindowEditorCur.Close();

                    //Đưa giá trị hiện tại của SelectedItem,{SelectedItemIndex} về vị trí ban đầu
                    int rowIndex = (string.IsNullOrEmpty(Id)) ? 0 : List.IndexOf(List.Where(x => x.Id == Id).FirstOrDefault()); //Chỉ số dòng để quay lại
                    // Re-selects the saved row by Id. For AddNew, Id now holds the new GUID, so
                    // the new row gets selected. If Id is empty, the first row is selected.
                    BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, rowIndex);

                    //Tắt Progess bar và hiển thị Grid chức năng ra
                    WindowEditorCur.grdProBar.Visibility = System.Windows.Visibility.Collapsed;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;
                });
            })
            {
                IsBackground = true //Thread chạy phía sau, không ảnh hưởng đến các xử lý bên phía trước
            };
            //Chạy Thread
            threadLoadData.Start();
        }

        /// <summary>
        /// Three checks in order: a row is selected, the user confirms, and no business records use
        /// the Id. Any failure stops the delete.
        /// </summary>
        private bool CheckDeleteData()       //Hàm kiểm tra các trường hợp thỏa mãn cho chức năng xóa dữ liệu
        {
            if(SelectedItem == null)
            {
                System.Windows.MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }
            if (System.Windows.MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No) return false;
            
            //Kiểm tra dữ liệu đã có phát sinh phát sinh nghiệp vụ hay chưa, nếu rồi thì không thể xóa
            if (DataProvider.Instance.CheckExistsData_ByCode("Id", SelectedItem.Id, PublicVariable.PubIdCompanyCurrent) > 0)
            {
                // A row that is in use can only be edited or merged, not deleted.
                MessageBox.Show("Danh mục này đã có dữ liệu phát sinh nên không thể xóa, hãy thực hiện sửa hoặc gộp mã!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes SelectedItem on a worker thread, then removes it from both lists on the UI
        /// thread.
        /// </summary>
        private void DeleteDataByThread()    //Hàm thực thi xóa dữ liệu
        {
            //Hiển thị Progess bar và ẩn Grid chức năng khi gọi function bằng thread
            WindowBrowserCur.grdProBar.Visibility = System.Windows.Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            //Phải khai báo biến Thread trực tiếp vì sẽ tương tác đến được các thành phần giao diện UI
            bool bResultDelete = false;
            // SelectedItem is read when the thread runs, not when the command was issued.
            Thread threadLoadData = new Thread(() =>
            {
                //Code và hàm thực thi bên trong Thread ở đây
                //Gọi hàm xóa dữ liệu từ Model
                bResultDelete = ChucVuModel.Instance.DeleteData(SelectedItem.Id);
                //Phải kích hoạt gán dữ liệu View bên dưới UI_Thread
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    //Vị trí của bản ghi cần xóa
                    int rowIndex = List.IndexOf(SelectedItem);
                    // The index is taken before removal. Afterwards it is clamped to the new last
                    // row. For example, deleting row 5 of 5 selects index 3, and deleting the only
                    // row gives -1.
                    if (bResultDelete == true)
                    {
                        //Xoa ban ghi trong listviewall vi listview all  dang inta soure cua list view
                        ChucVu deletItemInListAll = ListAll.Where(x => x.Id == SelectedItem.Id).FirstOrDefault();
                        // It is removed from ListAll by Id, because a filtered List holds the same
                        // objects and ListAll may differ from it.
                        if (deletItemInListAll != null)
                        {
                            ListAll.Remove(deletItemInListAll);
                        }
                        List.Remove(SelectedItem);

                        //Đưa giá trị hiện tại của SelectedItem,{SelectedItemIndex} về vị trí ban đầu
                        if (rowIndex > (List.Count - 1))
                        {
                            rowIndex = List.Count - 1; //Quay lại dòng cuối cùng
                        }
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, rowIndex);
                    }
                    else
                    {
                        // On failure both lists are left as they were.
                        System.Windows.MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    }

                    //Tắt Progess bar và hiển thị Grid chức năng ra
                    WindowBrowserCur.grdProBar.Visibility = System.Windows.Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            })
            {
                IsBackground = true //Thread chạy phía sau, không ảnh hưởng đến các xử lý bên phía trước
            };
            //Chạy Thread
            threadLoadData.Start();
        }

        /// <summary>
        /// Merges the selected code into another code chosen in a modal dialog. Afterwards it can
        /// optionally delete the old code.
        /// </summary>
        private void MergerData()
        {
            if (SelectedItem == null)
            {
                // MergerCommand's CanExecute already needs a selection. This check covers calls
                // from other paths.
                MessageBox.Show("Bạn phải chọn mã cần gộp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            //Lấy giá trị và gắn giá trị của tên gộp ra ngoài
            Ma_Gop_Old = SelectedItem.Id;
            // The old Id and name are kept in bound properties so the dialog and the confirm
            // message can show them.
            Ten_Gop_Old = SelectedItem.Ten_Chuc_Vu;

            //Lấy giá trị cho Combolookup, có xét giá trị gốc không nằm trong list
            ListGopNew = new ObservableCollection<MergerList>(MergerListModel.Instance.GetListModel(PublicVariable.BridetraEnumListName.Gdm_Chuc_Vu, Ma_Gop_Old));
            //Lấy giá trị mặc định đầu tiên trong list làm giá trị mặc định
            SelectedGopNew = ListGopNew.FirstOrDefault();
            // The candidate list leaves out the old code, so an empty list means there is nowhere
            // to merge into.
            if (ListGopNew.Count == 0 || SelectedGopNew == null)
            {
                MessageBox.Show("Không lấy được hoặc không tồn tại danh sách mã gộp, hãy thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The dialog binds to this same view model. Its accept and cancel commands set
            // bHuyGopMa, which is read below.
            GopMaWindow GopMa = new GopMaWindow
            {
                Viewmodel = WindowBrowserCur.Viewmodel as ChucVuViewModel,
                DataContext = WindowBrowserCur.Viewmodel as ChucVuViewModel
            };//Khởi tạo Editor với các tham số được tạo, trong đó có việc liên kết các thuộc tính của Viewmodel liên kết thẳng với form Window hiện tại

            //ComboLookUp Mã cần gộp
            GopMa.cbMergerListNew.TableName = PublicVariable.BridetraEnumListName.Static_MergerList;
            GopMa.cbMergerListNew.IsAllowEmpty = false;
            GopMa.cbMergerListNew.IsLookUp = false;

            //Hiển thị kết quả tìm kiếm thông tin của cbComboLookup
            GopMa.cbMergerListNew.ShowDataDefault(SelectedGopNew);
            ////Đưa mã code ban đầu
            BridetraControlsLib.SetFocusControl(GopMa.grdMainControls, "cbMergerListNew");

            //Hiển thị editor
            GopMa.ShowDialog();
            // Continues only if ChapNhanGopMaCommand ran. Closing the dialog any other way counts
            // as cancel.
            if (bHuyGopMa == true) return;
            bHuyGopMa = true;

            //Chấp nhận việc Gộp mã diễn ra trong Model
            MergerListModel.Instance.AcceptMerger(PublicVariable.BridetraEnumListName.Gdm_Chuc_Vu, Ma_Gop_Old, SelectedGopNew.Ma);

            //Hỏi xóa mã mặc định
            if (MessageBox.Show(String.Format("Bạn có muốn xóa mã cần gộp không? ({0})", Ma_Gop_Old), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // This deletes SelectedItem, which is still the old code. It goes straight to
                // DeleteDataByThread, without CheckDeleteData's confirm and usage check.
                DeleteDataByThread();
            }
        }

        /// <summary>
        /// Hàm lọc dữ liệu động với LinQ trong Class ViewModel
        /// </summary>
        /// <param name="TargetProperty"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        private List<ChucVu> ExecuteDynamicQueryFilter(string TargetProperty, string Value)
        {
            //Most powerful LinQ Method
            return ListAll.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x, null) ?? "").ToString().ToLower().Contains(Value.ToLower())).ToList();
        }

        /// <summary>
        /// Offers the grid's text columns as filter fields, preselects the column of the current
        /// cell, and runs the filter if the dialog is accepted.
        /// </summary>
        private void FilterData()           //Hàm thực hiện việc lọc dữ liệu {FilterDataCommando}
        {
            // The clause list is kept across calls. HuyLocCommand uses its count to decide whether
            // there is a filter to clear.
            if (ListClauseFilter == null) ListClauseFilter = new ObservableCollection<FieldFilter>(); //Khởi tạo biến lưu giá trị number Clause

            //Cho phép chọn trường dữ liệu khi cần tìm kiếm - thực hiện việc chọn hiển thị vào combobox cbFieldFilter
            ListFieldFilter = new ObservableCollection<FieldFilter>();

            // Only text columns are offered. A column's binding path gives the property name used
            // by the filter, and its header gives the label.
            foreach (DataGridColumn column in WindowBrowserCur.dtgMain.Columns)
            {
                Binding b = new Binding();
                if (column is DataGridTextColumn)
                {
                    b = (Binding)((DataGridTextColumn)column).Binding;
                    ListFieldFilter.Add(new FieldFilter(b.Path.Path.ToString(), column.Header.ToString(), "", null));
                }
            }

            //Lấy cột hiện tại có nội dung gì để tìm kiếm luôn
            DataGridCellInfo dataGridCellInfoCur = WindowBrowserCur.dtgMain.CurrentCell;
            DataGridColumn columnCur = dataGridCellInfoCur.Column;
            if (columnCur is DataGridTextColumn)
            {
                // The match is by header text. A header that is not in the list leaves the
                // selection null, and then ChapNhanLocCommand stays disabled.
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(columnCur.Header.ToString())).FirstOrDefault();
            }
            else
            {
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();
            }

            //Create Editor
            LocDuLieuWindow LocDuLieu = new LocDuLieuWindow
            {
                Viewmodel = WindowBrowserCur.Viewmodel as ChucVuViewModel,
                DataContext = WindowBrowserCur.Viewmodel as ChucVuViewModel
            };//Khởi tạo Editor với các tham số được tạo, trong đó có việc liên kết các thuộc tính của Viewmodel liên kết thẳng với form Window hiện tại

            //ComboLookUp Trường dữ liệu cần lọc
            LocDuLieu.cbFieldFilter.TableName = PublicVariable.BridetraEnumListName.Static_Chuc_Vu;
            LocDuLieu.cbFieldFilter.IsAllowEmpty = false;
            LocDuLieu.cbFieldFilter.IsLookUp = false;

            //Hiển thị kết quả tìm kiếm thông tin của cbComboLookup
            LocDuLieu.cbFieldFilter.ShowDataDefault(SelectedFieldFilter);
            //Đưa mã code ban đầu
            BridetraControlsLib.SetFocusControl(LocDuLieu.grdMainControls, "txtGia_Tri_Loc");
            //Hiển thị editor
            LocDuLieu.ShowDialog();
            // Continues only if ChapNhanLocCommand accepted the dialog. Otherwise the filter is
            // left unchanged.
            if (bHuyLoc == true) return;
            bHuyLoc = true;

            //Those code to executing here
            ListClauseFilter.Add(new FieldFilter(SelectedFieldFilter.Ma, "", Gia_Tri_Loc, null));

            //Phương thức lọc dữ liệu mới theo linQ Nhiều tables, chỉ trả ra tương tác với nhiều thuộc tính của viewmodel cùng lúc
            List = new ObservableCollection<ChucVu>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
        }
        #endregion

        #region Constructor and Command relayed method    //% Constructor và các phương thức phía dưới phía dưới đang thực hiện liên kết các ICommand đến phương thức thực hiện {Bên CShart liên kết đến View bằng ngđ biểu ^}
        public ChucVuViewModel()     //{Constructor chính và các liên kết các phương thức thực thi}
        {
            //PUBLIC EVEN METHOD

            /// <summary>
            /// Sự kiện khi Browser được Loaded
            /// </summary>
            LoadedWindowCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                //Gán Window cho properties WindowBrowserCur
                WindowBrowserCur = p as BrowserListWindow;
                
                //Thiết lập viền cho control
                Application.Current.Resources["BridetraColorGridSelectedRow"] = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFromString(PublicVariable.PubColorGridSelectedRow);

                //Kiểm tra xem nếu là gọi tử thị view nào đó thì cho phép là LookUp động search
                if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.CallFromView)
                {
                    // The picker controls show only when another screen opened this browser to
                    // choose a position.
                    VisibleLookUp = System.Windows.Visibility.Visible;
                }
                else
                {
                    VisibleLookUp = System.Windows.Visibility.Collapsed;
                }

                VisibleAccount = Visibility.Collapsed;
                // The account part shows only when the window's list name is Static_NhomUserGroup.
                if(WindowBrowserCur.ListNameWindow == PublicVariable.BridetraEnumListName.Static_NhomUserGroup)
                {
                    VisibleAccount = Visibility.Visible;
                }

                VisibleResetDefault = VisibleSetDefault = System.Windows.Visibility.Collapsed;
                VisibleVerify = System.Windows.Visibility.Collapsed;

                //Load dữ liệu cho List
                LoadDataBrowserByThread();
                //Hiển thị tiêu đề chính
                BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);
                Title_Browser = "Danh mục chức vụ: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, F6-Gộp mã, F8-Xóa, Esc-Thoát";
                // Logs that the screen was opened, under its menu command name.
                EventLogModel.Instance.InsertData("ChucVuViewCommand");

            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút thêm mới
            /// </summary>
            AddCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) => {

                BridetraLibrary.CreateLogFile("AddCommand1");
                //Gán lại dữ liệu ban đầu cho field của viewmodel
                GetDataToVariable(); BridetraLibrary.CreateLogFile("AddCommand2");

                //Gọi Editor
                EditorListWindow Editor = new EditorListWindow(PublicVariable.BridetraEnumDataAction.AddNew, WindowBrowserCur);
                Editor.Show();
            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút sửa
            /// </summary>
            EditCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                //Kiểm tra đã chọn bản ghi nào chưa, nếu chưa chọn ra thông báo và return
                if ((SelectedItem == null) || (List == null))
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }

                //Gán dữ liệu cho field của viewmodel
                GetDataToVariable();

                //Gọi Editor
                EditorListWindow Editor = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Update, WindowBrowserCur);
                Editor.Show();
            });

            /// <summary>
            /// Sự kiện khi chọn item
            /// </summary>
            SelectCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                CallSelectedItemEvent();
            });

            /// <summary>
            ///Sku kien khi chon Xoa Dữ liệu
            /// </summary>
            DeleteCommand = new BaseViewModel.RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                if (CheckDeleteData())
                {
                    DeleteDataByThread();
                }
            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút Lọc dữ liệu
            /// </summary>
            FilterCommand = new BaseViewModel.RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                FilterData();
            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút Close
            /// </summary>
            CloseCommand = new BaseViewModel.RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                //Đóng Browser
                WindowBrowserCur.Close();
            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút Refresh
            /// </summary>
            RefreshCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                LoadDataBrowserByThread();
            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút Print
            /// </summary>
            PrintCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                System.Windows.MessageBox.Show("PrintCommand");
            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút Preview
            /// </summary>
            PreviewCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                System.Windows.MessageBox.Show("PreviewCommand");
            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút Import
            /// </summary>
            ImportCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                System.Windows.MessageBox.Show("ImportCommand");
            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút Export
            /// </summary>
            ExportCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                System.Windows.MessageBox.Show("ExportCommand");
            });

            /// <summary>
            /// Sự kiện Gộp mã
            /// </summary>
            MergerCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                // Merging needs a selected row, so the command is disabled without one.
                if (SelectedItem == null) return false;
                return true;
            }, (p) =>
            {
                MergerData();
            });

            //PROTECTED EVEN METHOD
            /// <summary>
            /// Sự kiện khi Editor được Loaded
            /// </summary>
            LoadedEditWindowCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                //Load các giá trị mã đã quy định vào trong giao diện window
                BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);

                WindowEditorCur = p as EditorListWindow;

                if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.AddNew)
                {
                    Title_Edit = "Thêm chức vụ mới";
                }
                else
                {
                    // Captures the row's timestamp at the moment the editor opens. CheckSaveData
                    // compares against it when saving.
                    timeStamp = DataProvider.Instance.GetTimestamp("Gdm_Chuc_Vu", "Id", SelectedItem.Id);
                    Title_Edit = "Sửa chức vụ";
                }
                BridetraLibrary.CreateLogFile("LoadedEditWindowCommand1");
                //Load giao diện cho EditorNhomChucVu
                Layout.LoadStructureGridEditor(WindowEditorCur); BridetraLibrary.CreateLogFile("LoadedEditWindowCommand2");
                //Mặc định con trỏ nhập liệu trỏ vào ô Name
                BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtTen_Chuc_Vu"); //"Name" tương ứng với publicVariable được gán cho Tablabel bên Windows
            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút SaveCommand
            /// </summary>
            SaveCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                // Validation is used as CanExecute, so Save enables only while the input is valid.
                return CheckValidateData();
            }, (p) =>
            {
                // The timestamp check runs on the UI thread before the worker thread starts, so a
                // refused save leaves the editor open.
                if (CheckSaveData())
                {// thực hiện lưu dữ liệu
                    SaveDataByThread();
                }
            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút CancelCommand
            /// </summary>
            CancelCommand = new BaseViewModel.RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                //Đóng Editor
                WindowEditorCur.Close();
            });

            /// <summary>
            /// Sự kiện khi Cửa sổ Gộp mã nhấn nút Hủy
            /// </summary>
            HuyGopMaCommand = new BaseViewModel.RelayCommand<Window>((p) => { return true; }, (p) => {
                //Đóng Editor
                (p as GopMaWindow).Close();
                // Set after Close so that MergerData, still waiting in ShowDialog, sees a cancel.
                bHuyGopMa = true;
            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút Chấp nhận {Gộp mã}
            /// </summary>
            ChapNhanGopMaCommand = new BaseViewModel.RelayCommand<Window>((p) =>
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
                // Answering No keeps the dialog open so another target can be picked.
                if (MessageBox.Show(string.Format("Bạn có chắc chắn muốn gộp dữ liệu {0} vào {1} không?", Ma_Gop_Old, SelectedGopNew.Ma), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;
                //Đóng GopMa
                (p as GopMaWindow).Close();
                // Only this command sets the flag false. MergerData then performs the merge.
                bHuyGopMa = false;
            });

            /// <summary>
            /// Sự kiện khi Cửa sổ Filter nhấn nút Hủy
            /// </summary>
            HuyLocCommand = new Bridetra.BaseViewModel.RelayCommand<Window>((p) =>
            {
                // Clearing the filter is enabled only after at least one filter has been applied.
                if (ListClauseFilter.Count == 0) { return false; }
                return true;
            }, (p) =>
            {
                //Đóng
                (p as LocDuLieuWindow).Close();
                //Load lại List dữ liệu hiện tại theo ListAll, phục hồi trạng thái ban đầu
                List = new ObservableCollection<ChucVu>(ListAll);
                // Clearing the clauses disables this command again until the next filter is
                // applied.
                ListClauseFilter.Clear();
                //Đóng Editor
                bHuyLoc = true;
            });

            /// <summary>
            /// Sự kiện khi Cửa sổ Loc Tim Kiem nhấn nút Thoát
            /// </summary>
            ThoatLocCommand = new Bridetra.BaseViewModel.RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                //Đóng
                (p as LocDuLieuWindow).Close();
                //Đóng Editor
                bHuyLoc = true;
            });

            /// <summary>
            /// Sự kiện khi kích hoạt nút Chấp nhận {Lọc dữ liệu}
            /// </summary>
            ChapNhanLocCommand = new BaseViewModel.RelayCommand<Window>((p) =>
            {
                // The accept button stays disabled until both a field and a value are given. The
                // checks below repeat this for direct calls.
                if ((SelectedFieldFilter == null) || string.IsNullOrEmpty(Gia_Tri_Loc)) return false;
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
                //Đóng Editor
                (p as LocDuLieuWindow).Close();
                // The flag is read by FilterData once ShowDialog returns, and only then does the
                // filter run.
                bHuyLoc = false;
            });
        }
        #endregion
    }
}
