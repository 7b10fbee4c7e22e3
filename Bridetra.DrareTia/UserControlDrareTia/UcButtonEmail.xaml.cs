using Bridetra.DrareTia.ViewModel;
using System.Windows.Controls;

namespace Bridetra.DrareTia.UserControlDrareTia
{
    /// <summary>
    /// One mail of the invoice inbox (UcEmail). Tag holds the Email; the host sets it before the
    /// control is shown and handles the events of Viewmodel.
    /// </summary>
    public partial class UcButtonEmail : UserControl
    {
        public UcButtonEmailViewModel Viewmodel { get; set; }

        public UcButtonEmail()
        {
            InitializeComponent();
            DataContext = Viewmodel = new UcButtonEmailViewModel();
        }
    }
}
