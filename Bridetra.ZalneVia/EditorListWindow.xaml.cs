/*
 * Opens from a BrowserListWindow and reuses that window's view model instead of creating one, so
 * this window and the list behind it work on the same object and state. The list name is read from
 * the browser window and decides which concrete view model type the shared one is cast to. The
 * data action passed in is kept in EnumDataAction, and the two field-list strings are public
 * settable properties.
 */
using Bridetra.BaseViewModel;
using static Bridetra.Resource.PublicVariable;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.ZalneVia
{
    /// <summary>
    /// Interaction logic for EditorListWindow.xaml
    /// </summary>
    public partial class EditorListWindow : Window
    {
		/// <summary>
		/// Both field lists start as empty strings rather than null, so they can be read before
		/// anything sets them.
		/// </summary>
		private string _List_Field_InVisible = "";
		private string _List_Field_Disable = "";
		private BridetraEnumDataAction _EnumDataAction;
		private BridetraEnumListName _ListNameWindow;

		public BaseViewModel.BaseViewModel Viewmodel { get; set; }
        
        public string List_Field_InVisible
        {
            get => _List_Field_InVisible;
            set => _List_Field_InVisible = value;
        }

        public string List_Field_Disable
        {
            get => _List_Field_Disable;
            set => _List_Field_Disable = value;
        }

        public BridetraEnumDataAction EnumDataAction
        {
            get => _EnumDataAction;
            set => _EnumDataAction = value;
        }

        public BridetraEnumListName ListNameWindow
        {
            get => _ListNameWindow;
            set => _ListNameWindow = value;
        }

        #region - Contructor -
        /// <summary>
        /// browserWindow must be a BrowserListWindow. For any other Window the as cast gives null,
        /// and reading ListNameWindow from it throws a NullReferenceException.
        /// </summary>
        public EditorListWindow(BridetraEnumDataAction enumDataAction, Window browserWindow)
        {
            InitializeComponent();
            EnumDataAction = enumDataAction;
            ListNameWindow = (browserWindow as BrowserListWindow).ListNameWindow;
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;

            // Every branch hands on the same object the browser window holds, cast to the type
            // BrowserListWindow creates for that list name. For example, a QuanLyNguoiDung list
            // yields its QuanLyNguoiDungViewModel here. If the cast did not match, as would give
            // null and the window would have no data context. Both constructors cover the same
            // twelve names.
            if (ListNameWindow == BridetraEnumListName.QuanLyNguoiDung)
            {
                this.DataContext = Viewmodel = (browserWindow as BrowserListWindow).Viewmodel as ViewModel.QuanLyNguoiDungViewModel;
            }
            if (ListNameWindow == BridetraEnumListName.TienTe)
            {
                this.DataContext = Viewmodel = (browserWindow as BrowserListWindow).Viewmodel as ViewModel.TienTeViewModel;
            }
            if (ListNameWindow == BridetraEnumListName.DoiTuong)
            {
                this.DataContext = Viewmodel = (browserWindow as BrowserListWindow).Viewmodel as ViewModel.DoiTuongViewModel;
            }
            if (ListNameWindow == BridetraEnumListName.QuanLyCongTy)
            {
                this.DataContext = Viewmodel = (browserWindow as BrowserListWindow).Viewmodel as ViewModel.QuanLyCongTyViewModel;
            }
            if (ListNameWindow == BridetraEnumListName.NguonKhach)
            {
                this.DataContext = Viewmodel = (browserWindow as BrowserListWindow).Viewmodel as ViewModel.NguonKhachViewModel;
            }
            if (ListNameWindow == BridetraEnumListName.DoiTac)
            {
                this.DataContext = Viewmodel = (browserWindow as BrowserListWindow).Viewmodel as ViewModel.DoiTacViewModel;
            }
            if (ListNameWindow == BridetraEnumListName.ChucVu)
            {
                this.DataContext = Viewmodel = (browserWindow as BrowserListWindow).Viewmodel as ViewModel.ChucVuViewModel;
            }
            if (ListNameWindow == BridetraEnumListName.BoPhan)
            {
                this.DataContext = Viewmodel = (browserWindow as BrowserListWindow).Viewmodel as ViewModel.BoPhanViewModel;
            }
            if (ListNameWindow == BridetraEnumListName.NhanVien)
            {
                this.DataContext = Viewmodel = (browserWindow as BrowserListWindow).Viewmodel as ViewModel.NhanVienViewModel;
            }
            if (ListNameWindow == BridetraEnumListName.DauXe)
            {
                this.DataContext = Viewmodel = (browserWindow as BrowserListWindow).Viewmodel as ViewModel.DauXeViewModel;
            }
            if (ListNameWindow == BridetraEnumListName.TuyenDuong)
            {
                this.DataContext = Viewmodel = (browserWindow as BrowserListWindow).Viewmodel as ViewModel.TuyenDuongViewModel;
            }
            if (ListNameWindow == BridetraEnumListName.DauViec)
            {
                this.DataContext = Viewmodel = (browserWindow as BrowserListWindow).Viewmodel as ViewModel.DauViecViewModel;
            }
        } 
        #endregion
    }
}
