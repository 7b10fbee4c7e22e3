/*
 * Opens the event log window: a new EventLogViewModel becomes both Viewmodel and DataContext, and
 * the window height is capped at the maximized primary-screen height.
 */
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.DrareTia.ViewModel;
using System.Windows;
using System.Windows.Controls;


namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for EventLogWindow.xaml
    /// </summary>
    public partial class EventLogWindow : Window
    {
        public EventLogViewModel Viewmodel { get; set; }

        public EventLogWindow()
        {
            InitializeComponent();

            this.DataContext = Viewmodel = new EventLogViewModel();

            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }
    }
}
