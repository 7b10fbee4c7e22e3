/*
 * Takes an invoice collection from its caller, keeps it in ListLocal and binds a new
 * HoaDonLienQuanViewModel as the DataContext, with the window height capped at the maximized
 * primary-screen height.
 */
using System.Collections.ObjectModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;
using Bridetra.BaseViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for HoaDonLienQuanWindow.xaml
    /// </summary>
    public partial class HoaDonLienQuanWindow : Window
    {
        private ObservableCollection<DTO.Invoice> _ListLocal;
        public ObservableCollection<Invoice> ListLocal { get => _ListLocal; set => _ListLocal = value; }
        public HoaDonLienQuanWindow(ObservableCollection<Invoice> _ListLocal)
        {
            InitializeComponent();
            // ObservableCollection is a reference type, so ListLocal is the caller's own
            // collection; additions or removals made through either reference are seen by both.
            ListLocal = _ListLocal;
            HoaDonLienQuanViewModel _Viewmodel = new HoaDonLienQuanViewModel();
            Bridetra.BaseViewModel.BaseViewModel _viewmodel = _Viewmodel;
            Viewmodel = _Viewmodel;
            this.DataContext = _viewmodel;
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }
        /// <summary>
        /// Holds the same instance as DataContext, typed as the shared base class.
        /// </summary>
        public Bridetra.BaseViewModel.BaseViewModel Viewmodel { get; set; }
    }
}
