using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Bridetra.ZalneVia.Model;
using ClosedXML.Excel;
using PhanLoai = Bridetra.ZalneVia.DTO.PhanLoai;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Bridetra.DrareTia.ViewModel
{
    /// <summary>
    /// Tax declarations (tờ khai) and payment slips (giấy nộp tiền) of the e-tax and public-service
    /// portals: the period of the search, the lists with their selection, the chosen ones shown in
    /// ShowToKhaiWindow, and a list exported to Excel.
    /// </summary>
    public class ToKhaiViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand LoginDvcCommand { get; set; }
        public ICommand LoginTdtCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand ShowToKhaiCommand { get; set; }
        public ICommand ShowToKhaiDvcCommand { get; set; }
        public ICommand ExportTdtCommand { get; set; }
        public ICommand ExportDvcCommand { get; set; }
        public ICommand LoadedShowWindowCommand { get; set; }
        public ICommand CloseShowWindowCommand { get; set; }

        private ToKhaiWindow _WindowCur;
        public ToKhaiWindow WindowCur { get => _WindowCur; set { _WindowCur = value; OnPropertyChanged("WindowCur"); } }

        private ObservableCollection<PhanLoai> _ListThoiGian;
        public ObservableCollection<PhanLoai> ListThoiGian { get => _ListThoiGian; set { _ListThoiGian = value; OnPropertyChanged("ListThoiGian"); } }
        private PhanLoai _SelectedThoiGian;
        public PhanLoai SelectedThoiGian
        {
            get => _SelectedThoiGian;
            set
            {
                _SelectedThoiGian = value;
                OnPropertyChanged("SelectedThoiGian");
                // A null selection passes 0 as the period kind. Otherwise Id must parse as an
                // Int16, and a non-numeric or out-of-range Id throws out of this setter.
                int loaiThoiGian = _SelectedThoiGian == null ? 0 : Int16.Parse(_SelectedThoiGian.Id);
                // Both dates are recomputed on every change of the period, so dates typed in by
                // hand are replaced whenever the selection changes.
                Tu_Ngay = BridetraLibrary.GetDateTimeToFilter(loaiThoiGian, "Tu_Ngay");
                Den_Ngay = BridetraLibrary.GetDateTimeToFilter(loaiThoiGian, "Den_Ngay");
            }
        }
        private DateTime _Tu_Ngay;
        public DateTime Tu_Ngay { get => _Tu_Ngay; set { _Tu_Ngay = value; OnPropertyChanged("Tu_Ngay"); } }
        private DateTime _Den_Ngay;
        public DateTime Den_Ngay { get => _Den_Ngay; set { _Den_Ngay = value; OnPropertyChanged("Den_Ngay"); } }

        private ObservableCollection<ToKhai> _ListToKhai = new ObservableCollection<ToKhai>();
        public ObservableCollection<ToKhai> ListToKhai { get => _ListToKhai; set { _ListToKhai = value; OnPropertyChanged("ListToKhai"); } }
        private ObservableCollection<ToKhai> _ListGnt = new ObservableCollection<ToKhai>();
        public ObservableCollection<ToKhai> ListGnt { get => _ListGnt; set { _ListGnt = value; OnPropertyChanged("ListGnt"); } }
        private ObservableCollection<ToKhai> _ListToKhaiDvc = new ObservableCollection<ToKhai>();
        public ObservableCollection<ToKhai> ListToKhaiDvc { get => _ListToKhaiDvc; set { _ListToKhaiDvc = value; OnPropertyChanged("ListToKhaiDvc"); } }

        private ShowToKhaiWindow WindowShowCur;

        public ToKhaiViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return p != null; }, (p) =>
            {
                // The window passed in must be a ToKhaiWindow; any other Window leaves WindowCur
                // null and the next line throws.
                WindowCur = p as ToKhaiWindow;
                WindowCur.Title = WindowCur.IsGiayNopTien ? "Giấy nộp tiền" : "Tờ khai thuế";
                ListThoiGian = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_THOIGIAN_LOC"));
                // Prefers the period whose Id is "2", then the first one. An empty list leaves the
                // selection null, which gives period kind 0 in the setter.
                SelectedThoiGian = ListThoiGian.FirstOrDefault(x => x.Id.Equals("2")) ?? ListThoiGian.FirstOrDefault();
                // SelectedThoiGian is set before this loop so both combo boxes open on the item
                // the dates were computed from.
                foreach (var comboBox in new[] { WindowCur.cboThoiGian, WindowCur.cboThoiGian1 })
                {
                    comboBox.IsAllowEmpty = false;
                    comboBox.IsLookUp = false;
                    comboBox.ShowDataDefault(SelectedThoiGian, ListThoiGian);
                }
                // The login tab is the default. For a payment slip the selections below come later
                // and replace it, so this line must stay before them.
                WindowCur.tabLogin.IsSelected = true;
                // A payment slip opens on its own list.
                if (WindowCur.IsGiayNopTien)
                {
                    WindowCur.tabMainTdt.IsSelected = true;
                    WindowCur.tabDetailGNT.IsSelected = true;
                }
            });

            // This and the commands below that test WindowCur are enabled only once
            // LoadedWindowCommand has stored the window.
            LoginDvcCommand = new RelayCommand<object>((p) => { return WindowCur != null; }, (p) =>
            {
                WindowCur.tabLoginDvc.IsSelected = true;
                WindowCur.tabMainDvc.IsSelected = true;
            });

            LoginTdtCommand = new RelayCommand<object>((p) => { return WindowCur != null; }, (p) =>
            {
                WindowCur.tabLoginTdt.IsSelected = true;
                WindowCur.tabMainTdt.IsSelected = true;
            });

            CancelCommand = new RelayCommand<object>((p) => { return WindowCur != null; }, (p) =>
            {
                WindowCur.tabLogin.IsSelected = true;
            });

            ShowToKhaiCommand = new RelayCommand<object>((p) => { return WindowCur != null; }, (p) =>
            {
                // Whether the GNT detail tab is selected decides which list is used, here and in
                // ExportTdtCommand.
                ShowToKhai(WindowCur.tabDetailGNT.IsSelected ? ListGnt : ListToKhai);
            });

            ShowToKhaiDvcCommand = new RelayCommand<object>((p) => { return WindowCur != null; }, (p) =>
            {
                ShowToKhai(ListToKhaiDvc);
            });

            ExportTdtCommand = new RelayCommand<object>((p) => { return WindowCur != null; }, (p) =>
            {
                ExportExcel(WindowCur.tabDetailGNT.IsSelected ? ListGnt : ListToKhai);
            });

            ExportDvcCommand = new RelayCommand<object>((p) => { return WindowCur != null; }, (p) =>
            {
                ExportExcel(ListToKhaiDvc);
            });

            LoadedShowWindowCommand = new RelayCommand<Window>((p) => { return p != null; }, (p) =>
            {
                // The window must be a ShowToKhaiWindow. The grid is built in code and is
                // read-only, with one amount column. "{0:#,##0}" groups thousands and drops
                // decimals, so 1234567.6 shows as 1,234,568 under a culture that groups with
                // commas.
                WindowShowCur = p as ShowToKhaiWindow;
                DataGrid grid = new DataGrid() { AutoGenerateColumns = false, CanUserAddRows = false, IsReadOnly = true, ItemsSource = WindowShowCur.LstToKhai };
                grid.Columns.Add(new DataGridTextColumn() { Header = "Số tiền", Binding = new System.Windows.Data.Binding("SoTien") { StringFormat = "{0:#,##0}" } });
                WindowShowCur.grdMainControls.Children.Add(grid);
            });

            CloseShowWindowCommand = new RelayCommand<Window>((p) => { return p != null; }, (p) =>
            {
                p.Close();
            });
        }

        /// <summary>
        /// Shows the chosen declarations (all of the list when none is chosen).
        /// </summary>
        private void ShowToKhai(ObservableCollection<ToKhai> list)
        {
            List<ToKhai> listShow = list.Where(x => x.IsSelected).ToList();
            if (listShow.Count == 0) listShow = list.ToList();
            // Reached only when the list itself is empty, since a list with nothing chosen was
            // taken whole.
            if (listShow.Count == 0)
            {
                MessageBox.Show("Không có tờ khai nào được chọn!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            ShowToKhaiWindow window = new ShowToKhaiWindow(listShow);
            // The dialog shares this view model as its DataContext, so its Loaded and Close
            // commands are the ones defined here. ShowDialog blocks until the dialog closes.
            window.Viewmodel = this;
            window.DataContext = this;
            window.Owner = WindowCur;
            window.ShowInTaskbar = false;
            window.ShowDialog();
        }

        private void ExportExcel(IEnumerable<ToKhai> list)
        {
            System.Windows.Forms.SaveFileDialog oSaveFile = new System.Windows.Forms.SaveFileDialog();
            oSaveFile.Filter = "Xlsx File|*.xlsx";
            oSaveFile.Title = "Chon duong dan luu File";
            // The default name is "tokhai_" plus the local time to the second in yyyyMMddHHmmss
            // form; the filter supplies the .xlsx extension.
            oSaveFile.FileName = string.Format("tokhai_{0}", DateTime.Now.ToString("yyyyMMddHHmmss"));
            // Any result other than OK, cancel included, writes nothing.
            if (oSaveFile.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            try
            {
                XLWorkbook workbook = new XLWorkbook();
                IXLWorksheet ws = workbook.Worksheets.Add("ToKhai");
                ws.Cell(1, 1).Value = "STT";
                ws.Cell(1, 2).Value = "Số tiền";
                // Row 1 is the header and row is raised before each write, so the first item lands
                // in row 2 with STT 1. An empty list saves the header only.
                int row = 1;
                foreach (ToKhai item in list)
                {
                    row++;
                    ws.Cell(row, 1).Value = row - 1;
                    ws.Cell(row, 2).Value = item.SoTien;
                }
                ws.Range(1, 1, 1, 2).Style.Font.Bold = true;
                workbook.SaveAs(oSaveFile.FileName);
                if (MessageBox.Show("Đã lưu xong File kết xuất, bạn có muốn mở luôn không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // UseShellExecute opens the file with the program associated with .xlsx. An
                    // exception from starting it is handled by the same catch as a failed save.
                    Process.Start(new ProcessStartInfo(oSaveFile.FileName) { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
                MessageBox.Show("Không thể lưu được File Excel!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
    }
}
