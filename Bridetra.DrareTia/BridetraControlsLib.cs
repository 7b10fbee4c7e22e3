/*
 * Static helpers that WPF windows call on their Bridetra input controls. SetFocusControl walks a
 * Grid's children and gives focus to a control of a known type whose Name matches. The lookup
 * helpers work as a pair. DeclareSelectedItemEvent uses GetTableNameLookup to read the control's
 * table, opens a lookup BrowserListWindow for that table, and attaches the control's
 * Viewmodel_SelectedItemEvent handler to the browser's view model. CallSelectedItemEvent then
 * handles the picked object: it reloads the combo box items from the table's model singleton,
 * rebinds SelectedItem and ItemsSource, and sets the selection.
 */
using System;
using Bridetra.Controls;
using System.Windows.Controls;
using Bridetra.DrareTia.DTO;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows;
using Bridetra.DrareTia.Model;
using Bridetra.ZalneVia.Model;
using TienTe = Bridetra.ZalneVia.DTO.TienTe;
using DoiTuong = Bridetra.ZalneVia.DTO.DoiTuong;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.ZalneVia.UserControlZalneVia;
using BrowserListWindow = Bridetra.ZalneVia.BrowserListWindow;
using TienTeViewModel = Bridetra.ZalneVia.ViewModel.TienTeViewModel;
using DoiTuongViewModel = Bridetra.ZalneVia.ViewModel.DoiTuongViewModel;
using Bridetra.DrareTia.ViewModel;
using Bridetra.Lib;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.DrareTia
{
    public static class BridetraControlsLib
    {
        /// <summary>
        /// Only Grid children are searched recursively, so controls inside other panels such as a
        /// StackPanel or Border are never reached. Name.Equals compares case-sensitively, so
        /// "txtMa" does not match "TxtMa". A null _ObjectName matches nothing, because Equals(null)
        /// is false.
        /// </summary>
        public static void SetFocusControl(Grid _Grid, string _ObjectName)
        {
            foreach (var element in _Grid.Children)
            {
                //Mặc định chưa tìm thấy
                bool isFound = false;

                //Nếu là Grid,...
                if (element is Grid)
                {
                    Grid g = element as Grid;
                    // The recursive call does not report a match back, so isFound stays false here
                    // and the outer loop goes on to later siblings even after a nested control has
                    // taken focus.
                    SetFocusControl(g, _ObjectName);
                }
                else if (element is BridetraTextBox)
                {
                    if ((element as BridetraTextBox).Name.Equals(_ObjectName))
                    {
                        (element as BridetraTextBox).Focus();
                        isFound = true;
                    }
                }
                else if (element is BridetraCodeTextBox)
                {
                    if ((element as BridetraCodeTextBox).Name.Equals(_ObjectName))
                    {
                        (element as BridetraCodeTextBox).Focus();
                        isFound = true;
                    }
                }
                else if (element is BridetraComboBox)
                {
                    if ((element as BridetraComboBox).Name.Equals(_ObjectName))
                    {
                        (element as BridetraComboBox).Focus();
                        isFound = true;
                    }
                }
                else if (element is BridetraFilteredComboBox)
                {
                    if ((element as BridetraFilteredComboBox).Name.Equals(_ObjectName))
                    {
                        (element as BridetraFilteredComboBox).Focus();
                        isFound = true;
                    }
                }
                else if (element is BridetraDatePicker)
                {
                    if ((element as BridetraDatePicker).Name.Equals(_ObjectName))
                    {
                        (element as BridetraDatePicker).Focus();
                        isFound = true;
                    }
                }
                else if (element is BridetraTimePicker)
                {
                    if ((element as BridetraTimePicker).Name.Equals(_ObjectName))
                    {
                        (element as BridetraTimePicker).Focus();
                        isFound = true;
                    }
                }
                else if (element is DataGrid)
                {
                    if ((element as DataGrid).Name.Equals(_ObjectName))
                    {
                        (element as DataGrid).Focus();
                        isFound = true;
                    }
                }
                else if (element is Button)
                {
                    if ((element as Button).Name.Equals(_ObjectName))
                    {
                        (element as Button).Focus();
                        isFound = true;
                    }
                }
                // This break only stops scanning the current Grid after a direct child matched.
                if (isFound)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// For EMPTY or any table other than TIEN_TE and DOI_TUONG, no case matches, yet the
        /// browser window is still built and shown with no handler attached.
        /// </summary>
        public static void DeclareSelectedItemEvent(object ctr)
        {
            BridetraEnumListName name = GetTableNameLookup(ctr);
            // The window must exist before the switch because the handler is attached to its
            // Viewmodel, which is cast to the view model type of the matching table.
            BrowserListWindow viewlistBrowser = new BrowserListWindow(name, BridetraEnumBrowserListType.LOOKUP, true);
            switch (name)
            {
                // The exact type comparison means a subclass of BridetraButtonLookup or
                // BridetraFilteredComboBox matches no branch and gets no handler.
                case BridetraEnumListName.TIEN_TE:
                    // Exact type comparison, so subclasses of BridetraButtonLookup or
                    // BridetraFilteredComboBox match no branch and get no handler.
                    if (ctr.GetType() == typeof(BridetraButtonLookup))
                        (viewlistBrowser.Viewmodel as TienTeViewModel).SelectedItemEvent += (ctr as BridetraButtonLookup).Viewmodel_SelectedItemEvent;
                    else if (ctr.GetType() == typeof(BridetraFilteredComboBox))
                        (viewlistBrowser.Viewmodel as TienTeViewModel).SelectedItemEvent += (ctr as BridetraFilteredComboBox).Viewmodel_SelectedItemEvent;
                    break;
                case BridetraEnumListName.DOI_TUONG:
                    if (ctr.GetType() == typeof(BridetraButtonLookup))
                        (viewlistBrowser.Viewmodel as DoiTuongViewModel).SelectedItemEvent += (ctr as BridetraButtonLookup).Viewmodel_SelectedItemEvent;
                    else if (ctr.GetType() == typeof(BridetraFilteredComboBox))
                        (viewlistBrowser.Viewmodel as DoiTuongViewModel).SelectedItemEvent += (ctr as BridetraFilteredComboBox).Viewmodel_SelectedItemEvent;
                    break;
            }
            // Show is non-modal and returns at once, so the selection reaches the control later
            // through the attached event, not through this method.
            viewlistBrowser.Show();
        }

        /// <summary>
        /// The comparison is against exact types, so any other type, including a subclass, yields
        /// EMPTY. A null ctr throws NullReferenceException at GetType.
        /// </summary>
        public static BridetraEnumListName GetTableNameLookup(object ctr)
        {
            //Mặc định là empty
            BridetraEnumListName name = BridetraEnumListName.EMPTY;
            if (ctr.GetType() == typeof(BridetraButtonLookup))
                name = (ctr as BridetraButtonLookup).TableName;
            else if (ctr.GetType() == typeof(BridetraFilteredComboBox))
                name = (ctr as BridetraFilteredComboBox).TableName;
            return name;
        }

        public static void CallSelectedItemEvent(BridetraFilteredComboBox ctr, object objectSelected)
        {
            // On a null selection, the method warns the user and leaves the control's list and
            // bindings unchanged.
            if (objectSelected == null)
            {
                MessageBox.Show("Không chọn được danh mục!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // If objectSelected is not the DTO type of the table, "as" yields null and the
            // selection is cleared. For any other table, neither branch runs, and ShowDataDefault
            // receives the control's existing values.
            if (ctr.TableName == BridetraEnumListName.TIEN_TE)
            {
                //Chuyển thành TienTe dto
                TienTe tmp = objectSelected as TienTe;
                // Each call builds a new collection from GetListModel, so the combo box shows a
                // fresh snapshot of the model list.
                ctr.ListLookup = new ObservableCollection<TienTe>(TienTeModel.Instance.GetListModel());
                // This Binding has no Source, so it resolves SelectedTienTe against the control's
                // DataContext, which must expose that property.
                Binding bt = new Binding();
                bt.Path = new System.Windows.PropertyPath("SelectedTienTe");
                bt.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                ctr.SetBinding(ComboBox.SelectedItemProperty, bt);//SelectedLookup is TienTe
                ctr.SetBinding(ComboBox.ItemsSourceProperty, new Binding { Source = ctr.ListLookup });//ListLookup is TienTe
                // The selection is assigned after both bindings are in place.
                ctr.SelectedLookup = tmp;
            }
            else if (ctr.TableName == BridetraEnumListName.DOI_TUONG)
            {
                //Chuyển thành DoiTuong dto
                DoiTuong tmp = objectSelected as DoiTuong;
                ctr.ListLookup = new ObservableCollection<DoiTuong>(DoiTuongModel.Instance.GetListModel());
                Binding bt = new Binding();
                bt.Path = new System.Windows.PropertyPath("SelectedDoiTuong");
                bt.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                ctr.SetBinding(ComboBox.SelectedItemProperty, bt);//SelectedLookup is DoiTuong
                ctr.SetBinding(ComboBox.ItemsSourceProperty, new Binding { Source = ctr.ListLookup });//ListLookup is DoiTuong
                ctr.SelectedLookup = tmp;
            }

            //Show the item Default
            ctr.ShowDataDefault(ctr.SelectedLookup, ctr.ListLookup);
        }
    }
}
