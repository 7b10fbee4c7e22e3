/*
 * Builds one settings-editor control from a VariableList entry and reports its edits. CreateObject
 * picks the control kind by comparing ObjType with the names of BridetraEnumControlType. It fills
 * the control from ObjValue or bound data, labels it with Title and names it with Key_Command. It
 * then wraps the control in a new inner Grid and appends that grid to this one. Each control's
 * change event goes to a private handler that re-raises ContentChanged with the edited control as
 * sender, so one subscriber can follow every setting built here.
 */
using Bridetra.Controls;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.UserControlZalneVia;
using Bridetra.Lib;
using MaterialDesignThemes.Wpf;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.ZalneVia
{
    public class BridetraGridLayoutForSystem : Grid
    {
        #region control change

        /// <summary>
        /// Raised after a built control changes; sender is that control, whose Name holds the
        /// entry's Key_Command, and the args are always a fresh empty EventArgs.
        /// </summary>
        public event EventHandler ContentChanged;

        #endregion control change
        public BridetraGridLayoutForSystem()
        {
        }

        public void CreateObject(SystemSettingWindow w, VariableList itemVariable, object listSource = null)
        {
            // All four base styles are looked up before the control type is known, so each key
            // must resolve from w even when it goes unused; FindResource throws if a key is
            // missing.
            var styleTextbox = (Style)w.FindResource("MaterialDesignFloatingHintTextBox");
            var styleComboBox = (Style)w.FindResource("MaterialDesignFloatingHintComboBox");
            var styleTimePicker = (Style)w.FindResource("MaterialDesignFloatingHintTimePicker");
            var styleToggleButton = (Style)w.FindResource("MaterialDesignSwitchToggleButton");
            // Each call makes its own inner grid and appends it to Children, so repeated calls add
            // entries rather than replace them; an ObjType that matches no branch still adds an
            // empty grid.
            Grid grid = new Grid();
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;
            grid.VerticalAlignment = VerticalAlignment.Top;


            #region "Textbox"

            if (itemVariable.ObjType == BridetraEnumControlType.TextBox.ToString())
            {
                var txb = new BridetraTextBox();
                // Key_Command must be a valid WPF element name, because FrameworkElement.Name
                // rejects other strings.
                txb.Name = itemVariable.Key_Command;
                txb.Text = itemVariable.ObjValue;
                // A derived style based on the shared one carries the per-item hint, so setting
                // Title never alters the resource style used by other controls.
                var style = new Style(typeof(TextBox), styleTextbox);
                style.Setters.Add(new Setter(HintAssist.HintProperty, itemVariable.Title));
                txb.Style = style;
                txb.Height = 50;
                txb.Margin = new Thickness(0, 5, 15, 5);
                // Subscribed after Text is set, so filling in the saved value does not raise
                // ContentChanged.
                txb.TextChanged += TextBox_TextChanged;
                grid.Children.Add(txb);
            }
            #endregion "Textbox"

            #region "Datetimepicker"

            else if (itemVariable.ObjType == BridetraEnumControlType.TimePicker.ToString())
            {
                var txb = new BridetraTimePicker();
                txb.Name = itemVariable.Key_Command;
                // ObjValue must match the PubStrParseToDateTime format exactly under the invariant
                // culture; any other text, or null, leaves the picker empty instead of throwing.
                if (DateTime.TryParseExact(itemVariable.ObjValue, PubStrParseToDateTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime outPut) == false)
                {
                    DateTime? temoutPut = null;
                    txb.SelectedTime = temoutPut;
                }
                else
                {
                    txb.SelectedTime = outPut;
                }

                var style = new Style(typeof(MaterialDesignThemes.Wpf.TimePicker), styleTimePicker);
                style.Setters.Add(new Setter(HintAssist.HintProperty, itemVariable.Title));
                txb.Style = style;
                txb.Margin = new Thickness(0, 5, 15, 5);
                txb.SelectedTimeChanged += TextBox_SelectedTimeChanged;
                grid.Children.Add(txb);
            }
            #endregion "Datetimepicker"

            #region "NumericTextbox"

            else if (itemVariable.ObjType == BridetraEnumControlType.NumricTextBox.ToString())
            {
                // Same setup as the plain text box, but with the numeric variant; it shares the
                // text box style and handler.
                var txb = new BridetraNumericTextBox();
                txb.Name = itemVariable.Key_Command;
                txb.Text = itemVariable.ObjValue;
                var style = new Style(typeof(TextBox), styleTextbox);
                style.Setters.Add(new Setter(HintAssist.HintProperty, itemVariable.Title));
                txb.Style = style;
                txb.Height = 50;
                txb.Margin = new Thickness(0, 5, 15, 5);
                txb.TextChanged += TextBox_TextChanged;
                grid.Children.Add(txb);
            }
            #endregion "NumericTextbox"

            #region "Checkbox"

            else if (itemVariable.ObjType == BridetraEnumControlType.CheckBox.ToString())
            {
                // The switch style shows no hint, so Title goes in a separate TextBlock, and two
                // Auto rows stack the black label above the toggle.
                RowDefinition row1 = new RowDefinition();
                row1.Height = new GridLength(0, GridUnitType.Auto);
                grid.RowDefinitions.Add(row1);
                TextBlock txb = new TextBlock();
                txb.Text = itemVariable.Title;
                txb.Margin = new Thickness(0, 15, 7, 3);
                Color newColor = (Color)ColorConverter.ConvertFromString("#000000");
                txb.Foreground = new SolidColorBrush(newColor);
                Grid.SetRow(txb, 0);
                grid.Children.Add(txb);

                RowDefinition row = new RowDefinition();
                row.Height = new GridLength(0, GridUnitType.Auto);
                grid.RowDefinitions.Add(row);
                var chkBox = new BridetraToggleButton();
                chkBox.Name = itemVariable.Key_Command;
                chkBox.HorizontalAlignment = HorizontalAlignment.Left;
                // Only the exact, case-sensitive string "True" turns the switch on; "true", "1" or
                // an empty string leave it off, and ObjValue must not be null or Equals throws.
                chkBox.IsChecked = itemVariable.ObjValue.Equals("True") ? true : false;
                var style = new Style(typeof(System.Windows.Controls.Primitives.ToggleButton), styleToggleButton);
                chkBox.Style = style;
                // Checked and Unchecked are both needed to report every flip, and they are
                // attached after IsChecked is set, so the initial state raises nothing.
                chkBox.Checked += ChkBox_Checked;
                chkBox.Unchecked += ChkBox_Unchecked;
                chkBox.Margin = new Thickness(2, 5, 15, 5);
                Grid.SetRow(chkBox, 1);
                grid.Children.Add(chkBox);
            }
            #endregion "Checkbox"

            #region "CodeTextbox"

            else if (itemVariable.ObjType == BridetraEnumControlType.CodeTextBox.ToString())
            {
                var txb = new BridetraCodeTextBox();
                txb.Name = itemVariable.Key_Command;
                txb.Text = itemVariable.ObjValue;
                var style = new Style(typeof(TextBox), styleTextbox);
                style.Setters.Add(new Setter(HintAssist.HintProperty, itemVariable.Title));
                txb.Style = style;
                txb.Height = 50;
                txb.Margin = new Thickness(0, 5, 15, 5);
                txb.TextChanged += TextBox_TextChanged;
                grid.Children.Add(txb);
            }
            #endregion "CodeTextbox"

            #region "Combobox"
            else if (itemVariable.ObjType == BridetraEnumControlType.ComboBox.ToString())
            {
                BridetraFilteredComboBox item = new BridetraFilteredComboBox();
                // ItemsSource is bound with listSource as the binding source, so the list comes
                // from the caller rather than from the DataContext.
                item.SetBinding(ItemsControl.ItemsSourceProperty, new Binding { Source = listSource });
                // The string overload binds SelectedItem by the path in SelectedName, resolved
                // against the inherited DataContext; SelectedItem binds two-way by default, so
                // selections flow back to that source.
                item.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, itemVariable.SelectedName);
                item.Name = itemVariable.Key_Command;
                item.DisplayMemberPath = itemVariable.FieldDisplay;
                item.IsEditable = true;
                item.IsTextSearchEnabled = true;
                item.StaysOpenOnEdit = true;
                item.Height = 50;
                item.Margin = new Thickness(0, 5, 15, 5);
                var style = new Style(typeof(ComboBox), styleComboBox);
                style.Setters.Add(new Setter(HintAssist.HintProperty, itemVariable.Title));
                item.Style = style;
                item.TableName = BridetraLibrary.GetEnumTableLookupByString(itemVariable.TableNameType);
                item.SelectionChanged += ComboBox_SelectionChanged;
                grid.Children.Add(item);
            }
            #endregion "Combobox"

            #region "ucControlButton"

            else if (itemVariable.ObjType == BridetraEnumControlType.ColorPicker.ToString())
            {
                // UcButtonColor gets the stored value and title through its constructor and raises
                // its own ContentChanged, which is forwarded like the other controls' events.
                UcButtonColor txt = new UcButtonColor(itemVariable.ObjValue, itemVariable.Title);
                txt.Name = itemVariable.Key_Command;
                txt.Margin = new Thickness(0, 5, 15, 5);
                txt.ContentChanged += UcControl_ContentChanged;
                grid.Children.Add(txt);
            }
            #endregion "ucControlButton"
            this.Children.Add(grid);
        }

        /// <summary>
        /// Each handler below raises ContentChanged with the original sender and a new EventArgs,
        /// dropping the control-specific event data; nothing happens when there is no subscriber.
        /// </summary>
        private void UcControl_ContentChanged(object sender, EventArgs e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(sender, new EventArgs());
            }
        }

        private void ChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(sender, new EventArgs());
            }
        }

        private void ChkBox_Checked(object sender, RoutedEventArgs e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(sender, new EventArgs());
            }
        }

        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(sender, new EventArgs());
            }
        }

        private void TextBox_SelectedTimeChanged(object sender, RoutedPropertyChangedEventArgs<DateTime?> e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(sender, new EventArgs());
            }
        }

        /// <summary>
        /// Shared by the text, numeric and code text boxes, so a subscriber can tell them apart
        /// only by sender.
        /// </summary>
        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(sender, new EventArgs());
            }
        }
    }
}
