/*
 * Sets up an invoice grid control whose view model is the DataContext and also handles the grid's
 * key, double-click and row-copy events; check-all handlers set or clear IsSelected on every
 * Invoice row.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.DrareTia.UserControlDrareTia
{
    /// <summary>
    /// Interaction logic for UcInvoiceThau.xaml
    /// </summary>
    public partial class UcInvoiceThau : UserControl
    {
        public UcInvoiceThauViewModel Viewmodel { get; set; }

        public UcInvoiceThau()
        {
            InitializeComponent();
            DataContext = Viewmodel = new UcInvoiceThauViewModel();
            // These subscriptions must follow the assignment above, since they read Viewmodel's
            // handler methods.
            dtgMain.PreviewKeyDown += Viewmodel.dtgMain_PreviewKeyDown;
            dtgMain.MouseDoubleClick += Viewmodel.dtgMain_MouseDoubleClick;
            dtgMain.CopyingRowClipboardContent += Viewmodel.dtgMain_CopyingRowClipboardContent;
        }
        public void chkCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            // Items are cast to Invoice, so a null ItemsSource or a non-Invoice item throws here.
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
