/*
 * Main window code-behind: after InitializeComponent it caps its height at the primary screen's
 * maximized height and binds itself to a new MainCrmViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Bridetra.Resource;
using Bridetra.ZalneVia.ViewModel;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.UserControlZalneVia;
using Bridetra.Lib;

namespace Bridetra.ZalneVia
{
    public partial class MainCrmWindow : Window
    {
        #region Khai báo thuộc tính.
        public MainCrmViewModel Viewmodel { get; set; }
        #endregion
        public MainCrmWindow()
        {
            this.InitializeComponent();
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
            // The chained assignment stores one instance in both Viewmodel and DataContext, so
            // code using the property and the XAML bindings share the same view model.
            this.DataContext = Viewmodel = new MainCrmViewModel();
        }

        /// <summary>The menu's exit item closes the main window (ClosingWindowCommand does the rest).</summary>
        private void exitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
