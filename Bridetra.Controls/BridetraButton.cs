using System.Windows.Controls;

namespace Bridetra.Controls
{
    /// <summary>
    /// The command button of the Bridetra windows. The focus helpers reach it as a Button.
    /// </summary>
    public class BridetraButton : Button
    {
        public BridetraButton()
        {

        }
    }
}
