using System;
using System.Collections.ObjectModel;
using System.Windows.Navigation;
using AutoIt;
using Bridetra.Controls;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.ZalneVia.UserControlZalneVia;
using BrowserListWindow = Bridetra.ZalneVia.BrowserListWindow;
using WarningWindow = Bridetra.ZalneVia.WarningWindow;
using Role = Bridetra.ZalneVia.DTO.Role;
using DoiTuong = Bridetra.ZalneVia.DTO.DoiTuong;
using VerifiedAccountWindow = Bridetra.BridetraSolution.VerifiedAccountWindow;
using Bridetra.Lib;
using Bridetra.Resource;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Holds no state of its own; every member reads shared values such as the current version,
    /// account and link constants from PublicVariable, so results depend on what the rest of the
    /// program has stored there first.
    /// </summary>
    public static class DrareTiaLib
    {
        /**
         * Dành kiểm tra một trang check url
         * */
        public static async Task<bool> CheckUrlAsync(string url)
        {
            // Any failure collapses to false, so callers cannot tell an unreachable host, a
            // timeout, an invalid or null URL and an error status apart.
            try
            {
                // A fresh client is created and disposed on every call, so no connection or
                // setting carries over from one check to the next.
                using (var httpClient = new HttpClient())
                {
                    // Giảm timeout xuống 10 giây cho nhanh hơn
                    httpClient.Timeout = TimeSpan.FromSeconds(10);

                    // Chỉ lấy phần header, không tải hết nội dung trang
                    var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);

                    // IsSuccessStatusCode is true only for 2xx codes, so a redirect that is not
                    // followed, a 404 or a 500 all count as a failed check.
                    return response.IsSuccessStatusCode;
                }
            }
            catch
            {
                // This also catches the TaskCanceledException that HttpClient raises when the 10
                // second timeout expires.
                return false;
            }
        }

        /// <summary>
        /// Blocks the calling thread for the wait on the dialog plus about one second of sleeps, so
        /// calling it on the UI thread freezes the interface for that long.
        /// </summary>
        public static void InsertIntoFileDialog(string file, int timeout = 10)
        {
            // Clearing the clipboard can throw when another process holds it open; the error is
            // swallowed because ClipPut below overwrites the contents anyway.
            try
            {
                System.Windows.Clipboard.Clear();
            }
            catch
            {
            }
            // Waits up to timeout seconds (10 by default) for a window titled "Open" to become the
            // active window, which is the title of the standard Windows open-file dialog.
            AutoItX.WinWaitActive("Open", "", timeout);
            // The path goes through the clipboard and a paste rather than typed keystrokes, so
            // characters that AutoIt's Send treats specially, such as + ^ ! and braces, reach the
            // file name box unchanged.
            AutoItX.ClipPut(file);
            // Ctrl+V goes to whichever control has focus, which relies on the Open dialog placing
            // focus in its file name box.
            AutoItX.Send("{CTRLDOWN}v{CTRLUP}");
            // The pause lets the paste land in the box before Enter confirms it; pressing Enter
            // too early would submit an empty or partial name.
            System.Threading.Thread.Sleep(500);
            AutoItX.Send("{ENTER}");
            // Gives the dialog time to close and hand the chosen file to its owner before the
            // caller continues.
            System.Threading.Thread.Sleep(500);
        }

        /// <summary>
        /// Returns true when a window of the same namespace, Name and ListNameWindow as f is
        /// already open, after bringing that existing window to the front; the f passed in is never
        /// shown here, so a caller can use false as the cue to show it.
        /// </summary>
        public static bool CheckShowSingleListWindow(object f)
        {
            // Stays false unless a match is found, which includes every case where f is not a
            // BrowserListWindow.
            bool isExist = false;
            // Application.Current.Windows lists the windows of this application only, so windows
            // of other processes are never matched.
            foreach (var win in System.Windows.Application.Current.Windows)
            {
                // The first filter compares the window's ToString text with the namespace of f's
                // type, a text match rather than a type check.
                if (win.ToString().Contains(f.GetType().Namespace) && f is BrowserListWindow)
                {
                    // Both the window Name and ListNameWindow must match, so two
                    // BrowserListWindows showing different lists can stay open side by side.
                    if (((Window)win).Name.Equals(((Window)f).Name) && ((BrowserListWindow)f).ListNameWindow == ((BrowserListWindow)win).ListNameWindow)
                    {
                        // Set before the window is raised so the result reflects the match even
                        // though the steps below only change focus and state.
                        isExist = true;

                        // Reassigning f changes only this method's local reference; the caller's
                        // variable still points to the window it passed in.
                        f = win;
                        ((Window)f).Show();
                        ((Window)f).Activate();
                        // Show and Activate leave a minimized window minimized, so its state is
                        // restored explicitly to make it visible.
                        if (((Window)f).WindowState == WindowState.Minimized)
                        {
                            ((Window)f).WindowState = WindowState.Normal;
                        }
                        // Stops at the first match; later duplicates, if any, are left as they
                        // are.
                        break;
                    }
                }
            }
            // False means no open window matched.
            return isExist;
        }


        /// <summary>
        /// Walks nested Grids recursively and fills every BridetraFilteredComboBox. When objName is
        /// given, only the combo box with that exact Name is filled. Children of other panel types
        /// are not searched.
        /// </summary>
        public static void ShowDataComboBox(System.Windows.Controls.Grid grid, object SelectedItem, object ListItem, PublicVariable.BridetraEnumListName TableName, bool isAllowEmpty, bool isLookUp, string objName = "")
        {
            // Only the grid's direct children are examined here; deeper levels are reached through
            // the recursive call for nested Grids.
            var allChildren = grid.Children;
            // Every match is filled and the walk does not stop at the first one, so several combo
            // boxes sharing objName in different nested Grids would all be loaded.
            foreach (var child in allChildren)
            {
                // GetType() equality is exact, so a class derived from Grid is not entered, and a
                // class derived from BridetraFilteredComboBox is not matched by the next test.
                if (child.GetType() == typeof(System.Windows.Controls.Grid))
                {
                    // All filter arguments pass through unchanged, so each nested level applies
                    // the same table and name rules.
                    ShowDataComboBox((System.Windows.Controls.Grid)child, SelectedItem, ListItem, TableName, isAllowEmpty, isLookUp, objName);
                }
                else if (child.GetType() == typeof(BridetraFilteredComboBox))
                {
                    // The single-box overload below still checks the table name, so a name match
                    // alone does not guarantee the box is filled.
                    BridetraFilteredComboBox comboBox = (BridetraFilteredComboBox)child;
                    // An empty or null objName means "fill every combo box whose table matches".
                    if (!string.IsNullOrEmpty(objName))
                    {
                        // string.Equals here is ordinal and case-sensitive, so "cboRole" does not
                        // match "cborole".
                        if (comboBox.Name.Equals(objName))
                        {
                            // Calls the overload taking a BridetraFilteredComboBox, not this Grid
                            // overload, because the static type of comboBox selects it.
                            ShowDataComboBox(comboBox, SelectedItem, ListItem, TableName, isAllowEmpty, isLookUp);
                        }
                    }
                    else
                    {
                        // With no name filter every BridetraFilteredComboBox is offered the data,
                        // and the single-box overload decides by TableName whether to accept it.
                        ShowDataComboBox((BridetraFilteredComboBox)child, SelectedItem, ListItem, TableName, isAllowEmpty, isLookUp);
                    }
                }
            }
        }


        /// <summary>
        /// Loads a combo box only when TableName equals both the box's own TableName and one of the
        /// five handled tables; for example, passing BridetraRole to a box whose TableName is
        /// BridetraDoiTuong leaves it untouched, and any other enum value does nothing at all.
        /// </summary>
        public static void ShowDataComboBox(BridetraFilteredComboBox comboBox, object SelectedItem, object ListItem, PublicVariable.BridetraEnumListName TableName, bool isAllowEmpty, bool isLookUp)
        {
            // The five branches differ only in the element type used for the casts, so the caller
            // must pass an ObservableCollection of the type matching TableName.
            if (TableName == comboBox.TableName && TableName == PublicVariable.BridetraEnumListName.BridetraPhanLoai)
            {
                // The as casts give null instead of throwing, so a list of the wrong element type
                // reaches the box as a null ListLookup and a null selection.
                ObservableCollection<PhanLoai> list = ListItem as ObservableCollection<PhanLoai>;
                // Likewise a SelectedItem of another type becomes a null selected value for
                // ShowDataDefault.
                PhanLoai selected = SelectedItem as PhanLoai;

                // All four properties are set before ShowDataDefault so the display step sees the
                // new list, selection and flags.
                comboBox.ListLookup = list;
                // SelectedLookup receives the raw object, while ShowDataDefault receives the cast
                // result, so the two can differ when SelectedItem has the wrong type.
                comboBox.SelectedLookup = SelectedItem;
                comboBox.IsAllowEmpty = isAllowEmpty;
                comboBox.IsLookUp = isLookUp;

                comboBox.ShowDataDefault(selected, list);
            }
            else if (TableName == comboBox.TableName && TableName == PublicVariable.BridetraEnumListName.BridetraDoiTuong)
            {
                // DoiTuong here is the ZalneVia DTO type chosen by the alias at the top of the
                // file, not a DrareTia DTO.
                ObservableCollection<DoiTuong> list = ListItem as ObservableCollection<DoiTuong>;
                DoiTuong selected = SelectedItem as DoiTuong;

                comboBox.ListLookup = list;
                comboBox.SelectedLookup = SelectedItem;
                comboBox.IsAllowEmpty = isAllowEmpty;
                comboBox.IsLookUp = isLookUp;

                comboBox.ShowDataDefault(selected, list);
            }
            else if (TableName == comboBox.TableName && TableName == PublicVariable.BridetraEnumListName.BridetraRole)
            {
                // Role is likewise the ZalneVia DTO chosen by the using alias.
                ObservableCollection<Role> list = ListItem as ObservableCollection<Role>;
                Role selected = SelectedItem as Role;

                comboBox.ListLookup = list;
                comboBox.SelectedLookup = SelectedItem;
                comboBox.IsAllowEmpty = isAllowEmpty;
                comboBox.IsLookUp = isLookUp;

                comboBox.ShowDataDefault(selected, list);
            }
            else if (TableName == comboBox.TableName && TableName == PublicVariable.BridetraEnumListName.BridetraLanguage)
            {
                // Language and TienTe below come from the namespaces imported at the top; the
                // element type must match exactly for the as cast to succeed.
                ObservableCollection<Language> list = ListItem as ObservableCollection<Language>;
                Language selected = SelectedItem as Language;

                comboBox.ListLookup = list;
                comboBox.SelectedLookup = SelectedItem;
                comboBox.IsAllowEmpty = isAllowEmpty;
                comboBox.IsLookUp = isLookUp;

                comboBox.ShowDataDefault(selected, list);
            }
            else if (TableName == comboBox.TableName && TableName == PublicVariable.BridetraEnumListName.BridetraTienTe)
            {
                ObservableCollection<TienTe> list = ListItem as ObservableCollection<TienTe>;
                TienTe selected = SelectedItem as TienTe;

                comboBox.ListLookup = list;
                comboBox.SelectedLookup = SelectedItem;
                comboBox.IsAllowEmpty = isAllowEmpty;
                comboBox.IsLookUp = isLookUp;

                comboBox.ShowDataDefault(selected, list);
            }
        }

        /// <summary>
        /// Runs when the "Xác thực Email" link is clicked; it ignores the link's NavigateUri and
        /// opens the account verification window instead.
        /// </summary>
        private static void HyperLink_RequestNavigate_XacThucEmail(object sender, RequestNavigateEventArgs e)
        {
            /*Close thông báo cấp bậc*/
            foreach (var window1 in System.Windows.Application.Current.Windows)
            {
                // Matches the window Name exactly; a warning window with another Name stays open.
                if (((Window)window1).Name.ToString().Equals("warningWindow"))
                {
                    ((Window)window1).Close();
                }
            }

            // The verification window works on PubAccountCurrent, so that value must be set before
            // this link can be used.
            VerifiedAccountWindow wd = new VerifiedAccountWindow(PublicVariable.PubAccountCurrent);
            // ShowDialog blocks until the verification window closes; the hyperlink handler does
            // not return until then.
            wd.ShowDialog();
        }

        /// <summary>
        /// Shared handler for the upgrade, renewal and "buy more" links, which all open the URL
        /// stored on the clicked link.
        /// </summary>
        private static void HyperLink_RequestNavigate_GiaHan(object sender, RequestNavigateEventArgs e)
        {
            /*Close thông báo cấp bậc*/
            foreach (var window1 in System.Windows.Application.Current.Windows)
            {
                // Closing the warning window first ends its ShowDialog, so the calling
                // notification method returns before the browser opens.
                if (((Window)window1).Name.ToString().Equals("warningWindow"))
                {
                    ((Window)window1).Close();
                }
            }

            // Opens the link in the system's default handler for the URI (on .NET a URL opens only
            // through the shell).
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
        }

        /**
         *  2.Các thông báo có thể xuất hiện trong quá trình làm việc 
         * 2.2 Thông báo tài khoản đăng ký sử dụng cần xác thực email
         * */
        public static void ThongBaoXacMinhTaiKhoan(object windowMain)
        {
            // Shows this dialog every time it is called; unlike the expiry dialogs it has no
            // stored "show later" check.
            WarningWindow wd = new WarningWindow(windowMain);
            // Like the titles of the other dialogs, the title and all body text are fixed strings
            // in the code.
            wd.Title = "Xác thực Email cho tài khoản";

            // Stretch lets the wrapped text rows take the full width of grdMainControls instead of
            // sizing to their widest line.
            Grid grdContent = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            // Each row is Auto height, so it grows to its content; the 0 passed with
            // GridUnitType.Auto has no effect on the size.
            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // string.Format with no arguments returns the text unchanged, provided it contains no
            // braces.
            var tb1 = new System.Windows.Controls.TextBlock() { Text = string.Format("Cần xác thực Email cho tài khoản đang sử dụng!") };
            tb1.FontWeight = System.Windows.FontWeights.Bold;
            tb1.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
            tb1.Margin = new Thickness(0, 5, 0, 5);
            // Row indexes 0 to 3 match the order in which the RowDefinitions are added, so a row
            // must be defined before a child is placed in it.
            Grid.SetRow(tb1, 0);
            grdContent.Children.Add(tb1);

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // Explicit newlines split the list into lines; wrapping below handles lines longer
            // than the window width.
            var tb2 = new System.Windows.Controls.TextBlock() { Text = "Việc xác thực Email cho tài khoản sẽ giúp: \n" + "- Tạo nhiều công ty \n" + "- Lấy lại mật khẩu khi quên hoặc bị mất \n" + "- Nhận các thông báo ưu đãi từ BRIDETRA \n" +"Để thực hiện nhấp chọn vào mục <Xác thực Email> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!" };
            tb2.TextWrapping = System.Windows.TextWrapping.Wrap;
            Grid.SetRow(tb2, 1);
            grdContent.Children.Add(tb2);

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb3 = new System.Windows.Controls.TextBlock();
            tb3.Margin = new Thickness(0, 10, 0, 10);
            // A Hyperlink raises RequestNavigate only when NavigateUri is set, so the upgrade link
            // is assigned here even though the handler does not use it; new Uri throws
            // UriFormatException if PubConstLinkUpgrade is not a valid absolute URI.
            var link3 = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            link3.Inlines.Add("Xác thực Email");
            // Without a NavigationService host a Hyperlink does not navigate by itself, so this
            // handler does all the work on click.
            link3.RequestNavigate += HyperLink_RequestNavigate_XacThucEmail;
            tb3.Inlines.Add(link3);
            Grid.SetRow(tb3, 2);
            grdContent.Children.Add(tb3);

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // Nothing in this file reads this box; it can be found only through its Name,
            // chkAccept.
            var tb4 = new BridetraCheckBox() { Margin = new Thickness(0, 10, 0, 10), IsChecked = false, Content = "Tôi sẽ thực hiện việc này sau!", Name = "chkAccept" };
            Grid.SetRow(tb4, 3);
            grdContent.Children.Add(tb4);

            // The whole Grid goes in as one child, so the dialog's other controls keep their own
            // layout.
            wd.grdMainControls.Children.Add(grdContent);

            // Keeps the modal warning from adding its own taskbar button next to the main
            // window's.
            wd.ShowInTaskbar = false;
            // Blocks until the dialog closes, either through its own buttons or through a
            // hyperlink handler closing it by name.
            wd.ShowDialog();
        }

        /**
        * Thông báo phiên bản giới hạn
        * Dành cho việc thông báo gói dịch vụ bị giới hạn
        *  - Liên quan đến: Nghiệp vụ 1.1, nghiệp vụ 2.2
        * */
        public static void ThongBaoPhienBanGioiHan(object windowMain)
        {
            // Shared upgrade notice, also shown by CheckDisabledFunction whenever a menu entry is
            // refused.
            WarningWindow wd = new WarningWindow(windowMain);
            wd.Title = "Nâng cấp gói dịch vụ";

            Grid grdContent = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // The headline is fixed and states the 30-day deletion rule whichever feature
            // triggered the dialog.
            var tb1 = new System.Windows.Controls.TextBlock() { Text = string.Format("Dữ liệu sẽ bị xóa sau 30 ngày hết hạn!") };
            tb1.FontWeight = System.Windows.FontWeights.Bold;
            tb1.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
            tb1.Margin = new Thickness(0, 5, 0, 5);
            Grid.SetRow(tb1, 0);
            grdContent.Children.Add(tb1);

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb2 = new System.Windows.Controls.TextBlock() { Text = "Để có thể sử dụng các tính năng này, vui lòng nâng cấp lên gói dịch vụ cao hơn bằng cách nhấp chọn vào mục <Nâng cấp ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!" };
            tb2.TextWrapping = System.Windows.TextWrapping.Wrap;
            Grid.SetRow(tb2, 1);
            grdContent.Children.Add(tb2);

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb3 = new TextBlock();
            tb3.Margin = new Thickness(0, 10, 0, 10);
            // Same upgrade URL as the other dialogs; the GiaHan handler opens it through the
            // shell.
            var link3 = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            link3.Inlines.Add("Nâng cấp ngay");
            link3.RequestNavigate += HyperLink_RequestNavigate_GiaHan;
            tb3.Inlines.Add(link3);
            Grid.SetRow(tb3, 2);
            grdContent.Children.Add(tb3);

            // No check box row here, so nothing on this dialog can suppress later showings.
            wd.grdMainControls.Children.Add(grdContent);

            wd.ShowInTaskbar = false;
            wd.ShowDialog();
        }

        /**
        * Dành cho phiên bản Starter
        *  - Liên quan đến gói Starter
        * */
        public static void ThongBaoGoiStarter(object windowMain, string sTitle = "", string sContent = "")
        {
            // Null and empty both fall back to the default text, so a caller cannot show an empty
            // title.
            if (string.IsNullOrEmpty(sTitle))
            {
                // The default title and body describe the Starter limit of 3 invoices per
                // download.
                sTitle = "Chỉ có thể tải một lần tối đa 3 hóa đơn!";
            }

            if (string.IsNullOrEmpty(sContent))
            {
                sContent = "Gói dịch vụ Starter mà bạn đang sử dụng chỉ có thể tải tối đa một lần 3 hóa đơn, để tải không giới hạn vui lòng nâng cấp lên gói dịch vụ cao hơn bằng cách nhấp chọn vào mục <Nâng cấp ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!";
            }

            WarningWindow wd = new WarningWindow(windowMain);
            wd.Title = "Nâng cấp gói dịch vụ";

            Grid grdContent = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // sTitle is used as a format string with no arguments, so a caller-supplied title with
            // literal { or } characters must double them, or string.Format throws FormatException.
            var tb1 = new System.Windows.Controls.TextBlock() { Text = string.Format(sTitle) };
            tb1.FontWeight = System.Windows.FontWeights.Bold;
            tb1.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
            tb1.Margin = new Thickness(0, 5, 0, 5);
            Grid.SetRow(tb1, 0);
            grdContent.Children.Add(tb1);

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // sContent is assigned directly and needs no brace escaping.
            var tb2 = new System.Windows.Controls.TextBlock() { Text = sContent };
            tb2.TextWrapping = System.Windows.TextWrapping.Wrap;
            Grid.SetRow(tb2, 1);
            grdContent.Children.Add(tb2);

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb3 = new TextBlock();
            tb3.Margin = new Thickness(0, 10, 0, 10);
            var link3 = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            link3.Inlines.Add("Nâng cấp ngay");
            link3.RequestNavigate += HyperLink_RequestNavigate_GiaHan;
            tb3.Inlines.Add(link3);
            Grid.SetRow(tb3, 2);
            grdContent.Children.Add(tb3);

            wd.grdMainControls.Children.Add(grdContent);

            wd.ShowInTaskbar = false;
            wd.ShowDialog();
        }

        /**
         * Show thông báo dung lượng hết hạn
         * -> Dành cho basic trở lên
         * */
        public static bool ThongBaoHetDungLuong(object windowMain, bool bSkip = false)
        {
            if (!bSkip)
            {
                var isCheck = BridetraLibrary.ReadValueFromXmlFile("IsShowLaterBasic");
                var date = BridetraLibrary.ReadValueFromXmlFile("DateShowLaterBasic");
                var checkDate = BridetraLibrary.GetDatetime_UtcLocal().AddMonths(-4);
                if (!string.IsNullOrEmpty(date))
                {
                    checkDate = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
                }
            }


            // The dialog is built and shown here no matter what bSkip is.
            WarningWindow wd = new WarningWindow(windowMain);
            // Same title as ThongBaoGioiHanTaiPdf; the two differ only in headline and body text.
            wd.Title = "Mua gói dịch vụ";

            Grid grdContent = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // The headline states that the original PDF cannot be downloaded at present.
            var tb1 = new System.Windows.Controls.TextBlock() { Text = string.Format("Tài khoản của bạn hiện không thể tải PDF gốc!") };
            tb1.FontWeight = System.Windows.FontWeights.Bold;
            tb1.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
            tb1.Margin = new Thickness(0, 5, 0, 5);
            Grid.SetRow(tb1, 0);
            grdContent.Children.Add(tb1);


            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb2 = new System.Windows.Controls.TextBlock() { Text = "Ở thời điểm hiện tại gói dịch vụ tải PDF gốc của bạn đã hết hạn, hãy mua gói Advance bằng cách <Mua thêm ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!" };
            tb2.TextWrapping = System.Windows.TextWrapping.Wrap;
            Grid.SetRow(tb2, 1);
            grdContent.Children.Add(tb2);


            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb3 = new TextBlock();
            tb3.Margin = new Thickness(0, 10, 0, 10);
            // "Mua thêm ngay" opens the same PubConstLinkUpgrade URL as the upgrade links.
            var link3 = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            link3.Inlines.Add("Mua thêm ngay");
            link3.RequestNavigate += HyperLink_RequestNavigate_GiaHan;
            tb3.Inlines.Add(link3);
            Grid.SetRow(tb3, 2);
            grdContent.Children.Add(tb3);

            // Two text rows and one link row; there is no check box in this dialog.
            wd.grdMainControls.Children.Add(grdContent);

            wd.ShowInTaskbar = false;
            wd.ShowDialog();
            // Always returns true, once the dialog has been closed.
            return true;
        }

        /**
         * Thông báo sẽ xuất chỉ xem được
         * Dành cho gói mà không thể tải nhiều lần 
         * */
        public static bool ThongBaoGioiHanTaiPdf(object windowMain, bool bSkip = false)
        {
            if (!bSkip)
            {
                var isCheck = BridetraLibrary.ReadValueFromXmlFile("IsShowLaterBasic");
                var date = BridetraLibrary.ReadValueFromXmlFile("DateShowLaterBasic");
                var checkDate = BridetraLibrary.GetDatetime_UtcLocal().AddMonths(-4);
                if (!string.IsNullOrEmpty(date))
                {
                    checkDate = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
                }
            }


            // As in ThongBaoHetDungLuong, the dialog is built and shown regardless of bSkip.
            WarningWindow wd = new WarningWindow(windowMain);
            wd.Title = "Mua gói dịch vụ";

            Grid grdContent = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // Headline and body both state the 6-month download window for PDFs.
            var tb1 = new System.Windows.Controls.TextBlock() { Text = string.Format("Tài khoản của bạn chỉ tải được PDF trong vòng 6 tháng gần nhất!") };
            tb1.FontWeight = System.Windows.FontWeights.Bold;
            tb1.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
            tb1.Margin = new Thickness(0, 5, 0, 5);
            Grid.SetRow(tb1, 0);
            grdContent.Children.Add(tb1);


            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb2 = new System.Windows.Controls.TextBlock() { Text = "Gói dịch vụ của bạn chỉ có thể tải PDF trong khoản thời gian 6 tháng kể từ thời điểm hiện tại trờ về trước, hãy mua gói Advance bằng cách <Mua thêm ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!" };
            tb2.TextWrapping = System.Windows.TextWrapping.Wrap;
            Grid.SetRow(tb2, 1);
            grdContent.Children.Add(tb2);


            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb3 = new TextBlock();
            tb3.Margin = new Thickness(0, 10, 0, 10);
            // The link target and handler are the same as in the other purchase dialogs.
            var link3 = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            link3.Inlines.Add("Mua thêm ngay");
            link3.RequestNavigate += HyperLink_RequestNavigate_GiaHan;
            tb3.Inlines.Add(link3);
            Grid.SetRow(tb3, 2);
            grdContent.Children.Add(tb3);

            wd.grdMainControls.Children.Add(grdContent);

            wd.ShowInTaskbar = false;
            wd.ShowDialog();
            // Always true, returned after the modal dialog closes.
            return true;
        }

        /**
         * Thông báo bị giới hạn export hóa đơn
         * --> Dành cho basic trở lên
         * */
        public static bool ThongBaoSapHetDungLuong(object windowMain)
        {
            // The flag is compared to bool.TrueString further down, so only the exact text "True"
            // counts; "true" or "1" do not.
            var isCheck = BridetraLibrary.ReadValueFromXmlFile("IsShowLaterWarningBasic");
            if (string.IsNullOrEmpty(isCheck))
            {
                // A missing or empty setting counts as "not suppressed".
                isCheck = bool.FalseString;
            }
            var date = BridetraLibrary.ReadValueFromXmlFile("DateShowLaterWarningBasic");
            // Default when no date is stored: two months back, so adding one month below still
            // lands a month in the past and the dialog is not suppressed.
            var checkDate = BridetraLibrary.GetDatetime_UtcLocal().AddMonths(-2);
            if (!string.IsNullOrEmpty(date))
            {
                // The stored text must match "yyyy-MM-dd HH:mm:ss" exactly or ParseExact throws
                // FormatException out of this method.
                checkDate = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
            }

            // Suppressed only while the stored date plus one month has not passed: a date stored
            // 20 days ago plus a month lies ahead, so false is returned; one stored 40 days ago
            // has expired and the dialog shows.
            if (isCheck.Equals(bool.TrueString) && checkDate.AddMonths(1) >= BridetraLibrary.GetDatetime_UtcLocal())
            {
                // False tells the caller no dialog was shown.
                return false;
            }

            WarningWindow wd = new WarningWindow(windowMain);
            wd.Title = "Sắp hết số hóa đơn được phép sử dụng";

            Grid grdContent = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // The remaining invoice count and the expiry date come from PubAccountCurrent, which
            // must be set, or reading its properties throws NullReferenceException.
            var tb1 = new System.Windows.Controls.TextBlock() { Text = string.Format("Bạn còn {0} hóa đơn sử dụng đến hết ngày {1}!", PublicVariable.PubAccountCurrent.So_Hoa_Don_Clai, BridetraLibrary.DateTimeToString(PublicVariable.PubAccountCurrent.Ngay_Het_Han, true)) };
            tb1.FontWeight = System.Windows.FontWeights.Bold;
            tb1.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
            tb1.Margin = new Thickness(0, 5, 0, 5);
            Grid.SetRow(tb1, 0);
            grdContent.Children.Add(tb1);

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb2 = new System.Windows.Controls.TextBlock() { Text = "Tài khoản của bạn sắp hết số lượng hóa đơn được phép sử dụng. Để tránh bị gián đoạn vui lòng mua thêm hóa đơn bằng cách nhấp chọn vào mục <Mua thêm ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!" };
            tb2.TextWrapping = System.Windows.TextWrapping.Wrap;
            Grid.SetRow(tb2, 1);
            grdContent.Children.Add(tb2);


            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb3 = new TextBlock();
            tb3.Margin = new Thickness(0, 10, 0, 10);
            var link3 = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            link3.Inlines.Add("Mua thêm ngay");
            link3.RequestNavigate += HyperLink_RequestNavigate_GiaHan;
            tb3.Inlines.Add(link3);
            Grid.SetRow(tb3, 2);
            grdContent.Children.Add(tb3);


            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // The Name chkAcceptWarningBasic pairs this box with the IsShowLaterWarningBasic
            // setting read at the top, but nothing in this file writes that setting.
            var tb4 = new BridetraCheckBox() { Margin = new Thickness(0, 10, 0, 10), IsChecked = false, Content = "Tôi đã hiểu không cần thông báo lại!", Name = "chkAcceptWarningBasic" };
            Grid.SetRow(tb4, 3);
            grdContent.Children.Add(tb4);

            wd.grdMainControls.Children.Add(grdContent);

            wd.ShowInTaskbar = false;
            wd.ShowDialog();
            // True means the dialog was shown and has since been closed.
            return true;
        }

        /**
         * Thông báo hết hạn sử dụng
         * --> Dành cho starter
         * -> Trên 3 ngày thì còn xuất hiện
         */
        public static bool ThongBaoHetHan(object windowMain)
        {
            // Starter settings use their own keys, so suppressing this dialog does not affect the
            // Basic warning.
            var isCheck = BridetraLibrary.ReadValueFromXmlFile("IsShowLaterStarter");
            if (string.IsNullOrEmpty(isCheck))
            {
                isCheck = bool.FalseString;
            }
            var date = BridetraLibrary.ReadValueFromXmlFile("DateShowLaterStarter");
            // With no stored date, minus four months then plus four months comes back to at most
            // the first clock reading (AddMonths clamps the day downward), so suppression then
            // depends on the two clock readings being equal.
            var checkDate = BridetraLibrary.GetDatetime_UtcLocal().AddMonths(-4);
            if (!string.IsNullOrEmpty(date))
            {
                // A date in any other format makes ParseExact throw FormatException.
                checkDate = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss",CultureInfo.CurrentCulture);
            }

            // Suppressed for four months after the stored date: a date three months back plus four
            // months lies ahead, so false is returned; five months back has expired and the dialog
            // shows.
            if (isCheck.Equals(bool.TrueString) && checkDate.AddMonths(4) >= BridetraLibrary.GetDatetime_UtcLocal())
            {
                return false;
            }

            WarningWindow wd = new WarningWindow(windowMain);
            wd.Title = "Gia hạn thêm thời gian sử dụng";

            Grid grdContent = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb1 = new System.Windows.Controls.TextBlock() { Text = string.Format("Tài khoản của bạn đã hết hạn sử dụng!") };
            tb1.FontWeight = System.Windows.FontWeights.Bold;
            tb1.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
            tb1.Margin = new Thickness(0, 5, 0, 5);
            Grid.SetRow(tb1, 0);
            grdContent.Children.Add(tb1);

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // The body repeats the 30-day deletion rule from ThongBaoPhienBanGioiHan.
            var tb2 = new System.Windows.Controls.TextBlock() { Text = "Sau 30 ngày kể từ ngày hết hạn mọi dữ liệu (Hóa đơn, Email) liên quan tới tài khoản sẽ bị xóa khỏi hệ thống. Để gia hạn thêm thời gian sử dụng vui lòng nhấp chọn vào mục <Gia hạn ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!" };
            tb2.TextWrapping = System.Windows.TextWrapping.Wrap;
            Grid.SetRow(tb2, 1);
            grdContent.Children.Add(tb2);


            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb3 = new TextBlock();
            tb3.Margin = new Thickness(0, 10, 0, 10);
            var link3 = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            link3.Inlines.Add("Gia hạn ngay");
            link3.RequestNavigate += HyperLink_RequestNavigate_GiaHan;
            tb3.Inlines.Add(link3);
            Grid.SetRow(tb3, 2);
            grdContent.Children.Add(tb3);

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // chkAcceptStarter is the only handle to this box; nothing in this file reads it.
            var tb4 = new BridetraCheckBox() { Margin = new Thickness(0, 10, 0, 10), IsChecked = false, Content = "Không cần thông báo lại, tôi sẽ dùng gói Starter!", Name = "chkAcceptStarter" };
            Grid.SetRow(tb4, 3);
            grdContent.Children.Add(tb4);

            wd.grdMainControls.Children.Add(grdContent);

            wd.ShowInTaskbar = false;
            wd.ShowDialog();
            // True only on the path that displayed the dialog.
            return true;
        }

        /**
         * Thông báo sắp hết hạn sử dụng
         * --> Dành cho starter
         * -> Trên 3 ngày thì còn xuất hiện
         */
        public static bool ThongBaoSapHetHan(object windowMain)
        {
            // Mirrors ThongBaoSapHetDungLuong with the Starter keys and the same one-month window.
            var isCheck = BridetraLibrary.ReadValueFromXmlFile("IsShowLaterWarningStarter");
            if (string.IsNullOrEmpty(isCheck))
            {
                isCheck = bool.FalseString;
            }
            var date = BridetraLibrary.ReadValueFromXmlFile("DateShowLaterWarningStarter");
            // Two months back, so the default never suppresses: two months back plus one month is
            // still in the past.
            var checkDate = BridetraLibrary.GetDatetime_UtcLocal().AddMonths(-2);
            if (!string.IsNullOrEmpty(date))
            {
                checkDate = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
            }

            // Example: a date stored 10 days ago plus one month is ahead of now, so with the flag
            // "True" nothing is shown.
            if (isCheck.Equals(bool.TrueString) && checkDate.AddMonths(1) >= BridetraLibrary.GetDatetime_UtcLocal())
            {
                return false;
            }

            WarningWindow wd = new WarningWindow(windowMain);
            wd.Title = "Sắp hết thời gian sử dụng";

            Grid grdContent = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // PubSoNgayConSuDung is shown as given; this method does not check that it is
            // positive.
            var tb1 = new System.Windows.Controls.TextBlock() { Text= string.Format("Tài khoản của bạn còn {0} ngày sử dụng!", PublicVariable.PubSoNgayConSuDung) };
            tb1.FontWeight = System.Windows.FontWeights.Bold;
            tb1.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
            tb1.Margin = new Thickness(0, 5, 0, 5);
            Grid.SetRow(tb1, 0);
            grdContent.Children.Add(tb1);


            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb2 = new System.Windows.Controls.TextBlock() { Text = "Sau 30 ngày kể từ ngày hết hạn mọi dữ liệu (Hóa đơn, Email) liên quan đến tài khoản sẽ bị xóa khỏi hệ thống. Để gia hạn thêm thời gian sử dụng vui lòng nhấp chọn vào mục <Gia hạn ngay> phía dưới hoặc nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!" };
            tb2.TextWrapping = System.Windows.TextWrapping.Wrap;
            Grid.SetRow(tb2, 1);
            grdContent.Children.Add(tb2);


            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb3 = new TextBlock();
            tb3.Margin = new Thickness(0, 10, 0, 10);
            var link3 = new Hyperlink() { NavigateUri = new Uri(PublicVariable.PubConstLinkUpgrade) };
            link3.Inlines.Add("Gia hạn ngay");
            link3.RequestNavigate += HyperLink_RequestNavigate_GiaHan;
            tb3.Inlines.Add(link3);
            Grid.SetRow(tb3, 2);
            grdContent.Children.Add(tb3);

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // chkAcceptWarningStarter matches the IsShowLaterWarningStarter key read above; this
            // file only reads that key and never writes it.
            var tb4 = new BridetraCheckBox() { Margin = new Thickness(0, 10, 0, 10), IsChecked = false, Content = "Tôi đã hiểu không cần thông báo lại!", Name = "chkAcceptWarningStarter" };
            Grid.SetRow(tb4, 3);
            grdContent.Children.Add(tb4);

            wd.grdMainControls.Children.Add(grdContent);

            wd.ShowInTaskbar = false;
            wd.ShowDialog();
            // Always true after the dialog closes.
            return true;
        }

        /// <summary>
        /// A confirmation shown after a company has been set up; it has only two text rows and no
        /// link or check box.
        /// </summary>
        public static void ThongBaoDangTaoTaiKhoan(object windowMain)
        {
            WarningWindow wd = new WarningWindow(windowMain);
            wd.Title = "Hoàn thành khởi tạo công ty";

            Grid grdContent = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            // The headline reuses the red bold style of the warning dialogs even though its text
            // is a congratulation.
            var tb1 = new System.Windows.Controls.TextBlock() { Text = string.Format("Chúc mừng, bạn đã có thể tra cứu hóa đơn từ TCT!") };
            tb1.FontWeight = System.Windows.FontWeights.Bold;
            tb1.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
            tb1.Margin = new Thickness(0, 5, 0, 5);
            Grid.SetRow(tb1, 0);
            grdContent.Children.Add(tb1);

            grdContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            var tb2 = new System.Windows.Controls.TextBlock() { Text = string.Format("Để tra cứu hóa đơn cho công ty này từ TCT bạn vào tác vụ <Tra cứu HĐĐT> bên phía tay trái. Hãy nhấp nút <Thoát> để tiếp tục. Mọi vướng mắc xin nhấn nút <Liên hệ> để chat trực tiếp với nhân viên hỗ trợ!", PublicVariable.PubEmailRecevedInvoice) };
            tb2.TextWrapping = System.Windows.TextWrapping.Wrap;
            Grid.SetRow(tb2, 1);
            grdContent.Children.Add(tb2);

            // Only two rows are defined, indexes 0 and 1.
            wd.grdMainControls.Children.Add(grdContent);

            wd.ShowInTaskbar = false;
            wd.ShowDialog();
            // Returns once the user closes the modal dialog.
            return;
        }

        /**
         * 2.3 – Thông báo nâng cấp gói dịch vụ
         * --> Kiểm tra gói dịch vụ đang đăng ký cao hay thấp hơn rồi check menu
         * -> quyết định hiện hay không
         */
        public static bool CheckLimitedFunction(Bridetra.ZalneVia.DTO.Menu menuItem)
        {
            // Starts as "not limited", so a version matching none of the four branches leaves
            // every menu item available.
            var isLimited = false;
            // Only the flag for the current version is consulted; for example, a Basic user with
            // IsBasic false gets true, even if IsProfessional is true.
            if (PublicVariable.PubVersionCurrent == PublicVariable.BridetraEnumVersion.BridetraStarter)
            {
                if (!menuItem.IsStarter)
                {
                    isLimited = true;
                }
            }
            else if (PublicVariable.PubVersionCurrent == PublicVariable.BridetraEnumVersion.BridetraBasic)
            {
                if (!menuItem.IsBasic)
                {
                    isLimited = true;
                }
            }
            else if (PublicVariable.PubVersionCurrent == PublicVariable.BridetraEnumVersion.BridetraProfessional)
            {
                if (!menuItem.IsProfessional)
                {
                    isLimited = true;
                }
            }
            else if (PublicVariable.PubVersionCurrent == PublicVariable.BridetraEnumVersion.BridetraAdvance)
            {
                if (!menuItem.IsAdvance)
                {
                    isLimited = true;
                }
            }

            // True means the menu item is not part of the current plan.
            return isLimited;
        }

        /**
         * 2.3 – Thông báo nâng cấp gói dịch vụ
         * --> Kiểm hết hạn
         * -> Quyết định có hiện hay không
         */
        private static bool CheckExpirationDateFunction(Bridetra.ZalneVia.DTO.Menu menuItem)
        {
            // Expiry applies only to menu items marked IsDisabled.
            var bIsExpired = false;
            // The && short-circuits, so DisabledPrograms is not called for menu items whose
            // IsDisabled is false.
            if (menuItem.IsDisabled && BridetraLibrary.DisabledPrograms())
            {
                bIsExpired = true;
            }

            // True means the item is closed because the licence has lapsed.
            return bIsExpired;
        }

        /**
         * Kiểm tra và xuất thông báo bị giới hạn
         * - có liên quan đến nghiệp vụ 1.1 và nghiệp vụ 2.2
         */
        public static bool CheckDisabledFunction(object mainWindow, Bridetra.ZalneVia.DTO.Menu menuItem)
        {
            // Returns true only when the menu item is outside the current plan or closed by an
            // expired licence. In that case the upgrade dialog has already been shown. The inner
            // check is always true on first entry.
            var bIsShowMsg = false;
            // The || short-circuits, so the expiry check runs only when the plan check has not
            // already refused the item.
            if (CheckLimitedFunction(menuItem) || CheckExpirationDateFunction(menuItem))
            {
                if (!bIsShowMsg)
                {
                    bIsShowMsg = true;
                    // The dialog is modal, so this method returns only after the user closes it.
                    ThongBaoPhienBanGioiHan(mainWindow);
                }
            }

            // Callers should treat true as "block the menu action"; false means no dialog was
            // shown.
            return bIsShowMsg;
        }
    }
}
