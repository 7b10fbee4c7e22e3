/*
 * Opens an export selection window that stores a string id and caps its height at the maximized
 * primary-screen height. The constructor sets neither Viewmodel nor DataContext.
 */
using System.Windows;
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for ExportSelectWindow.xaml
    /// </summary>
    public partial class ExportSelectWindow : Window
    {
        public BaseViewModel.BaseViewModel Viewmodel { set; get; }

        private string _Id_Loai_Bk;
        public string Id_Loai_Bk
        {
            get => _Id_Loai_Bk;
            set => _Id_Loai_Bk = value;
        }

        /// <summary>
        /// A caller that passes no argument gets the id "0".
        /// </summary>
        public ExportSelectWindow(string id_Loai_Bk = "0")
        {
            InitializeComponent();
            Id_Loai_Bk = id_Loai_Bk;

            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }
    }
}
