/*
 * Loads customers and their partners for a browser window on a background thread, then shows the
 * partners of the customer selected in the grid. The window's Loaded command stores the window and
 * starts the load. The thread reads both lists, and the window's dispatcher then fills ListMaster,
 * asks for the first row to be selected and re-enables the buttons. Selecting a customer narrows
 * the full partner list kept in _ListDtacAll.
 */
using Bridetra.BaseViewModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using System.Threading;

namespace Bridetra.ZalneVia.ViewModel
{
    public class KhachHangViewModel : BaseViewModel.BaseViewModel
    {
        private ObservableCollection<DoiTuong> _ListAll;
        private ObservableCollection<DoiTuong> _ListMaster;
        private DoiTuong _SelectedItemMaster;
        private ObservableCollection<DoiTac> _ListDtac;
        private DoiTac _SelectedItemDtac;

        private string _Title;
        private KhachHangWindow _WindowBrowserCur;
        private string _Window_Info;
        private bool bFirstLoad;
        public ICommand LoadedWindowCommand { get; set; }

        public ObservableCollection<DoiTuong> ListAll
        {
            get { return _ListAll; }
            set { _ListAll = value; OnPropertyChanged("ListAll"); }
        }

        public ObservableCollection<DoiTuong> ListMaster
        {
            get { return _ListMaster; }
            set { _ListMaster = value; OnPropertyChanged("ListMaster"); }
        }
        public DoiTuong SelectedItemMaster
        {
            get { return _SelectedItemMaster; }
            // Besides notifying, a non-null selection refilters the partners and writes the record
            // counter. The position is found by Id, not by reference: the third of 10 customers
            // gives "Bản ghi: 3/10 - " followed by its name, and an Id missing from ListMaster
            // gives position 0.
            set
            {
                _SelectedItemMaster = value;
                OnPropertyChanged("SelectedItemMaster");
                if (SelectedItemMaster != null)
                {
                    GetDataToVariable();
                    int inMaster = ListMaster == null ? 0 : ListMaster.Count;
                    int inMaster_Cur = ListMaster == null ? 0 : ListMaster.IndexOf(ListMaster.Where(x => x.Id == SelectedItemMaster.Id).FirstOrDefault());
                    Window_Info = string.Format("Bản ghi: {0}/{1} - {2}", inMaster_Cur + 1, inMaster, SelectedItemMaster.Ten_Doi_Tuong);
                }
            }
        }

        public ObservableCollection<DoiTac> ListDtac
        {
            get { return _ListDtac; }
            set { _ListDtac = value; OnPropertyChanged("ListDtac"); }
        }
        public DoiTac SelectedItemDtac
        {
            get { return _SelectedItemDtac; }
            set { _SelectedItemDtac = value; OnPropertyChanged("SelectedItemDtac"); }
        }

        public string Window_Info
        {
            get { return _Window_Info; }
            set { _Window_Info = value; OnPropertyChanged("Window_Info"); }
        }
        public string Title
        {
            get { return _Title; }
            set { _Title = value; OnPropertyChanged("Title"); }
        }
        public KhachHangWindow WindowBrowserCur
        {
            get { return _WindowBrowserCur; }
            set { _WindowBrowserCur = value; OnPropertyChanged("WindowBrowserCur"); }
        }
        /// <summary>The partners tab shows the partners of the selected customer.</summary>
        private void GetDataToVariable()
        {
            if (_ListDtacAll != null)
            {
                // Builds a new collection each time, so _ListDtacAll keeps every partner; nothing
                // happens until a load has filled _ListDtacAll.
                ListDtac = new ObservableCollection<DoiTac>(_ListDtacAll.Where(x => x.Id_Dtuong == SelectedItemMaster.Id));
            }
        }

        /// <summary>
        /// Holds every partner read at load time; after the first selection, ListDtac is a filtered
        /// copy of it.
        /// </summary>
        private ObservableCollection<DoiTac> _ListDtacAll;
        private void LoadDataDetail()
        {
            ListDtac = new ObservableCollection<DoiTac>(DoiTacModel.Instance.GetListModel());
        }
        private void LoadDataBrowser()
        {
            ListAll = new ObservableCollection<DoiTuong>(DoiTuongModel.Instance.GetListModel());
            // Every partner is read once with the customers; selecting a customer filters them.
            LoadDataDetail();
            // Must follow LoadDataDetail, because that call is what fills ListDtac with the full
            // list.
            _ListDtacAll = ListDtac;
        }
        private void LoadDataBrowserByThread()
        {
            // Requires WindowBrowserCur to be set. The progress bar stays visible and the buttons
            // stay disabled until the dispatcher callback below reverses both.
            WindowBrowserCur.grdProBar.Visibility = Visibility.Visible;
            WindowBrowserCur.grdActionButton.IsEnabled = false;
            bFirstLoad = false;
            new Thread(() =>
            {
                try
                {
                    LoadDataBrowser();
                }
                catch (Exception)
                {
                    // After a failed read the browser still opens with no customers, and the
                    // partner lists keep whatever they held.
                    ListAll = new ObservableCollection<DoiTuong>();
                }
                WindowBrowserCur.Dispatcher.Invoke(() =>
                {
                    // Runs on the window's thread because it touches the grid and the controls;
                    // ListMaster is a copy of ListAll.
                    ListMaster = new ObservableCollection<DoiTuong>(ListAll);
                    if (ListMaster.Count == 0)
                    {
                        Window_Info = "Chưa có bản ghi nào!";
                    }
                    else
                    {
                        bFirstLoad = true;
                        BridetraLibrary.SelectFirstRowDataGrid(WindowBrowserCur.dtgMaster, 0);
                    }
                    WindowBrowserCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowBrowserCur.grdActionButton.IsEnabled = true;
                });
            })
            { IsBackground = true }.Start();
        }

        public KhachHangViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur = p as KhachHangWindow;
                LoadDataBrowserByThread();
            });
        }
    }
}
