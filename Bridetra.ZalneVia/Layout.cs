/*
 * Builds two kinds of screen at run time from fixed field lists, choosing the list by the window's
 * ListNameWindow value: the columns of a browser window's data grid and the input controls of an
 * editor window. For browsing, LoadStructureDataGridBrowser clears the grid, adds one bound column
 * per field through CreateControlOnGridBrowserWindow, then gives every column shared cell, header
 * and text styles. For editing, LoadStructureGridEditor clears grdMainControls and calls the
 * CreateControlOnEditWindow overloads. Every overload passes its arguments on to the longest one,
 * which wraps each control in its own Grid, appends one row definition to the panel and places the
 * wrapper at the given row. Each control's binding has a property path and no explicit source, so
 * it resolves against the inherited DataContext, and edits reach that source on every change. Two
 * static helpers at the end bind numeric grid columns and text boxes with a format and, for text
 * boxes, a converter.
 */
using Bridetra.Controls;
using Bridetra.Resource;
using Bridetra.ZalneVia.UserControlZalneVia;
using MaterialDesignThemes.Wpf;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Bridetra.ZalneVia.ViewModel;

namespace Bridetra.ZalneVia
{
    /// <summary>
    /// The class holds no fields, so each builder depends only on the window passed in, and calling
    /// one again rebuilds that window's layout from its current ListNameWindow and action.
    /// </summary>
    public class Layout
    {
        #region Browser Window
        /// <summary>
        /// A ListNameWindow value that matches none of the branches leaves the grid with no
        /// columns. Columns appear in call order, and each is given a header text and a width in
        /// device-independent units.
        /// </summary>
        public static void LoadStructureDataGridBrowser(BrowserListWindow w, string selectedItem = "")
        {
            // Clearing first keeps a second load, for example after the list type changes, from
            // appending a duplicate set of columns after the old ones.
            w.dtgMain.Columns.Clear();

            if (w.ListNameWindow == PublicVariable.BridetraEnumListName.TienTe)
            {
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ma_Tien_Te", "Mã tiền tệ", 80);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Tien_Te", "Tên tiền tệ", 180);
                // The exchange rate goes through the shared exchange-rate format string, which
                // becomes the column binding's StringFormat, so the grid shows the rate formatted
                // while the underlying value is unchanged.
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ty_Gia", "Tỷ giá", 80,PublicVariable.PubStrFormatExchangeRate);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ghi_Chu", "Ghi chú", 250);
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.DoiTuong)
            {
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Doi_Tuong", "Tên đối tượng", 300);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ma_Doi_Tuong", "Tên đối tượng", 120);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Dia_Chi", "Địa chỉ", 350);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ma_So_Thue", "Mã số thuế", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Tel", "Điện thoại", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Zalo", "Id Zalo", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Link_Zalo", "Link nhóm Zalo", 150);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Email", "Email", 170);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Website", "Website", 120);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Doi_Tuong1", "Thương hiệu", 120);
                // The composite format "{0:dd/MM/yyyy}" renders the contact date as a two-digit
                // day, two-digit month and four-digit year separated by slashes, which is the only
                // date column in these grids.
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ngay_Bdau_Qhe", "Ngày liên hệ", 100, "{0:dd/MM/yyyy}");
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Loai1", "Phân loại", 200);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ghi_Chu", "Ghi chú", 280);
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.DoiTac)
            {
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ho_Ten", "Họ tên", 150);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Dia_Chi", "Địa chỉ", 350);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Tel", "Điện thoại", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Zalo", "Id Zalo", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Email", "Email", 170);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Dtuong", "Công ty", 220);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Cvu", "Chức vụ", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Link_Face", "Link Facebook", 150);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ghi_Chu", "Ghi chú", 280);
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.QuanLyNguoiDung)
            {
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Hien_Thi", "Tên hiển thị", 130);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Dn_Decry", "Tên đăng nhập", 110);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Dia_Chi", "Địa chỉ", 250);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Email", "Email", 180);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Dien_Thoai", "Điện thoại", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Role", "Nhóm", 130);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ghi_Chu", "Ghi chú", 250);
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.QuanLyCongTy)
            {
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ma_So_Thue", "Mã số thuế", 110);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Cong_Ty", "Tên công ty", 450);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Dia_Chi", "Địa chỉ", 250);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Dien_Thoai", "Điện thoại", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ghi_Chu", "Ghi chú", 250);
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.NguonKhach)
            {
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Nguon_Khach", "Nguồn khách hàng", 250);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ghi_Chu", "Ghi chú", 350);
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.ChucVu)
            {
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Chuc_Vu", "Chức vụ", 200);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ghi_Chu", "Ghi chú", 350);
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.BoPhan)
            {
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Bo_Phan", "Bộ phận", 200);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ghi_Chu", "Ghi chú", 350);
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.NhanVien)
            {
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ma_Nhan_Vien", "Mã số", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Nhan_Vien", "Họ và tên", 150);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Dia_Chi1", "Địa chỉ", 350);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Tel", "Điện thoại", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Zalo", "Id Zalo", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Email", "Email", 170);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Bphan", "Bộ phận", 150);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Cvu", "Chức vụ", 150);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ghi_Chu", "Ghi chú", 350);
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.TuyenDuong)
            {
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ma_Tuyen", "Tuyến đường", 150);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Tuyen", "Tuyến đường", 250);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ghi_Chu", "Ghi chú", 350);
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.DauXe)
            {
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Bien_So", "Biển số", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Xe", "Mô tả", 180);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "So_Nghe", "Số nghế", 80);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Chung_Loai", "Chủng loại", 100);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Lai_Xe", "Tên lái xe", 120);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Loai1", "Phân loại", 150);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ghi_Chu", "Ghi chú", 350);
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.DauViec)
            {
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Dau_Viec", "Công việc", 250);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ten_Loai_Dviec", "Loại công việc", 200);
                CreateControlOnGridBrowserWindow(w, PublicVariable.BridetraEnumControlType.TextBox, "Ghi_Chu", "Ghi chú", 350);
            }

            // The cell, header and text styles are created once per load and shared by every
            // column built above, instead of one set per column.
            Style styDataGridCell = new Style(typeof(DataGridCell));
            styDataGridCell.Setters.Add(new Setter(DataGridCell.BackgroundProperty, System.Windows.Media.Brushes.White));
            styDataGridCell.Setters.Add(new Setter(DataGridCell.ForegroundProperty, System.Windows.Media.Brushes.Black));
            styDataGridCell.Setters.Add(new Setter(DataGridCell.BorderThicknessProperty, new Thickness(0)));
            styDataGridCell.Setters.Add(new Setter(DataGridCell.VerticalContentAlignmentProperty, VerticalAlignment.Stretch));
            styDataGridCell.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));

            // The DataTrigger reads IsSelected from the nearest DataGridRow ancestor (level 1), so
            // every cell of a selected row takes the highlight brush, not only the cell that was
            // clicked.
            var trigSelectedCell = new DataTrigger
            {
                Binding = new Binding("IsSelected")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor,
                        typeof(DataGridRow), 1)
                },
                Value = true
            };
            // FindResource throws if "BridetraColorGridSelectedRow" is missing from application
            // resources, so this resource must be defined before the grid is built.
            trigSelectedCell.Setters.Add(new Setter(DataGridCell.BackgroundProperty,
                Application.Current.FindResource("BridetraColorGridSelectedRow")));

            // This is a property trigger on the cell itself; IsKeyboardFocusWithin is also true
            // while focus sits in an editing element inside the cell, so the border stays during
            // editing.
            var trigFocusedCell = new Trigger
            {
                Property = UIElement.IsKeyboardFocusWithinProperty,
                Value = true
            };
            // The thickness overrides the base setter's zero; both thickness and brush are needed
            // for the orange border to be visible.
            trigFocusedCell.Setters.Add(new Setter(DataGridCell.BorderThicknessProperty, new Thickness(1)));
            trigFocusedCell.Setters.Add(new Setter(DataGridCell.BorderBrushProperty, System.Windows.Media.Brushes.Orange));

            // The two triggers set different properties, background and border, so a selected
            // row's focused cell shows both effects and the order of adding them does not change
            // the result.
            styDataGridCell.Triggers.Add(trigSelectedCell);
            styDataGridCell.Triggers.Add(trigFocusedCell);

            // Header text is centred while cell text is left-aligned by the TextBlock style below.
            Style styDataGridHeader = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            styDataGridHeader.Setters.Add(new Setter(System.Windows.Controls.Primitives.DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));

            // ElementStyle styles the TextBlock a text column shows when a cell is not in edit
            // mode, giving it vertical centring, left alignment and a 3-unit padding.
            Style styTextBlock = new Style(typeof(TextBlock));
            styTextBlock.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
            styTextBlock.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left));
            styTextBlock.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(3)));

            // The styles are applied after all columns exist, so every column added by the
            // branches above receives them; running this before the branches would style nothing.
            foreach (DataGridColumn col in w.dtgMain.Columns)
            {
                col.CellStyle = styDataGridCell;
                col.HeaderStyle = styDataGridHeader;
                (col as MaterialDesignThemes.Wpf.DataGridTextColumn).ElementStyle = styTextBlock;
            }
        }
        #endregion

        #region Editor Window
        /// <summary>
        /// Each branch casts w.Viewmodel to the view model of its list before passing a list as a
        /// combo's items, so the window must carry a view model of that type or the cast throws
        /// InvalidCastException. Row numbers are given in call order from 0 because each call
        /// appends exactly one row definition.
        /// </summary>
        public static void LoadStructureGridEditor(EditorListWindow w)
        {
            // Removes the field wrappers from an earlier build so that the new controls are the
            // only children of the panel.
            w.grdMainControls.Children.Clear();

            if (w.ListNameWindow == PublicVariable.BridetraEnumListName.TienTe)
            {
                // The code field uses the TextBoxCode type, which builds a BridetraCodeTextBox
                // instead of the plain text box used for names.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxCode, 0, "Ma_Tien_Te", "Mã tiền tệ");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 1, "Ten_Tien_Te", "Tên tiền tệ");
                // TextBoxNumber puts the exchange-rate format on the binding, so the box shows the
                // rate formatted as in the browser grid.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxNumber, 2, "Ty_Gia", "Tỷ giá", PublicVariable.PubStrFormatExchangeRate);
                // The notes field uses TextBoxArea, the only type whose row is not Auto, so it
                // takes whatever height remains below the other fields.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxArea, 3, "Ghi_Chu", "Ghi chú");
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.DoiTuong)
            {
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxCode, 0, "Ma_Doi_Tuong", "Mã");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 1, "Ten_Doi_Tuong", "Tên đối tượng");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 2, "Ten_Doi_Tuong1", "Thương hiệu");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 3, "Dia_Chi", "Địa chỉ");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 4, "Ma_So_Thue", "Mã số thuế");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 5, "Tel", "Điện thoại");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 6, "Zalo", "Id Zalo");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 7, "Email", "Email");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 8, "Link_Zalo", "Link nhóm liên lạc Zalo");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 9, "Website", "Website");
                // TextBoxDateTime builds a date picker bound through SelectedDate instead of Text.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxDateTime, 10, "Ngay_Bdau_Qhe", "Ngày bắt đầu giao dịch");
                // The combo's selection is bound to SelectedPhanLoai on the data context, its
                // items come from the view model's ListPhanLoai, it shows each item's Ten_Loai,
                // and DoiTuong_Loai is stored on the combo as its TableName.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.ComboBoxSearch, 11, "SelectedPhanLoai", "Phân loại","", "Ten_Loai", PublicVariable.BridetraEnumListName.DoiTuong_Loai,((DoiTuongViewModel)w.Viewmodel).ListPhanLoai);
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxArea, 12, "Ghi_Chu", "Ghi chú");
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.DoiTac)
            {
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 0, "Ho_Ten", "Họ tên");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 1, "Dia_Chi", "Địa chỉ giao dịch");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 2, "Dia_Chi1", "Chỗ ở hiện nay");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 3, "Tel", "Điện thoại");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 4, "Zalo", "Id Zalo");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 5, "Email", "Email");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 6, "Link_Face", "Link Facebook");
                // The company and position combos follow the same pattern, one bound to
                // SelectedDoiTuong showing Ten_Doi_Tuong and one to SelectedChucVu showing
                // Ten_Chuc_Vu, both with items taken from DoiTacViewModel.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.ComboBoxSearch, 7, "SelectedDoiTuong", "Công ty", "", "Ten_Doi_Tuong", PublicVariable.BridetraEnumListName.DoiTuong, ((DoiTacViewModel)w.Viewmodel).ListDoiTuong);
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.ComboBoxSearch, 8, "SelectedChucVu", "Chức vụ", "", "Ten_Chuc_Vu", PublicVariable.BridetraEnumListName.ChucVu, ((DoiTacViewModel)w.Viewmodel).ListChucVu);
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxArea, 9, "Ghi_Chu", "Ghi chú");
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.QuanLyNguoiDung)
            {
                // The user editor computes per-field read-only and visibility flags from the
                // window's disable and invisible lists, which must not be null because Contains is
                // called on them.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 0, "Ten_Dn_Decry", "Tên đăng nhập");
                // The password and confirmation fields are required when adding a user and
                // collapsed when editing one (the update does not change the password; that is
                // done by PasswordChange). Their rows are still created, and as Auto rows they
                // collapse to zero height.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 1, "Mat_Khau", "Mật khẩu","",w.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit ? Visibility.Collapsed : Visibility.Visible);
                // The confirmation field follows the same add/edit visibility rule as the password
                // field above it, so both are either shown or collapsed.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 2, "Lai_Mat_Khau", "Nhập lại mật khẩu", "", w.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit ? Visibility.Collapsed : Visibility.Visible);
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 3, "Ten_Hien_Thi", "Tên hiển thị");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 4, "Dia_Chi", "Địa chỉ");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 5, "Dien_Thoai", "Điện thoại");

                // Email becomes read-only when it is listed as disabled or when the view model
                // reports the user as verified; either condition alone is enough.
                bool isReadOnly = false;
                if (w.List_Field_Disable.Contains("Email") || ((QuanLyNguoiDungViewModel)w.Viewmodel).IsVerified){
                    isReadOnly = true;
                }
                // Email is collapsed only when it is named in the invisible list; its Auto row
                // then has zero height.
                Visibility vis = Visibility.Visible;
                if (w.List_Field_InVisible.Contains("Email"))
                {
                    vis = Visibility.Collapsed;
                }
                // The longest overload is called here because it is the only one that takes both a
                // visibility and a read-only flag.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 6, "Email", "Email", "", "",PublicVariable.BridetraEnumListName.None, vis, isReadOnly);

                // Both flags are reset before the role field so that the Email results do not
                // carry over to it.
                isReadOnly = false;
                if (w.List_Field_Disable.Contains("Ten_Role"))
                {
                    isReadOnly = true;
                }
                vis = Visibility.Visible;
                if (w.List_Field_InVisible.Contains("Ten_Role"))
                {
                    vis = Visibility.Collapsed;
                }
                // For combos the read-only flag is applied as IsEnabled = false, so a disabled
                // role list cannot be opened at all.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.ComboBoxSearch, 7, "SelectedRole", "Quyền", "", "Ten_Role", PublicVariable.BridetraEnumListName.Role, vis, isReadOnly, ((QuanLyNguoiDungViewModel)w.Viewmodel).ListRole);

                // The manager combo is built only when the selected user has a non-empty Id_Admin;
                // a null SelectedItem yields null through ?. and the field is skipped.
                if (!string.IsNullOrEmpty(((QuanLyNguoiDungViewModel)w.Viewmodel).SelectedItem?.Id_Admin))
                {
                    // The manager combo reuses the visibility and read-only flags computed for the
                    // role field, so hiding or disabling the role hides or disables it too.
                    CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.ComboBoxSearch, 8, "SelectedNguoiQuanLy", "Người quản lý", "", "Ten_Hien_Thi", PublicVariable.BridetraEnumListName.QuanLyNguoiDung, vis, isReadOnly, ((QuanLyNguoiDungViewModel)w.Viewmodel).ListNguoiQuanLy);
                }

                // When the manager field is skipped, only nine row definitions exist (indexes 0 to
                // 8). The Grid places a child whose row index is beyond the last row into the last
                // row, so the notes, given row 9, land in row 8, which is their own star row.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxArea, 9, "Ghi_Chu", "Ghi chú");
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.QuanLyCongTy)
            {
                // The company editor binds plain fields first, then the currency and language
                // combos, with the notes in the last row.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 0, "Ten_Cong_Ty", "Tên công ty");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 1, "Dia_Chi", "Địa chỉ");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 2, "Ma_So_Thue", "Mã số thuế");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 3, "Email", "Email");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 4, "Dien_Thoai", "Điện thoại");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 5, "Website", "Website");
                // No display member: the currency shows, and the filtered combo matches it, by its code (TienTe.ToString).
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.ComboBoxSearch, 6, "SelectedTienTe", "Đồng tiền hạch toán", "Ten_Tien_Te", "", PublicVariable.BridetraEnumListName.TienTe, ((QuanLyCongTyViewModel)w.Viewmodel).ListTienTe);
                // Languages are shown by their DisplayName, and the combo's TableName is Language.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.ComboBoxSearch, 7, "SelectedLanguage", "Ngôn ngữ mặc định", "", "DisplayName", PublicVariable.BridetraEnumListName.Language, ((QuanLyCongTyViewModel)w.Viewmodel).ListLanguage);
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxArea, 8, "Ghi_Chu", "Ghi chú");
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.NguonKhach)
            {
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 0, "Ten_Nguon_Khach", "Nguồn khách");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxArea, 1, "Ghi_Chu", "Ghi chú");
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.ChucVu)
            {
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 0, "Ten_Chuc_Vu", "Chức vụ");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxArea, 1, "Ghi_Chu", "Ghi chú");
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.BoPhan)
            {
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 0, "Ten_Bo_Phan", "Bộ phận");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxArea, 1, "Ghi_Chu", "Ghi chú");
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.NhanVien)
            {
                // The employee editor uses rows 0 to 20 in order. Its date fields use date
                // pickers, and its position and department combos take their items from
                // NhanVienViewModel.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxCode, 0, "Ma_Nhan_Vien", "Mã số");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 1, "Ten_Nhan_Vien", "Họ và tên");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 2, "Ten_Nhan_Vien1", "Bí danh");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxDateTime, 3, "Ngay_Sinh", "Ngày sinh");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 4, "Gioi_Tinh", "Giới tính");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 5, "Dia_Chi1", "Chỗ ở hiện nay");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 6, "Tel", "Điện thoại");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 7, "Zalo", "Số Zalo");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 8, "Email", "Email");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 9, "Ma_So_Thue", "Mã số thuế");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 10, "So_Cccd", "Số Cccd");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxDateTime, 11, "Ngay_Cap_Cccd", "Ngày cấp Cccd");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 12, "Noi_Cap_Cccd", "Nơi cấp Cccd");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 13, "Dia_Chi", "Địa chỉ thường chú");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 14, "So_Tk_Nh", "Tài khoản ngân hàng");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxDateTime, 15, "Ngay_Vao_Cty", "Ngày vào công ty");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxDateTime, 16, "Ngay_Ky_Hdld", "Ngày ký HĐLĐ");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxDateTime, 17, "Ngay_Ra_Cty", "Ngày nghỉ việc");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.ComboBoxSearch, 18, "SelectedChucVu", "Chức vụ", "", "Ten_Chuc_Vu", PublicVariable.BridetraEnumListName.ChucVu, ((NhanVienViewModel)w.Viewmodel).ListChucVu);
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.ComboBoxSearch, 19, "SelectedBoPhan", "Bộ phận", "", "Ten_Bo_Phan", PublicVariable.BridetraEnumListName.BoPhan, ((NhanVienViewModel)w.Viewmodel).ListBoPhan);
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxArea, 20, "Ghi_Chu", "Ghi chú");
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.TuyenDuong)
            {
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxCode, 0, "Ma_Tuyen", "Tuyến đường");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 1, "Ten_Tuyen", "Tuyến đường");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxArea, 2, "Ghi_Chu", "Ghi chú");
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.DauXe)
            {
                // The licence-plate field uses the code text box; the driver combo lists employees
                // by Ten_Nhan_Vien, and the category combo lists DauXe_Loai items by Ten_Loai.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxCode, 0, "Bien_So", "Biển số");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 1, "Ten_Xe", "Tên xe");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 2, "So_Nghe", "Số ghế");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 3, "Chung_Loai", "Chủng loại");
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.ComboBoxSearch, 4, "SelectedNhanVien", "Lái xe", "", "Ten_Nhan_Vien", PublicVariable.BridetraEnumListName.NhanVien,((DauXeViewModel)w.Viewmodel).ListNhanVien);
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.ComboBoxSearch, 5, "SelectedPhanLoai", "Phân loại", "", "Ten_Loai", PublicVariable.BridetraEnumListName.DauXe_Loai, ((DauXeViewModel)w.Viewmodel).ListPhanLoai);
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxArea, 6, "Ghi_Chu", "Ghi chú");
            }
            else if (w.ListNameWindow == PublicVariable.BridetraEnumListName.DauViec)
            {
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBox, 0, "Ten_Dau_Viec", "Công việc");
                // The work-type combo's items come from DauViecViewModel.ListPhanLoai and it shows
                // Ten_Loai, with DauViec_Loai as its TableName.
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.ComboBoxSearch, 1, "SelectedPhanLoai", "Phân loại", "", "Ten_Loai", PublicVariable.BridetraEnumListName.DauViec_Loai, ((DauViecViewModel)w.Viewmodel).ListPhanLoai);
                CreateControlOnEditWindow(w, PublicVariable.BridetraEnumControlType.TextBoxArea, 2, "Ghi_Chu", "Ghi chú");
            }
        }
        #endregion

        #region Common process
        /// <summary>
        /// Only the TextBox and CheckBox control types produce a column; any other type returns
        /// without adding anything to the grid.
        /// </summary>
        private static void CreateControlOnGridBrowserWindow(BrowserListWindow w, PublicVariable.BridetraEnumControlType controlType, string pathBinding, string hintProperty, int widthProperty, string strFormat = null)
        {
            // The binding has a path and no source, so each column reads the named property from
            // the row's item.
            Binding binding = new System.Windows.Data.Binding();
            binding.Path = new PropertyPath(pathBinding);
            // PropertyChanged pushes edits to the item immediately instead of waiting for the cell
            // to be committed or lose focus.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            // Only null leaves StringFormat unset; any other string, including an empty one, is
            // assigned to the binding.
            if (strFormat != null)
            {
                binding.StringFormat = strFormat;
            }

            if (controlType == PublicVariable.BridetraEnumControlType.TextBox)
            {
                // The Material Design text column is used so that the ElementStyle cast in the
                // styling loop finds the expected column type.
                MaterialDesignThemes.Wpf.DataGridTextColumn col = new MaterialDesignThemes.Wpf.DataGridTextColumn();
                col.Header = hintProperty;
                col.Binding = binding;
                // A negative width selects Auto sizing to the content; for example -1 gives an
                // Auto column, while 80 gives a fixed 80-unit column.
                if (widthProperty < 0)
                {
                    col.Width = new DataGridLength(0, DataGridLengthUnitType.Auto);
                }
                else
                {
                    col.Width = widthProperty;
                }
                w.dtgMain.Columns.Add(col);
            }
            else if (controlType == PublicVariable.BridetraEnumControlType.CheckBox)
            {
                // The check box column shares the text column's binding and width rules and
                // differs only in the column type.
                System.Windows.Controls.DataGridCheckBoxColumn col = new System.Windows.Controls.DataGridCheckBoxColumn();
                col.Header = hintProperty;
                col.Binding = binding;
                if (widthProperty < 0)
                {
                    col.Width = new DataGridLength(0, DataGridLengthUnitType.Auto);
                }
                else
                {
                    col.Width = widthProperty;
                }

                w.dtgMain.Columns.Add(col);
            }
        }

        /// <summary>
        /// The shortest form passes an empty format and so yields a visible, editable control with
        /// no combo settings.
        /// </summary>
        private static void CreateControlOnEditWindow(EditorListWindow w, PublicVariable.BridetraEnumControlType controlType, int posRow, string pathBinding, string hintProperty)
        {
            CreateControlOnEditWindow(w, controlType, posRow, pathBinding, hintProperty, "");
        }

        /// <summary>
        /// Calls with six arguments bind to this overload and not to the two below, because C#
        /// prefers a candidate that needs no default arguments.
        /// </summary>
        private static void CreateControlOnEditWindow(EditorListWindow w, PublicVariable.BridetraEnumControlType controlType, int posRow, string pathBinding, string hintProperty, string strFormat)
        {
            CreateControlOnEditWindow(w, controlType, posRow, pathBinding, hintProperty, strFormat, "", PublicVariable.BridetraEnumListName.None, Visibility.Visible, false);
        }

        /// <summary>
        /// This form lets a caller make a plain control read-only without giving combo or
        /// visibility arguments.
        /// </summary>
        private static void CreateControlOnEditWindow(EditorListWindow w, PublicVariable.BridetraEnumControlType controlType, int posRow, string pathBinding, string hintProperty,string strFormat, bool isReadonly = false)
        {
            CreateControlOnEditWindow(w, controlType, posRow, pathBinding, hintProperty, strFormat, "", PublicVariable.BridetraEnumListName.None, Visibility.Visible, isReadonly);
        }

        /// <summary>
        /// This form sets only the visibility and keeps the control editable; the password fields
        /// reach it through their Visibility argument.
        /// </summary>
        private static void CreateControlOnEditWindow(EditorListWindow w, PublicVariable.BridetraEnumControlType controlType, int posRow, string pathBinding, string hintProperty, string strFormat,Visibility isVisible = Visibility.Visible)
        {
            CreateControlOnEditWindow(w, controlType, posRow, pathBinding, hintProperty, strFormat, "", PublicVariable.BridetraEnumListName.None, isVisible, false);
        }

        /// <summary>
        /// This form is for combos: it passes a display member, a table name and an item list, and
        /// keeps the control visible and enabled.
        /// </summary>
        private static void CreateControlOnEditWindow(EditorListWindow w, PublicVariable.BridetraEnumControlType controlType, int posRow, string pathBinding, string hintProperty, string strFormat, string fieldNameDisplayComboBox, PublicVariable.BridetraEnumListName tableNameComboBox, object listSource = null)
        {
            CreateControlOnEditWindow(w, controlType, posRow, pathBinding, hintProperty, strFormat, fieldNameDisplayComboBox, tableNameComboBox, Visibility.Visible, false, listSource);
        }

        /// <summary>
        /// All other overloads end here. Each call creates one wrapper Grid holding the control,
        /// appends one row definition to grdMainControls and places the wrapper at posRow.
        /// FindResource throws if any of the four Material Design floating-hint styles is missing,
        /// and all four are looked up on every call.
        /// </summary>
        private static void CreateControlOnEditWindow(EditorListWindow w, PublicVariable.BridetraEnumControlType controlType, int posRow, string pathBinding, string hintProperty, string strFormat, string fieldNameDisplayComboBox, PublicVariable.BridetraEnumListName tableNameComboBox,Visibility isVisible,bool isReadonly, object listSource = null)
        {
            Style styTbx = (Style)w.FindResource("MaterialDesignFloatingHintTextBox");
            Style styCbo = (Style)w.FindResource("MaterialDesignFloatingHintComboBox");
            Style styTimePicker = (Style)w.FindResource("MaterialDesignFloatingHintTimePicker");
            Style styDatePicker = (Style)w.FindResource("MaterialDesignFloatingHintDatePicker");

            // The wrapper is top-aligned in its row; only the text area switches it to Stretch so
            // that it can fill a star row.
            Grid grid = new Grid();
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;
            grid.VerticalAlignment = VerticalAlignment.Top;
            // One binding is created per call and used by one control. Every property, such as
            // StringFormat, is set before SetBinding because WPF forbids changing a Binding once
            // it is in use.
            Binding binding = new System.Windows.Data.Binding();
            binding.Path = new PropertyPath(pathBinding);
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            /*TextBoxs*/
            if (controlType == PublicVariable.BridetraEnumControlType.TextBox)
            {
                // A hint containing "- Expan(" after its first character splits into a bound box
                // and a read-only suffix box. For the hint "Rate - Expan(Unit-kg)", the first
                // box's hint is "Rate ", the second box's hint is "Unit" and its fixed text is
                // "kg". The part in parentheses must contain a dash, or the length passed to
                // Substring is negative and it throws.
                if (hintProperty.IndexOf("- Expan(") > 0)
                {
                    //tach ra thanh 2 o textbox de hien thi
                    StackPanel stack = new StackPanel();
                    stack.Orientation = Orientation.Horizontal;
                    stack.HorizontalAlignment = HorizontalAlignment.Stretch;
                    stack.VerticalAlignment = VerticalAlignment.Stretch;

                    // The first box carries the binding and the editable value; its column
                    // definition is left at its default star width, so it takes the space the
                    // suffix does not use.
                    BridetraTextBox txt1 = new BridetraTextBox();
                    txt1.Name = "txt" + pathBinding;
                    txt1.SetBinding(TextBox.TextProperty, binding);

                    // A new style based on the Material Design one is built per control so that
                    // each box can carry its own hint text.
                    Style tbx11 = new Style(typeof(TextBox), styTbx);
                    tbx11.Setters.Add(new Setter(HintAssist.HintProperty, hintProperty.Substring(0, hintProperty.IndexOf("- Expan("))));
                    txt1.Style = tbx11;
                    txt1.VerticalAlignment = VerticalAlignment.Stretch;
                    txt1.HorizontalAlignment = HorizontalAlignment.Stretch;
                    txt1.Height = 50;
                    txt1.Margin = new Thickness(5, 5, 0, 5);
                    txt1.Visibility = isVisible;
                    txt1.IsReadOnly = isReadonly;
                    Grid.SetColumn(txt1, 0);
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { });
                    grid.Children.Add(txt1);

                    // The second box has no binding: it shows fixed text cut from the hint, is
                    // always read-only whatever isReadonly says, and sits in an Auto column.
                    BridetraTextBox txt2 = new BridetraTextBox();
                    txt2.Name = "txt" + pathBinding;

                    Style tbx12 = new Style(typeof(TextBox), styTbx);
                    // ph is the text between "- Expan(" and the last dash, and tt is the text
                    // between the last dash and the last closing parenthesis; the value 8 is the
                    // length of "- Expan(".
                    string ph = hintProperty.Substring(hintProperty.IndexOf("- Expan(") + 8, hintProperty.LastIndexOf("-") - hintProperty.IndexOf("- Expan(") - 8);
                    string tt = hintProperty.Substring(hintProperty.LastIndexOf("-") + 1, hintProperty.LastIndexOf(")") - hintProperty.LastIndexOf("-") - 1);
                    tbx12.Setters.Add(new Setter(HintAssist.HintProperty, ph));
                    txt2.Text = tt;
                    txt2.Style = tbx12;
                    txt2.Height = 50;
                    txt2.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.SandyBrown);
                    txt2.Padding = new Thickness(0, 0, 15, 0);
                    txt2.Margin = new Thickness(0, 5, 15, 5);
                    txt2.Visibility = isVisible;
                    txt2.IsReadOnly = true;
                    Grid.SetColumn(txt2, 1);
                    ColumnDefinition coldefi = new ColumnDefinition();
                    coldefi.Width = GridLength.Auto;
                    grid.ColumnDefinitions.Add(coldefi);
                    grid.Children.Add(txt2);
                }
                else
                {
                    // The common case: one bound text box whose floating hint is the whole hint
                    // string, with a fixed height of 50.
                    BridetraTextBox txt = new BridetraTextBox();
                    txt.Name = "txt" + pathBinding;
                    txt.SetBinding(TextBox.TextProperty, binding);
                    Style tbx = new Style(typeof(TextBox), styTbx);
                    tbx.Setters.Add(new Setter(HintAssist.HintProperty, hintProperty));
                    txt.Style = tbx;
                    txt.Height = 50;
                    txt.Margin = new Thickness(5, 5, 15, 5);
                    txt.Visibility = isVisible;
                    txt.IsReadOnly = isReadonly;
                    grid.Children.Add(txt);
                }
            }
            else if (controlType == PublicVariable.BridetraEnumControlType.TextBoxCode)
            {
                // This branch has the same layout as the plain text box but uses
                // BridetraCodeTextBox.
                BridetraCodeTextBox txt = new BridetraCodeTextBox();
                txt.Name = "txt" + pathBinding;
                txt.SetBinding(TextBox.TextProperty, binding);
                Style tbx = new Style(typeof(TextBox), styTbx);
                tbx.Setters.Add(new Setter(HintAssist.HintProperty, hintProperty));
                txt.Style = tbx;
                txt.Height = 50;
                txt.Margin = new Thickness(5, 5, 15, 5);
                txt.Visibility = isVisible;
                txt.IsReadOnly = isReadonly;
                grid.Children.Add(txt);
            }
            else if (controlType == PublicVariable.BridetraEnumControlType.TextBoxTime)
            {
                // The time picker is bound through SelectedTime, and the read-only flag is applied
                // as IsEnabled because the flag is set on the control's enabled state here.
                BridetraTimePicker txt = new BridetraTimePicker();
                txt.Name = "txt" + pathBinding;
                binding.StringFormat = strFormat;
                txt.SetBinding(TimePicker.SelectedTimeProperty, binding);
                Style tbx = new Style(typeof(TimePicker), styTimePicker);
                tbx.Setters.Add(new Setter(HintAssist.HintProperty, hintProperty));
                txt.Style = tbx;
                txt.Margin = new Thickness(5, 5, 15, 5);
                txt.Visibility = isVisible;
                txt.IsEnabled = !isReadonly;
                grid.Children.Add(txt);
            }
            else if (controlType == PublicVariable.BridetraEnumControlType.TextBoxDateTime)
            {
                // The date picker is bound through SelectedDate, and read-only likewise becomes
                // IsEnabled = false.
                BridetraDatePicker txt = new BridetraDatePicker();
                txt.Name = "txt" + pathBinding;
                binding.StringFormat = strFormat;
                txt.SetBinding(DatePicker.SelectedDateProperty, binding);
                Style tbx = new Style(typeof(DatePicker), styDatePicker);
                tbx.Setters.Add(new Setter(HintAssist.HintProperty, hintProperty));
                txt.Style = tbx;
                txt.Margin = new Thickness(5, 5, 15, 5);
                txt.Visibility = isVisible;
                txt.IsEnabled = !isReadonly;
                grid.Children.Add(txt);
            }
            else if (controlType == PublicVariable.BridetraEnumControlType.TextBoxNumber)
            {
                // The number box is a plain BridetraTextBox whose binding carries the caller's
                // format string; no converter is attached here.
                BridetraTextBox txt = new BridetraTextBox();
                txt.Name = "txt" + pathBinding;
                binding.StringFormat = strFormat;
                txt.SetBinding(TextBox.TextProperty, binding);
                Style tbx = new Style(typeof(TextBox), styTbx);
                tbx.Setters.Add(new Setter(HintAssist.HintProperty, hintProperty));
                txt.Style = tbx;
                txt.Height = 50;
                txt.Margin = new Thickness(5, 5, 15, 5);
                txt.Visibility = isVisible;
                txt.IsReadOnly = isReadonly;
                grid.Children.Add(txt);
            }
            else if (controlType == PublicVariable.BridetraEnumControlType.TextBoxArea)
            {
                // The text area wraps text, accepts Enter as a new line, shows a vertical scroll
                // bar only when needed and has no fixed height, so it grows to fill its star row.
                BridetraTextBoxArea txt = new BridetraTextBoxArea();
                txt.Name = "txt" + pathBinding;
                txt.SetBinding(TextBox.TextProperty, binding);
                Style tbx = new Style(typeof(TextBox), styTbx);
                tbx.Setters.Add(new Setter(HintAssist.HintProperty, hintProperty));
                txt.Style = tbx;
                txt.Margin = new Thickness(5, 5, 15, 5);
                txt.TextWrapping = TextWrapping.Wrap;
                txt.AcceptsReturn = true;
                txt.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                // BrushConverter turns the hex colour string into a brush for the area's light
                // background.
                var bc = new System.Windows.Media.BrushConverter();
                txt.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#EFFBFB");
                txt.Visibility = isVisible;
                txt.IsReadOnly = isReadonly;
                grid.VerticalAlignment = VerticalAlignment.Stretch;
                grid.Children.Add(txt);
            }
            else if (controlType == PublicVariable.BridetraEnumControlType.ComboBoxSearch)
            {
                // An ItemsSource binding with a Source and no path binds to the list object
                // itself; a null listSource leaves the combo with no items.
                BridetraFilteredComboBox cbo = new BridetraFilteredComboBox();
                cbo.SetBinding(ComboBox.ItemsSourceProperty, new Binding() { Source = listSource }); 
                // SelectedItem binds two-way by default in WPF, so choosing an item writes it to
                // the bound Selected… property on the data context.
                cbo.SetBinding(ComboBox.SelectedItemProperty, binding);
                // The name uses the display member, so the currency combo, which passes an empty
                // display member, is named just "cb".
                cbo.Name = "cb" + fieldNameDisplayComboBox;
                cbo.DisplayMemberPath = fieldNameDisplayComboBox;
                // An editable combo with text search lets typing match items by their display
                // text, and StaysOpenOnEdit keeps the drop-down open while typing.
                cbo.IsEditable = true;
                cbo.IsTextSearchEnabled = true;
                cbo.StaysOpenOnEdit = true;
                cbo.Height = 50;
                cbo.Margin = new Thickness(5, 5, 15, 5);

                Style cbo1 = new Style(typeof(ComboBox), styCbo);
                cbo1.Setters.Add(new Setter(HintAssist.HintProperty, hintProperty));
                cbo.Style = cbo1;
                // The table name is handed to BridetraFilteredComboBox as its TableName.
                cbo.TableName = tableNameComboBox;
                cbo.Visibility = isVisible;
                // As with the pickers, read-only is applied as IsEnabled = false, since the combo
                // has no separate read-only setting here.
                cbo.IsEnabled = !isReadonly;
                grid.Children.Add(cbo);
            }

            // A new RowDefinition defaults to one star; every type except the text area switches
            // it to Auto, so those rows fit their control and a collapsed control's row has zero
            // height.
            RowDefinition row = new RowDefinition();
            if (controlType != PublicVariable.BridetraEnumControlType.TextBoxArea)
            {
                row.Height = new GridLength(0, GridUnitType.Auto);
            }
            

            // The row is appended, not inserted, so posRow must match the call order for each
            // wrapper to land in the row created for it.
            w.grdMainControls.RowDefinitions.Add(row);
            // The row is set on the wrapper Grid, not on the control inside it, because the
            // wrapper is the child of grdMainControls.
            Grid.SetRow(grid, posRow);
            w.grdMainControls.Children.Add(grid);
        }
        #endregion

        #region number

        /// <summary>
        /// Configures an existing numeric grid column: the header, the width in units and a binding
        /// whose mode comes from the caller and whose StringFormat is the shared currency format.
        /// </summary>
        public static void SetFormatNumericTextColumnGrid(System.Windows.Controls.DataGridTextColumn colGrid, string pathBinding, string titleHeader, string strFormat, BindingMode bindingMode, int pWidth)
        {
            var binding = new Binding();
            binding.Path = new PropertyPath(pathBinding);
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Mode = bindingMode;
            binding.StringFormat = PublicVariable.PubStrFormatCurrency;

            colGrid.Header = titleHeader;
            colGrid.Binding = binding;
            colGrid.Width = pWidth;
        }

        /// <summary>
        /// Binds a text box two-way to a numeric property and attaches the converter that matches
        /// typeConvert: decimal for Money, integer for Int, foreign decimal for Foregin. Any other
        /// value leaves the binding with no converter.
        /// </summary>
        public static void SetFormatNumericTextBox(TextBox txtBox, string pathBinding, string strFormat, PublicVariable.BridetraEnumTypeNumberConvert typeConvert)
        {
            var binding = new Binding();
            binding.Path = new PropertyPath(pathBinding);
            binding.Mode = System.Windows.Data.BindingMode.TwoWay;
            binding.StringFormat = strFormat;

            if (typeConvert == PublicVariable.BridetraEnumTypeNumberConvert.Money)
            {
                BridetraDecimalConverter gmDecimal = new BridetraDecimalConverter();
                binding.Converter = gmDecimal;
            }
            else if (typeConvert == PublicVariable.BridetraEnumTypeNumberConvert.Int)
            {
                BridetraIntConverter gmInt = new BridetraIntConverter();
                binding.Converter = gmInt;
            }
            else if (typeConvert == PublicVariable.BridetraEnumTypeNumberConvert.Foregin)
            {
                BridetraDecimalForeignConverter gmForeign = new BridetraDecimalForeignConverter();
                binding.Converter = gmForeign;
            }
            // The trigger is set before BindingOperations.SetBinding because the binding cannot be
            // changed once applied; PropertyChanged sends each keystroke through the converter to
            // the source.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(txtBox, TextBox.TextProperty, binding);
        }
        #endregion
    }
}
