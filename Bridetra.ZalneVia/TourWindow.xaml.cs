/*
 * Code-behind for the tour browser window: the constructor creates one TourViewModel, uses it as
 * both DataContext and Viewmodel, and caps the height at the maximized primary screen height.
 * Double-clicks on the master grid are passed on to that view model.
 */
using Bridetra.ZalneVia.ViewModel;
using System.Windows;

namespace Bridetra.ZalneVia
{
    /// <summary>
    /// Interaction logic for TourWindow.xaml
    /// </summary>
    #region Tour Window Browser
    public partial class TourWindow : Window
    {
        public TourViewModel Viewmodel { get; set; }

        public TourWindow()
        {
            InitializeComponent();

            DataContext = Viewmodel = new TourViewModel();
            MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }

        private void dtgMaster_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Viewmodel.dtgMaster_MouseDoubleClick(sender, e);
        }
    }

    #endregion
}
