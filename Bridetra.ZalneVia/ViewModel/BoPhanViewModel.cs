/*
 * Manages the list of BoPhan records across four windows: a browser grid, an editor, a merge
 * dialog and a filter dialog, all of which work on this one view model instance.
 * LoadedWindowCommand stores the browser window and loads ListAll on a worker thread, then on the
 * UI thread copies it into List, which the grid shows. Choosing a row copies its fields into the
 * editor-bound properties through GetDataToVariable. Saving checks the row timestamp that was read
 * when the editor opened, then writes through BoPhanModel on a worker thread and updates ListAll
 * and List to match. The merge and filter dialogs are modal; their accept and cancel commands set
 * the bHuyGopMa and bHuyLoc flags, which MergerData and FilterData read once ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Bridetra.BaseViewModel;
using Bridetra.Lib;
using Bridetra.Resource;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using System.Reflection;
using System.IO;
using System.Threading;

namespace Bridetra.ZalneVia.ViewModel
{
    public class BoPhanViewModel : BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// True means the merge dialog ended without acceptance. ChapNhanGopMaCommand sets it to
        /// false. MergerData reads it after ShowDialog returns and then resets it to true, so every
        /// dialog starts out treated as cancelled.
        /// </summary>
        private bool bHuyGopMa = true;
        /// <summary>
        /// Same role as bHuyGopMa, but for the filter dialog. ChapNhanLocCommand clears it, and
        /// FilterData reads it and resets it after the dialog closes.
        /// </summary>
        private bool bHuyLoc = true;
        /// <summary>
        /// Row timestamp of the Gdm_Bo_Phan record, read when the editor opens in edit mode.
        /// CheckSaveData compares a fresh read against it, so a save fails if the row changed in
        /// between. In add mode it is not refreshed.
        /// </summary>
        private String timeStamp = "";

        #region Command
        /// <summary>
        /// In lookup mode a double click hands the selection back to the caller. In normal mode it
        /// opens the editor in EDIT mode with the same guard and field copy as EditCommand.
        /// </summary>
        public void dtgMain_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.Lookup)
            {
                CallSelectedItemEvent();
            }
            else if (this.WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.Normal)
            {
                //Check Update
                if (this.SelectedItem == null || this.List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Copies the selected row into the bound properties before the editor opens, so
                // the editor's controls start with the row's current values.
                GetDataToVariable();
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.EDIT, this.WindowBrowserCur);
                f.Show();
            }
        }
        public ICommand LoadedEditWindowCommand { get; set; }
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand AddCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand EditCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand FilterCommand { get; set; }
        public ICommand SelectCommand { get; set; }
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
        /// Full set of records loaded from BoPhanModel. Filtering never narrows it; saves and
        /// deletes add, replace or remove entries so it stays in step with the database.
        /// </summary>
        public ObservableCollection<BoPhan> ListAll
        {
            get { return _ListAll; }
            set
            {
                _ListAll = value;
                OnPropertyChanged("ListAll");
            }
        }
        /// <summary>
        /// Rows shown in the grid: either a copy of ListAll or a filtered subset built from it.
        /// Replacing the collection rebinds the grid.
        /// </summary>
        public ObservableCollection<BoPhan> List
        {
            get { return _List; }
            set
            {
                _List = value;
                OnPropertyChanged("List");
            }
        }
        /// <summary>
        /// Besides notifying, the setter refreshes the editor fields and the record counter
        /// whenever a non-null row is chosen.
        /// </summary>
        public BoPhan SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                _SelectedItem = value;
                OnPropertyChanged("SelectedItem");

                if (SelectedItem != null)
                {
                    GetDataToVariable();
                    // The position counts within List, not ListAll. For example, with 5 rows and
                    // the chosen one third, Window_Info reads "Bản ghi: 3/5 - name". If no row in
                    // List has that Id, IndexOf gets null and returns -1, so the counter shows
                    // 0/5.
                    int nCountData = List == null ? 0 : List.Count, nCurIndex = List == null ? 0 : List.IndexOf(List.Where(x => x.Id == SelectedItem.Id).FirstOrDefault());
                    this.Window_Info = $"Bản ghi: {nCurIndex + 1}/{nCountData} - {SelectedItem.Ten_Bo_Phan}";
                }
            }
        }
        /// <summary>
        /// Merge target candidates for the record being merged away, filled by MergerData from
        /// MergerListModel.
        /// </summary>
        public ObservableCollection<MergerList> ListGopNew
        {
            get { return _ListGopNew; }
            set
            {
                _ListGopNew = value;
                OnPropertyChanged("ListGopNew");
            }
        }
        /// <summary>
        /// Merge target chosen in the merge dialog. ChapNhanGopMaCommand stays disabled while it is
        /// null, and its Ma is passed to AcceptMerger.
        /// </summary>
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
        /// Filter clauses recorded so far. HuyLocCommand is enabled only while it holds at least
        /// one clause, and cancelling the filter clears it.
        /// </summary>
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
        /// Columns the user can filter on. FilterData rebuilds it each time from the grid's text
        /// columns, with the binding path as code and the header as display name.
        /// </summary>
        public ObservableCollection<FieldFilter> ListFieldFilter
        {
            get { return _ListFieldFilter; }
            set
            {
                _ListFieldFilter = value;
                OnPropertyChanged("ListFieldFilter");
            }
        }
        /// <summary>
        /// Column chosen in the filter dialog. FilterData preselects it from the grid's current
        /// cell, and its Ma names the BoPhan property to search.
        /// </summary>
        public FieldFilter SelectedFieldFilter
        {
            get { return _SelectedFieldFilter; }
            set
            {
                _SelectedFieldFilter = value;
                OnPropertyChanged("SelectedFieldFilter");
            }
        }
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
        /// Editor-bound copy of the record key. After a save, SaveDataByThread uses it to find the
        /// row to reselect.
        /// </summary>
        public String Id
        {
            get { return _Id; }
            set { _Id = value; OnPropertyChanged("Id"); }
        }
        public int IdKey_Company
        {
            get { return _IdKey_Company; }
            set { _IdKey_Company = value; OnPropertyChanged("IdKey_Company"); }
        }
        public String Ten_Bo_Phan
        {
            get { return _Ten_Bo_Phan; }
            set { _Ten_Bo_Phan = value; OnPropertyChanged("Ten_Bo_Phan"); }
        }
        public String Ghi_Chu
        {
            get { return _Ghi_Chu; }
            set { _Ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); }
        }
        public int CreatedBy
        {
            get { return _CreatedBy; }
            set { _CreatedBy = value; OnPropertyChanged("CreatedBy"); }
        }
        public int ModifiedBy
        {
            get { return _ModifiedBy; }
            set { _ModifiedBy = value; OnPropertyChanged("ModifiedBy"); }
        }
        /// <summary>
        /// Set by LoadedWindowCommand. Loading, deleting, merging and filtering all reach the grid,
        /// progress bar and buttons through it.
        /// </summary>
        public BrowserListWindow WindowBrowserCur
        {
            get { return _WindowBrowserCur; }
            set { _WindowBrowserCur = value; }
        }
        /// <summary>
        /// Set by LoadedEditWindowCommand. Its EnumDataAction is what chooses between the add and
        /// edit paths in validation, timestamp checks and saving.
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
        /// <summary>
        /// Value typed in the filter dialog, matched as a case-insensitive substring.
        /// ChapNhanLocCommand is disabled while it is empty.
        /// </summary>
        public String Gia_Tri_Loc
        {
            get { return _Gia_Tri_Loc; }
            set { _Gia_Tri_Loc = value; OnPropertyChanged("Gia_Tri_Loc"); }
        }

        /// <summary>
        /// Name of the record being merged away, captured by MergerData when it starts.
        /// </summary>
        public String Ten_Gop_Old
        {
            get { return _Ten_Gop_Old; }
            set { _Ten_Gop_Old = value; OnPropertyChanged("Ten_Gop_Old"); }
        }
        /// <summary>
        /// Holds the Id, not a display code, of the record being merged away. It appears in the
        /// confirmation prompts and is the source key passed to AcceptMerger.
        /// </summary>
        public String Ma_Gop_Old
        {
            get { return _Ma_Gop_Old; }
            set { _Ma_Gop_Old = value; OnPropertyChanged("Ma_Gop_Old"); }
        }
        public String Title_Edit
        {
            get { return _Title_Edit; }
            set { _Title_Edit = value; OnPropertyChanged("Title_Edit"); }
        }
        public String Title_Browser
        {
            get { return _Title_Browser; }
            set { _Title_Browser = value; OnPropertyChanged("Title_Browser"); }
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
        /// Status text on the browser window: the record counter, or a no-records message after an
        /// empty load.
        /// </summary>
        public string Window_Info
        {
            get
            {
                return _Window_Info;
            }

            set
            {
                _Window_Info = value;
                OnPropertyChanged("Window_Info");
            }
        }
        #endregion
        #region Method  
        /// <summary>
        /// Wires every command. Each command's first lambda decides whether it can run, and the
        /// second runs with the window or object passed in as its parameter.
        /// </summary>
        public BoPhanViewModel()
        {
            // Runs when the browser window loads. It must run first, because every later path
            // depends on WindowBrowserCur being set here.
            LoadedWindowCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                //Get curent window
                this.WindowBrowserCur = p as BrowserListWindow;

                //Check
                Application.Current.Resources["BridetraColorGridSelectedRow"] = (SolidColorBrush)new BrushConverter().ConvertFromString(PublicVariable.PubColorGridSelectedRow);

                // The lookup-only controls, such as select, are shown only when the browser was
                // opened as a lookup.
                if (this.WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.Lookup) { this.VisibleLookUp = Visibility.Visible; } else { this.VisibleLookUp = Visibility.Collapsed; }

                // The account controls appear only for the Tk_QuanLy_NhaNghi list name. The
                // default and verify controls stay hidden for this list.
                this.VisibleAccount = Visibility.Collapsed;
                if (this.WindowBrowserCur.ListNameWindow == PublicVariable.BridetraEnumListName.Tk_QuanLy_NhaNghi)
                {
                    this.VisibleAccount = Visibility.Visible;
                }
                this.VisibleResetDefault = Visibility.Collapsed;
                this.VisibleSetDefault = Visibility.Collapsed;
                this.VisibleVerify = Visibility.Collapsed;

                //Process
                LoadDataBrowserByThread();

                BridetraLibrary.GetResourceLanguage(p,
                    System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                Title_Browser = "Danh mục bộ phận: F2-Thêm, F3-Sửa, F4-Lọc, F5-Làm mới, F6-Gộp mã, F8-Xóa, Esc-Thoát";

                //Insert Log
                EventLogModel.Instance.InsertData("BoPhanViewCommand");
            });

            // Copies the current selection into the fields before opening the editor, so a new
            // record starts with the selected row's name and note. If nothing is selected, a blank
            // BoPhan becomes the selection first. SaveData assigns a fresh Id on add.
            AddCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                BridetraLibrary.CreateLogFile("AddCommand1");

                GetDataToVariable();

                BridetraLibrary.CreateLogFile("AddCommand2");

                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.ADD, this.WindowBrowserCur);          
                f.Show();
            });
  
            // Needs both a selection and a loaded List. Otherwise it warns and the editor does not
            // open.
            EditCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                //Check Update
                if (this.SelectedItem == null || this.List == null)
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Notification_Update"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                GetDataToVariable();
                EditorListWindow f = new EditorListWindow(PublicVariable.BridetraEnumDataAction.EDIT, this.WindowBrowserCur);
                f.Show();
            });

            // Lookup selection. In normal mode CallSelectedItemEvent does nothing.
            SelectCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                CallSelectedItemEvent();
            });

            // CheckDeleteData runs the selection check, the user's confirmation and the usage
            // check on the UI thread. Only then does the actual delete move to a worker thread.
            DeleteCommand = new RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                if (CheckDeleteData())
                {
                    DeleteDataByThread();
                }
            });
            // Opens the modal filter dialog. The whole apply or cancel flow runs inside
            // FilterData.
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
                this.WindowBrowserCur.Close();
            });
            // Reloads everything from the model. List is rebuilt from ListAll, so the grid shows
            // every row again.
            RefreshCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                LoadDataBrowserByThread();
            });
            // Enabled only while a row is selected, because the merge source is the selected row.
            MergerCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedItem == null) return false;
                return true;
            }, (p) =>
            {
                MergerData();
            });

            PrintCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                MessageBox.Show("PrintCommand");
            });

            PreviewCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                MessageBox.Show("PreviewCommand");
            });

            ImportCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                MessageBox.Show("ImportCommand");
            });
            ExportCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                MessageBox.Show("ExportCommand");
            });

            // Runs when the editor window loads. It stores the editor window on this instance and
            // picks the title from the editor's action.
            LoadedEditWindowCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                BridetraLibrary.GetResourceLanguage(p, System.Threading.Thread.CurrentThread.CurrentCulture.Name);

                this.WindowEditorCur = p as EditorListWindow;
                if (this.WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.ADD)
                {
                    Title_Edit = "Thêm bộ phận mới";
                }
                else
                {
                    // The timestamp is read now, when editing starts. CheckSaveData later compares
                    // against it, so changes made by others during the edit are detected. This
                    // assumes a row is selected in edit mode.
                    timeStamp = DataProvider.Instance.GetTimestamp("Gdm_Bo_Phan", "Id", SelectedItem.Id);
                    Title_Edit = "Sửa bộ phận";
                }

                BridetraLibrary.CreateLogFile("LoadedEditWindowCommand1");

                // Builds the editor layout before focus is set on txtTen_Bo_Phan, since that
                // control has to exist first.
                Layout.LoadStructureGridEditor(WindowEditorCur);

                BridetraLibrary.CreateLogFile("LoadedEditWindowCommand2");

                //Focus goto frist control
                BridetraControlsLib.SetFocusControl(WindowEditorCur.grdMainControls, "txtTen_Bo_Phan");
            });

            // The Save button is enabled only while CheckValidateData passes. On execute, the
            // timestamp check runs first on the UI thread, and only then does the save move to a
            // worker thread.
            SaveCommand = new RelayCommand<Window>((p) =>
            {
                return CheckValidateData();
            }, (p) =>
            {
                //Must check update
                if (CheckSaveData())
                {

                    //Must save data
                    SaveDataByThread();
                }
            });

            // Closes the editor without saving. The field values stay in the bound properties
            // until the next GetDataToVariable.
            CancelCommand = new RelayCommand<Object>((p) =>
            {
                return true;
            }, (p) =>
            {
                this.WindowEditorCur.Close();
            });
              
            // The flag is written after Close. MergerData reads it only after ShowDialog has
            // returned, and with true it stops without merging.
            HuyGopMaCommand = new RelayCommand<Window>((p) => { return true; }, (p) => {                   

                (p as GopMaWindow).Close();
                bHuyGopMa = true;
            });

            // Enabled only while a merge target is chosen. The null check inside repeats that
            // guard.
            ChapNhanGopMaCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedGopNew == null) return false;
                return true;
            }, (p) =>
            {
                if (SelectedGopNew == null)
                {
                    MessageBox.Show($"Bạn phải chọn mã muốn gộp đến!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Answering No returns while the dialog is still open and the flag unchanged, so
                // the user can choose another target or cancel.
                if (MessageBox.Show($"Bạn có chắc chắn muốn gộp dữ liệu {Ma_Gop_Old} vào {SelectedGopNew.Ma} không?", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

                (p as GopMaWindow).Close();

                // Tells MergerData, which resumes after ShowDialog, to go ahead with the merge.
                bHuyGopMa = false;
            });
            
            // Enabled only when a filter has been applied. It restores every row from ListAll,
            // clears the recorded clauses and marks the dialog as cancelled, so FilterData adds no
            // new clause.
            HuyLocCommand = new RelayCommand<Window>((p) =>
            {
                if (ListClauseFilter.Count == 0) return false;
                return true;
            }, (p) =>
            {
                p.Close();

                this.List = new ObservableCollection<BoPhan>(this.ListAll);
                this.ListClauseFilter.Clear();

                bHuyLoc = true;
            });
            // Closes the filter dialog and leaves List and the clauses as they were.
            ThoatLocCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                p.Close();
                bHuyLoc = true;
            });

            // Enabled only when both a field and a value are present. The checks inside show a
            // message if the command is invoked anyway.
            ChapNhanLocCommand = new RelayCommand<Window>((p) =>
            {
                if (SelectedFieldFilter == null || string.IsNullOrEmpty(Gia_Tri_Loc)) return false;
                return true;
            }, (p) =>
            {
                if (string.IsNullOrEmpty(Gia_Tri_Loc))
                {
                    MessageBox.Show($"Không có giá trị cần lọc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (SelectedFieldFilter == null)
                {
                    MessageBox.Show($"Không có thông tin trường cần lọc!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                p.Close();

                bHuyLoc = false;
            });
        }
        /// <summary>
        /// Runs on the worker thread and replaces ListAll with a new collection from BoPhanModel.
        /// </summary>
        private void LoadDataBrowser()
        {
            ListAll = new ObservableCollection<BoPhan>(Bridetra.ZalneVia.Model.BoPhanModel.Instance.GetListModel());
        }
        /// <summary>
        /// Shows the progress bar and disables the action buttons, then loads on a background
        /// thread. Afterwards it marshals back to the UI thread to rebuild List, lay out the grid,
        /// select the first row and restore the controls. Because the thread is a background
        /// thread, it does not keep the process alive at exit.
        /// </summary>
        private void LoadDataBrowserByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = System.Windows.Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            new System.Threading.Thread(() =>
            {
                try
                {
                    LoadDataBrowser();
                }
                catch (Exception ex)
                {
                    // A failed load is logged; the list keeps what it held, or starts empty.
                    BridetraLibrary.CreateLogFile(ex.ToString());
                    ListAll = ListAll ?? new ObservableCollection<BoPhan>();
                }

                WindowBrowserCur.Dispatcher.Invoke(new Action(() =>
                {
                    // List gets its own collection copied from ListAll, so later filtering or
                    // removal from List does not change ListAll.
                    List = new ObservableCollection<BoPhan>(ListAll);

                    // With no rows, the status line shows the empty message. Otherwise the record
                    // counter comes from the SelectedItem setter when a row is selected.
                    if (List.Count == 0) Window_Info = "Chưa có bản ghi nào!";

                    Layout.LoadStructureDataGridBrowser(WindowBrowserCur, "");
                    BridetraLibrary.SelectFirstRowDataGrid(this.WindowBrowserCur.dtgMain, 0);
                    WindowBrowserCur.grdProBar.Visibility = System.Windows.Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;

                }));
            })
            { IsBackground = true }.Start();
        }
        /// <summary>
        /// Does anything only in lookup mode. It raises the base lookup event with the full list
        /// and the selection, then closes the browser. If that throws, the error is shown and the
        /// window stays open.
        /// </summary>
        private void CallSelectedItemEvent()
        {
            if (this.WindowBrowserCur.BrowserListType == PublicVariable.BridetraEnumBrowserListType.Lookup)
            {
                try
                {
                    base.RaiseSelectedItemLookupEvent(this.ListAll, this.SelectedItem);
                    this.WindowBrowserCur.Close();
                }
                catch (Exception err)
                {
                    MessageBox.Show($"Đang không thể chọn được giá trị danh mục\n{err.ToString()}", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        /// <summary>
        /// When nothing is selected, a blank BoPhan is assigned through the SelectedItem setter.
        /// That setter calls this method again, which now copies the blank values, and then the
        /// outer call copies the same values again. IdKey_Company is not copied.
        /// </summary>
        private void GetDataToVariable()
        {
            if (this.SelectedItem == null)
            {
                this.SelectedItem = new BoPhan();
            }

            this.Id = this.SelectedItem.Id;
            this.Ten_Bo_Phan = this.SelectedItem.Ten_Bo_Phan;
            this.Ghi_Chu = this.SelectedItem.Ghi_Chu;
            this.CreatedBy = this.SelectedItem.CreatedBy;
            this.ModifiedBy = this.SelectedItem.ModifiedBy;
        }

        /// <summary>
        /// Runs on the worker thread started by SaveDataByThread. It returns the saved record, or
        /// null when the database call fails or the action is neither ADD nor EDIT.
        /// </summary>
        private BoPhan SaveData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.ADD)
            {
                // The new GUID is stored in Id as well, so SaveDataByThread can locate and select
                // the new row once it is in List.
                this.Id = Guid.NewGuid().ToString();
                BoPhan itemNew = new BoPhan()
                {
                    Id = this.Id,
                    Ten_Bo_Phan = this.Ten_Bo_Phan,
                    Ghi_Chu = this.Ghi_Chu,                  
                    CreatedBy = PublicVariable.PubIdUserCurrent,
                    ModifiedBy = -1,
                    IdKey_Company = PublicVariable.PubIdCompanyCurrent
                };

                if (BoPhanModel.Instance.InsertData(itemNew))
                {
                    ListAll.Add(itemNew);

                    return itemNew;
                }
                else
                {
                    MessageBox.Show(BridetraLibrary.GetStringFromCurrentResource("MSG_Erro_AddNew"), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.EDIT)
            {
                // Edit looks up the record in List by the selected Id and changes that object in
                // place before calling UpdateData.
                BoPhan itemCurrent = this.List.Where(x => x.Id == this.SelectedItem.Id).SingleOrDefault();
                itemCurrent.Ten_Bo_Phan = this.Ten_Bo_Phan;
                itemCurrent.Ghi_Chu = this.Ghi_Chu;
                itemCurrent.ModifiedBy = PublicVariable.PubIdUserCurrent;

                if (BoPhanModel.Instance.UpdateData(itemCurrent))
                {
                    SelectedItem.Ten_Bo_Phan = this.Ten_Bo_Phan;
                    // On success the entry is removed from ListAll by Id and the updated object is
                    // added back, which moves it to the end of ListAll.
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
        /// The name is required in both modes, and edit also needs a selection. The Query branch
        /// always ends in true, so an edit with a name and a selection passes. Any other action
        /// passes too.
        /// </summary>
        private bool CheckValidateData()
        {
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.ADD)
            {
                if (string.IsNullOrEmpty(Ten_Bo_Phan))
                {
                    return false;
                }
            }
            else if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.EDIT)
            {
                if (string.IsNullOrEmpty(Ten_Bo_Phan) || this.SelectedItem == null)
                {
                    return false;
                }

                var Query = from s in this.List
                            where s.Id == this.SelectedItem.Id
                            select s;

                if (Query != null)
                {
                    int nCount = Query.Count();

                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Only edit mode is checked. If the stored timestamp differs from a fresh read of the same
        /// row, the save is refused with a warning. Add mode always passes.
        /// </summary>
        private bool CheckSaveData()
        {
            //Check Update
            if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.EDIT && !DataProvider.Instance.GetTimestamp("Gdm_Bo_Phan", "Id", SelectedItem.Id).Equals(this.timeStamp))
            {
                MessageBox.Show("Bản ghi này đã có sự thay đổi bạn không thể lưu, hãy thoát ra và thử lại", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Disables the whole editor and saves on a worker thread. Any exception is logged and
        /// leaves itemSave null, which takes the same error-message path as a failed database call.
        /// </summary>
        private void SaveDataByThread()
        {
            WindowEditorCur.grdProBar.Visibility = System.Windows.Visibility.Visible;
            WindowEditorCur.grdActionButton.IsEnabled = false;
            WindowEditorCur.grdMainControls.IsEnabled = false;
            BoPhan itemSave = null;

            new System.Threading.Thread(() =>
            {
                try
                {
                    itemSave = SaveData();
                }
                catch (Exception err)
                {
                    Bridetra.Lib.BridetraLibrary.CreateLogFile(err.ToString());
                }

                WindowEditorCur.Dispatcher.Invoke(new Action(() =>
                {
                    if (itemSave != null)
                    {
                        // Only add needs List updated here, because the edit path already changed
                        // the shared object in place.
                        if (WindowEditorCur.EnumDataAction == PublicVariable.BridetraEnumDataAction.ADD)
                        {
                            List.Add(itemSave);
                        }
                    }
                    else
                    {
                        MessageBox.Show($"Không thể lưu được dữ liệu!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    this.WindowEditorCur.Close();
                   
                    // Reselects the saved row by Id. With an empty Id the first row is used. If no
                    // row in List has that Id, for example because a filter hides it, IndexOf
                    // returns -1.
                    int nIndex = string.IsNullOrEmpty(Id)? 0 : List.IndexOf(List.Where(x => x.Id == this.Id).FirstOrDefault());
                    Bridetra.Lib.BridetraLibrary.SelectFirstRowDataGrid(this.WindowBrowserCur.dtgMain, nIndex);

                    WindowEditorCur.grdProBar.Visibility = System.Windows.Visibility.Collapsed;
                    WindowEditorCur.grdActionButton.IsEnabled = true;
                    WindowEditorCur.grdMainControls.IsEnabled = true;

                }));
            })
            { IsBackground = true }.Start();
        }
        /// <summary>
        /// Checks run in this order: a selection must exist, the user must confirm, and the record
        /// must not be in use. A usage count above 0 blocks the delete and suggests editing or
        /// merging instead.
        /// </summary>
        private bool CheckDeleteData()
        {
            if (this.SelectedItem == null)
            {
                MessageBox.Show("Hãy chọn bản ghi cần xóa!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (MessageBox.Show("Bạn có chắc chắn muốn xóa bản ghi này không?",
               BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return false;
            }

            //Check Value exits
            if(Bridetra.ZalneVia.Model.DataProvider.Instance.CheckExistsData_ByCode("Id", SelectedItem.Id, PublicVariable.PubIdCompanyCurrent) > 0)
            {
                MessageBox.Show("Danh mục này đã có dữ liệu phát sinh nên không thể xóa, hãy thực hiện sửa hoặc gộp mã!",
                   BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Deletes the selected record by Id on a worker thread, then updates both lists on the UI
        /// thread. MergerData also calls it directly, without CheckDeleteData, after the user
        /// agrees to remove the merged code.
        /// </summary>
        private void DeleteDataByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = System.Windows.Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;

            bool bResultDelete = false;

            new System.Threading.Thread(() =>
            {
                bResultDelete = BoPhanModel.Instance.DeleteData(SelectedItem.Id);

                WindowBrowserCur.Dispatcher.Invoke(new Action(() =>
                {
                    // The index is captured before removal so the cursor can stay at the same
                    // position afterwards.
                    int nIndex = List.IndexOf(SelectedItem);

                    if (bResultDelete)
                    {
                        var temp = ListAll.Where(x => x.Id == SelectedItem.Id).FirstOrDefault();
                        if (temp != null)
                        {
                            ListAll.Remove(temp);
                        }
                        List.Remove(SelectedItem);

                        //Auto change index
                        if (nIndex > List.Count - 1)
                        {
                            nIndex = List.Count - 1;
                        }
                        BridetraLibrary.SelectFirstRowDataGrid(this.WindowBrowserCur.dtgMain, nIndex);
                    }
                    else
                    {
                        MessageBox.Show("Không thể xóa được bản ghi hiện thời!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    WindowBrowserCur.grdProBar.Visibility = System.Windows.Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                }));
            })
            { IsBackground = true }.Start();
        }
        /// <summary>
        /// Takes the selected record as the merge source and loads candidate targets, preselecting
        /// the first. It then shows the merge dialog modally. After the dialog, the flag decides
        /// whether AcceptMerger runs and whether the old record is offered for deletion.
        /// </summary>
        private void MergerData()
        {
            if (this.SelectedItem == null)
            {
                MessageBox.Show($"Bạn phải chọn mã cần gộp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            this.Ma_Gop_Old = this.SelectedItem.Id;
            this.Ten_Gop_Old = this.SelectedItem.Ten_Bo_Phan;
          
            this.ListGopNew = new ObservableCollection<MergerList>(Bridetra.ZalneVia.Model.MergerListModel.Instance.GetListModel(PublicVariable.BridetraEnumListName.Gdm_Bo_Phan, this.Ma_Gop_Old));
            this.SelectedGopNew = this.ListGopNew.FirstOrDefault();

            // An empty candidate list stops the merge before any dialog opens.
            if (this.ListGopNew.Count == 0 || this.SelectedGopNew == null)
            {
                MessageBox.Show($"Không lấy được hoặc không tồn tại danh sách mã gộp, hãy thử lại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            GopMaWindow f = new GopMaWindow();

            // The dialog uses the browser window's view model, so its accept and cancel commands
            // set the flag this method reads after ShowDialog.
            f.Viewmodel = this.WindowBrowserCur.Viewmodel as BoPhanViewModel;
            f.DataContext = this.WindowBrowserCur.Viewmodel as BoPhanViewModel;

            //List Name
            f.cbMergerListNew.TableName = PublicVariable.BridetraEnumListName.Gdm_Bo_Phan_GopMa_New;
            f.cbMergerListNew.IsAllowEmpty = false;
            f.cbMergerListNew.IsLookUp = false;
            f.cbMergerListNew.ShowDataDefault(this.SelectedGopNew);

            //Focus goto frist control
            BridetraControlsLib.SetFocusControl(f.grdMainControls, "cbMergerListNew");

            f.ShowDialog();


            // A cancelled or closed dialog stops here. Otherwise the flag is reset, so the next
            // merge again starts out treated as cancelled.
            if (bHuyGopMa) return;
             
            bHuyGopMa = true;

            //Update mã mới
            Bridetra.ZalneVia.Model.MergerListModel.Instance.AcceptMerger(PublicVariable.BridetraEnumListName.Gdm_Bo_Phan, Ma_Gop_Old, SelectedGopNew.Ma);
            //Hỏi có xóa bỏ mã cần gộp không?
            if(MessageBox.Show($"Bạn có muốn xóa mã cần gộp không? ({Ma_Gop_Old})", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DeleteDataByThread();
            }            
        }

        /// <summary>
        /// Looks up the named property of each BoPhan by reflection. A null value is treated as "",
        /// and matching is a case-insensitive substring test. For example, Value "al" matches
        /// "Sales". TargetProperty must name a public property of BoPhan. The search always runs
        /// over ListAll, never over the current List.
        /// </summary>
        private List<BoPhan> ExecuteDynamicQueryFilter(string TargetProperty, string Value)
        {
            return ListAll.Where(x => (x.GetType().GetProperty(TargetProperty).GetValue(x, null)?.ToString() ?? "").ToLower().Contains(Value.ToLower())).ToList();
        }
        /// <summary>
        /// Builds the field list from the grid's text columns and preselects the field of the
        /// current cell. It then shows the filter dialog modally and, if the dialog was accepted,
        /// records the clause and replaces List with the matching rows.
        /// </summary>
        private void FilterData()
        {
            if (this.ListClauseFilter == null)
            {
                this.ListClauseFilter = new ObservableCollection<FieldFilter>();
            }

            this.ListFieldFilter = new ObservableCollection<FieldFilter>();

            //Collect the structure data grid
            Binding b = new Binding();
            foreach (DataGridColumn col in this.WindowBrowserCur.dtgMain.Columns)
            {
                b = new Binding();
                if (col is DataGridTextColumn)
                {
                    b = (col as DataGridTextColumn).Binding as Binding;
                    // Only DataGridTextColumn columns are offered. Their binding path becomes the
                    // property name that ExecuteDynamicQueryFilter searches.
                    ListFieldFilter.Add(new FieldFilter(b.Path.Path.ToString(), col.Header.ToString(), "", null));
                }
            }

            //Set focus current
            DataGridCellInfo cellCurrent = this.WindowBrowserCur.dtgMain.CurrentCell;
            DataGridColumn columnCur = cellCurrent.Column;
            if (columnCur is DataGridTextColumn)
            {
                // Matching is by header text. If the current cell's header is not in the list, the
                // preselected field is null.
                this.SelectedFieldFilter = this.ListFieldFilter.Where(x => x.Ten.Equals(columnCur.Header.ToString())).FirstOrDefault();
            }
            else
            {
                this.SelectedFieldFilter = this.ListFieldFilter.FirstOrDefault();
            }

            //Find control frist from main grid on Find form
            LocDuLieuWindow f = new LocDuLieuWindow();

            f.Viewmodel = this.WindowBrowserCur.Viewmodel as BoPhanViewModel;
            f.DataContext = this.WindowBrowserCur.Viewmodel as BoPhanViewModel;

            //List Name
            f.cbFieldFilter.TableName = PublicVariable.BridetraEnumListName.Bridetra_Cau_Lenh_Tim_Kiem;
            f.cbFieldFilter.IsAllowEmpty = false;
            f.cbFieldFilter.IsLookUp = false;
            f.cbFieldFilter.ShowDataDefault(this.SelectedFieldFilter);

            //Focus goto frist control
            BridetraControlsLib.SetFocusControl(f.grdMainControls, "txtGia_Tri_Loc");
            f.ShowDialog();

            // A cancel or exit leaves List unchanged. Otherwise the flag is reset before the
            // filter is applied.
            if (bHuyLoc) return;
             
            bHuyLoc = true;

            this.ListClauseFilter.Add(new FieldFilter(this.SelectedFieldFilter.Ma, "", Gia_Tri_Loc, null));
            // List is rebuilt from ListAll using only this field and value, so each accepted
            // filter replaces the previous result instead of narrowing it.
            this.List = new ObservableCollection<BoPhan>(ExecuteDynamicQueryFilter(this.SelectedFieldFilter.Ma, Gia_Tri_Loc));
        }
        #endregion
        #region Variable

        private ObservableCollection<BoPhan> _ListAll;
        private ObservableCollection<BoPhan> _List;
        private BoPhan _SelectedItem;
        private ObservableCollection<MergerList> _ListGopNew;
        private MergerList _SelectedGopNew;
        private ObservableCollection<FieldFilter> _ListClauseFilter;
        private ObservableCollection<FieldFilter> _ListFieldFilter;
        private FieldFilter _SelectedFieldFilter;
        private string _Window_Info;
        private Visibility _VisibleVerify;
        private Visibility _VisibleSetDefault;
        private Visibility _VisibleResetDefault;
        private Visibility _VisibleAccount;
        public Visibility _VisibleLookUp;
        private String _Id;
        private int _IdKey_Company;
        private String _Ten_Bo_Phan;
        private String _Ghi_Chu;
        private int _CreatedBy;
        private int _ModifiedBy;
        private BrowserListWindow _WindowBrowserCur;
        private EditorListWindow _WindowEditorCur;
        private String _Title_Browser;
        private String _Title_Edit;
        private String _Ma_Gop_Old;
        private String _Ten_Gop_Old;
        /// <summary>
        /// Starts as "" and is never cleared between dialogs, so the filter dialog opens showing
        /// the last value used.
        /// </summary>
        private String _Gia_Tri_Loc = "";

        #endregion
    }
}
