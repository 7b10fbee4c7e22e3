/*
 * Builds the window from XAML, caps its height at the primary screen's maximized height, and sets
 * one new PartnerViewModel as both Viewmodel and DataContext so bindings and code share it.
 */
using System.Windows;
using System.Windows.Controls;
using Bridetra.Resource;
using Bridetra.ZalneVia.ViewModel;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.UserControlZalneVia;
using Bridetra.Lib;

namespace Bridetra.ZalneVia
{
    public partial class PartnerWindow : Window
    {
        #region khai báo thuộc tính.
        public PartnerViewModel Viewmodel { get; set; }
        #endregion
        public PartnerWindow()
        {
            this.InitializeComponent();
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
            this.DataContext = Viewmodel = new PartnerViewModel();
        }
    }
}
