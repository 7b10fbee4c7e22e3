/*
 * Declares a callback type that receives the selected item as object.
 */
namespace Bridetra.ZalneVia.Model
{
    public delegate void SelectedItemHandler(object objectSelected);

}
