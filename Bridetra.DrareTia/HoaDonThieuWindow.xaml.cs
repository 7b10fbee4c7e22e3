/*
 * Holds the invoice data passed in by its caller: a local collection, an invoice list, an
 * HttpClient, a from/to date range and a warning string. It binds a new HoaDonThieuViewModel as
 * the DataContext and sends the grid's key presses to that view model. A check-all box sets
 * IsSelected on every grid row and switches the view model's TitleSelect caption between two fixed
 * texts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;
using Bridetra.BaseViewModel;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for HoaDonThieuWindow.xaml
    /// </summary>
    public partial class HoaDonThieuWindow : Window
    {
        /// <summary>
        /// The client is stored by reference; this window neither creates nor disposes it.
        /// </summary>
        private HttpClient _BridetraClient;
        private ObservableCollection<DTO.Invoice> _ListLocal;
        private List<Invoice> _ListNotExists;
        private DateTime _TuNgay;
        private DateTime _DenNgay;
        private string _StrWarning;
        public HttpClient BridetraClient { get => _BridetraClient; set => _BridetraClient = value; }
        public ObservableCollection<Invoice> ListLocal { get => _ListLocal; set => _ListLocal = value; }
        public List<Invoice> ListNotExists { get => _ListNotExists; set => _ListNotExists = value; }
        public DateTime TuNgay { get => _TuNgay; set => _TuNgay = value; }
        public DateTime DenNgay { get => _DenNgay; set => _DenNgay = value; }
        public string StrWarning { get => _StrWarning; set => _StrWarning = value; }
        public HoaDonThieuWindow(ObservableCollection<Invoice> _ListLocal, List<Invoice> _ListNotExists, HttpClient _BridetraClient, DateTime _TuNgay, DateTime _DenNgay,string StrWarning)
        {
            InitializeComponent();
            ListLocal = _ListLocal;
            ListNotExists = _ListNotExists;
            BridetraClient = _BridetraClient;
            HoaDonThieuViewModel _Viewmodel = new HoaDonThieuViewModel();
            Bridetra.BaseViewModel.BaseViewModel _viewmodel = _Viewmodel;
            Viewmodel = _Viewmodel;
            this.DataContext = _viewmodel;
            TuNgay = _TuNgay;
            DenNgay = _DenNgay;
            this.StrWarning = StrWarning;
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            // The view model's handler sees each key in dtgMain before the grid acts on it; the
            // subscription is not detached here.
            dtgMain.PreviewKeyDown += _Viewmodel.dtgMain_PreviewKeyDown;
        }
        public Bridetra.BaseViewModel.BaseViewModel Viewmodel { get; set; }

        /// <summary>
        /// Sets IsSelected on every item in the grid's current ItemsSource, so ItemsSource must be
        /// set and each item must be an Invoice; then it swaps the caption through a cast, because
        /// Viewmodel is typed as the base class.
        /// </summary>
        public void chkCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in dtgMain.ItemsSource)
            {
                (item as Invoice).IsSelected = true;
            }
            (Viewmodel as HoaDonThieuViewModel).TitleSelect = "Hủy chọn tất cả";
        }

        /// <summary>
        /// Mirror of the checked handler: it clears IsSelected on each row and restores the
        /// select-all caption in TitleSelect.
        /// </summary>
        public void chkCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in dtgMain.ItemsSource)
            {
                (item as Invoice).IsSelected = false;
            }
            (Viewmodel as HoaDonThieuViewModel).TitleSelect = "Chọn tất cả";
        }
    }
}
