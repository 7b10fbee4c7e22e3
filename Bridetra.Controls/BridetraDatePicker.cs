using System.Windows.Controls;

namespace Bridetra.Controls
{
    /// <summary>
    /// The date picker of the Bridetra forms; callers bind DatePicker.SelectedDateProperty and
    /// style it as a DatePicker.
    /// </summary>
    public class BridetraDatePicker : DatePicker
    {
        public BridetraDatePicker()
        {

        }
    }
}
