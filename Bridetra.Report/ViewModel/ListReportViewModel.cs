/*
 * Lists the reports of one report group, lets the user edit the signer titles, signer names and
 * favorite flag stored for the selected report, and opens a report in its own window. The Loaded
 * command takes the window, reads its group number into Stt_Nhom, and then starts two background
 * threads that run side by side: one fills the group list and the selected group, the other fills
 * the report list. Choosing a report loads its saved ReportByCom row, or a blank one, into the
 * bound fields. Text edits are saved when a box loses focus. Favorite toggles are saved as soon as
 * they happen. All saving goes through SaveInfoReport and isChangeData.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using ReportGroup = Bridetra.ZalneVia.DTO.ReportGroup;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Bridetra.Report.ViewModel
{
    public class ListReportViewModel : BaseViewModel.BaseViewModel
    {
        private string sClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;

        private ObservableCollection<Bridetra.DrareTia.DTO.Report> _ListReport;
        public ObservableCollection<Bridetra.DrareTia.DTO.Report> ListReport { get => _ListReport; set { _ListReport = value; OnPropertyChanged("ListReport"); } }

        private ObservableCollection<ReportGroup> _ListReportGroup;
        public ObservableCollection<ReportGroup> ListReportGroup { get => _ListReportGroup; set { _ListReportGroup = value; OnPropertyChanged("ListReportGroup"); } }

        /// <summary>
        /// Holds the chosen group. Its setter reloads the report list only when it replaces an
        /// earlier group with one of a different IdKey.
        /// </summary>
        private ReportGroup _SelectedReportGroup;
        public ReportGroup SelectedReportGroup
        {
            get => _SelectedReportGroup;
            set
            {
                // Stays at -1 on the first assignment, when no group was held yet. The reload test
                // below then fails, so the group set by the Loaded thread never triggers a second
                // list load.
                var index = -1;

                if (SelectedReportGroup != null)
                {
                    index = IdKey_ReportGroup;
                }

                _SelectedReportGroup = value;
                OnPropertyChanged("SelectedReportGroup");

                // The new value is read for its IdKey, Stt_Nhom and Ten_Nhom, so it must be
                // non-null. For example, if the old key is 3 and the new one is 5, Stt_Nhom takes
                // the new group's number and the list reloads. If the new key is also 3, nothing
                // reloads.
                IdKey_ReportGroup = SelectedReportGroup.IdKey;
                if (IdKey_ReportGroup != index && index >= 0)
                {
                    Stt_Nhom = SelectedReportGroup.Stt_Nhom;
                    LoadListReportByThread();
                }
                Ten_Nhom = SelectedReportGroup.Ten_Nhom;
            }
        }

        /// <summary>
        /// Holds the saved signer and favorite row of the selected report. SaveInfoReport writes
        /// the edited field values back into it before storing it.
        /// </summary>
        private ReportByCom _ItemReportByCom;
        public ReportByCom ItemReportByCom
        {
            get => _ItemReportByCom;
            set
            {
                _ItemReportByCom = value;
                OnPropertyChanged("ItemReportByCom");

                // Copies the row into the bound properties. IsFavorite is copied last, so if its
                // changed value triggers an immediate save, all six text fields already hold this
                // row's values.
                Chuc_Danh1 = _ItemReportByCom.Chuc_Danh1;
                Ten_Nguoi_Ky1 = _ItemReportByCom.Ten_Nguoi_Ky1;
                Chuc_Danh2 = _ItemReportByCom.Chuc_Danh2;
                Ten_Nguoi_Ky2 = _ItemReportByCom.Ten_Nguoi_Ky2;
                Chuc_Danh3 = _ItemReportByCom.Chuc_Danh3;
                Ten_Nguoi_Ky3 = _ItemReportByCom.Ten_Nguoi_Ky3;
                IsFavorite = _ItemReportByCom.IsFavorite;
            }
        }

        private Bridetra.DrareTia.DTO.Report selectedReport;
        public Bridetra.DrareTia.DTO.Report SelectedReport
        {
            get => selectedReport;
            set
            {
                selectedReport = value;
                OnPropertyChanged("SelectedReport");

                // A null selection, such as an empty list, leaves the previous row and
                // IsEnabledInfo as they were.
                if (selectedReport != null)
                {
                    var reByM = ReportByComModel.Instance;
                    if (reByM.CheckExits_ByIdKeyReport(selectedReport.IdKey))
                    {
                        ItemReportByCom = reByM.GetItemModel_ByIdKeyReport(selectedReport.IdKey);
                    }
                    else
                    {
                        // No row is stored yet for this report. A blank one is built with IdKey
                        // -1, tied to the current user and company, and InsertUpdateData receives
                        // it on the first save.
                        ItemReportByCom = new ReportByCom()
                        {
                            IdKey = -1,
                            IdKey_Report = selectedReport.IdKey,
                            Chuc_Danh1 = "",
                            Ten_Nguoi_Ky1 = "",
                            Chuc_Danh2 = "",
                            Ten_Nguoi_Ky2 = "",
                            Chuc_Danh3 = "",
                            Ten_Nguoi_Ky3 = "",
                            IsFavorite = false,
                            CreatedBy = PublicVariable.PubIdUserCurrent,
                            IdKey_Company = PublicVariable.PubIdCompanyCurrent,
                            ModifiedBy = -1
                        };
                    }
                    IsEnabledInfo = true;
                }
            }
        }

        private int _IdKey_ReportGroup;
        public int IdKey_ReportGroup { get => _IdKey_ReportGroup; set { _IdKey_ReportGroup = value; OnPropertyChanged("IdKey_ReportGroup"); } }

        private string _Chuc_Danh1;
        /// <summary>
        /// Each of these six setters marks isChangeData only when the value really differs. The
        /// very first assignment on this instance is exempt, because its isFirst flag is still
        /// true.
        /// </summary>
        public string Chuc_Danh1 { get => _Chuc_Danh1; set { string tmpVal = Chuc_Danh1; _Chuc_Danh1 = value; OnPropertyChanged("Chuc_Danh1"); if (!isFirst_Chuc_Danh1 && !_Chuc_Danh1.Equals(tmpVal)) { isChangeData = true; } isFirst_Chuc_Danh1 = false; } }
        private string _Ten_Nguoi_Ky1;
        public string Ten_Nguoi_Ky1 { get => _Ten_Nguoi_Ky1; set { string tmpVal = Ten_Nguoi_Ky1; _Ten_Nguoi_Ky1 = value; OnPropertyChanged("Ten_Nguoi_Ky1"); if (!isFirst_Ten_Nguoi_Ky1 && !_Ten_Nguoi_Ky1.Equals(tmpVal)) { isChangeData = true; } isFirst_Ten_Nguoi_Ky1 = false; } }
        private string _Chuc_Danh2;
        public string Chuc_Danh2 { get => _Chuc_Danh2; set { string tmpVal = Chuc_Danh2; _Chuc_Danh2 = value; OnPropertyChanged("Chuc_Danh2"); if (!isFirst_Chuc_Danh2 && !_Chuc_Danh2.Equals(tmpVal)) { isChangeData = true; } isFirst_Chuc_Danh2 = false; } }
        private string _Ten_Nguoi_Ky2;
        public string Ten_Nguoi_Ky2 { get => _Ten_Nguoi_Ky2; set { string tmpVal = Ten_Nguoi_Ky2; _Ten_Nguoi_Ky2 = value; OnPropertyChanged("Ten_Nguoi_Ky2"); if (!isFirst_Ten_Nguoi_Ky2 && !_Ten_Nguoi_Ky2.Equals(tmpVal)) { isChangeData = true; } isFirst_Ten_Nguoi_Ky2 = false; } }
        private string _Chuc_Danh3;
        public string Chuc_Danh3 { get => _Chuc_Danh3; set { string tmpVal = Chuc_Danh3; _Chuc_Danh3 = value; OnPropertyChanged("Chuc_Danh3"); if (!isFirst_Chuc_Danh3 && !_Chuc_Danh3.Equals(tmpVal)) { isChangeData = true; } isFirst_Chuc_Danh3 = false; } }
        private string _Ten_Nguoi_Ky3;
        public string Ten_Nguoi_Ky3 { get => _Ten_Nguoi_Ky3; set { string tmpVal = Ten_Nguoi_Ky3; _Ten_Nguoi_Ky3 = value; OnPropertyChanged("Ten_Nguoi_Ky3"); if (!isFirst_Ten_Nguoi_Ky3 && !_Ten_Nguoi_Ky3.Equals(tmpVal)) { isChangeData = true; } isFirst_Ten_Nguoi_Ky3 = false; } }

        /// <summary>
        /// Start true, and each one is cleared by the first assignment to its property. That first
        /// load of values into an empty form is therefore not counted as an edit.
        /// </summary>
        private bool isFirst_Chuc_Danh1 = true;
        private bool isFirst_Chuc_Danh2 = true;
        private bool isFirst_Chuc_Danh3 = true;
        private bool isFirst_Ten_Nguoi_Ky1 = true;
        private bool isFirst_Ten_Nguoi_Ky2 = true;
        private bool isFirst_Ten_Nguoi_Ky3 = true;

        private bool _IsFavorite;
        /// <summary>
        /// After its first assignment, a toggle counts as a change and is saved at once.
        /// </summary>
        public bool IsFavorite { get => _IsFavorite; set { bool tmp = IsFavorite; _IsFavorite = value; OnPropertyChanged("IsFavorite"); if (!isFirst_IsFavorite && _IsFavorite != tmp) { isChangeData = true; SaveInfoReport(); } isFirst_IsFavorite = false; } }

        private bool isFirst_IsFavorite = true;

        public ICommand LoadedWindowCommand { get; set; }
        public ICommand LoadReportCommand { get; set; }
        public ICommand ThoatCommand { get; set; }

        private string _Title_Browser;
        public string Title_Browser { get => _Title_Browser; set { _Title_Browser = value; OnPropertyChanged("Title_Browser"); } }

        public void lstReport_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CallReport();
        }

        /// <summary>
        /// Saves whatever was typed while the box had focus. SaveInfoReport does nothing unless
        /// isChangeData was set after the matching GotFocus.
        /// </summary>
        public void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SaveInfoReport();
        }

        public void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the flag when editing starts. Values copied in earlier by a report switch
            // then do not count as the user's edit.
            isChangeData = false;
        }

        /// <summary>
        /// In group 0, clearing the favorite box removes the report from the list and moves the
        /// selection one row up. For example, if index 3 is removed, index 2 is selected. If index
        /// 0 is removed, index 0 stays selected and now holds the next report.
        /// </summary>
        public void chkIsFavorite_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Stt_Nhom == 0)
            {
                var tmpIndex = WindowCur.lstReport.Items.IndexOf(WindowCur.lstReport.SelectedItem);

                ListReport.Remove(SelectedReport);

                var newIndex = tmpIndex - 1;
                if (newIndex < 0)
                {
                    newIndex = 0;
                }
                WindowCur.lstReport.SelectedIndex = newIndex;
            }
        }

        private bool _IsEnabledInfo;
        public bool IsEnabledInfo { get => _IsEnabledInfo; set { _IsEnabledInfo = value; OnPropertyChanged("IsEnabledInfo"); } }

        private string _Ten_Nhom;
        public string Ten_Nhom { get => _Ten_Nhom; set { _Ten_Nhom = value; OnPropertyChanged("Ten_Nhom"); } }

        private ListReportWindow _WindowCur;
        public ListReportWindow WindowCur
        {
            get => _WindowCur;
            set
            {
                _WindowCur = value;
                OnPropertyChanged("WindowCur");
            }
        }

        private int _Stt_Nhom;
        public int Stt_Nhom { get => _Stt_Nhom; set { _Stt_Nhom = value; OnPropertyChanged("Stt_Nhom"); } }

        /// <summary>
        /// Set by the field setters and cleared on text box focus. SaveInfoReport stores nothing
        /// while it is false.
        /// </summary>
        private bool isChangeData = false;

        private void SaveInfoReport()
        {
            try
            {
                // Requires a pending change, a selected report and a non-empty list. Otherwise the
                // call returns silently.
                if (isChangeData && SelectedReport != null && ListReport.Count > 0)
                {
                    ItemReportByCom.Chuc_Danh1 = Chuc_Danh1;
                    ItemReportByCom.Chuc_Danh2 = Chuc_Danh2;
                    ItemReportByCom.Chuc_Danh3 = Chuc_Danh3;
                    ItemReportByCom.Ten_Nguoi_Ky1 = Ten_Nguoi_Ky1;
                    ItemReportByCom.Ten_Nguoi_Ky2 = Ten_Nguoi_Ky2;
                    ItemReportByCom.Ten_Nguoi_Ky3 = Ten_Nguoi_Ky3;
                    ItemReportByCom.IsFavorite = IsFavorite;

                    // A false result and a thrown exception both show the same error box. Only the
                    // exception is also written to the log file.
                    if (!ReportByComModel.Instance.InsertUpdateData(ItemReportByCom))
                        System.Windows.MessageBox.Show("Không thể lưu được dữ liệu!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
                System.Windows.MessageBox.Show("Không thể lưu được dữ liệu!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ShowDataComboBox()
        {
        }

        private void CallReport()
        {
            if (SelectedReport == null)
            {
                System.Windows.MessageBox.Show("Không có báo cáo nào được chọn!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Entries whose Str_Key equals the separator name are not opened. Every other report
            // opens in a new ReportWindow that is not modal.
            if (!SelectedReport.Str_Key.Equals(PublicVariable.PubSeparatorReportName))
            {
                var rep = new ReportWindow(SelectedReport);
                rep.Show();
            }
        }

        private void LoadListReport()
        {
            // Numbers outside 0 to 9 fall back to group 0. For example, 12 becomes 0.
            if (Stt_Nhom < 0 || Stt_Nhom > 9)
            {
                Stt_Nhom = 0;
            }

            ListReport = new ObservableCollection<Bridetra.DrareTia.DTO.Report>(ReportModel.Instance.GetListModel_ByIdGroup(Stt_Nhom));
            // Selecting the first report, or null for an empty list, runs the SelectedReport
            // setter. On this worker thread, that setter fetches the report's saved row.
            SelectedReport = ListReport.FirstOrDefault();
        }

        /// <summary>
        /// Shows the progress grid and locks the info fields while a worker thread reloads the
        /// list. It then returns to the UI thread to sync the ListBox selection and unlock.
        /// </summary>
        private void LoadListReportByThread()
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;
            IsEnabledInfo = false;

            new Thread(() =>
            {
                LoadListReport();

                WindowCur.Dispatcher.Invoke(() =>
                {
                    if (WindowCur.lstReport.Items.Count > 0)
                    {
                        // The list control is set explicitly from the worker's selection so that
                        // the highlighted row matches SelectedReport.
                        WindowCur.lstReport.SelectedItem = SelectedReport;
                    }
                    WindowCur.grdProBar.Visibility = Visibility.Collapsed;

                    // The info fields are unlocked again only when a report is actually selected.
                    if (ListReport.Count > 0 && SelectedReport != null)
                    {
                        IsEnabledInfo = true;
                    }
                });
            })
            { IsBackground = true }.Start();
        }

        public ListReportViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                // The window is cast to ListReportWindow and its IdGroupReport sets the starting
                // Stt_Nhom, so this command must run before any list load.
                WindowCur = p as ListReportWindow;
                Stt_Nhom = WindowCur.IdGroupReport;

                // Group data loads on its own thread. This is the first assignment to
                // SelectedReportGroup, so it does not reload the list.
                new Thread(() =>
                {
                    ListReportGroup = new ObservableCollection<ReportGroup>(ReportGroupModel.Instance.GetListModel());

                    SelectedReportGroup = ReportGroupModel.Instance.GetListModel_ByStt_Nhom(Stt_Nhom);
                    Ten_Nhom = SelectedReportGroup.Ten_Nhom;
                    IdKey_ReportGroup = SelectedReportGroup.IdKey;

                    // Title_Browser is set back on the UI thread after the group name is known.
                    WindowCur.Dispatcher.Invoke(() =>
                    {
                        Title_Browser = Ten_Nhom;

                        ShowDataComboBox();
                    });
                })
                { IsBackground = true }.Start();

                // Starts the report list load right away, in parallel with the group thread, using
                // the Stt_Nhom read above.
                LoadListReportByThread();
            });

            LoadReportCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                CallReport();
            });

            ThoatCommand = new RelayCommand<Window>((p) => { return true; }, (p) => { p.Close(); });
        }
    }
}
