/*
 * Hosts a warning dialog that takes its data context from the window that opened it, opens a
 * support link, and on cancel records "show later" choices. The constructor reuses the owner's
 * view model, so this window binds to the same object instead of creating its own. Cancelling
 * walks the nested grids of the layout and, for each ticked checkbox with a known name, writes a
 * flag and a timestamp through BridetraLibrary.SaveValueToXmlFile before closing.
 */
using Bridetra.ZalneVia.ViewModel;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.ZalneVia
{
    /// <summary>
    /// Interaction logic for WarningWindow.xaml
    /// </summary>
    public partial class WarningWindow : Window
    {
        /// <summary>
        /// Stays null, and DataContext stays unset, when the constructor gets neither a
        /// MainCrmWindow nor a BrowserListWindow, including the default null.
        /// </summary>
        public Bridetra.BaseViewModel.BaseViewModel Viewmodel { get; set; }
        public WarningWindow(Object mainWindow = null)
        {
            InitializeComponent();
            // Only these two owner types are recognised; each hands over its own Viewmodel
            // reference, so both windows share one instance.
            if (mainWindow is MainCrmWindow)
            {
                var Ms = (mainWindow as MainCrmWindow).Viewmodel;
                DataContext = Viewmodel = Ms;
            }
            else if (mainWindow is BrowserListWindow)
            {
                DataContext = Viewmodel = (mainWindow as BrowserListWindow).Viewmodel;
            }
        }


        private void cmdLienHe_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute = true makes the operating system open the target with its default
            // handler instead of running it as an executable path.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(PublicVariable.PubConstLinkSupport) { UseShellExecute = true });
        }

        private void cmdHuyBo_Click(object sender, RoutedEventArgs e)
        {
            // Choices are saved only on this path; closing the window any other way records
            // nothing.
            SaveShowLater(grdMainControls);
            Close();
        }
        /// <summary>
        /// Depth-first walk that recurses only into child Grids; checkboxes inside other panel
        /// types are never visited.
        /// </summary>
        private void SaveShowLater(Grid grdMain)
        {
            foreach (var child in grdMain.Children)
            {
                if (child is Grid)
                {
                    SaveShowLater(child as Grid);
                    continue;
                }
                else if (child is Bridetra.Controls.BridetraCheckBox)
                {
                    // IsChecked == true skips both false and the null state of a three-state box.
                    // Each matching name writes an "IsShowLater…" key with "True" and a
                    // "DateShowLater…" key holding the current time in PubStrDateTimeFormatToSave.
                    if ((child as Controls.BridetraCheckBox).Name == "chkAccept" && (child as Controls.BridetraCheckBox).IsChecked == true)
                    {
                        BridetraLibrary.SaveValueToXmlFile("IsShowLaterVerifyAcc", true.ToString());
                        BridetraLibrary.SaveValueToXmlFile("DateShowLaterVerifyAcc", string.Format(PublicVariable.PubStrDateTimeFormatToSave, BridetraLibrary.GetDatetime_UtcLocal()));
                        continue;
                    }
                    if ((child as Controls.BridetraCheckBox).Name == "chkAcceptBasic" && (child as Controls.BridetraCheckBox).IsChecked == true)
                    {
                        BridetraLibrary.SaveValueToXmlFile("IsShowLaterBasic", true.ToString());
                        BridetraLibrary.SaveValueToXmlFile("DateShowLaterBasic", string.Format(PublicVariable.PubStrDateTimeFormatToSave, BridetraLibrary.GetDatetime_UtcLocal()));
                        continue;
                    }
                    if ((child as Controls.BridetraCheckBox).Name == "chkAcceptStarter" && (child as Controls.BridetraCheckBox).IsChecked == true)
                    {
                        BridetraLibrary.SaveValueToXmlFile("IsShowLaterStarter", true.ToString());
                        BridetraLibrary.SaveValueToXmlFile("DateShowLaterStarter", string.Format(PublicVariable.PubStrDateTimeFormatToSave, BridetraLibrary.GetDatetime_UtcLocal()));
                        continue;
                    }
                    if ((child as Controls.BridetraCheckBox).Name == "chkAcceptWarningBasic" && (child as Controls.BridetraCheckBox).IsChecked == true)
                    {
                        BridetraLibrary.SaveValueToXmlFile("IsShowLaterWarningBasic", true.ToString());
                        BridetraLibrary.SaveValueToXmlFile("DateShowLaterWarningBasic", string.Format(PublicVariable.PubStrDateTimeFormatToSave, BridetraLibrary.GetDatetime_UtcLocal()));
                        continue;
                    }
                    if ((child as Controls.BridetraCheckBox).Name == "chkAcceptWarningStarter" && (child as Controls.BridetraCheckBox).IsChecked == true)
                    {
                        BridetraLibrary.SaveValueToXmlFile("IsShowLaterWarningStarter", true.ToString());
                        BridetraLibrary.SaveValueToXmlFile("DateShowLaterWarningStarter", string.Format(PublicVariable.PubStrDateTimeFormatToSave, BridetraLibrary.GetDatetime_UtcLocal()));
                        continue;
                    }
                    // A checkbox whose name matches none of the five is left unsaved.
                    continue;
                }
            }
        }
    }
}
