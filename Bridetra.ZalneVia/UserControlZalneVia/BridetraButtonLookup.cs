using System.Windows;
using System.Windows.Controls;

namespace Bridetra.ZalneVia.UserControlZalneVia
{
    /// <summary>
    /// A button that opens the lookup for its paired filtered combo box and sends the picked item
    /// back to it.
    /// </summary>
    public class BridetraButtonLookup : Button
    {
        private BridetraFilteredComboBox _ComboBoxFilter;
        public BridetraButtonLookup()
        {
            this.Click += new RoutedEventHandler(BridetraButtonLookup_Click);
        }
        public BridetraFilteredComboBox ComboBoxFilter
        {
            get { return _ComboBoxFilter; }
            set { _ComboBoxFilter = value; }
        }
        /// <summary>
        /// The list the lookup browser opens for (read by DrareTia's BridetraControlsLib).
        /// </summary>
        public Bridetra.Resource.PublicVariable.BridetraEnumListName TableName { get; set; }
        /// <summary>
        /// Passes the item picked in a DrareTia lookup browser to ComboBoxFilter.
        /// </summary>
        public void Viewmodel_SelectedItemEvent(object oSelectedItem)
        {
            BridetraControlsLib.CallSelectedItemEvent(ComboBoxFilter, oSelectedItem);
        }
        private void BridetraButtonLookup_Click(object sender, RoutedEventArgs e)
        {
            BridetraControlsLib.DeclareSelectedItemEvent(this);
        }
        /// <summary>
        /// Passes the lookup result to ComboBoxFilter, which must be set before a selection comes
        /// back.
        /// </summary>
        public void Viewmodel_SelectedItemLookupEvent(object oList, object oSelectedItem)
        {
            BridetraControlsLib.CallSelectedItemEvent(ComboBoxFilter, oSelectedItem, oList);
        }
    }
}
