/*
 * Opens an account-editing window: its height is capped at the maximized primary-screen height, a
 * new EditAccountViewModel becomes both Viewmodel and DataContext, and the given account is kept
 * in ItemAccCur without being passed to that view model.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for EditAccountWindow.xaml
    /// </summary>
    public partial class EditAccountWindow : Window
    {
        public EditAccountViewModel Viewmodel { get; set; }
        private Account _ItemAccCur;
        public Account ItemAccCur
        {
            get => _ItemAccCur;
            set => _ItemAccCur = value;
        }

        public EditAccountWindow(Account itemAccCur)
        {
            InitializeComponent();

            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            // Bindings in the XAML resolve against this new view model, not against ItemAccCur.
            this.DataContext = Viewmodel = new EditAccountViewModel();

            ItemAccCur = itemAccCur; // Gán giá trị cho phần tử đang chọn
        }

    }
}
