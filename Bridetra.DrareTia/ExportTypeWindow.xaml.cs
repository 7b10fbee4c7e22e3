/*
 * Opens an export type window for a set of invoices and a type string. A new ExportTypeViewModel
 * is exposed both through the base-typed Viewmodel property and as the DataContext. The window
 * keeps the caller's list and string in its own properties.
 */
using Bridetra.BaseViewModel;
using System.Collections.ObjectModel;
using System.Windows;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for ExportTypeWindow.xaml
    /// </summary>
    public partial class ExportTypeWindow : Window
    {
        public BaseViewModel.BaseViewModel Viewmodel { set; get; }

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

        public ExportTypeWindow(ObservableCollection<Invoice> _ListData, string _SLoaiHDon)
        {
            InitializeComponent();

            // The single instance is shared by Viewmodel and DataContext, so code that goes
            // through either one reaches the same object that the bindings use.
            ExportTypeViewModel vm = new ExportTypeViewModel();
            Viewmodel = vm;
            this.DataContext = vm;

            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;

            // The view model does not receive these values here.
            ListData = _ListData;
            SLoaiHDon = _SLoaiHDon;
        }
    }
}
