/*
 * Builds one editor control for a single setting described by a VariableList entry and adds it to
 * this Grid. CreateObject picks the control kind by comparing the entry's ObjType string with the
 * names of BridetraEnumControlType, fills it from ObjValue and Title, wraps it in a fresh nested
 * Grid and appends that grid here. Every created control has its change event wired to a private
 * handler that re-raises ContentChanged with the control as sender. A host can therefore listen in
 * one place and tell settings apart by the sender's Name, which is set from Key_Command.
 */
using Bridetra.Controls;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.ZalneVia.UserControlZalneVia;
using VariableList = Bridetra.ZalneVia.DTO.VariableList;
using SystemSettingWindow = Bridetra.ZalneVia.SystemSettingWindow;
using Bridetra.Lib;
using Bridetra.Resource;
using MaterialDesignThemes.Wpf;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Bridetra.DrareTia
{
    public class BridetraGridLayoutForSystem : Grid
    {

        /// <summary>
        /// Raised with the edited control as sender and an empty EventArgs, so listeners must read
        /// the new value from the sender itself.
        /// </summary>
        public event EventHandler ContentChanged;

        public BridetraGridLayoutForSystem()
        {

        }


        /// <summary>
        /// The window w is used only to look up styles, and listSource only feeds the ComboBox
        /// items. An ObjType that matches no branch still adds an empty nested grid. Each call
        /// appends another child and adds no row or column definitions to this Grid, so placing the
        /// children is left to the caller.
        /// </summary>
        public void CreateObject(SystemSettingWindow w, VariableList itemVariable, object listSource = null)
        {

            //Set Style
            Style StyleTextBox = (Style)w.FindResource("MaterialDesignFloatingHintTextBox");
            // All four styles are looked up whatever the control type, so a missing key makes
            // FindResource throw for every call, not just for the type that needs it.
            Style StyleComboBox = (Style)w.FindResource("MaterialDesignFloatingHintComboBox");
            Style StyleTimePicker = (Style)w.FindResource("MaterialDesignFloatingHintTimePicker");
            Style StyleSwitch = (Style)w.FindResource("MaterialDesignSwitchToggleButton");

            //CreateTable
            Grid skGrid = new Grid();
            skGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            skGrid.VerticalAlignment = VerticalAlignment.Top;


            // The comparison is ordinal and case-sensitive, so ObjType must spell the enum member
            // name exactly.
            if (itemVariable.ObjType == PublicVariable.BridetraEnumControlType.TextBox.ToString())
            {
                //Set BridetraTextBox
                BridetraTextBox text = new BridetraTextBox();
                // WPF requires Name to be a valid identifier, so a Key_Command with spaces or a
                // leading digit makes this assignment throw.
                text.Name = itemVariable.Key_Command;
                text.Text = itemVariable.ObjValue;
                // A new Style based on the shared resource carries the per-field hint, so the
                // shared style itself is never changed.
                Style styleForBridetraTextBox = new Style(typeof(TextBox), StyleTextBox);
                styleForBridetraTextBox.Setters.Add(new Setter(HintAssist.HintProperty, itemVariable.Title));
                text.Style = styleForBridetraTextBox;
                text.Height = 50.0;
                text.Margin = new Thickness(0.0, 5.0, 15.0, 5.0);
                // The handler is attached after Text is set, so filling in the stored value does
                // not raise ContentChanged.
                text.TextChanged += TextBox_TextChanged;
                skGrid.Children.Add(text);
            }
            else if (itemVariable.ObjType == PublicVariable.BridetraEnumControlType.DateTimePicker.ToString())
            {
                //Set BridetraTimePicker
                BridetraTimePicker text = new BridetraTimePicker();
                text.Name = itemVariable.Key_Command;

                DateTime dt;
                DateTime? dtn;
                // Any value that does not match PubStrParseToDateTime exactly, including null or
                // empty, leaves the picker with no selected time instead of throwing.
                if (!DateTime.TryParseExact(itemVariable.ObjValue, PublicVariable.PubStrParseToDateTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                {
                    dtn = null;
                }
                else
                {
                    dtn = dt;
                }
                text.SelectedTime = dtn;

                Style styleForBridetraTextBox = new Style(typeof(TimePicker), StyleTimePicker);
                styleForBridetraTextBox.Setters.Add(new Setter(HintAssist.HintProperty, itemVariable.Title));
                text.Style = styleForBridetraTextBox;
                text.Margin = new Thickness(0.0, 5.0, 15.0, 5.0);
                // The handler is attached after SelectedTime is set, so the initial value is not
                // reported as a change.
                text.SelectedTimeChanged += TextBox_SelectedTimeChanged;
                skGrid.Children.Add(text);
            }
            else if (itemVariable.ObjType == PublicVariable.BridetraEnumControlType.NumericTextBox.ToString())
            {
                //Set BridetraNumericTextBox
                BridetraNumericTextBox text = new BridetraNumericTextBox();
                text.Name = itemVariable.Key_Command;
                text.Text = itemVariable.ObjValue;
                Style styleForBridetraTextBox = new Style(typeof(TextBox), StyleTextBox);
                styleForBridetraTextBox.Setters.Add(new Setter(HintAssist.HintProperty, itemVariable.Title));
                text.Style = styleForBridetraTextBox;
                text.Height = 50.0;
                text.Margin = new Thickness(0.0, 5.0, 15.0, 5.0);
                text.TextChanged += TextBox_TextChanged;
                skGrid.Children.Add(text);
            }
            else if (itemVariable.ObjType == PublicVariable.BridetraEnumControlType.CheckBox.ToString())
            {
                //Add Empty Space To First Row
                RowDefinition rd = new RowDefinition();
                // Two auto-height rows are used, with the title label in row 0 and the switch
                // below it in row 1.
                rd.Height = new GridLength(0, GridUnitType.Auto);
                skGrid.RowDefinitions.Add(rd);

                //Add TextBlock
                TextBlock LabelHeader = new TextBlock();
                LabelHeader.Text = itemVariable.Title;
                LabelHeader.Margin = new Thickness(0.0, 15.0, 7.0, 3.0);
                Color color = (Color)ColorConverter.ConvertFromString("#000000");
                LabelHeader.Foreground = new SolidColorBrush(color);

                Grid.SetRow(LabelHeader, 0);
                skGrid.Children.Add(LabelHeader);

                //Add Empty Space To Second Row
                rd = new RowDefinition();
                rd.Height = new GridLength(0, GridUnitType.Auto);
                skGrid.RowDefinitions.Add(rd);

                //Set BridetraToggleButton
                BridetraToggleButton chk = new BridetraToggleButton();
                chk.Name = itemVariable.Key_Command;
                chk.HorizontalAlignment = HorizontalAlignment.Left;
                // Only the exact string "True" checks the switch; "true" or "1" leave it
                // unchecked, and a null ObjValue throws here.
                chk.IsChecked = itemVariable.ObjValue.Equals("True") ? true : false;

                Style styleForToggleButton = new Style(typeof(System.Windows.Controls.Primitives.ToggleButton), StyleSwitch);
                chk.Style = styleForToggleButton;
                // Both Checked and Unchecked are attached after IsChecked is set, so the stored
                // value does not fire either of them.
                chk.Checked += ChkBox_Checked;
                chk.Unchecked += ChkBox_Unchecked;
                chk.Margin = new Thickness(2.0, 5.0, 15.0, 5.0);

                Grid.SetRow(chk, 1);
                skGrid.Children.Add(chk);
            }
            else if (itemVariable.ObjType == PublicVariable.BridetraEnumControlType.PasswordBox.ToString())
            {
                //Set BridetraCodeTextBox
                BridetraCodeTextBox text = new BridetraCodeTextBox();
                text.Name = itemVariable.Key_Command;
                text.Text = itemVariable.ObjValue;
                Style styleForBridetraTextBox = new Style(typeof(TextBox), StyleTextBox);
                styleForBridetraTextBox.Setters.Add(new Setter(HintAssist.HintProperty, itemVariable.Title));
                text.Style = styleForBridetraTextBox;
                text.Height = 50.0;
                text.Margin = new Thickness(0.0, 5.0, 15.0, 5.0);
                text.TextChanged += TextBox_TextChanged;
                skGrid.Children.Add(text);
            }
            else if (itemVariable.ObjType == PublicVariable.BridetraEnumControlType.ComboBox.ToString())
            {
                //Set BridetraFilteredComboBox
                BridetraFilteredComboBox combo = new BridetraFilteredComboBox();
                // Items come straight from listSource through a binding; if listSource is null the
                // list is empty.
                combo.SetBinding(ComboBox.ItemsSourceProperty, new System.Windows.Data.Binding() { Source = listSource });
                // The string overload binds SelectedItem to the property path named by
                // SelectedName on the inherited DataContext, and SelectedItem binds two-way by
                // default, so choosing an item writes back to that source.
                combo.SetBinding(ComboBox.SelectedItemProperty, itemVariable.SelectedName);

                combo.Name = itemVariable.Key_Command;
                // FieldDisplay names the item property shown as text, which editable text search
                // also matches against.
                combo.DisplayMemberPath = itemVariable.FieldDisplay;

                combo.IsEditable = true;
                combo.IsTextSearchEnabled = true;
                combo.StaysOpenOnEdit = true;
                combo.Height = 50.0;
                combo.Margin = new Thickness(0.0, 5.0, 15.0, 5.0);
                Style styleForBridetraComboBox = new Style(typeof(ComboBox), StyleComboBox);
                styleForBridetraComboBox.Setters.Add(new Setter(HintAssist.HintProperty, itemVariable.Title));
                combo.Style = styleForBridetraComboBox;
                combo.TableName = BridetraLibrary.GetEnumTableLookupByString(itemVariable.TableNameType);

                combo.SelectionChanged += ComboBox_SelectionChanged;
                skGrid.Children.Add(combo);
            }
            else if (itemVariable.ObjType == PublicVariable.BridetraEnumControlType.ButtonColor.ToString())
            {
                // The colour button receives its stored value and title through its constructor
                // and reports edits through its own ContentChanged, which is forwarded below.
                UcButtonColor btn = new UcButtonColor(itemVariable.ObjValue, itemVariable.Title);
                btn.Name = itemVariable.Key_Command;
                btn.Margin = new Thickness(0.0, 5.0, 15.0, 5.0);
                btn.ContentChanged += UcControl_ContentChanged;
                skGrid.Children.Add(btn);
            }


            //Add Grid To Layout
            this.Children.Add(skGrid);
        }

        /// <summary>
        /// Forwards the colour button's change unchanged; the null check skips raising when no one
        /// has subscribed.
        /// </summary>
        private void UcControl_ContentChanged(object sender, EventArgs e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(sender, new EventArgs());
            }
        }
        /// <summary>
        /// Checked and Unchecked raise the same bare event, so listeners read IsChecked on the
        /// sender to know the new state.
        /// </summary>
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
        /// <summary>
        /// The sender is the combo box, so listeners read SelectedItem from it; the added and
        /// removed items in e are not passed on.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(sender, new EventArgs());
            }
        }

        /// <summary>
        /// The sender is the time picker; the old and new values in e are dropped, so listeners
        /// read SelectedTime from the sender.
        /// </summary>
        private void TextBox_SelectedTimeChanged(object sender, RoutedPropertyChangedEventArgs<DateTime?> e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(sender, new EventArgs());
            }
        }
        /// <summary>
        /// Shared by the plain, numeric and code text boxes, so the sender's type and Name tell
        /// which one was edited; it fires on every keystroke.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(sender, new EventArgs());
            }
        }
    }

}
