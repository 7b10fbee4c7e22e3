/*
 * Window for checking sellers on a set of invoices, backed by a fresh CheckNguoiBanViewModel. It
 * keeps its own copy of the caller's invoice list, lets a header checkbox select or clear every
 * row in the grid, and asks the view model whether the window may close.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

namespace Bridetra.DrareTia
{
    public partial class CheckNguoiBanWindow : Window
    {
        public ViewModel.CheckNguoiBanViewModel Viewmodel { get; set; }
        public ObservableCollection<DTO.Invoice> ListInvoice { get; set; }
        public CheckNguoiBanWindow(List<DTO.Invoice> _ListInvoice)
        {
            InitializeComponent();
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            this.DataContext = Viewmodel = new ViewModel.CheckNguoiBanViewModel();
            // The constructor copies the list into a new collection, so adding or removing items
            // here leaves the caller's list unchanged. The Invoice objects are still shared with
            // the caller.
            ListInvoice = new ObservableCollection<DTO.Invoice>(_ListInvoice);
        }

        /// <summary>
        /// Walks whatever the grid is currently bound to. Each item must be a DTO.Invoice, or the
        /// cast in the loop throws.
        /// </summary>
        public void chkCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (DTO.Invoice p in dtgTaxCus.ItemsSource)
            {
                p.IsSelected = true;
            }
        }

        public void chkCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (DTO.Invoice p in dtgTaxCus.ItemsSource)
            {
                p.IsSelected = false;
            }

        }

        private void checkNguoiBanWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled whenever the view model reports that the window cannot close
            // yet.
            e.Cancel = !Viewmodel.CanCloseWindow();
        }
    }
}
