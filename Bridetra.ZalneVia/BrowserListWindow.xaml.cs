/*
 * Hosts a list of one kind of record and picks its view model from the list name passed in, making
 * that view model the window's data context. The list name, list type and merge flag are kept as
 * public properties for other code to read. EditorListWindow, for one, takes the list name and the
 * view model from this window, so both windows share one view model. Grid double-clicks are passed
 * on to whichever view model was picked.
 */
using Bridetra.BaseViewModel;
using Bridetra.ZalneVia.ViewModel;
using static Bridetra.Resource.PublicVariable;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.ZalneVia
{
    /// <summary>
    /// Interaction logic for BrowserListWindow.xaml
    /// </summary>
    public partial class BrowserListWindow : Window
    {
		private BridetraEnumListName _ListNameWindow;
		private BridetraEnumBrowserListType _BrowserListType;
		private bool _IsMergerCode;

		public BaseViewModel.BaseViewModel Viewmodel { get; set; }

        public BridetraEnumListName ListNameWindow
        {
            get => _ListNameWindow;
            set => _ListNameWindow = value;
        }

        public BridetraEnumBrowserListType BrowserListType
        {
            get => _BrowserListType;
            set => _BrowserListType = value;
        }

        public bool IsMergerCode
        {
            get => _IsMergerCode;
            set => _IsMergerCode = value;
        }

        #region - Contructor -

        /// <summary>
        /// isMergerCode is true when the caller leaves it out. InitializeComponent runs first so
        /// the XAML-defined elements exist before the properties and data context are set.
        /// </summary>
        public BrowserListWindow(BridetraEnumListName listNameWindow, BridetraEnumBrowserListType browserListType, bool isMergerCode = true) : base()
        {
            InitializeComponent();

            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
            IsMergerCode = isMergerCode;
            ListNameWindow = listNameWindow;
            BrowserListType = browserListType;

            // These are separate ifs, but a list name equals at most one case, so exactly one view
            // model is created for each of the twelve names. For any other value Viewmodel stays
            // null, no data context is set, and the null check in the double-click handler ignores
            // clicks.
            if (ListNameWindow == BridetraEnumListName.TienTe)
            {
                this.DataContext = Viewmodel = new TienTeViewModel();
            }
            if (ListNameWindow == BridetraEnumListName.DoiTuong)
            {
                this.DataContext = Viewmodel = new DoiTuongViewModel();
            }
            if (ListNameWindow == BridetraEnumListName.QuanLyNguoiDung)
            {
                this.DataContext = Viewmodel = new QuanLyNguoiDungViewModel();
            }
            if (ListNameWindow == BridetraEnumListName.QuanLyCongTy)
            {
                this.DataContext = Viewmodel = new QuanLyCongTyViewModel();
            }
            if (ListNameWindow == BridetraEnumListName.NguonKhach)
            {
                this.DataContext = Viewmodel = new NguonKhachViewModel();
            }
            if (ListNameWindow == BridetraEnumListName.DoiTac)
            {
                this.DataContext = Viewmodel = new DoiTacViewModel();
            }
            if (ListNameWindow == BridetraEnumListName.ChucVu)
            {
                this.DataContext = Viewmodel = new ChucVuViewModel();
            }
            if (ListNameWindow == BridetraEnumListName.BoPhan)
            {
                this.DataContext = Viewmodel = new BoPhanViewModel();
            }
            if (ListNameWindow == BridetraEnumListName.TuyenDuong)
            {
                this.DataContext = Viewmodel = new TuyenDuongViewModel();
            }
            if (ListNameWindow == BridetraEnumListName.DauXe)
            {
                this.DataContext = Viewmodel = new DauXeViewModel();
            }
            if (ListNameWindow == BridetraEnumListName.NhanVien)
            {
                this.DataContext = Viewmodel = new NhanVienViewModel();
            }
            if (ListNameWindow == BridetraEnumListName.DauViec)
            {
                this.DataContext = Viewmodel = new DauViecViewModel();
            }
        } 

        #endregion

        /// <summary>
        /// Each list view model has its own public dtgMain_MouseDoubleClick (pick in a lookup,
        /// edit otherwise); the grid's double-click is handed to the one this window holds.
        /// </summary>
        private void dtgMain_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The cast to dynamic leaves finding the method until run time, so the view models
            // need no shared interface for it. If the chosen view model had no matching public
            // method, the call would throw a RuntimeBinderException.
            if (Viewmodel != null) ((dynamic)Viewmodel).dtgMain_MouseDoubleClick(sender, e);
        }
    }
}
