/*
 * Backs the system parameter window. It loads the user's parameter entries, shows one navigation
 * button for each parameter group and, for the selected group, a grid of editor controls built
 * from that group's child entries. A BackgroundWorker loads the data and reports each group so the
 * UI thread can add its button, then clicks the first one. Each group switch copies the editors'
 * values back into List before the new group's editors replace them. Save and reset write List
 * through VariableListModel on a background thread, then copy each value onto the same-named
 * property of PublicVariable.Instance.
 */
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using Bridetra.Resource;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Bridetra.Controls;
using Bridetra.ZalneVia.UserControlZalneVia;
using Bridetra.BaseViewModel;
using Bridetra.Lib;
using MaterialDesignThemes.Wpf;

namespace Bridetra.ZalneVia.ViewModel
{
    public class SystemSettingViewModel : BaseViewModel.BaseViewModel
    {
        public ICommand CloseCommand { get; set; }
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand SaveCloseCommand { get; set; }
        public ICommand ResetDataCommand { get; set; }

        /// <summary>
        /// True until the first group button of a load is reported, and again after ResetData.
        /// While it is true, BtnMain_Click rebuilds the group even when the clicked button is
        /// already the current one, and CreatePanel clicks its first button.
        /// </summary>
        private bool isFirstRun = true;
        /// <summary>
        /// First button created in the latest load, which Worker_RunWorkerCompleted clicks. The
        /// initial instance has no Click handler, so if the first load has no groups, raising its
        /// click does nothing.
        /// </summary>
        private Button btnMainFirst = new Button();

        /// <summary>
        /// Choices for the four number-format entries (amount, currency, foreign currency, exchange
        /// rate), loaded from the PHANLOAI_FORMATNUMBER group.
        /// </summary>
        private ObservableCollection<PhanLoai> _ListFormatNumber;
        public ObservableCollection<PhanLoai> ListFormatNumber { get => _ListFormatNumber; set { _ListFormatNumber = value; OnPropertyChanged("ListFormatNumber"); } }

        /// <summary>
        /// Each Selected* property holds the option whose Id equals the stored value of the
        /// matching entry; ShowDataComboBox sets them after each group switch.
        /// </summary>
        private PhanLoai _SelectedFormatAmount;
        public PhanLoai SelectedFormatAmount { get => _SelectedFormatAmount; set { _SelectedFormatAmount = value; OnPropertyChanged("SelectedFormatAmount"); } }

        private PhanLoai _SelectedFormatCurrency;
        public PhanLoai SelectedFormatCurrency { get => _SelectedFormatCurrency; set { _SelectedFormatCurrency = value; OnPropertyChanged("SelectedFormatCurrency"); } }

        private PhanLoai _SelectedFormatForeignCurrency;
        public PhanLoai SelectedFormatForeignCurrency { get => _SelectedFormatForeignCurrency; set { _SelectedFormatForeignCurrency = value; OnPropertyChanged("SelectedFormatForeignCurrency"); } }

        private PhanLoai _SelectedExchangeRate;
        public PhanLoai SelectedExchangeRate { get => _SelectedExchangeRate; set { _SelectedExchangeRate = value; OnPropertyChanged("SelectedExchangeRate"); } }

        /// <summary>
        /// Choices for PubStrNumberFormatVnd and PubStrNumberFormatOther, loaded from the
        /// PHANLOAI_NUMBERTOSTRING group.
        /// </summary>
        private ObservableCollection<PhanLoai> _ListNumToStr;
        public ObservableCollection<PhanLoai> ListNumToStr { get => _ListNumToStr; set { _ListNumToStr = value; OnPropertyChanged("ListNumToStr"); } }

        private PhanLoai _SelectedNumToStrVnd;
        public PhanLoai SelectedNumToStrVnd { get => _SelectedNumToStrVnd; set { _SelectedNumToStrVnd = value; OnPropertyChanged("SelectedNumToStrVnd"); } }

        private PhanLoai _SelectedNumToStrOther;
        public PhanLoai SelectedNumToStrOther { get => _SelectedNumToStrOther; set { _SelectedNumToStrOther = value; OnPropertyChanged("SelectedNumToStrOther"); } }

