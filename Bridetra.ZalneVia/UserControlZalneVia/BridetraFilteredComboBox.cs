/*
 * Provides a WPF combo box that filters its drop-down list as the user types, with the helpers it
 * relies on. TextBoxBaseUserChangeTracker watches the template's editable text box and raises
 * UserTextChanged only for edits it attributes to the user. The combo turns that text into a
 * lowercase CurrentFilter, refreshes its own collection view, whose FilterItem predicate hides
 * non-matching items, and then restores the typed text and caret. UserChange lets the combo open
 * and close its drop-down in code without the DropDownOpened handler clearing the filter. When
 * focus leaves the combo, the text is checked against the items and is then corrected, cleared or
 * handed to BridetraControlsLib.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.ZalneVia.UserControlZalneVia
{
    /// <summary>
    /// Raises UserTextChanged only when one of these holds: a Back, Space or Delete key is held, a
    /// PreviewTextInput came just before the change, or the box's string form equals the one
    /// recorded at the previous change. Other changes, such as Text set from code, are not
    /// reported.
    /// </summary>
    public class TextBoxBaseUserChangeTracker
    {
        /// <summary>
        /// Holds the box's ToString result, not its Text; the change handler compares it with the
        /// current one and then updates it.
        /// </summary>
        private string LastText;

        private bool IsTextInput { get; set; }

        public TextBoxBase TextBox { get; set; }
        private List<Key> PressedKeys = new List<Key>();

        public TextBoxBaseUserChangeTracker(TextBoxBase textBox)
        {
            TextBox = textBox;
            LastText = TextBox.ToString();

            // Typed characters arrive through PreviewTextInput before TextChanged, so this flag
            // marks the next change as the user's.
            textBox.PreviewTextInput += (s, e) => IsTextInput = true;

            textBox.TextChanged += (s, e) =>
            {
                bool flag = PressedKeys.Count > 0 || IsTextInput || LastText == TextBox.ToString();

                // The flag is reset before raising the event, so one text input vouches for
                // exactly one change.
                IsTextInput = false;
                LastText = TextBox.ToString();

                if (flag)
                    UserTextChanged?.Invoke(this, e);
            };

            textBox.PreviewKeyDown += (s, e) =>
            {
                // Only these editing keys are tracked, because they change text without a
                // PreviewTextInput. Each stays in PressedKeys until its key-up, so repeated
                // changes while the key is held also count.
                switch (e.Key)
                {
                    case Key.Back:
                    case Key.Space:
                    case Key.Delete:
                        if (!PressedKeys.Contains(e.Key))
                            PressedKeys.Add(e.Key);
                        break;
                }
            };
            textBox.PreviewKeyUp += (s, e) =>
            {
                if (PressedKeys.Contains(e.Key))
                    PressedKeys.Remove(e.Key);
            };
            // A key-up that happens after focus has moved never reaches this box, so leaving focus
            // drops every recorded key and any pending input flag.
            textBox.LostFocus += (s, e) =>
            {
                PressedKeys.Clear();
                IsTextInput = false;
            };
        }

        public event EventHandler UserTextChanged;
    }

    public static class ExtensionMethods
    {
        /// <summary>
        /// Starts from the parent of child, not child itself, and recurses upward; it returns the
        /// nearest ancestor of type T, or null once the root has been passed.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null)
                return null;

            if (parentObject is T parent)
                return parent;
            else
                return FindParent<T>(parentObject);
        }
        /// <summary>
        /// Each call builds a new tracker with its own handlers, so calling it twice on one box
        /// raises UserTextChanged twice per change.
        /// </summary>
        public static TextBoxBaseUserChangeTracker TrackUserChange(this TextBoxBase textBox) => new TextBoxBaseUserChangeTracker(textBox);
    }

    /// <summary>
    /// Runs an action while IsUserChange reads false, so handlers triggered by that action can tell
    /// a change made in code from one made by the user.
    /// </summary>
    public class UserChange<T>
    {
        public bool IsUserChange => isUserChange;
        private bool isUserChange = true;

        private Action<T> action;

        public UserChange(Action<T> action)
        {
            this.action = action;
        }

        public void Set(T val)
        {
            try
            {
                isUserChange = false;
                // The finally sets the flag back even when the action throws; a nested Set sets it
                // back to true while the outer Set is still running.
                this.action(val);
            }
            finally
            {
                isUserChange = true;
            }
        }
    }

    public class BridetraFilteredComboBox : ComboBox
    {
        /// <summary>
        /// Always lowercase or empty, because FilterItem compares it against lowercased item text.
        /// </summary>
        private string CurrentFilter = string.Empty;
        /// <summary>
        /// True while FreezTextBoxState runs, so text changes caused by refreshing the view are not
        /// taken as new filter input.
        /// </summary>
        private bool TextBoxFreezed;
        private UserChange<bool> IsDropDownOpenUC;
        private BridetraEnumListName _TableName;
        private bool _IsAllowEmpty;
        public delegate void ChangeSourceListHandler(object oList);
        public event ChangeSourceListHandler ChangeSourceListEvent;
        public void RaiseChangeSourceListEvent(object oList)
        {
            ChangeSourceListEvent?.Invoke(oList);
        }
        /// <summary>
        /// Null until the template has been applied, which is why the Loaded handler checks it.
        /// </summary>
        protected TextBox EditableTextBox => GetTemplateChild("PART_EditableTextBox") as TextBox;
        public BridetraEnumListName TableName
        {
            get => _TableName;
            set => _TableName = value;
        }
        public bool IsAllowEmpty
        {
            get => _IsAllowEmpty;
            set => _IsAllowEmpty = value;
        }
        public bool IsLookUp
        {
            get => _IsLookUp;
            set => _IsLookUp = value;
        }
        /// <summary>
        /// Defaults to true, so a combo that is not configured sends non-matching text down the
        /// lookup path when it loses focus.
        /// </summary>
        private bool _IsLookUp = true;
        public BridetraFilteredComboBox()
        {
            // Wraps IsDropDownOpen so RefreshFilter can close and reopen the list without
            // FilteredComboBox_DropDownOpened treating it as a user opening.
            IsDropDownOpenUC = new UserChange<bool>(v => IsDropDownOpen = v);
            // The selection does not follow the current item of the control's own view.
            IsSynchronizedWithCurrentItem = false;
            DropDownOpened += FilteredComboBox_DropDownOpened;
            DropDownClosed += BridetraFilteredComboBox_DropDownClosed;
            LostFocus += (s, e) =>
            {
                // LostFocus bubbles up from the inner text box, so this test limits the checks to
                // the moment focus leaves the whole control.
                if (!IsKeyboardFocusWithin)
                {
                    // Background priority runs the check after pending input, layout and rendering
                    // work, once the text and selection have settled.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            // There are four cases, in order. An empty required non-lookup combo
                            // falls back to the first item's text, and an empty combo that allows
                            // empty is cleared. Non-lookup text that matches no item falls back to
                            // the first item. Lookup text that matches no item is cleared and the
                            // combo is passed to BridetraControlsLib.DeclareSelectedItemEvent, as
                            // the lookup button does on click.
                            if (!IsAllowEmpty && !IsLookUp && string.IsNullOrEmpty(Text))
                            {
                                // Clearing Text and the filter first makes Items[0] the first item
                                // of the unfiltered view rather than of the last filtered one.
                                Text = "";
                                ClearFilter();
                                Text = Items[0].ToString();
                                return;
                            }
                            if (IsAllowEmpty && string.IsNullOrEmpty(Text))
                            {
                                Text = "";
                                ClearFilter();
                                return;
                            }
                            if (!IsLookUp)
                            {
                                if (!CheckValueSearch(Text))
                                {
                                    Text = "";
                                    ClearFilter();
                                    Text = Items[0].ToString();
                                }
                                return;
                            }
                            if (!CheckValueSearch(Text))
                            {
                                Text = "";
                                ClearFilter();
                                BridetraControlsLib.DeclareSelectedItemEvent(this);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception here, such as Items[0] on an empty list, is shown in a
                            // message box instead of escaping the dispatcher callback.
                            MessageBox.Show(ex.ToString());
                        }
                    }), DispatcherPriority.Background);
                }
            };
            Loaded += (s, e) =>
            {
                if (EditableTextBox != null)
                    EditableTextBox.TrackUserChange().UserTextChanged += FilteredComboBox_UserTextChange;
            };
        }

        /// <summary>
        /// Compares case-insensitively against every item without stopping, so when several items
        /// match, the last one becomes SelectedItem and its text replaces the typed text. For
        /// example, "hanoi" against the item "Hanoi" sets Text to "Hanoi" and returns true.
        /// </summary>
        private bool CheckValueSearch(string valueFind)
        {
            bool bflag = false;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].ToString().ToLower().Equals(valueFind.ToLower()))
                {
                    SelectedItem = Items[i];
                    Text = Items[i].ToString();
                    bflag = true;
                }
            }
            return bflag;
        }

        private void BridetraFilteredComboBox_DropDownClosed(object sender, EventArgs e)
        {
        }

        public void Viewmodel_SelectedItemLookupEvent(object oList, object oSelectedItem)
        {
            // Hands the item picked in a lookup, together with the list it came from, to
            // BridetraControlsLib for this combo.
            BridetraControlsLib.CallSelectedItemEvent(this, oSelectedItem, oList);
        }
        /// <summary>
        /// The list and selected item a DrareTia caller hands over before ShowDataDefault(selected, list).
        /// </summary>
        public object ListLookup { get; set; }
        public object SelectedLookup { get; set; }
        /// <summary>
        /// Takes the item picked in a lookup browser (DrareTia's SelectedItemEvent) into this combo.
        /// </summary>
        public void Viewmodel_SelectedItemEvent(object oSelectedItem)
        {
            BridetraControlsLib.CallSelectedItemEvent(this, oSelectedItem, ListLookup);
        }
        /// <summary>
        /// Fills the items from the list when none are bound yet, then shows the selected item.
        /// </summary>
        public void ShowDataDefault(object _SelectedItem, object _List)
        {
            // An existing ItemsSource is kept, so the list is used only for the first fill; a list
            // that is not IEnumerable is ignored.
            if (ItemsSource == null && _List is IEnumerable list)
                ItemsSource = list;
            ShowDataDefault(_SelectedItem);
        }
        public void ShowDataDefault(object _SelectedItem)
        {
            string strValue = "";
            // A null item leaves Text unchanged. An item whose text is empty is replaced by
            // another item's text only when empty is not allowed.
            if (_SelectedItem != null)
            {
                strValue = _SelectedItem.ToString();
                if (string.IsNullOrEmpty(strValue) && !IsAllowEmpty)
                {
                    // Takes the first item whose text is not empty.
                    foreach (object item in ItemsSource)
                    {
                        if (string.IsNullOrEmpty(strValue))
                            strValue = item.ToString();
                    }
                }
                Text = strValue;
            }
        }

        public void ClearFilter()
        {
            // Skips the view refresh when no filter is active, so repeated calls cost nothing.
            if (string.IsNullOrEmpty(CurrentFilter))
                return;
            CurrentFilter = string.Empty;
            CollectionViewSource.GetDefaultView(ItemsSource).Refresh();
        }
        /// <summary>
        /// A plain collection is replaced by a view of this control's own, so that other controls
        /// over the same collection keep their own filter. The filter is attached to the new view
        /// and removed from the old one.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Replacing the value through SetCurrentValue raises this method again with the new
            // view. The early return keeps the plain collection from reaching the base class, and
            // the second pass attaches FilterItem.
            if (newValue != null && !(newValue is ICollectionView))
            {
                SetCurrentValue(ItemsSourceProperty, new CollectionViewSource { Source = newValue }.View);
                return;
            }
            if (newValue != null)
            {
                ICollectionView defaultView = CollectionViewSource.GetDefaultView(newValue);
                defaultView.Filter += FilterItem;
            }
            if (oldValue != null)
            {
                ICollectionView defaultView = CollectionViewSource.GetDefaultView(oldValue);
                if (defaultView != null)
                    defaultView.Filter -= FilterItem;
            }
            base.OnItemsSourceChanged(oldValue, newValue);
        }

        private void FilteredComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // Only an opening by the user clears the filter; openings from RefreshFilter run with
            // IsUserChange false and keep the current filter.
            if (IsDropDownOpenUC.IsUserChange)
                ClearFilter();
        }

        private void FilteredComboBox_UserTextChange(object sender, EventArgs e)
        {
            if (TextBoxFreezed)
                return;

            var textBox = EditableTextBox;
            // When the selection reaches the end of the text, the selected part is treated as
            // auto-completed and left out of the filter. For example, typing "ha" into "hanoi"
            // with "noi" selected gives SelectionStart 2 and length 3, which total 5, so the
            // filter becomes "ha".
            if (textBox.SelectionStart + textBox.SelectionLength == textBox.Text.Length)
                CurrentFilter = textBox.Text.Substring(0, textBox.SelectionStart).ToLower();
            else
                CurrentFilter = textBox.Text.ToLower();

            RefreshFilter();
        }

        private void RefreshFilter()
        {
            if (ItemsSource == null)
                return;

            var view = CollectionViewSource.GetDefaultView(ItemsSource);
            FreezTextBoxState(() =>
            {
                // The list is closed around the refresh and reopened only when a filter is active
                // or the list was already open, so clearing the text while the list is closed
                // leaves it closed.
                bool temp = IsDropDownOpen;
                IsDropDownOpenUC.Set(false);
                view.Refresh();
                if (!string.IsNullOrEmpty(CurrentFilter) | temp)
                    IsDropDownOpenUC.Set(true);
                // With nothing selected, the first item whose text equals Text exactly, case
                // included, is selected. The return only leaves this lambda, so FreezTextBoxState
                // still restores the text.
                if (SelectedItem == null)
                {

                    foreach (var item in ItemsSource)
                    {
                        if (item.ToString() == Text)
                        {
                            SelectedItem = item;
                            return;
                        }
                    }
                }
            });
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            var fel = e.OriginalSource as FrameworkElement;
            // Enter is consumed and moves focus to the next control instead of reaching the
            // combo's own key handling.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                fel.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Saves Text and the caret, runs the action, and then puts them back, because refreshing
        /// the view or changing the selection can overwrite the text being typed. The restore runs
        /// only when the action returns normally.
        /// </summary>
        private void FreezTextBoxState(Action action)
        {
            TextBoxFreezed = true;
            var tb = EditableTextBox;
            var text = Text;
            var selectionStart = tb.SelectionStart;
            var selectionLength = tb.SelectionLength;
            action.Invoke();
            Text = text;
            tb.SelectionStart = selectionStart;
            tb.SelectionLength = selectionLength;
            TextBoxFreezed = false;
        }

        /// <summary>
        /// Null items are hidden and an empty filter shows every item. Otherwise an item stays when
        /// its lowercased text contains the filter, so "ha" keeps both "Hanoi" and "Chaha".
        /// </summary>
        private bool FilterItem(object value)
        {
            if (value == null)
                return false;

            if (CurrentFilter.Length == 0)
                return true;

            return value.ToString().ToLower().Contains(CurrentFilter);
        }
    }
}
