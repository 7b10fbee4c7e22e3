/*
 * Builds the window from XAML first, so its bindings exist. Then it makes one new
 * SystemSettingViewModel both Viewmodel and DataContext and caps height at the primary screen's
 * maximized height.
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
    public partial class SystemSettingWindow : System.Windows.Window
    {
        #region Khai báo thuộc tính
        public SystemSettingViewModel Viewmodel { get; set; }
        #endregion
        public SystemSettingWindow()
        {
            this.InitializeComponent();
            this.DataContext = Viewmodel = new SystemSettingViewModel();
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
        }
    }
}
