/*
 * Builds the window from XAML and caps its height at the primary screen's maximized height.
 * Viewmodel stays null and no DataContext is set here until code outside the constructor assigns
 * them.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;

namespace Bridetra.ZalneVia
{
    public partial class LocDuLieuWindow : System.Windows.Window
    {
        #region Khai báo thuộc tính
        public Bridetra.BaseViewModel.BaseViewModel Viewmodel { get; set; }
        #endregion
        public LocDuLieuWindow()
        {
            this.InitializeComponent();
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
        }
    }
}
