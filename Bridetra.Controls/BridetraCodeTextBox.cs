using System.Windows.Controls;

namespace Bridetra.Controls
{
    /// <summary>
    /// The text box for code fields (Code_Doan, setting keys). The focus helpers and the setting
    /// saver tell it apart from BridetraTextBox by its type; the text is kept as typed, because the
    /// settings window also uses it for password values.
    /// </summary>
    public class BridetraCodeTextBox : TextBox
    {
        public BridetraCodeTextBox()
        {

        }
    }
}
