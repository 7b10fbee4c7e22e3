using System.Windows.Controls;

namespace Bridetra.Controls
{
    /// <summary>
    /// The check box of the Bridetra forms and warning windows; the warning windows find it by
    /// type and Name among their children.
    /// </summary>
    public class BridetraCheckBox : CheckBox
    {
        public BridetraCheckBox()
        {

        }
    }
}
