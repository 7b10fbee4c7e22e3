using Bridetra.ZalneVia.ViewModel;
using System.Windows;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.ZalneVia
{
    /// <summary>
    /// Interaction logic for EdittourWindow.xaml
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

    }
    #endregion
}