        /// <summary>
        /// Entries of List with IsParent set; each becomes one navigation button, and its Id links
        /// it to its child entries through Id_Parent.
        /// </summary>
        private ObservableCollection<VariableList> _ListGroupPanel;
        public ObservableCollection<VariableList> ListGroupPanel { get => _ListGroupPanel; set { _ListGroupPanel = value; OnPropertyChanged("ListGroupPanel"); } }

        /// <summary>
        /// Every parameter entry for the user. ObjValue is the working value: it is refreshed from
        /// the editors on each group switch and before saving, and it is what UpdateData receives.
        /// </summary>
        private ObservableCollection<VariableList> _List;
        public ObservableCollection<VariableList> List { get => _List; set { _List = value; OnPropertyChanged("List"); } }


        private VariableList _SelectedItem;
        public VariableList SelectedItem { get => _SelectedItem; set { _SelectedItem = value; OnPropertyChanged("SelectedItem"); } }

        /// <summary>
        /// A new worker is made on every load, so the handlers are attached to a fresh instance
        /// each time.
        /// </summary>
        private BackgroundWorker _worker = new BackgroundWorker();

        /// <summary>
        /// Button of the group whose editors are in stpMain; it is null from the start of a load
        /// until the first click. CheckSaveData and ResetDataByThread read it, so a group must be
        /// open when they run.
        /// </summary>
        private Button buttonCurrent;

        private SystemSettingWindow _WindowBrowserCur;
        private string _Title_Browser;
        private bool _ValueChanged;

        public SystemSettingViewModel()
        {
            // The window must be stored first, because the load and every other handler reach the
            // window through WindowBrowserCur.
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur = p as SystemSettingWindow;

                LoadDataBrowserByThread();

                #region Load Language
                //Thay đổi ngôn ngữ mặc định ban đầu cho Control
                BridetraLibrary.GetResourceLanguage(p, System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                #endregion

                #region Title Window
                Title_Browser = "Thiết lập tham số hệ thống";
                #endregion

                EventLogModel.Instance.InsertData("ThietLapHeThongViewCommand");
            });


