using Bridetra.BaseViewModel;
using Bridetra.Lib;
using Bridetra.ZalneVia.Model;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using static Bridetra.Resource.PublicVariable;
using PhanLoai = Bridetra.ZalneVia.DTO.PhanLoai;

namespace Bridetra.DrareTia.ViewModel
{
    /// <summary>
    /// First step of the export to accounting software (ExportTypeWindow): the export type
    /// (group LOAI_XUAT_PMKT), the circular (group LOAI_THONG_TU) and the company's default
    /// accounts, kept in its accounts file (keys tktm, tkcn, tkdt, tkgv, tkvt, read by
    /// ExportPmktViewModel). Accepting opens ExportPmktWindow on the invoices of the window.
    /// </summary>
    public class ExportTypeViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region Properties
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand ChapNhanCommand { get; set; }
        public ICommand HuyBoCommand { get; set; }

        public ExportTypeWindow WindowCur { get; set; }

        private string sTkPath = "";

        private ObservableCollection<PhanLoai> _ListTypeExport = new ObservableCollection<PhanLoai>();
        public ObservableCollection<PhanLoai> ListTypeExport
        {
            get => _ListTypeExport;
            set { _ListTypeExport = value; OnPropertyChanged("ListTypeExport"); }
        }

        private PhanLoai _SelectedTypeExport;
        public PhanLoai SelectedTypeExport
        {
            get => _SelectedTypeExport;
            set { _SelectedTypeExport = value; OnPropertyChanged("SelectedTypeExport"); }
        }

        private ObservableCollection<PhanLoai> _ListThongTu = new ObservableCollection<PhanLoai>();
        public ObservableCollection<PhanLoai> ListThongTu
        {
            get => _ListThongTu;
            set { _ListThongTu = value; OnPropertyChanged("ListThongTu"); }
        }

        private PhanLoai _SelectedThongTu;
        public PhanLoai SelectedThongTu
        {
            get => _SelectedThongTu;
            set { _SelectedThongTu = value; OnPropertyChanged("SelectedThongTu"); }
        }
        #endregion

