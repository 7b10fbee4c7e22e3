using System.Windows.Controls.Primitives;

namespace Bridetra.Controls
{
    /// <summary>
    /// The on/off switch of the settings window. It is styled with a ToggleButton style and its
    /// IsChecked is saved as "True"/"False".
    /// </summary>
    public class BridetraToggleButton : ToggleButton
    {
        public BridetraToggleButton()
        {

        }
    }
}
