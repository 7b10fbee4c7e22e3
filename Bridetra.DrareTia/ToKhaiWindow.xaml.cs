/*
 * Code-behind for a window that lists ToKhai rows in three DataGrids, with ToKhaiViewModel as its
 * DataContext. Each grid has a check-all pair of handlers that set IsSelected on all of its rows:
 * chkCheckAll for dtgDsToKhai, chkCheckAll1 for dtgDsToKhaiDvc, and chkCheckAll2 for dtgDsGnt.
 */
using System.Windows;
using Bridetra.DrareTia.ViewModel;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.Controls;
using System.Windows.Controls;
using Bridetra.DrareTia.DTO;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for ToKhaiWindow.xaml
    /// </summary>
    public partial class ToKhaiWindow : Window
    {
        public ToKhaiViewModel Viewmodel { get; set; }
        public bool IsGiayNopTien { get; set; }

        public ToKhaiWindow(bool isGiayNopTien = false)
        {
            InitializeComponent();
            this.IsGiayNopTien = isGiayNopTien;
            // The height is capped at the primary screen's maximized height, so a tall layout
            // cannot grow past the visible work area.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            // This one expression sets both the Viewmodel property and the DataContext, after
            // InitializeComponent so the XAML bindings resolve against the new view model.
            this.DataContext = Viewmodel = new ToKhaiViewModel();
        }

        public void chkCheckAll_Checked (object sender, RoutedEventArgs e)
        {
            // The foreach casts each item to ToKhai, so a row of another type throws
            // InvalidCastException, and a null ItemsSource throws NullReferenceException.
            foreach (ToKhai item in this.dtgDsToKhai.ItemsSource)
            {
                item.IsSelected = true;
            }
        }

        public void chkCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (ToKhai item in this.dtgDsToKhai.ItemsSource)
            {
                item.IsSelected = false;
            }
        }

        public void chkCheckAll1_Checked(object sender, RoutedEventArgs e)
        {
            foreach (ToKhai item in this.dtgDsToKhaiDvc.ItemsSource)
            {
                item.IsSelected = true;
            }
        }

        public void chkCheckAll1_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (ToKhai item in this.dtgDsToKhaiDvc.ItemsSource)
            {
                item.IsSelected = false;
            }
        }

        public void chkCheckAll2_Checked(object sender, RoutedEventArgs e)
        {
            foreach (ToKhai item in this.dtgDsGnt.ItemsSource)
            {
                item.IsSelected = true;
            }
        }

        public void chkCheckAll2_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (ToKhai item in this.dtgDsGnt.ItemsSource)
            {
                item.IsSelected = false;
            }
        }

    }
}
