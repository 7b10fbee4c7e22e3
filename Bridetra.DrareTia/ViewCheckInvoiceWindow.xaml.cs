using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for ViewCheckInvoiceWindow.xaml
    /// </summary>
    public partial class ViewCheckInvoiceWindow : Window
    {
        public Invoice InvoiceCur { get; set; } = null;
        public Bridetra.BaseViewModel.BaseViewModel Viewmodel { get; set; }
        public ViewCheckInvoiceWindow(Invoice _InvoiceCur)
        {
            InitializeComponent();
            var vm = new ViewCheckInvoiceViewModel();
            Viewmodel = vm;
            this.DataContext = vm;
            this.InvoiceCur = _InvoiceCur;
            // Caps height to the primary screen's maximized height so a tall dialog scrolls inside
            // scrollMain instead of running past the taskbar.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            // PreviewKeyDown tunnels from the window first, so Escape closes the dialog even while
            // txtCaptcha or a toggle has focus.
            this.PreviewKeyDown += HandleEsc;
            // Only a click of the user accepts or rejects the buyer's name or address; the value
            // shown on load does not post anything.
            togName.Click += (s, e) => { if (togName.IsChecked == true) vm.togName_Checked(s, e); else vm.togName_Unchecked(s, e); };
            togAddress.Click += (s, e) => { if (togAddress.IsChecked == true) vm.togAddress_Checked(s, e); else vm.togAddress_Unchecked(s, e); };
        }

        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
