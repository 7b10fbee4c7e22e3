/*
 * Builds the window from XAML, then makes one new KhachHangViewModel both Viewmodel and
 * DataContext so bindings resolve against it, and caps height at the primary screen's maximized
 * height.
 */
using System.Windows;
using System.Windows.Controls;
using Bridetra.ZalneVia.ViewModel;

namespace Bridetra.ZalneVia
{
    public partial class KhachHangWindow : System.Windows.Window
    {
        #region Khai báo thuộc tính

        public KhachHangViewModel Viewmodel { get; set; }

        #endregion

        public KhachHangWindow()
        {
            this.InitializeComponent();
            this.DataContext = Viewmodel = new KhachHangViewModel();
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
        }
    }
}
