/*
 * Hosts the error report dialog. It caps the window height at the maximized primary-screen height,
 * makes a new ShowErroViewModel both the DataContext and Viewmodel, and keeps the given
 * ErrorStruct for that view model to read.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.BridetraSolution.ViewModel;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System.Windows;
using System.Windows.Controls;
using Bridetra.BaseViewModel;

namespace Bridetra.BridetraSolution
{
    /// <summary>
    /// Interaction logic for ShowErroWindow.xaml
    /// </summary>
    public partial class ShowErroWindow : Window
    {

        #region -- Variable --

        private DrareTia.DTO.ErrorStruct _ContentErrorStruc;

        #endregion

        public ShowErroViewModel Viewmodel { get; set; }

        public DrareTia.DTO.ErrorStruct ContentErrorStruc { get => _ContentErrorStruc; set => _ContentErrorStruc = value; }

        public ShowErroWindow(ErrorStruct contentErrorStruc)
        {
            InitializeComponent();

            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            DataContext = Viewmodel = new ViewModel.ShowErroViewModel();

            // This is stored after the view model exists. The view model reads it only when its
            // LoadedWindowCommand runs, not in its constructor.
            ContentErrorStruc = contentErrorStruc;
        }
    }
}
