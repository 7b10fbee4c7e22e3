/*
 * Shows one catalog report for the current company in a Crystal Reports viewer. The Loaded command
 * takes the report item from its ReportWindow and starts LoadReportByThread. That method runs
 * LoadDataReport on a worker thread to pick a SQL query by the report's Str_Key and fill
 * TableMain. Back on the UI thread, CreateObjectReport loads the matching .rpt file, binds
 * TableMain and the header parameters, and hands the document to the viewer. The Load command
 * repeats the same path with isFirstLoad false.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.ZalneVia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using SAPBusinessObjects.WPF.Viewer;

namespace Bridetra.Report.ViewModel
{
    public class Rep_BaoCaoDanhMuc_Vm : BaseViewModel.BaseViewModel
    {
        #region Khai bao Bien

        /// <summary>
        /// Signer row for this report. It is fetched only on the first load and passed to
        /// Layout.ShowReportSigner each time the report document is built.
        /// </summary>
        private ReportByCom _ItemReportByCom;
        public ReportByCom ItemReportByCom { get => _ItemReportByCom; set { _ItemReportByCom = value; OnPropertyChanged("ItemReportByCom"); } }

        private DrareTia.DTO.Report _ItemReport;
        public DrareTia.DTO.Report ItemReport { get => _ItemReport; set { _ItemReport = value; OnPropertyChanged("ItemReport"); } }

        public ICommand LoadedWindowCommand { get; set; }
        public ICommand LoadReportCommand { get; set; }
        public ICommand ThoatCommand { get; set; }

        private ReportWindow _WindowCur;
        public ReportWindow WindowCur { get => _WindowCur; set { _WindowCur = value; OnPropertyChanged("WindowCur"); } }

        /// <summary>
        /// Result of the catalog query. It is filled on the worker thread and becomes the report
        /// document's data source.
        /// </summary>
        private DataTable _TableMain;
        public DataTable TableMain
        {
            get => _TableMain;
            set
            {
                _TableMain = value;
                OnPropertyChanged("TableMain");
            }
        }

        #endregion Khai bao Bien
        private void ShowDataComboBox()
        {
        }

        /// <summary>
        /// Makes the filter condition grid visible. This runs only on the first load.
        /// </summary>
        private void KhoiTaoCacDieuKienLoc()
        {
            WindowCur.grdDieuKienLoc.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Must run on the UI thread because it assigns the viewer's ReportSource.
        /// LoadReportByThread calls it inside Dispatcher.Invoke.
        /// </summary>
        private void CreateObjectReport()
        {
            CrystalDecisions.CrystalReports.Engine.ReportDocument baocao = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            // The file name comes from the report's Str_Key. For example, "rep_DanhMucKho" loads
            // report\rep_DanhMucKho.rpt under the application folder when the default currency is
            // "VND". Any other currency loads report\rep_DanhMucKho_foreign.rpt instead.
            if (PublicVariable.PubDefaultCurrency.Equals("VND"))
            {
                baocao.Load(string.Format("{0}\\report\\{1}.rpt", AppDomain.CurrentDomain.BaseDirectory, WindowCur.ItemReportCur.Str_Key));
            }
            else
            {
                baocao.Load(string.Format("{0}\\report\\{1}_foreign.rpt", AppDomain.CurrentDomain.BaseDirectory, WindowCur.ItemReportCur.Str_Key));
            }
            baocao.SetDataSource(TableMain);
            baocao.SetParameterValue("Title", WindowCur.ItemReportCur.Tieu_De);
            baocao.SetParameterValue("Ten_Khach_San", PublicVariable.PubCompanyNameCur);
            // The company address goes into the header with a fixed Vietnamese label prefixed.
            baocao.SetParameterValue("Dia_Chi_Khach_San", "Địa chỉ: " + PublicVariable.PubCompanyAddressCur);
            Layout.ShowReportSigner(ItemReportByCom, baocao);

            WindowCur.crystalReportsViewer.ViewerCore.ReportSource = baocao;
            // Hides the viewer's side panel and turns off its own refresh. A new load goes through
            // LoadReportCommand instead.
            WindowCur.crystalReportsViewer.ViewerCore.ToggleSidePanel = Constants.SidePanelKind.None;
            WindowCur.crystalReportsViewer.ViewerCore.EnableRefresh = false;
        }

        /// <summary>
        /// Later loads (isFirstLoad false) keep the signer row already held and only re-run the
        /// query.
        /// </summary>
        private void LoadDataReport(bool isFirstLoad = true)
        {
            if (isFirstLoad)
            {
                ItemReportByCom = ReportByComModel.Instance.GetItemModel_ByIdKeyReport(ItemReport.IdKey);
            }

            string query = "";

            // Each Str_Key branch selects one catalog table filtered to the current company.
            if (ItemReport.Str_Key.Equals("rep_DanhMucPhong"))
            {
                query += string.Format("SELECT phong.*, kv.Ten_Khu_Vuc, lp.Ten_Loai_Phong");
                query += string.Format(" FROM Gdm_Phong as phong ");
                // The area and room-type tables are filtered to the company inside the joins. The
                // names joined onto each room then come only from that company's rows.
                query += string.Format(" LEFT OUTER JOIN (SELECT * FROM Gdm_Khu_Vuc WHERE IdKey_Company = {0}) as kv ON phong.Ma_Khu_Vuc = kv.Ma_Khu_Vuc", PublicVariable.PubIdCompanyCurrent);
                query += string.Format(" LEFT OUTER JOIN (SELECT * FROM Gdm_Loai_Phong WHERE IdKey_Company = {0}) as lp ON phong.Ma_Loai_Phong = lp.Ma_Loai_Phong", PublicVariable.PubIdCompanyCurrent);
                query += string.Format(" WHERE phong.IdKey_Company = {0} ", PublicVariable.PubIdCompanyCurrent);
            }
            else if (ItemReport.Str_Key.Equals("rep_DanhMucKhuVuc"))
            {
                query += string.Format("SELECT * FROM Gdm_Khu_Vuc WHERE IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            }
            else if (ItemReport.Str_Key.Equals("rep_DanhMucLoaiPhong"))
            {
                query += string.Format("SELECT * FROM Gdm_Loai_Phong WHERE IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            }
            else if (ItemReport.Str_Key.Equals("rep_DanhMucNguonKhach"))
            {
                query += string.Format("SELECT * FROM Gdm_Nguon_Khach WHERE IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            }
            else if (ItemReport.Str_Key.Equals("rep_DanhMucDoiTuong"))
            {
                query += string.Format("SELECT * FROM Gdm_Doi_Tuong WHERE IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            }
            else if (ItemReport.Str_Key.Equals("rep_DanhMucVatTu"))
            {
                query += string.Format("SELECT *, pl.Ten_Loai AS Ten_Loai_Vat_Tu FROM Gdm_Vat_Tu AS vt LEFT OUTER JOIN ");
                query += string.Format(" (SELECT * FROM Gdm_Phan_Loai WHERE Ma_Nhom_Phan_Loai = 'LOAI_VATTU') AS pl ON vt.Id_Loai_Vat_Tu = pl.Id", PublicVariable.PubIdCompanyCurrent);
                query += string.Format(" WHERE IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            }
            else if (ItemReport.Str_Key.Equals("rep_DanhMucTienTe"))
            {
                query += string.Format("SELECT * FROM Gdm_Tien_Te WHERE IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            }
            else if (ItemReport.Str_Key.Equals("rep_DanhMucNghiepVu"))
            {
                query += string.Format("SELECT * FROM Gdm_Nghiep_Vu WHERE IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            }
            else if (ItemReport.Str_Key.Equals("rep_DanhMucKho"))
            {
                query += string.Format("SELECT * FROM Gdm_Kho WHERE IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            }
            else if (ItemReport.Str_Key.Equals("rep_DanhMucCa"))
            {
                query += string.Format("SELECT * FROM Gdm_Ca WHERE IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            }

            // Runs on the worker thread. The TableMain setter raises its change notification from
            // there.
            TableMain = DataProvider.Instance.ExecuteQuery(query);
        }

        /// <summary>
        /// Locks the action buttons and main grid and shows the progress grid while the worker
        /// loads. It releases them on the UI thread after the report is rebuilt.
        /// </summary>
        private void LoadReportByThread(bool isFirstLoad = true)
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMain.IsEnabled = false;

            new Thread(() =>
            {
                LoadDataReport(isFirstLoad);

                WindowCur.Dispatcher.Invoke(() =>
                {
                    // Filter setup runs only on the first load. Reloads only rebuild the report
                    // document.
                    if (isFirstLoad)
                    {
                        KhoiTaoCacDieuKienLoc();

                        ShowDataComboBox();
                    }

                    CreateObjectReport();

                    WindowCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowCur.grdActionButton.IsEnabled = true;
                    WindowCur.grdMain.IsEnabled = true;
                });
            })
            { IsBackground = true }.Start();
        }

        public Rep_BaoCaoDanhMuc_Vm()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowCur = p as ReportWindow;
                // The report item is taken from the window, which must already hold ItemReportCur.
                // CreateObjectReport later reads the same property for the file name and title.
                ItemReport = WindowCur.ItemReportCur;
                WindowCur.Title = ItemReport.Ten_Bc;

                LoadReportByThread();
            });

            // Reloads the data and rebuilds the report without refetching the signer row or
            // redoing the filter setup.
            LoadReportCommand = new RelayCommand<Window>((p) => { return true; }, (p) => { LoadReportByThread(false); });

            ThoatCommand = new RelayCommand<Window>((p) => { return true; }, (p) => { p.Close(); });
        }
    }
}
