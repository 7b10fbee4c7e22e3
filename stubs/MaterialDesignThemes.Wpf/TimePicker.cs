// Stand-in for MaterialDesignThemes.Wpf.TimePicker (Material Design in XAML Toolkit): a text box
// holding a time. SelectedTime shows as "HH:mm"; typed text that reads as a time sets SelectedTime
// (its date part is kept, today when there was none) and raises SelectedTimeChanged. On leaving the
// box the text shows SelectedTime again.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MaterialDesignThemes.Wpf
{
    public class TimePicker : TextBox
    {
        /// <summary>
        /// The text is always 24-hour HH:mm here; the toolkit's TimePicker has an Is24Hours switch
        /// for a 12-hour display.
        /// </summary>
        private const string TimeFormat = "HH:mm";
        private bool readingText;

        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register(
            "SelectedTime", typeof(DateTime?), typeof(TimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedTimeChanged));

        public static readonly RoutedEvent SelectedTimeChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedTimeChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<DateTime?>), typeof(TimePicker));

        public DateTime? SelectedTime
        {
            get => (DateTime?)GetValue(SelectedTimeProperty);
            set => SetValue(SelectedTimeProperty, value);
        }

        public event RoutedPropertyChangedEventHandler<DateTime?> SelectedTimeChanged
        {
            add => AddHandler(SelectedTimeChangedEvent, value);
            remove => RemoveHandler(SelectedTimeChangedEvent, value);
        }

        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimePicker picker = (TimePicker)d;
            if (!picker.readingText)
            {
                picker.ShowSelectedTime();
            }
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<DateTime?>((DateTime?)e.OldValue, (DateTime?)e.NewValue, SelectedTimeChangedEvent));
        }

        private void ShowSelectedTime()
        {
            readingText = true;
            Text = SelectedTime.HasValue ? SelectedTime.Value.ToString(TimeFormat, CultureInfo.InvariantCulture) : "";
            readingText = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (readingText)
            {
                return;
            }
            readingText = true;
            if (string.IsNullOrWhiteSpace(Text))
            {
                SelectedTime = null;
            }
            else if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out DateTime typed))
            {
                DateTime date = (SelectedTime ?? DateTime.Today).Date;
                SelectedTime = date + typed.TimeOfDay;
            }
            readingText = false;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            ShowSelectedTime();
        }
    }
}
