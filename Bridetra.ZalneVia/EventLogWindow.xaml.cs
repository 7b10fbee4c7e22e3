using Bridetra.BaseViewModel;
using Bridetra.ZalneVia.ViewModel;
using static Bridetra.Resource.PublicVariable;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.ZalneVia
{
    /// <summary>
    /// Interaction logic for EventLogWindow.xaml
    /// </summary>
    public partial class EventLogWindow : Window
    {
        public EventLogViewModel Viewmodel { get; set; }

        /// <summary>
        /// Each opening builds its own view model, so no state carries over from an earlier event
        /// log window.
        /// </summary>
        public EventLogWindow()
        {
            InitializeComponent();

            this.DataContext = Viewmodel = new EventLogViewModel();
            // Caps the height at the maximized primary-screen height, so a long log scrolls within
            // the screen.
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
        }

        /// <summary>The grids' and tabs' selection changes are handled by the view model.</summary>
        private void dtgMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Viewmodel.dtgMain_SelectionChanged(sender, e);
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of the grids inside the tabs bubble up here too; only the tab's own
            // count, and only once Loaded has given the view model this window.
            if (e.OriginalSource is TabControl && Viewmodel.WindowBrowserCur != null) Viewmodel.TabControl_SelectionChanged(sender, e);
        }
    }
}
