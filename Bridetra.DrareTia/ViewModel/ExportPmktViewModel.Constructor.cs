/*
 * Wires up every command of a view model shared by two windows: a browser window that lists
 * invoices for export, and a select window that picks the export type, the kind of statement and
 * the output path. Loading the browser copies and sorts the window's invoices, reads the company's
 * account codes from its saved settings, and starts a one-second DispatcherTimer whose tick
 * handler loads data. Refresh needs a tax-site login, marks every listed invoice as selected,
 * empties ListSource and starts an XML download. The two catalogue commands read an Excel sheet
 * and write codes and accounts onto ListSource rows whose names match. Nothing here loads data
 * before the window raises its Loaded command.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.ZalneVia.Model;
using PhanLoai = Bridetra.ZalneVia.DTO.PhanLoai;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region So lần cố gắng repeat
        /// <summary>
        /// Attempt limits kept as instance fields: 10 for the path without a download and 5 for the
        /// path with one, as set here.
        /// </summary>
        private int ConstNumberRepeatNotDownload = 10;
        private int ConstNumberRepeatDownload = 5;
        #endregion

        /// <summary>
        /// Only creates the commands. WindowBrowserCur and WindowSelectCur stay unset until the
        /// matching Loaded command runs, so the other commands of each window depend on it having
        /// run first.
        /// </summary>
        public ExportPmktViewModel()
        {
            #region Action
            // The parameter is cast with 'as', so a window of another type gives null and fails
            // when its ListData is read below.
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur = p as ExportPmktWindow;
                Title_Browser = "Bảng kê chi tiết chứng từ xuất sang Phần mềm kế toán (Cột gắn * có thể chỉnh sửa)";
                // Sorts by invoice date, then by invoice number within a date, into a new
                // collection, so later changes to the window's list do not reach ListData.
                ListData = new ObservableCollection<Invoice>(WindowBrowserCur.ListData.OrderBy(x => x.Ngay_Hoa_Don).ThenBy(x => x.So_Hoa_Don).ToList());
                if (ListData == null) { ListData = new ObservableCollection<Invoice>(); }
                Loai_Ra_Vao = WindowBrowserCur.SLoaiHDon;
                SelectedTypeExport = WindowBrowserCur.SelectType;
                // The settings key joins the current company's trimmed Ma_So_Thue with
                // "_bridetra_" and "taikhoan"; for example, "123 " gives "123_bridetra_taikhoan".
                // The value read is then passed to GetTaiKhoan with a short key for each account.
                string sTkPath = BridetraLibrary.ReadValueFromXmlFile(string.Format("{0}_bridetra_{1}", PublicVariable.PubCompanyCurrent.Ma_So_Thue.Trim(), "taikhoan"));
                _sTk111 = BridetraLibrary.GetTaiKhoan(sTkPath, "tktm");
                _sTk131 = BridetraLibrary.GetTaiKhoan(sTkPath, "tkcn");
                // Input and output VAT and payable accounts are fixed; every other account comes
                // from the company settings.
                _sTk1331 = "1331";
                _sTk33311 = "33311";
                _sTk331 = "331";
                _sTk511 = BridetraLibrary.GetTaiKhoan(sTkPath, "tkdt");
                _sTk632 = BridetraLibrary.GetTaiKhoan(sTkPath, "tkgv");
                _sTk15 = BridetraLibrary.GetTaiKhoan(sTkPath, "tkvt");
                // Records that the export screen was opened before any data loads.
                EventLogModel.Instance.InsertData("ExportPmktCommand");
                FormatForColumnNumber();
                SetStatus(true);
                ProcessDetail = "Bắt đầu nạp hóa đơn!";
                // A new timer is built each time the window loads. It fires every second into
                // dpcTimer_GetData_Tick, which loads the invoices after the status text above has
                // been shown.
                dpcTimer_GetData = new DispatcherTimer();
                dpcTimer_GetData.Tick += new EventHandler(dpcTimer_GetData_Tick);
                dpcTimer_GetData.Interval = new TimeSpan(0, 0, 1);
                dpcTimer_GetData.Start();
            });
            CloseCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowBrowserCur.Close();
            });
            // The three export buttons share ExportDetail and differ only in the code they pass:
            // "1", "2" or "0" for the generic export.
            ExportMisaCommand = new RelayCommand<object>((p) => { return true; }, (p) => { ExportDetail("1"); });
            ExportFastCommand = new RelayCommand<object>((p) => { return true; }, (p) => { ExportDetail("2"); });
            ExportCommand = new RelayCommand<object>((p) => { return true; }, (p) => { ExportDetail("0"); });
            ViewInvoiceCommand = new RelayCommand<object>((p) => { return true; }, (p) => { OpenFile(); });
            RefreshCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // If the shared tax HTTP client is not logged in, a modal login dialog owned by
                // the browser window opens. UcInvoiceViewModel_LoginEvent is hooked to it, and the
                // command returns without refreshing. The refresh below runs only when the client
                // is already logged in.
                if (!BridetraHttpToThue.IsLogin(BridetraHttpToThue.PubBridetraTaxHttpClient))
                {
                    LoginHddtGdtWindow pLoginHddtGdtWindow = new LoginHddtGdtWindow();
                    LoginToTaxViewModel pLoginToTaxViewModel = new LoginToTaxViewModel();
                    pLoginHddtGdtWindow.Viewmodel = pLoginToTaxViewModel;
                    pLoginHddtGdtWindow.DataContext = pLoginToTaxViewModel;
                    ((LoginToTaxViewModel)pLoginHddtGdtWindow.Viewmodel).LoginEvent += UcInvoiceViewModel_LoginEvent;
                    pLoginHddtGdtWindow.Owner = WindowBrowserCur;
                    pLoginHddtGdtWindow.ShowInTaskbar = false;
                    pLoginHddtGdtWindow.ShowDialog();
                    return;
                }
                // Select has a side effect here, and the final ToList forces it to run. The first
                // ToList copies only the list, not the invoices, so setting IsSelected changes the
                // same objects that ListData holds.
                ListData.ToList().Select(S => { S.IsSelected = true; return S; }).ToList();
                // ListSource is replaced before the download so that the rows it fills start from
                // an empty collection.
                ListSource = new ObservableCollection<Invoice>();
                DownloadFile(".xml", "");
            });
            #endregion
            #region Select
            // Sets up both dropdowns of the select window, picks defaults for them, and builds a
            // timestamped output file name. Any exception is logged and the window stays as far as
            // it got.
            LoadedSelectWindowCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                try
                {
                    WindowSelectCur = p as ExportSelectWindow;
                    // Export types come from the PhanLoai entries of group "LOAI_BK_EXPORT". The
                    // dropdown does not allow an empty choice and is not a lookup field.
                    ListLoaiBk = new ObservableCollection<PhanLoai>(PhanLoaiModel.Instance.GetListModel_ByMaNhom("LOAI_BK_EXPORT"));
                    WindowSelectCur.cbLoaiBk.TableName = PublicVariable.BridetraEnumListName.PhanLoai;
                    WindowSelectCur.cbLoaiBk.ListLookup = ListLoaiBk;
                    WindowSelectCur.cbLoaiBk.SelectedLookup = SelectedLoaiBk;
                    WindowSelectCur.cbLoaiBk.IsAllowEmpty = false;
                    WindowSelectCur.cbLoaiBk.IsLookUp = false;
                    WindowSelectCur.cbLoaiBk.ShowDataDefault(SelectedLoaiBk, ListLoaiBk);

                    WindowSelectCur.cbLoaiBkCt.TableName = PublicVariable.BridetraEnumListName.PhanLoai;
                    WindowSelectCur.cbLoaiBkCt.ListLookup = ListLoaiBkCt;
                    WindowSelectCur.cbLoaiBkCt.SelectedLookup = SelectedLoaiBkCt;
                    WindowSelectCur.cbLoaiBkCt.IsAllowEmpty = false;
                    WindowSelectCur.cbLoaiBkCt.IsLookUp = false;
                    WindowSelectCur.cbLoaiBkCt.ShowDataDefault(SelectedLoaiBkCt, ListLoaiBkCt);
                    // An Id_Loai_Bk supplied by the window wins, and "0" means none was supplied.
                    // Otherwise the id saved by ChapNhanCommand under "id_loai_pmkt_export" is
                    // used. If no entry has that id, FirstOrDefault leaves SelectedLoaiBk null,
                    // and ChapNhanCommand then refuses to export.
                    if (!WindowSelectCur.Id_Loai_Bk.Equals("0"))
                    {
                        SelectedLoaiBk = ListLoaiBk.Where(x => x.Id.Equals(WindowSelectCur.Id_Loai_Bk)).FirstOrDefault();
                    }
                    else
                    {
                        string selId = BridetraLibrary.ReadValueFromXmlFile("id_loai_pmkt_export");
                        if (!string.IsNullOrEmpty(selId) && !selId.Equals("0"))
                        {
                            SelectedLoaiBk = ListLoaiBk.Where(x => x.Id.Equals(selId)).FirstOrDefault();
                        }
                    }
                    // The first kind of statement is the default.
                    if (ListLoaiBkCt.Count > 0) { SelectedLoaiBkCt = ListLoaiBkCt.FirstOrDefault(); }
                    // Starts from the saved folder, or the "xls" folder under the current
                    // directory, and creates it if needed before a file name is put in it.
                    Path_Save_File = BridetraLibrary.ReadValueFromXmlFile("SelectedPath");
                    if (string.IsNullOrEmpty(Path_Save_File))
                    {
                        Path_Save_File = Environment.CurrentDirectory + "\\xls";
                    }
                    if (!Directory.Exists(Path_Save_File))
                    {
                        Directory.CreateDirectory(Path_Save_File);
                    }

                    // The file name uses DateTime.Now.ToString() for the current culture with '/',
                    // spaces and ':' removed, so a time part "9:05:01" becomes "90501". Separators
                    // such as '.' or '-' stay in the name.
                    Path_Save_File = string.Format("{0}\\bkct{1}.xlsx", Path_Save_File, DateTime.Now.ToString().Replace("/", "").Replace(" ", "").Replace(":", ""));
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile("LoadedSelectWindowCommand: " + ex.ToString(), "");
                }
            });
            // Checks the path, the export type and the statement kind in that order, and stops at
            // the first missing one with a warning. The chosen type id is saved before the export
            // so that the next select window picks it again.
            ChapNhanCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (string.IsNullOrEmpty(Path_Save_File))
                {
                    MessageBox.Show("Bạn cần chọn đường dẫn lưu File kết xuất!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (SelectedLoaiBk == null)
                {
                    MessageBox.Show("Bạn cần chọn phần mềm kế toán cần kết xuất!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (SelectedLoaiBkCt == null)
                {
                    MessageBox.Show("Bạn cần chọn loại bảng kê cần kết xuất!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                BridetraLibrary.SaveValueToXmlFile("id_loai_pmkt_export", SelectedLoaiBk.Id);
                ExportExcel();
            });
            SelectFolderCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                // The dialog opens in the folder of the current output file, or in its default
                // location when there is none.
                System.Windows.Forms.FolderBrowserDialog fldrDialog = new System.Windows.Forms.FolderBrowserDialog();
                fldrDialog.ShowNewFolderButton = true;
                fldrDialog.Description = "Chon thu muc luu file ket xuat";
                fldrDialog.SelectedPath = string.IsNullOrEmpty(Path_Save_File) ? "" : Path.GetDirectoryName(Path_Save_File);
                // On OK the chosen folder is used and saved as "SelectedPath", the same key the
                // select window reads on load. It is stored as a folder, without the file name
                // added below.
                if (fldrDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Path_Save_File = fldrDialog.SelectedPath;
                    BridetraLibrary.SaveValueToXmlFile("SelectedPath", Path_Save_File);
                }
                else if (!string.IsNullOrEmpty(Path_Save_File))
                {
                    // Cancelled: the file name chosen before stays as it is.
                    return;
                }

                // Reached with an empty path only on OK with no folder, or on cancel with no
                // earlier path; both fall back to the "xls" folder.
                if (string.IsNullOrEmpty(Path_Save_File))
                {
                    Path_Save_File = Environment.CurrentDirectory + "\\xls";
                    if (!Directory.Exists(Path_Save_File))
                    {
                        Directory.CreateDirectory(Path_Save_File);
                    }
                }
                // Path_Save_File is a folder here; the file name is built in it.
                Path_Save_File = string.Format("{0}\\bkct{1}.xlsx", Path_Save_File, DateTime.Now.ToString().Replace("/", "").Replace(" ", "").Replace(":", ""));
            });

            // Closes only the select window; the browser window stays open.
            HuyBoCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                WindowSelectCur.Close();
            });
            OpenDmDtCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                string sPath = Environment.CurrentDirectory + "\\dmdt.xltx";
                FileInfo fi = new FileInfo(sPath);
                // Opens the catalogue template with its associated program (through the shell, as
                // .NET does not by default); nothing happens if the template is missing.
                if (fi.Exists) { Process.Start(new ProcessStartInfo(sPath) { UseShellExecute = true }); }
            });
            // The same as OpenDmDtCommand, for the dmvt.xltx template.
            OpenDmVtCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                string sPath = Environment.CurrentDirectory + "\\dmvt.xltx";
                FileInfo fi = new FileInfo(sPath);
                if (fi.Exists) { Process.Start(new ProcessStartInfo(sPath) { UseShellExecute = true }); }
            });
            // GetTableExcel returns null when it produces no table. The sheet's column 1 holds the
            // code and column 2 the name; column 0 is ignored.
            AddDmDtCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                DataTable tab = GetTableExcel("dmdt");
                if (tab != null)
                {
                    try
                    {
                        // A table with one row or fewer is treated as empty. The loop below still
                        // goes through every row, including row 0.
                        if (tab.Rows.Count <= 1)
                        {
                            MessageBox.Show("Bảng Excel không có dữ liệu!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        int nAccept = 0;
                        foreach (DataRow Row in tab.Rows)
                        {
                            // Cells are trimmed before newlines are removed, so a newline inside a
                            // cell is dropped but spaces around it stay.
                            string tenDt = Row[2].ToString().Trim();
                            tenDt = tenDt.Replace("\n", "");
                            string maDt = Row[1].ToString().Trim();
                            maDt = maDt.Replace("\n", "");
                            try
                            {
                                if (!string.IsNullOrEmpty(maDt) && !string.IsNullOrEmpty(tenDt))
                                {
                                    // When _Loai_Ra_Vao is "V", the sheet name is matched against
                                    // the seller name and the code goes into MNCCap; otherwise it
                                    // is matched against the buyer name and goes into MKHang.
                                    // Matching ignores case and the invoice name's outer spaces.
                                    // For example, " Abc Co " matches a cell "ABC Co".
                                    if (_Loai_Ra_Vao.Equals("V"))
                                    {
                                        ListSource.Where(S => (S.Ten_Nban ?? "").ToLower().Trim().Equals(tenDt.ToLower())).Select(S =>
                                        {
                                            // nAccept counts matched invoice rows, not sheet rows,
                                            // so one sheet row that matches three invoices adds 3.
                                            // ToList forces this Select with side effects to run.
                                            nAccept += 1;
                                            S.MNCCap = maDt;
                                            return S;
                                        }).ToList();
                                    }
                                    else
                                    {
                                        ListSource.Where(S => (S.Ten_Nmua ?? "").ToLower().Trim().Equals(tenDt.ToLower())).Select(S =>
                                        {
                                            nAccept += 1;
                                            S.MKHang = maDt;
                                            return S;
                                        }).ToList();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A row that throws is logged with its code and name and skipped,
                                // and the loop goes on with the next row.
                                BridetraLibrary.CreateLogFile(maDt + "-" + tenDt + "\n" + ex.ToString(), "");
                            }
                        }
                        if (nAccept == 0)
                        {
                            MessageBox.Show("Không có mã nào tương thích!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            MessageBox.Show(string.Format("Đã cập nhật được {0} dòng dũ liệu từ danh mục tải lên!", nAccept), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors outside the per-row try, such as reading Rows, are logged and
                        // reported as a faulty Excel file.
                        BridetraLibrary.CreateLogFile("AddDmDtCommand\n" + ex.ToString(), "");
                        MessageBox.Show("File Excel có lỗi, vui lòng liên hệ nhà cung cấp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("Không có dòng nào dữ liệu nào trong File Excel!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            });
            // Column 1 holds the code, 2 the item name, and 3, 4 and 5 the stock, revenue and cost
            // accounts. Only the revenue and cost accounts are lowercased. Unlike the partner
            // sheet, there is no per-row catch, so a sheet with fewer than six columns stops the
            // whole import at its first row.
            AddDmVtCommand = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                DataTable tab = GetTableExcel("dmvt");
                if (tab != null)
                {
                    string sErr = "";
                    try
                    {
                        if (tab.Rows.Count <= 1)
                        {
                            MessageBox.Show("Bảng Excel không có dữ liệu!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        int nAccept = 0;
                        foreach (DataRow Row in tab.Rows)
                        {

                            string ten = Row[2].ToString().Trim();
                            ten = ten.Replace("\n", "");
                            // Keeps every name read so far, so the log written on failure shows
                            // which row was being processed.
                            sErr = sErr + "\nten:" + ten;
                            string ma = Row[1].ToString().Trim();
                            ma = ma.Replace("\n", "");
                            string tkvt = Row[3].ToString().Trim();
                            tkvt = tkvt.Replace("\n", "");
                            string tkdt = Row[4].ToString().ToLower().Trim();
                            tkdt = tkdt.Replace("\n", "");
                            string tkgv = Row[5].ToString().ToLower().Trim();
                            tkgv = tkgv.Replace("\n", "");
                            if (!string.IsNullOrEmpty(ma) && !string.IsNullOrEmpty(ten))
                            {
                                // Rows with an empty THHDVu are skipped. The code always
                                // overwrites MHHDVu, but an empty account cell keeps the row's
                                // current account. Rows already updated before an exception keep
                                // their new values.
                                ListSource.Where(S => !string.IsNullOrEmpty(S.THHDVu) && S.THHDVu.ToLower().Trim().Equals(ten.ToLower())).Select(S =>
                                {
                                    nAccept += 1;
                                    S.MHHDVu = ma;
                                    S.TkVt = (string.IsNullOrEmpty(tkvt)) ? S.TkVt : tkvt;
                                    S.TkDt = (string.IsNullOrEmpty(tkdt)) ? S.TkDt : tkdt;
                                    S.TkGv = (string.IsNullOrEmpty(tkgv)) ? S.TkGv : tkgv;
                                    return S;
                                }).ToList();
                            }
                        }
                        if (nAccept == 0)
                        {
                            MessageBox.Show("Không có mã nào tương thích!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            MessageBox.Show(string.Format("Đã cập nhật được {0} dòng dũ liệu từ danh mục tải lên!", nAccept), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The log lists every name read before the failure, followed by the
                        // exception.
                        BridetraLibrary.CreateLogFile(sErr + "\n" + ex.ToString(), "");
                        MessageBox.Show("File Excel có lỗi, vui lòng liên hệ nhà cung cấp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("Không có dòng nào dữ liệu nào trong File Excel!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            });
            #endregion
        }
    }
}
