// Stand-in for MaterialDesignThemes.Wpf.DataGridTextColumn (Material Design in XAML Toolkit): the
// stock DataGrid text column under the toolkit's name.
namespace MaterialDesignThemes.Wpf
{
    public class DataGridTextColumn : System.Windows.Controls.DataGridTextColumn
    {
    }
}
