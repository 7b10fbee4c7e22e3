/*
 * Takes a list of ToKhai items from its caller, exposes it as LstToKhai and caps the window height
 * at the maximized primary-screen height.
 */
using Bridetra.DrareTia.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Bridetra.DrareTia.DTO;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for ShowToKhaiWindow.xaml
    /// </summary>
    public partial class ShowToKhaiWindow : Window
    {
        public ShowToKhaiWindow(List<ToKhai> lstToKhai)
        {
            InitializeComponent();
            LstToKhai = lstToKhai;
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }
        /// <summary>
        /// Nothing here assigns this property or a DataContext, so it stays null unless set from
        /// outside.
        /// </summary>
        public ToKhaiViewModel Viewmodel { get; set; }
        public List<ToKhai> LstToKhai { get; set; }
    }
}
