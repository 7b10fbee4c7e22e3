/*
 * Window for one selected report that attaches a view model chosen by the report's Str_Key.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.Report.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.Report
{
    /// <summary>
    /// Interaction logic for ReportWindow.xaml
    /// </summary>
    public partial class ReportWindow : Window
    {
        private Bridetra.DrareTia.DTO.Report itemReportCur;

        /// <summary>
        /// Typed as the base view model so that an instance of any derived view model can be
        /// stored.
        /// </summary>
        public BaseViewModel.BaseViewModel Viewmodel { get; set; }
        public Bridetra.DrareTia.DTO.Report ItemReportCur { get => itemReportCur; set => itemReportCur = value; }

        public ReportWindow( Bridetra.DrareTia.DTO.Report itemReportCur)
        {
            InitializeComponent();            
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            // A null report returns right after InitializeComponent, leaving ItemReportCur,
            // Viewmodel and DataContext unset.
            if (itemReportCur == null)
                return;
            ItemReportCur = itemReportCur;
            // Only these ten keys get a Rep_BaoCaoDanhMuc_Vm; any other key leaves the window
            // without a view model or DataContext. Str_Key must be non-null, since Equals is
            // called on it.
            if (itemReportCur.Str_Key.Equals("rep_DanhMucPhong")
                || itemReportCur.Str_Key.Equals("rep_DanhMucKhuVuc")
                || itemReportCur.Str_Key.Equals("rep_DanhMucLoaiPhong")
                || itemReportCur.Str_Key.Equals("rep_DanhMucNguonKhach")
                || itemReportCur.Str_Key.Equals("rep_DanhMucDoiTuong")
                || itemReportCur.Str_Key.Equals("rep_DanhMucVatTu")
                || itemReportCur.Str_Key.Equals("rep_DanhMucKho")
                || itemReportCur.Str_Key.Equals("rep_DanhMucTienTe")
                || itemReportCur.Str_Key.Equals("rep_DanhMucCa")
                || itemReportCur.Str_Key.Equals("rep_DanhMucNghiepVu")
            )
            {
                Rep_BaoCaoDanhMuc_Vm viewModel = new Rep_BaoCaoDanhMuc_Vm();
                BaseViewModel.BaseViewModel viewmodelBase = viewModel;
                this.Viewmodel = viewModel;
                this.DataContext = viewmodelBase;
            }
        }

    }
}
