/*
 * Code-behind that creates the control's view model and makes it the XAML binding source.
 */
using Bridetra.DrareTia.ViewModel;
using System.Windows.Controls;

namespace Bridetra.DrareTia.UserControlDrareTia
{
    /// <summary>
    /// Interaction logic for UcEmail.xaml
    /// </summary>
    public partial class UcEmail : UserControl
    {
        public UcEmailViewModel Viewmodel { get; set; }

        public UcEmail()
        {
            InitializeComponent();
            // One instance serves as both the DataContext and the public Viewmodel property.
            DataContext = Viewmodel = new UcEmailViewModel();
        }
    }
}
