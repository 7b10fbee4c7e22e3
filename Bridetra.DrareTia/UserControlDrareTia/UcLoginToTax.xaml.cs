using Bridetra.DrareTia.ViewModel;
using System.Windows.Controls;

namespace Bridetra.DrareTia.UserControlDrareTia
{
    /// <summary>
    /// Log-in form of the tax e-invoice portal, run by its own UcLoginToTaxViewModel.
    /// </summary>
    public partial class UcLoginToTax : UserControl
    {
        public UcLoginToTaxViewModel Viewmodel { get; set; }

        public UcLoginToTax()
        {
            InitializeComponent();
            DataContext = Viewmodel = new UcLoginToTaxViewModel();
        }
    }
}
