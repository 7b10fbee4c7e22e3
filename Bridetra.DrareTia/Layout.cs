using Bridetra.Controls;
using Bridetra.Resource;
using Bridetra.ZalneVia.UserControlZalneVia;
using Bridetra.DrareTia.ViewModel;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrowserListWindow = Bridetra.ZalneVia.BrowserListWindow;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Builds the list grid and the editor fields of DrareTia's own list (the user list, whose view
    /// model is DrareTia's QuanLyNguoiDungViewModel). Every other list is ZalneVia's and is built by
    /// Bridetra.ZalneVia.Layout.
    /// </summary>
    public class Layout
    {
        #region Browser Window
        /// <summary>
        /// Builds the columns of the list grid. DrareTia's user list shows the login name already
        /// decrypted in Ten_Dang_Nhap.
        /// </summary>
        public static void LoadStructureDataGridBrowser(BrowserListWindow w, string selectedItem = "")
        {
            if (w.ListNameWindow != PublicVariable.BridetraEnumListName.UserList)
            {
                Bridetra.ZalneVia.Layout.LoadStructureDataGridBrowser(w, selectedItem);
                return;
            }
            w.dtgMain.Columns.Clear();
            CreateColumnOnGridBrowserWindow(w, "Ten_Hien_Thi", "Tên hiển thị", 130);
            CreateColumnOnGridBrowserWindow(w, "Ten_Dang_Nhap", "Tên đăng nhập", 110);
            CreateColumnOnGridBrowserWindow(w, "Dia_Chi", "Địa chỉ", 250);
            CreateColumnOnGridBrowserWindow(w, "Email", "Email", 180);
            CreateColumnOnGridBrowserWindow(w, "Dien_Thoai", "Điện thoại", 100);
            CreateColumnOnGridBrowserWindow(w, "Ten_Role", "Nhóm", 130);
            CreateColumnOnGridBrowserWindow(w, "Ghi_Chu", "Ghi chú", 250);
        }

        /// <summary>
        /// One text column per field; the binding path is what the filter dialog offers and reads.
        /// </summary>
        private static void CreateColumnOnGridBrowserWindow(BrowserListWindow w, string pathBinding, string header, int width)
        {
            Binding binding = new Binding(pathBinding) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            System.Windows.Controls.DataGridTextColumn col = new System.Windows.Controls.DataGridTextColumn
            {
                Header = header,
                Binding = binding,
                Width = width
            };
            w.dtgMain.Columns.Add(col);
        }
        #endregion

        #region Editor Window
        /// <summary>
        /// Builds the editor fields of the user list. The password fields are shown only when a
        /// user is created (an edit does not change the password); the e-mail is read-only once
        /// verified. The role combo (cbTen_Role) is filled afterwards by DrareTiaLib.ShowDataComboBox.
        /// </summary>
        public static void LoadStructureGridEditor(EditorListWindow w)
        {
            w.grdMainControls.Children.Clear();
            w.grdMainControls.RowDefinitions.Clear();
            if (w.ListNameWindow != PublicVariable.BridetraEnumListName.UserList)
                return;
            QuanLyNguoiDungViewModel vm = w.Viewmodel as QuanLyNguoiDungViewModel;
            Visibility visPassword = w.EnumDataAction == PublicVariable.BridetraEnumDataAction.CREATED_DATA ? Visibility.Visible : Visibility.Collapsed;
            CreateControlOnEditWindow(w, 0, "Ten_Dang_Nhap", "Tên đăng nhập", Visibility.Visible, false);
            CreateControlOnEditWindow(w, 1, "Mat_Khau", "Mật khẩu", visPassword, false);
            CreateControlOnEditWindow(w, 2, "Lai_Mat_Khau", "Nhập lại mật khẩu", visPassword, false);
            CreateControlOnEditWindow(w, 3, "Ten_Hien_Thi", "Tên hiển thị", Visibility.Visible, false);
            CreateControlOnEditWindow(w, 4, "Dia_Chi", "Địa chỉ", Visibility.Visible, false);
            CreateControlOnEditWindow(w, 5, "Dien_Thoai", "Điện thoại", Visibility.Visible, false);
            CreateControlOnEditWindow(w, 6, "Email", "Email", Visibility.Visible, vm != null && vm.IsVerified);

            Style styCbo = w.TryFindResource("MaterialDesignFloatingHintComboBox") as Style;
            BridetraFilteredComboBox cbo = new BridetraFilteredComboBox
            {
                Name = "cbTen_Role",
                DisplayMemberPath = "Ten_Role",
                IsEditable = true,
                IsTextSearchEnabled = true,
                StaysOpenOnEdit = true,
                Height = 50,
                Margin = new Thickness(5, 5, 15, 5),
                TableName = PublicVariable.BridetraEnumListName.ROLE
            };
            Style cboStyle = new Style(typeof(ComboBox), styCbo);
            cboStyle.Setters.Add(new Setter(HintAssist.HintProperty, "Quyền"));
            cbo.Style = cboStyle;
            cbo.SetBinding(ComboBox.ItemsSourceProperty, new Binding("ListRole"));
            cbo.SetBinding(ComboBox.SelectedItemProperty, new Binding("SelectedRole") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            AddRow(w, cbo, 7, false);

            Style styTbx = w.TryFindResource("MaterialDesignFloatingHintTextBox") as Style;
            BridetraTextBoxArea txtGhiChu = new BridetraTextBoxArea
            {
                Name = "txtGhi_Chu",
                Margin = new Thickness(5, 5, 15, 5),
                TextWrapping = TextWrapping.Wrap,
                AcceptsReturn = true,
                MinHeight = 60,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            Style areaStyle = new Style(typeof(TextBox), styTbx);
            areaStyle.Setters.Add(new Setter(HintAssist.HintProperty, "Ghi chú"));
            txtGhiChu.Style = areaStyle;
            txtGhiChu.SetBinding(TextBox.TextProperty, new Binding("Ghi_Chu") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            AddRow(w, txtGhiChu, 8, true);
        }

        /// <summary>
        /// A text field named "txt" + its binding path (BridetraControlsLib.SetFocusControl finds it
        /// by that name), with its hint.
        /// </summary>
        private static void CreateControlOnEditWindow(EditorListWindow w, int posRow, string pathBinding, string hintProperty, Visibility isVisible, bool isReadonly)
        {
            Style styTbx = w.TryFindResource("MaterialDesignFloatingHintTextBox") as Style;
            BridetraTextBox txt = new BridetraTextBox
            {
                Name = "txt" + pathBinding,
                Height = 50,
                Margin = new Thickness(5, 5, 15, 5),
                Visibility = isVisible,
                IsReadOnly = isReadonly
            };
            Style tbx = new Style(typeof(TextBox), styTbx);
            tbx.Setters.Add(new Setter(HintAssist.HintProperty, hintProperty));
            txt.Style = tbx;
            txt.SetBinding(TextBox.TextProperty, new Binding(pathBinding) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            AddRow(w, txt, posRow, false);
        }

        private static void AddRow(EditorListWindow w, FrameworkElement control, int posRow, bool isStar)
        {
            Grid grid = new Grid { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = isStar ? VerticalAlignment.Stretch : VerticalAlignment.Top };
            grid.Children.Add(control);
            RowDefinition row = new RowDefinition();
            if (!isStar)
                row.Height = new GridLength(0, GridUnitType.Auto);
            w.grdMainControls.RowDefinitions.Add(row);
            Grid.SetRow(grid, posRow);
            w.grdMainControls.Children.Add(grid);
        }
        #endregion
    }
}
