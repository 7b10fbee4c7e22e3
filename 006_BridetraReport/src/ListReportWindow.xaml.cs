using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Bridetra.Report.ViewModel;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Bridetra.Report
{
    /// <summary>
    /// Interaction logic for ListReportWindow.xaml
    /// </summary>
    public partial class ListReportWindow : Window
    {   
        /// <summary>
        /// Report group shown by this list window.
        /// </summary>
        private int idGroupReport;

        public ListReportViewModel Viewmodel { get; set; }
        public int IdGroupReport {
            get { return idGroupReport; }
            set { idGroupReport = value; }
        }

        public ListReportWindow(int idGroupReport)
        {
            InitializeComponent();
            // The view model is created before IdGroupReport is set, so it cannot read the group
            // during construction.
            this.DataContext = Viewmodel = new ListReportViewModel();
            // Caps the window at the usable primary-screen height so it never grows past the
            // taskbar.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            IdGroupReport = idGroupReport;          
        }
    }
}
