/*
 * Drives a window that browses event-log records. It loads them on a background thread and splits
 * them into two tabs: rows whose Command is "ENTER", and all other rows. The chosen time option
 * sets a date range, and that range bounds the query. Each tab keeps a full list and a displayed
 * copy. The filter dialog and the delete commands work on the tab whose grid has focus, and
 * deleting is allowed only for the administrator role. The worker threads return results to the
 * window through its Dispatcher before any bound collection is replaced.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Collections.ObjectModel;

using Bridetra.Lib;
using Bridetra.BaseViewModel;
using Bridetra.Resource;
using System.Windows.Input;
using Bridetra.ZalneVia.DTO;
using PhanLoai = Bridetra.ZalneVia.DTO.PhanLoai;
using Bridetra.ZalneVia.ViewModel;
using Bridetra.ZalneVia.Model;
using System.Windows.Controls;
using Bridetra.DrareTia.Model;
using Bridetra.DrareTia.DTO;

namespace Bridetra.ZalneVia.ViewModel
{
    /// <summary>
    /// State and commands for the event-log window; the window passes itself in through
    /// LoadedWindowCommand, and most methods need that reference set first.
    /// </summary>
    public class EventLogViewModel : BaseViewModel.BaseViewModel
    {
        #region Init ICommand Public Properties
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand DeleteAllCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand FilterCommand { get; set; }
        public ICommand AdvanceFilterCommand { get; set; }

        /// <summary>
        /// Commands of the filter dialog, which uses this same view model as its DataContext:
        /// accept a filter, cancel all filtering, or leave without changes.
        /// </summary>
        public ICommand ChapNhanLocCommand { get; set; }
        public ICommand HuyLocCommand { get; set; }
        public ICommand ThoatLocCommand { get; set; }
        #endregion

        #region Set and Get Properties
        /// <summary>
        /// Every record the last query returned, with Ten_Nguoi_Dung filled in; it is only the
        /// source for the two per-tab lists.
        /// </summary>
        ObservableCollection<EventLog> _ListAll;
        public ObservableCollection<EventLog> ListAll
        {
            get => _ListAll;
            set
            {
                _ListAll = value;
                OnPropertyChanged("ListAll");
            }
        }

        /// <summary>
        /// Unfiltered rows of the first tab (Command equals "ENTER"); filters and the cancel-filter
        /// command read from this list, so a filter never narrows it.
        /// </summary>
        ObservableCollection<EventLog> _ListAll1;
        public ObservableCollection<EventLog> ListAll1
        {
            get => _ListAll1;
            set
            {
                _ListAll1 = value;
                OnPropertyChanged("ListAll1");
            }
        }

        /// <summary>
        /// Unfiltered rows of the second tab (every Command other than "ENTER").
        /// </summary>
        ObservableCollection<EventLog> _ListAll2;
        public ObservableCollection<EventLog> ListAll2
        {
            get => _ListAll2;
            set
            {
                _ListAll2 = value;
                OnPropertyChanged("ListAll2");
            }
        }

        /// <summary>
        /// Rows shown in dtgMain1. It is always a new collection built from ListAll1 or from a
        /// filter result, so removing rows from it does not touch ListAll1.
        /// </summary>
        ObservableCollection<EventLog> _List1;
        public ObservableCollection<EventLog> List1
        {
            get => _List1;
            set { _List1 = value; OnPropertyChanged("List1"); }
        }

        /// <summary>
        /// The row that Delete acts on when dtgMain1 has focus.
        /// </summary>
        EventLog _SelectedItem1;
        public EventLog SelectedItem1
        {
            get => _SelectedItem1;
            set
            {
                _SelectedItem1 = value;
                OnPropertyChanged("SelectedItem1");
            }
        }

        ObservableCollection<EventLog> _List2;
        public ObservableCollection<EventLog> List2
        {
            get => _List2;
            set { _List2 = value; OnPropertyChanged("List2"); }
        }

        /// <summary>
        /// The row that Delete acts on when dtgMain2 has focus.
        /// </summary>
        EventLog _SelectedItem2;
        public EventLog SelectedItem2
        {
            get => _SelectedItem2;
            set
            {
                _SelectedItem2 = value;
                OnPropertyChanged("SelectedItem2");
            }
        }

        /// <summary>
        /// Filters accepted since the last cancel. Its count only enables the cancel-filter
        /// command, and the clauses are not applied to the data again.
        /// </summary>
        ObservableCollection<FieldFilter> _ListClauseFilter;
        public ObservableCollection<FieldFilter> ListClauseFilter
        {
            get => _ListClauseFilter;
            set
            {
                _ListClauseFilter = value;
                OnPropertyChanged("ListClauseFilter");
            }
        }

        /// <summary>
        /// Choices for the filter dialog's field box, rebuilt from the focused grid's text columns
        /// each time the dialog opens.
        /// </summary>
        ObservableCollection<FieldFilter> _ListFieldFilter;
        public ObservableCollection<FieldFilter> ListFieldFilter
        {
            get => _ListFieldFilter;
            set
            {
                _ListFieldFilter = value;
                OnPropertyChanged("ListFieldFilter");
            }
        }

        FieldFilter _SelectedFieldFilter;
        public FieldFilter SelectedFieldFilter
        {
            get => _SelectedFieldFilter;
            set
            {
                _SelectedFieldFilter = value;
                OnPropertyChanged("SelectedFieldFilter");
            }
        }

        /// <summary>
        /// Time-range options, loaded from the "LOAI_THOIGIAN_LOC" group.
        /// </summary>
        ObservableCollection<PhanLoai> _ListThoiGian;
        public ObservableCollection<PhanLoai> ListThoiGian
        {
            get => _ListThoiGian;
            set
            {
                _ListThoiGian = value;
                OnPropertyChanged("ListThoiGian");
            }
        }

        /// <summary>
        /// Picking an option turns its Id into Loai_Thoi_Gian, sets which date and time inputs are
        /// visible, and writes a preset range into Tu_Ngay/Tu_Gio and Den_Ngay/Den_Gio.
        /// LoadDataBrowser reads that range later.
        /// </summary>
        PhanLoai _SelectedThoiGian;
        public PhanLoai SelectedThoiGian
        {
            get => _SelectedThoiGian;
            set
            {
                _SelectedThoiGian = value;
                OnPropertyChanged("SelectedThoiGian");

                // The labels are reset on every change, so the "Từ ngày"/"Đến ngày" labels remain
                // only while option 10 is selected.
                TitleTu_Ngay = "ngày"; TitleDen_Ngay = "ngày";

                // Int16.Parse throws on an Id that is not numeric. A null selection leaves 0,
                // which means no date bounds at all.
                Loai_Thoi_Gian = 0;
                if (_SelectedThoiGian != null)
                    Loai_Thoi_Gian = Int16.Parse(_SelectedThoiGian.Id);

                VisibiledDate = Visibility.Collapsed;
                if (_SelectedThoiGian != null)
                {
                    if (_SelectedThoiGian.IsTimerOption)
                        VisibiledDate = Visibility.Visible;
                }

                VisibiledTime = Visibility.Collapsed;
                if (_SelectedThoiGian != null)
                {
                    if (_SelectedThoiGian.IsDetailByHour)
                        VisibiledTime = Visibility.Visible;
                }

                // Default range, kept by any Id not handled below: today 00:00 up to tomorrow
                // 00:00.
                DateTime dtCurDate = BridetraLibrary.GetDatetime_UtcLocal();
                Tu_Ngay = new DateTime(dtCurDate.Year, dtCurDate.Month, dtCurDate.Day, 0, 0, 0); Tu_Gio = Tu_Ngay;
                Den_Ngay = Tu_Ngay.AddDays(1); Den_Gio = Den_Ngay;

                // Option 4 covers the whole current year, from 1 January to the next 1 January.
                if (Loai_Thoi_Gian == 4)
                {
                    Tu_Ngay = new DateTime(dtCurDate.Year, 1, 1, 0, 0, 0); Tu_Gio = Tu_Ngay;
                    Den_Ngay = Tu_Ngay.AddYears(1); Den_Gio = Den_Ngay;
                }
                else if (Loai_Thoi_Gian == 3)
                {
                    // iStep is the first month of the current quarter. Month 5 passes the third
                    // test and gives 4. Month 8 fails the first three tests and reaches the last
                    // one, which gives 7. Month 11 gives 10.
                    int iStep = 0;
                    if (dtCurDate.Month < 4)
                        iStep = 1;
                    else if (dtCurDate.Month > 9)
                        iStep = 10;
                    else if (dtCurDate.Month > 3 && dtCurDate.Month < 7)
                        iStep = 4;
                    else if (dtCurDate.Month > 4 && dtCurDate.Month < 10)
                        iStep = 7;

                    // Quarter start up to the end of today, so future days of the quarter are left
                    // out.
                    Tu_Ngay = new DateTime(dtCurDate.Year, iStep, 1, 0, 0, 0); Tu_Gio = Tu_Ngay;
                    Den_Ngay = new DateTime(dtCurDate.Year, dtCurDate.Month, dtCurDate.Day, 0, 0, 0).AddDays(1); Den_Gio = Den_Ngay;
                }
                else if (Loai_Thoi_Gian == 2)
                {
                    // Option 2 covers the current month from its first day up to the end of today.
                    Tu_Ngay = new DateTime(dtCurDate.Year, dtCurDate.Month, 1, 0, 0, 0); Tu_Gio = Tu_Ngay;
                    Den_Ngay = new DateTime(dtCurDate.Year, dtCurDate.Month, dtCurDate.Day, 0, 0, 0).AddDays(1); Den_Gio = Den_Ngay;
                }
                else if (Loai_Thoi_Gian == 9)
                {
                    // Option 9 clears the type back to 0 before returning, so the query runs with
                    // no bounds; the dates set above are left as they are.
                    Loai_Thoi_Gian = 0; return;
                }
                else if (Loai_Thoi_Gian == 1)
                {
                    // DayOfWeek counts Sunday as 0, so it is moved to 7 and the week starts on
                    // Monday. On a Wednesday iPos is 3, and the start moves back 2 days to Monday.
                    int iPos = (int)dtCurDate.DayOfWeek;
                    if (iPos == 0)
                        iPos = 7;
                    Tu_Ngay = dtCurDate.AddDays((-1) * (iPos - 1));
                    Tu_Ngay = new DateTime(Tu_Ngay.Year, Tu_Ngay.Month, Tu_Ngay.Day, 0, 0, 0);
                    Den_Ngay = new DateTime(dtCurDate.Year, dtCurDate.Month, dtCurDate.Day, 0, 0, 0);
                    Den_Ngay = Den_Ngay.AddDays(1); Den_Gio = Den_Ngay;
                }
                else if (Loai_Thoi_Gian == 10)
                {
                    // Option 10 is the user-entered range. Only the labels change here, and the
                    // dates start as today through tomorrow.
                    TitleTu_Ngay = "Từ ngày"; TitleDen_Ngay = "Đến ngày";
                }
            }
        }

        /// <summary>
        /// The window that owns this view model, set by LoadedWindowCommand; a null here makes
        /// every method that touches the window throw.
        /// </summary>
        EventLogWindow _WindowBrowserCur;
        public EventLogWindow WindowBrowserCur
        {
            get => _WindowBrowserCur;
            set => _WindowBrowserCur = value;
        }

        string _Title_Browser;
        public string Title_Browser
        {
            get => _Title_Browser;
            set
            {
                _Title_Browser = value;
                OnPropertyChanged("Title_Browser");
            }
        }

        /// <summary>
        /// Text typed in the filter dialog; ExecuteDynamicQueryFilter compares it with a "contains"
        /// match that ignores case.
        /// </summary>
        string _Gia_Tri_Loc;
        public string Gia_Tri_Loc
        {
            get => _Gia_Tri_Loc;
            set
            {
                _Gia_Tri_Loc = value;
                OnPropertyChanged("Gia_Tri_Loc");
            }
        }

        string _TitleTu_Ngay;
        public string TitleTu_Ngay
        {
            get => _TitleTu_Ngay;
            set
            {
                _TitleTu_Ngay = value;
                OnPropertyChanged("TitleTu_Ngay");
            }
        }

        string _TitleDen_Ngay;
        public string TitleDen_Ngay
        {
            get => _TitleDen_Ngay;
            set
            {
                _TitleDen_Ngay = value;
                OnPropertyChanged("TitleDen_Ngay");
            }
        }

        /// <summary>
        /// Den_Ngay gives the date part and Den_Gio the time part of the range end;
        /// BridetraLibrary.MyDateTime combines the two.
        /// </summary>
        DateTime _Den_Ngay;
        public DateTime Den_Ngay
        {
            get => _Den_Ngay;
            set
            {
                _Den_Ngay = value;
                OnPropertyChanged("Den_Ngay");
            }
        }

        DateTime _Den_Gio;
        public DateTime Den_Gio
        {
            get => _Den_Gio;
            set
            {
                _Den_Gio = value;
                OnPropertyChanged("Den_Gio");
            }
        }

        /// <summary>
        /// Tu_Ngay and Tu_Gio form the range start in the same way.
        /// </summary>
        DateTime _Tu_Ngay;
        public DateTime Tu_Ngay
        {
            get => _Tu_Ngay;
            set
            {
                _Tu_Ngay = value;
                OnPropertyChanged("Tu_Ngay");
            }
        }

        DateTime _Tu_Gio;
        public DateTime Tu_Gio
        {
            get => _Tu_Gio;
            set
            {
                _Tu_Gio = value;
                OnPropertyChanged("Tu_Gio");
            }
        }

        /// <summary>
        /// Numeric Id of the chosen time option. A value above 0 turns on the date bounds in
        /// LoadDataBrowser, and 10 also extends the end by a day.
        /// </summary>
        int _Loai_Thoi_Gian;
        public int Loai_Thoi_Gian
        {
            get => _Loai_Thoi_Gian;
            set
            {
                _Loai_Thoi_Gian = value;
                OnPropertyChanged("Loai_Thoi_Gian");
            }
        }

        /// <summary>
        /// Date inputs are shown only for options flagged IsTimerOption.
        /// </summary>
        Visibility _VisibiledDate;
        public Visibility VisibiledDate
        {
            get => _VisibiledDate;
            set
            {
                _VisibiledDate = value;
                OnPropertyChanged("VisibiledDate");
            }
        }

        /// <summary>
        /// Time inputs are shown only for options flagged IsDetailByHour.
        /// </summary>
        Visibility _VisibiledTime;
        public Visibility VisibiledTime
        {
            get => _VisibiledTime;
            set
            {
                _VisibiledTime = value;
                OnPropertyChanged("VisibiledTime");
            }
        }

        /// <summary>
        /// The grid whose tab is active. Delete, delete-all and filter use its Name ("dtgMain1" or
        /// "dtgMain2") to pick a list. It stays null until the first load finishes or a grid raises
        /// SelectionChanged.
        /// </summary>
        System.Windows.Controls.DataGrid grdFocus;
        #endregion

        #region Hàm xử lý IComboBox
        /// <summary>
        /// Points the time combo box at the PhanLoai list, does not let it be emptied, and shows
        /// the current SelectedThoiGian; it runs on the UI thread after each full load.
        /// </summary>
        void ShowDataComboBox()
        {
            WindowBrowserCur.cboThoiGian.TableName = PublicVariable.BridetraEnumListName.PhanLoai;
            WindowBrowserCur.cboThoiGian.IsAllowEmpty = false;
            WindowBrowserCur.cboThoiGian.IsLookUp = false;
            WindowBrowserCur.cboThoiGian.ShowDataDefault(SelectedThoiGian);
        }
        #endregion

        #region Load And Refresh Thread, Task
        // Load đữ liệu danh mục của các cboControl
        void LoadDataList()
        {
            // Runs on the worker thread. Setting SelectedThoiGian here runs its setter, which
            // recomputes the date range before LoadDataBrowser reads it.
            ListThoiGian = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_THOIGIAN_LOC"));
            // A type of 0 leaves SelectedThoiGian as it is, so LoadDataBrowser below reads
            // whatever was selected before.
            if (Loai_Thoi_Gian != 0)
                SelectedThoiGian = PhanLoaiModel.Instance.GetItemModel_ById(Loai_Thoi_Gian.ToString(), "LOAI_THOIGIAN_LOC");
        }

        //Load dữ liệu cho lưới Main1 và Main2
        void LoadDataBrowser()
        {
            try
            {
                DateTime? fromDateTime = null, toDateTime = null;
                // With type 0 both bounds stay null, and the query gets no date limits.
                if (Loai_Thoi_Gian > 0)
                {
                    fromDateTime = BridetraLibrary.MyDateTime(Tu_Ngay, Tu_Gio);
                    toDateTime = BridetraLibrary.MyDateTime(Den_Ngay, Den_Gio);
                    // For the user-entered range the end moves one more day forward. Choosing the
                    // 5th as the end date then keeps records from the 5th itself.
                    if (Loai_Thoi_Gian == 10)
                        toDateTime = toDateTime.Value.AddDays(1);
                }

                // Throws if no time option is selected. The catch below then logs it and
                // ListAll1/ListAll2 keep their previous contents, or start empty.
                bool bActByHour = SelectedThoiGian.IsDetailByHour;

                // The hourly-detail flag of the chosen option goes to the query together with the
                // bounds.
                ListAll = new ObservableCollection<EventLog>(EventLogModel.Instance.GetListModel(fromDateTime, toDateTime, bActByHour));

                // Accounts are fetched once, and every row is then matched against this list in
                // memory.
                ObservableCollection<AccountCompany> lstAcCom = new ObservableCollection<AccountCompany>(AccountCompanyModel.Instance.GetListModel_ByIdKeyCom());
                // The user name for each row comes from the account whose IdKey_Account equals its
                // LastWriteBy, or "" when none matches. The trailing ToList makes the lazy Select
                // run, and the discard drops the copy that ToList returns.
                _ = ListAll.ToList().Select(S =>
                {
                    S.Ten_Nguoi_Dung = lstAcCom.Where(x => x.IdKey_Account == S.LastWriteBy).ToList().Count == 0 ? "" :
                                      lstAcCom.Where(x => x.IdKey_Account == S.LastWriteBy).ToList().FirstOrDefault().Account_Name;
                    return S;
                }).ToList();

                // Rows go to a tab by an exact match on "ENTER" that respects case. A row with a
                // null Command throws and ends up in the catch below.
                ListAll1 = new ObservableCollection<EventLog>(ListAll.Where(x => x.Command.Equals("ENTER")).ToList());
                ListAll2 = new ObservableCollection<EventLog>(ListAll.Where(x => !x.Command.Equals("ENTER")).ToList());
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
                // A failed load keeps the previous tab lists, or empty ones on the first run, so
                // the UI step that follows always has something to copy.
                ListAll1 = ListAll1 ?? new ObservableCollection<EventLog>();
                ListAll2 = ListAll2 ?? new ObservableCollection<EventLog>();
            }
        }
        /// <summary>
        /// Full load. It locks the action buttons and filter panel, shows the progress bar, reloads
        /// the option list and the records on a background thread, and then fills both grids on the
        /// UI thread.
        /// </summary>
        void LoadDataBrowserByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            WindowBrowserCur.grdFilter.IsEnabled = false;
            new Thread(() =>
            {
                try
                {
                    // A failure here is logged on its own so that the record load below still
                    // runs.
                    LoadDataList();
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
                LoadDataBrowser();
                // Invoke blocks the worker until the UI work ends. Bound collections and controls
                // change only on the window's thread.
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    // New copies go to the grids, so later filtering or removals on List1/List2
                    // leave ListAll1/ListAll2 unchanged.
                    List1 = new ObservableCollection<EventLog>(ListAll1);
                    List2 = new ObservableCollection<EventLog>(ListAll2);
                    BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain1, 0);
                    // After a full load the first tab counts as focused, so the delete and filter
                    // commands have a grid.
                    grdFocus = WindowBrowserCur.dtgMain1;
                    ShowDataComboBox();
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                    WindowBrowserCur.grdFilter.IsEnabled = true;
                });
            })
            { IsBackground = true }.Start();
        }
        /// <summary>
        /// Reload used by Filter and Refresh. It uses the current time option without reloading the
        /// option list, and leaves the grid focus and the combo box as they are.
        /// </summary>
        void FilterThreading()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            WindowBrowserCur.grdFilter.IsEnabled = false;
            new Thread(() =>
            {
                LoadDataBrowser();
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    // Replacing both displayed lists removes any filter that was showing;
                    // ListClauseFilter is not cleared here.
                    List1 = new ObservableCollection<EventLog>(ListAll1);
                    List2 = new ObservableCollection<EventLog>(ListAll2);
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                    WindowBrowserCur.grdFilter.IsEnabled = true;
                });
            })
            { IsBackground = true }.Start();
        }
        #endregion

        #region Lọc dữ liệu
        /// <summary>
        /// A case-insensitive "contains" match on the string form of the named property, taken from
        /// the full list of the focused tab. A property with no value on a row matches as "".
        /// It returns null when neither grid has focus.
        /// </summary>
        System.Collections.Generic.List<EventLog> ExecuteDynamicQueryFilter(string TargetProperty, string Value)
        {
            // The full list of the focused tab is searched, not the displayed one, so a new filter
            // replaces the previous one instead of narrowing it further.
            if (grdFocus.Name.Equals("dtgMain1"))
            {
                // The property is looked up by name through reflection. For example, a value "ent"
                // matches a Command of "ENTER", because both sides are lowercased.
                return ListAll1.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x, null) ?? "")
                        .ToString().ToLower().Contains(Value.ToLower())).ToList();
            }
            else if (grdFocus.Name.Equals("dtgMain2"))
            {
                return ListAll2.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x, null) ?? "")
                        .ToString().ToLower().Contains(Value.ToLower())).ToList();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Result of the filter dialog: true means it closed without accepting. Only
        /// ChapNhanLocCommand sets it to false, and AdvanceFilterData sets it back to true after
        /// reading it.
        /// </summary>
        bool bHuyLoc = true;
        /// <summary>
        /// Opens the filter dialog for the given grid and, when the user accepts, shows the
        /// matching rows of that grid's tab.
        /// </summary>
        void AdvanceFilterData(System.Windows.Controls.DataGrid dtgMain)
        {
            // Clauses from earlier dialogs are kept. Only the cancel-filter command clears them.
            if (ListClauseFilter == null)
                ListClauseFilter = new ObservableCollection<FieldFilter>();

            ListFieldFilter = new ObservableCollection<FieldFilter>();
            // Only text columns can be filtered. Each one adds its binding path (the property name
            // that is matched) and its header (the label shown).
            foreach (DataGridColumn column in dtgMain.Columns)
            {
                System.Windows.Data.Binding beData = new System.Windows.Data.Binding();
                if (column is System.Windows.Controls.DataGridTextColumn)
                {
                    beData = (System.Windows.Data.Binding)(column as DataGridTextColumn).Binding;
                    ListFieldFilter.Add(new FieldFilter(beData.Path.Path.ToString(), column.Header.ToString(), "", null));
                }
            }

            //Chọn column mặc định
            DataGridCellInfo currCellInfo = dtgMain.CurrentCell;
            var columnCur = currCellInfo.Column;
            // The field preselected is the column of the current cell, found by header. Any other
            // column type falls back to the first field.
            if (columnCur is System.Windows.Controls.DataGridTextColumn)
            {
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(columnCur.Header.ToString())).FirstOrDefault();
            }
            else
            {
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();
            }

            LocDuLieuWindow wdFilter = new LocDuLieuWindow();
            // The dialog shares this view model, so its field box, value box and three commands
            // all act on this object's state.
            wdFilter.DataContext = wdFilter.Viewmodel = WindowBrowserCur.Viewmodel;
            wdFilter.cbFieldFilter.TableName = PublicVariable.BridetraEnumListName.FieldFilter;
            wdFilter.cbFieldFilter.IsAllowEmpty = false;
            wdFilter.cbFieldFilter.IsLookUp = false;
            wdFilter.cbFieldFilter.ShowDataDefault(SelectedFieldFilter);

            BridetraControlsLib.SetFocusControl(wdFilter.grdMainControls, "txtGia_Tri_Loc");

            wdFilter.Owner = WindowBrowserCur;
            wdFilter.ShowInTaskbar = false;
            // ShowDialog blocks until one of the dialog commands closes the window, and bHuyLoc
            // then holds the outcome.
            wdFilter.ShowDialog();

            // Cancel and leave return here; accept goes on. The flag is reset so the next dialog
            // starts out cancelled.
            if (bHuyLoc) return;
            bHuyLoc = true;

            // The clause records the field code, the value and the grid; it only enables the
            // cancel-filter command.
            ListClauseFilter.Add(new FieldFilter(SelectedFieldFilter.Ma, "", Gia_Tri_Loc, dtgMain));
            if (dtgMain.Name.Equals("dtgMain1"))
            {
                // The passed grid picks which displayed list is replaced. The match inside uses
                // grdFocus, which AdvanceFilterCommand passes as this same grid.
                List1 = new ObservableCollection<EventLog>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
            }
            if (dtgMain.Name.Equals("dtgMain2"))
            {
                List2 = new ObservableCollection<EventLog>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
            }
        }
        #endregion

        #region Thao tác dữ liệu

        // Xóa bản ghi 
        bool CheckDeleteData()
        {
            // Returns true only when the focused tab has a selected row and the user answers Yes
            // to the confirmation.
            if (grdFocus.Name.Equals("dtgMain1") && SelectedItem1 == null)
            {
                System.Windows.MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return false;
            }

            if (grdFocus.Name.Equals("dtgMain2") && SelectedItem2 == null)
            {
                System.Windows.MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return false;
            }
            if (System.Windows.MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                            System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes one record. listAllDel is the tab's full list, listDel the list shown, and
        /// selectedItemDel the row to delete. The database delete runs on a worker thread, and the
        /// lists change on the UI thread only if it succeeds.
        /// </summary>
        void DeleteDataByThread(ObservableCollection<EventLog> listAllDel, ObservableCollection<EventLog> listDel, EventLog selectedItemDel)
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            bool bResultDelete = false;
            new Thread(() =>
            {
                bResultDelete = EventLogModel.Instance.DeleteData(selectedItemDel.IdKey);
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    // The position is taken before removal, so the selection can stay at the same
                    // place afterwards.
                    int iPos = listDel.IndexOf(selectedItemDel);
                    if (bResultDelete)
                    {
                        // The full list is searched by IdKey, not by reference. The row still
                        // leaves the full list when the shown row is a different object with the
                        // same key.
                        EventLog itemDel = listAllDel.Where(x => x.IdKey == selectedItemDel.IdKey).FirstOrDefault();
                        //check null bắt buột
                        if (itemDel != null)
                            listAllDel.Remove(itemDel);
                        listDel.Remove(selectedItemDel);

                        // Deleting the last of 5 rows (index 4) leaves 4 rows, so the selection
                        // moves to index 3. An emptied list gives -1.
                        if (iPos > listDel.Count - 1)
                            iPos = listDel.Count - 1;

                        BridetraLibrary.SelectFirstRowDataGrid(grdFocus, iPos);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    }
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            })
            { IsBackground = true }.Start();
        }

        // Xóa tất cả bản ghi hiện có
        bool CheckDeleteAllData()
        {
            // Returns true only when the focused tab shows at least one row and the user answers
            // Yes.
            if (grdFocus.Name.Equals("dtgMain1") && List1.Count == 0)
            {
                System.Windows.MessageBox.Show("Không có bản ghi nào để xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return false;
            }
            if (grdFocus.Name.Equals("dtgMain2") && List2.Count == 0)
            {
                System.Windows.MessageBox.Show("Không có bản ghi nào để xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return false;
            }
            if (System.Windows.MessageBox.Show("Bạn có chắc chắn muốn xóa danh sách bản ghi hiện thời không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                            System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes every row in the shown list, which holds only the matches while a filter is
        /// active. The rows of the full list that were not shown are kept and return when the
        /// filter is cancelled.
        /// </summary>
        void DeleteAllDataByThread(ObservableCollection<EventLog> listAllDel, ObservableCollection<EventLog> listDel)
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            bool bResultDelete = false;
            new Thread(() =>
            {
                // The whole shown list goes to the model in one call, and the result is a single
                // success flag.
                bResultDelete = EventLogModel.Instance.DeleteListData(listDel);
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (bResultDelete)
                        {
                            // Each deleted row is removed from the full list by IdKey. The shown
                            // list is cleared only after this loop, because the loop reads it.
                            foreach (EventLog item in listDel)
                            {
                                EventLog itemDel = listAllDel.Where(x => x.IdKey == item.IdKey).FirstOrDefault();
                                //check null bắt buột
                                if (itemDel != null)
                                    listAllDel.Remove(itemDel);
                            }
                            listDel.Clear();
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Không thể xóa danh sách bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors in the UI step are logged, so the progress bar is hidden and the
                        // buttons are enabled again afterwards.
                        BridetraLibrary.CreateLogFile(ex.ToString());
                    }
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            })
            { IsBackground = true }.Start();
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Builds every command. Most of them need WindowBrowserCur, so LoadedWindowCommand has to
        /// run first.
        /// </summary>
        public EventLogViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // Keeps the window so the worker threads can reach its Dispatcher and controls.
                WindowBrowserCur = p as EventLogWindow;

                try
                {
                    // Setting type 10 before the load makes LoadDataList select option 10, so the
                    // first query uses the user-entered range of today.
                    Loai_Thoi_Gian = 10; //Từ ngày -- Đến ngày
                    LoadDataBrowserByThread();
                    BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);
                    Title_Browser = "Lịch sử sử dụng chương trình: F8-Xóa, Ctrl+F8-Xóa tất cả, F4-Lọc, F5-Làm mới, ESC-Thoát";
                    // Opening this window is itself recorded as an event.
                    EventLogModel.Instance.InsertData("EventLogViewCommand");
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
            });

            DeleteCommand = new RelayCommand<Object>((p) =>
            {
                // Deleting is offered only to administrators and only when the focused tab has
                // rows. grdFocus is null until the first load completes: nothing to delete yet.
                if (grdFocus == null)
                    return false;
                if (grdFocus.Name.Equals("dtgMain1") && List1.Count == 0)
                    return false;
                if (grdFocus.Name.Equals("dtgMain2") && List2.Count == 0)
                    return false;
                if (PublicVariable.PubUserRoleCurrent != PublicVariable.BridetraEnumRole.BridetraAdmin)
                    return false;
                return true;
            }, (p) =>
            {
                // The Name of the focused grid routes the delete to that tab's full list, shown
                // list and selected row.
                if (CheckDeleteData())
                {
                    if (grdFocus.Name.Equals("dtgMain1"))
                        DeleteDataByThread(ListAll1, List1, SelectedItem1);
                    if (grdFocus.Name.Equals("dtgMain2"))
                        DeleteDataByThread(ListAll2, List2, SelectedItem2);
                }
            });

            DeleteAllCommand = new RelayCommand<Object>((p) =>
            {
                if (grdFocus == null)
                    return false;
                if (grdFocus.Name.Equals("dtgMain1") && List1.Count == 0)
                    return false;
                if (grdFocus.Name.Equals("dtgMain2") && List2.Count == 0)
                    return false;
                if (PublicVariable.PubUserRoleCurrent != PublicVariable.BridetraEnumRole.BridetraAdmin)
                    return false;
                return true;
            }, (p) =>
            {
                if (CheckDeleteAllData())
                {
                    if (grdFocus.Name.Equals("dtgMain1"))
                        DeleteAllDataByThread(ListAll1, List1);
                    if (grdFocus.Name.Equals("dtgMain2"))
                        DeleteAllDataByThread(ListAll2, List2);
                }
            });

            // Filter and Refresh both call FilterThreading, which queries again with the current
            // time option.
            FilterCommand = new RelayCommand<Object>((p) => { return true; }, (p) =>
            {
                FilterThreading();
            });

            AdvanceFilterCommand = new RelayCommand<Object>((p) => { return true; }, (p) =>
            {
                AdvanceFilterData(grdFocus);
            });

            CloseCommand = new RelayCommand<Object>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur.Close();
            });

            RefreshCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                FilterThreading();
            });

            // Cancel-filter is enabled only after at least one filter has been accepted. It
            // restores both tabs to their full lists and forgets every clause.
            HuyLocCommand = new RelayCommand<Window>((p) =>
            {
                if (ListClauseFilter.Count == 0)
                    return false;

                return true;
            }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                List1 = new ObservableCollection<EventLog>(ListAll1);
                List2 = new ObservableCollection<EventLog>(ListAll2);
                ListClauseFilter.Clear();
                // Keeps AdvanceFilterData from applying a filter when its ShowDialog returns.
                bHuyLoc = true;
            });

            // Closes the dialog and leaves the shown lists as they are.
            ThoatLocCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                bHuyLoc = true;
            });

            // Accepting needs a field and a non-empty value; the handler checks both again and
            // shows a message for each one that is missing.
            ChapNhanLocCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedFieldFilter == null || String.IsNullOrEmpty(Gia_Tri_Loc))
                    return false;

                return true;
            }, (p) =>
            {
                if (String.IsNullOrEmpty(Gia_Tri_Loc))
                {
                    System.Windows.MessageBox.Show("Không có giá trị cần lọc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    return;
                }
                if (SelectedFieldFilter == null)
                {
                    System.Windows.MessageBox.Show("Không có thông tin trường cần lọc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    return;
                }

                (p as LocDuLieuWindow).Close();
                // The flag is set after Close. AdvanceFilterData reads it only after its
                // ShowDialog returns, and this handler has finished by then.
                bHuyLoc = false;
            });
        }
        #endregion

        #region Event Controls
        /// <summary>
        /// Whichever grid raises SelectionChanged becomes the focused grid used by delete and
        /// filter.
        /// </summary>
        public void dtgMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.DataGrid grd = sender as System.Windows.Controls.DataGrid;
            grdFocus = grd;
        }

        /// <summary>
        /// Switching tabs selects the first row of the newly shown grid and makes that grid the
        /// focused one.
        /// </summary>
        public void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (WindowBrowserCur.tabMain1.IsSelected)
            {
                BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain1, 0); 
                grdFocus = WindowBrowserCur.dtgMain1;
            }
            if (WindowBrowserCur.tabMain2.IsSelected)
            {
                BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain2, 0);
                grdFocus = WindowBrowserCur.dtgMain2;
            }
        }
        #endregion
    }
}
