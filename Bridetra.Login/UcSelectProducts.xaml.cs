/*
 * Holds one product card. The control creates its own UcSelectProductsModel and keeps the SanPham
 * it shows, which that model reads when the card loads.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.Login.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.Login
{
    public partial class UcSelectProducts : UserControl
    {
        private SanPham _ItemSanPham;

        public UcSelectProductsModel Viewmodel { get; set; }

        public UcSelectProducts(SanPham _ItemSanPham)
        {
            InitializeComponent();
            this.DataContext = Viewmodel = new UcSelectProductsModel();
            // Set right after construction so the item is in place before the view model's
            // LoadedWindowCommand reads it.
            this.ItemSanPham = _ItemSanPham;
        }

        public SanPham ItemSanPham
        {
            get { return _ItemSanPham; }
            set { _ItemSanPham = value; }
        }
    }
}
