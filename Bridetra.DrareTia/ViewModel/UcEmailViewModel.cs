using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.Lib;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.DrareTia.ViewModel
{
    /// <summary>
    /// The invoice inbox of the current company: receives the mails sent to the company's
    /// receiving address (POP3; server and account in the settings pop3_server, pop3_port,
    /// pop3_user, pop3_password), keeps each mail with its XML/PDF attachments (Email table, the
    /// message itself under Email\&lt;company&gt;), shows them as UcButtonEmail rows with their
    /// status, and reads the attached invoice into the invoice list (Invoice table).
    /// </summary>
    public class UcEmailViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region Constants

        /// <summary>
        /// Keys of the settings file read through ReadValueFromXmlFile. The password is stored
        /// encrypted.
        /// </summary>
        public const string KeyPop3Server = "pop3_server";
        public const string KeyPop3Port = "pop3_port";
        public const string KeyPop3User = "pop3_user";
        public const string KeyPop3Password = "pop3_password";

        /// <summary>
        /// Nguon_Hoa_Don of an invoice read from a received mail.
        /// </summary>
        public const int NguonHoaDonEmail = 1;

        /// <summary>
        /// Nguon_Hoa_Don of an invoice whose file the user added by hand (the rows the user may
        /// delete).
        /// </summary>
        public const int NguonHoaDonThuCong = 2;

        #endregion Constants

        #region Commands

        public ICommand LoadedWindowCommand { get; set; }
        public ICommand ReceivedEmailCommand { get; set; }
        public ICommand FilterCommand { get; set; }
        public ICommand ReDownloadEmailCommand { get; set; }
        public ICommand ReSearchInvoiceCommand { get; set; }
        public ICommand ReEmailToInvoiceCommand { get; set; }
        public ICommand DetailAllEmailCommand { get; set; }
        public ICommand SavePdfFileCommand { get; set; }
        public ICommand OpenPdfFileCommand { get; set; }
        public ICommand SaveXmlFileCommand { get; set; }
        public ICommand OpenXmlFileCommand { get; set; }
        public ICommand AddFileCommand { get; set; }

        #endregion Commands

        #region Properties

        private UcEmail _UcMain;
        public UcEmail UcMain
        {
            get => _UcMain;
            set => _UcMain = value;
        }

        private List<Email> _ListEmail = new List<Email>();
        public List<Email> ListEmail
        {
            get => _ListEmail;
            set { _ListEmail = value; OnPropertyChanged("ListEmail"); }
        }

        private readonly List<MyButtonEmail> ListButton = new List<MyButtonEmail>();

        private Email _SelectedEmail;
        public Email SelectedEmail
        {
            get => _SelectedEmail;
            set { _SelectedEmail = value; OnPropertyChanged("SelectedEmail"); }
        }

        private string _EmailReceived;
        public string EmailReceived
        {
            get => _EmailReceived;
            set { _EmailReceived = value; OnPropertyChanged("EmailReceived"); }
        }

        private string _Tim_Kiem;
        public string Tim_Kiem
        {
            get => _Tim_Kiem;
            set { _Tim_Kiem = value; OnPropertyChanged("Tim_Kiem"); }
        }

        private string _StrTongEmail;
        public string StrTongEmail
        {
            get => _StrTongEmail;
            set { _StrTongEmail = value; OnPropertyChanged("StrTongEmail"); }
        }

        private string _ProcessDetail;
        public string ProcessDetail
        {
            get => _ProcessDetail;
            set { _ProcessDetail = value; OnPropertyChanged("ProcessDetail"); }
        }

        /// <summary>
        /// The last job started. The receive, re-read and add-file commands check IsBusy so that
        /// two jobs do not save the same mails at once.
        /// </summary>
        private BackgroundWorker Worker;

        /// <summary>
        /// The folder the received messages are kept in, one .eml per mail.
        /// </summary>
        private static string FolderEmail
        {
            // This is read again on each use, so it follows a change of current company.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Email", PubIdCompanyCurrent.ToString()); }
        }

        /// <summary>
        /// Shared by all companies. Each mail gets a subfolder named after its id.
        /// </summary>
        private static string FolderTemp
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", "Email"); }
        }

        #endregion Properties

        public UcEmailViewModel()
        {
            LoadedWindowCommand = new RelayCommand<UserControl>(
                (p) => { return p != null; },
                (p) =>
                {
                    // Loaded runs again each time the tab is shown; the list is set up once.
                    if (UcMain != null) return;
                    UcMain = p as UcEmail;
                    EmailReceived = PubEmailRecevedInvoice;
                    ShowEmail(null);
                    LoadListEmail();
                });

            ReceivedEmailCommand = new RelayCommand<object>(
                (p) => { return Worker == null || !Worker.IsBusy; },
                (p) =>
                {
                    ReceivedEmail(null);
                });

            ReDownloadEmailCommand = new RelayCommand<object>(
                (p) => { return SelectedEmail != null && (Worker == null || !Worker.IsBusy); },
                (p) =>
                {
                    ReDownloadEmail(SelectedEmail);
                });

            FilterCommand = new RelayCommand<object>(
                (p) => { return true; },
                (p) =>
                {
                    FilterEmail();
                });

            DetailAllEmailCommand = new RelayCommand<object>(
                (p) => { return true; },
                (p) =>
                {
                    Tim_Kiem = "";
                    FilterEmail();
                });

            ReSearchInvoiceCommand = new RelayCommand<object>(
                (p) => { return ListEmail.Count > 0 && (Worker == null || !Worker.IsBusy); },
                (p) =>
                {
                    // Every mail with an attachment is checked again against the current company.
                    RunWorkerEmail(ListEmail.Where(x => x.IsActive && HasFile(x)).ToList(), false);
                });

            ReEmailToInvoiceCommand = new RelayCommand<object>(
                (p) => { return ListEmail.Count > 0 && (Worker == null || !Worker.IsBusy); },
                (p) =>
                {
                    // The mails whose invoice is not in the list yet.
                    RunWorkerEmail(ListEmail.Where(x => x.IsActive && HasFile(x) && !x.IsToInvoice).ToList(), true);
                });

            SavePdfFileCommand = new RelayCommand<object>(
                (p) => { return SelectedEmail != null; },
                (p) =>
                {
                    SaveFile(SelectedEmail, ".pdf");
                });

            SaveXmlFileCommand = new RelayCommand<object>(
                (p) => { return SelectedEmail != null; },
                (p) =>
                {
                    SaveFile(SelectedEmail, ".xml");
                });

            OpenPdfFileCommand = new RelayCommand<object>(
                (p) => { return SelectedEmail != null; },
                (p) =>
                {
                    OpenFile(SelectedEmail, ".pdf");
                });

            OpenXmlFileCommand = new RelayCommand<object>(
                (p) => { return SelectedEmail != null; },
                (p) =>
                {
                    OpenFile(SelectedEmail, ".xml");
                });

            AddFileCommand = new RelayCommand<object>(
                (p) => { return Worker == null || !Worker.IsBusy; },
                (p) =>
                {
                    AddFile(SelectedEmail);
                });
        }

        #region Mail list

        /// <summary>
        /// Reads the company's mails from the database, then shows one row per active mail.
        /// </summary>
        private void LoadListEmail()
        {
            // The refresh button and attachment panels stay disabled until the list has been read.
            SetStatus(true);
            ProcessDetail = "Đang lấy danh sách email...";
            new Thread(new ThreadStart(delegate
            {
                List<Email> list = new List<Email>();
                try
                {
                    list = EmailModel.Instance.GetListModel(PubIdCompanyCurrent);
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
                // The rows are UI elements, so they are built on the dispatcher. A failed read is
                // logged and shows an empty list.
                UcMain.Dispatcher.Invoke(new Action(() =>
                {
                    ListEmail = list;
                    // The rows are cleared before the rebuild so a reload never doubles them.
                    ListButton.Clear();
                    UcMain.spnListEmail.Children.Clear();
                    // Deleted mails (IsActive false) stay in ListEmail but get no row.
                    foreach (Email mail in ListEmail.Where(x => x.IsActive))
                    {
                        AddButtonEmail(mail, false);
                    }
                    FilterEmail();
                    SetStatus(false);
                    ProcessDetail = "";
                }));
            }))
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Adds the row of a mail (on top when isFirst) and hooks its events.
        /// </summary>
        private void AddButtonEmail(Email mail, bool isFirst)
        {
            UcButtonEmail button = new UcButtonEmail { Tag = mail };
            SetEnableButton(button.Viewmodel, mail);
            button.Viewmodel.ShowPropertiesEvent += UcButtonEmail_ShowPropertiesEvent;
            button.Viewmodel.ReDownloadEvent += UcButtonEmail_ReDownloadEvent;
            button.Viewmodel.ReLoadInvoiceEvent += UcButtonEmail_ReLoadInvoiceEvent;
            button.Viewmodel.ViewInvoiceEvent += UcButtonEmail_ViewInvoiceEvent;
            button.Viewmodel.DeleteEvent += UcButtonEmail_DeleteEvent;
            button.Viewmodel.ForwardEvent += UcButtonEmail_ForwardEvent;
            button.Viewmodel.SaveFilePdfEvent += UcButtonEmail_SaveFilePdfEvent;
            button.Viewmodel.SaveFileXmlEvent += UcButtonEmail_SaveFileXmlEvent;
            button.Viewmodel.ManualDownloadEvent += UcButtonEmail_ManualDownloadEvent;

            // Each row is wrapped in a Grid. The highlight (Background) and the filter
            // (Visibility) are set on the wrapper.
            Grid grid = new Grid();
            grid.Children.Add(button);
            if (isFirst)
            {
                UcMain.spnListEmail.Children.Insert(0, grid);
            }
            else
            {
                UcMain.spnListEmail.Children.Add(grid);
            }
            // The mail id stored here is how the row is found again on refresh and delete.
            ListButton.Add(new MyButtonEmail(ListButton.Count, mail.Id_Email, button, grid));
        }

        private static void SetEnableButton(UcButtonEmailViewModel viewmodel, Email mail)
        {
            // A manual mail has no copy on the POP3 server, so it cannot be downloaded again.
            viewmodel.EnReDownload = !mail.IsManual;
            viewmodel.EnManualDownload = true;
            viewmodel.EnLoadInvoice = HasFile(mail);
            viewmodel.EnViewInvoice = HasFile(mail);
            viewmodel.EnSaveFilePdf = !string.IsNullOrEmpty(mail.PdfFileBase64);
            viewmodel.EnSaveFileXml = !string.IsNullOrEmpty(mail.XmlFileBase64);
            viewmodel.EnDelete = true;
        }

        /// <summary>
        /// Shows the changed state of a mail: its row (added when new) and, when it is the mail
        /// shown, its details.
        /// </summary>
        private void RefreshEmail(Email mail)
        {
            // Records are matched by Id_Email. A new record goes on top, like its new row.
            Email old = ListEmail.FirstOrDefault(x => x.Id_Email == mail.Id_Email);
            if (old == null)
            {
                ListEmail.Insert(0, mail);
            }
            else
            {
                ListEmail[ListEmail.IndexOf(old)] = mail;
            }

            MyButtonEmail myButton = ListButton.FirstOrDefault(x => x.Id_Email == mail.Id_Email);
            if (myButton == null)
            {
                // An inactive record gets no row.
                if (mail.IsActive)
                {
                    AddButtonEmail(mail, true);
                }
            }
            else
            {
                // The Tag is replaced so the filter and the row's events see the new record.
                myButton.MyButton.Tag = mail;
                UcButtonEmailViewModel viewmodel = myButton.MyButton.Viewmodel;
                SetEnableButton(viewmodel, mail);
                // The status is only drawn once the row's control has loaded.
                if (viewmodel.UcMain != null)
                {
                    viewmodel.StatusCur = viewmodel.GetStatusEmail(mail);
                    viewmodel.ShowStatusEmail();
                }
            }
            if (SelectedEmail != null && SelectedEmail.Id_Email == mail.Id_Email)
            {
                ShowEmail(mail);
            }
            // This counts every active mail, not only the filtered ones, until FilterEmail runs
            // again.
            StrTongEmail = string.Format("Tổng số: {0} email", ListEmail.Count(x => x.IsActive));
        }

        /// <summary>
        /// Shows the rows whose sender or subject holds the search text (all rows when it is
        /// empty).
        /// </summary>
        private void FilterEmail()
        {
            // The match ignores case through ToLower on both sides.
            string sTimKiem = (Tim_Kiem ?? "").Trim().ToLower();
            int nCount = 0;
            foreach (MyButtonEmail myButton in ListButton)
            {
                Email mail = myButton.MyButton.Tag as Email;
                // A row whose Tag is not an Email is always hidden.
                bool isShow = mail != null && (string.IsNullOrEmpty(sTimKiem)
                    || (mail.From_Email ?? "").ToLower().Contains(sTimKiem)
                    || (mail.Subject ?? "").ToLower().Contains(sTimKiem));
                myButton.MyGrid.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                if (isShow) nCount++;
            }
            StrTongEmail = string.Format("Tổng số: {0} email", nCount);
        }

        /// <summary>
        /// Shows a mail on the right: subject, sender, date, the message body and its attachments.
        /// null clears the panel.
        /// </summary>
        private void ShowEmail(Email mail)
        {
            SelectedEmail = mail;
            foreach (MyButtonEmail myButton in ListButton)
            {
                myButton.MyGrid.Background = mail != null && myButton.Id_Email == mail.Id_Email ? GetBrushSelected() : Brushes.Transparent;
            }

            UcMain.txtSubject.Text = mail?.Subject ?? "";
            UcMain.txtEmail_From.Text = mail?.From_Email ?? "";
            UcMain.txtDateReceived.Text = mail == null ? "" : BridetraLibrary.DateTimeToShortString(mail.DateReceived);

            string html = "<html><body></body></html>";
            if (mail != null)
            {
                // The body comes from the stored .eml. A missing or unreadable file shows an empty
                // page, and the error is logged.
                string fileEml = GetFileEml(mail.Id_Email);
                if (File.Exists(fileEml))
                {
                    try
                    {
                        MimeMessage message = MimeMessage.Load(fileEml);
                        // A plain-text body is HTML-encoded inside <pre>, with a UTF-8 meta tag so
                        // Vietnamese text displays correctly.
                        html = message.HtmlBody ?? string.Format("<html><head><meta charset=\"utf-8\"></head><body><pre>{0}</pre></body></html>", WebUtility.HtmlEncode(message.TextBody ?? ""));
                    }
                    catch (Exception ex)
                    {
                        BridetraLibrary.CreateLogFile(ex.ToString());
                    }
                }
            }
            // This is always called, so the body of the previous mail never stays on screen.
            UcMain.wbContent.NavigateToString(html);

            bool isPdf = mail != null && !string.IsNullOrEmpty(mail.PdfFileBase64);
            bool isXml = mail != null && !string.IsNullOrEmpty(mail.XmlFileBase64);
            UcMain.lblPdfFileName.Text = isPdf ? mail.PdfFileName : "";
            UcMain.lblXmlFileName.Text = isXml ? mail.XmlFileName : "";
            UcMain.spnPdf.Visibility = isPdf ? Visibility.Visible : Visibility.Collapsed;
            UcMain.spnXml.Visibility = isXml ? Visibility.Visible : Visibility.Collapsed;
            // A PDF without its XML offers to add the XML; a mail without any file offers to add one.
            UcMain.btnAddFile0.Visibility = isPdf && !isXml ? Visibility.Visible : Visibility.Collapsed;
            UcMain.grdAttachAddFile.Visibility = !isPdf && !isXml ? Visibility.Visible : Visibility.Collapsed;
        }

        private static Brush GetBrushSelected()
        {
            try
            {
                // The colour comes from the settings. An empty or unparsable value falls back to
                // LightBlue.
                if (!string.IsNullOrEmpty(PubColorGridSelectedRow))
                {
                    return new BrushConverter().ConvertFromString(PubColorGridSelectedRow) as Brush;
                }
            }
            catch
            {
            }
            return Brushes.LightBlue;
        }

        private void SetStatus(bool isStart)
        {
            UcMain.grdProBarMain.Visibility = isStart ? Visibility.Visible : Visibility.Collapsed;
            UcMain.btnRefresh.IsEnabled = !isStart;
            UcMain.grdAttach.IsEnabled = !isStart;
            UcMain.grdAttachAddFile.IsEnabled = !isStart;
            UcMain.grdProBarFile.Visibility = isStart ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion Mail list

        #region Events of UcButtonEmail

        private void UcButtonEmail_ShowPropertiesEvent(object sender, EventArgs e)
        {
            ShowEmail(sender as Email);
        }

        private void UcButtonEmail_ReDownloadEvent(object sender, EventArgs e)
        {
            ReDownloadEmail(sender as Email);
        }

        private void UcButtonEmail_ReLoadInvoiceEvent(object sender, EventArgs e)
        {
            Email mail = sender as Email;
            if (mail == null) return;
            RunWorkerEmail(new List<Email> { mail }, true);
        }

        private void UcButtonEmail_ViewInvoiceEvent(object sender, EventArgs e)
        {
            Email mail = sender as Email;
            if (mail == null) return;
            OpenFile(mail, !string.IsNullOrEmpty(mail.XmlFileBase64) ? ".xml" : ".pdf");
        }

        private void UcButtonEmail_DeleteEvent(object sender, EventArgs e)
        {
            Email mail = sender as Email;
            if (mail == null) return;
            if (MessageBox.Show(string.Format("Bạn có chắc chắn muốn xóa email \"{0}\" không?", mail.Subject), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            // If the database delete fails, the record, its row and the panel stay as they are.
            if (!EmailModel.Instance.DeleteModel(mail.Id_Email))
            {
                MessageBox.Show("Không xóa được email!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // The record stays in ListEmail as inactive. Only its row is removed.
            mail.IsActive = false;
            MyButtonEmail myButton = ListButton.FirstOrDefault(x => x.Id_Email == mail.Id_Email);
            if (myButton != null)
            {
                UcMain.spnListEmail.Children.Remove(myButton.MyGrid);
                ListButton.Remove(myButton);
            }
            if (SelectedEmail != null && SelectedEmail.Id_Email == mail.Id_Email)
            {
                ShowEmail(null);
            }
            FilterEmail();
        }

        private void UcButtonEmail_ForwardEvent(object sender, EventArgs e)
        {
            Email mail = sender as Email;
            if (mail == null) return;
            // An empty answer means the dialog was cancelled, and nothing is sent.
            string emailTo = ShowInputEmail();
            if (string.IsNullOrEmpty(emailTo)) return;
            if (!BridetraLibrary.IsValidEmail(emailTo))
            {
                MessageBox.Show("Địa chỉ email không hợp lệ!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            try
            {
                ForwardEmail(mail, emailTo);
                MessageBox.Show("Đã chuyển tiếp email!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
                MessageBox.Show("Không chuyển tiếp được email!\n" + ex.Message, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void UcButtonEmail_SaveFilePdfEvent(object sender, EventArgs e)
        {
            SaveFile(sender as Email, ".pdf");
        }

        private void UcButtonEmail_SaveFileXmlEvent(object sender, EventArgs e)
        {
            SaveFile(sender as Email, ".xml");
        }

        private void UcButtonEmail_ManualDownloadEvent(object sender, EventArgs e)
        {
            AddFile(sender as Email);
        }

        #endregion Events of UcButtonEmail

        #region Receive

        /// <summary>
        /// Receives the new mails of the company's address (onlyEmail null), or that one mail
        /// again, and reads their invoices into the invoice list.
        /// </summary>
        private void ReceivedEmail(Email onlyEmail)
        {
            // Both checks run on the UI thread before any connection is made.
            if (string.IsNullOrEmpty(PubEmailRecevedInvoice))
            {
                MessageBox.Show("Công ty chưa có địa chỉ email nhận hóa đơn!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (string.IsNullOrEmpty(BridetraLibrary.ReadValueFromXmlFile(KeyPop3Server)))
            {
                MessageBox.Show(string.Format("Chưa thiết lập máy chủ nhận email ({0})!", KeyPop3Server), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            SetStatus(true);
            ProcessDetail = "Đang kết nối máy chủ email...";
            // The known ids are copied on the UI thread, because ListEmail changes there while the
            // worker runs.
            HashSet<string> listIdEmail = new HashSet<string>(ListEmail.Select(x => x.Id_Email));
            Worker = new BackgroundWorker();
            Worker.WorkerReportsProgress = true;
            Worker.DoWork += (s, e) =>
            {
                BackgroundWorker worker = s as BackgroundWorker;
                int nCount = 0;
                // The account name decides whether each message must be checked against the
                // company's address.
                string userMailbox = BridetraLibrary.ReadValueFromXmlFile(KeyPop3User);
                using (Pop3Client client = new Pop3Client())
                {
                    ConnectPop3(client);
                    IList<string> listUid = client.GetMessageUids();
                    for (int i = 0; i < listUid.Count; i++)
                    {
                        // The id joins the company and the POP3 UID. Example: company 12 and UID
                        // "abc" give "12_abc". One mailbox shared by several companies therefore
                        // gives each company its own records.
                        string idEmail = GetIdEmail(PubIdCompanyCurrent, listUid[i]);
                        // In full mode, known ids are skipped. In single-mail mode, every id but
                        // that mail's is skipped.
                        if (onlyEmail != null ? idEmail != onlyEmail.Id_Email : listIdEmail.Contains(idEmail))
                        {
                            continue;
                        }
                        worker.ReportProgress(0, string.Format("Đang tải email {0}/{1}...", i + 1, listUid.Count));
                        // The index i matches listUid[i].
                        MimeMessage message = client.GetMessage(i);
                        // A message for another address is neither stored nor counted. Its id
                        // never enters the known set, so it is downloaded again on every receive.
                        if (!IsEmailToCompany(message, PubEmailRecevedInvoice, userMailbox))
                        {
                            continue;
                        }
                        Directory.CreateDirectory(FolderEmail);
                        // The .eml is written before the record is read, overwriting an earlier
                        // copy.
                        message.WriteTo(GetFileEml(idEmail));

                        Email mail = ReadMessageToEmail(message, idEmail, PubIdCompanyCurrent);
                        if (onlyEmail != null)
                        {
                            // Keeping IsToInvoice means re-reading an already kept invoice does
                            // not mark it as a duplicate.
                            mail.IsToInvoice = onlyEmail.IsToInvoice;
                        }
                        ReadEmailToInvoice(mail, true);
                        // The record is saved after the invoice read, so the flags set by that
                        // read are stored.
                        EmailModel.Instance.InsertUpdateData(PubAccountCurrent.IsProMax, mail);
                        nCount++;
                        // The record reaches RefreshEmail on the UI thread through
                        // ProgressChanged.
                        worker.ReportProgress(0, mail);
                    }
                    client.Disconnect(true);
                }
                // An exception ends the loop and arrives as e.Error. Mails saved before it stay
                // saved.
                e.Result = nCount;
            };
            Worker.ProgressChanged += Worker_ProgressChanged;
            Worker.RunWorkerCompleted += (s, e) =>
            {
                SetStatus(false);
                // The filter is applied again to the rows added during the receive.
                FilterEmail();
                if (e.Error != null)
                {
                    BridetraLibrary.CreateLogFile(e.Error.ToString());
                    ProcessDetail = "";
                    MessageBox.Show("Không nhận được email!\n" + e.Error.Message, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                ProcessDetail = string.Format("Đã nhận {0} email", e.Result);
                // In single-mail mode, zero received means the UID is gone from the server, or its
                // message was not for the company.
                if (onlyEmail != null && (int)e.Result == 0)
                {
                    MessageBox.Show("Email không còn trên máy chủ!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            };
            Worker.RunWorkerAsync();
        }

        private void ReDownloadEmail(Email mail)
        {
            if (mail == null) return;
            if (mail.IsManual)
            {
                MessageBox.Show("Email thêm thủ công không tải lại được từ máy chủ!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            ReceivedEmail(mail);
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A string in UserState is progress text. An Email is a record to show.
            if (e.UserState is string)
            {
                ProcessDetail = e.UserState as string;
                return;
            }
            Email mail = e.UserState as Email;
            if (mail != null)
            {
                RefreshEmail(mail);
            }
        }

        /// <summary>
        /// Reads the invoices of the mails again (isToInvoice: and puts them into the invoice
        /// list), keeping the result on each mail.
        /// </summary>
        private void RunWorkerEmail(List<Email> list, bool isToInvoice)
        {
            if (list.Count == 0)
            {
                MessageBox.Show("Không có email nào cần xử lý!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            SetStatus(true);
            Worker = new BackgroundWorker();
            Worker.WorkerReportsProgress = true;
            Worker.DoWork += (s, e) =>
            {
                BackgroundWorker worker = s as BackgroundWorker;
                List<MyResultReadPdfToInvoice> listResult = new List<MyResultReadPdfToInvoice>();
                int dem = 0;
                foreach (Email mail in list)
                {
                    dem++;
                    worker.ReportProgress(0, string.Format("Đang đọc hóa đơn của email {0}/{1}...", dem, list.Count));
                    // A failure in a read or save ends the loop, and the error is reported in
                    // RunWorkerCompleted.
                    bool bResult = ReadEmailToInvoice(mail, isToInvoice);
                    EmailModel.Instance.InsertUpdateData(PubAccountCurrent.IsProMax, mail);
                    listResult.Add(new MyResultReadPdfToInvoice(bResult, mail.Id_Email));
                    worker.ReportProgress(0, mail);
                }
                e.Result = listResult;
            };
            Worker.ProgressChanged += Worker_ProgressChanged;
            Worker.RunWorkerCompleted += (s, e) =>
            {
                SetStatus(false);
                if (e.Error != null)
                {
                    BridetraLibrary.CreateLogFile(e.Error.ToString());
                    ProcessDetail = "";
                    MessageBox.Show("Quá trình đọc hóa đơn gặp lỗi!\n" + e.Error.Message, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                List<MyResultReadPdfToInvoice> listResult = e.Result as List<MyResultReadPdfToInvoice>;
                // Example: 3 of 5 mails read gives "Đã đọc được 3/5 hóa đơn".
                ProcessDetail = string.Format("Đã đọc được {0}/{1} hóa đơn", listResult.Count(x => x.BResult), listResult.Count);
            };
            Worker.RunWorkerAsync();
        }

        private static void ConnectPop3(Pop3Client client)
        {
            string server = BridetraLibrary.ReadValueFromXmlFile(KeyPop3Server);
            string port = BridetraLibrary.ReadValueFromXmlFile(KeyPop3Port);
            string user = BridetraLibrary.ReadValueFromXmlFile(KeyPop3User);
            string password = BridetraLibrary.DecryptString(BridetraLibrary.ReadValueFromXmlFile(KeyPop3Password));
            if (string.IsNullOrEmpty(user))
            {
                // With no account set, the company's receiving address is used as the login.
                user = PubEmailRecevedInvoice;
            }
            // The default is port 995. SecureSocketOptions.Auto uses SSL on that port, and
            // STARTTLS elsewhere when offered. A non-numeric port throws and ends the receive with
            // an error.
            client.Connect(server, string.IsNullOrEmpty(port) ? 995 : int.Parse(port), SecureSocketOptions.Auto);
            client.Authenticate(user, password);
        }

        /// <summary>
        /// The record id of a received mail: the company and the mail's id on the POP3 server.
        /// </summary>
        public static string GetIdEmail(int idKey_Company, string uid)
        {
            return string.Format("{0}_{1}", idKey_Company, uid);
        }

        private static string GetFileEml(string idEmail)
        {
            // A UID may contain characters that are not valid in file names. GetSafeName replaces
            // them.
            return Path.Combine(FolderEmail, GetSafeName(idEmail) + ".eml");
        }

        /// <summary>
        /// True when the mail was sent to the company's address. A mailbox of the company's own
        /// (account equal to the address, or none set) holds only the company's mails; a shared
        /// mailbox of the domain is sorted by the recipients (To, Cc, Delivered-To, X-Original-To).
        /// </summary>
        public static bool IsEmailToCompany(MimeMessage message, string emailCompany, string userMailbox)
        {
            // The account and address are compared trimmed and case-insensitively.
            if (string.IsNullOrEmpty(userMailbox) || string.Equals(userMailbox.Trim(), (emailCompany ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            IEnumerable<string> listAddress = message.To.Mailboxes.Concat(message.Cc.Mailboxes).Concat(message.Bcc.Mailboxes).Select(x => x.Address)
                .Concat(message.Headers.Where(x => x.Field.Equals("Delivered-To", StringComparison.OrdinalIgnoreCase) || x.Field.Equals("X-Original-To", StringComparison.OrdinalIgnoreCase)).Select(x => x.Value));
            // Header values may carry angle brackets, so "<a@b>" matches "a@b". Bcc is included as
            // well.
            return listAddress.Any(x => (x ?? "").Trim().Trim('<', '>').Equals((emailCompany ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
        }

        #endregion Receive

        #region Mail to invoice

        private static bool HasFile(Email mail)
        {
            return !string.IsNullOrEmpty(mail.XmlFileBase64) || !string.IsNullOrEmpty(mail.PdfFileBase64);
        }

        /// <summary>
        /// The mail record of a received message: sender, subject, date, and its first invoice XML
        /// and PDF (attached, or inside an attached .zip) in Base64. The mail is recognised
        /// (IsIdentify) when it carries any attached file.
        /// </summary>
        public static Email ReadMessageToEmail(MimeMessage message, string idEmail, int idKey_Company)
        {
            Email mail = new Email
            {
                Id_Email = idEmail,
                IdKey_Company = idKey_Company,
                DateReceived = message.Date == DateTimeOffset.MinValue ? DateTime.Now : message.Date.LocalDateTime,
                Subject = message.Subject ?? "",
                From_Email = message.From.Mailboxes.Select(x => x.Address).FirstOrDefault() ?? "",
                IsActive = true,
                IsDownload = true,
                XmlFileName = "",
                PdfFileName = "",
                XmlFileBase64 = "",
                PdfFileBase64 = ""
            };

            // A part counts as a file when it is marked as an attachment or carries a file name,
            // even inline. Any such part sets IsIdentify, even when it is neither XML nor PDF.
            foreach (MimePart part in message.BodyParts.OfType<MimePart>().Where(x => x.IsAttachment || !string.IsNullOrEmpty(x.FileName)))
            {
                mail.IsIdentify = true;
                byte[] data;
                using (MemoryStream stream = new MemoryStream())
                {
                    // DecodeTo removes the transfer encoding, so data holds the file's real bytes.
                    part.Content.DecodeTo(stream);
                    data = stream.ToArray();
                }
                AddFileToEmail(mail, part.FileName ?? "", data);
            }
            return mail;
        }

        /// <summary>
        /// Keeps a file on the mail when it is the first XML or PDF of the mail; a .zip is opened
        /// and its files kept the same way.
        /// </summary>
        public static void AddFileToEmail(Email mail, string fileName, byte[] data)
        {
            // A name without an extension gives "", which matches none of the kinds.
            string extension = Path.GetExtension(fileName).ToLower();
            // Only the first XML and the first PDF are kept. Later ones, including those inside
            // zips, are ignored.
            if (extension == ".xml" && string.IsNullOrEmpty(mail.XmlFileBase64))
            {
                mail.XmlFileName = Path.GetFileName(fileName);
                mail.XmlFileBase64 = Convert.ToBase64String(data);
            }
            else if (extension == ".pdf" && string.IsNullOrEmpty(mail.PdfFileBase64))
            {
                mail.PdfFileName = Path.GetFileName(fileName);
                mail.PdfFileBase64 = Convert.ToBase64String(data);
            }
            else if (extension == ".zip")
            {
                try
                {
                    using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                    {
                        // Entries with an empty Name are folders. A zip inside a zip is opened
                        // through the recursive call.
                        foreach (ZipArchiveEntry entry in zip.Entries.Where(x => !string.IsNullOrEmpty(x.Name)))
                        {
                            using (MemoryStream stream = new MemoryStream())
                            {
                                using (Stream entryStream = entry.Open())
                                {
                                    entryStream.CopyTo(stream);
                                }
                                AddFileToEmail(mail, entry.Name, stream.ToArray());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A damaged zip is logged and skipped. Files taken from it before the error
                    // stay on the mail.
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }
            }
        }

        /// <summary>
        /// The invoice attached to a mail: read from its XML, else from the text of its PDF; null
        /// when the mail has neither or the file cannot be read. It is a purchase invoice
        /// (Loai_Hoa_Don 1) under the mail's id.
        /// </summary>
        public static Invoice ReadInvoiceFromEmail(Email mail, string folderTemp)
        {
            Invoice inv = null;
            // Each mail writes its temporary files in its own subfolder.
            string folder = Path.Combine(folderTemp, GetSafeName(mail.Id_Email));
            Directory.CreateDirectory(folder);
            try
            {
                // The XML is preferred. The PDF is only used when the mail has no XML.
                if (!string.IsNullOrEmpty(mail.XmlFileBase64))
                {
                    string fileXml = Path.Combine(folder, "invoice.xml");
                    File.WriteAllBytes(fileXml, Convert.FromBase64String(mail.XmlFileBase64));
                    // Only the first invoice of the XML is used.
                    inv = BridetraHttpToThue.ReadXmlToListInvoice(fileXml, null).FirstOrDefault();
                }
                else if (!string.IsNullOrEmpty(mail.PdfFileBase64))
                {
                    string filePdf = Path.Combine(folder, "invoice.pdf");
                    File.WriteAllBytes(filePdf, Convert.FromBase64String(mail.PdfFileBase64));
                    string contentPdf = ExtraPdfInvoice.PdfToString(filePdf);
                    string so_Seri = ExtraPdfInvoice.So_Seri(contentPdf);
                    inv = new Invoice
                    {
                        So_Seri = so_Seri,
                        Mau_So = so_Seri.Length > 0 ? so_Seri.Substring(0, 1) : "",
                        So_Hoa_Don = ExtraPdfInvoice.So_Hoa_Don(contentPdf),
                        Ngay_Hoa_Don = ExtraPdfInvoice.Ngay_Hoa_Don(contentPdf),
                        Httt = ExtraPdfInvoice.Httt(contentPdf),
                        Mst_Nban = ExtraPdfInvoice.Mst_Nban(contentPdf),
                        Ten_Nmua = ExtraPdfInvoice.Ten_Nmua(contentPdf),
                        Mst_Nmua = ExtraPdfInvoice.Mst_Nmua(contentPdf),
                        Dchi_Nmua = ExtraPdfInvoice.Dchi_Nmua(contentPdf),
                        Tien_Tthue = ExtraPdfInvoice.Tien_Tthue(contentPdf),
                        Tien_Thue = ExtraPdfInvoice.Tien_Thue(contentPdf),
                        Tong_Tien = ExtraPdfInvoice.Tong_Tien(contentPdf),
                        Tien_Ckkm = ExtraPdfInvoice.Tien_Ckkm(contentPdf),
                        Ma_Tte = "VND",
                        Ty_Gia = 1,
                        PdfFileName = mail.PdfFileName
                    };
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
                inv = null;
            }
            // Without an invoice number, the read counts as failed.
            if (inv == null || string.IsNullOrEmpty(inv.So_Hoa_Don))
            {
                return null;
            }
            inv.Id_Email = mail.Id_Email;
            inv.IdKey_Company = mail.IdKey_Company;
            // Every invoice read from a mail is filed as a purchase (Loai_Hoa_Don 1).
            inv.Loai_Hoa_Don = 1;
            inv.XmlFileName = mail.XmlFileName;
            inv.PdfFileName = mail.PdfFileName;
            inv.InfoInvoiceBan = string.Format("{0} \nĐịa chỉ: {1} \nMã số thuế: {2}", inv.Ten_Nban, inv.Dchi_Nban, inv.Mst_Nban);
            inv.InfoInvoiceMua = string.Format("{0} \nĐịa chỉ: {1} \nMã số thuế: {2}", inv.Ten_Nmua, inv.Dchi_Nmua, inv.Mst_Nmua);
            return inv;
        }

        /// <summary>
        /// The status flags of a mail from its invoice: checked (IsChecked), and the buyer's tax
        /// code equal to the company's (IsCheck_Nmua, hyphens and spaces ignored).
        /// </summary>
        public static void CheckEmail(Email mail, Invoice inv, string mstCompany)
        {
            mail.IsChecked = true;
            // An empty buyer tax code never matches, even when the company's is empty too.
            mail.IsCheck_Nmua = inv != null && NormalizeMst(inv.Mst_Nmua) != "" && NormalizeMst(inv.Mst_Nmua) == NormalizeMst(mstCompany);
        }

        private static string NormalizeMst(string mst)
        {
            // Example: "0101-234 567" becomes "0101234567".
            return (mst ?? "").Replace("-", "").Replace(" ", "").Trim();
        }

        /// <summary>
        /// Reads the mail's invoice, sets the mail's flags and, when isToInvoice and the invoice is
        /// the company's, keeps it in the invoice list: IsToInvoice once kept, IsDuplicate when the
        /// invoice was already in the list before this mail brought it. True when the invoice was
        /// read (and kept, when asked).
        /// </summary>
        private static bool ReadEmailToInvoice(Email mail, bool isToInvoice)
        {
            Invoice inv = ReadInvoiceFromEmail(mail, FolderTemp);
            // The flags are set even when nothing was read: IsChecked true, IsCheck_Nmua false.
            CheckEmail(mail, inv, PubCompanyCurrent?.Ma_So_Thue);
            if (inv == null)
            {
                return false;
            }
            // Without isToInvoice, any read counts as success. With it, an invoice whose buyer is
            // not the company is not kept and counts as a failure.
            if (!isToInvoice || !mail.IsCheck_Nmua)
            {
                return !isToInvoice;
            }
            int result = InvoiceModel.Instance.SaveInvoiceAndCustomer(mail.Id_Email, inv, null, mail.IsManual ? NguonHoaDonThuCong : NguonHoaDonEmail);
            // Results 0 and 1 count as kept. A 1 sets IsDuplicate only on a mail not kept before,
            // so re-reading a kept mail never marks it as a duplicate.
            if (result <= 1)
            {
                mail.IsDuplicate = result == 1 && !mail.IsToInvoice;
                mail.IsToInvoice = true;
                return true;
            }
            return false;
        }

        private static string GetSafeName(string name)
        {
            name = name ?? "";
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                // Each character that is not valid in a file name becomes '_'.
                name = name.Replace(c, '_');
            }
            return name;
        }

        #endregion Mail to invoice

        #region Files

        /// <summary>
        /// Saves the mail's PDF or XML where the user chooses.
        /// </summary>
        private void SaveFile(Email mail, string extension)
        {
            if (mail == null) return;
            string base64 = extension == ".xml" ? mail.XmlFileBase64 : mail.PdfFileBase64;
            string fileName = extension == ".xml" ? mail.XmlFileName : mail.PdfFileName;
            if (string.IsNullOrEmpty(base64))
            {
                MessageBox.Show(string.Format("Email không có file {0}!", extension), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            System.Windows.Forms.SaveFileDialog oSaveFile = new System.Windows.Forms.SaveFileDialog();
            oSaveFile.Filter = extension == ".xml" ? "Xml File|*.xml" : "Pdf File|*.pdf";
            oSaveFile.Title = string.Format("Lưu file hóa đơn {0}", extension);
            oSaveFile.FileName = fileName;
            // The dialog opens in the folder used last, which is saved after each successful
            // write.
            oSaveFile.InitialDirectory = BridetraLibrary.ReadValueFromXmlFile("SelectedPath");
            if (oSaveFile.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            try
            {
                File.WriteAllBytes(oSaveFile.FileName, Convert.FromBase64String(base64));
                BridetraLibrary.SaveValueToXmlFile("SelectedPath", Path.GetDirectoryName(oSaveFile.FileName));
                BridetraLibrary.OpenFolder(Path.GetDirectoryName(oSaveFile.FileName));
            }
            catch (Exception ex)
            {
                // A failed write is logged, and the remembered folder stays unchanged.
                BridetraLibrary.CreateLogFile(ex.ToString());
                MessageBox.Show("Không lưu được file!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Opens the mail's PDF (PDF reader) or XML (invoice view).
        /// </summary>
        private void OpenFile(Email mail, string extension)
        {
            if (mail == null) return;
            string base64 = extension == ".xml" ? mail.XmlFileBase64 : mail.PdfFileBase64;
            if (string.IsNullOrEmpty(base64))
            {
                MessageBox.Show(string.Format("Email không có file {0}!", extension), BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            try
            {
                string folder = Path.Combine(FolderTemp, GetSafeName(mail.Id_Email));
                Directory.CreateDirectory(folder);
                // The XML always goes to invoice.xml. The PDF keeps its own name, made valid for
                // the file system.
                string fileName = Path.Combine(folder, extension == ".xml" ? "invoice.xml" : GetSafeName(string.IsNullOrEmpty(mail.PdfFileName) ? "invoice.pdf" : mail.PdfFileName));
                File.WriteAllBytes(fileName, Convert.FromBase64String(base64));
                if (extension == ".xml")
                {
                    BridetraHttpToThue.OpenXmlFile(fileName, mail.XmlFileName, false, "", null);
                }
                else
                {
                    BridetraLibrary.OpenMyFilePdf(fileName);
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
                MessageBox.Show("Không mở được file!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Adds an invoice file (XML or PDF) by hand: to the mail, or, with no mail, as a mail
        /// record of its own ("Add manual", IsManual); then reads its invoice into the invoice list.
        /// </summary>
        private void AddFile(Email mail)
        {
            Microsoft.Win32.OpenFileDialog oOpenFile = new Microsoft.Win32.OpenFileDialog();
            oOpenFile.Filter = "Hóa đơn (*.xml;*.pdf)|*.xml;*.pdf";
            oOpenFile.Title = "Chọn file hóa đơn";
            if (oOpenFile.ShowDialog() != true)
            {
                return;
            }
            if (mail == null)
            {
                // A manual record gets a new Guid as its id, so it never collides with a POP3 id.
                mail = new Email
                {
                    Id_Email = Guid.NewGuid().ToString(),
                    IdKey_Company = PubIdCompanyCurrent,
                    DateReceived = DateTime.Now,
                    Subject = "Add manual",
                    From_Email = "",
                    IsActive = true,
                    IsManual = true,
                    XmlFileName = "",
                    PdfFileName = "",
                    XmlFileBase64 = "",
                    PdfFileBase64 = ""
                };
            }
            string extension = Path.GetExtension(oOpenFile.FileName).ToLower();
            // The file chosen replaces the mail's file of that kind.
            if (extension == ".xml") mail.XmlFileBase64 = "";
            if (extension == ".pdf") mail.PdfFileBase64 = "";
            // The dialog filter offers only .xml and .pdf, so only those two kinds reach here.
            AddFileToEmail(mail, oOpenFile.FileName, File.ReadAllBytes(oOpenFile.FileName));
            mail.IsIdentify = true;
            mail.IsDownload = true;
            // Selecting the record lets RefreshEmail, reached through the worker's progress, add
            // its row and show its details.
            SelectedEmail = mail;
            RunWorkerEmail(new List<Email> { mail }, true);
        }

        /// <summary>
        /// Sends the mail, with its invoice files, to another address over SMTP (settings
        /// smtp_server, smtp_port, smtp_user, smtp_password, as BridetraSendEmail).
        /// </summary>
        private static void ForwardEmail(Email mail, string emailTo)
        {
            string server = BridetraLibrary.ReadValueFromXmlFile("smtp_server");
            string port = BridetraLibrary.ReadValueFromXmlFile("smtp_port");
            string user = BridetraLibrary.ReadValueFromXmlFile("smtp_user");
            string password = BridetraLibrary.DecryptString(BridetraLibrary.ReadValueFromXmlFile("smtp_password"));

            MimeMessage message = new MimeMessage();
            // The SMTP account is the sender. A value that is not an address throws, and the
            // caller reports it.
            message.From.Add(MailboxAddress.Parse(user));
            message.To.Add(MailboxAddress.Parse(emailTo));
            message.Subject = "Fw: " + mail.Subject;
            BodyBuilder builder = new BodyBuilder
            {
                TextBody = string.Format("---------- Forwarded message ----------\nFrom: {0}\nDate: {1}\nSubject: {2}", mail.From_Email, mail.DateReceived, mail.Subject)
            };
            string fileEml = GetFileEml(mail.Id_Email);
            if (File.Exists(fileEml))
            {
                MimeMessage original = MimeMessage.Load(fileEml);
                // The original's text is appended after the forward header. Its HTML body replaces
                // the HTML part.
                builder.TextBody += "\n\n" + (original.TextBody ?? "");
                builder.HtmlBody = original.HtmlBody;
            }
            if (!string.IsNullOrEmpty(mail.XmlFileBase64))
            {
                builder.Attachments.Add(string.IsNullOrEmpty(mail.XmlFileName) ? "invoice.xml" : mail.XmlFileName, Convert.FromBase64String(mail.XmlFileBase64));
            }
            if (!string.IsNullOrEmpty(mail.PdfFileBase64))
            {
                builder.Attachments.Add(string.IsNullOrEmpty(mail.PdfFileName) ? "invoice.pdf" : mail.PdfFileName, Convert.FromBase64String(mail.PdfFileBase64));
            }
            message.Body = builder.ToMessageBody();

            using (SmtpClient client = new SmtpClient())
            {
                // The default is port 587, where SecureSocketOptions.Auto uses STARTTLS when the
                // server offers it.
                client.Connect(server, string.IsNullOrEmpty(port) ? 587 : int.Parse(port), SecureSocketOptions.Auto);
                client.Authenticate(user, password);
                client.Send(message);
                client.Disconnect(true);
            }
        }

        /// <summary>
        /// Asks for the address to forward a mail to; "" when cancelled.
        /// </summary>
        private string ShowInputEmail()
        {
            TextBox txtEmail = new TextBox { Margin = new Thickness(10), MinWidth = 300 };
            Button btnOk = new Button { Content = "Đồng ý", Width = 90, Margin = new Thickness(5), IsDefault = true };
            Button btnCancel = new Button { Content = "Hủy", Width = 90, Margin = new Thickness(5), IsCancel = true };
            StackPanel spnButton = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            spnButton.Children.Add(btnOk);
            spnButton.Children.Add(btnCancel);
            StackPanel spnMain = new StackPanel { Margin = new Thickness(5) };
            spnMain.Children.Add(new TextBlock { Text = "Chuyển tiếp email tới địa chỉ:", Margin = new Thickness(10, 10, 10, 0) });
            spnMain.Children.Add(txtEmail);
            spnMain.Children.Add(spnButton);
            Window window = new Window
            {
                Title = "Chuyển tiếp email",
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Owner = BridetraLibrary.GetWindowParent(UcMain),
                Content = spnMain
            };
            // Cancel needs no handler, because IsCancel closes the dialog with a false result.
            btnOk.Click += (s, e) => { window.DialogResult = true; };
            window.Loaded += (s, e) => { txtEmail.Focus(); };
            return window.ShowDialog() == true ? txtEmail.Text.Trim() : "";
        }

        #endregion Files
    }
}
