using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.DrareTia.ViewModel
{
    /// <summary>
    /// Saves the PDF of the chosen invoices into a folder: each invoice's XML (downloaded from the
    /// tax portal when it is not in the temp folder yet) is printed to PDF through the invoice
    /// report.
    /// </summary>
    public class DownloadPdfViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand SaveAllCommand { get; set; }

        private DownloadPdfWindow _WindowCur;
        public DownloadPdfWindow WindowCur { get => _WindowCur; set { _WindowCur = value; OnPropertyChanged("WindowCur"); } }

        private string _ProcessDetail;
        public string ProcessDetail { get => _ProcessDetail; set { _ProcessDetail = value; OnPropertyChanged("ProcessDetail"); } }

        /// <summary>
        /// Packages below Advance save the PDF of the last 6 months only.
        /// </summary>
        private const int SoThangTaiPdf = 6;

        public DownloadPdfViewModel()
        {
            // The window title counts every invoice handed to the window, not just the selected
            // ones.
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return p != null; }, (p) =>
            {
                WindowCur = p as DownloadPdfWindow;
                WindowCur.Title = string.Format("Tải PDF hóa đơn ({0} hóa đơn)", WindowCur.ListInvoice.Count);
            });

            // Saving can start only once the window has loaded and holds at least one invoice.
            SaveAllCommand = new RelayCommand<Window>((p) => { return WindowCur != null && WindowCur.ListInvoice.Count > 0; }, (p) =>
            {
                SaveAll();
            });
        }

        private void SaveAll()
        {
            // The Free package shows the Starter notice and stops before any selection, login or
            // folder prompt.
            if (PubVersionCurrent == BridetraEnumVersion.Free)
            {
                DrareTiaLib.ThongBaoGoiStarter(WindowCur, "", "");
                return;
            }
            List<Invoice> listDown = WindowCur.ListInvoice.Where(x => x.IsSelected).ToList();
            // With nothing ticked, every invoice in the window is saved.
            if (listDown.Count == 0)
            {
                listDown = WindowCur.ListInvoice.ToList();
            }
            if (PubVersionCurrent < BridetraEnumVersion.Advance)
            {
                // Below Advance, invoices dated before today minus six months are dropped after
                // the notice. An invoice dated exactly on that limit is kept. If none remain,
                // nothing happens.
                DateTime dateLimit = BridetraLibrary.GetDatetime_UtcLocal().Date.AddMonths(-SoThangTaiPdf);
                if (listDown.Any(x => x.Ngay_Hoa_Don < dateLimit))
                {
                    DrareTiaLib.ThongBaoGioiHanTaiPdf(WindowCur, true);
                    listDown = listDown.Where(x => x.Ngay_Hoa_Don >= dateLimit).ToList();
                    if (listDown.Count == 0) return;
                }
            }
            string pathTemp = Environment.CurrentDirectory + "\\temp";
            // A tax-portal login is needed only when some invoice has no cached invoice.xml. If
            // every XML is already in the temp folder, no login prompt appears.
            bool isCanDownload = listDown.Any(x => !File.Exists(Path.Combine(BridetraHttpToThue.GetFolderFileTemp(x, pathTemp), "invoice.xml")));
            if (isCanDownload && !BridetraHttpToThue.IsLogin(BridetraHttpToThue.PubBridetraTaxHttpClient))
            {
                LoginHddtGdtWindow pLoginHddtGdtWindow = new LoginHddtGdtWindow();
                LoginToTaxViewModel pLoginToTaxViewModel = new LoginToTaxViewModel();
                pLoginHddtGdtWindow.Viewmodel = pLoginToTaxViewModel;
                pLoginHddtGdtWindow.DataContext = pLoginToTaxViewModel;
                pLoginHddtGdtWindow.Owner = WindowCur;
                pLoginHddtGdtWindow.ShowInTaskbar = false;
                pLoginHddtGdtWindow.ShowDialog();
                // If the login dialog closes without a session, nothing is saved.
                if (!BridetraHttpToThue.IsLogin(BridetraHttpToThue.PubBridetraTaxHttpClient)) return;
            }

            string folderDefaultSave = "";
            System.Windows.Forms.FolderBrowserDialog FBD = new System.Windows.Forms.FolderBrowserDialog();
            FBD.ShowNewFolderButton = true;
            FBD.Description = "Chon thu muc luu file tai ve";
            FBD.SelectedPath = BridetraLibrary.ReadValueFromXmlFile("SelectedPath");
            // The chosen folder is remembered under "SelectedPath" only when the dialog returns
            // OK. Cancelling leaves folderDefaultSave empty, and the next check ends the run.
            if (FBD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                folderDefaultSave = FBD.SelectedPath;
                BridetraLibrary.SaveValueToXmlFile("SelectedPath", folderDefaultSave);
            }
            if (string.IsNullOrEmpty(folderDefaultSave) || !Directory.Exists(folderDefaultSave)) return;

            // The button and grid stay disabled until the closing Dispatcher block re-enables
            // them.
            WindowCur.btnSaveAll.IsEnabled = false;
            WindowCur.dtgInvoice.IsEnabled = false;
            WindowCur.proBar.Minimum = 0;
            WindowCur.proBar.Maximum = listDown.Count;
            WindowCur.proBar.Value = 0;
            // The work runs off the UI thread. As a background thread, it does not keep the
            // process alive after the window's application exits.
            new Thread(() =>
            {
                int nDown = 0;
                int dem = 0;
                foreach (Invoice item in listDown)
                {
                    dem++;
                    ProcessDetail = string.Format("Đang tải PDF hóa đơn {0} ({1}/{2})...", item.So_Hoa_Don, dem, listDown.Count);
                    string fileXml = Path.Combine(BridetraHttpToThue.GetFolderFileTemp(item, pathTemp), "invoice.xml");
                    try
                    {
                        if (!File.Exists(fileXml))
                        {
                            MyFileDownload myFileDownload = new MyFileDownload(".pdf", folderDefaultSave, null);
                            myFileDownload.Invoice = item;
                            // .Result blocks this worker until the download finishes. A failed
                            // download is logged, fileXml stays at the missing temp path, and the
                            // invoice is skipped below.
                            fileXml = Path.Combine(BridetraHttpToThue.DownloadAndUnzipOneFile(myFileDownload, pathTemp).Result, "invoice.xml");
                        }
                    }
                    catch (Exception ex)
                    {
                        BridetraLibrary.CreateLogFile(ex.ToString());
                    }
                    // Progress advances for every invoice, whether or not its PDF was produced.
                    int step = dem;
                    WindowCur.Dispatcher.Invoke(() =>
                    {
                        // The report engine runs on the UI thread.
                        if (File.Exists(fileXml))
                        {
                            try
                            {
                                BridetraHttpToThue.OpenXmlFile(fileXml, "", false, "", item, true, folderDefaultSave);
                                // Only a printed invoice is unticked. A failed one keeps its
                                // selection for the next run.
                                item.IsExistsPdf = true;
                                item.IsSelected = false;
                                nDown++;
                            }
                            catch (Exception ex)
                            {
                                BridetraLibrary.CreateLogFile(ex.ToString());
                            }
                        }
                        WindowCur.proBar.Value = step;
                    });
                }
                WindowCur.Dispatcher.Invoke(() =>
                {
                    WindowCur.btnSaveAll.IsEnabled = true;
                    WindowCur.dtgInvoice.IsEnabled = true;
                    ProcessDetail = "";
                    // nDown counts PDFs written. The total shown is the list after the six-month
                    // filter, not the window's full list.
                    if (nDown == 0)
                    {
                        MessageBox.Show("Không thể tải được File!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (MessageBox.Show(string.Format("Tải được {0} file / {1} hóa đơn! Bạn có muốn mở thư mục chứa những File này không?", nDown, listDown.Count), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        BridetraLibrary.OpenFolder(folderDefaultSave);
                    }
                });
            })
            { IsBackground = true }.Start();
        }
    }
}
