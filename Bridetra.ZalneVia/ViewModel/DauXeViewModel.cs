/*
 * Backs the vehicle list screens: a browser window that lists DauXe records, an editor window for
 * adding or changing one, and modal dialogs for merging one record into another and for filtering
 * the list. Records are loaded on a background thread into ListAll, and List is a copy of it that
 * the grid shows and that filtering replaces. Selecting a row copies the record's fields into flat
 * properties such as Bien_So and Ten_Xe, and SaveData builds or updates a DauXe from them. Load,
 * save and delete run their data calls off the UI thread and come back through the window's
 * Dispatcher, with a progress bar shown and the action buttons disabled in between.
 * WindowBrowserCur and WindowEditorCur are set by the Loaded commands and must be set before any
 * other command touches them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;

using Bridetra.BaseViewModel;
using Bridetra.Lib;
using Bridetra.Resource;
using Bridetra.Controls;
using System.Reflection;
using System.Windows.Data;
using System.Runtime.InteropServices;
using Bridetra.ZalneVia.Model;
using System.Windows.Documents;
using Bridetra.ZalneVia.DTO;
using PhanLoai = Bridetra.ZalneVia.DTO.PhanLoai;
using Bridetra.DrareTia.DTO;

namespace Bridetra.ZalneVia.ViewModel
{
    /// <summary>
    /// One instance serves both the browser and the editor windows, so the selected record, the
    /// editor fields and the two window references are shared state between them.
    /// </summary>
    public class DauXeViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Result flag of the merge dialog: it starts true (cancelled), ChapNhanGopMaCommand sets
        /// it to false just before closing the dialog, and MergerData reads it after ShowDialog
        /// returns and sets it back to true. Closing the dialog any other way leaves it true, which
        /// counts as a cancel.
        /// </summary>
        private bool bHuyGopMa = true;
        /// <summary>
        /// Result flag of the filter dialog, used the same way as bHuyGopMa: only
        /// ChapNhanLocCommand sets it to false, and FilterData resets it to true after reading it.
        /// </summary>
        private bool bHuyLoc = true;
        /// <summary>
        /// Row version read when the editor opens on an existing record; CheckSaveData reads it
        /// again and refuses the save if the two differ, so a change made elsewhere in the meantime
        /// is not overwritten.
        /// </summary>
        private string timeStamp = "";

        #region Properties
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


        /// <summary>
        /// Every record returned by the model on the last load, kept up to date by save and delete;
        /// filters are applied against this set, not against List.
        /// </summary>
        private ObservableCollection<DauXe> _ListAll;
        public ObservableCollection<DauXe> ListAll
        {
            get { return _ListAll; }
            set
            {
                _ListAll = value;
                OnPropertyChanged("ListAll");
            }
        }

        /// <summary>
        /// The rows the grid shows: a fresh copy of ListAll after a load, or the matches of the
        /// last accepted filter. Editing an existing row changes the same DauXe instance that
        /// ListAll also holds.
        /// </summary>
        private ObservableCollection<DauXe> _List;
        public ObservableCollection<DauXe> List
        {
            get { return _List; }
            set
            {
                _List = value;
                OnPropertyChanged("List");
            }
        }

        private DauXe _SelectedItem;
        /// <summary>
        /// Setting a non-null item copies its fields into the editor properties through
        /// GetDataToVariable and rewrites Window_Info; setting null only raises the change
        /// notification.
        /// </summary>
        public DauXe SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                _SelectedItem = value;
                OnPropertyChanged("SelectedItem");

                if (SelectedItem != null)
                {
                    GetDataToVariable();
                    int iCount = List == null ? 0 : List.Count;
                    // The item is found again by Id, so its position is reported even when a
                    // different instance with the same Id was set. Example: with five rows and the
                    // match at index 2, Window_Info reads "Bản ghi: 3/5 - " followed by the
                    // vehicle name; with no match, IndexOf gives -1 and the counter shows 0.
                    int iCurrent = List == null ? 0 : List.IndexOf(List.Where(x => x.Id == SelectedItem.Id).FirstOrDefault());
                    Window_Info = string.Format("Bản ghi: {0}/{1} - {2}", iCurrent + 1, iCount, SelectedItem.Ten_Xe);
                }
            }
        }
        
        private ObservableCollection<NhanVien> _ListNhanVien;
        public ObservableCollection<NhanVien> ListNhanVien
        {
            get { return _ListNhanVien; }
            set
            {
                _ListNhanVien = value;
                OnPropertyChanged("ListNhanVien");
            }
        }

        private NhanVien _SelectedNhanVien;
        public NhanVien SelectedNhanVien
        {
            get { return _SelectedNhanVien; }
            set
            {
                _SelectedNhanVien = value;
                OnPropertyChanged("SelectedNhanVien");
            }
        }
        
        private ObservableCollection<PhanLoai> _ListPhanLoai;
        public ObservableCollection<PhanLoai> ListPhanLoai
        {
            get { return _ListPhanLoai; }
            set
            {
                _ListPhanLoai = value;
                OnPropertyChanged("ListPhanLoai");
            }
        }

        private PhanLoai _SelectedPhanLoai;
        public PhanLoai SelectedPhanLoai
        {
            get { return _SelectedPhanLoai; }
            set
            {
                _SelectedPhanLoai = value;
                OnPropertyChanged("SelectedPhanLoai");
            }
        }
        
        /// <summary>
        /// Candidate targets for a merge, loaded by MergerData for the record being merged;
        /// SelectedGopNew is the chosen target and its Ma is passed to AcceptMerger.
        /// </summary>
        private ObservableCollection<MergerList> _ListGopNew;
        public ObservableCollection<MergerList> ListGopNew
        {
            get { return _ListGopNew; }
            set
            {
                _ListGopNew = value;
                OnPropertyChanged("ListGopNew");
            }
        }

        private MergerList _SelectedGopNew;
        public MergerList SelectedGopNew
        {
            get { return _SelectedGopNew; }
            set
            {
                _SelectedGopNew = value;
                OnPropertyChanged("SelectedGopNew");
            }
        }

        /// <summary>
        /// Filter clauses recorded by accepted filters; HuyLocCommand is enabled only while this
        /// holds at least one clause, and it clears the list.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListClauseFilter;
        public ObservableCollection<FieldFilter> ListClauseFilter
        {
            get { return _ListClauseFilter; }
            set
            {
                _ListClauseFilter = value;
                OnPropertyChanged("ListClauseFilter");
            }
        }

        /// <summary>
        /// Fields offered in the filter dialog, rebuilt by FilterData from the grid's text columns
        /// each time the dialog opens; Ma is the binding path and Ten the column header.
        /// </summary>
        private ObservableCollection<FieldFilter> _ListFieldFilter;
        public ObservableCollection<FieldFilter> ListFieldFilter
        {
            get { return _ListFieldFilter; }
            set
            {
                _ListFieldFilter = value;
                OnPropertyChanged("ListFieldFilter");
            }
        }

        private FieldFilter _SelectedFieldFilter;
        public FieldFilter SelectedFieldFilter
        {
            get { return _SelectedFieldFilter; }
            set
            {
                _SelectedFieldFilter = value;
                OnPropertyChanged("SelectedFieldFilter");
            }
        }

        /// <summary>
        /// Id through CreatedBy are the editor's working copy of one DauXe: GetDataToVariable fills
        /// them from SelectedItem and SaveData builds the saved record from them.
        /// </summary>
        private string _Id;
        public string Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _Bien_So;
        public string Bien_So
        {
            get { return _Bien_So; }
            set
            {
                _Bien_So = value;
                OnPropertyChanged("Bien_So");
            }
        }
        
        private string _Ten_Xe;
        public string Ten_Xe
        {
            get { return _Ten_Xe; }
            set
            {
                _Ten_Xe = value;
                OnPropertyChanged("Ten_Xe");
            }
        }

        private string _Chung_Loai;
        public string Chung_Loai
        {
            get { return _Chung_Loai; }
            set
            {
                _Chung_Loai = value;
                OnPropertyChanged("Chung_Loai");
            }
        }

        private int _So_Nghe;
        public int So_Nghe
        {
            get { return _So_Nghe; }
            set
            {
                _So_Nghe = value;
                OnPropertyChanged("So_Nghe");
            }
        }

        private string _Id_Loai1;
        public string Id_Loai1
        {
            get { return _Id_Loai1; }
            set
            {
                _Id_Loai1 = value;
                OnPropertyChanged("Id_Loai1");
            }
        }
        
        private string _Id_Lai_Xe;
        public string Id_Lai_Xe
        {
            get { return _Id_Lai_Xe; }
            set
            {
                _Id_Lai_Xe = value;
                OnPropertyChanged("Id_Lai_Xe");
            }
        }

        private string _Ten_Loai1;
        public string Ten_Loai1
        {
            get { return _Ten_Loai1; }
            set
            {
                _Ten_Loai1 = value;
                OnPropertyChanged("Ten_Loai1");
            }
        }

        private string _Ten_Lai_Xe;
        public string Ten_Lai_Xe
        {
            get { return _Ten_Lai_Xe; }
            set
            {
                _Ten_Lai_Xe = value;
                OnPropertyChanged("Ten_Lai_Xe");
            }
        }

        private string _Ghi_Chu;
        public string Ghi_Chu
        {
            get { return _Ghi_Chu; }
            set
            {
                _Ghi_Chu = value;
                OnPropertyChanged("Ghi_Chu");
            }
        }

        private int _ModifiedBy;
        public int ModifiedBy
        {
            get { return _ModifiedBy; }
            set
            {
                _ModifiedBy = value;
                OnPropertyChanged("ModifiedBy");
            }
        }

        private int _CreatedBy;
        public int CreatedBy
        {
            get { return _CreatedBy; }
            set
            {
                _CreatedBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }
        
        private Visibility _VisibleAccount;
        public Visibility VisibleAccount
        {
            get { return _VisibleAccount; }
            set
            {
                _VisibleAccount = value;
                OnPropertyChanged("VisibleAccount");
            }
        }

        private Visibility _VisibleLookUp;
        public Visibility VisibleLookUp
        {
            get { return _VisibleLookUp; }
            set
            {
                _VisibleLookUp = value;
                OnPropertyChanged("VisibleLookUp");
            }
        }

        /// <summary>
        /// The setters of the two window references raise no change notification, because the code
        /// uses them directly and nothing binds to them.
        /// </summary>
        private EditorListWindow _WindowEditorCur;
        public EditorListWindow WindowEditorCur
        {
            get { return _WindowEditorCur; }
            set
            {
                _WindowEditorCur = value;
            }
        }

        private BrowserListWindow _WindowBrowserCur;
        public BrowserListWindow WindowBrowserCur
        {
            get { return _WindowBrowserCur; }
            set
            {
                _WindowBrowserCur = value;
            }
        }
        
        /// <summary>
        /// Despite its name, MergerData stores the merged record's Id here, and that Id is what
        /// AcceptMerger and the confirmation messages receive.
        /// </summary>
        private string _Ma_Gop_Old;
        public string Ma_Gop_Old
        {
            get { return _Ma_Gop_Old; }
            set
            {
                _Ma_Gop_Old = value;
                OnPropertyChanged("Ma_Gop_Old");
            }
        }

        private string _Ten_Gop_Old;
        public string Ten_Gop_Old
        {
            get { return _Ten_Gop_Old; }
            set
            {
                _Ten_Gop_Old = value;
                OnPropertyChanged("Ten_Gop_Old");
            }
        }

        /// <summary>
        /// Text typed in the filter dialog; it is matched as a case-insensitive substring by
        /// ExecuteDynamicQueryFilter.
        /// </summary>
        private string _Gia_Tri_Loc;
        public string Gia_Tri_Loc
        {
            get { return _Gia_Tri_Loc; }
            set
            {
                _Gia_Tri_Loc = value;
                OnPropertyChanged("Gia_Tri_Loc");
            }
        }

        private string _Title_Browser;
        public string Title_Browser
        {
            get { return _Title_Browser; }
            set
            {
                _Title_Browser = value;
                OnPropertyChanged("Title_Browser");
            }
        }

        private string _Title_Edit;
        public string Title_Edit
        {
            get { return _Title_Edit; }
            set
            {
                _Title_Edit = value;
                OnPropertyChanged("Title_Edit");
            }
        }

        private Visibility _VisibleResetDefault;
        public Visibility VisibleResetDefault
        {
            get { return _VisibleResetDefault; }
            set
            {
                _VisibleResetDefault = value;
                OnPropertyChanged("VisibleResetDefault");
            }
        }

        private Visibility _VisibleSetDefault;
        public Visibility VisibleSetDefault
        {
            get { return _VisibleSetDefault; }
            set
            {
                _VisibleSetDefault = value;
                OnPropertyChanged("VisibleSetDefault");
            }
        }

        private Visibility _VisibleVerify;
        public Visibility VisibleVerify
        {
            get { return _VisibleVerify; }
            set
            {
                _VisibleVerify = value;
                OnPropertyChanged("VisibleVerify");
            }
        }

        /// <summary>
        /// Status text of the browser: a record counter set by the SelectedItem setter, or a
        /// no-records message after a load that returns nothing.
        /// </summary>
        private string _Window_Info;
        public string Window_Info
        {
            get { return _Window_Info; }
            set
            {
                _Window_Info = value;
                OnPropertyChanged("Window_Info");
            }
        }


        #endregion

        #region Contructor
        /// <summary>
        /// Wires all commands. The browser commands rely on WindowBrowserCur and the editor
        /// commands on WindowEditorCur, and each of those is assigned only by its window's Loaded
        /// command.
        /// </summary>
        public DauXeViewModel()
        {
            //Control event of Window 
            LoadedWindowCommand = new RelayCommand<Window>((p) => 
            {
                return true;
            }, (p) =>
            {
                // The window must be stored before LoadDataBrowserByThread runs, because that
                // method reaches its progress bar, buttons and grid through this reference.
                WindowBrowserCur = p as BrowserListWindow;
                // Replaces the application-wide selected-row brush with the colour string held in
                // PublicVariable, so every grid that uses this resource picks up the configured
                // colour.
                System.Windows.Application.Current.Resources["BridetraColorGridSelectedRow"] = (SolidColorBrush)new BrushConverter().ConvertFromString(PublicVariable.PubColorGridSelectedRow);

                // A lookup browser is opened so that the user can pick a record for another
                // screen, and it shows the lookup-only controls; a data browser hides them.
                if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.LookUp)
                {
                    //ViewLookup
                    VisibleLookUp = Visibility.Visible;
                }
                else
                {
                    //View data app
                    VisibleLookUp = Visibility.Collapsed;
                }

                // The account controls are collapsed first and shown only when this browser lists
                // users, so every other list keeps them hidden.
                VisibleAccount = Visibility.Collapsed;
                if (WindowBrowserCur.ListNameWindow == PublicVariable.BridetraEnumListName.USERS)
                {
                    VisibleAccount = Visibility.Visible;
                }

                // Hidden keeps the space of these buttons in the layout, while Collapsed removes
                // the verify button's space as well.
                Visibility visibleHide = Visibility.Hidden;
                VisibleResetDefault = visibleHide;
                VisibleSetDefault = visibleHide;
                VisibleVerify = Visibility.Collapsed;

                // The load starts before the language resources and title are applied; it returns
                // at once and fills the grid later on the UI thread.
                LoadDataBrowserByThread();
                BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);
                Title_Browser = "Danh mục đầu xe: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, F6-Gộp mã, F8-Xóa, Esc-Thoát";
                EventLogModel.Instance.InsertData("DauXeViewCommand");
            });

            //List database command
            AddCommand = new RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                if (SelectedItem != null)
                {
                    GetDataToVariable();
                }

                // The selected record's fields were copied into the editor properties just above,
                // so a new record starts out with the values of the selected one; SaveData gives
                // it a new Id.
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.NEW, WindowBrowserCur);
                f.Show();
            });

            EditCommand = new RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                // Editing needs both a loaded list and a selected row; otherwise only a warning is
                // shown and no editor opens.
                if (SelectedItem == null || List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                GetDataToVariable();
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.EDIT, WindowBrowserCur);
                f.Show();
            });

            DeleteCommand = new RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                // CheckDeleteData asks for confirmation and checks for dependent data on the UI
                // thread before the delete itself goes to a background thread.
                if (CheckDeleteData())
                {
                    DeleteDataByThread();
                }                
            });

            FilterCommand = new RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                FilterData();
            });

            CloseCommand = new RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                WindowBrowserCur.Close();
            });

            RefreshCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                LoadDataBrowserByThread();
            });

            SelectCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                CallSelectedItemEvent();
            });

            // The merge button is enabled only while a row is selected; MergerData repeats the
            // check for calls that bypass CanExecute.
            MergerCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedItem == null)
                {
                    return false;
                }

                return true;
            }, (p) =>
            {
                MergerData();
            });


            //List editor command
            LoadedEditWindowCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                try
                {
                    BridetraLibrary.GetResourceLanguage(p, Thread.CurrentThread.CurrentCulture.Name);
                    // From here on the editor window is reachable by the save, cancel and
                    // validation code, which all read EnumDataAction from it.
                    WindowEditorCur = p as EditorListWindow;
                    Title_Edit = "Thêm đầu xe mới";
                    // Edit Mode
                    if (WindowEditorCur.EnumDataAction != PublicVariable.BridetraEnumDataAction.NEW)
                    {
                        // For an existing record the row version is read now and compared again in
                        // CheckSaveData. Example: if it is read as T1 here and another user's save
                        // moves it to T2, the later save is refused.
                        timeStamp = DataProvider.Instance.GetTimestamp("Gdm_Dau_Xe", "Id", SelectedItem.Id);
                        Title_Edit = "Sửa đầu xe";
                    }

                    BridetraLibrary.CreateLogFile("LoadedEditWindowCommand: toi day");
                    // The editor grid is laid out before the combo boxes are filled and focus is
                    // set, because both act on controls inside grdMainControls.
                    Layout.LoadStructureGridEditor(WindowEditorCur);
                    BridetraLibrary.CreateLogFile("LoadedEditWindowCommand: toi day1");

                    ShowDataComboBox(WindowEditorCur);
                    // Focus goes to the licence plate box, which is one of the two fields that
                    // CheckValidateData requires.
                    BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtBien_So");
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
            });

            SaveCommand = new RelayCommand<Window>((p) =>
            {
                // Save stays disabled until CheckValidateData passes, so an empty plate or vehicle
                // name never reaches CheckSaveData.
                return CheckValidateData();
            }, (p) =>
            {
                if (CheckSaveData())
                {
                    SaveDataByThread();
                }
            });

            CancelCommand = new RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                WindowEditorCur.Close();
            });

            // Cancelling the merge closes the dialog and leaves the flag true, so MergerData
            // returns without merging.
            HuyGopMaCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                GopMaWindow f = p as GopMaWindow;
                f.Close();
                bHuyGopMa = true;
            });

            // Accepting needs a target; Execute checks again because it can be invoked without
            // CanExecute being consulted.
            ChapNhanGopMaCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedGopNew == null)
                {
                    return false;
                }
                return true;
            }, (p) =>
            {
                if (SelectedGopNew == null)
                {
                    MessageBox.Show("Bạn phải chọn mã muốn gộp đến!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Answering No keeps the dialog open with the flag unchanged, so the user can pick
                // another target or cancel.
                if (MessageBox.Show(string.Format("Bạn có chắc chắn muốn gộp dữ liệu {0} vào {1} không?", Ma_Gop_Old, SelectedGopNew.Ma), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }

                GopMaWindow f = p as GopMaWindow;
                f.Close();
                bHuyGopMa = false;
            });

            // Clearing the filter is offered only after at least one filter has been accepted.
            HuyLocCommand = new RelayCommand<Window>((p) =>
            {
                if (ListClauseFilter.Count == 0)
                {
                    return false;
                }
                return true;
            }, (p) =>
            {
                LocDuLieuWindow f = p as LocDuLieuWindow;
                f.Close();
                // Restoring List from ListAll shows every loaded record again, including ones
                // saved or deleted since the filter was applied.
                List = new ObservableCollection<DauXe>(ListAll);
                ListClauseFilter.Clear();
                bHuyLoc = true;
            });

            // Leaving the dialog without accepting keeps the current List and recorded clauses as
            // they are.
            ThoatLocCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                LocDuLieuWindow f = p as LocDuLieuWindow;
                f.Close();
                bHuyLoc = true;
            });

            // Both a field and a non-empty value are required; Execute repeats the checks and
            // shows a warning for whichever is missing.
            ChapNhanLocCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedFieldFilter == null || string.IsNullOrEmpty(Gia_Tri_Loc))
                {
                    return false;
                }

                return true;
            }, (p) =>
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

                // Clearing the flag before closing is what tells FilterData, which is blocked in
                // ShowDialog, that the filter was accepted.
                LocDuLieuWindow f = p as LocDuLieuWindow;
                f.Close();
                bHuyLoc = false;
            });
        }
        #endregion

        #region Private Function
        /// <summary>
        /// In a lookup browser a double click picks the row for the caller; in a data browser it
        /// opens the editor on the row, as EditCommand does. Any other browser type does nothing.
        /// </summary>
        public void dtgMain_MouseDoubleClick(Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.LookUp)
            {
                CallSelectedItemEvent();
            }
            else if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.DataApp)
            {
                if (SelectedItem == null || List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else
                {
                    GetDataToVariable();
                    EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.EDIT, WindowBrowserCur);
                    f.Show();
                }
            }
        }

        /// <summary>
        /// Only a lookup browser reacts: the event is raised with the full list and the chosen item
        /// and the window then closes. If raising the event throws, the window stays open and the
        /// exception text is shown.
        /// </summary>
        private void CallSelectedItemEvent()
        {
            if (WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.LookUp)
            {
                try
                {
                    RaiseSelectedItemLookupEvent(ListAll, SelectedItem);
                    WindowBrowserCur.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Đang không thể chọn được giá trị danh mục\n" + ex.ToString(), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        //Get data from item selected into control
        private void GetDataToVariable()
        {
            // Any exception from the lookups below is logged and the remaining fields keep
            // whatever values they had before.
            try
            {
                if (SelectedItem == null)
                {
                    // Assigning SelectedItem runs its setter, which calls this method again on the
                    // blank item; that nested call fills the fields from the blank item, and this
                    // call then repeats the same copy.
                    SelectedItem = new DauXe();
                }

                Id = SelectedItem.Id;
                Bien_So = SelectedItem.Bien_So;                
                Ten_Xe = SelectedItem.Ten_Xe;
                Chung_Loai = SelectedItem.Chung_Loai;
                So_Nghe = SelectedItem.So_Nghe;
                Ghi_Chu = SelectedItem.Ghi_Chu;
                // Both audit fields get the current user, whatever the record held; on a new
                // record CreatedBy is taken from here.
                CreatedBy = PublicVariable.PubIdUserCurrent;
                ModifiedBy = PublicVariable.PubIdUserCurrent;

                Id_Loai1 = SelectedItem.Id_Loai1;
                // The category is looked up by id inside the vehicle category group, and its name
                // is copied from the lookup result rather than from the record.
                SelectedPhanLoai = PhanLoaiModel.Instance.GetItemModel_ById(Id_Loai1, "LOAI_XENHA_CTV");
                Ten_Loai1 = SelectedPhanLoai.Ten_Loai;

                Id_Lai_Xe = SelectedItem.Id_Lai_Xe;
                Ten_Lai_Xe = "";
                SelectedNhanVien = null;
                // A missing driver id leaves SelectedNhanVien null and Ten_Lai_Xe empty; only a
                // present id triggers the employee lookup.
                if (!string.IsNullOrEmpty(Id_Lai_Xe))
                {
                    SelectedNhanVien = NhanVienModel.Instance.GetItemModel_ById(Id_Lai_Xe);
                    Ten_Lai_Xe = SelectedNhanVien.Ten_Nhan_Vien;
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
        }

        //Select data combobox from item selected and show into control
        private void ShowDataComboBox(EditorListWindow f)
        {
            // The selections are re-read from the models for the selected record; with no
            // selection the current values are shown as they are.
            if (SelectedItem != null)
            {
                SelectedNhanVien = null;
                // A driver id of only spaces counts as empty here, so no lookup runs for it.
                if (!string.IsNullOrEmpty(SelectedItem.Id_Lai_Xe?.Trim()))
                {
                    SelectedNhanVien = NhanVienModel.Instance.GetItemModel_ById(SelectedItem.Id_Lai_Xe);
                }

                SelectedPhanLoai = PhanLoaiModel.Instance.GetItemModel_ById(SelectedItem.Id_Loai1, "LOAI_XENHA_CTV");
            }

            // The employee and category combos are filled from the lists loaded with the browser,
            // so those lists must already hold data when the editor opens.
            ZalneViaLib.ShowDataComboBox(f.grdMainControls, SelectedNhanVien, ListNhanVien, PublicVariable.BridetraEnumListName.NHAN_VIEN, true, true, "");
            ZalneViaLib.ShowDataComboBox(f.grdMainControls, SelectedPhanLoai, ListPhanLoai, PublicVariable.BridetraEnumListName.PHAN_LOAI, false, false, "");
        }
                
        //Load Data
        private void LoadDataBrowser()
        {
            // Runs on the background thread; it assigns the three collections that the editor
            // combos and the grid read later.
            ListAll = new ObservableCollection<DauXe>(DauXeModel.Instance.GetListModel());
            ListNhanVien = new ObservableCollection<NhanVien>(NhanVienModel.Instance.GetListModel());
            ListPhanLoai = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_XENHA_CTV"));
        }

        //Load Data By Thread
        private void LoadDataBrowserByThread()
        {
            // The progress bar and disabled buttons stop a second load or other action from
            // starting until the UI-thread step below switches them back.
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            // The thread is a background thread, so it does not keep the process alive if the
            // application exits while a load is running.
            new Thread(new ThreadStart(delegate ()
            {
                try
                {
                    LoadDataBrowser();
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }

                // Invoke runs the rest on the UI thread and blocks the worker until it finishes,
                // so the grid-bound List is created on the thread that owns the window.
                WindowBrowserCur.Dispatcher.Invoke(new Action(delegate
                {
                    try
                    {
                        // List is a new collection built from ListAll, so filtering or removing
                        // rows from List leaves ListAll intact.
                        List = new ObservableCollection<DauXe>(ListAll);

                        // With an empty result the grid shows no row, so the status text is set
                        // here; otherwise selecting row 0 below updates it through the
                        // SelectedItem setter.
                        if (List.Count == 0)
                        {
                            Window_Info = "Chưa có bản ghi nào!";
                        }

                        Layout.LoadStructureDataGridBrowser(WindowBrowserCur, "");
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, 0);
                    }
                    catch (Exception ex)
                    {
                        BridetraLibrary.CreateLogFile(ex.ToString());
                    }

                    // The progress bar and buttons are restored outside the try blocks, so the
                    // window becomes usable again even when the load or layout failed.
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                }));

            })){ IsBackground = true }.Start();
        }

        //Check data
        private bool CheckValidateData()
        {
            // Rules for the Save button: both plate and vehicle name must be non-empty, and an
            // edit also needs a selected row; any other action passes.
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.NEW)
            {
                if (string.IsNullOrEmpty(Bien_So) || string.IsNullOrEmpty(Ten_Xe))
                {
                    return false;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.EDIT)
            {
                if (string.IsNullOrEmpty(Bien_So) || string.IsNullOrEmpty(Ten_Xe) || SelectedItem == null)
                {
                    return false;
                }

                IEnumerable<DauXe> item = List.Where(x => x.Id == SelectedItem.Id);
                if (item != null)
                {
                    int iCount = item.Count();
                    return true;
                }
            }

            return true;
        }
        /// <summary>
        /// Checks run in order: row version for edits, category present, driver for company
        /// vehicles, then plate uniqueness; the first failure shows a message and stops the save.
        /// </summary>
        private bool CheckSaveData()
        {
            try
            {
                if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.EDIT)
                {
                    // The stored version is compared with the current one; any difference, for
                    // example the row having been saved elsewhere since the editor opened, blocks
                    // the save.
                    if (!DataProvider.Instance.GetTimestamp("Gdm_Dau_Xe", "Id", SelectedItem.Id).Equals(timeStamp))
                    {
                        MessageBox.Show("Bản ghi này đã có sự thay đổi bạn không thể lưu, hãy thoát ra và thử lại", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }

                //Ràng buộc phân loại và công ty
                if (SelectedPhanLoai == null)
                {
                    MessageBox.Show("Không được bỏ trắng trường phân loại xe!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                // A driver is required only when the category name, lowercased, equals "xe công
                // ty"; other categories may be saved without one.
                if (SelectedNhanVien == null && SelectedPhanLoai.Ten_Loai.ToLower().Equals("xe công ty"))
                {
                    MessageBox.Show("Không được bỏ trắng trường công ty!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.NEW)
                {
                    // A new record passes null as the second argument, while an edit passes its
                    // own Id; when the model call returns false the save stops with the
                    // duplicate-code message.
                    if (!DauXeModel.Instance.GetExistsModel_ByBienSo(Bien_So, null))
                    {
                        MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_ExitsCode"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
                else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.EDIT)
                {
                    if (!DauXeModel.Instance.GetExistsModel_ByBienSo(Bien_So, SelectedItem.Id))
                    {
                        MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_ExitsCode"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }

            return true;
        }
        /// <summary>
        /// Runs on the worker thread started by SaveDataByThread. It returns the saved DauXe on
        /// success and null when the database call fails or the action is neither NEW nor EDIT.
        /// </summary>
        private DauXe SaveData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.NEW)
            {
                // These locals have the same names as the properties and hide them in this branch,
                // so the new record takes its driver and category from the combo selections, and
                // an empty selection gives empty strings.
                string Id_Lai_Xe = "";
                string Ten_Lai_Xe = "";
                if (SelectedNhanVien != null)
                {
                    Id_Lai_Xe = SelectedNhanVien.Id;
                    Ten_Lai_Xe = SelectedNhanVien.Ten_Nhan_Vien;
                }

                string Id_Loai1 = "";
                string Ten_Loai1 = "";
                if (SelectedPhanLoai != null)
                {
                    Id_Loai1 = SelectedPhanLoai.Id;
                    Ten_Loai1 = SelectedPhanLoai.Ten_Loai;
                }

                // A new Guid is stored in the Id property, not just in the record, so
                // SaveDataByThread can find and select the new row by Id afterwards.
                Id = Guid.NewGuid().ToString();
                DauXe itemSave = new DauXe()
                {
                    IdKey_Company = PublicVariable.PubIdCompanyCurrent,
                    Id = Id,
                    Bien_So = Bien_So,
                    Ten_Xe = Ten_Xe,
                    Chung_Loai = Chung_Loai,
                    So_Nghe = So_Nghe,
                    Id_Lai_Xe = Id_Lai_Xe,
                    Ten_Lai_Xe = Ten_Lai_Xe,
                    Id_Loai1 = Id_Loai1,
                    Ten_Loai1 = Ten_Loai1,
                    Id_Loai2 = "",
                    Id_Loai3 = "",
                    IsActive = true,
                    Ghi_Chu = Ghi_Chu,
                    CreatedBy = CreatedBy,
                    ModifiedBy = ModifiedBy

                };
                
                // The new record is added to ListAll here, while it is added to List later on the
                // UI thread in SaveDataByThread.
                if (DauXeModel.Instance.InsertData(itemSave))
                {
                    ListAll.Add(itemSave);
                    return itemSave;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.EDIT)
            {
                // The row is taken from List, so the edited DauXe is the instance the grid shows
                // and the changes below appear in the grid without a reload.
                DauXe itemCurrent = List.Where(x => x.Id == SelectedItem.Id).SingleOrDefault();

                itemCurrent.Bien_So = Bien_So;
                itemCurrent.Ten_Xe = Ten_Xe;
                itemCurrent.Chung_Loai = Chung_Loai;
                itemCurrent.So_Nghe = So_Nghe;
                itemCurrent.Ghi_Chu = Ghi_Chu;
                itemCurrent.ModifiedBy = ModifiedBy;

                // Unlike the new-record branch, this reads SelectedPhanLoai directly, relying on
                // CheckSaveData having refused a save without a category.
                itemCurrent.Id_Loai1 = SelectedPhanLoai.Id;
                itemCurrent.Ten_Loai1 = SelectedPhanLoai.Ten_Loai;

                itemCurrent.Id_Lai_Xe = "";
                itemCurrent.Ten_Lai_Xe = "";
                if (SelectedNhanVien != null)
                {
                    itemCurrent.Id_Lai_Xe = SelectedNhanVien.Id;
                    itemCurrent.Ten_Lai_Xe = SelectedNhanVien.Ten_Nhan_Vien;
                }

                if (DauXeModel.Instance.UpdateData(itemCurrent))
                {
                    // SelectedItem is usually the same instance as itemCurrent; the name is
                    // assigned to it again in case it is not.
                    SelectedItem.Ten_Xe = Ten_Xe;
                    // The old entry is removed by Id and the updated one appended, so the record
                    // moves to the end of ListAll while keeping its position in List.
                    ListAll.Remove(ListAll.Where(x => x.Id == itemCurrent.Id).FirstOrDefault());
                    ListAll.Add(itemCurrent);
                    return itemCurrent;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            return null;
        }
        
        /// <summary>
        /// The editor's fields and buttons are disabled while the worker saves, so values cannot
        /// change between validation and the write.
        /// </summary>
        private void SaveDataByThread()
        {
            WindowEditorCur.grdProBar.Visibility = Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;

            // The worker stores its result here and the UI-thread delegate reads it, which works
            // because Invoke runs that delegate before the worker moves on.
            DauXe itemSave = null;
            new Thread(new ThreadStart(delegate ()
            {
                itemSave = SaveData();

                // Everything that touches the windows or List runs inside Invoke on the UI thread;
                // on failure the editor stays open with its controls re-enabled.
                WindowEditorCur.Dispatcher.Invoke(new Action(delegate
                {
                    if (itemSave != null)
                    {
                        // Only a new record needs adding to List; an edited one was changed in
                        // place by SaveData.
                        if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.NEW)
                        {
                            List.Add(itemSave);
                        }

                        WindowEditorCur.Close();

                        // The saved row is selected again by Id. Example: a new record appended to
                        // three rows is found at index 3; an empty Id selects row 0.
                        int iItemFound = string.IsNullOrEmpty(Id) ? 0 : List.IndexOf(List.Where(x => x.Id == Id).FirstOrDefault());
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, iItemFound);
                    }

                    WindowEditorCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;
                }));

            })){ IsBackground = true }.Start();
        }
        
        //Delete data
        private bool CheckDeleteData()
        {
            // Deletion requires a selected row, a Yes to the confirmation, and no dependent data,
            // checked in that order.
            if (SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Any answer other than No, including closing the dialog, counts as consent.
            if (MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return false;
            }

            // A count above zero means other data refers to this record; the user is told to edit
            // or merge it instead.
            if (DataProvider.Instance.CheckExistsData_ByCode("Id", SelectedItem.Id, PublicVariable.PubIdCompanyCurrent) > 0)
            {
                MessageBox.Show("Danh mục này đã có dữ liệu phát sinh nên không thể xóa, hãy thực hiện sửa hoặc gộp mã!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        } 
        /// <summary>
        /// Deletes SelectedItem on a worker thread and then removes it from both collections on the
        /// UI thread, keeping the cursor near the deleted row.
        /// </summary>
        private void DeleteDataByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            bool bResultDelete = false;

            new Thread(new ThreadStart(delegate ()
            {
                // The id is read from SelectedItem on the worker thread, so the selection is the
                // one present when the worker starts running.
                bResultDelete = DauXeModel.Instance.DeleteData(SelectedItem.Id);

                WindowBrowserCur.Dispatcher.Invoke(new Action(delegate
                {
                    // The position is taken before the row is removed so the cursor can stay where
                    // it was.
                    int iItemIndex = List.IndexOf(SelectedItem);
                    if (bResultDelete)
                    {
                        // ListAll can hold a different instance with the same Id, so it is
                        // searched by Id rather than removed by reference.
                        DauXe item = ListAll.Where(x => x.Id == SelectedItem.Id).FirstOrDefault();
                        if (item != null)
                        {
                            ListAll.Remove(item);
                        }

                        List.Remove(SelectedItem);

                        //Focus vào vị trí vừa xóa
                        if (iItemIndex > List.Count - 1)
                        {
                            // Deleting the last row moves the cursor up one. Example: with four
                            // rows and index 3 deleted, three rows remain and index 2 is selected.
                            iItemIndex = List.Count - 1;
                        }

                        // The row at the clamped position becomes the new selection, which also
                        // refreshes the editor fields and Window_Info through the SelectedItem
                        // setter.
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMain, iItemIndex);
                    }
                    else
                    {
                        MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                }));

            })){ IsBackground = true }.Start();
        }

        //Merger data
        private void MergerData()
        {
            // The merge moves the selected record's references onto another record chosen in a
            // modal dialog, then optionally deletes the selected record.
            if (SelectedItem == null)
            {
                MessageBox.Show("Bạn phải chọn mã cần gộp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The record's Id and name are kept because SelectedItem can change before the merge
            // is carried out, while these stay fixed for the dialog.
            Ma_Gop_Old = SelectedItem.Id;
            Ten_Gop_Old = SelectedItem.Ten_Xe;
            // Candidate targets are fetched for the record being merged; an empty result stops the
            // merge with a warning.
            ListGopNew = new ObservableCollection<MergerList>(MergerListModel.Instance.GetListModel(PublicVariable.BridetraEnumListName.DAU_XE, Ma_Gop_Old));
            // The first candidate is preselected so the dialog opens with a valid target and its
            // accept button enabled.
            SelectedGopNew = ListGopNew.FirstOrDefault();

            if (ListGopNew.Count == 0 || SelectedGopNew == null)
            {
                MessageBox.Show("Không lấy được hoặc không tồn tại danh sách mã gộp, hãy thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The dialog shares this view model, so its accept and cancel commands write bHuyGopMa
            // and SelectedGopNew on this same instance.
            GopMaWindow f = new GopMaWindow();
            f.DataContext = WindowBrowserCur.Viewmodel as DauXeViewModel;
            f.Viewmodel = WindowBrowserCur.Viewmodel as DauXeViewModel;
            f.cbMergerListNew.TableName = PublicVariable.BridetraEnumListName.DAU_XE_GOP;
            f.cbMergerListNew.IsAllowEmpty = false;
            f.cbMergerListNew.IsLookUp = false;
            f.cbMergerListNew.ShowDataDefault(SelectedGopNew);
            BridetraControlsLib.SetFocusControl(f.grdMainControls, "cbMergerListNew");
            // ShowDialog blocks until the dialog closes, so the flag is read only after the user
            // has accepted or cancelled.
            f.ShowDialog();

            // A cancelled or closed dialog leaves the flag true and nothing is changed.
            if (bHuyGopMa)
            {
                return;
            }
            // The flag is reset at once so the next merge starts out as cancelled.
            bHuyGopMa = true;

            // The merge passes the old record's Id and the target's Ma for the vehicle list type.
            MergerListModel.Instance.AcceptMerger(PublicVariable.BridetraEnumListName.DAU_XE, Ma_Gop_Old, SelectedGopNew.Ma);

            if (MessageBox.Show(string.Format("Bạn có muốn xóa mã cần gộp không? ({0})", Ma_Gop_Old), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The delete acts on SelectedItem, which is still the merged record unless the
                // selection has changed.
                DeleteDataByThread();
            }
        }
        
        //Filter
        List<DauXe> ExecuteDynamicQueryFilter(string TargetProperty, string Value)
        {
            // Reads the named property by reflection on every record of ListAll, treats null as
            // empty text, and keeps records whose text contains the value, ignoring case. Example:
            // Bien_So "51A-123" matches the value "a-1".
            return ListAll.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x, null) ?? string.Empty).ToString().ToLower().Contains(Value.ToLower())).ToList();
        }
        /// <summary>
        /// Builds the filter dialog from the grid's columns, shows it modally, and on acceptance
        /// replaces List with the matches from ListAll.
        /// </summary>
        private void FilterData()
        {
            // The clause list is created on first use and kept across later filters, until
            // HuyLocCommand clears it.
            if (ListClauseFilter == null)
            {
                ListClauseFilter = new ObservableCollection<FieldFilter>();
            }

            // The field list is rebuilt on each call, so columns added or hidden since the last
            // filter are taken into account.
            ListFieldFilter = new ObservableCollection<FieldFilter>();
            foreach (DataGridColumn col in WindowBrowserCur.dtgMain.Columns)
            {
                Binding b = new Binding();
                // Only text columns are offered, because their binding path names the DauXe
                // property that ExecuteDynamicQueryFilter reads.
                if (col is DataGridTextColumn)
                {
                    b = (Binding)(col as DataGridTextColumn).Binding;
                    ListFieldFilter.Add(new FieldFilter(b.Path.Path.ToString(), col.Header.ToString(), ""));
                }
            }
                        
            // The field defaults to the column of the current cell when it is a text column,
            // matched by header text; otherwise the first field is used.
            DataGridCellInfo cellInfo = WindowBrowserCur.dtgMain.CurrentCell;
            DataGridColumn columnCur = cellInfo.Column;
            if (columnCur is DataGridTextColumn)
            {
                SelectedFieldFilter = ListFieldFilter.Where(x => x.Ten.Equals(columnCur.Header.ToString())).FirstOrDefault();
            }
            else
            {
                SelectedFieldFilter = ListFieldFilter.FirstOrDefault();
            }

            // The dialog shares this view model, so the value typed and the field chosen in it
            // land in Gia_Tri_Loc and SelectedFieldFilter here.
            LocDuLieuWindow f = new LocDuLieuWindow();
            f.DataContext = WindowBrowserCur.Viewmodel as DauXeViewModel;
            f.Viewmodel = WindowBrowserCur.Viewmodel as DauXeViewModel;
            f.cbFieldFilter.TableName = PublicVariable.BridetraEnumListName.DAU_XE_LOC;
            f.cbFieldFilter.IsAllowEmpty = false;
            f.cbFieldFilter.IsLookUp = false;
            f.cbFieldFilter.ShowDataDefault(SelectedFieldFilter);
            BridetraControlsLib.SetFocusControl(f.grdMainControls, "txtGia_Tri_Loc");
            f.ShowDialog();
            
            // A dialog closed without accepting leaves List and the recorded clauses unchanged.
            if (bHuyLoc)
            {
                return;
            }
            // Reset at once so the next filter dialog starts out as cancelled.
            bHuyLoc = true;

            // The clause is recorded, but List below is rebuilt from ListAll using this one
            // clause, so each accepted filter replaces the previous result rather than narrowing
            // it.
            ListClauseFilter.Add(new FieldFilter(SelectedFieldFilter.Ma, "", Gia_Tri_Loc));
            // The filtered rows become a new collection for the grid, while ListAll keeps every
            // loaded record for later filters and for HuyLocCommand.
            List = new ObservableCollection<DauXe>(ExecuteDynamicQueryFilter(SelectedFieldFilter.Ma, Gia_Tri_Loc));
        }

        #endregion
    }
}
