/*
 * Drives the tour editor window, which holds a master Tour with its form fields, an editable grid
 * of TourCt detail rows, and lookup lists for customers, staff, routes and vehicle types.
 * LoadedWindowCommand captures the EditTourWindow. ReLoadFromListByThread then fills the lists on
 * a background thread, along with either a fresh Tour or the browser window's selected one, and
 * finishes combobox and focus setup on the UI thread. As the user types, the grid handlers add and
 * delete rows through the grid's current item and recompute amounts on SelectedTourCt. SaveCommand
 * runs CheckSaveData, which copies the form into ItemTour and validates it; SaveDataByThread then
 * stores it in the background and closes the window on success. In edit mode a timestamp read at
 * load time is read again before saving, and a record changed in between is refused.
 */
using Bridetra.BaseViewModel;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using Bridetra.ZalneVia.UserControlZalneVia;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Bridetra.ZalneVia.ViewModel
{
    /// <summary>
    /// Every public property below stores its value and then raises OnPropertyChanged with its own
    /// name, without comparing to the old value, so bindings refresh even when the same value is
    /// assigned again.
    /// </summary>
    public class TourCtViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region "Properties"
        ObservableCollection<NhanVien> _ListNhanVien;
        public ObservableCollection<NhanVien> ListNhanVien { get => _ListNhanVien; set { _ListNhanVien = value; OnPropertyChanged(nameof(ListNhanVien)); } }
        NhanVien _SelectedNhanVien;
        public NhanVien SelectedNhanVien { get => _SelectedNhanVien; set { _SelectedNhanVien = value; OnPropertyChanged(nameof(SelectedNhanVien)); } }
        ObservableCollection<PhanLoai> _ListPhanLoai;
        public ObservableCollection<PhanLoai> ListPhanLoai { get => _ListPhanLoai; set { _ListPhanLoai = value; OnPropertyChanged(nameof(ListPhanLoai)); } }
  
        ObservableCollection<DoiTuong> _ListDoiTuong;
        public ObservableCollection<DoiTuong> ListDoiTuong { get => _ListDoiTuong; set { _ListDoiTuong = value; OnPropertyChanged(nameof(ListDoiTuong)); } }
        DoiTuong _SelectedDoiTuong;
        public DoiTuong SelectedDoiTuong { get => _SelectedDoiTuong; set { _SelectedDoiTuong = value; OnPropertyChanged(nameof(SelectedDoiTuong)); } }

        ObservableCollection<TuyenDuong> _ListTuyenDuong;
        public ObservableCollection<TuyenDuong> ListTuyenDuong { get => _ListTuyenDuong; set { _ListTuyenDuong = value; OnPropertyChanged(nameof(ListTuyenDuong)); } }

        Tour _ItemTour;
        /// <summary>
        /// The master record being edited. It is a blank Tour from TourAddNewRow in new mode, or
        /// the browser window's SelectedItemMaster in edit mode. SetValuesToSave writes the form
        /// fields into it, and LuuDuLieu saves it together with ListTourCt.
        /// </summary>
        public Tour ItemTour { get => _ItemTour; set { _ItemTour = value; OnPropertyChanged(nameof(ItemTour)); } }

        ObservableCollection<TourCt> _ListTourCt;
        public ObservableCollection<TourCt> ListTourCt { get => _ListTourCt; set { _ListTourCt = value; OnPropertyChanged(nameof(ListTourCt)); } }

        TourCt _SelectedTourCt;
        /// <summary>
        /// The row the value handlers act on: TinhLaiTien recomputes it, and the route and
        /// vehicle-type SelectionChanged handlers update the rows whose Id matches its Id.
        /// LoadDataList sets it to the first row, or null when ListTourCt is empty.
        /// </summary>
        public TourCt SelectedTourCt { get => _SelectedTourCt; set { _SelectedTourCt = value; OnPropertyChanged(nameof(SelectedTourCt)); } }

        /// <summary>
        /// Dat_Coc, Code_Doan, Ten_Code, Ngay_Out, Ong_Ba, Dia_Chi and Tel are copied back into
        /// ItemTour by SetValuesToSave. In edit mode LoadDataList fills them from ItemTour,
        /// trimming the strings.
        /// </summary>
        decimal _Dat_Coc;
        public decimal Dat_Coc { get => _Dat_Coc; set { _Dat_Coc = value; OnPropertyChanged(nameof(Dat_Coc)); } }

        string _Code_Doan;
        public string Code_Doan { get => _Code_Doan; set { _Code_Doan = value; OnPropertyChanged(nameof(Code_Doan)); } }
        string _Ten_Code;
        public string Ten_Code { get => _Ten_Code; set { _Ten_Code = value; OnPropertyChanged(nameof(Ten_Code)); } }

        /// <summary>
        /// Only LoadDataList's edit branch assigns this. In new mode it stays at default(DateTime),
        /// which equals DateTime.MinValue, unless a bound control sets it, and CheckSaveData
        /// rejects that value.
        /// </summary>
        DateTime _Ngay_Out;
        public DateTime Ngay_Out { get => _Ngay_Out; set { _Ngay_Out = value; OnPropertyChanged(nameof(Ngay_Out)); } }
        /// <summary>
        /// Used only in edit mode to look up SelectedDoiTuong. The id that gets saved comes from
        /// SelectedDoiTuong in SetValuesToSave, not from this field; Id_Nvien_Dhanh below works the
        /// same way for SelectedNhanVien.
        /// </summary>
        string _Id_Dtuong;
        public string Id_Dtuong { get => _Id_Dtuong; set { _Id_Dtuong = value; OnPropertyChanged(nameof(Id_Dtuong)); } }
        string _Id_Nvien_Dhanh;
        public string Id_Nvien_Dhanh { get => _Id_Nvien_Dhanh; set { _Id_Nvien_Dhanh = value; OnPropertyChanged(nameof(Id_Nvien_Dhanh)); } }


        string _Ghi_Chu;
        public string Ghi_Chu { get => _Ghi_Chu; set { _Ghi_Chu = value; OnPropertyChanged(nameof(Ghi_Chu)); } }
        string _Ong_Ba;
        public string Ong_Ba { get => _Ong_Ba; set { _Ong_Ba = value; OnPropertyChanged(nameof(Ong_Ba)); } }
        string _Dia_Chi;
        public string Dia_Chi { get => _Dia_Chi; set { _Dia_Chi = value; OnPropertyChanged(nameof(Dia_Chi)); } }
        string _Tel;
        public string Tel { get => _Tel; set { _Tel = value; OnPropertyChanged(nameof(Tel)); } }

        string _Title;
        public string Title { get => _Title; set { _Title = value; OnPropertyChanged(nameof(Title)); } }
        EditTourWindow _WindowEditorCur;
        /// <summary>
        /// Set from the LoadedWindowCommand parameter. Every grid handler, the loader and the save
        /// steps dereference it, so they rely on the window's Loaded command having run first.
        /// </summary>
        public EditTourWindow WindowEditorCur { get => _WindowEditorCur; set { _WindowEditorCur = value; OnPropertyChanged(nameof(WindowEditorCur)); } }
        string _Window_Info;
        public string Window_Info { get => _Window_Info; set { _Window_Info = value; OnPropertyChanged(nameof(Window_Info)); } }
        bool bFirstLoad;
        /// <summary>
        /// timeStamp holds the Gps_Tour timestamp read at edit-mode load, and timeStampCode holds
        /// the Code_Doan it was read by. CheckSaveData re-reads with timeStampCode, so editing
        /// Code_Doan in the form does not change which record is checked. In new mode both stay
        /// empty and no check is made.
        /// </summary>
        string timeStamp = "";
        string timeStampCode = "";
        #endregion 
        #region "Commands"
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand ThemDongCommand { get; set; }
        public ICommand XoaDongCommand { get; set; }
        #endregion
        /// <summary>
        /// Appends a blank row from TourCtAddNewRow only when the grid's current item is the last
        /// row, so Enter on an earlier row just moves on. With 3 rows the current index must be 2.
        /// With an empty list lTotalRow - 1 is -1, which is the value IndexOf returns when
        /// CurrentItem is not in Items.
        /// </summary>
        void AddNewRow(DataGrid dtg)
        {
            int lCurRow = dtg.Items.IndexOf(dtg.CurrentItem);
            int lTotalRow = 0;
            if (ListTourCt != null)
            {
                lTotalRow = ListTourCt.Count;
            }
            if (lCurRow == lTotalRow - 1 )
            {
                //ADD and REFRESH
                ListTourCt.Add(TourCtAddNewRow());
                dtg.ItemsSource = ListTourCt;
            }
        }
        /// <summary>
        /// Removes the grid's current row from ListTourCt. If that leaves the list empty it calls
        /// AddNewRow to offer a fresh entry row, which is added only when IndexOf reports -1 for
        /// the current item.
        /// </summary>
        void DeleteOneRow(DataGrid dtg)
        {
            int lCurRow = dtg.Items.IndexOf(dtg.CurrentItem);
            ListTourCt.RemoveAt(lCurRow);
            dtg.ItemsSource = ListTourCt;
            if (ListTourCt.Count == 0)
            {
                AddNewRow(dtg);
            }
        }
        /// <summary>
        /// Handles Enter in the detail grid; every other key passes through untouched. Marking the
        /// event handled suppresses the grid's own Enter behaviour. Focus moves to the next element
        /// instead, and the current row becomes the selected row before the column checks run.
        /// </summary>
        public void dtgDoanhThu_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            FrameworkElement elementFocus = e.OriginalSource as FrameworkElement;
            if (e.Key != Key.Return) return;
            e.Handled = true;
            //Chuyển focus xuống control tiếp theo
            elementFocus.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            //AddNewRow
            int lCurRow = (sender as DataGrid).Items.IndexOf((sender as DataGrid).CurrentItem);
            (sender as DataGrid).SelectedIndex = lCurRow;
            int lCurCol = (sender as DataGrid).CurrentColumn.DisplayIndex;
            // Only the route column and the colThem column react further; in any other column
            // Enter just moves focus. The route check comes first, so a row with no route is
            // dropped there before its amounts are looked at.
            if (lCurCol == WindowEditorCur.dtgDoanhThu_colTuyenDuong.DisplayIndex || lCurCol == WindowEditorCur.dtgDoanhThu_colThem.DisplayIndex)
            {
                // Enter in the route column on a row with neither a route code nor a route name
                // ends entry: the blank row is dropped and focus jumps to the Save button.
                if (lCurCol == WindowEditorCur.dtgDoanhThu_colTuyenDuong.DisplayIndex && string.IsNullOrEmpty(SelectedTourCt.Ma_Tuyen) && string.IsNullOrEmpty(SelectedTourCt.Ten_Tuyen))
                {
                    DeleteOneRow(sender as DataGrid);
                    BridetraControlsLib.SetFocusControl(WindowEditorCur.grdActionButton, "btnSave");
                    return;
                }
                if (lCurCol == WindowEditorCur.dtgDoanhThu_colThem.DisplayIndex)
                {
                    // A fresh row from TourCtAddNewRow has Sluong_Xe 1, so the sum is 1 and Enter
                    // here adds another row instead of deleting this one. Only a row whose four
                    // values sum to zero, such as all four at 0, is dropped and focus sent to
                    // Save.
                    if (SelectedTourCt.Thanh_Tien + SelectedTourCt.Don_Gia + SelectedTourCt.So_Km + SelectedTourCt.Sluong_Xe == 0)
                    {
                        DeleteOneRow(sender as DataGrid);
                        BridetraControlsLib.SetFocusControl(WindowEditorCur.grdActionButton, "btnSave");
                        return;
                    }
                    // Reached only with a non-zero sum; AddNewRow appends only when this is the
                    // last row.
                    AddNewRow(sender as DataGrid);
                }
            }

        }
        /// <summary>
        /// Reacts only to committed edits. It reads the edited column's binding path to learn which
        /// field changed and, for the four amount fields, calls TinhLaiTien with that field name.
        /// </summary>
        public void dtgDoanhThu_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit)
                return;

            // Template columns such as the route and vehicle-type comboboxes are not
            // DataGridTextColumn, so the as-cast gives null and they are ignored here.
            if ((((Object)e.Column) as DataGridTextColumn) != null)
            {
                int lCurRow = e.Row.GetIndex();
                var lvwItem = ListTourCt[lCurRow];
                Binding lvwColBinding = ((((Object)e.Column) as DataGridTextColumn).Binding as Binding);
                string lFieldName = lvwColBinding.Path.Path; //Tên trường ở lưới master  mvwList[lCurRow].Field_Name;
                // Only these four fields feed the amount formula; edits to other text columns such
                // as Luu_Dem or Tien_Vat leave the amounts alone.
                if (lFieldName == "Sluong_Xe" || lFieldName == "So_Km" || lFieldName == "Don_Gia" || lFieldName == "Thanh_Tien")
                {
                    TinhLaiTien(lFieldName);
                }
            }
        }


        public void dtgDoanhThu_CurrentCellChanged(object sender, EventArgs e)
        {
        }
        //DataGrid
        public void dtgDoanhThu_colTuyenDuong_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs for each combobox the route column creates. It binds the combobox to the
            // Gams_Ctuyen list in lookup mode, disallows empty, and redisplays an item already
            // selected so an existing row shows its route.
            if (sender is BridetraFilteredComboBox)
            {
                var cbb = sender as BridetraFilteredComboBox;
                cbb.TableName = PublicVariable.BridetraEnumListName.Gams_Ctuyen;
                cbb.IsLookUp = true;
                cbb.IsAllowEmpty = false;
                if ((sender as ComboBox).SelectedItem != null)
                {
                    cbb.ShowDataDefault((sender as ComboBox).SelectedItem);
                }
            }
        }
        /// <summary>
        /// Copies the chosen route into the matching rows. The combobox item's ToString() is taken
        /// as the route code, the route name is looked up in ListTuyenDuong, and the rows with
        /// SelectedTourCt's Id receive both. If no route has that code, FirstOrDefault gives null,
        /// reading Ten_Tuyen throws, and the catch shows the exception text.
        /// </summary>
        public void dtgDoanhThu_colTuyenDuong_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                string lcMa_Tuyen = "";
                if ((sender as ComboBox).SelectedItem != null)
                {
                    lcMa_Tuyen = (sender as ComboBox).SelectedItem.ToString();
                }
                if (!string.IsNullOrEmpty(lcMa_Tuyen))
                {
                    var lvwTuyenDuong = ListTuyenDuong.Where(x => x.Ma_Tuyen == lcMa_Tuyen).FirstOrDefault<TuyenDuong>();
                    // The Select lambda changes the rows themselves; ToList is what forces it to
                    // run over every matching row.
                    var lvwSelectedItem = ListTourCt.Where(x => x.Id == SelectedTourCt.Id).Select(S =>
                    {
                        S.Ma_Tuyen = lcMa_Tuyen;
                        S.Ten_Tuyen = lvwTuyenDuong.Ten_Tuyen;
                        return S;
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Same setup as the route column, but for the Loai_Xe list and without lookup mode.
        /// </summary>
        public void dtgDoanhThu_colLoaiXe_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is BridetraFilteredComboBox)
            {
                var cbb = sender as BridetraFilteredComboBox;
                cbb.TableName = PublicVariable.BridetraEnumListName.Loai_Xe;
                cbb.IsLookUp = false;
                cbb.IsAllowEmpty = false;
                if ((sender as ComboBox).SelectedItem != null)
                {
                    cbb.ShowDataDefault((sender as ComboBox).SelectedItem);
                }
            }
        }
        /// <summary>
        /// Stores the picked vehicle type's Id on the rows matching SelectedTourCt.Id. The selected
        /// item is cast with as, so an item that is not a PhanLoai makes the Id read throw, and the
        /// catch shows the message. CheckSaveData later requires Id_Loai_Xe on every counted row.
        /// </summary>
        public void dtgDoanhThu_colLoaiXe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                string lcId_Loai_Xe = "";
                if ((sender as ComboBox).SelectedItem != null)
                {
                    lcId_Loai_Xe = ((sender as ComboBox).SelectedItem as PhanLoai).Id;
                }
                if (!string.IsNullOrEmpty(lcId_Loai_Xe))
                {
                    var lvwTuyenDuong = ListPhanLoai.Where(x => x.Id == lcId_Loai_Xe).FirstOrDefault<PhanLoai>();

                    var lvwSelectedItem = ListTourCt.Where(x => x.Id == SelectedTourCt.Id).Select(S =>
                    {
                        S.Id_Loai_Xe = lcId_Loai_Xe  ;
                        return S;
                    }).ToList();

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        // KHAI BÁO
         
        public TourCtViewModel()
        {
            // Runs once the window has loaded and is the entry point for everything else. It
            // applies the language resources for the current thread culture, keeps the window, and
            // replaces the application-wide BridetraColorGridSelectedRow brush. It then sets the
            // title by mode, starts the background load and formats the grid columns.
            // FormatForColumnEdit runs right after the thread starts, without waiting for the load
            // to finish.
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) => 
            {
                BridetraLibrary.GetResourceLanguage(p, System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                WindowEditorCur = p as EditTourWindow;
                // Setup for some thing
                Application.Current.Resources["BridetraColorGridSelectedRow"] = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFromString(PublicVariable.PubColorGridSelectedRow));
                // Check if is Load or New ?
                if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.newMode)
                {
                    Title = "Thêm lịch trình mới";
                }
                else
                {
                    Title = "Sửa lịch trình";
                }
                // ReLoad data from List.
                ReLoadFromListByThread();
                FormatForColumnEdit();
            });
            // SaveCommand
            SaveCommand = new RelayCommand<Window>((p) => 
            {
                // CheckValidateData returns true unconditionally, so this predicate never disables
                // Save, and all checks happen in CheckSaveData when it is clicked.
                return CheckValidateData();
            }, (p) => 
            {
                // The save starts only when CheckSaveData passes; a failed check has already shown
                // its own warning.
                if (CheckSaveData())
                {
                    SaveDataByThread();
                }
            });
            // CloseCommand
            CloseCommand = new RelayCommand<Window>((p) => { return true; }, (p) => 
            {
                p.Close();
            });
            // ThemDongCommand
            ThemDongCommand = new RelayCommand<Window>((p) => { return true; }, (p) => 
            {
                // Both row commands only show their own name in a message box. Rows are added and
                // removed through the grid's Enter handling instead.
                MessageBox.Show("ThemDongCommand");
                });
            // XoaDongCommand
            XoaDongCommand = new RelayCommand<Window>((p) => { return true; }, (p) => 
            {
                MessageBox.Show("XoaDongCommand");
            });

        }
        
        #region "1. Methods declaration"
        /// <summary>
        /// Sets display formats on 11 grid columns by editing each column's Binding and assigning
        /// it back. The three count columns Sluong_Xe, So_Km and Sluong_Knuoc get
        /// PubStrNumberFormat, and the other eight get PubStrFormatCurrency. Each explicit cast to
        /// Binding throws if a column's binding is of another kind.
        /// </summary>
        void FormatForColumnEdit()
        {
            Binding lvwBinding;
            lvwBinding = (Binding)WindowEditorCur.dtgDoanhThu_colSluong_Xe.Binding;
            lvwBinding.StringFormat = PublicVariable.PubStrNumberFormat;
            WindowEditorCur.dtgDoanhThu_colSluong_Xe.Binding = lvwBinding;

            lvwBinding = (Binding)WindowEditorCur.dtgDoanhThu_colLxe_Thu.Binding;
            lvwBinding.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowEditorCur.dtgDoanhThu_colLxe_Thu.Binding = lvwBinding;

            lvwBinding = (Binding)WindowEditorCur.dtgDoanhThu_colSo_Km.Binding;
            lvwBinding.StringFormat = PublicVariable.PubStrNumberFormat;
            WindowEditorCur.dtgDoanhThu_colSo_Km.Binding = lvwBinding;

            lvwBinding = (Binding)WindowEditorCur.dtgDoanhThu_colDon_Gia.Binding;
            lvwBinding.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowEditorCur.dtgDoanhThu_colDon_Gia.Binding = lvwBinding;

            lvwBinding = (Binding)WindowEditorCur.dtgDoanhThu_colThanh_Tien.Binding;
            lvwBinding.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowEditorCur.dtgDoanhThu_colThanh_Tien.Binding = lvwBinding;

            lvwBinding = (Binding)WindowEditorCur.dtgDoanhThu_colLuu_Dem.Binding;
            lvwBinding.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowEditorCur.dtgDoanhThu_colLuu_Dem.Binding = lvwBinding;

            lvwBinding = (Binding)WindowEditorCur.dtgDoanhThu_colTang_Giam.Binding;
            lvwBinding.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowEditorCur.dtgDoanhThu_colTang_Giam.Binding = lvwBinding;

            lvwBinding = (Binding)WindowEditorCur.dtgDoanhThu_colTien_Vat.Binding;
            lvwBinding.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowEditorCur.dtgDoanhThu_colTien_Vat.Binding = lvwBinding;

            lvwBinding = (Binding)WindowEditorCur.dtgDoanhThu_colSluong_Knuoc.Binding;
            lvwBinding.StringFormat = PublicVariable.PubStrNumberFormat;
            WindowEditorCur.dtgDoanhThu_colSluong_Knuoc.Binding = lvwBinding;

            lvwBinding = (Binding)WindowEditorCur.dtgDoanhThu_colTien_Knuoc.Binding;
            lvwBinding.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowEditorCur.dtgDoanhThu_colTien_Knuoc.Binding = lvwBinding;

            lvwBinding = (Binding)WindowEditorCur.dtgDoanhThu_colTong_Tien.Binding;
            lvwBinding.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowEditorCur.dtgDoanhThu_colTong_Tien.Binding = lvwBinding;
        }
        /// <summary>
        /// Keeps Thanh_Tien in step with Sluong_Xe * So_Km * Don_Gia on SelectedTourCt, in both
        /// directions. Editing Thanh_Tien solves back for Don_Gia: with 2 cars, 100 km and
        /// Thanh_Tien 400000, Don_Gia becomes 400000 / 200 = 2000. Editing Don_Gia, Sluong_Xe or
        /// So_Km recomputes Thanh_Tien, for example 2 * 100 * 2000 = 400000. Any other field name,
        /// including the default empty string, does nothing.
        /// </summary>
        void TinhLaiTien(string sField = "")
        {
            // Lượng XE * KM * GIÁ = TỔNG CỘNG
            if (sField.Equals("Thanh_Tien"))
            {
                // Sự kiện mỗi khi thay đổi Thành_Tiền 
                if (SelectedTourCt == null)
                {
                    return;
                }
                // The product plus PubLamTronTienNguyenTe is used only for this comparison; the
                // values assigned below are computed without it.
                if (SelectedTourCt.Thanh_Tien != (SelectedTourCt.Sluong_Xe * SelectedTourCt.So_Km * SelectedTourCt.Don_Gia + PublicVariable.PubLamTronTienNguyenTe))
                { 
                    // Skipping a zero product of cars and km avoids a division by zero, and
                    // Don_Gia keeps its old value in that case.
                    if (SelectedTourCt.Sluong_Xe * SelectedTourCt.So_Km != 0)
                    {
                        SelectedTourCt.Don_Gia = SelectedTourCt.Thanh_Tien / (SelectedTourCt.Sluong_Xe * SelectedTourCt.So_Km);
                    }
                }

            }
            else if (sField.Equals("Don_Gia") || sField.Equals("Sluong_Xe") || sField.Equals("So_Km"))
            {
                // Sự kiện mỗi khi thay đổi Thành_Tiền 
                if (SelectedTourCt == null)
                {
                    return;
                }
                if (SelectedTourCt.Thanh_Tien != (SelectedTourCt.Sluong_Xe * SelectedTourCt.So_Km * SelectedTourCt.Don_Gia + PublicVariable.PubLamTronTienNguyenTe))
                {
                    SelectedTourCt.Thanh_Tien = SelectedTourCt.Sluong_Xe * SelectedTourCt.So_Km * SelectedTourCt.Don_Gia;
                }

            }
        }


        /// <summary>
        /// Builds a blank master for new mode: a fresh Guid string as Id, the current company and
        /// user, empty codes, zero amounts, ModifiedBy -1 and IsActive true. The form properties
        /// are not filled from it, so they keep their own defaults until the user types.
        /// </summary>
        private Tour TourAddNewRow()
        {
            return new Tour()
            {
                Id = Guid.NewGuid().ToString(),
                IdKey_Company = PublicVariable.PubIdCompanyCurrent ,
                Code_Doan = "",
                Ten_Code = "",
                Ngay_Out = BridetraLibrary.GetDatetime_UtcLocal(),
                Tien_Cphi = 0,
                Tien_Ctv = 0,
                Lxe_Thu = 0,
                Dat_Coc = 0,
                Thanh_Tien = 0,
                Id_Dtuong = "",
                Ghi_Chu = "",
                CreatedBy = PublicVariable.PubIdUserCurrent,
                ModifiedBy = -1,
                IsActive = true,
            };
        }
        /// <summary>
        /// Builds a blank detail row the same way, with both Ngay_Thien and Ngay_In set to now by
        /// GetDatetime_UtcLocal. Sluong_Xe starts at 1, not 0. That makes an untouched row count in
        /// CheckSaveData's Tong_Tien + Sluong_Xe &gt; 0 filter when Tong_Tien is 0, and keeps it
        /// from being dropped by Enter in colThem.
        /// </summary>
        private TourCt TourCtAddNewRow()
        {
            return new TourCt()
            {
                Id = Guid.NewGuid().ToString(),
                IdKey_Company = PublicVariable.PubIdCompanyCurrent,
                Ma_Tuyen = "",
                Ten_Tuyen = "",
                Ngay_Thien = BridetraLibrary.GetDatetime_UtcLocal(),
                Ngay_In = BridetraLibrary.GetDatetime_UtcLocal(),
                Sluong_Xe = 1,
                So_Km = 0,
                Don_Gia = 0,
                Thanh_Tien = 0,
                Ghi_Chu = "",
                CreatedBy = PublicVariable.PubIdUserCurrent,
                ModifiedBy = -1,
                IsActive = true,
            };
        }

        /// <summary>
        /// Runs on the loader thread. It fills the four lookup lists from the model singletons,
        /// with vehicle types taken as the PhanLoai rows of group LOAI_XE, then sets up the master
        /// and its rows by mode. Any exception is logged and shown and the method returns false;
        /// one example is a null string field on an edited Tour reaching Trim.
        /// </summary>
        bool LoadDataList()
        {
            try
            {
                ListDoiTuong = new ObservableCollection<DoiTuong>(DoiTuongModel.Instance.GetListModel());
                ListNhanVien = new ObservableCollection<NhanVien>(NhanVienModel.Instance.GetListModel());
                ListTuyenDuong = new ObservableCollection<TuyenDuong>(TuyenDuongModel.Instance.GetListModel());
                ListPhanLoai = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_XE"));
                // CHECK NEW && EDIT
                if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.newMode)
                {
                    ItemTour = TourAddNewRow();
                    ListTourCt = new ObservableCollection<TourCt>();
                    // ListTourCt has just been published through its property change, so the first
                    // row is added on the UI thread, where bound views receive the collection
                    // change.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ListTourCt.Add(TourCtAddNewRow());
                    }); 
                }
                else
                {
                    // Edit mode takes the master currently selected in the browser window and
                    // copies its fields into the form properties.
                    ItemTour = WindowEditorCur.BrowserWindow.Viewmodel.SelectedItemMaster;

                    Code_Doan = ItemTour.Code_Doan.Trim();
                    Ten_Code = ItemTour.Ten_Code.Trim();
                    Ngay_Out = ItemTour.Ngay_Out;
                    Ong_Ba = ItemTour.Ong_Ba.Trim();
                    Dia_Chi = ItemTour.Dia_Chi.Trim();
                    Tel = ItemTour.Tel.Trim();
                   
                    Dat_Coc = ItemTour.Dat_Coc ;
                    Ghi_Chu = ItemTour.Ghi_Chu.Trim();
                    Id_Dtuong = ItemTour.Id_Dtuong;
                    // The selected customer and staff objects are fetched by id from the models
                    // rather than taken from ListDoiTuong or ListNhanVien.
                    SelectedDoiTuong = DoiTuongModel.Instance.GetItemModel_ById(Id_Dtuong);
                    Id_Nvien_Dhanh = ItemTour.Id_Nvien_Dhanh;
                    SelectedNhanVien = NhanVienModel.Instance.GetItemModel_ById(Id_Nvien_Dhanh);

                    // Detail rows come from the browser window's ListTourCt through
                    // GetNewListTourCt_FromList, and the collection it returns is the one this
                    // editor works on.
                    ListTourCt = TourModel.Instance.GetNewListTourCt_FromList(WindowEditorCur.BrowserWindow.Viewmodel.ListTourCt);
                }
                SelectedTourCt = ListTourCt.FirstOrDefault();
                return true;
            }
            catch (Exception e)
            {
                BridetraLibrary.CreateLogFile("bool LoadDataList()\n" + e.ToString());
                MessageBox.Show("bool LoadDataList()" + "\n" + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Shows the progress panel, disables the action buttons and hides the info panel. It then
        /// loads on a background thread and finishes on the UI thread through the window's
        /// Dispatcher. IsBackground lets the process exit while a load is still running.
        /// </summary>
        void ReLoadFromListByThread()
        {
            // Active waiting animation
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdWindow_Info.Visibility = Visibility.Hidden;

            var tLoadFromList = new Thread(() =>
            {
                try
                {
                    LoadDataList() ;
                }
                catch (Exception e)
                {
                    BridetraLibrary.CreateLogFile(e.ToString());
                }

                // All control access after the load goes through Dispatcher.Invoke because the
                // controls belong to the UI thread; Invoke is synchronous, so the loader thread
                // waits for this block to finish.
                WindowEditorCur.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.editMode)
                        {
                            // Edit mode remembers the Gps_Tour timestamp for the loaded Code_Doan,
                            // and the code used to read it; CheckSaveData compares against both
                            // before saving.
                            timeStamp = DataProvider.Instance.GetTimestamp("Gps_Tour", "Code_Doan", this.Code_Doan);
                            timeStampCode = this.Code_Doan;
                            Window_Info = "Chưa có dữ liệu chi tiết!";
                        }
                        else
                        {  Window_Info = "Chưa có dữ liệu chi tiết!"; ; }
                        // go to first textbox
                        BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtCode_Doan");
                        // Show data for Comboboxes
                        ShowDataComboBox();
                        SetProButtonLookup();
                    }
                    catch (Exception e)
                    {
                        BridetraLibrary.CreateLogFile("bool ReLoadFromListByThread()\n" + e.ToString());
                    }

                    // Close waitting dialog                                         
                    WindowEditorCur.grdProBar.Visibility = Visibility.Hidden;
                    // This block sits after the inner try/catch, so the progress panel is hidden
                    // and the buttons are re-enabled even when the UI setup above throws.
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdWindow_Info.Visibility = Visibility.Visible;

                });
            })
            {
                IsBackground = true
            };

            tLoadFromList.Start();
        }
        void SetProButtonLookup()
        { 
        }
        /// <summary>
        /// Configures the header customer and staff comboboxes and preloads their current
        /// selections. The customer box rejects empty and the staff box accepts it, though
        /// CheckSaveData still requires both. Each call subscribes the ChangeSourceList handlers
        /// again, so it expects one call per load, as ReLoadFromListByThread makes.
        /// </summary>
        void ShowDataComboBox()
        {
            // ComboBox DOITUONG
            WindowEditorCur.cboDoiTuong.TableName = PublicVariable.BridetraEnumListName.Khach_Sent;
            WindowEditorCur.cboDoiTuong.IsAllowEmpty = false;
            WindowEditorCur.cboDoiTuong.IsLookUp = true;
            WindowEditorCur.cboDoiTuong.ShowDataDefault(SelectedDoiTuong);
            WindowEditorCur.cboDoiTuong.ChangeSourceListEvent += ChangeSourceListDoiTuongEvent;
            // ComboBox NHANVIEN
            WindowEditorCur.cboNhanVien.TableName = PublicVariable.BridetraEnumListName.Gams_Staff_DH;
            WindowEditorCur.cboNhanVien.IsAllowEmpty = true;
            WindowEditorCur.cboNhanVien.IsLookUp = true;
            WindowEditorCur.cboNhanVien.ShowDataDefault(SelectedNhanVien);
            WindowEditorCur.cboNhanVien.ChangeSourceListEvent += ChangeSourceListNhanVienEvent;
        }
        /// <summary>
        /// When the customer combobox publishes a new source list, this view model and the browser
        /// window's view model each receive their own new collection holding the same items. Adding
        /// or removing items in one collection therefore does not show in the other.
        /// </summary>
        void ChangeSourceListDoiTuongEvent(object oList)
        {
            if (oList is ObservableCollection<DoiTuong>)
            {
                this.ListDoiTuong = new ObservableCollection<DoiTuong>((oList as ObservableCollection<DoiTuong>));
                this.WindowEditorCur.BrowserWindow.Viewmodel.ListDoiTuong = new ObservableCollection<DoiTuong>(this.ListDoiTuong);
            }
        }
        /// <summary>
        /// Same as the customer handler, for the staff list.
        /// </summary>
        void ChangeSourceListNhanVienEvent(object oList)
        {
            if (oList is ObservableCollection<NhanVien>)
            {
                this.ListNhanVien = new ObservableCollection<NhanVien>((oList as ObservableCollection<NhanVien>));
                this.WindowEditorCur.BrowserWindow.Viewmodel.ListNhanVien = new ObservableCollection<NhanVien>(this.ListNhanVien);
            }
        }

        /// <summary>
        /// Copies the form into ItemTour ahead of validation. Customer and staff ids come from the
        /// selected objects, or are empty strings when nothing is selected, and every detail row
        /// gets the same Id_Dtuong as the master.
        /// </summary>
        void SetValuesToSave()
        { 
           ItemTour.Code_Doan = Code_Doan  ;
           ItemTour.Ten_Code = Ten_Code;
           ItemTour.Ong_Ba = Ong_Ba;
            ItemTour.Dia_Chi = Dia_Chi;
            ItemTour.Tel = Tel;
           ItemTour.Dat_Coc = Dat_Coc;
           ItemTour.Ngay_Out = Ngay_Out;

            var lcId_Dtuong = "";
            if(SelectedDoiTuong != null)
            {
                lcId_Dtuong = SelectedDoiTuong.Id ;
            }
            ItemTour.Id_Dtuong = lcId_Dtuong;
            var lcId_Nvien_Dhanh = "";
            if (SelectedNhanVien != null)
            {
                lcId_Nvien_Dhanh = SelectedNhanVien.Id;
            }
            ItemTour.Id_Nvien_Dhanh = lcId_Nvien_Dhanh;

            if (ListTourCt != null)
            {
                // Select is used here for its side effect, and ToList forces every row to be
                // visited.
                var lvwSelectedItem = ListTourCt.Select(S =>
                {
                    S.Id_Dtuong = lcId_Dtuong;
                    return S;
                }).ToList();
            }



        }
        bool CheckValidateData()
        {
            return true;
        }
        /// <summary>
        /// Runs the save checks in order and stops at the first failure with a warning. The order
        /// is: timestamp in edit mode, master present, at least one counted detail row, Code_Doan
        /// filled and accepted, Ten_Code, Ngay_Out, customer, staff, then per-row fields.
        /// SetValuesToSave runs first, so ItemTour already holds the form values even when a check
        /// fails.
        /// </summary>
        bool CheckSaveData()
        {
            SetValuesToSave();
            // Check timestamp
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.editMode)
            {
                // Re-reads the timestamp by timeStampCode; any difference from the value stored at
                // load refuses the save.
                var lcTimestamp = DataProvider.Instance.GetTimestamp("Gps_Tour", "Code_Doan", timeStampCode);
                if (!lcTimestamp.Equals(timeStamp))
                {
                    MessageBox.Show(
                        "Bản ghi này đã có sự thay đổi bạn không thể lưu, hãy thoát ra và thử lại!",
                        BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }
            }
            // Check ItemMaster
            if (this.ItemTour == null)
            {
                MessageBox.Show(
                    "Không có Tour để lưu!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }

            // Check List Trinh
            if ((ListTourCt == null) || (ListTourCt.Where(x => (x.Tong_Tien + x.Sluong_Xe)  > 0).ToList().Count == 0))
            {
                MessageBox.Show(
                    "Không có chi tiết chứng từ để lưu!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }

            // Check Code Doan.
            if (string.IsNullOrEmpty(Code_Doan))
            {
                MessageBox.Show(
                    "Không được bỏ trắng code đoàn!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }
            // GetExistsModel_ByCode is called with null in new mode and with the tour's own Id in
            // edit mode; a false result shows the code-exists message and blocks the save.
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.newMode)
            {
                if (!TourModel.Instance.GetExistsModel_ByCode(Code_Doan, null))
                {
                    MessageBox.Show(
                        BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_ExitsCode"),
                        BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.editMode)
            {
                if (!TourModel.Instance.GetExistsModel_ByCode(Code_Doan, ItemTour.Id))
                {
                    MessageBox.Show(
                        BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_ExitsCode"),
                        BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }
            }
            //Check Ten Code.
            if (string.IsNullOrEmpty(Ten_Code))
            {
                MessageBox.Show(
                    "Không được bỏ trắng tên code!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }
            //Check Ten Ngay_Out
            if (Ngay_Out <= DateTime.MinValue)
            {
                MessageBox.Show(
                    "Không được bỏ trắng ngày OUT!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }
            if (SelectedDoiTuong == null)
            {
                MessageBox.Show(
                    "Bạn phải nhập giá trị cho trường đối tượng hoặc ông bà!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }
            if (SelectedNhanVien == null)
            {
                MessageBox.Show(
                    "Bạn phải nhập giá trị cho trường nghiệp vụ phát sinh!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }
            // Check value in gridtour trinh.
            var ErrorMsg = "";
            // Only counted rows are checked, and only the first missing field of the first failing
            // row is reported, in this order: route code, route name, vehicle type. Rows that do
            // not count are not checked here, but they remain in ListTourCt when LuuDuLieu saves
            // it.
            foreach (var item in ListTourCt)
            {
                if (item.Tong_Tien + item.Sluong_Xe > 0)
                {
                    if (string.IsNullOrEmpty(item.Ma_Tuyen))
                    {
                        ErrorMsg = "Không được để trống cột mã tuyến đường!";
                        break;
                    }
                    if (string.IsNullOrEmpty(item.Ten_Tuyen))
                    {
                        ErrorMsg = "Không được để trống cột tên tuyến đường!";
                        break;
                    }
                    if (string.IsNullOrEmpty(item.Id_Loai_Xe))
                    {
                        ErrorMsg = "Không được để trống cột loại xe!";
                        break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(ErrorMsg))
            {
                MessageBox.Show(
                    ErrorMsg  ,
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;

            }
            return true;
        }

        /// <summary>
        /// Saves the master and all rows of ListTourCt with one InsertUpdateData call. It returns
        /// an empty string on success, the detail-table error when the call returns false, and that
        /// text plus the exception details when it throws. SaveDataByThread treats only the empty
        /// string as success.
        /// </summary>
        string LuuDuLieu()
        {
            string strSave = "";
            try
            {
                // Set before the call so that the catch block below can include this text with the
                // exception.
                strSave = "Gặp lỗi khi lưu bảng chi tiết!";
                var Result = TourModel.Instance.InsertUpdateData(this.ItemTour, ListTourCt);
                if (!Result)
                {
                    return strSave;
                }
                return "";
            }
            catch (Exception e)
            {
                return "string LuuDuLieu()" + "\n" + strSave + "\n" + e.ToString();
            }
        }
        /// <summary>
        /// Locks the action buttons and main controls behind the progress panel and runs LuuDuLieu
        /// on a background thread. Its result reaches the UI thread through the captured variable
        /// strSave.
        /// </summary>
        void SaveDataByThread()
        {
            // Active waiting animation
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;
            string strSave = "";
            var tSavData = new Thread(() =>
            {
                strSave = LuuDuLieu();
                WindowEditorCur.Dispatcher.Invoke(() =>
                {
                    // Check save complete.
                    if (string.IsNullOrEmpty(strSave))
                    {
                        // The window closes only on success. On failure the controls are
                        // re-enabled and the error text returned by LuuDuLieu is shown.
                        WindowEditorCur.Close();
                    }
                    else
                    {
                        MessageBox.Show(
                            strSave,
                            BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }

                    // The controls are re-enabled after either outcome, so a failed save leaves
                    // the form editable for another attempt.
                    WindowEditorCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;
                });
            })
            { IsBackground = true };

            tSavData.Start();
        }
         
        #endregion
    }
}
