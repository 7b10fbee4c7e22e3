/*
 * Creates a new DoiMatKhauViewModel for each window as its data context and caps the window height
 * at the maximized primary screen height.
 */
using Bridetra.BaseViewModel;
using Bridetra.ZalneVia.ViewModel;
using Bridetra.DrareTia.DTO;
using static Bridetra.Resource.PublicVariable;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.ZalneVia
{
    /// <summary>
    /// Interaction logic for DoiMatKhauWindow.xaml
    /// </summary>
    public partial class DoiMatKhauWindow : Window
    {
        private Account _ItemAccCur;
        public DoiMatKhauViewModel Viewmodel { get; set; }

        public Account ItemAccCur
        {
            get => _ItemAccCur;
            set => _ItemAccCur = value;
        }

        public DoiMatKhauWindow(Account itemAccCur)
        {
            InitializeComponent();

            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
            this.DataContext = Viewmodel = new DoiMatKhauViewModel();
            // The account is stored on the window only after the view model exists. The
            // constructor does not pass it to the view model.
            ItemAccCur = itemAccCur;
        }
    }
}