            // Closes without checking ValueChanged, so edits that have not been saved are dropped.
            CloseCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur.Close();
            });


            #region Refresh Window
            // Reads List again from the model, so ObjValue edits that have not been saved are
            // discarded, and the first group is reopened.
            RefreshCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                LoadDataBrowserByThread();
            });
            #endregion

            // Enabled only when some editor has changed since the last save (or a save has failed)
            // and the current role is Administrator.
            SaveCommand = new RelayCommand<Window>((p) =>
            {
                if (!CheckValidateData())
                    return false;

                if (PublicVariable.PubUserRoleCurrent != PublicVariable.BridetraEnumRole.Administrator)
                    return false;

                return true;
            }, (p) =>
            {
                // CheckSaveData copies the open group's editors into List and rejects blank
                // entries before the threaded write starts.
                if (CheckSaveData())
                    SaveDataByThread();
            });


            #region SaveCloseCommand
            // Needs only the Administrator role. With no pending change it just closes; otherwise
            // the window closes after a successful save.
            SaveCloseCommand = new RelayCommand<Window>((p) =>
            {
                if (PublicVariable.PubUserRoleCurrent != PublicVariable.BridetraEnumRole.Administrator)
                    return false;

                return true;
            }, (p) =>
            {
                if (ValueChanged)
                {
                    if (CheckSaveData())
                        SaveDataByThread(true);
                }
                else
                    WindowBrowserCur.Close();
            });
            #endregion

            ResetDataCommand = new RelayCommand<Window>((p) =>
            {
                if (PublicVariable.PubUserRoleCurrent != PublicVariable.BridetraEnumRole.Administrator)
                    return false;

                return true;
            }, (p) =>
            {
                ResetDataByThread();
            });
        }

        /// <summary>
        /// Attached to every editor row in AddItemVariable; any content change sets ValueChanged,
        /// which enables SaveCommand.
        /// </summary>
        private void GridDetail_ContentChanged(object sender, EventArgs e)
        {
            this.ValueChanged = true;
        }

        /// <summary>
        /// Raised with the sender boxed as a bool: true at the first progress report of a load and
        /// false when the load completes. A load with no groups raises only false.
        /// </summary>
        private event System.EventHandler processWorkGenerateEvent;

        public event System.EventHandler ProcessWorkGenerateEvent
        {
            add
            {
                this.processWorkGenerateEvent += value;
            }
            remove
            {
                this.processWorkGenerateEvent -= value;
            }
        }

        public SystemSettingWindow WindowBrowserCur { get => _WindowBrowserCur; set => _WindowBrowserCur = value; }
        public string Title_Browser { get => _Title_Browser; set { _Title_Browser = value; OnPropertyChanged("Title_Browser"); } }
        /// <summary>
        /// Set by editor changes and by a failed save; cleared by SaveData.
        /// </summary>
        public bool ValueChanged { get => _ValueChanged; set { _ValueChanged = value; OnPropertyChanged("ValueChanged"); } }

        /// <summary>
        /// Searches the grid depth-first for the control whose Name equals item.Key_Command and
        /// returns its value as a string. Nested Grid and BridetraGridLayoutForSystem children are
        /// searched recursively. A nested result is returned only when it is non-empty, so the
        /// search continues after an empty one. Types are matched exactly with GetType, so
        /// subclasses of the listed controls are not read. With no match the result is empty.
        /// </summary>
        string GetValueFromObjectVariable(Grid grid, VariableList item)
        {
            var value = "";
            foreach (var child in grid.Children)
            {
                if (child.GetType() == typeof(Grid) || child.GetType() == typeof(BridetraGridLayoutForSystem))
                {
                    value = GetValueFromObjectVariable(child as Grid, item);
                    if (!string.IsNullOrEmpty(value))
                        return value;
                }
                else
                {
                    if (child.GetType() == typeof(BridetraFilteredComboBox))
                    {
                        var control = (BridetraFilteredComboBox)child;
                        if (control.Name.Equals(item.Key_Command))
                        {
                            // A matching combo with no selection yields an empty value, which
                            // CheckSaveData reports as a blank parameter. A selection that is not
                            // a PhanLoai falls through, and the search continues.
                            if (control.SelectedItem == null)
                                return "";

                            if (control.SelectedItem is PhanLoai)
                            {
                                value = (control.SelectedItem as PhanLoai).Id;
                                return value;
                            }
                        }
                    }
                    else if (child.GetType() == typeof(BridetraTextBox))
                    {
                        var control = (BridetraTextBox)child;
                        if (control.Name.Equals(item.Key_Command))
                        {
                            value = control.Text;
                            return value;
                        }
                    }
                    else if (child.GetType() == typeof(BridetraTimePicker))
                    {
                        var control = (BridetraTimePicker)child;
                        if (control.Name.Equals(item.Key_Command))
                        {
                            // Formats the selected time with the shared date-time save format
                            // instead of reading the control's text.
                            value = string.Format(Bridetra.Resource.PublicVariable.PubStrDateTimeFormatToSave, control.SelectedTime);
                            return value;
                        }
                    }
                    else if (child.GetType() == typeof(BridetraNumericTextBox))
                    {
                        var control = (BridetraNumericTextBox)child;
                        if (control.Name.Equals(item.Key_Command))
                        {
                            value = control.Text;
                            return value;
                        }
                    }
                    else if (child.GetType() == typeof(BridetraToggleButton))
                    {
                        var control = (BridetraToggleButton)child;
                        if (control.Name.Equals(item.Key_Command))
                        {
                            // IsChecked is a nullable bool, so this gives "True", "False", or an
                            // empty string when it is null. Convert.ChangeType later turns "True"
                            // back into a bool property value.
                            value = control.IsChecked.ToString();
                            return value;
                        }
                    }
                    else if (child.GetType() == typeof(Bridetra.Controls.BridetraCodeTextBox))
                    {
                        var control = (Bridetra.Controls.BridetraCodeTextBox)child;
                        if (control.Name.Equals(item.Key_Command))
                        {
                            value = control.Text;
                            return value;
                        }
                    }
                    else if (child.GetType() == typeof(UcButtonColor))
                    {
                        var control = (UcButtonColor)child;
                        if (control.Name.Equals(item.Key_Command))
                        {
                            value = control.TextPro;
                            return value;
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// For each of the six combo entries, looks up its stored ObjValue in List, selects the
        /// option with that Id, and passes it with its key to ZalneViaLib.ShowDataComboBox on
        /// stpMain. It runs after every group switch, whichever group is open. List must hold all
        /// six keys: FirstOrDefault returns null for a missing key, and reading ObjValue then
        /// throws. An ObjValue with no matching option leaves the Selected property null.
        /// </summary>
        void ShowDataComboBox()
        {
            var value = List.Where(x => x.Key_Command == "PubStrFormatAmount").FirstOrDefault().ObjValue;
            SelectedFormatAmount = ListFormatNumber.Where(x => x.Id == value).FirstOrDefault();
            ZalneViaLib.ShowDataComboBox(WindowBrowserCur.stpMain, SelectedFormatAmount, ListFormatNumber, PublicVariable.BridetraEnumListName.PHANLOAI_FORMATNUMBER, false, false, "PubStrFormatAmount");


            value = List.Where(x => x.Key_Command == "PubStrFormatCurrency").FirstOrDefault().ObjValue;
            SelectedFormatCurrency = ListFormatNumber.Where(x => x.Id == value).FirstOrDefault();
            ZalneViaLib.ShowDataComboBox(WindowBrowserCur.stpMain, SelectedFormatCurrency, ListFormatNumber, PublicVariable.BridetraEnumListName.PHANLOAI_FORMATNUMBER, false, false, "PubStrFormatCurrency");


            value = List.Where(x => x.Key_Command == "PubStrFormatForeignCurrency").FirstOrDefault().ObjValue;
            SelectedFormatForeignCurrency = ListFormatNumber.Where(x => x.Id == value).FirstOrDefault();
            ZalneViaLib.ShowDataComboBox(WindowBrowserCur.stpMain, SelectedFormatForeignCurrency, ListFormatNumber, PublicVariable.BridetraEnumListName.PHANLOAI_FORMATNUMBER, false, false, "PubStrFormatForeignCurrency");

            value = List.Where(x => x.Key_Command == "PubStrFormatExchangeRate").FirstOrDefault().ObjValue;
            SelectedExchangeRate = ListFormatNumber.Where(x => x.Id == value).FirstOrDefault();
            ZalneViaLib.ShowDataComboBox(WindowBrowserCur.stpMain, SelectedExchangeRate, ListFormatNumber, PublicVariable.BridetraEnumListName.PHANLOAI_FORMATNUMBER, false, false, "PubStrFormatExchangeRate");

            value = List.Where(x => x.Key_Command == "PubStrNumberFormatVnd").FirstOrDefault().ObjValue;
            SelectedNumToStrVnd = ListNumToStr.Where(x => x.Id == value).FirstOrDefault();
            ZalneViaLib.ShowDataComboBox(WindowBrowserCur.stpMain, SelectedNumToStrVnd, ListNumToStr, PublicVariable.BridetraEnumListName.PHANLOAI_FORMATNUMBER, false, false, "PubStrNumberFormatVnd");

            value = List.Where(x => x.Key_Command == "PubStrNumberFormatOther").FirstOrDefault().ObjValue;
            SelectedNumToStrOther = ListNumToStr.Where(x => x.Id == value).FirstOrDefault();
            ZalneViaLib.ShowDataComboBox(WindowBrowserCur.stpMain, SelectedNumToStrOther, ListNumToStr, PublicVariable.BridetraEnumListName.PHANLOAI_FORMATNUMBER, false, false, "PubStrNumberFormatOther");
        }

        /// <summary>
        /// Switches the open group. A repeat click on the current button is ignored unless
        /// isFirstRun is set. Before the editors are replaced, the values of the group being left
        /// are copied into List, so edits survive switching between groups.
        /// </summary>
        private void BtnMain_Click(object sender, RoutedEventArgs e)
        {
            var itemClick = sender as Button;

            if (buttonCurrent == itemClick && !isFirstRun)
                return;

            #region Lưu giá trị tạm Grid chính ( Nếu có Thay đổi )
            // Skipped when the same button is clicked again, as after a reset, so the old editors
            // do not overwrite the reloaded values.
            if (buttonCurrent != null && buttonCurrent != itemClick)
            {
                foreach (var item in List.Where(x => x.Id_Parent == (buttonCurrent.Tag as VariableList).Id))
                {
                    var value = GetValueFromObjectVariable(WindowBrowserCur.stpMain, item);
                    // Select is used for its side effect, and ToList forces it to run; every entry
                    // with that key receives the value.
                    List.Where(S => S.Key_Command == item.Key_Command).Select(S => { S.ObjValue = value; return S; }).ToList();
                }
            }
            #endregion

            // Every button's content is rebuilt with its normal picture, and the clicked button is
            // then rebuilt again with its active picture. Each button's Content is expected to be
            // the Grid made by AddContentButton.
            foreach (var i in WindowBrowserCur.stpTreeMain.Children)
            {
                if (i is Button == false)
                    continue;

                var item = (i as Button).Tag as VariableList;
                var grd = (i as Button).Content as Grid;
                grd.Children.Clear();
                (i as Button).Content = AddContentButton(item);
            }

            if (itemClick != null)
            {
                var item = itemClick.Tag as VariableList;
                var grd = itemClick.Content as Grid;
                grd.Children.Clear();
                itemClick.Content = AddContentButton(item, true);

                #region Grid main
                WindowBrowserCur.stpMain.Children.Clear();
                WindowBrowserCur.stpMain.Children.Add(AddItemVariable(item));

                #endregion
            }

            // Selections are set from List after the new editors have been created.
            ShowDataComboBox();

            // Stored last, so during the copy step above buttonCurrent still names the group being
            // left.
            buttonCurrent = sender as Button;
        }

        /// <summary>
        /// Builds one auto-height row per child entry of the group, in List order. Each row is a
        /// BridetraGridLayoutForSystem named by the entry's Key_Command, so
        /// GetValueFromObjectVariable can find its editor. Also puts the group title on the window.
        /// </summary>
        Grid AddItemVariable(VariableList itemGroupVariable)
        {
            WindowBrowserCur.txtTitleGroup.Text = itemGroupVariable.Title;

            int rowCount = 0;
            Grid gridDetail = new Grid();
            gridDetail.Name = "grd" + itemGroupVariable.IdKey.ToString();
            gridDetail.HorizontalAlignment = HorizontalAlignment.Stretch;

            foreach (var itemVariable in List.Where(x => x.Id_Parent == itemGroupVariable.Id).ToList())
            {
                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(0, GridUnitType.Auto);
                gridDetail.RowDefinitions.Add(rowDefinition);

                var gridDetailPrefix = new BridetraGridLayoutForSystem();
                gridDetailPrefix.ContentChanged += this.GridDetail_ContentChanged;

                gridDetailPrefix.Name = itemVariable.Key_Command;
                // Combo entries get their option list by key: the four format keys use
                // ListFormatNumber and the two number-to-string keys use ListNumToStr. A combo
                // entry with any other key gets no CreateObject call, and its row stays empty.
                if (itemVariable.ObjType == PublicVariable.BridetraEnumControlType.ComboBox.ToString())
                {
                    if (itemVariable.Key_Command.Equals("PubStrFormatAmount") || itemVariable.Key_Command.Equals("PubStrFormatCurrency") || itemVariable.Key_Command.Equals("PubStrFormatForeignCurrency") || itemVariable.Key_Command.Equals("PubStrFormatExchangeRate"))
                        gridDetailPrefix.CreateObject(WindowBrowserCur, itemVariable, ListFormatNumber);
                    else
                    if (itemVariable.Key_Command.Equals("PubStrNumberFormatVnd") || itemVariable.Key_Command.Equals("PubStrNumberFormatOther"))
                        gridDetailPrefix.CreateObject(WindowBrowserCur, itemVariable, ListNumToStr);
                }
                else
                    gridDetailPrefix.CreateObject(WindowBrowserCur, itemVariable, null);

                Grid.SetRow(gridDetailPrefix, rowCount);
                gridDetail.Children.Add(gridDetailPrefix);
                rowCount++;
            }

            return gridDetail;
        }

        /// <summary>
        /// Builds a button face with two columns. The first is an auto-width column holding a 40x40
        /// picture from the Pictures folder of Bridetra.DrareTia, chosen by isActive between
        /// PicActive and PicNormal. The second holds the group title in black at size 14.
        /// </summary>
        Grid AddContentButton(VariableList itemGroupPanel, bool isActive = false)
        {
            var grd = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch };
            var columnDefinition = new ColumnDefinition();
            columnDefinition.Width = new GridLength(0, GridUnitType.Auto);
            grd.ColumnDefinitions.Add(columnDefinition);

            var image = new Image();
            BitmapImage bitmapImage = new BitmapImage(new Uri(string.Format("pack://application:,,,/Bridetra.DrareTia;component/Pictures/{0}", (isActive ? itemGroupPanel.PicActive : itemGroupPanel.PicNormal))));
            image = new Image() { Source = bitmapImage };
            image.Height = 40;
            image.Width = 40;
            image.Margin = new Thickness(0, 4, 3, 3);
            Grid.SetColumn(image, 0);
            grd.Children.Add(image);

            grd.ColumnDefinitions.Add(new ColumnDefinition());
            TextBlock textBlock = new TextBlock();
            textBlock.Text = itemGroupPanel.Title;
            textBlock.FontSize = 14;
            textBlock.Margin = new Thickness(0, 15, 7, 3);
            Color color1000 = (Color)ColorConverter.ConvertFromString("#000000");
            textBlock.Foreground = new SolidColorBrush(color1000);
            Grid.SetColumn(textBlock, 1);
            grd.Children.Add(textBlock);

            return grd;
        }

        /// <summary>
        /// Builds the group buttons synchronously from ListGroupPanel, the same way
        /// Worker_ProgressChanged builds them one at a time. While isFirstRun is set it clicks the
        /// first button, then clears the flag.
        /// </summary>
        void CreatePanel()
        {
            WindowBrowserCur.stpTreeMain.Children.Clear();
            foreach (var itemGroupPanel in ListGroupPanel)
            {
                var button = new Button();
                button.Height = 48;
                button.BorderThickness = new Thickness(0);
                button.HorizontalAlignment = HorizontalAlignment.Stretch;
                button.HorizontalContentAlignment = HorizontalAlignment.Left;
                button.Margin = new Thickness(0, 3, 0, 3);
                button.Tag = itemGroupPanel;
                button.Click += BtnMain_Click;

                // The resource dictionary is loaded again for each button to fetch the
                // fourthStyleButton style.
                var r = new ResourceDictionary
                {
                    Source = new Uri("pack://application:,,,/Bridetra.DrareTia;component/ResourceXAML/ResourceWithValidate.xaml")
                };

                var s = r["fourthStyleButton"] as Style;
                button.Style = s;
                button.Content = AddContentButton(itemGroupPanel, false);
                WindowBrowserCur.stpTreeMain.Children.Add(button);

                if (isFirstRun)
                {
                    button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    isFirstRun = false;
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread inside Worker_DoWork. Groups are the IsParent entries, and the
        /// two option lists are read by their group codes.
        /// </summary>
        void LoadDataBrowser()
        {
            List = new ObservableCollection<VariableList>(VariableListModel.Instance.GetListModel_ByUser());
            ListGroupPanel = new ObservableCollection<VariableList>(List.Where(x => x.IsParent));
            ListFormatNumber = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("PHANLOAI_FORMATNUMBER"));
            ListNumToStr = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("PHANLOAI_NUMBERTOSTRING"));
        }

        /// <summary>
        /// Must be called on the UI thread. It touches the window first, and the worker raises
        /// ProgressChanged and RunWorkerCompleted back on that thread, where the buttons are
        /// created.
        /// </summary>
        void LoadDataBrowserByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            // The old buttons are removed before reloading, because the worker adds one button per
            // group again. No group is open until the first new button is clicked.
            WindowBrowserCur.stpTreeMain.Children.Clear();
            buttonCurrent = null;

            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;

            _worker.DoWork += Worker_DoWork;
            _worker.ProgressChanged += Worker_ProgressChanged;
            _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;

            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Loads the data, then reports each group in order, using a counter that starts at 0 as
        /// the progress value and the group as UserState. Each report is followed by an 80 ms
        /// pause, so 5 groups take at least 400 ms. The result is the number of groups reported.
        /// </summary>
        void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cleared so that the first report of this load raises processWorkGenerateEvent with
            // true.
            _IsProcessGenerate = false;
            LoadDataBrowser();
            int i = 0;


            int progressPercentage = 0;
            foreach (var item in ListGroupPanel)
            {
                (sender as BackgroundWorker).ReportProgress(progressPercentage, item);
                i++;
                progressPercentage++;
                Thread.Sleep(80);
            }
            e.Result = i;
        }

        bool _IsProcessGenerate;
        /// <summary>
        /// Runs on the UI thread for each reported group and adds that group's button to the tree,
        /// styled and filled as in CreatePanel.
        /// </summary>
        void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Start-Begin process
            if (!_IsProcessGenerate)
            {
                _IsProcessGenerate = true;
                if (processWorkGenerateEvent != null)
                    processWorkGenerateEvent((object)_IsProcessGenerate, new EventArgs());
            }

            if (e.UserState != null)
            {
                var item = e.UserState as VariableList;

                var button = new Button();
                button.Height = 48;
                button.BorderThickness = new Thickness(0);
                button.HorizontalAlignment = HorizontalAlignment.Stretch;
                button.HorizontalContentAlignment = HorizontalAlignment.Left;
                button.Margin = new Thickness(0, 3, 0, 3);
                button.Tag = item;
                button.Click += BtnMain_Click;

                var r = new ResourceDictionary
                {
                    Source = new Uri("pack://application:,,,/Bridetra.DrareTia;component/ResourceXAML/ResourceWithValidate.xaml")
                };

                var s = r["fourthStyleButton"] as Style;
                button.Style = s;
                button.Content = AddContentButton(item, false);
                WindowBrowserCur.stpTreeMain.Children.Add(button);

                // The counter reported in DoWork starts at 0, so percentage 0 is the first group
                // of this load, which Worker_RunWorkerCompleted opens.
                if (e.ProgressPercentage == 0)
                {
                    btnMainFirst = button;
                    isFirstRun = false;
                }
            }
        }

        /// <summary>
        /// Raises the end event and opens the first group by clicking btnMainFirst, which builds
        /// its editors and sets buttonCurrent. It then hides the progress bar and enables the
        /// action buttons.
        /// </summary>
        void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _IsProcessGenerate = false;
            if (processWorkGenerateEvent != null)
                processWorkGenerateEvent((object)_IsProcessGenerate, new EventArgs());

            btnMainFirst.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
            WindowBrowserCur.grdActionButton.IsEnabled = true;
        }


        /// <summary>
        /// Checks only ValueChanged; the values themselves are checked by CheckSaveData.
        /// </summary>
        bool CheckValidateData()
        {
            return ValueChanged;
        }
        /// <summary>
        /// Copies the open group's editors into List, then searches all groups for an entry whose
        /// Id_Parent is not "-1" and whose ObjValue is empty. The first one found is named in a
        /// warning, and the save is refused. Values of other groups come from the copies made when
        /// they were left. buttonCurrent must be set.
        /// </summary>
        bool CheckSaveData()
        {
            foreach (var item in List.Where(x => x.Id_Parent == (buttonCurrent.Tag as VariableList).Id))
            {
                var value = GetValueFromObjectVariable(WindowBrowserCur.stpMain, item);
                List.Where(S => S.Key_Command == item.Key_Command).Select(S => { S.ObjValue = value; return S; }).ToList();
            }

            var lis = List.Where(x => !x.Id_Parent.Equals("-1") && string.IsNullOrEmpty(x.ObjValue)).ToList();

            if (lis.Count > 0)
            {
                MessageBox.Show(string.Format("Không được bỏ trống tham số [{0}]", lis.FirstOrDefault().Title), Bridetra.Lib.BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs on the save thread. UpdateData receives the whole List, not only the changed
        /// entries.
        /// </summary>
        bool SaveData()
        {
            // ValueChanged is cleared before the update. A failed update sets it again in
            // SaveDataByThread, so the edits can still be saved.
            ValueChanged = false;
            return VariableListModel.Instance.UpdateData(List);
        }
        /// <summary>
        /// The write runs on a background thread while the progress bar is shown and the action
        /// buttons are disabled. Everything after it runs through the window's Dispatcher.Invoke,
        /// because it touches the window and shows message boxes. isClose is passed by
        /// SaveCloseCommand.
        /// </summary>
        void SaveDataByThread(bool isClose = false)
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            bool itemSave = false;
            Thread TSaveData = new Thread((ThreadStart)(() =>
            {
                itemSave = SaveData();
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    if (itemSave)
                    {
                        foreach (var item in List.Where(x => !x.Id_Parent.Equals("-1") && !string.IsNullOrEmpty(x.Key_Command)))
                        {
                            // On success, each entry whose Id_Parent is not "-1" and that has a
                            // key is copied onto the PublicVariable property of the same name,
                            // converted to that property's type. For example, "True" becomes true
                            // for a bool property and "2" becomes 2 for an int one. Each such key
                            // must name an existing property, since GetProperty returns null
                            // otherwise.
                            PropertyInfo property = Bridetra.Resource.PublicVariable.Instance.GetType().GetProperty(item.Key_Command);
                            property.SetValue(Bridetra.Resource.PublicVariable.Instance, Convert.ChangeType(item.ObjValue, property.PropertyType), null);
                        }
                    }
                    else
                    {
                        ValueChanged = true;
                        MessageBox.Show("Không thể lưu được dữ liệu!", Bridetra.Lib.BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // The window closes only after a successful save; a failure keeps it open with
                    // ValueChanged set.
                    if (isClose && itemSave)
                        WindowBrowserCur.Close();

                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            }));
            TSaveData.IsBackground = true;
            TSaveData.Start();
        }

        /// <summary>
        /// Runs on the reset thread. The model restores its data, List is read again, and the
        /// restored values are copied onto PublicVariable as after a save. isFirstRun is set so
        /// that the following click on the current button is not ignored.
        /// </summary>
        bool ResetData()
        {
            var itemSave = VariableListModel.Instance.ResetData(List);

            // ListGroupPanel and the button Tags keep the old objects; child entries are still
            // found because BtnMain_Click filters them by Id.
            List = new ObservableCollection<VariableList>(VariableListModel.Instance.GetListModel_ByUser());

            foreach (var item in List.Where(x => !x.Id_Parent.Equals("-1") && !string.IsNullOrEmpty(x.Key_Command)))
            {
                PropertyInfo property = Bridetra.Resource.PublicVariable.Instance.GetType().GetProperty(item.Key_Command);
                property.SetValue(Bridetra.Resource.PublicVariable.Instance, Convert.ChangeType(item.ObjValue, property.PropertyType), null);
            }

            isFirstRun = true;

            return itemSave;
        }

        /// <summary>
        /// After the reset, clicking buttonCurrent rebuilds the open group's editors from the new
        /// List. Because it is the same button, the copy of old editor values is skipped.
        /// buttonCurrent must be set, so a group has to be open.
        /// </summary>
        void ResetDataByThread()
        {
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            bool itemReset = false;
            Thread TResetData = new Thread((ThreadStart)(() =>
            {
                itemReset = ResetData();
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    buttonCurrent.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    // Cleared again so that later repeat clicks on the current button are ignored.
                    isFirstRun = false;

                    WindowBrowserCur.grdProBar.Visibility = Visibility.Collapsed;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            }));
            TResetData.IsBackground = true;
            TResetData.Start();
        }
    }
}
