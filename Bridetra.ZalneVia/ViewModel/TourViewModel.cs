/*
 * Backs the tour list window: it fills the period, customer and staff filters, fetches tour detail
 * rows on a worker thread, builds the tour list from those rows, and shows the detail rows of
 * whichever tour is selected. LoadedWindowCommand has to run first, because it stores the window
 * in WindowBrowserCur and every helper below reaches controls through that reference. Loading runs
 * in a fixed order: LoadDataBrowser, then LoadDataMaster, then the UI update posted to the
 * dispatcher. That update selects the first row, and the resulting SelectedItemMaster change
 * refreshes ListTourCt and the record counter. Add and edit open EditTourWindow with the matching
 * action and this window as owner-side context.
 */
using Bridetra.BaseViewModel;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.ZalneVia.ViewModel
{
	public class TourViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
		#region //Khai báo các Command và Event dùng cho binding trên Window
		//----------------------------------------
		// Code cho giao diện người dùng chính nè
		//----------------------------------------

		public ICommand LoadedWindowCommand { get; set; }
		public ICommand AddCommand { get; set; }
		public ICommand EditCommand { get; set; }
		public ICommand CloseCommand { get; set; }
		public ICommand SearchCommand { get; set; }
		public ICommand AddNewRowCommand { get; set; }
		/// <summary>
		/// Handles a double-click on the tour grid. It does nothing when the grid has no selected
		/// item, and otherwise applies the same guard as EditCommand before opening the edit
		/// window.
		/// </summary>
		public void dtgMaster_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// The sender is cast with "as", so this assumes the handler is only attached to a
			// DataGrid.
			if ((sender as DataGrid).SelectedItem != null)
			{
				if (SelectedItemMaster == null || ListMaster == null)
				{
					System.Windows.MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return;
				}

				EditTourWindow f = new EditTourWindow(BridetraEnumDataAction.Edit, WindowBrowserCur);
				f.Show();
			}
		}

		#endregion

		#region //Khai báo các Property của Window, các Property này phải được Get, Set mới binding lên giao diện được
		private ObservableCollection<PhanLoai> _ListThoiGian;
		public ObservableCollection<PhanLoai> ListThoiGian
		{
			get { return _ListThoiGian; }
			set { _ListThoiGian = value; OnPropertyChanged("ListThoiGian"); }
		}
		/// <summary>
		/// Selected period option; its setter turns the option into the numeric period type and the
		/// date range used by LoadDataMaster.
		/// </summary>
		private PhanLoai _SelectedThoiGian;
		public PhanLoai SelectedThoiGian
		{
			get { return _SelectedThoiGian; }
			set
			{
				_SelectedThoiGian = value;
				OnPropertyChanged("SelectedThoiGian");
				// The captions are reset first so every change starts from the same labels.
				TitleTu_Ngay = "Từ ngày";
				TitleDen_Ngay = "Đến ngày";
				Loai_Thoi_Gian = 0;
				if (_SelectedThoiGian != null)
				{
					// Id must be a numeric string, or short.Parse throws; a null selection leaves
					// the type at 0.
					Loai_Thoi_Gian = short.Parse(_SelectedThoiGian.Id);
				}
				// The date inputs are shown only for options flagged IsTimerOption.
				VisibiledDate = Visibility.Collapsed;
				if (_SelectedThoiGian != null && _SelectedThoiGian.IsTimerOption == true)
				{
					VisibiledDate = Visibility.Visible;
				}
				if (Loai_Thoi_Gian == 10)
				{
					TitleTu_Ngay = "Từ ngày";
					TitleDen_Ngay = "Đến ngày";
				}
				// Type 9 is folded into 0, so LoadDataMaster takes the overload without dates; for
				// example, picking the option with Id "9" fetches rows regardless of date.
				if (Loai_Thoi_Gian == 9)
				{
					Loai_Thoi_Gian = 0;
				}
				// Both bounds are computed by the library from the final type value, after the
				// remapping above.
				Tu_Ngay = BridetraLibrary.GetDateTimeToFilter(Loai_Thoi_Gian, "Tu_Ngay");
				Den_Ngay = BridetraLibrary.GetDateTimeToFilter(Loai_Thoi_Gian, "Den_Ngay");
			}
		}
		private ObservableCollection<DoiTuong> _ListDoiTuong;
		public ObservableCollection<DoiTuong> ListDoiTuong
		{
			get { return _ListDoiTuong; }
			set { _ListDoiTuong = value; OnPropertyChanged("ListDoiTuong"); }
		}
		private DoiTuong _SelectedDoiTuong;
		public DoiTuong SelectedDoiTuong
		{
			get { return _SelectedDoiTuong; }
			set { _SelectedDoiTuong = value; OnPropertyChanged("SelectedDoiTuong"); }
		}
		private ObservableCollection<NhanVien> _ListNhanVien;
		public ObservableCollection<NhanVien> ListNhanVien
		{
			get { return _ListNhanVien; }
			set { _ListNhanVien = value; OnPropertyChanged("ListNhanVien"); }
		}
		private NhanVien _SelectedNhanVien;
		public NhanVien SelectedNhanVien
		{
			get { return _SelectedNhanVien; }
			set { _SelectedNhanVien = value; OnPropertyChanged("SelectedNhanVien"); }
		}
		private ObservableCollection<Tour> _ListAll;
		public ObservableCollection<Tour> ListAll
		{
			get { return _ListAll; }
			set { _ListAll = value; OnPropertyChanged("ListAll"); }
		}

		private ObservableCollection<Tour> _ListMaster;
		public ObservableCollection<Tour> ListMaster
		{
			get { return _ListMaster; }
			set { _ListMaster = value; OnPropertyChanged("ListMaster"); }
		}
		/// <summary>
		/// Current tour in the master grid; setting a non-null value reloads its detail rows and
		/// the record counter.
		/// </summary>
		private Tour _SelectedItemMaster;
		public Tour SelectedItemMaster
		{
			get { return _SelectedItemMaster; }
			set
			{
				_SelectedItemMaster = value;
				OnPropertyChanged("SelectedItemMaster");
				if (_SelectedItemMaster != null)
				{
					GetDataToVariable();
					// Builds the counter from the match by Id; for example, the third of five
					// tours gives "Bản ghi: 3/5 - " followed by its Ten_Code. If no Id matches,
					// IndexOf returns -1 and the counter shows 0.
					var dem = ListMaster == null ? 0 : ListMaster.Count;
					var index = ListMaster == null ? 0 : ListMaster.IndexOf(ListMaster.Where(x => x.Id == _SelectedItemMaster.Id).FirstOrDefault());
					Window_Info = string.Format("Bản ghi: {0}/{1} - {2}", index + 1, dem, SelectedItemMaster.Ten_Code);
				}
			}
		}

		/// <summary>
		/// Every detail row fetched by the last load; ListTourCt is the per-tour slice of it.
		/// </summary>
		private ObservableCollection<TourCt> _ListTourCtAll;
		public ObservableCollection<TourCt> ListTourCtAll
		{
			get { return _ListTourCtAll; }
			set { _ListTourCtAll = value; OnPropertyChanged("ListTourCtAll"); }
		}
		private ObservableCollection<TourCt> _ListTourCt;
		public ObservableCollection<TourCt> ListTourCt
		{
			get { return _ListTourCt; }
			set { _ListTourCt = value; OnPropertyChanged("ListTourCt"); }
		}
		private TourCt _SelectedItemTourCt;
		public TourCt SelectedItemTourCt
		{
			get { return _SelectedItemTourCt; }
			set
			{
				_SelectedItemTourCt = value;
				OnPropertyChanged("SelectedItemTourCt");
			}
		}
		/// <summary>
		/// Optional tour-group code passed straight to the detail queries, which may receive it as
		/// null.
		/// </summary>
		private string _Code_Doan;
		public string Code_Doan
		{
			get { return _Code_Doan; }
			set { _Code_Doan = value; OnPropertyChanged("Code_Doan"); }
		}
		private System.Windows.Visibility _VisibiledDate;
		public System.Windows.Visibility VisibiledDate
		{
			get { return _VisibiledDate; }
			set { _VisibiledDate = value; OnPropertyChanged("VisibiledDate"); }
		}

		private string _Window_Info;
		public string Window_Info
		{
			get { return _Window_Info; }
			set { _Window_Info = value; OnPropertyChanged("Window_Info"); }
		}
		private string _Title;
		public string Title
		{
			get { return _Title; }
			set { _Title = value; OnPropertyChanged("Title"); }
		}
		private TourWindow _WindowBrowserCur;
		public TourWindow WindowBrowserCur
		{
			get { return _WindowBrowserCur; }
			set { _WindowBrowserCur = value; OnPropertyChanged("WindowBrowserCur"); }
		}
		private string _TitleTu_Ngay;
		public string TitleTu_Ngay
		{
			get { return _TitleTu_Ngay; }
			set { _TitleTu_Ngay = value; OnPropertyChanged("TitleTu_Ngay"); }
		}
		private string _TitleDen_Ngay;
		public string TitleDen_Ngay
		{
			get { return _TitleDen_Ngay; }
			set
			{
				_TitleDen_Ngay = value; OnPropertyChanged("TitleDen_Ngay");
			}
		}
		private int _Loai_Thoi_Gian;
		public int Loai_Thoi_Gian
		{
			get { return _Loai_Thoi_Gian; }
			set
			{
				_Loai_Thoi_Gian = value; OnPropertyChanged("Loai_Thoi_Gian");
			}
		}
		private DateTime _Den_Ngay;
		public DateTime Den_Ngay
		{
			get { return _Den_Ngay; }
			set
			{
				_Den_Ngay = value; OnPropertyChanged("Den_Ngay");
			}
		}
		private DateTime _Tu_Ngay;
		public DateTime Tu_Ngay
		{
			get { return _Tu_Ngay; }
			set
			{
				_Tu_Ngay = value; OnPropertyChanged("Tu_Ngay");
			}
		}
		#endregion

		#region //------------- Khai báo các Event của Window
		/// <summary>
		/// Configures the three filter combo boxes and shows their current selections. The period
		/// filter must have a value, while customer and staff may be empty. It touches controls, so
		/// it runs on the UI thread inside Dispatcher.Invoke.
		/// </summary>
		private void ShowDataComboBox()
        {
            WindowBrowserCur.cboThoiGian.TableName = BridetraEnumListName.LOAI_THOIGIAN_LOC;
            WindowBrowserCur.cboThoiGian.IsAllowEmpty = false;
            WindowBrowserCur.cboThoiGian.IsLookUp = false;
            WindowBrowserCur.cboThoiGian.ShowDataDefault(SelectedThoiGian);
            WindowBrowserCur.cboDoiTuong.TableName = BridetraEnumListName.DOITUONG;
            WindowBrowserCur.cboDoiTuong.IsAllowEmpty = true;
            WindowBrowserCur.cboDoiTuong.IsLookUp = true;
            WindowBrowserCur.cboDoiTuong.ShowDataDefault(SelectedDoiTuong);
            WindowBrowserCur.cboNhanVien.TableName = BridetraEnumListName.TAPHOA_NHANVIEN;
            WindowBrowserCur.cboNhanVien.IsAllowEmpty = true;
            WindowBrowserCur.cboNhanVien.IsLookUp = true;
            WindowBrowserCur.cboNhanVien.ShowDataDefault(SelectedNhanVien);
        }
        /// <summary>
        /// Sets display formats on the grid columns. Money columns in both grids use the shared
        /// currency format, and vehicle count and kilometres use the number format. The binding is
        /// cast and assigned back to the column after its StringFormat is changed.
        /// </summary>
        private void FormatForColumnNumber()
        {
            Binding tbl = (Binding)WindowBrowserCur.dtgMaster_colThanh_Tien.Binding;
            tbl.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowBrowserCur.dtgMaster_colThanh_Tien.Binding = tbl;
			
			tbl = (Binding)WindowBrowserCur.dtgMaster_colTien_Ctv.Binding;
            tbl.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowBrowserCur.dtgMaster_colTien_Ctv.Binding = tbl;
			
			tbl = (Binding)WindowBrowserCur.dtgMaster_colTien_Vat.Binding;
            tbl.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowBrowserCur.dtgMaster_colTien_Vat.Binding = tbl;
			
			tbl = (Binding)WindowBrowserCur.dtgMaster_colDat_Coc.Binding;
            tbl.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowBrowserCur.dtgMaster_colDat_Coc.Binding = tbl;
			
			tbl = (Binding)WindowBrowserCur.dtgDoanhThu_colSluong_Xe.Binding;
            tbl.StringFormat = PublicVariable.PubStrNumberFormat;
            WindowBrowserCur.dtgDoanhThu_colSluong_Xe.Binding = tbl;
			
			tbl = (Binding)WindowBrowserCur.dtgDoanhThu_colSo_Km.Binding;
            tbl.StringFormat = PublicVariable.PubStrNumberFormat;
            WindowBrowserCur.dtgDoanhThu_colSo_Km.Binding = tbl;
			
			tbl = (Binding)WindowBrowserCur.dtgDoanhThu_colDon_Gia.Binding;
            tbl.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowBrowserCur.dtgDoanhThu_colDon_Gia.Binding = tbl;
			
			tbl = (Binding)WindowBrowserCur.dtgDoanhThu_colThanh_Tien.Binding;
            tbl.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowBrowserCur.dtgDoanhThu_colThanh_Tien.Binding = tbl;
			           
        }
        /// <summary>
        /// Narrows the loaded detail rows to those whose Code_Doan equals the selected tour's. It
        /// needs ListTourCtAll to be non-null, which LoadDataMaster ensures.
        /// </summary>
        private void GetDataToVariable()
        {
            if (SelectedItemMaster == null) { SelectedItemMaster = new Tour(); }
			ListTourCt = new ObservableCollection<TourCt>(ListTourCtAll.Where(p => p.Code_Doan == SelectedItemMaster.Code_Doan).ToList());
        }

		/// <summary>
		/// Set to true by both thread launchers just before loading, so LoadDataMaster replaces
		/// ListTourCtAll with the fresh rows and then clears it.
		/// </summary>
		private bool bFirstLoad;
        /// <summary>
        /// Runs on the worker thread. It defaults the period to type 2, loads the lookup lists, and
        /// then loads the data.
        /// </summary>
        private void LoadDataBrowser()
        {
			Loai_Thoi_Gian = 2;
			ListThoiGian = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_THOIGIAN_LOC"));
			if (Loai_Thoi_Gian != 0)
			{
				// Assigning SelectedThoiGian runs its setter, which also sets Tu_Ngay and Den_Ngay
				// before LoadDataMaster reads them.
				SelectedThoiGian = ListThoiGian.Where(s => s.Id.Trim() == Loai_Thoi_Gian.ToString().Trim()).ToList().FirstOrDefault();
			}                        
			ListDoiTuong = new ObservableCollection<DoiTuong>(DoiTuongModel.Instance.GetListModel());
			ListNhanVien = new ObservableCollection<NhanVien>(NhanVienModel.Instance.GetListModel());
			LoadDataMaster();
		}

		/// <summary>
		/// Fetches detail rows for the current filters, stores them, and derives the tour lists
		/// from them.
		/// </summary>
		void LoadDataMaster()
        {
			if (ListTourCtAll == null) { ListTourCtAll = new ObservableCollection<TourCt>(); }
			// An empty string is passed when no customer is selected.
			string pDoi_Tuong = "";
			if (SelectedDoiTuong != null) { pDoi_Tuong = SelectedDoiTuong.Id; }
			// Likewise for the tour operator (staff) filter.
			string pNhan_Vien = "";
			if (SelectedNhanVien != null) { pNhan_Vien = SelectedNhanVien.Id; }
			ObservableCollection<TourCt> ListTourCtTemp = new ObservableCollection<TourCt>();
			// Type 0, meaning no period or the remapped option 9, uses the overload without a date
			// range; any other type passes Tu_Ngay and Den_Ngay.
			if (Loai_Thoi_Gian == 0)
			{
				ListTourCtTemp = new ObservableCollection<TourCt>(TourModel.Instance.GetListCtModel(pDoi_Tuong, pNhan_Vien, Code_Doan));
			}
			else
			{
				ListTourCtTemp = new ObservableCollection<TourCt>(TourModel.Instance.GetListCtModel(Tu_Ngay, Den_Ngay, pDoi_Tuong, pNhan_Vien, Code_Doan));
			}
			if (bFirstLoad)
			{
				ListTourCtAll = new ObservableCollection<TourCt>(ListTourCtTemp);
				bFirstLoad = false;
			}
			else
			{
				ListTourCtAll.Concat(ListTourCtTemp);
			}
			// Tours are produced from the collected detail rows, not queried separately, so a tour
			// appears only if it has detail rows that match the filters.
			ListAll = new ObservableCollection<Tour>(TourModel.Instance.GetListModel_ByListTourCt(ListTourCtAll));
			// ListMaster is a separate collection, so changes to it leave ListAll unchanged.
			ListMaster = new ObservableCollection<Tour>(ListAll);
		}
		
		/// <summary>
		/// Runs the first full load off the UI thread. The progress bar is shown and the buttons
		/// and filters are disabled until the dispatcher callback restores them.
		/// </summary>
		private void LoadDataBrowserByThread()
        {
            //------- Hiển thị thanh tiến trình
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            WindowBrowserCur.grdWindow_Info.Visibility = Visibility.Hidden;
            WindowBrowserCur.grdFilter.IsEnabled = false;
			bFirstLoad = true;
			System.Threading.Thread t1 = new System.Threading.Thread(() =>
            {
                try
                {
                    // Exceptions are only logged, so the UI is still re-enabled after a failed
                    // load.
                    LoadDataBrowser();
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
                // Invoke blocks the worker until the UI update finishes. Selecting the first row
                // fires SelectedItemMaster and fills the detail grid.
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    ShowDataComboBox();
                    if (ListMaster == null || ListMaster.Count == 0)
                    {
                        Window_Info = "Chưa có bản ghi nào!";
                    }
                    else
                    {
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMaster);
                    }
                    //------- Ẩn thanh tiến trình
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                    WindowBrowserCur.grdWindow_Info.Visibility = Visibility.Visible;
                    WindowBrowserCur.grdFilter.IsEnabled = true;
                });
            });
            // A background thread does not keep the process alive once the windows close.
            t1.IsBackground = true;
            t1.Start();
        }
        /// <summary>
        /// Same flow as LoadDataBrowserByThread, but it keeps the lookup lists and current filters
        /// and only reruns LoadDataMaster.
        /// </summary>
        private void SearchDataByThread()
        {
            //------- Hiển thị thanh tiến trình
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            WindowBrowserCur.grdWindow_Info.Visibility = Visibility.Hidden;
            WindowBrowserCur.grdFilter.IsEnabled = false;
			bFirstLoad = true;
			System.Threading.Thread t1 = new System.Threading.Thread(() =>
            {
                try
                {
                    LoadDataMaster();
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    ShowDataComboBox();
                    if (ListMaster.Count == 0)
                    {
                        Window_Info = "Chưa có bản ghi nào!";
                    }
                    else
                    {
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMaster);
                    }
                    //------- Ẩn thanh tiến trình
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                    WindowBrowserCur.grdWindow_Info.Visibility = Visibility.Visible;
                    WindowBrowserCur.grdFilter.IsEnabled = true;
                });
            });
            t1.IsBackground = true;
            t1.Start();
        }
		#endregion

		/// <summary>
		/// Wires the window commands. Every command's can-execute check always returns true.
		/// </summary>
		public TourViewModel()
		{      
			//Load Window lần đầu load lên
			LoadedWindowCommand = new RelayCommand<Window>((p) =>
			{
				return true;
			}, (p) =>
			{
				// The Loaded event supplies the window as the parameter, and it is stored here
				// before any helper that uses WindowBrowserCur runs.
				WindowBrowserCur = p as TourWindow;
				Title = "Danh sách lịch trình: F2-Thêm; F3-Sửa; F4-Lọc; F5-Làm mới; F6-Gộp; F7-In; Ctrl_F7-Xem; F8-Hủy Tour; F11-Import; F12-Export; Esc-Thoát";
				// Replaces the application-wide selected-row brush with one parsed from the
				// configured colour string. This affects every grid that uses that resource, not
				// only this window.
				Application.Current.Resources["BridetraColorGridSelectedRow"] = (SolidColorBrush)new BrushConverter().ConvertFromString(PublicVariable.PubColorGridSelectedRow);
				FormatForColumnNumber();
				LoadDataBrowserByThread();
			});
			AddCommand = new RelayCommand<Window>((p) =>
			{
				return true;
			}, (p) =>
			{
				// Opens the editor in Add mode without requiring a selection.
				EditTourWindow f = new EditTourWindow(BridetraEnumDataAction.Add, WindowBrowserCur);
				f.Show();
			});
			EditCommand = new RelayCommand<Window>((p) =>
			{
				return true;
			}, (p) =>
			{
				// An edit needs both a loaded list and a selected tour; otherwise a localized
				// notice is shown instead.
				if (SelectedItemMaster == null || ListMaster == null)
				{
					System.Windows.MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return;
				}

				EditTourWindow f = new EditTourWindow(BridetraEnumDataAction.Edit, WindowBrowserCur);
				f.Show();
			});
			SearchCommand = new RelayCommand<Window>((p) =>
			{
				return true;
			}, (p) =>
			{
				SearchDataByThread();
			});
			CloseCommand = new RelayCommand<Window>((p) =>
			{
				return true;
			}, (p) =>
			{
				// Closes the window passed as the command parameter.
				p.Close();
			});

			AddNewRowCommand = new RelayCommand<Window>((p) =>
			{
				return true;
			}, (p) =>
			{
				MessageBox.Show("Đang phát triển");
				return;
			});
		}
	}
}
