/*
 * Drives a list editor for DoiTuong records: a BrowserListWindow grid and an EditorListWindow form
 * share this one view model, and the modal GopMaWindow and LocDuLieuWindow dialogs get it as their
 * DataContext too. The browser's loaded command has to run first, because it stores
 * WindowBrowserCur, which many commands later read. Loading, saving and deleting call the model on
 * a background thread, then switch to the window's dispatcher to update ListAll, the full loaded
 * set, and List, the possibly filtered set the grid shows. Selecting a row copies its values into
 * flat editor properties, and SaveCommand builds or updates a record from those properties. The
 * merge and filter dialogs report accept or cancel through the bHuyGopMa and bHuyLoc flags, which
 * are read after ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Bridetra.Lib;
using Bridetra.BaseViewModel;
using Bridetra.Resource;
using Bridetra.ZalneVia.Model;
using Bridetra.ZalneVia.DTO;
using System.Collections.ObjectModel;
using System.Collections;
using System.Windows;
using System.Dynamic;
using System.Reflection;
using Bridetra.Controls;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.IO;

namespace Bridetra.ZalneVia.ViewModel
{
    /// <summary>
    /// One instance serves the browser and the editor it opens, so the editor's flat properties and
    /// SelectedItem are shared state between the two windows.
    /// </summary>
    public class DoiTuongViewModel : BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Every record loaded from DoiTuongModel; filters are always run against this set, never
        /// against List.
        /// </summary>
        private ObservableCollection<DoiTuong> _ListAll;
        /// <summary>
        /// Rows bound to the grid: a copy of ListAll after a load, or the result of the latest
        /// filter.
        /// </summary>
        private ObservableCollection<DoiTuong> _List;
        private DoiTuong _SelectedItem;

        private ObservableCollection<PhanLoai> _ListPhanLoai;
        private PhanLoai _SelectedPhanLoai;

        private ObservableCollection<MergerList> _ListGopNew;
        private MergerList _SelectedGopNew;

        private ObservableCollection<FieldFilter> _ListClauseFilter;
        private ObservableCollection<FieldFilter> _ListFieldFilter;
        private FieldFilter _SelectedFieldFilter;

        /*bien dieu khien*/
        private string _Id;
        private string _Ten_Doi_Tuong;
        private string _Dia_Chi;
        private string _Tel;

        private string _Email;
        private string _Ma_So_Thue;
        private string _Website;
        private string _Id_Loai1;
        private string _Ghi_Chu;
        private int _CreatedBy;
        private int _ModifiedBy;
        private string _Ten_Doi_Tuong1;
        private string _Zalo;
        private string _Tk_Ngan_Hang;
        private DateTime? _Ngay_Bdau_Qhe;
        private string _Link_Zalo;
        private string _Id_Nvien_Kdoanh;
        private string _Ma_Doi_Tuong;
        private string _Window_Info;

        /*Visibles*/
        private Visibility _VisibleVerify;
        private Visibility _VisibleSetDefault;
        private Visibility _VisibleResetDefault;
        private BrowserListWindow _WindowBrowserCur;

        private EditorListWindow _WindowEditorCur;
        private Visibility _VisibleLookUp;

        /*gop ma*/
        private string _Ma_Gop_Old;

        private string _Ten_Gop_Old;

        /*Loc du lieu*/
        private string _Gia_Tri_Loc;

        /// <summary>
        /// Stays true unless the merge dialog was accepted; MergerData reads it after the dialog
        /// closes and sets it back to true.
        /// </summary>
        private bool bHuyGopMa = true;
        /// <summary>
        /// Stays true unless the filter dialog was accepted; FilterData reads it after the dialog
        /// closes and sets it back to true.
        /// </summary>
        private bool bHuyLoc = true;
        /// <summary>
        /// Row timestamp read when the editor opens for an update; CheckSaveData compares it with
        /// the current one to detect changes made elsewhere.
        /// </summary>
        private string timeStamp = "";

        /*Title*/
        private string _Title_Browser;

        private string _Title_Edit;
        private Visibility _VisibleAccount;

        public DoiTuongViewModel()
        {
            // Runs when the browser window loads and sets up the state that the other commands
            // depend on.
            LoadedWindowCommand = new RelayCommand<Window>(p => true, p =>
            {
                // Stored before anything else, since LoadDataBrowserByThread and the later
                // commands dereference WindowBrowserCur.
                WindowBrowserCur = p as BrowserListWindow;
                // Replaces an application-wide brush resource, so every window bound to that key
                // picks up the colour; ConvertFromString throws if the configured string is not a
                // valid colour.
                Application.Current.Resources["BridetraColorGridSelectedRow"] = (SolidColorBrush)new BrushConverter().ConvertFromString(PublicVariable.PubColorGridSelectedRow);

                // The lookup controls are shown only when the browser was opened to pick a value
                // for another form.
                if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.SelectValueBrowserList)
                {
                    VisibleLookUp = Visibility.Visible;
                }
                else
                {
                    VisibleLookUp = Visibility.Collapsed;
                }

                VisibleAccount = Visibility.Collapsed;
                // The account section is shown only when the browser lists KHACH_HANG.
                if (WindowBrowserCur.ListNameWindow == PublicVariable.BridetraEnumListName.KHACH_HANG)
                {
                    VisibleAccount = Visibility.Visible;
                }

                VisibleResetDefault = VisibleSetDefault = Visibility.Collapsed;
                VisibleVerify = Visibility.Collapsed;

                // The load continues on a background thread; the grid is filled later on the
                // dispatcher, so code after this line runs before the data is there.
                LoadDataBrowserByThread();
                BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);

                Title_Browser = "Danh mục đối tượng: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, F6-Gộp mã, F8-Xóa, Esc-Thoát";
                EventLogModel.Instance.InsertData("DoiTuongViewCommand");
            });

            // Add is always enabled; when a row is selected, its values are copied into the editor
            // properties first, so the new-record form opens pre-filled from that row.
            AddCommand = new RelayCommand<Object>(p => { return true; }, p =>
            {
                if (SelectedItem != null)
                {
                    GetDataToVariable();
                }

                // The editor is modeless, and its own loaded command binds it back to this view
                // model through WindowEditorCur.
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.DataAddNew, WindowBrowserCur);
                f.Show();
            });

            // Edit needs a selected row and a loaded list; otherwise it only warns and opens
            // nothing.
            EditCommand = new RelayCommand<object>(p => { return true; }, p =>
            {
                if (SelectedItem == null || List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                GetDataToVariable();
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.DataUpdate, WindowBrowserCur);
                f.Show();
            });

            // The confirmation and dependency checks run on the UI thread before the background
            // delete starts.
            DeleteCommand = new RelayCommand<Object>(p => { return true; }, p =>
            {
                if (CheckDeleteData())
                {
                    DeleteDataByThread();
                }
            });

            FilterCommand = new RelayCommand<Object>(p => { return true; }, p => { FilterData(); });

            CloseCommand = new RelayCommand<Object>(p => { return true; }, p => WindowBrowserCur.Close()
            );

            // Refresh reloads both ListAll and ListPhanLoai from the models and rebuilds List,
            // which drops any filter that was in effect.
            RefreshCommand = new RelayCommand<Window>(p => true, p => LoadDataBrowserByThread()
            );
            SelectCommand = new RelayCommand<Window>(p => true, p => CallSelectedItemEvent());

            // Merge is disabled while no row is selected.
            MergerCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedItem == null)
                    return false;

                return true;
            }, p => MergerData());

            PrintCommand = new RelayCommand<Window>((p) => { return true; }, p => MessageBox.Show("PrintCommand"));
            PreviewCommand = new RelayCommand<Window>((p) => { return true; }, p => MessageBox.Show("PreviewCommand"));
            ImportCommand = new RelayCommand<Window>((p) => { return true; }, p => MessageBox.Show("ImportCommand"));
            ExportCommand = new RelayCommand<Window>((p) => { return true; }, p => MessageBox.Show("ExportCommand"));

            // Runs when the editor window loads; any exception is logged and the form stays open.
            LoadedEditWindowCommand = new RelayCommand<Window>(p => true, p =>
            {
                try
                {
                    BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);
                    WindowEditorCur = p as EditorListWindow;

                    if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.DataAddNew)
                    {
                        Title_Edit = "Thêm đối tượng mới";
                    }
                    else
                    {
                        // Read only for updates, where SelectedItem must be non-null; the value is
                        // compared again in CheckSaveData before writing.
                        timeStamp = DataProvider.Instance.GetTimestamp("Gdm_Doi_Tuong", "Id", SelectedItem.Id);
                        Title_Edit = "Sửa đối tượng";
                    }

                    BridetraLibrary.CreateLogFile("LoadedEditWindowCommand: toi day");
                    // The editor grid layout is built before ShowDataComboBox fills the combo in
                    // grdMainControls.
                    Layout.LoadStructureGridEditor(WindowEditorCur);
                    BridetraLibrary.CreateLogFile("LoadedEditWindowCommand: toi day1");
                    ShowDataComboBox(WindowEditorCur);
                    BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtTen_Doi_Tuong");
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
            });
            // CheckValidateData controls whether Save is enabled; CheckSaveData then does the
            // checks that show messages or query the database.
            SaveCommand = new RelayCommand<Window>(p => { return CheckValidateData(); }, p =>
            {
                if (CheckSaveData())
                {
                    SaveDataByThread();
                }
            });

            CancelCommand = new RelayCommand<Object>(p => { return true; }, p => WindowEditorCur.Close());

            // Cancelling the merge dialog leaves bHuyGopMa true, so MergerData returns without
            // merging.
            HuyGopMaCommand = new RelayCommand<Window>(p => true, p =>
            {
                (p as GopMaWindow).Close();
                bHuyGopMa = true;
            });

            // Accepting is disabled until a target in SelectedGopNew is chosen; the body checks
            // again and then asks for confirmation.
            ChapNhanGopMaCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedGopNew == null)
                    return false;

                return true;
            }, p =>
            {
                if (SelectedGopNew == null)
                {
                    MessageBox.Show("Bạn phải chọn mã muốn gộp đến!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (MessageBox.Show(string.Format("Bạn có chắc chắn muốn gộp dữ liệu {0} vào {1} không?", Ma_Gop_Old, SelectedGopNew.Ma),
                     BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                (p as GopMaWindow).Close();
                // Set after Close, but before MergerData reads it, because ShowDialog returns only
                // when this command's handler has finished.
                bHuyGopMa = false;
            });

            // Clearing the filter is allowed only while at least one clause is recorded; it
            // restores List as a copy of ListAll.
            HuyLocCommand = new RelayCommand<Window>(p =>
            {
                if (ListClauseFilter.Count == 0)
                    return false;

                return true;
            }, p =>
            {
                (p as LocDuLieuWindow).Close();
                List = new ObservableCollection<DoiTuong>(ListAll);
                ListClauseFilter.Clear();
                bHuyLoc = true;
            });

            // Leaves the dialog without changing List or ListClauseFilter.
            ThoatLocCommand = new RelayCommand<Window>(p => { return true; }, p =>
            {
                (p as LocDuLieuWindow).Close();
                bHuyLoc = true;
            });

            // Accept needs both a field and a non-empty Gia_Tri_Loc; the body repeats both checks
            // with specific warnings.
            ChapNhanLocCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedFieldFilter == null || string.IsNullOrEmpty(Gia_Tri_Loc))
                    return false;

                return true;
            }, p =>
            {
                if (string.IsNullOrEmpty(Gia_Tri_Loc))
                {
                    MessageBox.Show("Không có giá trị cần lọc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (SelectedFieldFilter == null)
                {
                    MessageBox.Show("Không có thông tin trường cần lọc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                (p as LocDuLieuWindow).Close();
                // Signals FilterData, which is blocked in ShowDialog, to apply the filter once the
                // dialog closes.
                bHuyLoc = false;
            });
        }

        public event SelectedItemHandler SelectedItemEvent;
        /// <summary>
        /// Only acts in SelectValueBrowserList mode; it passes the chosen row to subscribers and
        /// then closes the browser.
        /// </summary>
        private void CallSelectedItemEvent()
        {
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.SelectValueBrowserList)
            {
                try
                {
                    // The base event receives the whole ListAll together with the chosen row.
                    base.RaiseSelectedItemLookupEvent(ListAll, SelectedItem);
                    // DrareTia lookups subscribe here with a single-item handler.
                    SelectedItemEvent?.Invoke(SelectedItem);
                    WindowBrowserCur.Close();
                }
                catch (Exception ex)
                {
                    // The exception text is shown to the user and the browser stays open.
                    MessageBox.Show("Đang không thể chọn được giá trị danh mục\n" + ex.ToString(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        #region Action Command Methods

        /// <summary>
        /// Copies SelectedItem into the flat editor properties that the form binds to and that
        /// SaveData reads back.
        /// </summary>
        private void GetDataToVariable()
        {
            // Assigning through the property runs its setter, which calls this method again with
            // the new empty DoiTuong.
            if (SelectedItem == null)
                SelectedItem = new DoiTuong();

            Id = SelectedItem.Id;
            Ma_Doi_Tuong = SelectedItem.Ma_Doi_Tuong;
            Ten_Doi_Tuong = SelectedItem.Ten_Doi_Tuong;
            Ten_Doi_Tuong1 = SelectedItem.Ten_Doi_Tuong1;

            Dia_Chi = SelectedItem.Dia_Chi;
            Ma_So_Thue = SelectedItem.Ma_So_Thue;
            Email = SelectedItem.Email;

            Website = SelectedItem.Website;
            Zalo = SelectedItem.Zalo;
            Tel = SelectedItem.Tel;
            Link_Zalo = SelectedItem.Link_Zalo;
            Tk_Ngan_Hang = SelectedItem.Tk_Ngan_Hang;
            Ngay_Bdau_Qhe = SelectedItem.Ngay_Bdau_Qhe;

            Ghi_Chu = SelectedItem.Ghi_Chu;

            // The audit fields come from the current user, not from the row, so an update records
            // whoever saves it.
            CreatedBy = PublicVariable.PubIdUserCurrent;
            ModifiedBy = PublicVariable.PubIdUserCurrent;
            Id_Loai1 = SelectedItem.Id_Loai1;

            // The category is resolved by Id_Loai1 within the LOAI_KHACHHANG group, so the combo
            // can show the row's current category.
            SelectedPhanLoai = PhanLoaiModel.Instance.GetItemModel_ById(Id_Loai1, "LOAI_KHACHHANG");
        }

        /// <summary>
        /// Re-resolves the category from SelectedItem, then fills the category combo in the editor
        /// grid with ListPhanLoai and that selection.
        /// </summary>
        private void ShowDataComboBox(EditorListWindow f)
        {
            if (SelectedItem != null)
            {
                SelectedPhanLoai = PhanLoaiModel.Instance.GetItemModel_ById(SelectedItem.Id_Loai1, "LOAI_KHACHHANG");
            }

            ZalneViaLib.ShowDataComboBox(f.grdMainControls, SelectedPhanLoai, ListPhanLoai, PublicVariable.BridetraEnumListName.PHAN_LOAI, false, false, "");
        }

        /// <summary>
        /// Called on a background thread; it only replaces ListAll and ListPhanLoai, and the grid
        /// is rebuilt afterwards on the dispatcher.
        /// </summary>
        private void LoadDataBrowser()
        {
            ListAll = new ObservableCollection<DoiTuong>(DoiTuongModel.Instance.GetListModel());
            // Only categories in the LOAI_KHACHHANG group are offered.
            ListPhanLoai = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_KHACHHANG"));
        }

        /// <summary>
        /// Shows the progress bar and disables the action buttons until the load has finished, so
        /// no other command can run against a half-loaded list.
        /// </summary>
        private void LoadDataBrowserByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            new Thread(() =>
            {
                try
                {
                    LoadDataBrowser();
                }
                catch (Exception ex)
                {
                    // A failed load is logged; the list keeps what it held, or starts empty.
                    BridetraLibrary.CreateLogFile(ex.ToString());
                    // Keeps the previous ListAll if one exists, so the dispatcher step below
                    // always has a collection to copy.
                    ListAll = ListAll ?? new ObservableCollection<DoiTuong>();
                }

                // Grid and collection changes are made on the UI thread through the window's
                // dispatcher.
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    // List is a new collection holding the same DoiTuong objects as ListAll, so
                    // editing a row in place changes it in both.
                    List = new ObservableCollection<DoiTuong>(ListAll);
                    if (List.Count == 0)
                    {
                        Window_Info = "Chưa có bản ghi nào!";
                    }
                    // The grid columns are built after List is set and before the first row is
                    // selected.
                    Layout.LoadStructureDataGridBrowser(WindowBrowserCur, "");
                    BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, 0);
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Enables Save only when Ten_Doi_Tuong and Dia_Chi are non-empty; for an update, a
        /// selected row is also required.
        /// </summary>
        private bool CheckValidateData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.DataAddNew)
            {
                if (string.IsNullOrEmpty(Ten_Doi_Tuong) || string.IsNullOrEmpty(Dia_Chi))
                    return false;
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.DataUpdate)
            {
                if (string.IsNullOrEmpty(Ten_Doi_Tuong) || string.IsNullOrEmpty(Dia_Chi) || SelectedItem == null)
                    return false;

                IEnumerable<DoiTuong> dt = from x in List
                                           where (x.Id == SelectedItem.Id)
                                           select x;

                if (dt != null)
                {
                    int result = dt.Count();
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs its checks in order and stops at the first failure: timestamp (update only),
        /// category, Ngay_Bdau_Qhe, Ma_Doi_Tuong, then the code check against the database.
        /// </summary>
        private bool CheckSaveData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.DataUpdate)
            {
                // If the stored timestamp differs from the one read when the editor opened, the
                // row was changed since, and the save is refused.
                if (!(DataProvider.Instance.GetTimestamp("Gdm_Doi_Tuong", "Id", SelectedItem.Id).Equals(timeStamp)))
                {
                    MessageBox.Show("Bản ghi này đã có sự thay đổi bạn không thể lưu, hãy thoát ra và thử lại", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            if (SelectedPhanLoai == null)
            {
                MessageBox.Show("Không được bỏ trắng trường phân loại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // A date equal to DateTime.MinValue counts as empty, just like null.
            if (Ngay_Bdau_Qhe == null || Ngay_Bdau_Qhe == DateTime.MinValue)
            {
                MessageBox.Show("Không được bỏ trắng ngày bắt đầu quan hệ!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (string.IsNullOrEmpty(Ma_Doi_Tuong))
            {
                MessageBox.Show("Không được bỏ trắng mã nhân viên!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.DataAddNew)
            {
                // A false result from GetExistsModel_ByCode blocks the save; for an add, no record
                // Id is passed.
                if (!DoiTuongModel.Instance.GetExistsModel_ByCode(Ma_Doi_Tuong, null))
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_ExitsCode"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.DataUpdate)
            {
                // For an update, the record's own Id is passed together with the code.
                if (!DoiTuongModel.Instance.GetExistsModel_ByCode(Ma_Doi_Tuong, SelectedItem.Id))
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_ExitsCode"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Called on the background thread from SaveDataByThread; returns the saved record, or null
        /// after a failed insert or update, which has already shown an error.
        /// </summary>
        private DoiTuong SaveData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.DataAddNew)
            {
                // The new Guid is also stored in Id, so SaveDataByThread can find the new row and
                // select it.
                Id = Guid.NewGuid().ToString();

                // Category comes from the combo selection, not from Id_Loai1; Id_Loai2 and
                // Id_Loai3 are left empty and new records start active.
                DoiTuong item = new DoiTuong()
                {
                    IdKey_Company = PublicVariable.PubIdCompanyCurrent,
                    Id = Id,
                    Ma_Doi_Tuong = Ma_Doi_Tuong,
                    Ten_Doi_Tuong = Ten_Doi_Tuong,
                    Ten_Doi_Tuong1 = Ten_Doi_Tuong1,

                    Dia_Chi = Dia_Chi,
                    Ma_So_Thue = Ma_So_Thue,
                    Email = Email,

                    Website = Website,
                    Zalo = Zalo,
                    Tel = Tel,
                    Link_Zalo = Link_Zalo,
                    Tk_Ngan_Hang = Tk_Ngan_Hang,
                    Ngay_Bdau_Qhe = Ngay_Bdau_Qhe,

                    Id_Loai1 = SelectedPhanLoai.Id,
                    Id_Loai2 = "",
                    Id_Loai3 = "",

                    IsActive = true,
                    Ghi_Chu = Ghi_Chu,
                    CreatedBy = CreatedBy,
                    ModifiedBy = ModifiedBy
                };

                if (DoiTuongModel.Instance.InsertData(item))
                {
                    // Only ListAll gets the new item here; SaveDataByThread adds it to List on the
                    // UI thread.
                    ListAll.Add(item);
                    return item;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.DataUpdate)
            {
                // The item is edited in place, and the grid holds the same object; SingleOrDefault
                // throws if List contains the Id twice.
                DoiTuong itemCurrent = List.Where(x => x.Id == SelectedItem.Id).SingleOrDefault();

                itemCurrent.Ma_Doi_Tuong = Ma_Doi_Tuong;
                itemCurrent.Ten_Doi_Tuong = Ten_Doi_Tuong;
                itemCurrent.Ten_Doi_Tuong1 = Ten_Doi_Tuong1;

                itemCurrent.Dia_Chi = Dia_Chi;
                itemCurrent.Ma_So_Thue = Ma_So_Thue;
                itemCurrent.Email = Email;

                itemCurrent.Website = Website;
                itemCurrent.Zalo = Zalo;
                itemCurrent.Tel = Tel;
                itemCurrent.Link_Zalo = Link_Zalo;
                itemCurrent.Tk_Ngan_Hang = Tk_Ngan_Hang;
                itemCurrent.Ngay_Bdau_Qhe = Ngay_Bdau_Qhe;

                itemCurrent.Ghi_Chu = Ghi_Chu;
                itemCurrent.ModifiedBy = ModifiedBy;

                itemCurrent.Id_Loai1 = SelectedPhanLoai.Id;
                // Ten_Loai1 is copied as well, so the grid shows the new category name without a
                // reload.
                itemCurrent.Ten_Loai1 = SelectedPhanLoai.Ten_Loai;

                if (DoiTuongModel.Instance.UpdateData(itemCurrent))
                {
                    SelectedItem.Ten_Doi_Tuong = Ten_Doi_Tuong;
                    // The ListAll entry is removed and the updated object added back, which moves
                    // it to the end of ListAll.
                    ListAll.Remove(ListAll.Where(x => x.Id == itemCurrent.Id).FirstOrDefault());
                    ListAll.Add(itemCurrent);
                    return itemCurrent;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Locks the whole editor while the save runs, and unlocks it on the dispatcher whatever
        /// the result.
        /// </summary>
        private void SaveDataByThread()
        {
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;

            DoiTuong itemSave = null;

            new Thread(() =>
            {
                itemSave = SaveData();

                WindowEditorCur.Dispatcher.Invoke(() =>
                {
                    // A null result means the save failed; the editor stays open with the user's
                    // input so it can be changed and saved again.
                    if (itemSave != null)
                    {
                        if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.DataAddNew)
                        {
                            List.Add(itemSave);
                        }

                        WindowEditorCur.Close();
                        int iInd = 0;
                        // Id is the new Guid after an add, or the edited row's Id from
                        // GetDataToVariable after an update; the grid then selects that row.
                        if (string.IsNullOrEmpty(Id))
                        {
                            iInd = 0;
                        }
                        else
                        {
                            // IndexOf returns -1 if no row in List has this Id, for example when a
                            // filter hides the saved record.
                            iInd = List.IndexOf(List.Where(x => x.Id == Id).FirstOrDefault());
                        }
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, iInd);
                    }
                    WindowEditorCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;
                });
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Returns true only when a row is selected, the user confirms, and CheckExistsData_ByCode
        /// reports no dependent data for its Id.
        /// </summary>
        private bool CheckDeleteData()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return false;

            // Any count above zero means other data refers to this record, so the user is pointed
            // to edit or merge instead.
            if (DataProvider.Instance.CheckExistsData_ByCode("Id", SelectedItem.Id, PublicVariable.PubIdCompanyCurrent) > 0)
            {
                MessageBox.Show("Danh mục này đã có dữ liệu phát sinh nên không thể xóa, hãy thực hiện sửa hoặc gộp mã!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes SelectedItem through the model on a background thread, then removes it from both
        /// lists on the dispatcher.
        /// </summary>
        private void DeleteDataByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            bool bResultDelete = false;

            new Thread(() =>
            {
                // Uses SelectedItem as it is when the thread runs; the browser's buttons are
                // disabled until the dispatcher step finishes.
                bResultDelete = DoiTuongModel.Instance.DeleteData(SelectedItem.Id);
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    // The position is taken before removal, so the row that moves into that slot
                    // gets selected afterwards.
                    int indCur = List.IndexOf(SelectedItem);

                    if (bResultDelete)
                    {
                        DoiTuong itemRemove = ListAll.Where(x => x.Id == SelectedItem.Id).FirstOrDefault();
                        if (itemRemove != null)
                            ListAll.Remove(itemRemove);

                        List.Remove(SelectedItem);

                        // Clamps to the last row, for example deleting index 2 of 3 rows leaves 2
                        // rows and selects index 1; an emptied list gives -1.
                        if (indCur > List.Count - 1)
                            indCur = List.Count - 1;

                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, indCur);
                    }
                    else
                    {
                        MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Opens the merge dialog for the selected record, and after confirmation moves its data
        /// onto the chosen target through MergerListModel.
        /// </summary>
        private void MergerData()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Bạn phải chọn mã cần gộp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Ma_Gop_Old holds the row's Id, and this Id is what AcceptMerger and the candidate
            // query receive.
            Ma_Gop_Old = SelectedItem.Id;
            Ten_Gop_Old = SelectedItem.Ten_Doi_Tuong;

            // Candidates come from MergerListModel for DOI_TUONG, given the source Id; the first
            // is preselected.
            ListGopNew = new ObservableCollection<MergerList>(MergerListModel.Instance.GetListModel(PublicVariable.BridetraEnumListName.DOI_TUONG, Ma_Gop_Old));
            SelectedGopNew = ListGopNew.FirstOrDefault();

            if (ListGopNew.Count == 0 || SelectedGopNew == null)
            {
                MessageBox.Show("Không lấy được hoặc không tồn tại danh sách mã gộp, hãy thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The dialog uses this view model as its DataContext, so its accept and cancel
            // commands set bHuyGopMa on this instance.
            GopMaWindow f = new GopMaWindow
            {
                Viewmodel = WindowBrowserCur.Viewmodel as DoiTuongViewModel,
                DataContext = WindowBrowserCur.Viewmodel as DoiTuongViewModel
            };

            f.cbMergerListNew.TableName = PublicVariable.BridetraEnumListName.GOP_MA;
            f.cbMergerListNew.IsAllowEmpty = false;
            f.cbMergerListNew.IsLookUp = false;
            f.cbMergerListNew.ShowDataDefault(SelectedGopNew);

            BridetraControlsLib.SetFocusControl(f.grdMainControls, "cbMergerListNew");

            // Blocks until the dialog closes; by then ChapNhanGopMaCommand or HuyGopMaCommand has
            // set bHuyGopMa.
            f.ShowDialog();

            if (bHuyGopMa)
                return;

            // Reset at once, so the next dialog starts in the cancelled state again.
            bHuyGopMa = true;

            // The merge runs on the UI thread from the old Id to SelectedGopNew.Ma, before the
            // user decides whether to delete the source.
            MergerListModel.Instance.AcceptMerger(PublicVariable.BridetraEnumListName.DOI_TUONG, Ma_Gop_Old, SelectedGopNew.Ma);

            if (MessageBox.Show(string.Format("Bạn có muốn xóa mã cần gộp không? ({0})", Ma_Gop_Old),
                         BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // SelectedItem is still the merged source row, so this deletes that record;
                // CheckDeleteData is not run on this path.
                DeleteDataByThread();
            }
        }

        /// <summary>
        /// Case-insensitive substring match on one property of each DoiTuong, found by reflection;
        /// a null value is treated as an empty string. For example, Value "An" matches "hoang anh"
        /// because "an" occurs in it.
        /// </summary>
        private List<DoiTuong> ExecuteDynamicQueryFilter(string TargetProperty, string Value)
        {
            // TargetProperty must be a public property declared directly on DoiTuong; GetProperty
            // returns null for any other name and the GetValue call then throws.
            return (from x in ListAll
                    where (x.GetType().GetProperty(TargetProperty).GetValue(x) ?? "").ToString().ToLower().Contains(Value.ToLower())
                    select x).ToList();
        }

        /// <summary>
        /// Builds the list of filterable fields from the grid, opens the filter dialog, and on
        /// acceptance replaces List with the matching rows of ListAll.
        /// </summary>
        private void FilterData()
        {
            if (ListClauseFilter == null)
            {
                // Created once and kept, so recorded clauses survive later filter dialogs until
                // HuyLocCommand clears them.
                ListClauseFilter = new ObservableCollection<FieldFilter>();
            }

            ListFieldFilter = new ObservableCollection<FieldFilter>();
            // Only text columns are offered; each contributes its binding path and its header
            // text.
            foreach (DataGridColumn col in WindowBrowserCur.dtgMain.Columns)
            {
                Binding eb = new Binding();

                if (col is DataGridTextColumn)
                {
                    eb = ((DataGridTextColumn)col).Binding as Binding;
                    // The binding path must match a DoiTuong property name for
                    // ExecuteDynamicQueryFilter to read the value.
                    ListFieldFilter.Add(new FieldFilter(eb.Path.Path.ToString(), col.Header.ToString(), "", null));
                }
            }

            DataGridCellInfo cellTag = WindowBrowserCur.dtgMain.CurrentCell;
            DataGridColumn columnCur = cellTag.Column;

            if (columnCur is DataGridTextColumn)
            {
                // Preselects the field of the grid's current cell, matched on the header text;
                // null if no header matches.
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(columnCur.Header.ToString())).FirstOrDefault();
            }
            else
            {
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();
            }

            LocDuLieuWindow f = new LocDuLieuWindow
            {
                Viewmodel = WindowBrowserCur.Viewmodel as DoiTuongViewModel,
                DataContext = WindowBrowserCur.Viewmodel as DoiTuongViewModel
            };

            f.cbFieldFilter.TableName = PublicVariable.BridetraEnumListName.TRUONG_LOC;
            f.cbFieldFilter.IsAllowEmpty = false;
            f.cbFieldFilter.IsLookUp = false;
            f.cbFieldFilter.ShowDataDefault(SelectedFieldFilter);

            BridetraControlsLib.SetFocusControl(f.grdMainControls, "txtGia_Tri_Loc");

            // Blocks until the dialog closes; ChapNhanLocCommand sets bHuyLoc to false only after
            // checking both the field and the value.
            f.ShowDialog();

            if (bHuyLoc)
                return;

            bHuyLoc = true;

            // The clause is recorded, but the query below uses only this one field and value.
            ListClauseFilter.Add(new FieldFilter(SelectedFieldFilter.Ma, "", Gia_Tri_Loc, null));

            // The filter runs on ListAll, so each new filter replaces the previous result rather
            // than narrowing it.
            List = new ObservableCollection<DoiTuong>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
        }

        #endregion Action Command Methods

        #region DataGrid-Events(Control)

        /// <summary>
        /// In DataBrowserList mode a double-click opens the editor for an update, like EditCommand;
        /// in SelectValueBrowserList mode it returns the row to the caller.
        /// </summary>
        public void dtgMain_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.DataBrowserList)
            {
                if ((SelectedItem == null || List == null))
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                GetDataToVariable();

                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.DataUpdate, WindowBrowserCur);
                f.Show();
            }
            else if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.SelectValueBrowserList)
            {
                CallSelectedItemEvent();
            }
        }

        #endregion DataGrid-Events(Control)

        #region List-Properties

        public ICommand ActivatedWindowCommand { get; set; }

        public ICommand LoadedEditWindowCommand { get; set; }

        public ICommand LoadedWindowCommand { get; set; }

        public ICommand AddCommand { get; set; }

        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand EditCommand { get; set; }

        public ICommand RefreshCommand { get; set; }

        public ICommand DeleteCommand { get; set; }

        public ICommand CloseCommand { get; set; }

        public ICommand SelectCommand { get; set; }

        public ICommand FilterCommand { get; set; }

        public ICommand MergerCommand { get; set; }

        public ICommand ChapNhanGopMaCommand { get; set; }

        public ICommand HuyGopMaCommand { get; set; }

        public ICommand ChapNhanLocCommand { get; set; }

        public ICommand HuyLocCommand { get; set; }

        public ICommand ThoatLocCommand { get; set; }

        public ICommand PrintCommand { get; set; }

        public ICommand PreviewCommand { get; set; }

        public ICommand ImportCommand { get; set; }

        public ICommand ExportCommand { get; set; }

        public ObservableCollection<DoiTuong> ListAll
        {
            get { return _ListAll; }
            set { _ListAll = value; OnPropertyChanged("ListAll"); }
        }

        public ObservableCollection<DoiTuong> List
        {
            get { return _List; }
            set { _List = value; OnPropertyChanged("List"); }
        }

        /// <summary>
        /// Each non-null assignment, including the grid's own selection changes, refreshes the
        /// editor properties and the record counter.
        /// </summary>
        public DoiTuong SelectedItem
        {
            get
            {
                return _SelectedItem;
            }

            set
            {
                _SelectedItem = value;
                OnPropertyChanged("SelectedItem");

                if (SelectedItem != null)
                {
                    GetDataToVariable();

                    // Window_Info shows the 1-based position and the count, for example 3/5 for
                    // the third of five rows; a row missing from List shows position 0.
                    int iCount = List == null ? 0 : List.Count;

                    int iIndex = List == null ? 0 : List.IndexOf(List.Where(x => x.Id == SelectedItem.Id).FirstOrDefault());

                    Window_Info = string.Format("Bản ghi: {0}/{1} - {2}", iIndex + 1, iCount, SelectedItem.Ten_Doi_Tuong);
                }
            }
        }

        public ObservableCollection<PhanLoai> ListPhanLoai
        {
            get { return _ListPhanLoai; }
            set { _ListPhanLoai = value; OnPropertyChanged("ListPhanLoai"); }
        }

        /// <summary>
        /// Used in three places: the editor combo, the category saved with the record, and the
        /// required-field check in CheckSaveData.
        /// </summary>
        public PhanLoai SelectedPhanLoai
        {
            get { return _SelectedPhanLoai; }
            set { _SelectedPhanLoai = value; OnPropertyChanged("SelectedPhanLoai"); }
        }

        public ObservableCollection<MergerList> ListGopNew
        {
            get { return _ListGopNew; }
            set { _ListGopNew = value; OnPropertyChanged("ListGopNew"); }
        }

        public MergerList SelectedGopNew
        {
            get { return _SelectedGopNew; }
            set { _SelectedGopNew = value; OnPropertyChanged("SelectedGopNew"); }
        }

        public ObservableCollection<FieldFilter> ListClauseFilter
        {
            get { return _ListClauseFilter; }
            set { _ListClauseFilter = value; OnPropertyChanged("ListClauseFilter"); }
        }

        public ObservableCollection<FieldFilter> ListFieldFilter
        {
            get { return _ListFieldFilter; }
            set { _ListFieldFilter = value; OnPropertyChanged("ListFieldFilter"); }
        }

        public FieldFilter SelectedFieldFilter
        {
            get { return _SelectedFieldFilter; }
            set { _SelectedFieldFilter = value; OnPropertyChanged("SelectedFieldFilter"); }
        }

        #endregion List-Properties

        #region Thiết lập giá trị điều khiển

        /* Giá trị các điều khiển */

        public string Dia_Chi
        {
            get { return _Dia_Chi; }
            set { _Dia_Chi = value; OnPropertyChanged("Dia_Chi"); }
        }

        public string Tel
        {
            get { return _Tel; }
            set { _Tel = value; OnPropertyChanged("Tel"); }
        }

        public string Ghi_Chu
        {
            get { return _Ghi_Chu; }
            set { _Ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); }
        }

        public int ModifiedBy
        {
            get { return _ModifiedBy; }
            set { _ModifiedBy = value; OnPropertyChanged("ModifiedBy"); }
        }

        public int CreatedBy
        {
            get { return _CreatedBy; }
            set { _CreatedBy = value; OnPropertyChanged("CreatedBy"); }
        }

        public string Email
        {
            get { return _Email; }
            set { _Email = value; OnPropertyChanged("Email"); }
        }

        public string Ma_So_Thue
        {
            get { return _Ma_So_Thue; }
            set { _Ma_So_Thue = value; OnPropertyChanged("Ma_So_Thue"); }
        }

        public string Website
        {
            get { return _Website; }
            set { _Website = value; OnPropertyChanged("Website"); }
        }

        public string Id_Loai1
        {
            get { return _Id_Loai1; }
            set { _Id_Loai1 = value; OnPropertyChanged("Id_Loai1"); }
        }

        public string Ten_Doi_Tuong
        {
            get { return _Ten_Doi_Tuong; }
            set { _Ten_Doi_Tuong = value; OnPropertyChanged("Ten_Doi_Tuong"); }
        }

        public string Id
        {
            get { return _Id; }
            set { _Id = value; OnPropertyChanged("Id"); }
        }

        public string Ma_Doi_Tuong
        {
            get { return _Ma_Doi_Tuong; }
            set { _Ma_Doi_Tuong = value; OnPropertyChanged("Ma_Doi_Tuong"); }
        }

        public string Ten_Doi_Tuong1
        {
            get { return _Ten_Doi_Tuong1; }
            set { _Ten_Doi_Tuong1 = value; OnPropertyChanged("Ten_Doi_Tuong1"); }
        }

        public string Zalo
        {
            get { return _Zalo; }
            set { _Zalo = value; OnPropertyChanged("Zalo"); }
        }

        public string Tk_Ngan_Hang
        {
            get { return _Tk_Ngan_Hang; }
            set { _Tk_Ngan_Hang = value; OnPropertyChanged("Tk_Ngan_Hang"); }
        }

        public DateTime? Ngay_Bdau_Qhe
        {
            get { return _Ngay_Bdau_Qhe; }
            set { _Ngay_Bdau_Qhe = value; OnPropertyChanged("Ngay_Bdau_Qhe"); }
        }

        public string Link_Zalo
        {
            get { return _Link_Zalo; }
            set { _Link_Zalo = value; OnPropertyChanged("Link_Zalo"); }
        }

        public string Id_Nvien_Kdoanh
        {
            get { return _Id_Nvien_Kdoanh; }
            set { _Id_Nvien_Kdoanh = value; OnPropertyChanged("Id_Nvien_Kdoanh"); }
        }

        public Visibility VisibleAccount
        {
            get { return _VisibleAccount; }
            set { _VisibleAccount = value; OnPropertyChanged("VisibleAccount"); }
        }

        public Visibility VisibleLookUp
        {
            get { return _VisibleLookUp; }
            set { _VisibleLookUp = value; OnPropertyChanged("VisibleLookUp"); }
        }

        /// <summary>
        /// Set by LoadedEditWindowCommand; the setter raises no change notification because the
        /// reference is only used from code.
        /// </summary>
        public EditorListWindow WindowEditorCur
        {
            get { return _WindowEditorCur; }
            set => _WindowEditorCur = value;
        }

        /// <summary>
        /// Set by LoadedWindowCommand; it must be assigned before loading, filtering, deleting or
        /// merging, all of which use its grid or controls.
        /// </summary>
        public BrowserListWindow WindowBrowserCur
        {
            get { return _WindowBrowserCur; }
            set => _WindowBrowserCur = value;
        }

        /// <summary>
        /// Holds the Id of the merge source, despite the Ma prefix; MergerData sets it from
        /// SelectedItem.Id.
        /// </summary>
        public string Ma_Gop_Old
        {
            get => _Ma_Gop_Old;
            set
            {
                _Ma_Gop_Old = value;
                OnPropertyChanged("Ma_Gop_Old");
            }
        }

        public string Ten_Gop_Old
        {
            get => _Ten_Gop_Old;
            set
            {
                _Ten_Gop_Old = value;
                OnPropertyChanged("Ten_Gop_Old");
            }
        }

        /// <summary>
        /// Bound to the filter dialog's text box; its value stays from one filter dialog to the
        /// next.
        /// </summary>
        public string Gia_Tri_Loc
        {
            get => _Gia_Tri_Loc;
            set
            {
                _Gia_Tri_Loc = value;
                OnPropertyChanged("Gia_Tri_Loc");
            }
        }

        public string Title_Browser
        {
            get => _Title_Browser; set
            {
                _Title_Browser = value;
                OnPropertyChanged("Title_Browser");
            }
        }

        public string Title_Edit
        {
            get => _Title_Edit; set
            {
                _Title_Edit = value;
                OnPropertyChanged("Title_Edit");
            }
        }

        public Visibility VisibleResetDefault
        {
            get
            {
                return _VisibleResetDefault;
            }

            set
            {
                _VisibleResetDefault = value; OnPropertyChanged("VisibleResetDefault");
            }
        }

        public Visibility VisibleSetDefault
        {
            get
            {
                return _VisibleSetDefault;
            }

            set
            {
                _VisibleSetDefault = value; OnPropertyChanged("VisibleSetDefault");
            }
        }

        public Visibility VisibleVerify
        {
            get
            {
                return _VisibleVerify;
            }

            set
            {
                _VisibleVerify = value; OnPropertyChanged("VisibleVerify");
            }
        }

        /// <summary>
        /// Set to the record counter on each selection, or to a notice when a load yields no rows.
        /// </summary>
        public string Window_Info
        {
            get { return _Window_Info; }
            set { _Window_Info = value; OnPropertyChanged("Window_Info"); }
        }

        #endregion Thiết lập giá trị điều khiển
    }
}
