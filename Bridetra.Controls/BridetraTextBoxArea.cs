using System.Windows.Controls;

namespace Bridetra.Controls
{
    /// <summary>
    /// The multi-line note box of the editor forms. The layout that creates it sets wrapping,
    /// AcceptsReturn and the scroll bar itself.
    /// </summary>
    public class BridetraTextBoxArea : TextBox
    {
        public BridetraTextBoxArea()
        {

        }
    }
}
