using Bridetra.ZalneVia.ViewModel;
using System.Windows;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.ZalneVia
{
    /// <summary>
    /// Interaction logic for EditTourWindow.xaml
    /// </summary>
    #region Window Edit
    public partial class EditTourWindow : Window
    {
        public TourCtViewModel Viewmodel { get; set; }

        // Là biến lấy hành động (Thêm , Sửa, Xóa) từ Browser Window
        private BridetraEnumDataAction _EnumDataAction;

        public BridetraEnumDataAction EnumDataAction
        {
            get { return _EnumDataAction; }
            set { _EnumDataAction = value; }
        }

        // Là biến lấy tour browser (Đối tượng liên kết với Brower)
        private TourWindow _BrowserWindow;

        public TourWindow BrowserWindow
        {
            get { return _BrowserWindow; }
            set { _BrowserWindow = value; }
        }

        // Khởi tạo Window Edit
        public EditTourWindow(BridetraEnumDataAction enumDataAction, TourWindow browserWindow)
        {
            InitializeComponent();

            // Keeps the action and the browser window passed in by the caller, so this window
            // knows which operation it is running and which browser opened it.
            EnumDataAction = enumDataAction;
            BrowserWindow = browserWindow;
            // khởi tạo viewmodel
            DataContext = Viewmodel = new TourCtViewModel();
            // Caps the height to the usable primary screen area, so a tall window cannot extend
            // past the taskbar.
            MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }

        // The detail grid's events are handled by the view model.
        private void dtgDoanhThu_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) => Viewmodel.dtgDoanhThu_PreviewKeyDown(sender, e);
        private void dtgDoanhThu_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e) => Viewmodel.dtgDoanhThu_CellEditEnding(sender, e);
        private void dtgDoanhThu_colTuyenDuong_Loaded(object sender, RoutedEventArgs e) => Viewmodel.dtgDoanhThu_colTuyenDuong_Loaded(sender, e);
        private void dtgDoanhThu_colTuyenDuong_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) => Viewmodel.dtgDoanhThu_colTuyenDuong_SelectionChanged(sender, e);
        private void dtgDoanhThu_colLoaiXe_Loaded(object sender, RoutedEventArgs e) => Viewmodel.dtgDoanhThu_colLoaiXe_Loaded(sender, e);
        private void dtgDoanhThu_colLoaiXe_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) => Viewmodel.dtgDoanhThu_colLoaiXe_SelectionChanged(sender, e);

    }
    #endregion
}
