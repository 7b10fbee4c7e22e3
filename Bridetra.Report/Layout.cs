/*
 * Builds the input controls of a report's edit window in code, and fills the signer parameters of
 * a Crystal Reports document. CreateControlOnEditWindow picks one control kind from the
 * control-type value and binds it to a property path on the inherited data context. It styles that
 * control from theme resources found through the given window and returns it inside a new Grid for
 * the caller to place. ShowReportSigner is independent of it: it writes three
 * Chuc_Danh/Ten_Nguoi_Ky parameter pairs into a report that is already loaded and declares those
 * six parameters.
 */
using Bridetra.Controls;
using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Bridetra.Report.ViewModel;
using Bridetra.Resource;
using static Bridetra.Resource.PublicVariable;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Bridetra.Report
{
    public class Layout
    {   
        /// <summary>
        /// Returns a Grid holding at most one control; a control type matched by none of the seven
        /// branches returns an empty Grid. Text-like controls get height 50, the pickers 40, and
        /// the check box keeps its natural size; all get a 5-unit margin.
        /// </summary>
        public static Grid CreateControlOnEditWindow(ReportWindow w,PublicVariable.BridetraEnumControlType controlType,
           string pathBinding,string hintProperty,string strFormat,string fieldNameDisplayComboBox, PublicVariable.BridetraEnumListName tableNameComboBox,string isVisibleName,object listSource= null)
        {   
            // FindResource throws when a key is missing, so all four theme styles must be
            // reachable from w even though each call uses only one.
            Style styleTxt = (Style)w.FindResource("MaterialDesignFloatingHintTextBox");
            Style styleCbo = (Style)w.FindResource("MaterialDesignFloatingHintComboBox");
            Style styleDate = (Style)w.FindResource("MaterialDesignFloatingHintDatePicker");
            Style styleTime= (Style)w.FindResource("MaterialDesignFloatingHintTimePicker");

            Grid g = new Grid();
            g.HorizontalAlignment = HorizontalAlignment.Stretch;
            g.VerticalAlignment = VerticalAlignment.Top;
            // The Binding has no Source, so it resolves against the DataContext the control
            // inherits once placed in the window. PropertyChanged pushes each keystroke back to
            // the source instead of waiting for focus loss, which is the TextBox.Text default.
            Binding binding = new Binding();
            binding.Path = new PropertyPath(pathBinding);
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            if (controlType == PublicVariable.BridetraEnumControlType.TextBox)
            {   
                BridetraTextBox t = new BridetraTextBox();
                // The name is "txt" plus the path, e.g. path Code gives txtCode, so pathBinding
                // must also be usable as an element name.
                t.Name = "txt"+ pathBinding;
                t.SetBinding(TextBox.TextProperty, binding);
                    // A new Style based on the theme style keeps the floating-hint look and adds
                    // this control's own hint text on top.
                    Style s = new Style(typeof(TextBox), styleTxt);
                s.Setters.Add(new Setter(MaterialDesignThemes.Wpf.HintAssist.HintProperty, hintProperty));
                t.Style =s;
                t.Height = 50;
                t.Margin = new Thickness(5,5,5,5);
                g.Children.Add(t);
            }
            else
            if (controlType == PublicVariable.BridetraEnumControlType.CodeTextBox)
            {
                BridetraCodeTextBox t = new BridetraCodeTextBox();
                t.Name = "txt" + pathBinding;
                t.SetBinding(TextBox.TextProperty, binding);                
                    Style s = new Style(typeof(TextBox), styleTxt);
                s.Setters.Add(new Setter(MaterialDesignThemes.Wpf.HintAssist.HintProperty, hintProperty));
                t.Style = s;
                t.Height = 50;
                t.Margin = new Thickness(5, 5, 5, 5);
                g.Children.Add(t);
            }
            else
            if (controlType == PublicVariable.BridetraEnumControlType.NumberTextBox)
            {
                BridetraTextBox t = new BridetraTextBox();
                t.Name = "txt" + pathBinding;
                // Only the number and time branches use strFormat; for example "N2" would show
                // 1234.5 as 1,234.50 under an English culture.
                binding.StringFormat = strFormat;
                t.SetBinding(TextBox.TextProperty, binding);
                // The behaviour is attached through System.Windows.Interactivity in DecimalInput
                // mode with JustPositivDecimalInput on; the key filtering itself is done by that
                // behaviour.
                TextBoxInputBehavior behavior = new TextBoxInputBehavior();
                behavior.InputMode = Bridetra.Controls.TextBoxInputMode.DecimalInput;
                behavior.JustPositivDecimalInput = true;
                Interaction.GetBehaviors(t).Add(behavior);
                    Style s = new Style(typeof(TextBox), styleTxt);
                s.Setters.Add(new Setter(MaterialDesignThemes.Wpf.HintAssist.HintProperty, hintProperty));
                t.Style = s;
                t.Height = 50;
                t.Margin = new Thickness(5, 5, 5, 5);
                g.Children.Add(t);
            }
            else
            if (controlType == PublicVariable.BridetraEnumControlType.Multiline)
            {
                // A plain TextBox, not a BridetraTextBox, carries the multiline wrap and return
                // settings.
                TextBox t = new TextBox();
                t.Name = "txt" + pathBinding;
                t.SetBinding(TextBox.TextProperty, binding);
                    Style s = new Style(typeof(TextBox), styleTxt);
                s.Setters.Add(new Setter(MaterialDesignThemes.Wpf.HintAssist.HintProperty, hintProperty));
                t.Style = s;
                t.Height = 50;
                t.Margin = new Thickness(5, 5, 5, 5);
                // Wrap and AcceptsReturn let Enter insert line breaks, but the fixed height of 50
                // keeps the box small, so longer text scrolls vertically.
                t.TextWrapping = TextWrapping.Wrap;
                t.AcceptsReturn = true;
                t.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                g.Children.Add(t);
            }
            else
            if (controlType == PublicVariable.BridetraEnumControlType.Date)
            {   
                BridetraDatePicker dtp = new BridetraDatePicker();
                dtp.Name = "dtp" + pathBinding;
                dtp.SetBinding(DatePicker.SelectedDateProperty, binding);
                    Style s = new Style(typeof(DatePicker), styleDate);
                s.Setters.Add(new Setter(MaterialDesignThemes.Wpf.HintAssist.HintProperty, hintProperty));
                dtp.Style = s;
                    dtp.Height = 40;
                    dtp.Margin = new Thickness(5, 5, 5, 5);
                    // The string overload binds Visibility to the data-context property named by
                    // isVisibleName; with no converter, that property must supply a Visibility
                    // value.
                    dtp.SetBinding(DatePicker.VisibilityProperty, isVisibleName);
                    g.Children.Add(dtp);
            }
            else
            if (controlType == PublicVariable.BridetraEnumControlType.Time)
            {
                BridetraTimePicker adtp = new BridetraTimePicker();
                // Uses the "txt" prefix like the text boxes, not "dtp", so lookups by name must
                // use txt plus the path.
                adtp.Name = "txt" + pathBinding;
                    binding.StringFormat = strFormat;
                    adtp.SetBinding(MaterialDesignThemes.Wpf.TimePicker.SelectedTimeProperty, binding);
                    Style s = new Style(typeof(MaterialDesignThemes.Wpf.TimePicker), styleTime);
                s.Setters.Add(new Setter(MaterialDesignThemes.Wpf.HintAssist.HintProperty, hintProperty));
                adtp.Style = s;
                    adtp.Height = 40;
                    adtp.Margin = new Thickness(5, 5, 5, 5);
                    adtp.SetBinding(DatePicker.VisibilityProperty, isVisibleName);
                    g.Children.Add(adtp);
            }
            else
            if(controlType==PublicVariable.BridetraEnumControlType.CheckBox)
            {
                BridetraCheckBox chk = new BridetraCheckBox();
                chk.Name = "chk" + pathBinding;
                // With IsThreeState false, a click only toggles between checked and unchecked; the
                // bound value decides the initial mark.
                chk.IsThreeState = false;
                chk.SetBinding(CheckBox.IsCheckedProperty, binding);
                // A check box has no floating hint, so the hint text becomes its visible label.
                chk.Content = hintProperty;
                chk.Margin = new Thickness(5, 5, 5, 5);
                g.Children.Add(chk);
            }

            return g;
        }

        /// <summary>
        /// A null itemReportByCom sets no parameter at all. Each Ten_Nguoi_Ky parameter is filled
        /// only when its matching Chuc_Danh is non-empty: with Chuc_Danh2 empty and Ten_Nguoi_Ky2
        /// set, both of those parameters become empty strings.
        /// </summary>
        public static void ShowReportSigner(ReportByCom itemReportByCom,CrystalDecisions.CrystalReports.Engine.ReportDocument crystalReport)
        {
            if (itemReportByCom != null)
            {
                crystalReport.SetParameterValue("Chuc_Danh1", string.IsNullOrEmpty(itemReportByCom.Chuc_Danh1) ? "" : itemReportByCom.Chuc_Danh1);
                if (!string.IsNullOrEmpty(itemReportByCom.Chuc_Danh1))
                {
                    crystalReport.SetParameterValue("Ten_Nguoi_Ky1", itemReportByCom.Ten_Nguoi_Ky1);
                }
                else
                {
                    crystalReport.SetParameterValue("Ten_Nguoi_Ky1", "");
                }
                crystalReport.SetParameterValue("Chuc_Danh2", string.IsNullOrEmpty(itemReportByCom.Chuc_Danh2) ? "" : itemReportByCom.Chuc_Danh2);
                if (!string.IsNullOrEmpty(itemReportByCom.Chuc_Danh2))
                {
                    crystalReport.SetParameterValue("Ten_Nguoi_Ky2", itemReportByCom.Ten_Nguoi_Ky2);
                }
                else
                {
                    crystalReport.SetParameterValue("Ten_Nguoi_Ky2", "");
                }
                crystalReport.SetParameterValue("Chuc_Danh3", string.IsNullOrEmpty(itemReportByCom.Chuc_Danh3) ? "" : itemReportByCom.Chuc_Danh3);
                if (!string.IsNullOrEmpty(itemReportByCom.Chuc_Danh3))
                {
                    crystalReport.SetParameterValue("Ten_Nguoi_Ky3", itemReportByCom.Ten_Nguoi_Ky3);
                }
                else
                {
                    crystalReport.SetParameterValue("Ten_Nguoi_Ky3", "");
                }
            }
        }
    }
}
