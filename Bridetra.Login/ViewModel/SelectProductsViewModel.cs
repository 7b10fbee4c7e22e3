using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Bridetra.Login.ViewModel
{
    /// <summary>
    /// View model of the product choice. On Loaded it lists the products with the signed-in
    /// account's use of each, as UcSelectProducts cards. Choosing a card stores the product in
    /// PublicVariable.PubSanPhamCurrent, hides this window (the product windows show it again when
    /// they close) and raises AccessProductEvent.
    /// </summary>
    public class SelectProductsViewModel : BaseViewModel.BaseViewModel
    {
        #region -- Declare variable --
        private SelectProductsWindow _WindowCur;
        private ObservableCollection<SanPham> _ListSanPham;
        private bool _IsOpenDefault;
        private string _StringProcess;
        private string _Title_Window;
        #endregion -- Declare variable --

        #region -- Declare Command --
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand OpenDefaultCommand { get; set; }
        #endregion

        #region -- Properties --
        public SelectProductsWindow WindowCur { get { return _WindowCur; } set { _WindowCur = value; OnPropertyChanged("WindowCur"); } }
        public ObservableCollection<SanPham> ListSanPham { get => _ListSanPham; set { _ListSanPham = value; OnPropertyChanged("ListSanPham"); } }
        /// <summary>When true, the default product opens at log-in without showing the choice.</summary>
        public bool IsOpenDefault { get => _IsOpenDefault; set { _IsOpenDefault = value; OnPropertyChanged("IsOpenDefault"); } }
        public string StringProcess { get => _StringProcess; set { _StringProcess = value; OnPropertyChanged("StringProcess"); } }
        public string Title_Window { get => _Title_Window; set { _Title_Window = value; OnPropertyChanged("Title_Window"); } }

        /// <summary>
        /// Raised on the UI thread when a product is chosen; the sender is the chosen SanPham.
        /// </summary>
        public event EventHandler AccessProductEvent;
        #endregion

        #region --Funtions--
        /// <summary>
        /// A staff account uses the products of its administrator, as the product windows do.
        /// </summary>
        private string GetIdAccountFinal()
        {
            string idAccountFinal = PublicVariable.PubAccountCurrent.Id;
            if (!string.IsNullOrEmpty(PublicVariable.PubAccountCurrent.Id_Admin))
            {
                idAccountFinal = PublicVariable.PubAccountCurrent.Id_Admin;
            }
            return idAccountFinal;
        }

        /// <summary>
        /// Marks as default the product with this Id; no other product is default. An empty Id
        /// leaves none default. Returns that product, or null when none matches.
        /// </summary>
        public static SanPham SetDefaultSanPham(IEnumerable<SanPham> listSanPham, string idSanPhamDefault)
        {
            SanPham itemDefault = null;
            foreach (SanPham item in listSanPham)
            {
                item.IsDefault = !string.IsNullOrEmpty(idSanPhamDefault) && idSanPhamDefault.Equals(item.Id);
                if (item.IsDefault)
                {
                    itemDefault = item;
                }
            }
            return itemDefault;
        }

        private void NapDuLieuByThread()
        {
            WindowCur.proBar.Visibility = Visibility.Visible;
            StringProcess = "Đang tải danh sách sản phẩm...";

            string idAccountFinal = GetIdAccountFinal();
            string strErro = "";
            Thread thread = new Thread(() =>
            {
                try
                {
                    ListSanPham = new ObservableCollection<SanPham>(SanPhamModel.Instance.GetListModel_ByIdAccount(idAccountFinal));
                }
                catch (Exception ex)
                {
                    ListSanPham = new ObservableCollection<SanPham>();
                    strErro = "void NapDuLieuByThread()\n" + ex.ToString();
                }

                WindowCur.Dispatcher.Invoke((Action)delegate ()
                {
                    WindowCur.proBar.Visibility = Visibility.Hidden;
                    StringProcess = "";

                    if (!string.IsNullOrEmpty(strErro))
                    {
                        MessageBox.Show(strErro, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    SanPham itemDefault = ListSanPham.FirstOrDefault(x => x.IsDefault);
                    CreateListProducts();

                    if (!WindowCur.bShowSelect && itemDefault != null)
                    {
                        AccessProduct(itemDefault);
                    }
                });
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>One card per product, side by side in grdMain.</summary>
        private void CreateListProducts()
        {
            WindowCur.grdMain.Children.Clear();
            WindowCur.grdMain.ColumnDefinitions.Clear();
            int nColumn = 0;
            foreach (SanPham item in ListSanPham)
            {
                WindowCur.grdMain.ColumnDefinitions.Add(new ColumnDefinition());
                UcSelectProducts ucSelectProducts = new UcSelectProducts(item);
                ucSelectProducts.Viewmodel.AccessProductEvent += UcSelectProducts_AccessProductEvent;
                ucSelectProducts.Viewmodel.SetDefaultEvent += UcSelectProducts_SetDefaultEvent;
                Grid.SetColumn(ucSelectProducts, nColumn++);
                WindowCur.grdMain.Children.Add(ucSelectProducts);
            }
        }

        private void UcSelectProducts_AccessProductEvent(object sender, EventArgs e)
        {
            AccessProduct((sender as UcSelectProducts).ItemSanPham);
        }

        /// <summary>
        /// The flag of a card makes its product the account's default; a second click on the
        /// default product clears it. Only a product the account has a link to can be default.
        /// </summary>
        private void UcSelectProducts_SetDefaultEvent(object sender, EventArgs e)
        {
            SanPham itemSanPham = (sender as UcSelectProducts).ItemSanPham;
            bool isDefault = !itemSanPham.IsDefault;
            try
            {
                if (!AccountSanPhamModel.Instance.SetDefault(GetIdAccountFinal(), itemSanPham.Id, isDefault))
                {
                    MessageBox.Show("Chỉ sản phẩm đã sử dụng mới đặt được làm mặc định!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("void UcSelectProducts_SetDefaultEvent()\n" + ex.ToString());
                return;
            }
            SetDefaultSanPham(ListSanPham, isDefault ? itemSanPham.Id : "");

            foreach (UcSelectProducts ucSelectProducts in WindowCur.grdMain.Children.OfType<UcSelectProducts>())
            {
                ucSelectProducts.Viewmodel.ImageDefault = ucSelectProducts.ItemSanPham.IsDefault ? "FlagVariant" : "FlagVariantOutline";
            }
        }

        /// <summary>
        /// The product's own records (connection, expiry) are read by its main window from
        /// PubSanPhamCurrent; the product choice stays open but hidden (x:Name "selectProducts").
        /// A product the account has no link to yet is linked first (no paid days), since the
        /// main windows read that link.
        /// </summary>
        private void AccessProduct(SanPham itemSanPham)
        {
            try
            {
                if (!AccountSanPhamModel.Instance.CheckExitsData(GetIdAccountFinal(), itemSanPham.Id))
                    AccountSanPhamModel.Instance.InsertData(GetIdAccountFinal(), itemSanPham, 1, 0);
            }
            catch (Exception ex)
            {
                MessageBox.Show("void AccessProduct()\n" + ex.ToString());
                return;
            }
            PublicVariable.PubSanPhamCurrent = itemSanPham;
            WindowCur.Hide();
            AccessProductEvent?.Invoke(itemSanPham, new EventArgs());
        }
        #endregion

        #region --Constructor--
        public SelectProductsViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowCur = p as SelectProductsWindow;
                Title_Window = string.Format("Chọn sản phẩm sử dụng - {0}", PublicVariable.PubAccountCurrent.Ten_Hien_Thi);
                IsOpenDefault = BridetraLibrary.ReadValueFromXmlFile("IsOpenDefaultProduct").Equals("True");

                NapDuLieuByThread();
            });

            OpenDefaultCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                BridetraLibrary.SaveValueToXmlFile("IsOpenDefaultProduct", IsOpenDefault.ToString());
            });
        }
        #endregion
    }
}
