using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Bridetra.Controls
{
    /// <summary>
    /// The number box of the settings and editor forms. Its Text is saved as a setting value and
    /// turned back into the setting's number with Convert.ChangeType in the current culture, so
    /// only input that leaves a number in that culture can be typed or pasted.
    /// </summary>
    public class BridetraNumericTextBox : TextBox
    {
        public BridetraNumericTextBox()
        {
            DataObject.AddPastingHandler(this, Pasting);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!IsValidInput(e.Text))
                e.Handled = true;
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space reaches a TextBox without a TextInput event, so it is refused here.
            if (e.Key == Key.Space)
                e.Handled = true;
            base.OnPreviewKeyDown(e);
        }

        private void Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.DataObject.GetDataPresent(typeof(string)) || !IsValidInput((string)e.DataObject.GetData(typeof(string))))
                e.CancelCommand();
        }

        private bool IsValidInput(string input)
        {
            return TextBoxInputBehavior.IsValidDecimalInput(TextBoxInputBehavior.GetTextAfterInput(this, input), false, CultureInfo.CurrentCulture);
        }
    }
}
