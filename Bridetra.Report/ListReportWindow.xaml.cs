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
            // The view model's handlers: double click opens the report, the signer boxes save on
            // leaving, unchecking a favourite drops it from the favourites group.
            lstReport.MouseDoubleClick += Viewmodel.lstReport_MouseDoubleClick;
            grdMain.GotFocus += Viewmodel.textBox_GotFocus;
            grdMain.LostFocus += Viewmodel.textBox_LostFocus;
            chkIsFavorite.Unchecked += Viewmodel.chkIsFavorite_Unchecked;
            // Caps the window at the usable primary-screen height so it never grows past the
            // taskbar.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            IdGroupReport = idGroupReport;          
        }
    }
}
