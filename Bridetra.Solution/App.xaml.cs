using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Bridetra.Login;
using System;
using System.Windows;

namespace Bridetra.Solution
{
    /// <summary>
    /// The start of the program: it opens the log-in. The log-in opens the product choice, and
    /// the chosen product comes back here to open that product's main window.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            LoginWindow loginWindow = new LoginWindow();
            loginWindow.Viewmodel.AccessProductEvent += LoginViewModel_AccessProductEvent;
            loginWindow.Show();
        }

        /// <summary>The sender is the chosen SanPham, already in PublicVariable.PubSanPhamCurrent.</summary>
        private void LoginViewModel_AccessProductEvent(object sender, EventArgs e)
        {
            OpenMainWindowProduct(sender as SanPham);
        }

        /// <summary>
        /// Opens the main window of the chosen product (Ght_SanPham.Id). Each product joins its
        /// main window here once its project is referenced by this one: ZALNEVIA opens
        /// MainCrmWindow (Bridetra.ZalneVia), DRARETIA opens MainWindow (Bridetra.DrareTia). A product without a main window
        /// shows the product choice again.
        /// </summary>
        private void OpenMainWindowProduct(SanPham itemSanPham)
        {
            Window mainWindow = null;
            switch (itemSanPham.Id)
            {
                case "ZALNEVIA":
                    mainWindow = new Bridetra.ZalneVia.MainCrmWindow();
                    break;
                case "DRARETIA":
                    mainWindow = new Bridetra.DrareTia.MainWindow();
                    break;
            }

            if (mainWindow == null)
            {
                MessageBox.Show(string.Format("Sản phẩm {0} chưa sẵn sàng!", itemSanPham.Ten_San_Pham), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                foreach (Window window in Current.Windows)
                {
                    if (window.Name.Equals("selectProducts"))
                    {
                        window.Show();
                    }
                }
                return;
            }
            mainWindow.Show();
        }
    }
}
