using System.Windows.Controls;

namespace Bridetra.Controls
{
    /// <summary>
    /// The plain (not filtered) combo box of the Bridetra forms, found by the focus helpers by
    /// type and Name.
    /// </summary>
    public class BridetraComboBox : ComboBox
    {
        public BridetraComboBox()
        {

        }
    }
}
