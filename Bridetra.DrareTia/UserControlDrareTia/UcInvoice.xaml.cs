/*
 * Sets up an invoice grid control with its view model as DataContext; a check-all box's handlers
 * set or clear IsSelected on every Invoice row in dtgMain.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.DrareTia.UserControlDrareTia
{
    /// <summary>
    /// Interaction logic for UcInvoice.xaml
    /// </summary>
    public partial class UcInvoice : UserControl
    {
        public UcInvoiceViewModel Viewmodel { get; set; }

        public UcInvoice()
        {
            InitializeComponent();
            DataContext = Viewmodel = new UcInvoiceViewModel();
        }
        public void chkCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            // Each item is cast to Invoice, so ItemsSource must be set and hold only Invoice
            // objects; a null source or another item type throws.
            foreach (Invoice item in dtgMain.ItemsSource)
            {
                item.IsSelected = true;
            }
        }
        public void chkCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Invoice item in dtgMain.ItemsSource)
            {
                item.IsSelected = false;
            }
        }
    }
}
