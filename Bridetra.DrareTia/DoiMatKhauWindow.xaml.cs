/*
 * Password-change window that creates its own DoiMatKhauViewModel as data context and keeps the
 * account it was opened for in ItemAccCur.
 */
using System.Windows;
using System.Windows.Controls;
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.Model.Entity_Framework;
using Bridetra.Resource;
using Bridetra.DrareTia.ViewModel;
namespace Bridetra.DrareTia
{
    public partial class DoiMatKhauWindow : Window
    {
        private DTO.Account _ItemAccCur;
        public DTO.Account ItemAccCur
        {
            get { return _ItemAccCur; }
            set { _ItemAccCur = value; }
        }
        public DoiMatKhauViewModel Viewmodel { get; set; }
        public DoiMatKhauWindow(DTO.Account itemAccCur)
        {
            InitializeComponent();
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            this.DataContext = Viewmodel = new DoiMatKhauViewModel();
            // The account is stored on the window only. The view model is created without it, so
            // it does not receive the account here.
            ItemAccCur = itemAccCur;
        }
    }
}
