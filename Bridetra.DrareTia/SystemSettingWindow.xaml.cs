/*
 * Settings window bound to a new SystemSettingViewModel.
 */
using Bridetra.DrareTia.ViewModel;
using System.Windows;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// System Setting
    /// </summary>
    public partial class SystemSettingWindow : Window
    {
        public SystemSettingViewModel Viewmodel { get; set; }

        public SystemSettingWindow()
        {
            InitializeComponent();

            DataContext = Viewmodel = new SystemSettingViewModel();

            // Set after the data context; the window's height never exceeds the maximized primary
            // screen height.
            MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
        }
    }
}
