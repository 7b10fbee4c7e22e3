/*
 * Shows the product-selection window with its own new SelectProductsViewModel. It also keeps a
 * flag, passed at construction, that callers can read or change through bShowSelect.
 */
using Bridetra.BaseViewModel;
using Bridetra.Login.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.Login
{
    /// <summary>
    /// Interaction logic for SelectProductsWindow.xaml
    /// </summary>
    public partial class SelectProductsWindow : Window
    {
        private bool _bShowSelect = false;

        public BaseViewModel.BaseViewModel Viewmodel { get; set; }

        public SelectProductsWindow(bool _bShowSelect = false)
        {
            InitializeComponent();
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
            this.DataContext = this.Viewmodel = new SelectProductsViewModel();

            // The parameter hides the field of the same name, so the value goes through the
            // property. It is false when the caller omits it.
            this.bShowSelect = _bShowSelect;
        }

        public bool bShowSelect
        {
            get { return _bShowSelect; }
            set { _bShowSelect = value; }
        }
    }
}
