using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Bridetra.Controls
{
    /// <summary>
    /// What a TextBoxInputBehavior lets the user type.
    /// </summary>
    public enum TextBoxInputMode
    {
        None,
        DecimalInput
    }

    /// <summary>
    /// Keeps a text box to what InputMode allows. Typed text, pasted text and the space key are
    /// checked against the text the box would hold afterwards, in the culture of the box (the one
    /// its binding converts with); input that would not leave a number is refused. Text set from
    /// code or by the binding is not checked.
    /// </summary>
    public class TextBoxInputBehavior : Behavior<TextBox>
    {
        #region Properties

        public TextBoxInputMode InputMode { get; set; }

        /// <summary>
        /// With DecimalInput, refuses the minus sign, so only positive numbers can be typed.
        /// </summary>
        public bool JustPositivDecimalInput { get; set; }

        #endregion

        public TextBoxInputBehavior()
        {
            InputMode = TextBoxInputMode.None;
        }

        #region Attach

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewTextInput += AssociatedObject_PreviewTextInput;
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
            DataObject.AddPastingHandler(AssociatedObject, Pasting);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewTextInput -= AssociatedObject_PreviewTextInput;
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
            DataObject.RemovePastingHandler(AssociatedObject, Pasting);
        }

        #endregion

        #region Events

        private void AssociatedObject_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsValidInput(GetTextAfterInput(AssociatedObject, e.Text)))
                e.Handled = true;
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space reaches a TextBox without a TextInput event, so it is checked here.
            if (e.Key == Key.Space && !IsValidInput(GetTextAfterInput(AssociatedObject, " ")))
                e.Handled = true;
        }

        private void Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string pasted = (string)e.DataObject.GetData(typeof(string));
                if (!IsValidInput(GetTextAfterInput(AssociatedObject, pasted)))
                    e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }

        #endregion

        #region Check

        private bool IsValidInput(string text)
        {
            if (InputMode == TextBoxInputMode.DecimalInput)
                return IsValidDecimalInput(text, JustPositivDecimalInput, AssociatedObject.Language.GetSpecificCulture());

            return true;
        }

        /// <summary>
        /// The text the box holds once input replaces the selection at the caret.
        /// </summary>
        internal static string GetTextAfterInput(TextBox textBox, string input)
        {
            string text = textBox.Text ?? "";
            int start = textBox.SelectionStart;
            if (textBox.SelectionLength > 0)
                text = text.Remove(start, textBox.SelectionLength);
            return text.Insert(start, input);
        }

        /// <summary>
        /// True when text is a decimal number in culture (sign, group and decimal separators
        /// allowed), or a number being typed: an empty box, a lone minus sign. With
        /// justPositivDecimalInput no minus sign is allowed.
        /// </summary>
        internal static bool IsValidDecimalInput(string text, bool justPositivDecimalInput, CultureInfo culture)
        {
            if (text.Length == 0)
                return true;

            string negativeSign = culture.NumberFormat.NegativeSign;
            if (text.Contains(negativeSign) && justPositivDecimalInput)
                return false;
            if (text == negativeSign)
                return true;

            decimal number;
            return decimal.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, culture, out number);
        }

        #endregion
    }
}
