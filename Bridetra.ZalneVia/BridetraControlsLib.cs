/*
 * Static helpers for Bridetra form controls. The first moves keyboard focus to a named input by
 * searching nested Grids recursively. The rest handle lookups for BridetraButtonLookup and
 * BridetraFilteredComboBox controls. DeclareSelectedItemEvent asks GetTableNameLookup which list
 * the control browses, opens a BrowserListWindow on that list and wires the control's own handler
 * to the window's selection event. CallSelectedItemEvent applies a chosen item to a filtered combo
 * box, first swapping in a new item list when one is given. The class holds no state, and each
 * call works only on the objects passed in.
 */
using Bridetra.Resource;
using Bridetra.ZalneVia.UserControlZalneVia;
using System;
using System.Windows;

namespace Bridetra.ZalneVia
{
    public static class BridetraControlsLib
    {
        /// <summary>
        /// Walks the grid's Children in order and calls Focus on a control at this level whose Name
        /// equals _ObjectName exactly, which is a case-sensitive match. Only Grid children are
        /// searched recursively, so controls inside other panels are never reached. Control types
        /// not listed below are skipped even when their name matches.
        /// </summary>
        public static void SetFocusControl(System.Windows.Controls.Grid _Grid, string _ObjectName)
        {
            foreach (object item in _Grid.Children)
            {
                bool isBreak = false;
                if (item is System.Windows.Controls.Grid)
                {
                    // A nested grid never sets isBreak, so this loop goes on after the recursive
                    // call even if the target was found there. When two grids hold the same name,
                    // each match gets Focus and the last one keeps it.
                    BridetraControlsLib.SetFocusControl(item as System.Windows.Controls.Grid, _ObjectName);
                }
                else if (item is Bridetra.Controls.BridetraTextBox)
                {
                    if ((item as Bridetra.Controls.BridetraTextBox).Name.Equals(_ObjectName))
                    {
                        (item as Bridetra.Controls.BridetraTextBox).Focus();
                        isBreak = true;
                    }
                }
                else if (item is Bridetra.Controls.BridetraCodeTextBox)
                {
                    if ((item as Bridetra.Controls.BridetraCodeTextBox).Name.Equals(_ObjectName))
                    {
                        (item as Bridetra.Controls.BridetraCodeTextBox).Focus();
                        isBreak = true;
                    }
                }
                else if (item is Bridetra.Controls.BridetraComboBox)
                {
                    if ((item as Bridetra.Controls.BridetraComboBox).Name.Equals(_ObjectName))
                    {
                        (item as Bridetra.Controls.BridetraComboBox).Focus();
                        isBreak = true;
                    }
                }
                else if (item is BridetraFilteredComboBox)
                {
                    if ((item as BridetraFilteredComboBox).Name.Equals(_ObjectName))
                    {
                        (item as BridetraFilteredComboBox).Focus();
                        isBreak = true;
                    }
                }
                else if (item is Bridetra.Controls.BridetraDatePicker)
                {
                    if ((item as Bridetra.Controls.BridetraDatePicker).Name.Equals(_ObjectName))
                    {
                        (item as Bridetra.Controls.BridetraDatePicker).Focus();
                        isBreak = true;
                    }
                }
                else if (item is Bridetra.Controls.BridetraTimePicker)
                {
                    if ((item as Bridetra.Controls.BridetraTimePicker).Name.Equals(_ObjectName))
                    {
                        (item as Bridetra.Controls.BridetraTimePicker).Focus();
                        isBreak = true;
                    }
                }
                else if (item is System.Windows.Controls.DataGrid)
                {
                    if ((item as System.Windows.Controls.DataGrid).Name.Equals(_ObjectName))
                    {
                        (item as System.Windows.Controls.DataGrid).Focus();
                        isBreak = true;
                    }
                }
                else if (item is System.Windows.Controls.Button)
                {
                    if ((item as System.Windows.Controls.Button).Name.Equals(_ObjectName))
                    {
                        (item as System.Windows.Controls.Button).Focus();
                        isBreak = true;
                    }
                }

                // Stops scanning this level after a match, while an outer level still scans its
                // remaining children.
                if (isBreak) break;
            }
        }

        /// <summary>
        /// Hàm khai báo sự kiện cho phép chọn item từ lookup.
        /// </summary>
        /// <param name="ctr"></param> control dùng để gọi lookup.
        public static void DeclareSelectedItemEvent(Object ctr)
        {
            // GetTableNameLookup runs before the type checks below. A null ctr therefore fails
            // there with a NullReferenceException, and a control of any other type still gets a
            // window opened on the enum's default table name.
            BrowserListWindow _BrowserListWindow = new BrowserListWindow(GetTableNameLookup(ctr), PublicVariable.BridetraEnumBrowserListType.window, true);
            // This is an exact type comparison, so a subclass of either control matches neither
            // branch and the window opens with no handler attached.
            if (ctr.GetType() == typeof(BridetraButtonLookup))
            {
                _BrowserListWindow.Viewmodel.SelectedItemLookupEvent += (ctr as BridetraButtonLookup).Viewmodel_SelectedItemLookupEvent;
            }
            else if (ctr.GetType() == typeof(BridetraFilteredComboBox))
            {
                _BrowserListWindow.Viewmodel.SelectedItemLookupEvent += (ctr as BridetraFilteredComboBox).Viewmodel_SelectedItemLookupEvent;
            }
            // Show is non-modal and returns at once; the selection reaches the control later
            // through the subscribed handler.
            _BrowserListWindow.Show();
        }

