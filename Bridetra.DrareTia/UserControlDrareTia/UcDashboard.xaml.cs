/*
 * Dashboard control that builds one view model at construction and shares it as both binding
 * context and property.
 */
using Bridetra.DrareTia.ViewModel;
using Bridetra.Lib;
using System.Windows.Controls;

namespace Bridetra.DrareTia.UserControlDrareTia
{
    /// <summary>
    /// Interaction logic for UcDashboard.xaml
    /// </summary>
    public partial class UcDashboard : UserControl
    {
        public UcDashboardViewModel Viewmodel { get; set; }

        public UcDashboard()
        {
            InitializeComponent();

            // Later assignments to Viewmodel leave DataContext unchanged.
            DataContext = Viewmodel = new UcDashboardViewModel();
        }
    }
}
