/*
 * Opens an editor window that reuses the view model of the BrowserListWindow that opened it, so
 * edits act on the same list state that window shows. The list kind is read from the browser
 * window, and one of four view model types is chosen by it: users, currencies, customers or
 * companies. That view model is stored as the base-typed Viewmodel and set as the DataContext. The
 * requested data action is only stored in EnumDataAction here.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.ViewModel;
using static Bridetra.Resource.PublicVariable;
using System.Windows;
using BrowserListWindow = Bridetra.ZalneVia.BrowserListWindow;
using TienTeViewModel = Bridetra.ZalneVia.ViewModel.TienTeViewModel;
using DoiTuongViewModel = Bridetra.ZalneVia.ViewModel.DoiTuongViewModel;
using QuanLyCongTyViewModel = Bridetra.ZalneVia.ViewModel.QuanLyCongTyViewModel;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for EditorListWindow.xaml
    /// </summary>
    public partial class EditorListWindow : Window
    {
        /// <summary>
        /// Holds whichever list view model the constructor picked, typed as the shared base class.
        /// </summary>
        public BaseViewModel.BaseViewModel Viewmodel { set; get; }

        private BridetraEnumDataAction _EnumDataAction;
        public BridetraEnumDataAction EnumDataAction
        {
            get => _EnumDataAction;
            set => _EnumDataAction = value;
        }

        private BridetraEnumListName _ListNameWindow;
        public BridetraEnumListName ListNameWindow
        {
            get => _ListNameWindow;
            set => _ListNameWindow = value;
        }

        public EditorListWindow(BridetraEnumDataAction enumDataAction, Window browserWindow)
        {
            InitializeComponent();

            EnumDataAction = enumDataAction;
            // browserWindow must be a BrowserListWindow, because the as-cast gives null for any
            // other window and reading ListNameWindow then throws a NullReferenceException.
            ListNameWindow = (browserWindow as BrowserListWindow).ListNameWindow;

            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;

            // For a list name other than these four, neither Viewmodel nor DataContext is assigned
            // by this constructor.
            if (ListNameWindow == BridetraEnumListName.UserList)
            {
                // If the browser's view model is not of the expected type, the as-cast yields
                // null, and both Viewmodel and DataContext end up null.
                var vm = (browserWindow as BrowserListWindow).Viewmodel as QuanLyNguoiDungViewModel;
                Viewmodel = vm;

                this.DataContext = Viewmodel;
            }
            else if (ListNameWindow == BridetraEnumListName.CurrencyListName)
            {
                var vm = (browserWindow as BrowserListWindow).Viewmodel as TienTeViewModel;
                Viewmodel = vm;

                this.DataContext = Viewmodel;
            }
            else if (ListNameWindow == BridetraEnumListName.CustomerList)
            {
                var vm = (browserWindow as BrowserListWindow).Viewmodel as DoiTuongViewModel;
                Viewmodel = vm;

                this.DataContext = Viewmodel;
            }
            else if (ListNameWindow == BridetraEnumListName.CompanyList)
            {
                var vm = (browserWindow as BrowserListWindow).Viewmodel as QuanLyCongTyViewModel;
                Viewmodel = vm;

                this.DataContext = Viewmodel;
            }
        }
    }
}
