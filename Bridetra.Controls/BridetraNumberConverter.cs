using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Bridetra.Controls
{
    #region Money

    /// <summary>
    /// Converter of the money text boxes (Layout.SetFormatNumericTextBox, Money). The value goes to
    /// the box unchanged, so the binding's StringFormat (applied after the converter) formats it;
    /// the typed text, group separators included, is read back as a decimal in the binding's
    /// culture. An empty box is 0; text that is not a number yet leaves the source as it is and
    /// marks the binding invalid.
    /// </summary>
    public class BridetraDecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            if (string.IsNullOrWhiteSpace(text))
                return 0m;

            decimal result;
            if (decimal.TryParse(text.Trim(), NumberStyles.Number, culture, out result))
                return result;

            return DependencyProperty.UnsetValue;
        }
    }

    #endregion

    #region Int

    /// <summary>
    /// Converter of the whole-number text boxes (Layout.SetFormatNumericTextBox, Int): as
    /// BridetraDecimalConverter, but the text is read back as an int, so a fraction or a number
    /// beyond the int range is not accepted.
    /// </summary>
    public class BridetraIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            if (string.IsNullOrWhiteSpace(text))
                return 0;

            int result;
            if (int.TryParse(text.Trim(), NumberStyles.Number, culture, out result))
                return result;

            return DependencyProperty.UnsetValue;
        }
    }

    #endregion

    #region Foreign

    /// <summary>
    /// Converter of the foreign-currency text boxes (Layout.SetFormatNumericTextBox, Foregin). The
    /// amount is a decimal read the same way as money; the caller passes the foreign-currency
    /// format, which decides the decimals shown.
    /// </summary>
    public class BridetraDecimalForeignConverter : BridetraDecimalConverter
    {
    }

    #endregion
}
