namespace Bridetra.Controls
{
    /// <summary>
    /// The time picker of the Bridetra forms. It is a MaterialDesign TimePicker, because callers
    /// give it a style whose TargetType is MaterialDesignThemes.Wpf.TimePicker, bind
    /// TimePicker.SelectedTimeProperty, and read SelectedTime / handle SelectedTimeChanged.
    /// </summary>
    public class BridetraTimePicker : MaterialDesignThemes.Wpf.TimePicker
    {
        public BridetraTimePicker()
        {

        }
    }
}
