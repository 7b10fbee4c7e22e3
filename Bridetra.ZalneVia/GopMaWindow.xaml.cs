/*
 * Code-behind for a window that only loads its XAML and caps its height at the maximized primary
 * screen height; Viewmodel and DataContext are not assigned here.
 */
using System.Windows;

namespace Bridetra.ZalneVia
{
    /// <summary>
    /// Interaction logic for GopMaWindow.xaml
    /// </summary>
    #region Gop Ma Window
    public partial class GopMaWindow : Window
    {
        public BaseViewModel.BaseViewModel Viewmodel { get; set; }

        public GopMaWindow()
        {
            InitializeComponent();
            MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }
    }
    #endregion
}
