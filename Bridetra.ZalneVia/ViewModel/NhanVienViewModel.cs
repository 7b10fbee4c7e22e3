/*
 * Drives a browser window that lists NhanVien records and an editor window that adds or changes
 * one, both working against the model singletons NhanVienModel, ChucVuModel, BoPhanModel and
 * DataProvider. LoadedWindowCommand must run first: it stores the browser window, and every load,
 * delete, filter and merge step then uses that reference. The load reads all NhanVien, ChucVu and
 * BoPhan lists on a background thread and shows them through the dispatcher. Selecting a row
 * copies it into a flat set of working properties; the editor binds to these, and SaveData writes
 * them back through NhanVienModel insert or update. Merge and filter run as modal dialogs whose
 * accept and cancel commands set flags that MergerData and FilterData read once the dialog has
 * closed. ListAll keeps every loaded record, while List holds what the grid shows: either a full
 * copy of ListAll or the result of the last filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using Bridetra.Resource;
using System.Collections;
using System.Windows.Data;
using System.Reflection;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using Bridetra.Lib;
using Bridetra.Controls;
using Bridetra.BaseViewModel;
using System.Threading;

namespace Bridetra.ZalneVia.ViewModel
{
	/// <summary>
	/// One instance serves the browser and, through the windows' Viewmodel references, the editor,
	/// merge and filter dialogs. The properties from Id to Ghi_Chu are a working copy of a single
	/// record. GetDataToVariable fills them from SelectedItem, the editor's bindings change them,
	/// and SaveData copies them into a NhanVien.
	/// </summary>
	public class NhanVienViewModel : BaseViewModel.BaseViewModel
	{
        #region DelegateCommand
        /// <summary>
        /// The commands assigned in the constructor are RelayCommands. The first delegate is the
        /// can-execute test and the second is the action. Most tests return true; Save, Merger,
        /// ChapNhanGopMa, HuyLoc and ChapNhanLoc depend on the current state.
        /// </summary>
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
        #endregion

        #region Variable_Defination
        /// <summary>
        /// ListAll is replaced only by a load. Inserts, updates and deletes also change it in
        /// place. The filter always searches ListAll, so a new filter replaces the previous result
        /// instead of narrowing it.
        /// </summary>
        private ObservableCollection<NhanVien> _ListAll;
        /// <summary>
        /// List is the collection the grid shows. It is rebuilt from ListAll after each load,
        /// rebuilt from the filter result, or restored when the filter is removed. Save and delete
        /// also add or remove single items in it.
        /// </summary>
        private ObservableCollection<NhanVien> _List;
        private NhanVien _SelectedItem;
        private ObservableCollection<BoPhan> _ListBoPhan;
        private BoPhan _SelectedBoPhan;
        private ObservableCollection<ChucVu> _ListChucVu;
        private ChucVu _SelectedChucVu;
        /// <summary>
        /// ListGopNew holds the candidate targets for a merge, and SelectedGopNew holds the chosen
        /// target. MergerData fills both before it opens the merge dialog.
        /// </summary>
        private ObservableCollection<MergerList> _ListGopNew;
        private MergerList _SelectedGopNew;
        /// <summary>
        /// ListClauseFilter only grows as filters are accepted and is cleared by HuyLocCommand; its
        /// count decides whether HuyLocCommand can run. ListFieldFilter is rebuilt from the grid's
        /// text columns each time FilterData runs.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListClauseFilter;
        private ObservableCollection<FieldFilter> _ListFieldFilter;
        private FieldFilter _SelectedFieldFilter;

        //properties
        private string _Id;
        /// <summary>
        /// These fields back the editor's working copy. They are separate from SelectedItem, so
        /// edits touch the record only when SaveData copies them over.
        /// </summary>
        private string _Ma_Nhan_Vien;
        private string _Ten_Nhan_Vien;
        private string _Ten_Nhan_Vien1;
        private string _Nghe_Nghiep;
        private string _Gioi_Tinh;
        /// <summary>
        /// The nullable dates hold null for "no date". GetDataToVariable turns a stored 1900-01-01
        /// into null before the editor shows it.
        /// </summary>
        private DateTime? _Ngay_Sinh;
        private string _Noi_Sinh;
        private string _Dia_Chi;
        private string _Dia_Chi1;
        private string _Tel;
        private string _Zalo;
        private string _Email;
        private string _So_Cccd;
        private DateTime? _Ngay_Cap_Cccd;
        private string _Noi_Cap_Cccd;
        private string _So_Tk_Nh;
        private DateTime? _Ngay_Vao_Cty;
        private DateTime? _Ngay_Ra_Cty;
        private DateTime? _Ngay_Ky_Hdld;
        private string _Ma_So_Thue;
        private byte[] _Pic_Nv;
        private string _Id_Bphan;
        private string _Id_Cvu;
        private string _Ten_Bphan;
        private string _Ten_Cvu;
        private string _Ghi_Chu;
        /// <summary>
        /// Both user ids are set to PublicVariable.PubIdUserCurrent in GetDataToVariable. They are
        /// not read from the record.
        /// </summary>
        private int _CreatedBy;
        private int _ModifiedBy;
        private string _Window_Info;
        private Visibility _VisibleVerify;
        private Visibility _VisibleSetDefault;
        private Visibility _VisibleResetDefault;
        /// <summary>
        /// Holds the row timestamp read when the editor loads in Edit mode. CheckSaveData compares
        /// it with a fresh read to refuse a save after the row has changed elsewhere. Until an edit
        /// editor loads, it stays the empty string.
        /// </summary>
        private string timeStamp = "";

        /// <summary>
        /// Set by the two Loaded commands. Most later methods dereference these window references
        /// without checking them, so they must be assigned before those methods run.
        /// </summary>
        private BrowserListWindow _WindowBrowserCur;
        private EditorListWindow _WindowEditorCur;
        private Visibility _VisibleLookUp;

        /// <summary>
        /// Ma_Gop_Old is given the Id of the record being merged, not its code. That Id is passed
        /// to MergerListModel and shown in the confirmation text.
        /// </summary>
        private string _Ma_Gop_Old;
        private string _Ten_Gop_Old;
        /// <summary>
        /// Gia_Tri_Loc is the text typed in the filter dialog. It is not cleared after use, so the
        /// dialog reopens showing the last value.
        /// </summary>
        private string _Gia_Tri_Loc;
        private string _Title_Browser;
        private string _Title_Edit;
        private Visibility _VisibleAccount;

        /// <summary>
        /// These flags carry the dialog outcome: true means cancelled. They start as true, so
        /// closing a dialog any other way counts as a cancel. Only the accept commands set them to
        /// false, and MergerData and FilterData set them back to true after reading them.
        /// </summary>
        private bool bHuyGopMa = true;
        private bool bHuyLoc = true;


        #endregion Variable_Definetion

        public NhanVienViewModel()
        {
            // Runs when the browser window loads. It fixes the lookup and account visibility from
            // the window's mode and list name, then starts the background load.
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur = p as BrowserListWindow;

                // Replaces an application-wide resource, so every window that uses
                // BridetraColorGridSelectedRow picks up the configured color. The value is a color
                // string that BrushConverter parses.
                Application.Current.Resources["BridetraColorGridSelectedRow"] =
                    (SolidColorBrush)(new BrushConverter().ConvertFromString(PublicVariable.PubColorGridSelectedRow));

                // Only a browser opened as a lookup shows the lookup elements.
                // CallSelectedItemEvent also acts only in this mode.
                if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.LookUp)
                {
                    VisibleLookUp = Visibility.Visible;
                }
                else
                {
                    VisibleLookUp = Visibility.Collapsed;

                }
                VisibleAccount = Visibility.Collapsed;
                // VisibleAccount is collapsed first and made visible only for the
                // Nhan_Vien_Account list name.
                if (WindowBrowserCur.ListNameWindow == PublicVariable.BridetraEnumListName.Nhan_Vien_Account)
                {
                    VisibleAccount = Visibility.Visible;
                }

                // The chained assignment collapses both default buttons. This class only ever sets
                // these three visibilities to Collapsed.
                VisibleResetDefault = VisibleSetDefault = Visibility.Collapsed;
                VisibleVerify = Visibility.Collapsed;
                // Returns at once with the grid still empty. The data arrives later through the
                // dispatcher, so the language resources and title below are applied while the load
                // is still running.
                LoadDataBrowserByThread();
                BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);
                Title_Browser = "Danh mục nhân viên: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, F6-Gộp mã, F8-Xóa, Esc-Thoát";
                EventLogModel.Instance.InsertData("NhanVienViewCommand");
                

            });

            //command add new data
            AddCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {

                // With a row selected, the working copy is refreshed from it, so a new record
                // starts prefilled with that row's values. SaveData then gives it a new Guid Id.
                // With no row selected, the fields keep whatever they held last.
                if (SelectedItem != null)
                {
                    GetDataToVariable();
                }
                // Show is non-modal, so the browser stays usable while the editor is open.
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.New, WindowBrowserCur);
                f.Show();
            });

            //command edit data
            EditCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {

                // Editing needs both a selection and a loaded list. Otherwise a notification is
                // shown and no editor opens.
                if (SelectedItem == null || List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    // Refreshes the working copy right before the editor opens, so changes left
                    // over from a cancelled editor are discarded.
                    GetDataToVariable();
                    EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.Edit, WindowBrowserCur);
                    f.Show();
                }
            });

            //category delete data
            DeleteCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {

                // CheckDeleteData shows its own messages and asks for confirmation. The background
                // delete starts only if every check passes.
                if (CheckDeleteData())
                {
                    DeleteDataByThread();

                }
            });

            //command filter data
            FilterCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {

                FilterData();

            });

            //command close windows
            CloseCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur.Close();
            });

            //command refres list data
            RefreshCommand = new RelayCommand<Window>((p) => { return true; },
                    (p) =>
                    {
                        // Reloads all three lists from the models and resets List to the full set,
                        // which drops any filtered view. ListClauseFilter is left as it is.
                        LoadDataBrowserByThread();
                    });

            //command windows edit loaded
            LoadedEditWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) => {
                // Any failure while preparing the editor is logged. The window stays open with
                // whatever had been set up by then.
                try
                {
                    BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);
                    // Each editor that loads replaces this reference. With two editors open, save
                    // and cancel act on the one that loaded last.
                    WindowEditorCur = p as EditorListWindow;
                    if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.New)
                    {
                        Title_Edit = "Thêm nhân viên mới";
                    }
                    else
                    {
                        // The timestamp is captured when the editor loads, not when Edit is
                        // clicked. A null SelectedItem throws here, and the catch below logs it.
                        timeStamp = DataProvider.Instance.GetTimestamp("Gdm_Nhan_Vien", "Id", this.SelectedItem.Id);
                        Title_Edit = "Sửa nhân viên";
                    }
                    BridetraLibrary.CreateLogFile("LoadedEditWindowCommand: toi day");
                    // The editor grid is built before the combo boxes are filled and focus is set,
                    // because both of those steps look up controls inside grdMainControls.
                    Layout.LoadStructureGridEditor(WindowEditorCur);
                    BridetraLibrary.CreateLogFile("LoadedEditWindowCommand: toi day1");
                    ShowDataComboBox(WindowEditorCur);
                    BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtMa_Nhan_Vien");
                    
                }
                catch (Exception ex)
				{
                    BridetraLibrary.CreateLogFile(ex.ToString());
				}
            });

            //command save data
            SaveCommand = new RelayCommand<Window>((p) => { return CheckValidateData(); }, (p) =>
            {
                if (CheckSaveData())
                {
                    SaveDataByThread();

                }
            });

            //command close windows edit
            CancelCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {

                // Closes without saving. The working fields keep the edited values until
                // GetDataToVariable runs again.
                WindowEditorCur.Close();
            });

            //select item from browser
            SelectCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {

                // Does something only when the browser is in LookUp mode; see
                // CallSelectedItemEvent.
                this.CallSelectedItemEvent();
            });

            //command merger data
            MergerCommand = new RelayCommand<Window>((p) =>
            {
                // Merging needs a selected source record.
                if (SelectedItem == null)
                    return false;
                return true;
            }, (p) =>
            {

                MergerData();
            });

            //command cancel mergermap
            HuyGopMaCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                (p as GopMaWindow).Close();
                // Marks the merge dialog as cancelled, so MergerData returns without merging.
                bHuyGopMa = true;
            });

            //command accept merger
            ChapNhanGopMaCommand = new RelayCommand<Window>((p) =>
            {
                // Accept is enabled only once a merge target is chosen.
                if (SelectedGopNew == null)
                    return false;
                else
                    return true;
            }, (p) =>
            {
                // Repeats the can-execute test for the case where the action is called directly.
                if (SelectedGopNew == null)
                {
                    MessageBox.Show("Bạn phải chọn mã muốn gộp đến!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // Answering No keeps the dialog open and leaves the flag as cancelled.
                if (MessageBox.Show(string.Format("Bạn có chắc chắn muốn gộp dữ liệu {0} vào {1} không?", Ma_Gop_Old, SelectedGopNew.Ma),
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }
                (p as GopMaWindow).Close();
                // The only place that marks the merge as accepted. MergerData reads this flag
                // after ShowDialog returns.
                bHuyGopMa = false;
            });

            //command cancel filter data
            HuyLocCommand = new RelayCommand<Window>((p) =>
            {
                // "Remove filter" is enabled only after at least one filter has been accepted.
                // FilterData creates ListClauseFilter before this dialog can exist.
                if (ListClauseFilter.Count == 0)
                    return false;
                return true;
            }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                // Shows the full list again and forgets every recorded clause. The flag stays
                // true, so FilterData applies nothing afterwards.
                this.List = new ObservableCollection<NhanVien>(this.ListAll);
                ListClauseFilter.Clear();
                bHuyLoc = true;
            });

            //command cancel form filter data
            ThoatLocCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                (p as LocDuLieuWindow).Close();
                // Closes the filter dialog and leaves List and the recorded clauses unchanged.
                bHuyLoc = true;
            });

            //command accept filter data
            ChapNhanLocCommand = new RelayCommand<Window>((p) =>
            {
                // Accept needs both a field and a non-empty value. The same checks are repeated in
                // the action with messages.
                if (SelectedFieldFilter == null || string.IsNullOrEmpty(Gia_Tri_Loc))
                    return false;
                else
                    return true;
            }, (p) =>
            {
                if (string.IsNullOrEmpty(Gia_Tri_Loc))
                {
                    MessageBox.Show("Không có giá trị cần lọc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (SelectedFieldFilter == null)
                {
                    MessageBox.Show("Không có thông tin trường cần lọc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                (p as LocDuLieuWindow).Close();
                // The only place that marks the filter as accepted. FilterData then applies
                // Gia_Tri_Loc to SelectedFieldFilter.
                bHuyLoc = false;
            });

        }

        /// <summary>
        /// A double-click on a grid row acts like SelectCommand.
        /// </summary>
        public void dtgMain_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CallSelectedItemEvent();
        }
        #region Properties
        public ObservableCollection<NhanVien> ListAll
        {
            get { return _ListAll; }
            set { _ListAll = value; OnPropertyChanged("ListAll"); }
        }
        public ObservableCollection<NhanVien> List
        {
            get { return _List; }
            set { _List = value; OnPropertyChanged("List"); }
        }
        /// <summary>
        /// Setting a non-null item also refreshes the whole working copy and the status line.
        /// Setting null changes neither, so the editor fields keep the last record's values.
        /// </summary>
        public NhanVien SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                _SelectedItem = value;
                OnPropertyChanged("SelectedItem");
                if (SelectedItem != null)
                {
                    GetDataToVariable();
                    int iCountTotal = List == null ? 0 : List.Count;
                    // FirstOrDefault finds the shown object by Id. If it is not in List,
                    // IndexOf(null) gives -1. For example, with 5 rows and the third one selected,
                    // Window_Info reads 3/5; a record missing from List shows as 0/5.
                    int iIndexCurrent = List == null ? 0 : List.IndexOf(List.Where(x => x.Id == SelectedItem.Id).FirstOrDefault());
                    Window_Info = String.Format("Bản ghi: {0}/{1} - {2}", (iIndexCurrent + 1), iCountTotal, SelectedItem.Ten_Nhan_Vien);
                }
            }
        }
        public ObservableCollection<BoPhan> ListBoPhan
        {
            get { return _ListBoPhan; }
            set { _ListBoPhan = value; OnPropertyChanged("ListBoPhan"); }
        }
        public BoPhan SelectedBoPhan
        {
            get { return _SelectedBoPhan; }
            set
            {
                _SelectedBoPhan = value; OnPropertyChanged("SelectedBoPhan");
            }
        }
        public ObservableCollection<ChucVu> ListChucVu
        {
            get { return _ListChucVu; }
            set { _ListChucVu = value; OnPropertyChanged("ListChucVu"); }
        }
        public ChucVu SelectedChucVu
        {
            get { return _SelectedChucVu; }
            set { _SelectedChucVu = value; OnPropertyChanged("SelectedChucVu"); }
        }

        public ObservableCollection<MergerList> ListGopNew
        {
            get
            {
                return _ListGopNew;
            }

            set
            {
                _ListGopNew = value; OnPropertyChanged("ListGopNew");
            }
        }

        public MergerList SelectedGopNew
        {
            get
            {
                return _SelectedGopNew;
            }

            set
            {
                _SelectedGopNew = value;
                OnPropertyChanged("SelectedGopNew");
            }
        }

        public ObservableCollection<FieldFilter> ListClauseFilter
        {
            get
            {
                return _ListClauseFilter;
            }

            set
            {
                _ListClauseFilter = value; OnPropertyChanged("ListClauseFilter");
            }
        }

        public ObservableCollection<FieldFilter> ListFieldFilter
        {
            get
            {
                return _ListFieldFilter;
            }

            set
            {
                _ListFieldFilter = value; OnPropertyChanged("ListFieldFilter");
            }
        }

        public FieldFilter SelectedFieldFilter
        {
            get
            {
                return _SelectedFieldFilter;
            }

            set
            {
                _SelectedFieldFilter = value;
                OnPropertyChanged("SelectedFieldFilter");
            }
        }
        #region Variable
        /// <summary>
        /// Every working-copy setter raises PropertyChanged, so the editor's bindings update as
        /// GetDataToVariable assigns field after field.
        /// </summary>
        public string Id
        {
            get { return _Id; }
            set { _Id = value; OnPropertyChanged("Id"); }
        }
        public string Ma_Nhan_Vien
        {
            get { return _Ma_Nhan_Vien; }
            set { _Ma_Nhan_Vien = value; OnPropertyChanged("Ma_Nhan_Vien"); }
        }
        public string Ten_Nhan_Vien
        {
            get { return _Ten_Nhan_Vien; }
            set { _Ten_Nhan_Vien = value; OnPropertyChanged("Ten_Nhan_Vien"); }
        }
        public string Ten_Nhan_Vien1
        {
            get { return _Ten_Nhan_Vien1; }
            set { _Ten_Nhan_Vien1 = value; OnPropertyChanged("Ten_Nhan_Vien1"); }
        }
        public string Nghe_Nghiep
        {
            get { return _Nghe_Nghiep; }
            set { _Nghe_Nghiep = value; OnPropertyChanged("Nghe_Nghiep"); }
        }
        public string Gioi_Tinh
        {
            get { return _Gioi_Tinh; }
            set { _Gioi_Tinh = value; OnPropertyChanged("Gioi_Tinh"); }
        }
        public DateTime? Ngay_Sinh
        {
            get { return _Ngay_Sinh; }
            set { _Ngay_Sinh = value; OnPropertyChanged("Ngay_Sinh"); }
        }
        public string Noi_Sinh
        {
            get { return _Noi_Sinh; }
            set { _Noi_Sinh = value; OnPropertyChanged("Noi_Sinh"); }
        }
        public string Dia_Chi
        {
            get { return _Dia_Chi; }
            set { _Dia_Chi = value; OnPropertyChanged("Dia_Chi"); }
        }
        public string Dia_Chi1
        {
            get { return _Dia_Chi1; }
            set { _Dia_Chi1 = value; OnPropertyChanged("Dia_Chi1"); }
        }
        public string Tel
        {
            get { return _Tel; }
            set { _Tel = value; OnPropertyChanged("Tel"); }
        }
        public string Zalo
        {
            get { return _Zalo; }
            set { _Zalo = value; OnPropertyChanged("Zalo"); }
        }
        public string Email
        {
            get { return _Email; }
            set { _Email = value; OnPropertyChanged("Email"); }
        }
        public string So_Cccd
        {
            get { return _So_Cccd; }
            set { _So_Cccd = value; OnPropertyChanged("So_Cccd"); }
        }
        public DateTime? Ngay_Cap_Cccd
        {
            get { return _Ngay_Cap_Cccd; }
            set { _Ngay_Cap_Cccd = value; OnPropertyChanged("Ngay_Cap_Cccd"); }
        }
        public string Noi_Cap_Cccd
        {
            get { return _Noi_Cap_Cccd; }
            set { _Noi_Cap_Cccd = value; OnPropertyChanged("Noi_Cap_Cccd"); }
        }
        public string So_Tk_Nh
        {
            get { return _So_Tk_Nh; }
            set { _So_Tk_Nh = value; OnPropertyChanged("So_Tk_Nh"); }
        }
        public DateTime? Ngay_Vao_Cty
        {
            get { return _Ngay_Vao_Cty; }
            set { _Ngay_Vao_Cty = value; OnPropertyChanged("Ngay_Vao_Cty"); }
        }
        public DateTime? Ngay_Ra_Cty
        {
            get { return _Ngay_Ra_Cty; }
            set { _Ngay_Ra_Cty = value; OnPropertyChanged("Ngay_Ra_Cty"); }
        }
        public DateTime? Ngay_Ky_Hdld
        {
            get { return _Ngay_Ky_Hdld; }
            set { _Ngay_Ky_Hdld = value; OnPropertyChanged("Ngay_Ky_Hdld"); }
        }
        public string Ma_So_Thue
        {
            get { return _Ma_So_Thue; }
            set { _Ma_So_Thue = value; OnPropertyChanged("Ma_So_Thue"); }
        }
        public byte[] Pic_Nv
        {
            get { return _Pic_Nv; }
            set { _Pic_Nv = value; OnPropertyChanged("Pic_Nv"); }
        }
        /// <summary>
        /// Id_Cvu and Id_Bphan hold the ids read from the record. On save, SaveData takes the ids
        /// from SelectedChucVu and SelectedBoPhan instead.
        /// </summary>
        public string Id_Cvu
        {
            get { return _Id_Cvu; }
            set { _Id_Cvu = value; OnPropertyChanged("Id_Cvu"); }
        }
        public string Ten_Cvu
        {
            get { return _Ten_Cvu; }
            set { _Ten_Cvu = value; OnPropertyChanged("Ten_Cvu"); }
        }
        public string Id_Bphan
        {
            get { return _Id_Bphan; }
            set { _Id_Bphan = value; OnPropertyChanged("Id_Bphan"); }
        }
        public string Ten_Bphan
        {
            get { return _Ten_Bphan; }
            set { _Ten_Bphan = value; OnPropertyChanged("Ten_Bphan"); }
        }
        public string Ghi_Chu
        {
            get { return _Ghi_Chu; }
            set { _Ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); }
        }
        /// <summary>
        /// Both user ids are set from the current user in GetDataToVariable. Only ModifiedBy is
        /// copied on update, while insert copies both.
        /// </summary>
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

        public Visibility VisibleAccount
        {
            get
            {
                return _VisibleAccount;
            }

            set
            {
                _VisibleAccount = value;
                OnPropertyChanged("VisibleAccount");

            }
        }

        public Visibility VisibleLookUp
        {
            get
            {
                return _VisibleLookUp;
            }

            set
            {
                _VisibleLookUp = value;
                OnPropertyChanged("VisibleLookUp");

            }
        }

        /// <summary>
        /// The two window references raise no change notification. They are plain handles for code,
        /// not binding sources.
        /// </summary>
        public EditorListWindow WindowEditorCur
        {
            get
            {
                return _WindowEditorCur;
            }

            set
            {
                _WindowEditorCur = value;
            }
        }

        public BrowserListWindow WindowBrowserCur
        {
            get
            {
                return _WindowBrowserCur;
            }

            set
            {
                _WindowBrowserCur = value;
            }
        }

        /// <summary>
        /// Set by MergerData to the selected record's Id and shown in the merge confirmation.
        /// </summary>
        public string Ma_Gop_Old
        {
            get
            {
                return _Ma_Gop_Old;
            }

            set
            {
                _Ma_Gop_Old = value; OnPropertyChanged("Ma_Gop_Old");
            }
        }

        /// <summary>
        /// Ten_Gop_Old holds the name of the record being merged, for display in the merge dialog.
        /// </summary>
        public string Ten_Gop_Old
        {
            get
            {
                return _Ten_Gop_Old;
            }

            set
            {
                _Ten_Gop_Old = value; OnPropertyChanged("Ten_Gop_Old");
            }
        }

        public string Gia_Tri_Loc
        {
            get
            {
                return _Gia_Tri_Loc;
            }

            set { _Gia_Tri_Loc = value; OnPropertyChanged("Gia_Tri_Loc"); }
        }

        /// <summary>
        /// Title_Browser and Title_Edit are fixed texts set by the Loaded commands. The edit title
        /// depends on whether the editor is in New or Edit mode.
        /// </summary>
        public string Title_Browser
        {
            get
            {
                return _Title_Browser;
            }

            set
            {
                _Title_Browser = value; OnPropertyChanged("Title_Browser");
            }
        }

        public string Title_Edit
        {
            get
            {
                return _Title_Edit;
            }

            set
            {
                _Title_Edit = value; OnPropertyChanged("Title_Edit");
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
                _VisibleResetDefault = value;
                OnPropertyChanged("VisibleResetDefault");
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
                _VisibleSetDefault = value;
                OnPropertyChanged("VisibleSetDefault");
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
                _VisibleVerify = value;
                OnPropertyChanged("VisibleVerify");
            }
        }

        /// <summary>
        /// The status text under the grid. The SelectedItem setter writes it as a position out of a
        /// total, and the load writes an empty-list notice when there are no rows.
        /// </summary>
        public string Window_Info
        {
            get
            {
                return _Window_Info;
            }

            set
            {
                _Window_Info = value; OnPropertyChanged("Window_Info");
            }
        }
        #endregion
        #endregion Properties

        #region Methods

        //thread event select value form browser
        private void CallSelectedItemEvent()
        {
            // Outside LookUp mode this does nothing. In LookUp mode it passes the full list and
            // the selection to the base class's lookup event and then closes the browser. If that
            // throws, the error text is shown and the browser stays open.
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.LookUp)
            {
                try
                {
                    this.RaiseSelectedItemLookupEvent(ListAll, SelectedItem);
                    WindowBrowserCur.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Đang không thể chọn được giá trị danh mục\n" + ex.ToString(),
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        //get value of current item form browser
        private void GetDataToVariable()
        {
            try
            {
                // With no selection, a blank NhanVien is assigned through the SelectedItem setter.
                // That setter calls this method once more for the blank record and writes a status
                // of 0 out of the list count. The outer call then copies the same blank record.
                if (SelectedItem == null)
                {
                    SelectedItem = new NhanVien();
                }
                Id = SelectedItem.Id;
                Ma_Nhan_Vien = SelectedItem.Ma_Nhan_Vien;
                Ten_Nhan_Vien = SelectedItem.Ten_Nhan_Vien;
                Ten_Nhan_Vien1 = SelectedItem.Ten_Nhan_Vien1;
                Nghe_Nghiep = SelectedItem.Nghe_Nghiep;
                Gioi_Tinh = SelectedItem.Gioi_Tinh;
                Ngay_Sinh = SelectedItem.Ngay_Sinh;
                DateTime? dDateTimeCheck = Ngay_Sinh;
                // A lifted comparison: null never equals the date, so only a stored 1900-01-01 is
                // turned into null. For example, a record with Ngay_Sinh 1900-01-01 opens with an
                // empty date, and a save writes null back.
                if (dDateTimeCheck == new DateTime(1900, 1, 1))
                {
                    dDateTimeCheck = null;
                    Ngay_Sinh = dDateTimeCheck;
                }
                Noi_Sinh = SelectedItem.Noi_Sinh;
                Dia_Chi = SelectedItem.Dia_Chi;
                Dia_Chi1 = SelectedItem.Dia_Chi1;
                Email = SelectedItem.Email;
                Zalo = SelectedItem.Zalo;
                Tel = SelectedItem.Tel;
                So_Cccd = SelectedItem.So_Cccd;
                Ngay_Cap_Cccd = SelectedItem.Ngay_Cap_Cccd;
                dDateTimeCheck = Ngay_Cap_Cccd;
                if (dDateTimeCheck == new DateTime(1900, 1, 1))
                {
                    dDateTimeCheck = null;
                    Ngay_Cap_Cccd = dDateTimeCheck;
                }
                Noi_Cap_Cccd = SelectedItem.Noi_Cap_Cccd;
                So_Tk_Nh = SelectedItem.So_Tk_Nh;
                Ngay_Vao_Cty = SelectedItem.Ngay_Vao_Cty;
                dDateTimeCheck = Ngay_Vao_Cty;
                if (dDateTimeCheck == new DateTime(1900, 1, 1))
                {
                    dDateTimeCheck = null;
                    Ngay_Vao_Cty = dDateTimeCheck;
                }
                Ngay_Ra_Cty = SelectedItem.Ngay_Ra_Cty;
                dDateTimeCheck = Ngay_Ra_Cty;
                if (dDateTimeCheck == new DateTime(1900, 1, 1))
                {
                    dDateTimeCheck = null;
                    Ngay_Ra_Cty = dDateTimeCheck;
                }
                Ngay_Ky_Hdld = SelectedItem.Ngay_Ky_Hdld;
                dDateTimeCheck = Ngay_Ky_Hdld;
                if (dDateTimeCheck == new DateTime(1900, 1, 1))
                {
                    dDateTimeCheck = null;
                    Ngay_Ky_Hdld = dDateTimeCheck;
                }
                Ma_So_Thue = SelectedItem.Ma_So_Thue;
                Pic_Nv = SelectedItem.Pic_Nv;
                Ghi_Chu = SelectedItem.Ghi_Chu;
                // The current user id is written to both fields on every call, whatever the record
                // holds.
                CreatedBy = PublicVariable.PubIdUserCurrent;
                ModifiedBy = PublicVariable.PubIdUserCurrent;
                Id_Cvu = SelectedItem.Id_Cvu;
                // The combo selections are found by id through the model singletons, so they
                // follow the selected record rather than the user's last combo choice.
                SelectedChucVu = ChucVuModel.Instance.GetItemModel_ById(Id_Cvu);
                Id_Bphan = SelectedItem.Id_Bphan;
                SelectedBoPhan = BoPhanModel.Instance.GetItemModel_ById(Id_Bphan);
            }
            catch (Exception ex)
            {
                // A failure is logged only. Fields assigned before the failing step already hold
                // the new record's values, and the rest keep the old ones.
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
        }

        //show comboboxitems into columns
        private void ShowDataComboBox(EditorListWindow f)
        {
            // Finds the record's ChucVu and BoPhan by id again, then has ZalneViaLib put the
            // selections and lists into the matching controls of the editor grid. With no
            // selection, the current choices are shown as they are.
            if (SelectedItem != null)
            {
                SelectedBoPhan = BoPhanModel.Instance.GetItemModel_ById(SelectedItem.Id_Bphan);
                SelectedChucVu = ChucVuModel.Instance.GetItemModel_ById(SelectedItem.Id_Cvu);
            }
            ZalneViaLib.ShowDataComboBox(f.grdMainControls, SelectedChucVu, ListChucVu,
                PublicVariable.BridetraEnumListName.Chuc_Vu,false, true);
            ZalneViaLib.ShowDataComboBox(f.grdMainControls, SelectedBoPhan, ListBoPhan,
                PublicVariable.BridetraEnumListName.Bo_Phan, false, true);
        }


        //get data from layer model
        private void LoadDataBrowser()
        {
            // Runs on the load thread. It replaces each collection wholesale and raises
            // PropertyChanged for ListAll, ListChucVu and ListBoPhan from that thread.
            ListAll = new ObservableCollection<NhanVien>(NhanVienModel.Instance.GetListModel());
            ListChucVu = new ObservableCollection<ChucVu>(ChucVuModel.Instance.GetListModel());
            ListBoPhan = new ObservableCollection<BoPhan>(BoPhanModel.Instance.GetListModel());
        }

        //thread get data from layer model
        private void LoadDataBrowserByThread()
        {
            // The progress bar is shown and the action buttons are disabled before the thread
            // starts. The dispatcher block below reverses both once the load ends, whether it
            // succeeded or failed.
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            // A background thread, so an unfinished load does not keep the process alive when the
            // windows close.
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
                    ListAll = ListAll ?? new ObservableCollection<NhanVien>();
                }
                // Invoke runs the grid updates on the browser's UI thread and blocks the worker
                // until they finish.
                WindowBrowserCur.Dispatcher.Invoke(
                    new Action(delegate
                    {
                        //show browser list
                        List = new ObservableCollection<NhanVien>(ListAll);
                        // Only the empty case sets the text here. For a non-empty list, selecting
                        // the first row below sets Window_Info through the SelectedItem setter.
                        if (List.Count == 0)
                        {
                            Window_Info = "Chưa có bản ghi nào!";
                        }

                        Layout.LoadStructureDataGridBrowser(WindowBrowserCur, "");
                        //select first item in browser
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain);
                        WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                        WindowBrowserCur.grdActionButton.IsEnabled = true;
                    }
                               )
                           );
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// New needs Ten_Nhan_Vien, Ma_Nhan_Vien and Tel. Edit also needs a selection. Any other
        /// action passes. In Edit with every value present, the result is true whether or not List
        /// holds the record, because both paths end in true.
        /// </summary>
        private bool CheckValidateData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.New)
            {
                if (string.IsNullOrEmpty(Ten_Nhan_Vien) || string.IsNullOrEmpty(Ma_Nhan_Vien)
                     || string.IsNullOrEmpty(Tel))
                {
                    return false;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit)
            {
                if (string.IsNullOrEmpty(Ten_Nhan_Vien) || string.IsNullOrEmpty(Ma_Nhan_Vien)
                    || string.IsNullOrEmpty(Tel) || SelectedItem == null)
                {
                    return false;
                }
                else
                {
                    IEnumerable<NhanVien> info = from c in List where c.Id == SelectedItem.Id select c;
                    if (info != null && info.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The checks run in a fixed order: the row timestamp in Edit mode, then the ChucVu
        /// selection, the BoPhan selection, an empty code, and finally the code check through
        /// NhanVienModel. The first failure shows its message and stops the save.
        /// </summary>
        private bool CheckSaveData()
        {
            //check if edit  but data have exits changed
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit && !DataProvider.Instance.GetTimestamp("Gdm_Nhan_Vien", "Id", SelectedItem.Id).Equals(timeStamp))
            {
                MessageBox.Show("Bản ghi này đã có sự thay đổi bạn không thể lưu, hãy thoát ra và thử lại",
                   BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            // SaveData reads SelectedChucVu.Id and SelectedBoPhan.Id without a null check, so
            // these two checks must stay ahead of the save.
            if (this.SelectedChucVu == null)
            {
                MessageBox.Show("Không được bỏ trắng trường chức vụ!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if (this.SelectedBoPhan == null)
            {
                MessageBox.Show("Không được bỏ trắng trường phòng ban!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if (string.IsNullOrEmpty(Ma_Nhan_Vien))
            {
                MessageBox.Show("Không được bỏ trắng mã nhân viên!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.New)
            {
                // A false result from GetExistsModel_ByCode is treated as a rejected code and
                // shows the existing-code message. New passes null as the second argument, while
                // Edit passes the record's own Id.
                if (NhanVienModel.Instance.GetExistsModel_ByCode(this.Ma_Nhan_Vien, null) == false)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_ExitsCode"),
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit)
            {
                if (NhanVienModel.Instance.GetExistsModel_ByCode(this.Ma_Nhan_Vien, this.SelectedItem.Id) == false)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_ExitsCode"),
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            return true;
        }

        //save data to layer model return item result
        private NhanVien SaveData()
        {
            // Runs on the save thread. Which branch runs depends on the mode the editor was opened
            // in, and any other mode returns null.
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.New) //new data
            {
                // The new Guid is also stored in Id, so SaveDataByThread can find and select the
                // new row by that Id afterwards.
                Id = Guid.NewGuid().ToString();
                NhanVien item = new NhanVien
                {
                    IdKey_Company = PublicVariable.PubIdCompanyCurrent,
                    Id = Id,
                    Ma_Nhan_Vien = Ma_Nhan_Vien,
                    Ten_Nhan_Vien = Ten_Nhan_Vien,
                    Ten_Nhan_Vien1 = Ten_Nhan_Vien1,
                    Nghe_Nghiep = Nghe_Nghiep,
                    // Position and department come from the combo selections, as in the update.
                    Id_Cvu = SelectedChucVu.Id,
                    Id_Bphan = SelectedBoPhan.Id,
                    Gioi_Tinh = Gioi_Tinh,
                    Ngay_Sinh = Ngay_Sinh,
                    Noi_Sinh = Noi_Sinh,
                    Dia_Chi = Dia_Chi,
                    Dia_Chi1 = Dia_Chi1,
                    Tel = Tel,
                    Zalo = Zalo,
                    Email = Email,
                    So_Cccd = So_Cccd,
                    Ngay_Cap_Cccd = Ngay_Cap_Cccd,
                    Noi_Cap_Cccd = Noi_Cap_Cccd,
                    So_Tk_Nh = So_Tk_Nh,
                    Ngay_Vao_Cty = Ngay_Vao_Cty,
                    Ngay_Ra_Cty = Ngay_Ra_Cty,
                    Ngay_Ky_Hdld = Ngay_Ky_Hdld,
                    Ma_So_Thue = Ma_So_Thue,
                    Pic_Nv = Pic_Nv,
                    Id_Loai1 = "",
                    Id_Loai2 = "",
                    Id_Loai3 = "",
                    IsActive = true,
                    Ghi_Chu = Ghi_Chu,
                    CreatedBy = CreatedBy,
                    ModifiedBy = ModifiedBy
                };

                // On success the item is added to ListAll only. SaveDataByThread adds it to List
                // on the UI thread. On failure an error is shown and null tells the caller to keep
                // the editor open.
                if (NhanVienModel.Instance.InsertData(item))
                {
                    ListAll.Add(item);
                    return item;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"),
                       BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.Edit)//update data
            {
                // The object shown in the grid is found by Id and changed in place before the
                // database update runs. The grid row therefore already shows the new values, and
                // keeps them even if the update fails.
                NhanVien itemCurrent = List.Where(x => x.Id == SelectedItem.Id).SingleOrDefault();
                itemCurrent.Ma_Nhan_Vien = Ma_Nhan_Vien;
                itemCurrent.Ten_Nhan_Vien = Ten_Nhan_Vien;
                itemCurrent.Ten_Nhan_Vien1 = Ten_Nhan_Vien1;
                itemCurrent.Nghe_Nghiep = Nghe_Nghiep;
                // These ids are overwritten further down by the combo selections, so the saved
                // ChucVu and BoPhan always come from SelectedChucVu and SelectedBoPhan.
                itemCurrent.Id_Cvu = Id_Cvu;
                itemCurrent.Id_Bphan = Id_Bphan;
                itemCurrent.Gioi_Tinh = Gioi_Tinh;
                itemCurrent.Ngay_Sinh = Ngay_Sinh;
                itemCurrent.Noi_Sinh = Noi_Sinh;
                itemCurrent.Dia_Chi = Dia_Chi;
                itemCurrent.Dia_Chi1 = Dia_Chi1;
                itemCurrent.Tel = Tel;
                itemCurrent.Zalo = Zalo;
                itemCurrent.Email = Email;
                itemCurrent.So_Cccd = So_Cccd;
                itemCurrent.Ngay_Cap_Cccd = Ngay_Cap_Cccd;
                itemCurrent.Noi_Cap_Cccd = Noi_Cap_Cccd;
                itemCurrent.So_Tk_Nh = So_Tk_Nh;
                itemCurrent.Ngay_Vao_Cty = Ngay_Vao_Cty;
                itemCurrent.Ngay_Ra_Cty = Ngay_Ra_Cty;
                itemCurrent.Ngay_Ky_Hdld = Ngay_Ky_Hdld;
                itemCurrent.Ma_So_Thue = Ma_So_Thue;
                itemCurrent.Pic_Nv = Pic_Nv;
                itemCurrent.Ghi_Chu = Ghi_Chu;
                itemCurrent.ModifiedBy = ModifiedBy;
                itemCurrent.Id_Cvu = SelectedChucVu.Id;
                // The display names are copied from the selections too, so the grid's name columns
                // match the new ids without a reload.
                itemCurrent.Ten_Cvu = SelectedChucVu.Ten_Chuc_Vu;
                itemCurrent.Id_Bphan = SelectedBoPhan.Id;
                itemCurrent.Ten_Bphan = SelectedBoPhan.Ten_Bo_Phan;
                if (NhanVienModel.Instance.UpdateData(itemCurrent))
                {
                    SelectedItem.Ten_Nhan_Vien = Ten_Nhan_Vien;
                    // The old ListAll entry with the same Id is swapped for the edited object. In
                    // ListAll the record moves to the end, while its place in List does not
                    // change.
                    ListAll.Remove(ListAll.Where(x => x.Id == itemCurrent.Id).FirstOrDefault());
                    ListAll.Add(itemCurrent);
                    return itemCurrent;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_Update"),
                      BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            // Reached only when the editor is in neither New nor Edit mode.
            return null;
        }

        //thread save item data 
        private void SaveDataByThread()
        {
            // The editor's buttons and input controls are disabled for the length of the save.
            // They are enabled again on the UI thread in every outcome.
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;
            // itemSave is captured by both lambdas: the worker writes it and the dispatcher block
            // reads it.
            NhanVien itemSave = null;
            new Thread(() =>
            {
                itemSave = SaveData();
                WindowEditorCur.Dispatcher.Invoke(
                    new Action(delegate
                    {
                        // Null means the save failed and SaveData has already shown its message.
                        // The editor then stays open with its controls enabled again.
                        if (itemSave != null)
                        {
                            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.New)
                            {
                                // Only new records are appended to List. An edited record is the
                                // same object that is already in List.
                                List.Add(itemSave);
                            }
                            WindowEditorCur.Close();
                            // Selects the saved row by Id after the editor closes. For example, a
                            // new record appended as the 11th row gives index 10. An empty Id
                            // gives 0, and an Id missing from List gives -1.
                            int i = string.IsNullOrEmpty(Id) ? 0 : List.IndexOf(List.Where(x => x.Id == Id).FirstOrDefault());
                            BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, i);
                        }
                        WindowEditorCur.grdProBar.Visibility = Visibility.Collapsed;
                        WindowEditorCur.grdActionButton.IsEnabled = true;
                        WindowEditorCur.grdMainControls.IsEnabled = true;
                    }
                               )
                           );
            }) { IsBackground = true }.Start();
        }


        /// <summary>
        /// The checks run in order: a selection must exist, the user must confirm, and the record
        /// must not be in use. The first failure stops the delete.
        /// </summary>
        private bool CheckDeleteData()
        {
            if (SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if (MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?",
                BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return false;
            }
            // A count above zero means other data refers to this Id, and the user is told to edit
            // or merge the record instead.
            if (DataProvider.Instance.CheckExistsData_ByCode("Id", SelectedItem.Id, PublicVariable.PubIdCompanyCurrent) > 0)
            {
                MessageBox.Show("Danh mục này đã có dữ liệu phát sinh nên không thể xóa, hãy thực hiện sửa hoặc gộp mã!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            
            return true;
        }


        //thread delete data
        private void DeleteDataByThread()
        {
            // The worker reads SelectedItem.Id when it starts. The dispatcher block works on
            // whatever is selected when it runs.
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            bool bResultDelete = false;
            new Thread(() =>
            {
                bResultDelete = NhanVienModel.Instance.DeleteData(SelectedItem.Id);
                WindowBrowserCur.Dispatcher.Invoke(
                    new Action(delegate
                    {
                        // The index is taken before the removal so the selection can stay at the
                        // same position. For example, deleting row 3 of 4 (index 3) leaves 3 rows,
                        // and the index is clamped to 2. Deleting the only row gives -1.
                        int iIndex = List.IndexOf(SelectedItem);
                        if (bResultDelete)
                        {
                            // The record is removed from ListAll by Id and from List by reference,
                            // because the two collections may hold different objects for the same
                            // record.
                            NhanVien itemGop = ListAll.Where(x => x.Id == SelectedItem.Id).FirstOrDefault();
                            if (itemGop != null)
                            {
                                ListAll.Remove(itemGop);
                            }
                            List.Remove(SelectedItem);
                            if (iIndex > List.Count - 1)
                            {
                                iIndex = List.Count - 1;
                            }

                            BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, iIndex);
                        }
                        else
                        {
                            // A failed delete leaves both lists and the selection unchanged.
                            MessageBox.Show("Không thể xóa được bản ghi hiện thời!",
                                BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                        WindowBrowserCur.grdActionButton.IsEnabled = true;
                    }
                               )
                           );
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Xử lý gộp mã, nhập vào form gộp mã
        /// </summary>
        private void MergerData()
        {
            // A merge runs in order: pick a target in the modal dialog, confirm, call
            // AcceptMerger, then optionally delete the source record.
            if (SelectedItem == null)
            {
                MessageBox.Show("Bạn phải chọn mã cần gộp!",
                    BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // The source is identified by its Id; the target is identified by the Ma of the chosen
            // MergerList entry.
            Ma_Gop_Old = SelectedItem.Id;
            Ten_Gop_Old = SelectedItem.Ten_Nhan_Vien;
            //get data to merger combobox of browser
            ListGopNew = new ObservableCollection<MergerList>(MergerListModel.Instance.GetListModel(PublicVariable.BridetraEnumListName.Nhan_Vien, Ma_Gop_Old));
            // The first candidate is preselected. An empty candidate list ends the merge with a
            // message and no dialog.
            SelectedGopNew = ListGopNew.FirstOrDefault();
            if (ListGopNew.Count == 0 || SelectedGopNew == null)
            {
                MessageBox.Show("Không lấy được hoặc không tồn tại danh sách mã gộp, hãy thử lại!",
                BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            //show form gopma and bind item data
            GopMaWindow GopForm = new GopMaWindow();
            // The dialog binds to the browser window's view model. Its commands set SelectedGopNew
            // and bHuyGopMa, which this method reads after the dialog closes.
            GopForm.DataContext = GopForm.Viewmodel = WindowBrowserCur.Viewmodel as NhanVienViewModel;
            GopForm.cbMergerListNew.TableName = PublicVariable.BridetraEnumListName.MergerList;
            GopForm.cbMergerListNew.IsAllowEmpty = false;
            GopForm.cbMergerListNew.IsLookUp = false;
            GopForm.cbMergerListNew.ShowDataDefault(SelectedGopNew);
            BridetraControlsLib.SetFocusControl(GopForm.grdMainControls, "cbMergerListNew");
            // A modal dialog, so the code below runs only after the dialog has closed.
            GopForm.ShowDialog();
            //handle event click cancel button
            if (bHuyGopMa == true)
            {
                // Cancelled: nothing is merged.
                return;
            }
            //handle event click accept button
            bHuyGopMa = true;
            // The flag was reset just above, so the next dialog again starts as cancelled.
            // Answering Yes afterwards deletes the current SelectedItem through
            // DeleteDataByThread, the same background delete used by DeleteCommand.
            MergerListModel.Instance.AcceptMerger(PublicVariable.BridetraEnumListName.Nhan_Vien, Ma_Gop_Old, SelectedGopNew.Ma);
            if (MessageBox.Show(string.Format("Bạn có muốn xóa mã cần gộp không? ({0})", Ma_Gop_Old),
                   BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DeleteDataByThread();
            }
        }


        /// <summary>
        /// Trả về kết quả list filter theo giá trị nhập vào
        /// </summary>
        /// <param name="TargetProperty">true la trường thông tin</param>
        /// <param name="Value">giá trị muốn loc</param>
        /// <returns></returns>
        private List<NhanVien> ExecuteDynamicQueryFilter(string TargetProperty, String Value)
        {

            // Reads the named property through reflection, turns it into a string, and does a
            // case-insensitive substring match against ListAll. For example, TargetProperty Tel
            // with the value 090 keeps every record whose Tel contains 090. Null property values
            // become empty strings and never match a non-empty value.
            return ListAll.Where(x => Convert.ToString(x.GetType()
            .GetProperty(TargetProperty).GetValue(x, null))
            .ToLower()
            .Contains(Value.ToLower())).ToList();
        }

        /// <summary>
        /// Xu ly loc nhap gia tri loc data
        /// </summary>
        private void FilterData()
        {

            //init list clause and field filter
            if (ListClauseFilter == null)
                ListClauseFilter = new ObservableCollection<FieldFilter>();
            // The field list is rebuilt every time from the grid's text columns, in column order.
            // Each entry pairs the column's binding path with its header.
            ListFieldFilter = new ObservableCollection<FieldFilter>();

            //get datagrid column
            foreach (DataGridColumn col in WindowBrowserCur.dtgMain.Columns)
            {
                Binding bind = new Binding();
                // Only text columns become filter fields, because only they expose a Binding whose
                // path can name a property.
                if (col is DataGridTextColumn)
                {
                    bind = (Binding)(col as DataGridTextColumn).Binding;
                    ListFieldFilter.Add(new FieldFilter(bind.Path.Path.ToString(), col.Header.ToString(), "", null));
                    continue;
                }
            }
            //get datagrid column is selected
            DataGridCellInfo dgInfoCurrent = WindowBrowserCur.dtgMain.CurrentCell;
            // The field under the current cell is preselected by matching its header against Ten.
            // Any other column type falls back to the first field. A header with no match leaves
            // the selection null, which keeps accept disabled.
            DataGridColumn columnCur = dgInfoCurrent.Column;
            if (columnCur is DataGridTextColumn)
            {
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(columnCur.Header.ToString())).FirstOrDefault();
            }
            else
            {
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();
            }
            //show form filter data
            LocDuLieuWindow fLoc = new LocDuLieuWindow();
            // As with the merge dialog, the filter dialog shares the browser's view model. Its
            // commands set Gia_Tri_Loc, SelectedFieldFilter and bHuyLoc, which are read after it
            // closes.
            fLoc.DataContext = fLoc.Viewmodel = WindowBrowserCur.Viewmodel as NhanVienViewModel;
            fLoc.cbFieldFilter.TableName = PublicVariable.BridetraEnumListName.FieldFilter;
            fLoc.cbFieldFilter.IsAllowEmpty = false;
            fLoc.cbFieldFilter.IsLookUp = false;
            fLoc.cbFieldFilter.ShowDataDefault(SelectedFieldFilter);
            //set focus to textbox
            BridetraControlsLib.SetFocusControl(fLoc.grdMainControls, "txtGia_Tri_Loc");
            // Modal: the code below waits until the dialog closes through one of its three
            // commands.
            fLoc.ShowDialog();
            //handle event click cancel button
            if (bHuyLoc == true)
            {
                // Cancelled or removed: List stays as the dialog left it.
                return;
            }
            //handle event click accept button
            bHuyLoc = true;
            // Records the clause so the remove-filter command can be enabled. Then List is
            // replaced by the matches from the full ListAll, not from the rows currently shown.
            ListClauseFilter.Add(new FieldFilter(SelectedFieldFilter.Ma, "", Gia_Tri_Loc, null));
            //get data result to list
            List = new ObservableCollection<NhanVien>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));

        }

        #endregion

    }



}
