/*
 * Window backed by a new CheckOtherViewModel, with its height capped at the maximized
 * primary-screen height. A header checkbox sets or clears IsSelected on every invoice currently
 * bound to the grid.
 */
using System.Windows;

namespace Bridetra.DrareTia
{
    public partial class CheckOtherWindow : Window
    {
        public ViewModel.CheckOtherViewModel Viewmodel { get; set; }
        public CheckOtherWindow()
        {
            InitializeComponent();
            this.DataContext = Viewmodel = new ViewModel.CheckOtherViewModel();
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }

        public void chkCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            // Each grid item is cast to DTO.Invoice, so a grid bound to any other item type would
            // throw here.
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
    }
}
