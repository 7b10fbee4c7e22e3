/*
 * Opens an export window for a set of invoices, binding a new ExportPmktViewModel and storing the
 * invoice list, invoice type text and PhanLoai selection the caller passes. The check-all box
 * handlers set IsSelected on every row in the dtgMain grid.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for ExportPmktWindow.xaml
    /// </summary>
    public partial class ExportPmktWindow : Window
    {
        public ExportPmktViewModel Viewmodel { set; get; }

        private ObservableCollection<Invoice> _ListData;
        public ObservableCollection<Invoice> ListData
        {
            get => _ListData;
            set => _ListData = value;
        }

        private string _SLoaiHDon;
        public string SLoaiHDon
        {
            get => _SLoaiHDon;
            set => _SLoaiHDon = value;
        }

        private PhanLoai _SelectType;
        public PhanLoai SelectType
        {
            get => _SelectType;
            set => _SelectType = value;
        }

        /// <summary>
        /// The three arguments are only kept in the window's properties; the new view model does
        /// not receive them here.
        /// </summary>
        public ExportPmktWindow(ObservableCollection<Invoice> _ListData, string _SLoaiHDon, PhanLoai _SelectType)
        {
            InitializeComponent();

            this.DataContext = Viewmodel = new ExportPmktViewModel();

            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;

            ListData = _ListData;
            SLoaiHDon = _SLoaiHDon;
            SelectType = _SelectType;
        }

        /// <summary>
        /// Walks the grid's ItemsSource rather than ListData, so it marks whatever the grid is
        /// bound to; each item is cast to Invoice, so any other item type throws an
        /// InvalidCastException, and a null ItemsSource throws.
        /// </summary>
        public void chkCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Invoice item in dtgMain.ItemsSource)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Mirror of the check-all handler: clears IsSelected on each Invoice in the grid's
        /// ItemsSource.
        /// </summary>
        public void chkCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Invoice item in dtgMain.ItemsSource)
            {
                item.IsSelected = false;
            }
        }
    }
}