        public ExportTypeViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowCur = p as ExportTypeWindow;
                WindowCur.grdProBar.Visibility = Visibility.Hidden;
                try
                {
                    // The tax code is trimmed so that the settings key and the file name carry no
                    // spaces.
                    sTkPath = GetPathTaiKhoan(PubCompanyCurrent.Ma_So_Thue.Trim());
                    ListTypeExport = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_XUAT_PMKT"));
                    SelectedTypeExport = ListTypeExport.FirstOrDefault();
                    ShowData(WindowCur.cbTypeExport, SelectedTypeExport, ListTypeExport);

                    ListThongTu = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_THONG_TU"));
                    string thongTu = BridetraLibrary.GetTaiKhoan(sTkPath, "thongtu");
                    // The saved circular id may no longer be in the list, so the first entry is
                    // used instead; if the list is empty both are null and saving the circular is
                    // skipped below.
                    SelectedThongTu = ListThongTu.FirstOrDefault(x => x.Id.Equals(thongTu)) ?? ListThongTu.FirstOrDefault();
                    ShowData(WindowCur.cbThongTu, SelectedThongTu, ListThongTu);

                    WindowCur.txtTkVt.Text = BridetraLibrary.GetTaiKhoan(sTkPath, "tkvt");
                    WindowCur.txtTkDt.Text = BridetraLibrary.GetTaiKhoan(sTkPath, "tkdt");
                    WindowCur.txtTkGv.Text = BridetraLibrary.GetTaiKhoan(sTkPath, "tkgv");
                }
                catch (Exception ex)
                {
                    // Errors are only logged, and the window stays open with whatever was loaded.
                    BridetraLibrary.CreateLogFile("ExportTypeViewModel: " + ex.ToString(), "");
                }
            });
            ChapNhanCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // The export type is required; the circular is optional.
                if (SelectedTypeExport == null)
                {
                    MessageBox.Show("Bạn cần chọn loại xuất!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Only the goods, revenue and cost accounts are edited here; tktm and tkcn keep
                // their stored values. An empty box saves an empty string over the default.
                SaveTaiKhoan(sTkPath, "tkvt", WindowCur.txtTkVt.Text.Trim());
                SaveTaiKhoan(sTkPath, "tkdt", WindowCur.txtTkDt.Text.Trim());
                SaveTaiKhoan(sTkPath, "tkgv", WindowCur.txtTkGv.Text.Trim());
                if (SelectedThongTu != null)
                {
                    SaveTaiKhoan(sTkPath, "thongtu", SelectedThongTu.Id);
                }
                // ExportPmktWindow takes the DrareTia PhanLoai, so every field of the selected
                // ZalneVia item is copied across.
                Bridetra.DrareTia.DTO.PhanLoai selectType = new Bridetra.DrareTia.DTO.PhanLoai(SelectedTypeExport.Id, SelectedTypeExport.Ten_Loai, SelectedTypeExport.Ma_Nhom_Phan_Loai, SelectedTypeExport.Ghi_Chu, SelectedTypeExport.CreatedBy, SelectedTypeExport.ModifiedBy, SelectedTypeExport.IsActive, SelectedTypeExport.IsTimerOption, SelectedTypeExport.IsDetailByHour);
                ExportPmktWindow windowExport = new ExportPmktWindow(WindowCur.ListData, WindowCur.SLoaiHDon, selectType);
                // The owner comes from this window's owner because this window is closed before
                // the export dialog opens, which keeps the export window over the main window.
                windowExport.Owner = WindowCur.Owner;
                windowExport.ShowInTaskbar = false;
                // Closing first means only the export dialog is shown, and ShowDialog blocks here
                // until it closes.
                WindowCur.Close();
                windowExport.ShowDialog();
            });
            HuyBoCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowCur.Close();
            });
        }

        private static void ShowData(Bridetra.ZalneVia.UserControlZalneVia.BridetraFilteredComboBox cb, PhanLoai selected, ObservableCollection<PhanLoai> list)
        {
            cb.TableName = BridetraEnumListName.PhanLoai;
            cb.ListLookup = list;
            cb.SelectedLookup = selected;
            cb.IsAllowEmpty = false;
            cb.IsLookUp = false;
            cb.ShowDataDefault(selected, list);
        }

        /// <summary>
        /// The accounts file of the company whose tax code is given, named in the settings under
        /// "&lt;MST&gt;_bridetra_taikhoan". When it is missing it is created beside the settings file
        /// with the usual accounts: cash 1111, receivables 131, revenue 5111, cost of goods 632,
        /// goods 156.
        /// </summary>
        public static string GetPathTaiKhoan(string mst)
        {
            string key = string.Format("{0}_bridetra_{1}", mst, "taikhoan");
            string path = BridetraLibrary.ReadValueFromXmlFile(key);
            if (string.IsNullOrEmpty(path))
            {
                // The path is stored before the file exists, so later calls find the same file.
                // For tax code 0101234567 the key is 0101234567_bridetra_taikhoan and the file is
                // 0101234567_taikhoan.xml.
                path = Path.Combine(Path.GetDirectoryName(BridetraLibrary.PathFileXmlSetting), mst + "_taikhoan.xml");
                BridetraLibrary.SaveValueToXmlFile(key, path);
            }
            // This also runs when the settings name a file that has since been deleted, so the
            // defaults are written again. The first SaveTaiKhoan creates the file and the later
            // ones add to it.
            if (!File.Exists(path))
            {
                SaveTaiKhoan(path, "tktm", "1111");
                SaveTaiKhoan(path, "tkcn", "131");
                SaveTaiKhoan(path, "tkdt", "5111");
                SaveTaiKhoan(path, "tkgv", "632");
                SaveTaiKhoan(path, "tkvt", "156");
            }
            return path;
        }

        /// <summary>
        /// Writes one account into the accounts file (Settings/Item Key Value, the layout
        /// BridetraLibrary.GetTaiKhoan reads).
        /// </summary>
        public static void SaveTaiKhoan(string pathFile, string key, string value)
        {
            XDocument doc = File.Exists(pathFile) ? XDocument.Load(pathFile) : new XDocument(new XElement("Settings"));
            // An existing item with the same key is updated rather than added, so each key appears
            // once.
            XElement item = doc.Root.Elements("Item").FirstOrDefault(x => (string)x.Attribute("Key") == key);
            if (item == null)
            {
                item = new XElement("Item", new XAttribute("Key", key));
                doc.Root.Add(item);
            }
            // A null value is stored as an empty string, so the Value attribute is always present.
            item.SetAttributeValue("Value", value ?? "");
            Directory.CreateDirectory(Path.GetDirectoryName(pathFile));
            doc.Save(pathFile);
        }
    }
}
