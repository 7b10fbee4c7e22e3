/*
 * Shared static helpers for the desktop windows, spread over several partial declarations of one
 * class. One helper searches the application's open windows for a list window that matches a given
 * one, and if it finds one it brings that window to the front instead of letting a second copy
 * open. Another walks a Grid tree and pushes a selected value into the filtered combo boxes bound
 * to a given list name. Most of the code builds modal warning dialogs in code: each creates a
 * WarningWindow, stacks auto-height rows holding a red headline, a wrapped explanation, a
 * hyperlink and sometimes a checkbox, then blocks in ShowDialog. Several of these first read a
 * saved skip flag and date, and return false without showing anything while that skip is still in
 * force. The last group decides whether a menu item is blocked by the current plan, by an expired
 * licence or by the user's rights.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

using Bridetra.Lib;
using Bridetra.Controls;
using Bridetra.Resource;
using Bridetra.BridetraSolution;
using System.Globalization;
using Bridetra.DrareTia.Model;

namespace Bridetra.ZalneVia
{
    #region BridetraLibrary
    public static partial class ZalneViaLib
    {
        //Nếu danh sách tồn tại trên các window mở thì kích hoạt danh sách đó lên không mở mới
        public static bool CheckShowSingleListWindow(object f)
        {
            // bMode starts false and becomes true only when a matching window is found, so the
            // return value tells the caller whether an existing window was reused.
            bool bMode = false;
            // Application.Current.Windows holds the windows of this application that are open now,
            // and the loop stops at the first match.
            foreach (object i in Application.Current.Windows)
            {
                // Both conditions must hold: the open window's string form has to contain the
                // namespace of f's type, and f itself must be a BrowserListWindow; for any other
                // kind of f nothing matches and the method returns false.
                if (i.ToString().Contains(f.GetType().Namespace) && (f is BrowserListWindow))//check trùng namespace
                {
                    var frmListWindow = i as Window;

                    // A window counts as the same list only when its Name equals f's Name and its
                    // ListNameWindow equals f's, so two list windows that share a Name but show
                    // different lists can both stay open.
                    if (frmListWindow.Name.Equals((f as Window).Name) && (f as BrowserListWindow).ListNameWindow == (frmListWindow as BrowserListWindow).ListNameWindow)
                    {
                        //đã mở
                        bMode = true;
                        // Reassigning f changes only the local parameter, so the calls below act
                        // on the window that is already open, not on the one passed in; the
                        // caller's reference still points at its own object.
                        f = frmListWindow;
                        (f as Window).Show();

                        (f as Window).Activate();// đưa window lên trên

                        // Activate alone leaves a minimized window minimized, so the window is
                        // restored to Normal after it is shown and activated.
                        if ((f as Window).WindowState == WindowState.Minimized)
                        {
                            (f as Window).WindowState = WindowState.Normal;
                        }
                        break;
                    }
                }
            }
            return bMode;
        }
    }
    #endregion BridetraLibrary

    #region ShowData
    public static partial class ZalneViaLib
    {
        /// <summary>
        /// Fills combo boxes found inside grid by recursion: each child whose exact type is Grid is
        /// searched in turn, so controls nested in other panels, such as a StackPanel or a Border,
        /// are not reached. A BridetraFilteredComboBox is filled only when its TableName equals
        /// TableName; objName then narrows the match to one named control, while an empty objName
        /// fills every box bound to that list.
        /// </summary>
        public static void ShowDataComboBox(Grid grid, object SelectedItem, object ListItem, PublicVariable.BridetraEnumListName TableName, bool isAllowEmpty = true, bool isLookUp = true, string objName = "")
        {
            foreach (var c in grid.Children)
            {
                // GetType() == typeof(Grid) is an exact check, so a panel derived from Grid is not
                // searched.
                if (c.GetType() == typeof(Grid))
                {
                    ShowDataComboBox((Grid)c, SelectedItem, ListItem, TableName, isAllowEmpty, isLookUp, objName);
                }
                else if (c.GetType() == typeof(UserControlZalneVia.BridetraFilteredComboBox))
                {
                    // The exact type is compared here too, so a control derived from
                    // BridetraFilteredComboBox is skipped.
                    var cbox = (UserControlZalneVia.BridetraFilteredComboBox)c;

                    // Example: with two boxes bound to the requested list and objName empty, both
                    // receive SelectedItem; with objName equal to one box's Name, only that box
                    // does.
                    if (TableName == cbox.TableName)
                    {
                        if (string.IsNullOrEmpty(objName)) //check với cbox nào của c cũng đổ dữ liệu
                        {
                            ShowDataComboBox(cbox, SelectedItem, ListItem, TableName, isAllowEmpty, isLookUp);
                        }
                        else if(cbox.Name.Equals(objName)) //check với cùng tên thì đổ dữ liệu
                        {
                            if (cbox.Name.ToLower().Trim().Equals(objName.ToLower().Trim()))
                            {
                                ShowDataComboBox(cbox, SelectedItem, ListItem, TableName, isAllowEmpty, isLookUp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the two flags to one combo box and then loads SelectedItem through
        /// ShowDataDefault; both flags are assigned first, so they are already set when that call
        /// runs.
        /// </summary>
        public static void ShowDataComboBox(UserControlZalneVia.BridetraFilteredComboBox comboBox, object SelectedItem, object ListItem, PublicVariable.BridetraEnumListName TableName, bool isAllowEmpty, bool isLookUp)
        {
            comboBox.IsAllowEmpty = isAllowEmpty;
            comboBox.IsLookUp = isLookUp;
            comboBox.ShowDataDefault(SelectedItem);
        }
    }
    #endregion ShowData

    #region Warning
    public static partial class ZalneViaLib
    {
        //Xác thực email để tiếp tục sử dụng chức năng
        static void HyperLink_RequestNavigate_XacThucEmail(object sender, RequestNavigateEventArgs e)
        {
            // Any open window whose Name is "warningWindow" is closed before the verification
            // dialog is created.
            foreach (object i in Application.Current.Windows)
            {
                if ((i as Window).Name.ToString().Equals("warningWindow"))
                {
                    (i as Window).Close();
                }
            }

            // This handler never reads e.Uri, so clicking the link opens the verification window
            // for PubAccountCurrent instead of navigating, and ShowDialog blocks until that window
            // closes.
            VerifiedAccountWindow frm = new VerifiedAccountWindow(PublicVariable.PubAccountCurrent);
            frm.ShowDialog();
        }

        static void HyperLink_RequestNavigate_GiaHan(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute = true hands the URI string to the operating system shell, which
            // opens it with its default handler, such as a browser; without shell execution,
            // Process.Start would try to run the URI as an executable file.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
        }

        /// <summary>
        /// Shows a modal prompt asking the user to verify the account's email. Its layout is the
        /// template the other dialogs follow: a Grid whose rows are added one at a time with Auto
        /// height, each child placed with Grid.SetRow at the index of the row just added (0
        /// headline, 1 body, 2 link, 3 checkbox), and the finished Grid put into the window's
        /// grdMainControls.
        /// </summary>
        public static void ThongBaoXacMinhTaiKhoan(object windowMain)
        {
            var frm = new WarningWindow(windowMain)
            {
                Title = "Xác thực Email cho tài khoản"
            };

            Grid grid = new Grid();
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;

            RowDefinition rowDef = new RowDefinition();
            // GridLength(0, Auto) ignores the number, so each row sizes to its content and the
            // dialog grows with the wrapped text.
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textBlock = new TextBlock();
            textBlock.Text = string.Format("Cần xác thực Email cho tài khoản đang sử dụng!");
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.Foreground = new SolidColorBrush(Colors.Red);
            textBlock.Margin = new Thickness(0, 5, 0, 5);
            // The index given to SetRow must match a RowDefinition already added; a child set to a
            // row beyond the count is placed in the last row instead.
            System.Windows.Controls.Grid.SetRow(textBlock, 0);
            grid.Children.Add(textBlock);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock txtLimit = new TextBlock();
            // The body uses \n line breaks inside one string, and TextWrapping.Wrap below still
            // wraps each line to the dialog width.
            txtLimit.Text = "Việc xác thực Email cho tài khoản sẽ giúp: " +
                            "\n- Tạo nhiều công ty " +
                            "\n- Lấy lại mật khẩu khi quên hoặc bị mất " +
                            "\n- Nhận các thông báo ưu đãi từ BRIDETRA " +
                            "\nĐể thực hiện nhấp chọn vào mục <Xác thực Email> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!";

            txtLimit.TextWrapping = System.Windows.TextWrapping.Wrap;

            System.Windows.Controls.Grid.SetRow(txtLimit, 1);
            grid.Children.Add(txtLimit);

            rowDef = new RowDefinition();
           rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);


            // The hyperlink sits inside a TextBlock because a Hyperlink is an inline element and
            // needs a text container.
            TextBlock txtBScrollViewer = new TextBlock();
            txtBScrollViewer.Margin = new Thickness(0, 10, 0, 10);

            // A Hyperlink raises RequestNavigate only when NavigateUri is set, so the upgrade link
            // is assigned here even though the handler attached below opens the verification
            // window.
            Hyperlink hlink = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            hlink.Inlines.Add("Xác thực Email");
            hlink.RequestNavigate += new RequestNavigateEventHandler(HyperLink_RequestNavigate_XacThucEmail);

            txtBScrollViewer.Inlines.Add(hlink);
            System.Windows.Controls.Grid.SetRow(txtBScrollViewer, 2);
            grid.Children.Add(txtBScrollViewer);


            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            // The checkbox starts unchecked in row 3, and its Name "chkAccept" differs from the
            // checkbox names used by the other prompts.
            BridetraCheckBox chkAccept = new BridetraCheckBox();
            chkAccept.Margin = new Thickness(0, 10, 0, 10);
            chkAccept.IsChecked = false;
            chkAccept.Content = "Tôi sẽ thực hiện việc này sau!";
            chkAccept.Name = "chkAccept";
            System.Windows.Controls.Grid.SetRow(chkAccept, 3);
            grid.Children.Add(chkAccept);

            frm.grdMainControls.Children.Add(grid);


            // ShowInTaskbar is turned off before ShowDialog, which blocks the caller until the
            // dialog is closed.
            frm.ShowInTaskbar = false;
            frm.ShowDialog();
        }

        /// <summary>
        /// Plan-limit prompt with three rows (headline, body, link) and no checkbox; it has no skip
        /// check, so it appears on every call. CheckDisabledFunction shows it when a menu item is
        /// outside the current plan or closed by expiry.
        /// </summary>
        public static void ThongBaoPhienBanGioiHan(object windowMain)
        {
            var frm = new WarningWindow(windowMain)
            {
                Title = "Nâng cấp gói dịch vụ"
            };

            Grid grid = new Grid();
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;

            RowDefinition rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textBlock = new TextBlock();
            textBlock.Text = string.Format("Dữ liệu sẽ bị xóa sau 30 ngày hết hạn!");
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.Foreground = new SolidColorBrush(Colors.Red);
            textBlock.Margin = new Thickness(0, 5, 0, 5);
            System.Windows.Controls.Grid.SetRow(textBlock, 0);
            grid.Children.Add(textBlock);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock txtLimit = new TextBlock();
            txtLimit.Text = "Để có thể sử dụng các tính năng này, vui lòng nâng cấp lên gói dịch vụ cao hơn bằng cách nhấp chọn vào mục <Nâng cấp ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!";
            txtLimit.TextWrapping = System.Windows.TextWrapping.Wrap;

            System.Windows.Controls.Grid.SetRow(txtLimit, 1);
            grid.Children.Add(txtLimit);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);


            TextBlock txtBScrollViewer = new TextBlock();
            txtBScrollViewer.Margin = new Thickness(0, 10, 0, 10);

            Hyperlink hlink = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            hlink.Inlines.Add("Nâng cấp ngay");
            // Clicking the link opens PubConstLinkUpgrade through the shell via
            // HyperLink_RequestNavigate_GiaHan.
            hlink.RequestNavigate += new RequestNavigateEventHandler(HyperLink_RequestNavigate_GiaHan);

            txtBScrollViewer.Inlines.Add(hlink);
            System.Windows.Controls.Grid.SetRow(txtBScrollViewer, 2);
            grid.Children.Add(txtBScrollViewer);

            frm.grdMainControls.Children.Add(grid);


            frm.ShowInTaskbar = false;
            frm.ShowDialog();
        }

        /// <summary>
        /// Same three-row layout as ThongBaoPhienBanGioiHan, with text about the Starter plan's
        /// limit of three invoices per download; it has no skip check and is shown on every call.
        /// </summary>
        public static void ThongBaoGoiStarter(object windowMain)
        {
            var frm = new WarningWindow(windowMain)
            {
                Title = "Nâng cấp gói dịch vụ"
            };

            Grid grid = new Grid();
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;

            RowDefinition rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textBlock = new TextBlock();
            textBlock.Text = string.Format("Chỉ có thể tải một lần tối đa 3 hóa đơn!");
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.Foreground = new SolidColorBrush(Colors.Red);
            textBlock.Margin = new Thickness(0, 5, 0, 5);
            System.Windows.Controls.Grid.SetRow(textBlock, 0);
            grid.Children.Add(textBlock);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textLimit = new TextBlock();
            textLimit.Text = "Gói dịch vụ Starter mà bạn đang sử dụng chỉ có thể tải tối đa một lần 3 hóa đơn, để tải không giới hạn vui lòng nâng cấp lên gói dịch vụ cao hơn bằng cách nhấp chọn vào mục <Nâng cấp ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!";
            textLimit.TextWrapping = System.Windows.TextWrapping.Wrap;

            System.Windows.Controls.Grid.SetRow(textLimit, 1);
            grid.Children.Add(textLimit);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textBlockScrollViewer = new TextBlock();
            textBlockScrollViewer.Margin = new Thickness(0, 10, 0, 10);

            Hyperlink hlink = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            hlink.Inlines.Add("Nâng cấp ngay");
            hlink.RequestNavigate += new RequestNavigateEventHandler(HyperLink_RequestNavigate_GiaHan);

            textBlockScrollViewer.Inlines.Add(hlink);
            System.Windows.Controls.Grid.SetRow(textBlockScrollViewer, 2);
            grid.Children.Add(textBlockScrollViewer);

            frm.grdMainControls.Children.Add(grid);


            frm.ShowInTaskbar = false;
            frm.ShowDialog();
        }

        /// <summary>
        /// Returns false when the saved skip preference suppresses the prompt, and true after the
        /// dialog has been shown and closed. Passing bSkip = true bypasses the saved preference, so
        /// the dialog is always shown.
        /// </summary>
        public static bool ThongBaoHetDungLuong(object windowMain, bool bSkip = false)
        {
            #region bỏ qua thông báo trong vòng 4 tháng
            if (!bSkip)
            {
                // The flag and date are read from the settings file under keys specific to this
                // dialog. A missing flag counts as "False", and only the exact, case-sensitive
                // string "True" enables skipping.
                string sSkipNotification = BridetraLibrary.ReadValueFromXmlFile("IsShowLaterBasic");

                if (string.IsNullOrEmpty(sSkipNotification))
                {
                    sSkipNotification = "False";
                }

                string sDateSkip = BridetraLibrary.ReadValueFromXmlFile("DateShowLaterBasic");

                // With no stored date, the fallback of now minus four months makes the skip window
                // end around the current time rather than in the future.
                DateTime dDateSkip = BridetraLibrary.GetDatetime_UtcLocal().AddMonths(-4);

                if (!string.IsNullOrEmpty(sDateSkip))
                {
                    // A stored date must be exactly in the form yyyy-MM-dd HH:mm:ss or ParseExact
                    // throws; nothing in this method catches that exception, so it reaches the
                    // caller.
                    dDateSkip = DateTime.ParseExact(sDateSkip, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
                }

                // Skipping happens only while the flag is "True" and the stored date plus four
                // months has not yet passed. Example: a date saved two months ago keeps the window
                // open for two more months, so the method returns false; a date saved five months
                // ago expired a month ago, so the dialog shows.
                if (sSkipNotification.Equals("True") && dDateSkip.AddMonths(4) >= BridetraLibrary.GetDatetime_UtcLocal())
                {
                    return false;
                }
            }
            #endregion bỏ qua thông báo trong vòng 4 tháng

            var frm = new WarningWindow(windowMain)
            {
                Title = "Mua thêm hóa đơn"
            };

            Grid grid = new Grid();
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;

            RowDefinition rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textBlock = new TextBlock();
            textBlock.Text = string.Format("Tài khoản của bạn đã sử dụng hết số hóa đơn cho phép!");
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.Foreground = new SolidColorBrush(Colors.Red);
            textBlock.Margin = new Thickness(0, 5, 0, 5);
            System.Windows.Controls.Grid.SetRow(textBlock, 0);
            grid.Children.Add(textBlock);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textLimit = new TextBlock();
            textLimit.Text = "Ở thời điểm hiện tại bạn sẽ không còn nhận thêm được Email và hóa đơn GTGT. Để mua thêm hóa đơn vui lòng nhấp chọn vào mục <Mua thêm ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!";
            textLimit.TextWrapping = System.Windows.TextWrapping.Wrap;

            System.Windows.Controls.Grid.SetRow(textLimit, 1);
            grid.Children.Add(textLimit);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);


            TextBlock textBlockScrollViewer = new TextBlock();
            textBlockScrollViewer.Margin = new Thickness(0, 10, 0, 10);

            Hyperlink hlink = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            hlink.Inlines.Add("Mua thêm ngay");
            hlink.RequestNavigate += new RequestNavigateEventHandler(HyperLink_RequestNavigate_GiaHan);

            textBlockScrollViewer.Inlines.Add(hlink);

            System.Windows.Controls.Grid.SetRow(textBlockScrollViewer, 2);
            grid.Children.Add(textBlockScrollViewer);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            BridetraCheckBox chkAccept = new BridetraCheckBox();
            chkAccept.Margin = new Thickness(0, 10, 0, 10);
            chkAccept.IsChecked = false;
            chkAccept.Content = "Không cần thông báo lại, tôi sẽ dùng gói Basic!";
            // The Name chkAcceptBasic tells this checkbox apart from the checkboxes of the other
            // prompts.
            chkAccept.Name = "chkAcceptBasic";


            System.Windows.Controls.Grid.SetRow(chkAccept, 3);
            grid.Children.Add(chkAccept);

            frm.grdMainControls.Children.Add(grid);


            frm.ShowInTaskbar = false;
            frm.ShowDialog();
            // Reaching this line means ShowDialog has returned, so the dialog was shown and the
            // user has closed it.
            return true;
        }

        /// <summary>
        /// Low-invoice-count prompt; unlike ThongBaoHetDungLuong it has no bypass parameter, and it
        /// uses a one-month skip window under its own WarningBasic keys.
        /// </summary>
        public static bool ThongBaoSapHetDungLuong(object windowMain)
        {
            #region bỏ qua thông báo trong vòng 1 tháng
            string sSkipNotification = BridetraLibrary.ReadValueFromXmlFile("IsShowLaterWarningBasic");

            if (string.IsNullOrEmpty(sSkipNotification))
            {
                sSkipNotification = "False";
            }

            string sDateSkip = BridetraLibrary.ReadValueFromXmlFile("DateShowLaterWarningBasic");

            // With no stored date, the fallback is now minus two months; adding one month gives a
            // point a month in the past, so a flag without a date never suppresses this dialog.
            DateTime dDateSkip = BridetraLibrary.GetDatetime_UtcLocal().AddMonths(-2);

            if (!string.IsNullOrEmpty(sDateSkip))
            {
                dDateSkip = DateTime.ParseExact(sDateSkip, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
            }

            // Example: a date saved ten days ago keeps the dialog hidden for about twenty more
            // days; a date saved six weeks ago has expired, so the dialog shows.
            if (sSkipNotification.Equals("True") && dDateSkip.AddMonths(1) >= BridetraLibrary.GetDatetime_UtcLocal())
            {
                return false;
            }
            #endregion bỏ qua thông báo trong vòng 1 tháng

            var frm = new WarningWindow(windowMain)
            {
                Title = "Sắp hết số hóa đơn được phép sử dụng"
            };

            Grid grid = new Grid();
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;

            RowDefinition rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textBlock = new TextBlock();
            // {0} is filled with So_Hoa_Don_Clai and {1} with Ngay_Het_Han formatted by
            // DateTimeToString, both read from PubAccountCurrent at the moment the dialog is
            // built.
            textBlock.Text = string.Format("Bạn còn {0} hóa đơn sử dụng đến hết ngày {1}!", PublicVariable.PubAccountCurrent.So_Hoa_Don_Clai, BridetraLibrary.DateTimeToString(PublicVariable.PubAccountCurrent.Ngay_Het_Han, true));
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.Foreground = new SolidColorBrush(Colors.Red);
            textBlock.Margin = new Thickness(0, 5, 0, 5);
            System.Windows.Controls.Grid.SetRow(textBlock, 0);
            grid.Children.Add(textBlock);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textLimit = new TextBlock();
            textLimit.Text = "Tài khoản của bạn sắp hết số lượng hóa đơn được phép sử dụng. Để tránh bị gián đoạn vui lòng mua thêm hóa đơn bằng cách nhấp chọn vào mục <Mua thêm ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!";
            textLimit.TextWrapping = System.Windows.TextWrapping.Wrap;

            System.Windows.Controls.Grid.SetRow(textLimit, 1);
            grid.Children.Add(textLimit);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textBlockScrollViewer = new TextBlock();
            textBlockScrollViewer.Margin = new Thickness(0, 10, 0, 10);

            Hyperlink hlink = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            hlink.Inlines.Add("Mua thêm ngay");
            hlink.RequestNavigate += new RequestNavigateEventHandler(HyperLink_RequestNavigate_GiaHan);

            textBlockScrollViewer.Inlines.Add(hlink);

            System.Windows.Controls.Grid.SetRow(textBlockScrollViewer, 2);
            grid.Children.Add(textBlockScrollViewer);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            BridetraCheckBox chkAccept = new BridetraCheckBox();
            chkAccept.Margin = new Thickness(0, 10, 0, 10);
            chkAccept.IsChecked = false;
            chkAccept.Content = "Tôi đã hiểu không cần thông báo lại!";
            chkAccept.Name = "chkAcceptWarningBasic";


            System.Windows.Controls.Grid.SetRow(chkAccept, 3);
            grid.Children.Add(chkAccept);

            frm.grdMainControls.Children.Add(grid);


            frm.ShowInTaskbar = false;
            frm.ShowDialog();
            return true;
        }

        /// <summary>
        /// Expired-account prompt that uses the Starter keys and a four-month skip window, with the
        /// same fallback and comparison as ThongBaoHetDungLuong but no bypass parameter. It returns
        /// false when skipped and true after the dialog closes.
        /// </summary>
        public static bool ThongBaoHetHan(object windowMain)
        {
            #region bỏ qua thông báo trong vòng 4 tháng
            string sSkipNotification = BridetraLibrary.ReadValueFromXmlFile("IsShowLaterStarter");

            if (string.IsNullOrEmpty(sSkipNotification))
            {
                sSkipNotification = "False";
            }

            string sDateSkip = BridetraLibrary.ReadValueFromXmlFile("DateShowLaterStarter");

            DateTime dDateSkip = BridetraLibrary.GetDatetime_UtcLocal().AddMonths(-4);

            if (!string.IsNullOrEmpty(sDateSkip))
            {
                // The same exact-format rule applies: a stored date in any other layout throws
                // here.
                dDateSkip = DateTime.ParseExact(sDateSkip, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
            }

            if (sSkipNotification.Equals("True") && dDateSkip.AddMonths(4) >= BridetraLibrary.GetDatetime_UtcLocal())
            {
                return false;
            }
            #endregion bỏ qua thông báo trong vòng 4 tháng

            var frm = new WarningWindow(windowMain)
            {
                Title = "Gia hạn thêm thời gian sử dụng"
            };

            Grid grid = new Grid();
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;

            RowDefinition rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textBlock = new TextBlock();
            textBlock.Text = string.Format("Tài khoản của bạn đã hết hạn sử dụng!");
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.Foreground = new SolidColorBrush(Colors.Red);
            textBlock.Margin = new Thickness(0, 5, 0, 5);
            System.Windows.Controls.Grid.SetRow(textBlock, 0);
            grid.Children.Add(textBlock);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textLimit = new TextBlock();
            textLimit.Text = "Sau 30 ngày kể từ ngày hết hạn mọi dữ liệu (Hóa đơn, Email) liên quan tới tài khoản sẽ bị xóa khỏi hệ thống. Để gia hạn thêm thời gian sử dụng vui lòng nhấp chọn vào mục <Gia hạn ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!";
            textLimit.TextWrapping = System.Windows.TextWrapping.Wrap;

            System.Windows.Controls.Grid.SetRow(textLimit, 1);
            grid.Children.Add(textLimit);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textBlockScrollViewer = new TextBlock();
            textBlockScrollViewer.Margin = new Thickness(0, 10, 0, 10);

            Hyperlink hlink = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            hlink.Inlines.Add("Gia hạn ngay");
            hlink.RequestNavigate += new RequestNavigateEventHandler(HyperLink_RequestNavigate_GiaHan);

            textBlockScrollViewer.Inlines.Add(hlink);

            System.Windows.Controls.Grid.SetRow(textBlockScrollViewer, 2);
            grid.Children.Add(textBlockScrollViewer);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            BridetraCheckBox chkAccept = new BridetraCheckBox();
            chkAccept.Margin = new Thickness(0, 10, 0, 10);
            chkAccept.IsChecked = false;
            chkAccept.Content = "Không cần thông báo lại, tôi sẽ dùng gói Starter!";
            chkAccept.Name = "chkAcceptStarter";


            System.Windows.Controls.Grid.SetRow(chkAccept, 3);
            grid.Children.Add(chkAccept);

            frm.grdMainControls.Children.Add(grid);


            frm.ShowInTaskbar = false;
            frm.ShowDialog();
            return true;
        }

        /// <summary>
        /// Near-expiry prompt with a one-month skip window under the WarningStarter keys, built
        /// like ThongBaoSapHetDungLuong.
        /// </summary>
        public static bool ThongBaoSapHetHan(object windowMain)
        {
            #region bỏ qua thông báo trong vòng 1 tháng
            string sSkipNotification = BridetraLibrary.ReadValueFromXmlFile("IsShowLaterWarningStarter");

            if (string.IsNullOrEmpty(sSkipNotification))
            {
                sSkipNotification = "False";
            }

            string sDateSkip = BridetraLibrary.ReadValueFromXmlFile("DateShowLaterWarningStarter");

            // As in ThongBaoSapHetDungLuong, the two-month fallback puts the window's end a month
            // in the past, so the flag alone does not hide the dialog.
            DateTime dDateSkip = BridetraLibrary.GetDatetime_UtcLocal().AddMonths(-2);

            if (!string.IsNullOrEmpty(sDateSkip))
            {
                dDateSkip = DateTime.ParseExact(sDateSkip, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
            }

            if (sSkipNotification.Equals("True") && dDateSkip.AddMonths(1) >= BridetraLibrary.GetDatetime_UtcLocal())
            {
                return false;
            }
            #endregion bỏ qua thông báo trong vòng 1 tháng

            var frm = new WarningWindow(windowMain)
            {
                Title = "Sắp hết thời gian sử dụng"
            };

            Grid grid = new Grid();
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;

            RowDefinition rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textBlock = new TextBlock();
            // {0} is PubSoNgayConSuDung as it stands when the dialog is built; this method does
            // not compute it.
            textBlock.Text = string.Format("Tài khoản của bạn còn {0} ngày sử dụng!", PublicVariable.PubSoNgayConSuDung);
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.Foreground = new SolidColorBrush(Colors.Red);
            textBlock.Margin = new Thickness(0, 5, 0, 5);
            System.Windows.Controls.Grid.SetRow(textBlock, 0);
            grid.Children.Add(textBlock);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textLimit = new TextBlock();
            textLimit.Text = "Sau 30 ngày kể từ ngày hết hạn mọi dữ liệu (Hóa đơn, Email) liên quan đến tài khoản sẽ bị xóa khỏi hệ thống. Để gia hạn thêm thời gian sử dụng vui lòng nhấp chọn vào mục <Gia hạn ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!";
            textLimit.TextWrapping = System.Windows.TextWrapping.Wrap;

            System.Windows.Controls.Grid.SetRow(textLimit, 1);
            grid.Children.Add(textLimit);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textBlockScrollViewer = new TextBlock();
            textBlockScrollViewer.Margin = new Thickness(0, 10, 0, 10);

            Hyperlink hlink = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            hlink.Inlines.Add("Gia hạn ngay");
            hlink.RequestNavigate += new RequestNavigateEventHandler(HyperLink_RequestNavigate_GiaHan);

            textBlockScrollViewer.Inlines.Add(hlink);
           
            System.Windows.Controls.Grid.SetRow(textBlockScrollViewer, 2);
            grid.Children.Add(textBlockScrollViewer);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            BridetraCheckBox chkAccept = new BridetraCheckBox();
            chkAccept.Margin = new Thickness(0, 10, 0, 10);
            chkAccept.IsChecked = false;
            chkAccept.Content = "Tôi đã hiểu không cần thông báo lại!";
            chkAccept.Name = "chkAcceptWarningStarter";


            System.Windows.Controls.Grid.SetRow(chkAccept, 3);
            grid.Children.Add(chkAccept);

            frm.grdMainControls.Children.Add(grid);


            frm.ShowInTaskbar = false;
            frm.ShowDialog();
            return true;
        }

        /// <summary>
        /// Two-row notice with a headline and a body only: no link, no checkbox and no skip check.
        /// </summary>
        public static void ThongBaoDangTaoTaiKhoan(object windowMain)
        {
            var frm = new WarningWindow(windowMain)
            {
                Title = "Hoàn thành khởi tạo công ty"
            };

            Grid grid = new Grid();
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;

            RowDefinition rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textBlock = new TextBlock();
            textBlock.Text = string.Format("Chúc mừng, bạn đã có thể tra cứu hóa đơn từ TCT!");
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.Foreground = new SolidColorBrush(Colors.Red);
            textBlock.Margin = new Thickness(0, 5, 0, 5);
            System.Windows.Controls.Grid.SetRow(textBlock, 0);
            grid.Children.Add(textBlock);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(0, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);

            TextBlock textLimit = new TextBlock();
            textLimit.Text = string.Format("Để tra cứu hóa đơn cho công ty này từ TCT bạn vào tác vụ <Tra cứu HĐĐT> bên phía tay trái. Hãy nhấp nút <Thoát> để tiếp tục. Mọi vướng mắc xin nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!", PublicVariable.PubEmailRecevedInvoice);
            textLimit.TextWrapping = System.Windows.TextWrapping.Wrap;

            System.Windows.Controls.Grid.SetRow(textLimit, 1);
            grid.Children.Add(textLimit);

            frm.grdMainControls.Children.Add(grid);
            frm.ShowInTaskbar = false;
            frm.ShowDialog();
        }
    }
    #endregion Warning

    #region Check function enable
    public static partial class ZalneViaLib
    {

        /// <summary>
        /// Returns true when the menu item is not included in the current plan. Only the branch for
        /// PubVersionCurrent can match. For example, on Basic with IsBasic false the result is
        /// true, on Basic with IsBasic true it stays false, and a version outside these four values
        /// leaves it false.
        /// </summary>
        public static bool CheckLimitedFunction(DTO.Menu menuItem)
        {
            bool limitedResult = false;
     
            if(PublicVariable.PubVersionCurrent == PublicVariable.BridetraEnumVersion.Starter) 
            {
                if(!menuItem.IsStarter) 
                    limitedResult = true;
            }

            if(PublicVariable.PubVersionCurrent == PublicVariable.BridetraEnumVersion.Basic) 
            {
                if(!menuItem.IsBasic)
                    limitedResult = true;
            }

             if(PublicVariable.PubVersionCurrent == PublicVariable.BridetraEnumVersion.Professional) 
            {
                if(!menuItem.IsProfessional) 
                    limitedResult = true;
            }	

             if(PublicVariable.PubVersionCurrent == PublicVariable.BridetraEnumVersion.Advance) 
            {
                if(!menuItem.IsAdvance) 
                    limitedResult = true;
            }
            return limitedResult;  
        }

        public static bool CheckRightsFunction(DTO.Menu menuItem)
        {
          
            bool rightResult = false;
            // Looks up the rights record for this menu IdKey and the current account's Id.
            DTO.UserRights userRights = Model.UserRightsModel.Instance.GetItemModel_ByIdKeyObject(menuItem.IdKey, PublicVariable.PubAccountCurrent.Id);  

            // A record with an empty Id_Account counts as no restriction, so only an existing
            // record with IsAccess false blocks the item.
            if (!string.IsNullOrEmpty(userRights.Id_Account) && ! userRights.IsAccess) 
            {    
                rightResult = true;
            } 
            return rightResult; 
        }

        /// <summary>
        /// True only when the menu item is marked IsDisabled and DisabledPrograms also returns
        /// true; an item without IsDisabled stays open whatever DisabledPrograms returns.
        /// </summary>
        static bool CheckExpirationDateFunction(DTO.Menu menuItem )
        {
            bool expirationDateResult = false;
            if (menuItem.IsDisabled && BridetraLibrary.DisabledPrograms()) 
            {
                expirationDateResult = true;
            }                  
            return expirationDateResult;
        }
        /// <summary>
        /// Despite the variable's name, a true result means the item must not be opened and one
        /// reason has already been shown to the user; false means the item can be used.
        /// </summary>
        public static bool CheckDisabledFunction(object mainWindow, DTO.Menu menuItem)
        {            
            bool enabled = false;      
            // Because || short-circuits, CheckExpirationDateFunction runs only when
            // CheckLimitedFunction returns false.
            try 
            {
                // The plan limit (or an item closed by an expired licence) is checked first. If it
                // blocks, the rights check below is skipped, so the user sees at most one message.
                if((CheckLimitedFunction(menuItem) || CheckExpirationDateFunction(menuItem)) && ! enabled) 
                {
                    enabled = true;
                    ThongBaoPhienBanGioiHan(mainWindow);
                } 
            
                // CheckRightsFunction is evaluated before !enabled, so the rights lookup still
                // runs after a plan block; only the second message is held back.
                if (CheckRightsFunction(menuItem) && !enabled)
                {
                    enabled = true;
                    // The message box title is taken from the current resources under the key
                    // MSG_Title_Notification.
                    MessageBox.Show("Bạn không có quyền truy cập chức năng này!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                } 
             
                return enabled;
            }
            catch (Exception ex)
            {
                // Any exception raised by the checks or the dialogs is shown as text, and the
                // method then returns whatever enabled held at that point: true if a block was
                // already reported, otherwise false.
                MessageBox.Show(ex.ToString());
            }    
            return enabled;
        }
    }
    #endregion Check function enable
}
