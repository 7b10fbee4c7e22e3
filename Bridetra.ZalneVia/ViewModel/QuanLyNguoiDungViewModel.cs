using Bridetra.BaseViewModel;
using Bridetra.Controls;
using Bridetra.ZalneVia.Model;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.BridetraSolution;
using Bridetra.Resource;
using Bridetra.Lib;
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
using System.Collections;
using Bridetra.ZalneVia.DTO;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.ZalneVia.ViewModel
{
    public class QuanLyNguoiDungViewModel : BaseViewModel.BaseViewModel
    {
        #region -  Public Command  -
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

        #region -  Public Property  -

        private ObservableCollection<Account> _ListAll;
        public ObservableCollection<Account> ListAll
        {
            get => _ListAll;
            set
            {
                _ListAll = value;
                OnPropertyChanged(nameof(ListAll));
            }
        }

        private ObservableCollection<Account> _List;
        public ObservableCollection<Account> List
        {
            get => _List;
            set
            {
                _List = value;
                OnPropertyChanged(nameof(List));
            }
        }

        private Account _SelectedItem;
        public Account SelectedItem
        {
            get => _SelectedItem;
            set
            {
                _SelectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                if (SelectedItem != null)
                {
                    GetDataToVariable();
                }
            }
        }
        private ObservableCollection<Role> _ListRole;
        public ObservableCollection<Role> ListRole
        {
            get => _ListRole;
            set
            {
                _ListRole = value;
                OnPropertyChanged(nameof(ListRole));
            }
        }

        private Role _SelectedRole;
        public Role SelectedRole
        {
            get => _SelectedRole;
            set
            {
                _SelectedRole = value;
                OnPropertyChanged(nameof(SelectedRole));
            }
        }

        private ObservableCollection<Account> _ListNguoiQuanLy;
        public ObservableCollection<Account> ListNguoiQuanLy
        {
            get => _ListNguoiQuanLy;
            set
            {
                _ListNguoiQuanLy = value;
                OnPropertyChanged(nameof(ListNguoiQuanLy));
            }
        }
        private ObservableCollection<Account> _ListNguoiQuanLyAll;
        public ObservableCollection<Account> ListNguoiQuanLyAll
        {
            get => _ListNguoiQuanLyAll;
            set
            {
                _ListNguoiQuanLyAll = value;
                OnPropertyChanged(nameof(ListNguoiQuanLyAll));
            }
        }

        private Account _SelectedNguoiQuanLy;
        public Account SelectedNguoiQuanLy
        {
            get => _SelectedNguoiQuanLy;
            set
            {
                _SelectedNguoiQuanLy = value;
                OnPropertyChanged(nameof(SelectedNguoiQuanLy));
            }
        }

        // begin
        // Trường hợp này cần gộp mã
        private ObservableCollection<MergerList> _ListGopNew;
        public ObservableCollection<MergerList> ListGopNew
        {
            get => _ListGopNew;
            set
            {
                _ListGopNew = value;
                OnPropertyChanged(nameof(ListGopNew));
            }
        }

        private MergerList _SelectedGopNew;
        public MergerList SelectedGopNew
        {
            get => _SelectedGopNew;
            set
            {
                _SelectedGopNew = value;
                OnPropertyChanged(nameof(SelectedGopNew));
            }
        }
        // end

        // Loc du lieu
        private ObservableCollection<FieldFilter> _ListClauseFilter;
        public ObservableCollection<FieldFilter> ListClauseFilter
        {
            get => _ListClauseFilter;
            set
            {
                _ListClauseFilter = value;
                OnPropertyChanged(nameof(ListClauseFilter));
            }
        }

        private ObservableCollection<FieldFilter> _ListFieldFilter;
        public ObservableCollection<FieldFilter> ListFieldFilter
        {
            get => _ListFieldFilter;
            set
            {
                _ListFieldFilter = value;
                OnPropertyChanged(nameof(ListFieldFilter));
            }
        }

        private FieldFilter _SelectedFieldFilter;
        public FieldFilter SelectedFieldFilter
        {
            get => _SelectedFieldFilter;
            set
            {
                _SelectedFieldFilter = value;
                OnPropertyChanged(nameof(SelectedFieldFilter));
            }
        }
        // End

        private string _Lai_Mat_Khau;
        public string Lai_Mat_Khau
        {
            get => _Lai_Mat_Khau;
            set
            {
                _Lai_Mat_Khau = value;
                OnPropertyChanged(nameof(Lai_Mat_Khau));
            }
        }

        private string _Ghi_Chu;
        public string Ghi_Chu
        {
            get => _Ghi_Chu;
            set
            {
                _Ghi_Chu = value;
                OnPropertyChanged(nameof(Ghi_Chu));
            }
        }

        private int _CreatedBy;
        public int CreatedBy
        {
            get => _CreatedBy;
            set
            {
                _CreatedBy = value;
                OnPropertyChanged(nameof(CreatedBy));
            }
        }

        private int _ModifiedBy;
        public int ModifiedBy
        {
            get => _ModifiedBy;
            set
            {
                _ModifiedBy = value;
                OnPropertyChanged(nameof(ModifiedBy));
            }
        }

        private string _Id;
        public string Id
        {
            get => _Id;
            set
            {
                _Id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        private string _Id_Role;
        public string Id_Role
        {
            get => _Id_Role;
            set
            {
                _Id_Role = value;
                OnPropertyChanged(nameof(Id_Role));
            }
        }

        private string _Ten_Dn_Decry;
        public string Ten_Dn_Decry
        {
            get => _Ten_Dn_Decry;
            set
            {
                _Ten_Dn_Decry = value;
                OnPropertyChanged(nameof(Ten_Dn_Decry));
            }
        }

        private string _Mat_Khau;
        public string Mat_Khau
        {
            get => _Mat_Khau;
            set
            {
                _Mat_Khau = value;
                OnPropertyChanged(nameof(Mat_Khau));
            }
        }

        private string _Ten_Hien_Thi;
        public string Ten_Hien_Thi
        {
            get => _Ten_Hien_Thi;
            set
            {
                _Ten_Hien_Thi = value;
                OnPropertyChanged(nameof(Ten_Hien_Thi));
            }
        }

        private string _Dien_Thoai;
        public string Dien_Thoai
        {
            get => _Dien_Thoai;
            set
            {
                _Dien_Thoai = value;
                OnPropertyChanged(nameof(Dien_Thoai));
            }
        }

        private string _Email;
        public string Email
        {
            get => _Email;
            set
            {
                _Email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        private string _Dia_Chi;
        public string Dia_Chi
        {
            get => _Dia_Chi;
            set
            {
                _Dia_Chi = value;
                OnPropertyChanged(nameof(Dia_Chi));
            }
        }

        private bool _IsVerified;
        public bool IsVerified
        {
            get => _IsVerified;
            set
            {
                _IsVerified = value;
                OnPropertyChanged(nameof(IsVerified));
            }
        }

        private bool isSelectClick;

        private Visibility _VisibleSetDefault;
        public Visibility VisibleSetDefault
        {
            get => _VisibleSetDefault;
            set
            {
                _VisibleSetDefault = value;
                OnPropertyChanged(nameof(VisibleSetDefault));
            }
        }

        private Visibility _VisibleResetDefault;
        public Visibility VisibleResetDefault
        {
            get => _VisibleResetDefault;
            set
            {
                _VisibleResetDefault = value;
                OnPropertyChanged(nameof(VisibleResetDefault));
            }
        }

        private Visibility _VisibleVerify;
        public Visibility VisibleVerify
        {
            get => _VisibleVerify;
            set
            {
                _VisibleVerify = value;
                OnPropertyChanged(nameof(VisibleVerify));
            }
        }

        private Visibility _VisibleLookUp;
        public Visibility VisibleLookUp
        {
            get => _VisibleLookUp;
            set
            {
                _VisibleLookUp = value;
                OnPropertyChanged(nameof(VisibleLookUp));
            }
        }

        private EditorListWindow _WindowEditorCur;
        public EditorListWindow WindowEditorCur
        {
            get => _WindowEditorCur;
            set
            {
                _WindowEditorCur = value;
            }
        }

        private BrowserListWindow _WindowBrowserCur;
        public BrowserListWindow WindowBrowserCur
        {
            get => _WindowBrowserCur;
            set
            {
                _WindowBrowserCur = value;
            }
        }

        private string _Title_Edit;
        public string Title_Edit
        {
            get => _Title_Edit;
            set
            {
                _Title_Edit = value;
                OnPropertyChanged(nameof(Title_Edit));
            }
        }

        private string _Title_Browser;
        public string Title_Browser
        {
            get => _Title_Browser;
            set
            {
                _Title_Browser = value;
                OnPropertyChanged(nameof(Title_Browser));
            }
        }

        private string _Ma_Gop_Old;
        public string Ma_Gop_Old
        {
            get => _Ma_Gop_Old;
            set
            {
                _Ma_Gop_Old = value;
                OnPropertyChanged(nameof(Ma_Gop_Old));
            }
        }

        private string _Ten_Gop_Old;
        public string Ten_Gop_Old
        {
            get => _Ten_Gop_Old;
            set
            {
                _Ten_Gop_Old = value;
                OnPropertyChanged(nameof(Ten_Gop_Old));
            }
        }

        private string _Gia_Tri_Loc;
        public string Gia_Tri_Loc
        {
            get => _Gia_Tri_Loc;
            set
            {
                _Gia_Tri_Loc = value;
                OnPropertyChanged(nameof(Gia_Tri_Loc));
            }
        }

        private Visibility _VisibleMerger;
        public Visibility VisibleMerger
        {
            get => _VisibleMerger;
            set
            {
                _VisibleMerger = value;
                OnPropertyChanged(nameof(VisibleMerger));
            }
        }

        private string _Mat_Khau_Moi;
        public string Mat_Khau_Moi
        {
            get => _Mat_Khau_Moi;
            set
            {
                _Mat_Khau_Moi = value;
                OnPropertyChanged(nameof(Mat_Khau_Moi));
            }
        }

        private string _Lai_Mat_Khau_Moi;
        public string Lai_Mat_Khau_Moi
        {
            get => _Lai_Mat_Khau_Moi;
            set
            {
                _Lai_Mat_Khau_Moi = value;
                OnPropertyChanged(nameof(Lai_Mat_Khau_Moi));
            }
        }

        private string _Mat_Khau_Cu;
        public string Mat_Khau_Cu
        {
            get => _Mat_Khau_Cu;
            set
            {
                _Mat_Khau_Cu = value;
                OnPropertyChanged(nameof(Mat_Khau_Cu));
            }
        }

        private DoiMatKhauWindow _WindowDoiMatKhau;
        public DoiMatKhauWindow WindowDoiMatKhau
        {
            get => _WindowDoiMatKhau;
            set
            {
                _WindowDoiMatKhau = value;
                OnPropertyChanged(nameof(WindowDoiMatKhau));
            }
        }
        #endregion

        #region -  Public Event  -
        public void dtgMain_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            isSelectClick = true;
            WindowBrowserCur.Close();
        }

        public event SelectedItemHandler SelectedItemEvent;
        #endregion

        #region -  Public Method  -
        private void Viewmodel_CapNhatEmailEvent(object sender, EventArgs e)
        {
            if (sender != null)
            {
                var item = sender as Account;
                SelectedItem = item;
                ListAll.Where(S => S.Id == item.Id).Select(S => {
                    S.Email = item.Email;
                    S.IsVerified = item.IsVerified;
                    return S;
                }).ToList();
                List.Where(S => S.Id == item.Id).Select(S => {
                    S.Email = item.Email;
                    S.IsVerified = item.IsVerified;
                    return S;
                }).ToList();
            }
        }
        #endregion

        #region -  Private Method  -
        private void GetDataToVariable()
        {
            if (SelectedItem != null)
            {
                Id = SelectedItem.Id;
                Id_Role = SelectedItem.Id_Role;
                SelectedRole = RoleModel.Instance.GetItemModel_ById(Id_Role);
                Ten_Hien_Thi = SelectedItem.Ten_Hien_Thi;
                Ten_Dn_Decry = BridetraLibrary.DecryptString(SelectedItem.Ten_Dang_Nhap);
                Mat_Khau = SelectedItem.Mat_Khau;
                Dien_Thoai = SelectedItem.Dien_Thoai;
                Email = string.IsNullOrEmpty(SelectedItem.Id_Admin) ? SelectedItem.Email : "";
                Dia_Chi = SelectedItem.Dia_Chi;
                Ghi_Chu = SelectedItem.Ghi_Chu;
                CreatedBy = SelectedItem.CreatedBy;
                ModifiedBy = SelectedItem.ModifiedBy;
                IsVerified = SelectedItem.IsVerified;
            }
        }

        private void ShowDataComboBox(EditorListWindow f)
        {
            if (SelectedItem != null)
            {
                SelectedRole = RoleModel.Instance.GetItemModel_ById(SelectedItem.Id_Role);
                if (!string.IsNullOrEmpty(SelectedItem.Id_Quan_Ly))
                {
                    SelectedNguoiQuanLy = AccountModel.Instance.GetItemModel_ById(SelectedItem.Id_Quan_Ly);
                }
            }
            ZalneViaLib.ShowDataComboBox(f.grdMainControls, SelectedRole, ListRole, BridetraEnumListName.RoleList, false, false, "");
            ZalneViaLib.ShowDataComboBox(f.grdMainControls, SelectedNguoiQuanLy, ListNguoiQuanLy, BridetraEnumListName.AccountList, true, false, "");
        }

        //Load data for browser grid 
        private void LoadDataBrowser()
        {
            ListAll = new ObservableCollection<Account>();
            BridetraLibrary.CreateLogFile("LoadDataBrowser1");
            Account obj = PublicVariable.PubAccountCurrent;
            obj.Ten_Dn_Decry = BridetraLibrary.DecryptString(obj.Ten_Dang_Nhap);
            ListAll.Add(obj);
            BridetraLibrary.CreateLogFile("LoadDataBrowser2");
            // Danh sách người quản lý
            ListNguoiQuanLyAll = new ObservableCollection<Account>();
            foreach (Account item in new ObservableCollection<Account>(AccountModel.Instance.GetListModel_ByIdAdmin(PublicVariable.PubAccountCurrent.Id)))
            {
                if (PublicVariable.PubUserRoleCurrent == BridetraEnumRole.UserAdministrator)
                {
                    item.Ten_Dn_Decry = BridetraLibrary.DecryptString(item.Ten_Dang_Nhap);
                    ListAll.Add(item);
                }
                ListNguoiQuanLyAll.Add(item);
            }
            BridetraLibrary.CreateLogFile("LoadDataBrowser3");
            // Danh sách rằng buộc màn hình
            ListRole = new ObservableCollection<Role>(RoleModel.Instance.GetListModel());
        }

        private void LoadDataBrowserByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            Thread t = new Thread(delegate ()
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
                WindowBrowserCur.Dispatcher.Invoke(delegate ()
                {
                    List = new ObservableCollection<Account>(ListAll);
                    Layout.LoadStructureDataGridBrowser(WindowBrowserCur, "");
                    BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, 0);
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            })
            { IsBackground = true };
            t.Start();
        }

        private bool CheckValidateData()
        {
            if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.InsertData)
            {
                if (string.IsNullOrEmpty(Ten_Dn_Decry) || string.IsNullOrEmpty(Ten_Dn_Decry))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(Mat_Khau) || string.IsNullOrEmpty(Mat_Khau))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(Ten_Hien_Thi) || string.IsNullOrEmpty(Ten_Hien_Thi))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(Lai_Mat_Khau) || string.IsNullOrEmpty(Lai_Mat_Khau))
                {
                    return false;
                }
            }
            else if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.UpdateData)
            {
                if (string.IsNullOrEmpty(Ten_Dn_Decry) || string.IsNullOrEmpty(Ten_Hien_Thi) || SelectedItem == null)
                {
                    return false;
                }
                IEnumerable<Account> rowsFound = List.Where(x => x.Id == SelectedItem.Id);
                if (rowsFound != null)
                {
                    int count = rowsFound.Count();
                    return true;
                }
                return true;
            }
            return true;
        }

        // Kiểm tra và lưu các thông tin có liên quan đến Offline trước khi chuyển sang Thread xử lý
        private bool CheckSaveDataOffline()
        {
            if (SelectedRole == null)
            {
                MessageBox.Show("Không được bỏ trắng Quyền của tài khoản!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            
            if (!string.IsNullOrEmpty(Email))
            {
                if (!BridetraLibrary.IsValidEmail(Email))
                {
                    MessageBox.Show("Email liên lạc không đúng định dạng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            if (Ten_Dn_Decry.Trim().Contains(" "))
            {
                MessageBox.Show("Tên đăng nhập không được chứa dấu cách!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.InsertData)
            {
                if (!Mat_Khau.Equals(Lai_Mat_Khau))
                {
                    MessageBox.Show("Nhập lại mật khẩu không đúng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            // A new account always gets an Id_Admin (SaveData), so it can never take the Admin role.
            if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.InsertData || !string.IsNullOrEmpty(SelectedItem.Id_Admin))
            {
                if (SelectedRole.Id == 1.ToString())
                {
                    MessageBox.Show("Chỉ có thể thiết lập một tải khoản Admin duy nhất!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            return true;
        }

        private Account SaveData()
        {
            if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.InsertData)
            {
                Id = Guid.NewGuid().ToString();
                Account item = new Account()
                {
                    Id = Id,
                    Id_Role = SelectedRole.Id,
                    Ten_Role = SelectedRole.Ten_Role,
                    Ten_Dang_Nhap = BridetraLibrary.EncryptString(Ten_Dn_Decry.ToLower()),
                    Ten_Hien_Thi = Ten_Hien_Thi,
                    Mat_Khau = BridetraLibrary.EncryptString(Mat_Khau),
                    Dia_Chi = Dia_Chi,
                    Email = Email.ToLower(),
                    Dien_Thoai = Dien_Thoai,
                    Ghi_Chu = Ghi_Chu,
                    IsAccount = false,
                    IsActive = true,
                    IsStaff = true,
                    CreatedBy = PublicVariable.PubIdUserCurrent,
                    ModifiedBy = -1,
                    Id_Admin = PublicVariable.PubAccountCurrent.Id,
                    IsVerified = false,
                    Id_Quan_Ly = SelectedNguoiQuanLy != null ? SelectedNguoiQuanLy.Id : ""
                };
                if (AccountModel.Instance.InsertData(item, -1))
                {
                    if (!AccountCompanyModel.Instance.InsertData(Id, PublicVariable.PubIdCompanyCurrent, 0, 0))
                    {
                        MessageBox.Show("Tạo tài khoản không thành công!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        AccountSanPhamModel.Instance.InsertData(Id, PublicVariable.PubSanPhamCurrent, 1, 0);
                    }
                    item.Ten_Dn_Decry = Ten_Dn_Decry;
                    ListAll.Add(item);
                    return item;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            else if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.UpdateData)
            {
                Account itemCurrent = List.Where(x => x.Id == SelectedItem.Id).SingleOrDefault();
                itemCurrent.Ten_Hien_Thi = Ten_Hien_Thi;
                itemCurrent.Ten_Dang_Nhap = BridetraLibrary.EncryptString(Ten_Dn_Decry.ToLower());
                itemCurrent.Dia_Chi = Dia_Chi;
                if (!AccountModel.Instance.CheckVerified_ById(itemCurrent.Id)) // Khi đã verified rồi thì không được update lại email
                {
                    itemCurrent.Email = Email;
                }
                itemCurrent.Dien_Thoai = Dien_Thoai;
                itemCurrent.Ghi_Chu = Ghi_Chu;
                itemCurrent.ModifiedBy = ModifiedBy;
                itemCurrent.Id_Role = SelectedRole.Id;
                itemCurrent.Ten_Role = SelectedRole.Ten_Role;
                BridetraLibrary.CreateLogFile("toi daySaveData");
                if (ListNguoiQuanLy.Count > 0)
                {
                    itemCurrent.Id_Quan_Ly = SelectedNguoiQuanLy.Id;
                }
                else
                {
                    itemCurrent.Id_Quan_Ly = "";
                }
                BridetraLibrary.CreateLogFile("toi daySaveData2");
                if (AccountModel.Instance.UpdateData(itemCurrent))
                {
                    BridetraLibrary.CreateLogFile("toi daySaveData1");
                    SelectedItem.Ten_Dn_Decry = Ten_Dn_Decry;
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

        private void SaveDataByThread()
        {
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;
            Account itemSave = null;

            Thread t1 = new Thread(delegate ()
            {
                itemSave = SaveData();
                WindowEditorCur.Dispatcher.Invoke(delegate ()
                {
                    if (itemSave != null)
                    {
                        if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.InsertData)
                        {
                            List.Add(itemSave);
                        }
                        WindowEditorCur.Close();
                        int index = string.IsNullOrEmpty(Ten_Dn_Decry) ? 0 : List.IndexOf(List.Where(x => x.Ten_Dang_Nhap == BridetraLibrary.EncryptString(Ten_Dn_Decry.ToLower())).FirstOrDefault());
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, index);
                    }
                    WindowEditorCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;
                });
            })
            { IsBackground = true };
            t1.Start();
        }
        
        // Thực thi câu lệnh lọc dữ liệu
        private List<Account> ExecuteDynamicQueryFilter(string TargetProperty, string Value)
        {
            return ListAll.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x, null) ?? "").ToString().ToLower().Contains(Value.ToLower())).ToList();
        }

        // lọc dữ liệu
        private void FilterData()
        {
            if (ListClauseFilter == null)
            {
                ListClauseFilter = new ObservableCollection<FieldFilter>();
            }
            ListFieldFilter = new ObservableCollection<FieldFilter>();
            // Lưu giữ danh sách những cột được filter trong ds
            // Lưu giữ cột được chọn là mặc định khi mở form
            foreach (DataGridColumn dgc in WindowBrowserCur.dtgMain.Columns)
            {
                Binding b = new Binding();
                if (dgc is DataGridTextColumn)
                {
                    b = (dgc as DataGridTextColumn).Binding as Binding;
                    ListFieldFilter.Add(new FieldFilter(b.Path.Path.ToString(), dgc.Header.ToString(), "", null));
                }
            }

            DataGridCellInfo DataGridCellInfo = WindowBrowserCur.dtgMain.CurrentCell;
            DataGridColumn columnCur = DataGridCellInfo.Column;
            if (columnCur is DataGridTextColumn)
            {
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(columnCur.Header.ToString())).FirstOrDefault() as FieldFilter;
            }
            else
            {
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();
            }

            LocDuLieuWindow f = new LocDuLieuWindow();
            f.Viewmodel = WindowBrowserCur.Viewmodel as QuanLyNguoiDungViewModel;
            f.DataContext = f.Viewmodel;
            f.cbFieldFilter.TableName = BridetraEnumListName.FiledList;
            f.cbFieldFilter.IsAllowEmpty = false;
            f.cbFieldFilter.IsLookUp = false;
            f.cbFieldFilter.ShowDataDefault(SelectedFieldFilter);

            BridetraControlsLib.SetFocusControl(f.grdMainControls, f.txtGia_Tri_Loc.Name);
            f.Owner = WindowBrowserCur;
            f.ShowInTaskbar = false;
            f.ShowDialog();
            if (bHuyLoc)
            {
                return;
            }
            bHuyLoc = true;
            ListClauseFilter.Add(new FieldFilter(SelectedFieldFilter.Ma, "", Gia_Tri_Loc, null));
            this.List = new ObservableCollection<Account>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
        }

        private bool CheckDeleteData()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return false;
            }
            return true;
        }

        private void DeleteDataByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            bool bResultDelete = false;
            Thread t = new Thread(delegate ()
            {
                bResultDelete = AccountModel.Instance.DeleteData(SelectedItem.Id);
                if (bResultDelete)
                {
                    AccountCompanyModel.Instance.DeleteData(SelectedItem.Id);
                    AccountSanPhamModel.Instance.DeleteData(SelectedItem.Id);
                }
                WindowBrowserCur.Dispatcher.Invoke(delegate ()
                {
                    int indexTemp = this.List.IndexOf(SelectedItem);
                    if (bResultDelete)
                    {
                        Account itemRemove = ListAll.Where(x => x.Id == SelectedItem.Id).FirstOrDefault();
                        if (itemRemove != null)
                        {
                            ListAll.Remove(itemRemove);
                        }
                        this.List.Remove(SelectedItem);
                        if (indexTemp > List.Count - 1)
                        {
                            indexTemp = List.Count - 1;
                        }
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, indexTemp);
                    }
                    else
                    {
                        MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            })
            { IsBackground = true };
            t.Start();
        }

        private bool bHuyGopMa = true;
        private bool bHuyLoc = true;
        private bool bHuyDoiMatKhau = true;
        BackgroundWorker Worker = new BackgroundWorker();
        bool bResultCheckDelete;
        bool _bExistsAccount;
        string _sMessageErro = "";
        bool _bPassWordChange;
        bool _bExistsOldAccount;

        private void Worker_CheckDelete_DoWork(object sender, DoWorkEventArgs e)
        {
            bResultCheckDelete = AccountModel.Instance.CheckIsOnlyAdmin();
        }

        private void Worker_CheckDelete_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (bResultCheckDelete == true)
            {
                MessageBox.Show("User này là User quản trị duy nhất, bạn không thể xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                DeleteDataByThread();
            }
            WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
            WindowBrowserCur.grdActionButton.IsEnabled = true;
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            string IdCheck = "";
            if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.UpdateData)
            {
                IdCheck = Id;
            }
            _bExistsAccount = AccountModel.Instance.CheckExist_ByTenDangNhap(BridetraLibrary.EncryptString(Ten_Dn_Decry.ToLower()), IdCheck);
            if (_bExistsAccount)
            {
                _sMessageErro = ("Tên đăng nhập đã tồn tại, vui lòng thử lại!");
                return;
            }
            if (!string.IsNullOrEmpty(Email))
            {
                _bExistsAccount = AccountModel.Instance.CheckExistEmail(Email, IdCheck);
                if (_bExistsAccount)
                {
                    _sMessageErro = ("Email này đã tồn tại, vui lòng thử lại!");
                    return;
                }
            }
        }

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

        private bool CheckPasswordChange()
        {
            if (Mat_Khau_Moi.Equals(Mat_Khau_Cu))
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

        private void PasswordChange()
        {
            DoiMatKhauWindow f = new DoiMatKhauWindow(PublicVariable.PubAccountCurrent);
            f.Owner = WindowBrowserCur;
            f.ShowInTaskbar = false;
            f.ShowDialog();
            if (bHuyDoiMatKhau)
            {
                return;
            }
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

        private void Worker_PasswordChange_DoWork(object sender, DoWorkEventArgs e)
        {
            _bPassWordChange = AccountModel.Instance.PasswordChange(BridetraLibrary.EncryptString(Ten_Dn_Decry.ToLower()), BridetraLibrary.EncryptString(Mat_Khau_Moi));
        }

        private void Worker_PasswordChange_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WindowDoiMatKhau.cmdChapNhan.IsEnabled = true;
            WindowDoiMatKhau.cmdHuyBo.IsEnabled = true;
            if (_bPassWordChange)
            {
                MessageBox.Show("Mật khẩu mới đã được đổi thành công!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show("Đổi mật khẩu không thành công!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        private void Worker_CheckPasswordChange_DoWork(object sender, DoWorkEventArgs e)
        {
            _bExistsOldAccount = AccountModel.Instance.CheckExistsAccount_ByUserPas(BridetraLibrary.EncryptString(Ten_Dn_Decry.ToLower()), BridetraLibrary.EncryptString(Mat_Khau_Cu));
        }

        private void Worker_CheckPasswordChange_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WindowDoiMatKhau.cmdChapNhan.IsEnabled = true;
            WindowDoiMatKhau.cmdHuyBo.IsEnabled = true;
            if (!_bExistsOldAccount)
            {
                MessageBox.Show("Mật khẩu cũ không đúng!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                WindowDoiMatKhau.Close();
                bHuyDoiMatKhau = false;
            }
        }
        #endregion
        public QuanLyNguoiDungViewModel()
        {
            #region -  Load data for form  -
            LoadedWindowCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                WindowBrowserCur = p as BrowserListWindow;

                if (WindowBrowserCur.BrowserListType == BridetraEnumBrowserListType.BrowserDialog)
                {
                    VisibleLookUp = Visibility.Visible;
                }
                else
                {
                    VisibleLookUp = Visibility.Collapsed;
                }

                if (WindowBrowserCur.IsMergerCode)
                {
                    VisibleMerger = Visibility.Visible;
                }
                else
                {
                    VisibleMerger = Visibility.Collapsed;
                }

                VisibleResetDefault = Visibility.Collapsed;
                VisibleSetDefault = Visibility.Collapsed;
                LoadDataBrowserByThread();
                BridetraLibrary.GetResourceLanguage(p, System.Threading.Thread.CurrentThread.CurrentCulture.Name);

                Title_Browser = "Quản lý người sử dụng: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, F8-Xóa, Esc-Thoát";
                WindowBrowserCur.grdWindow_Info.Visibility = Visibility.Collapsed;
                EventLogModel.Instance.InsertData("QuanLyNguoiDungViewCommand");
            });

            AddCommand = new RelayCommand<Object>((p) =>
            {
                if (PublicVariable.PubUserRoleCurrent != BridetraEnumRole.UserAdministrator)
                {
                    return false;
                }
                return true;
            }, (p) =>
            {
                GetDataToVariable();
                EditorListWindow f = new EditorListWindow(BridetraEnumDataAction.InsertData, WindowBrowserCur);
                f.List_Field_InVisible = "Email";
                f.Show();
            });

            EditCommand = new RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                if (SelectedItem == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                GetDataToVariable();
                EditorListWindow f = new EditorListWindow(BridetraEnumDataAction.UpdateData, WindowBrowserCur);
                if (!string.IsNullOrEmpty(SelectedItem.Id_Admin))
                {
                    f.List_Field_InVisible = "Email";
                    if (!string.IsNullOrEmpty(PublicVariable.PubAccountCurrent.Id_Admin))
                    {
                        f.List_Field_InVisible = "Email,Ten_Role";
                    }
                }
                else
                {
                    f.List_Field_Disable = "Ten_Role";
                }
                f.Show();
            });

            DeleteCommand = new RelayCommand<Object>((p) =>
            {
                if (PublicVariable.PubUserRoleCurrent != BridetraEnumRole.UserAdministrator)
                {
                    return false;
                }
                return true;
            }, (p) =>
            {
                if (CheckDeleteData())
                {
                    // Trường hợp user là user một là không cho phép xóa
                    if (short.Parse(SelectedItem.Id_Role) == (int)BridetraEnumRole.UserAdministrator)
                    {
                        WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
                        WindowBrowserCur.grdActionButton.IsEnabled = false;
                        bResultCheckDelete = false;
                        Worker = new BackgroundWorker();
                        Worker.WorkerReportsProgress = true;
                        Worker.WorkerSupportsCancellation = true;
                        Worker.DoWork += new DoWorkEventHandler(Worker_CheckDelete_DoWork);
                        Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_CheckDelete_RunWorkerCompleted);
                        Worker.RunWorkerAsync();
                    }
                    else
                    {
                        DeleteDataByThread();
                    }
                }
            });

            FilterCommand = new RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                FilterData();
            });

            CloseCommand = new RelayCommand<Object>((p) =>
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

            PasswordChangeCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedItem == null)
                {
                    return false;
                }
                return true;
            }, (p) =>
            {
                PasswordChange();
            });

            RoleCommand = new RelayCommand<Window>((p) =>
            {
                if (PublicVariable.PubUserRoleCurrent != BridetraEnumRole.UserAdministrator)
                {
                    return false;
                }
                if (SelectedItem == null || SelectedItem.Id_Role == ((int)BridetraEnumRole.UserAdministrator).ToString())
                {
                    return false;
                }
                return true;
            }, (p) =>
            {
                UserRightsWindow w = new UserRightsWindow(SelectedItem);
                w.Show();
            });
            #endregion

            #region -  Edit Form  -
            LoadedEditWindowCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                BridetraLibrary.CreateLogFile("LoadedEditWindowCommand1");
                BridetraLibrary.GetResourceLanguage(p, System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                BridetraLibrary.CreateLogFile("LoadedEditWindowCommand2");
                WindowEditorCur = p as EditorListWindow;
                BridetraLibrary.CreateLogFile("LoadedEditWindowCommand3");
                if (WindowEditorCur.EnumDataAction == BridetraEnumDataAction.InsertData)
                {
                    Title_Edit = "Thêm người dùng mới";
                    Ten_Dn_Decry = "";
                    Lai_Mat_Khau = "";
                    Mat_Khau = "";
                    Ten_Hien_Thi = "";
                    Dia_Chi = "";
                    Dien_Thoai = "";
                    Email = "";
                }
                else
                {
                    Title_Edit = "Sửa người dùng";
                }
                BridetraLibrary.CreateLogFile("LoadedEditWindowCommand4");
                Layout.LoadStructureGridEditor(WindowEditorCur);
                BridetraLibrary.CreateLogFile("LoadedEditWindowCommand5");
                // Thực hiện các bước:
                // - Bỏ người dùng chỉ định khỏi list: the list takes every account other than the selected one
                ListNguoiQuanLy = new ObservableCollection<Account>();
                if (!string.IsNullOrEmpty(SelectedItem?.Id_Admin))
                {
                    foreach (var item in ListNguoiQuanLyAll)
                    {
                        if (!SelectedItem.Id.Equals(item.Id) || SelectedItem.Id.Equals(item.Id_Quan_Ly))
                        {
                            ListNguoiQuanLy.Add(item);
                        }
                    }
                }
                ShowDataComboBox(WindowEditorCur);
                BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtTen_Dn_Decry");
            });

            SaveCommand = new RelayCommand<Window>((p) =>
            {
                if (CheckValidateData())
                {
                    return true;
                }
                return false;
            }, (p) =>
            {
                // Hàm xử lý sẽ thực hiện theo thứ tự ưu tiên sau: 
                // Bước 1: Kiểm tra và lưu các thông tin có liên quan đến Offline trước khi chuyển sang Thread xử lý
                if (CheckSaveDataOffline())
                {
                    // Bước 2: Lưu dữ liệu, xử lý thông tin Online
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

            CancelCommand = new RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                WindowEditorCur.Close();
            });
            #endregion

            #region -  Loc du lieu  -
            //Huy quá trình lọc
            HuyLocCommand = new RelayCommand<Window>((p) =>
            {
                if (ListClauseFilter.Count == 0)
                {
                    return false;
                }
                return true;
            }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                this.List = new ObservableCollection<Account>(ListAll);
                ListClauseFilter.Clear();
                bHuyLoc = true;
            });

            // Nhấn vào dấu x ở góc trên bên phải của form
            ThoatLocCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                bHuyLoc = true;
            });

            // Chấp nhận bắt đầu lọc
            ChapNhanLocCommand = new RelayCommand<Window>((p) =>
            {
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
                bHuyLoc = false;
            });
            #endregion

            #region -  DoiMatKhau Form  -
            XnDoiMatKhauCommand = new RelayCommand<Window>((p) =>
            {
                if (string.IsNullOrEmpty(Mat_Khau_Cu) || string.IsNullOrEmpty(Mat_Khau_Moi) || string.IsNullOrEmpty(Lai_Mat_Khau_Moi))
                {
                    return false;
                }
                return true;
            }, (p) =>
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

            // Nhấn vào dấu x ở góc trên bên phải của form
            HuyDoiMatKhauCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                (p as DoiMatKhauWindow).Close();
                bHuyDoiMatKhau = true;
            });

            MatKhauCuChangedCommand = new RelayCommand<PasswordBox>((p) =>
            {
                return true;
            }, (p) =>
            {
                Mat_Khau_Cu = p.Password;
            });

            MatKhauMoiChangedCommand = new RelayCommand<PasswordBox>((p) =>
            {
                return true;
            }, (p) =>
            {
                Mat_Khau_Moi = p.Password;
            });

            LaiMatKhauMoiChangedCommand = new RelayCommand<PasswordBox>((p) =>
            {
                return true;
            }, (p) =>
            {
                Lai_Mat_Khau_Moi = p.Password;
            });
            #endregion

            #region -  Verify  -
            VerifyCommand = new RelayCommand<Window>((p) =>
            {
                if (!string.IsNullOrEmpty(PublicVariable.PubAccountCurrent.Id_Admin))
                {
                    return false;
                }
                return SelectedItem != null && SelectedItem.Id.Equals(PublicVariable.PubAccountCurrent.Id);
            }, (p) =>
            {
                if (SelectedItem == null)
                {
                    MessageBox.Show("Bạn chưa chọn tài khoản cần xác thực!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else
                {
                    VerifiedAccountWindow f = new VerifiedAccountWindow(PublicVariable.PubAccountCurrent);
                    f.Viewmodel.CapNhatEmailEvent += Viewmodel_CapNhatEmailEvent;
                    f.Owner = WindowBrowserCur;
                    f.ShowInTaskbar = false;
                    f.ShowDialog();
                }
            });
            #endregion
        }
    }
}
