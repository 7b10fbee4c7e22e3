/*
 * Shows invoices in a grid where a header checkbox selects or clears every row. The constructor
 * binds a new view model and puts the given invoices and JSON strings into new collections, so
 * adding or removing items in the caller's lists does not change them.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for DownloadPdfWindow.xaml
    /// </summary>
    public partial class DownloadPdfWindow : Window
    {
        public DownloadPdfViewModel Viewmodel { get; set; }

        public ObservableCollection<Invoice> ListInvoice { get; set; }

        public List<string> ListJsonInvoice { get; set; }


        public DownloadPdfWindow(List<string> _ListJsonInvoice, List<Invoice> _ListInvoice)
        {
            InitializeComponent();
            // Caps the window at the maximized primary screen height so it never grows taller than
            // the usable screen.
            MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            DataContext = Viewmodel = new DownloadPdfViewModel();
            ListInvoice = new ObservableCollection<Invoice>(_ListInvoice);
            ListJsonInvoice = new List<string>(_ListJsonInvoice);
        }

        public void chkCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            // Each grid item is cast to Invoice, so the grid must be bound to Invoice objects.
            foreach (Invoice item in dtgInvoice.ItemsSource)
            {
                item.IsSelected = true;
            }
        }

        public void chkCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Invoice item in dtgInvoice.ItemsSource)
            {
                item.IsSelected = false;
            }
        }
    }
}
