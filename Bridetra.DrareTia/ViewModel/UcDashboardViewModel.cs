using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.Lib;
using LiveCharts;
using LiveCharts.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.DrareTia.ViewModel
{
    /// <summary>
    /// The overview of the current company's invoices of the year: the purchase and sales totals
    /// month by month (CartesianChart), and the share of the main sellers (myPieChart) and buyers
    /// (myPieChart1). Amounts are in VND (Tong_Tien at the invoice's rate).
    /// </summary>
    public class UcDashboardViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// How many partners a pie shows by name; the others are summed as "Khác".
        /// </summary>
        public const int SoDoiTacHienThi = 5;

        public ICommand LoadedWindowCommand { get; set; }

        private UcDashboard _UcMain;
        public UcDashboard UcMain
        {
            get => _UcMain;
            set => _UcMain = value;
        }

        private string _Title;
        public string Title
        {
            get => _Title;
            set { _Title = value; OnPropertyChanged("Title"); }
        }

        private string _ProcessDetail;
        public string ProcessDetail
        {
            get => _ProcessDetail;
            set { _ProcessDetail = value; OnPropertyChanged("ProcessDetail"); }
        }

        private SeriesCollection _SeriesThang;
        public SeriesCollection SeriesThang
        {
            get => _SeriesThang;
            set { _SeriesThang = value; OnPropertyChanged("SeriesThang"); }
        }

        private SeriesCollection _SeriesNguoiBan;
        public SeriesCollection SeriesNguoiBan
        {
            get => _SeriesNguoiBan;
            set { _SeriesNguoiBan = value; OnPropertyChanged("SeriesNguoiBan"); }
        }

        private SeriesCollection _SeriesNguoiMua;
        public SeriesCollection SeriesNguoiMua
        {
            get => _SeriesNguoiMua;
            set { _SeriesNguoiMua = value; OnPropertyChanged("SeriesNguoiMua"); }
        }

        public UcDashboardViewModel()
        {
            LoadedWindowCommand = new RelayCommand<UserControl>(
                (p) => { return p != null; },
                (p) =>
                {
                    // Every Loaded event reloads the figures, unlike the mail list, which is built
                    // only once.
                    UcMain = p as UcDashboard;
                    LoadData();
                });
        }

        /// <summary>
        /// Reads the year's invoices on a background thread, then fills the charts.
        /// </summary>
        private void LoadData()
        {
            // The year is read once, so the title and the date range always agree.
            int nam = DateTime.Now.Year;
            Title = string.Format("Tổng quan hóa đơn năm {0} - {1}", nam, PubCompanyCurrent?.Ten_Cong_Ty);
            ProcessDetail = "Đang tổng hợp dữ liệu...";
            UcMain.grdProBar.Visibility = Visibility.Visible;
            // The invoices are read off the UI thread. A failed read is logged and leaves both
            // lists empty, so the charts show zeros instead of failing.
            new Thread(new ThreadStart(delegate
            {
                List<Invoice> listMua = new List<Invoice>();
                List<Invoice> listBan = new List<Invoice>();
                try
                {
                    DateTime tuNgay = new DateTime(nam, 1, 1);
                    DateTime denNgay = new DateTime(nam, 12, 31);
                    listMua = InvoiceModel.Instance.GetListModel(1, tuNgay, denNgay);
                    listBan = InvoiceModel.Instance.GetListModel(2, tuNgay, denNgay);
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
                // The LiveCharts series are UI objects, so they are built on the control's
                // dispatcher thread.
                UcMain.Dispatcher.Invoke(new Action(() =>
                {
                    SeriesThang = new SeriesCollection
                    {
                        new ColumnSeries { Title = "Mua vào", Values = ToChartValues(TongTienTheoThang(listMua)) },
                        new ColumnSeries { Title = "Bán ra", Values = ToChartValues(TongTienTheoThang(listBan)) }
                    };
                    SeriesNguoiBan = ToPieSeries(TongTienTheoDoiTac(listMua, true, SoDoiTacHienThi));
                    SeriesNguoiMua = ToPieSeries(TongTienTheoDoiTac(listBan, false, SoDoiTacHienThi));
                    // With no invoice, the progress panel stays visible to carry the "no invoice"
                    // message. Otherwise it is hidden.
                    ProcessDetail = listMua.Count + listBan.Count == 0 ? "Chưa có hóa đơn trong năm" : "";
                    UcMain.grdProBar.Visibility = listMua.Count + listBan.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                }));
            }))
            { IsBackground = true }.Start();
        }

        private static ChartValues<decimal> ToChartValues(IEnumerable<decimal> values)
        {
            ChartValues<decimal> chartValues = new ChartValues<decimal>();
            foreach (decimal value in values)
            {
                chartValues.Add(value);
            }
            return chartValues;
        }

        private static SeriesCollection ToPieSeries(List<KeyValuePair<string, decimal>> list)
        {
            SeriesCollection series = new SeriesCollection();
            foreach (KeyValuePair<string, decimal> item in list)
            {
                series.Add(new PieSeries { Title = item.Key, Values = new ChartValues<decimal> { item.Value } });
            }
            return series;
        }

        /// <summary>
        /// The amount of an invoice in VND: Tong_Tien at the invoice's rate (1 when none).
        /// </summary>
        public static decimal TongTienVnd(Invoice inv)
        {
            // Example: Tong_Tien 100.5 at Ty_Gia 23000 gives 2311500. A rate of 0 or less counts
            // as 1. Math.Round on a decimal rounds half to even.
            return Math.Round(inv.Tong_Tien * (inv.Ty_Gia > 0 ? inv.Ty_Gia : 1), 0);
        }

        /// <summary>
        /// The amounts of the invoices month by month: element 0 is January.
        /// </summary>
        public static decimal[] TongTienTheoThang(IEnumerable<Invoice> list)
        {
            decimal[] result = new decimal[12];
            foreach (Invoice inv in list)
            {
                // Month is 1 to 12, so the index is always in range. The month alone decides the
                // slot.
                result[inv.Ngay_Hoa_Don.Month - 1] += TongTienVnd(inv);
            }
            return result;
        }

        private static string TenDoiTac(Invoice inv, bool isNguoiBan)
        {
            // A null name becomes "", which the grouping treats like a blank name.
            return ((isNguoiBan ? inv.Ten_Nban : inv.Ten_Nmua) ?? "").Trim();
        }

        /// <summary>
        /// The amounts by partner (the seller when isNguoiBan, else the buyer, identified by tax
        /// code, else by name), largest first: soDoiTac named, the rest summed as "Khác".
        /// </summary>
        public static List<KeyValuePair<string, decimal>> TongTienTheoDoiTac(IEnumerable<Invoice> list, bool isNguoiBan, int soDoiTac)
        {
            // The group key is the trimmed tax code, else the trimmed name, so invoices with
            // neither share one group under "". The pie title is the first non-blank name of the
            // group, else the key. Ties in total keep their grouping order, because
            // OrderByDescending is stable.
            var listDoiTac = list
                .GroupBy(x => ((isNguoiBan ? x.Mst_Nban : x.Mst_Nmua) ?? "").Trim() != "" ? (isNguoiBan ? x.Mst_Nban : x.Mst_Nmua).Trim() : TenDoiTac(x, isNguoiBan))
                .Select(g => new KeyValuePair<string, decimal>(
                    g.Select(x => TenDoiTac(x, isNguoiBan)).FirstOrDefault(x => x != "") ?? g.Key,
                    g.Sum(x => TongTienVnd(x))))
                .OrderByDescending(x => x.Value)
                .ToList();

            List<KeyValuePair<string, decimal>> result = listDoiTac.Take(soDoiTac).ToList();
            // Example with soDoiTac 5: seven partners give five named slices plus "Khác" holding
            // the last two. Exactly five partners give no "Khác". With soDoiTac 0, everything goes
            // into "Khác".
            if (listDoiTac.Count > soDoiTac)
            {
                result.Add(new KeyValuePair<string, decimal>("Khác", listDoiTac.Skip(soDoiTac).Sum(x => x.Value)));
            }
            return result;
        }
    }
}
