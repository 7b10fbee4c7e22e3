using System.Windows.Controls;

namespace Bridetra.Controls
{
    /// <summary>
    /// The browse grid of the list windows: it shows only the columns declared for it (the view
    /// models read and re-bind those columns by name) and is read-only, since rows are edited in
    /// the editor windows. Attributes set in XAML override these defaults.
    /// </summary>
    public class BridetraDataGrid : DataGrid
    {
        public BridetraDataGrid()
        {
            AutoGenerateColumns = false;
            IsReadOnly = true;
            CanUserAddRows = false;
        }
    }
}
