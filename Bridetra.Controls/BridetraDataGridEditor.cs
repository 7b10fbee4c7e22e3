using System.Windows.Controls;

namespace Bridetra.Controls
{
    /// <summary>
    /// The editable detail grid of the editor windows. Only the declared columns are shown, and the
    /// grid offers no blank new-item row: the view models add and remove detail lines themselves
    /// (Enter on the last line) and use the row index as the index into their own list, which a
    /// placeholder row would break.
    /// </summary>
    public class BridetraDataGridEditor : DataGrid
    {
        public BridetraDataGridEditor()
        {
            AutoGenerateColumns = false;
            CanUserAddRows = false;
        }
    }
}