        /// <summary>
        /// Hàm lấy ra tên Bảng dùng cho lookup
        /// </summary>
        /// <param name="ctr"></param> Control dùng cho lookup (lấy ra tên Bảng dùng cho các Control này).
        /// <returns></returns> Tên bảng dùng cho lookup.
        public static PublicVariable.BridetraEnumListName GetTableNameLookup(Object ctr)
        {
            // Using new on an enum yields its zero value, which is what gets returned when ctr is
            // neither exact type.
            PublicVariable.BridetraEnumListName _TableName = new PublicVariable.BridetraEnumListName();
            if (ctr.GetType() == typeof(BridetraButtonLookup))
            {
                // For a button lookup, the table name is read from its ComboBoxFilter member.
                _TableName = (ctr as BridetraButtonLookup).ComboBoxFilter.TableName;
            }
            else if (ctr.GetType() == typeof(BridetraFilteredComboBox))
            {
                _TableName = (ctr as BridetraFilteredComboBox).TableName;
            }
            return _TableName;
        }

        /// <summary>
        /// Hàm khi có item được chọn từ lookup.
        /// </summary>
        /// <param name="ctr"></param> Control đã gọi đến lookup.
        /// <param name="oSelectedItem"></param> dữ liệu của item vừa được lựa chọn.
        public static void CallSelectedItemEvent(BridetraFilteredComboBox ctr, Object oSelectedItem, Object oList = null)
        {
            // A null selection only shows a warning box, titled from the current resource string
            // MSG_Title_Notification, and leaves the control unchanged.
            if (oSelectedItem == null)
            {
                System.Windows.MessageBox.Show("Không chọn được danh mục!", Bridetra.Lib.BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (oList != null)
            {
                // The change event is raised for any non-null oList, whatever the type checks
                // below find. A list of an unlisted type raises the event but keeps the old
                // ItemsSource.
                ctr.RaiseChangeSourceListEvent(oList);
                if (oList is System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.DoiTuong>)
                {
                    // Each branch casts oList to the type just tested and assigns that same
                    // object. The chain only decides whether the list is assigned at all.
                    ctr.ItemsSource = oList as System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.DoiTuong>;
                }
                else if (oList is System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.TuyenDuong>)
                {
                    ctr.ItemsSource = oList as System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.TuyenDuong>;
                }
                else if (oList is System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.DoiTac>)
                {
                    ctr.ItemsSource = oList as System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.DoiTac>;
                }
                else if (oList is System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.TienTe>)
                {
                    ctr.ItemsSource = oList as System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.TienTe>;
                }
                else if (oList is System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.DauViec>)
                {
                    ctr.ItemsSource = oList as System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.DauViec>;
                }
                else if (oList is System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.DauXe>)
                {
                    ctr.ItemsSource = oList as System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.DauXe>;
                }
                else if (oList is System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.ChucVu>)
                {
                    ctr.ItemsSource = oList as System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.ChucVu>;
                }
                else if (oList is System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.BoPhan>)
                {
                    ctr.ItemsSource = oList as System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.BoPhan>;
                }
                else if (oList is System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.NguonKhach>)
                {
                    ctr.ItemsSource = oList as System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.NguonKhach>;
                }
                else if (oList is System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.NhanVien>)
                {
                    ctr.ItemsSource = oList as System.Collections.ObjectModel.ObservableCollection<Bridetra.ZalneVia.DTO.NhanVien>;
                }
                else if (oList is System.Collections.ObjectModel.ObservableCollection<Bridetra.Resource.MergerList>)
                {
                    ctr.ItemsSource = oList as System.Collections.ObjectModel.ObservableCollection<Bridetra.Resource.MergerList>;
                }
                else if (oList is System.Collections.ObjectModel.ObservableCollection<Bridetra.Resource.FieldFilter>)
                {
                    ctr.ItemsSource = oList as System.Collections.ObjectModel.ObservableCollection<Bridetra.Resource.FieldFilter>;
                }

            }
            // Written after any ItemsSource swap, so the value and text apply against the new
            // list. Both come from ToString; for example, a string selection "A1" sets both
            // SelectedValue and Text to "A1".
            ctr.SelectedValue = oSelectedItem.ToString();
            ctr.Text = oSelectedItem.ToString();
        }
    }
}
