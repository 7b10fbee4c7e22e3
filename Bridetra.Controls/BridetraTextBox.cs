using System.Windows.Controls;

namespace Bridetra.Controls
{
    /// <summary>
    /// The one-line text box of the Bridetra forms. Callers give it a style based on TextBox and
    /// bind TextBox.TextProperty, so it stays a plain TextBox.
    /// </summary>
    public class BridetraTextBox : TextBox
    {
        public BridetraTextBox()
        {

        }
    }
}
