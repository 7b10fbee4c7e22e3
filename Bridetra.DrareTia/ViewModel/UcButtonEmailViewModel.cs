/*
 * Drives one email row control in a WPF list: it classifies an Email record into a status, paints
 * that status onto the control, and turns the row's button and mouse commands into events whose
 * sender is the Email. The Loaded command is the entry point. It stores the control in UcMain,
 * reads the Email from the control's Tag, fills the sender, subject and date text, then calls
 * GetStatusEmail and ShowStatusEmail in that order. Every other command reads UcMain, so the
 * Loaded command must run before any of them. Whoever subscribes to the public events does the
 * actual work for each action.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Resource;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Bridetra.DrareTia.ViewModel
{
    /// <summary>
    /// State is held per control: UcMain points at one UcButtonEmail, so an instance shared by
    /// several rows would send every command to whichever control loaded last.
    /// </summary>
    public class UcButtonEmailViewModel : BaseViewModel.BaseViewModel
    {

        /// <summary>
        /// The enable flags for the row's actions each raise PropertyChanged under their own
        /// property name so bound controls refresh; nothing in this class assigns them.
        /// </summary>
        private bool _EnReDownload;

        public bool EnReDownload
        {
            get { return _EnReDownload; }
            set { _EnReDownload = value; OnPropertyChanged("EnReDownload"); }
        }

        private bool _EnManualDownload;

        public bool EnManualDownload
        {
            get { return _EnManualDownload; }
            set { _EnManualDownload = value; OnPropertyChanged("EnManualDownload"); }
        }

        private bool _EnLoadInvoiced;
        /// <summary>
        /// The backing field is named _EnLoadInvoiced, but the notification must pass the property
        /// name EnLoadInvoice, because bindings match on the name given to OnPropertyChanged.
        /// </summary>
        public bool EnLoadInvoice
        {
            get { return _EnLoadInvoiced; }
            set { _EnLoadInvoiced = value; OnPropertyChanged("EnLoadInvoice"); }
        }

        private bool _EnViewInvoice;
        public bool EnViewInvoice
        {
            get { return _EnViewInvoice; }
            set { _EnViewInvoice = value; OnPropertyChanged("EnViewInvoice"); }
        }

        private bool _EnSaveFilePdf;
        public bool EnSaveFilePdf
        {
            get { return _EnSaveFilePdf; }
            set { _EnSaveFilePdf = value; OnPropertyChanged("EnSaveFilePdf"); }
        }

        private bool _EnSaveFileXml;
        public bool EnSaveFileXml
        {
            get { return _EnSaveFileXml; }
            set { _EnSaveFileXml = value; OnPropertyChanged("EnSaveFileXml"); }
        }

        private bool _EnDelete;
        public bool EnDelete
        {
            get { return _EnDelete; }
            set { _EnDelete = value; OnPropertyChanged("EnDelete"); }
        }

        /// <summary>
        /// Set by the Loaded command through an as cast, so a UserControl of any other type leaves
        /// it null. ShowStatusEmail and every event-raising command dereference it, so it must be
        /// non-null before they run.
        /// </summary>
        private Bridetra.DrareTia.UserControlDrareTia.UcButtonEmail _UcMain;
        public Bridetra.DrareTia.UserControlDrareTia.UcButtonEmail UcMain
        {
            get { return _UcMain; }
            set { _UcMain = value; OnPropertyChanged("UcMain"); }
        }

        /// <summary>
        /// Holds the result of GetStatusEmail from loading; ShowStatusEmail branches on it to
        /// choose the styling.
        /// </summary>
        private Bridetra.Resource.PublicVariable.BridetraEnumStatusEmail _StatusCur;
        public Bridetra.Resource.PublicVariable.BridetraEnumStatusEmail StatusCur
        {
            get { return _StatusCur; }
            set { _StatusCur = value; OnPropertyChanged("StatusCur"); }
        }

        /// <summary>
        /// Copied from Email.IsToInvoice; ShowStatusEmail uses it only to show or collapse
        /// gridIsToInvoice.
        /// </summary>
        private bool _IsToInvoice;

        public bool IsToInvoice
        {
            get { return _IsToInvoice; }
            set { _IsToInvoice = value; OnPropertyChanged("IsToInvoice"); }
        }

        private string _StatusName;

        /// <summary>
        /// StatusName and ImageName hold the chip's text and icon name. ShowStatusEmail writes them
        /// for every status except Process.
        /// </summary>
        public string StatusName
        {
            get { return _StatusName; }
            set { _StatusName = value; OnPropertyChanged("StatusName"); }
        }

        private string _ImageName;

        public string ImageName
        {
            get { return _ImageName; }
            set { _ImageName = value; OnPropertyChanged("ImageName"); }
        }

        private Visibility _VisibleProcess;

        /// <summary>
        /// ShowStatusEmail sets the grids' Visibility directly on the control rather than through
        /// this property or VisibleStatus, so these two keep whatever value other code gives them.
        /// </summary>
        public Visibility VisibleProcess
        {
            get { return _VisibleProcess; }
            set { _VisibleProcess = value; OnPropertyChanged("VisibleProcess"); }
        }

        private Visibility _VisibleStatus;

        public Visibility VisibleStatus
        {
            get { return _VisibleStatus; }
            set { _VisibleStatus = value; OnPropertyChanged("VisibleStatus"); }
        }

        /// <summary>
        /// Applies StatusCur to UcMain. Process shows gridProcess alone and changes nothing else,
        /// so the text, icon and colours keep what an earlier call left. Every other listed status
        /// shows gridStatus, sets StatusName and ImageName, and builds the chip brushes from colour
        /// strings in PublicVariable. A StatusCur that matches no branch leaves both grids as they
        /// were. The IsToInvoice marker is updated in every case.
        /// </summary>
        public void ShowStatusEmail()
        {
            // process
            if (StatusCur == Resource.PublicVariable.BridetraEnumStatusEmail.Process)
            {
                UcMain.gridProcess.Visibility = Visibility.Visible;
                UcMain.gridStatus.Visibility = Visibility.Collapsed;
            }
            //Valid
            else if (StatusCur == Resource.PublicVariable.BridetraEnumStatusEmail.Valid)
            {
                UcMain.gridProcess.Visibility = Visibility.Collapsed;
                UcMain.gridStatus.Visibility = Visibility.Visible;
                this.StatusName = "Email hợp lệ";
                this.ImageName = "Verified";
                // BrushConverter parses the colour string and throws on text it cannot read; the
                // as cast gives null if the result is not a SolidColorBrush. IconBackground reuses
                // the foreground colour, so the icon and the text share one colour.
                UcMain.chipStatus.Background = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubBackColorEmailValid) as System.Windows.Media.SolidColorBrush;
                UcMain.chipStatus.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubForeColorEmailValid) as System.Windows.Media.SolidColorBrush;
                UcMain.chipStatus.IconBackground = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubForeColorEmailValid) as System.Windows.Media.SolidColorBrush;

            }
            //NotXmlFile
            else if (StatusCur == Resource.PublicVariable.BridetraEnumStatusEmail.NotXmlFile)
            {
                UcMain.gridProcess.Visibility = Visibility.Collapsed;
                UcMain.gridStatus.Visibility = Visibility.Visible;
                this.StatusName = "Không có File dữ liệu XML";
                this.ImageName = "AlertOutline";
                UcMain.chipStatus.Background = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubBackColorNotXmlFile) as System.Windows.Media.SolidColorBrush;
                UcMain.chipStatus.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubForeColorNotXmlFile) as System.Windows.Media.SolidColorBrush;
                UcMain.chipStatus.IconBackground = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubForeColorNotXmlFile) as System.Windows.Media.SolidColorBrush;
            }
            //EmailNotIdentity
            else if (StatusCur == Resource.PublicVariable.BridetraEnumStatusEmail.EmailNotIdentity)
            {
                UcMain.gridProcess.Visibility = Visibility.Collapsed;
                UcMain.gridStatus.Visibility = Visibility.Visible;
                this.StatusName = "Không nhận dạng được Email";
                this.ImageName = "AlertCircle";
                UcMain.chipStatus.Background = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubBackColorEmailNotIdentity) as System.Windows.Media.SolidColorBrush;
                UcMain.chipStatus.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubForeColorEmailNotIdentity) as System.Windows.Media.SolidColorBrush;
                UcMain.chipStatus.IconBackground = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubForeColorEmailNotIdentity) as System.Windows.Media.SolidColorBrush;
            }
            // InvoiceNotValid
            else if (StatusCur == Resource.PublicVariable.BridetraEnumStatusEmail.InvoiceNotValid)
            {
                UcMain.gridProcess.Visibility = Visibility.Collapsed;
                UcMain.gridStatus.Visibility = Visibility.Visible;
                this.StatusName = "Không phải hóa đơn của công ty";
                this.ImageName = "AlertCircle";
                UcMain.chipStatus.Background = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubBackColorInvoiceNotValid) as System.Windows.Media.SolidColorBrush;
                UcMain.chipStatus.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubForeColorInvoiceNotValid) as System.Windows.Media.SolidColorBrush;
                UcMain.chipStatus.IconBackground = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubForeColorInvoiceNotValid) as System.Windows.Media.SolidColorBrush;
            }
            // EmailNotSearch
            else if (StatusCur == Resource.PublicVariable.BridetraEnumStatusEmail.EmailNotSearch)
            {
                UcMain.gridProcess.Visibility = Visibility.Collapsed;
                UcMain.gridStatus.Visibility = Visibility.Visible;
                this.StatusName = "Không tra cứu được hóa đơn";
                this.ImageName = "AlertCircle";
                UcMain.chipStatus.Background = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubBackColorEmailNotSearch) as System.Windows.Media.SolidColorBrush;
                UcMain.chipStatus.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubForeColorEmailNotSearch) as System.Windows.Media.SolidColorBrush;
                UcMain.chipStatus.IconBackground = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubForeColorEmailNotSearch) as System.Windows.Media.SolidColorBrush;
            }
            // InvoiceDuplicate
            else if (StatusCur == Resource.PublicVariable.BridetraEnumStatusEmail.InvoiceDuplicate)
            {
                UcMain.gridProcess.Visibility = Visibility.Collapsed;
                UcMain.gridStatus.Visibility = Visibility.Visible;
                this.StatusName = "Hóa đơn đã tồn tại";
                this.ImageName = "AlertCircle";
                // A duplicate invoice reuses the EmailNotIdentity colour pair, so on screen it
                // differs from an unidentified email only by its text.
                UcMain.chipStatus.Background = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubBackColorEmailNotIdentity) as System.Windows.Media.SolidColorBrush;
                UcMain.chipStatus.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubForeColorEmailNotIdentity) as System.Windows.Media.SolidColorBrush;
                UcMain.chipStatus.IconBackground = new System.Windows.Media.BrushConverter().ConvertFromString(Resource.PublicVariable.PubForeColorEmailNotIdentity) as System.Windows.Media.SolidColorBrush;
            }

            // Icon mail
            if (this.IsToInvoice)
            {
                // This runs after the status branch for every status, Process included, so the
                // marker always follows the current IsToInvoice.
                UcMain.gridIsToInvoice.Visibility = Visibility.Visible;
            }
            else
            {
                UcMain.gridIsToInvoice.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Returns the first status whose check matches, so the order of checks sets the
        /// precedence: not identified, neither file name, failed IsCheck_Nmua, duplicate, PDF
        /// without XML, then XML present. Example: IsIdentify true, both file names empty and
        /// IsCheck_Nmua false gives EmailNotSearch, because the file-name check runs before the
        /// IsCheck_Nmua check.
        /// </summary>
        public Bridetra.Resource.PublicVariable.BridetraEnumStatusEmail GetStatusEmail(Email mail)
        {
            // This is a side effect alongside the return value: it copies IsToInvoice into this
            // view model, and mail must be non-null.
            this.IsToInvoice = mail.IsToInvoice;
            if (mail.IsIdentify == false)
            {
                return Resource.PublicVariable.BridetraEnumStatusEmail.EmailNotIdentity;
            }
            // Runs before the IsCheck_Nmua and IsDuplicate checks, so an email with no file name
            // at all is reported as EmailNotSearch whatever those flags hold.
            if (string.IsNullOrEmpty(mail.XmlFileName) && string.IsNullOrEmpty(mail.PdfFileName))
            {
                return Resource.PublicVariable.BridetraEnumStatusEmail.EmailNotSearch;
            }
            if (mail.IsCheck_Nmua == false)
            {
                return Resource.PublicVariable.BridetraEnumStatusEmail.InvoiceNotValid;
            }
            if (mail.IsDuplicate)
            {
                return Resource.PublicVariable.BridetraEnumStatusEmail.InvoiceDuplicate;
            }
            // Example: XmlFileName empty, PdfFileName "a.pdf" and every earlier check passing
            // gives NotXmlFile.
            if (string.IsNullOrEmpty(mail.XmlFileName) && !string.IsNullOrEmpty(mail.PdfFileName))
            {
                return Resource.PublicVariable.BridetraEnumStatusEmail.NotXmlFile;
            }
            // Reached only after the earlier checks pass. A non-empty XmlFileName alone makes the
            // whole condition true whatever PdfFileName holds, so XML with or without a PDF counts
            // as Valid.
            if (!string.IsNullOrEmpty(mail.XmlFileName) || (!string.IsNullOrEmpty(mail.XmlFileName) && !string.IsNullOrEmpty(mail.PdfFileName)))
            {
                return Resource.PublicVariable.BridetraEnumStatusEmail.Valid;
            }

            return Resource.PublicVariable.BridetraEnumStatusEmail.Process;
        }

        /// <summary>
        /// The constructor assigns every command once. These setters raise no PropertyChanged, so a
        /// binding that has already read a command does not see a later replacement.
        /// </summary>
        public ICommand LoadedUserControlCommand { get; set; }

        public ICommand MouseLeftButtonDownCommand { get; set; }

        public ICommand MouseRightButtonDownCommand { get; set; }

        public ICommand ReDownloadCommand { get; set; }

        public ICommand ReLoadInvoiceCommand { get; set; }

        public ICommand ViewInvoiceCommand { get; set; }

        public ICommand SaveFilePdfCommand { get; set; }

        public ICommand SaveFileXmlCommand { get; set; }

        public ICommand ForwardCommand { get; set; }

        public ICommand DeleteCommand { get; set; }

        public ICommand ManualDownloadCommand { get; set; }

        /// <summary>
        /// Each public event forwards add and remove to a private event field. The commands below
        /// test that field for null and invoke it, passing the row's Email as sender instead of
        /// this view model, together with an empty EventArgs.
        /// </summary>
        private event EventHandler deleteEvent;
        public event EventHandler DeleteEvent
        {
            add { deleteEvent += value; }
            remove { deleteEvent -= value; }
        }

        private event EventHandler forwardEvent;
        public event EventHandler ForwardEvent
        {
            add { forwardEvent += value; }
            remove { forwardEvent -= value; }
        }

        private event EventHandler saveFileXmlEvent;
        public event EventHandler SaveFileXmlEvent
        {
            add { saveFileXmlEvent += value; }
            remove { saveFileXmlEvent -= value; }
        }

        private event EventHandler saveFilePdfEvent;
        public event EventHandler SaveFilePdfEvent
        {
            add { saveFilePdfEvent += value; }
            remove { saveFilePdfEvent -= value; }
        }

        private event EventHandler viewInvoiceEvent;
        public event EventHandler ViewInvoiceEvent
        {
            add { viewInvoiceEvent += value; }
            remove { viewInvoiceEvent -= value; }
        }

        /// <summary>
        /// Both the left-button and right-button commands raise this event.
        /// </summary>
        private event EventHandler showPropertiesEvent;
        public event EventHandler ShowPropertiesEvent
        {
            add { showPropertiesEvent += value; }
            remove { showPropertiesEvent -= value; }
        }

        private event EventHandler reDownloadEvent;
        public event EventHandler ReDownloadEvent
        {
            add { reDownloadEvent += value; }
            remove { reDownloadEvent -= value; }
        }

        private event EventHandler reLoadInvoiceEvent;
        public event EventHandler ReLoadInvoiceEvent
        {
            add { reLoadInvoiceEvent += value; }
            remove { reLoadInvoiceEvent -= value; }
        }

        private event EventHandler manualDownloadEvent;
        public event EventHandler ManualDownloadEvent
        {
            add { manualDownloadEvent += value; }
            remove { manualDownloadEvent -= value; }
        }

        /// <summary>
        /// Builds all the commands. CanExecute is always true except on the Loaded command, which
        /// rejects a null parameter. Only the Loaded command uses its parameter; the others ignore
        /// p and work through UcMain.
        /// </summary>
        public UcButtonEmailViewModel()
        {
            this.LoadedUserControlCommand = new RelayCommand<UserControl>((p) => { if (p == null) return false; else return true; },
                                                                         (p) =>
                                                                         {
                                                                             this.UcMain = p as UserControlDrareTia.UcButtonEmail;
                                                                             // Tag is read as this row's Email. A null Tag skips
                                                                             // the text and status filling but leaves UcMain set.
                                                                             if (p.Tag != null)
                                                                             {
                                                                                 Email mail = p.Tag as Email;
                                                                                 // Calling ToString on From_Email and Subject
                                                                                 // requires both to be non-null.
                                                                                 UcMain.txtEmail_From.Text = mail.From_Email.ToString();
                                                                                 UcMain.txtSubject.Text = mail.Subject.ToString();
                                                                                 // Keeps only the first ten characters of the
                                                                                 // DateReceived text, so what is shown depends on the
                                                                                 // current culture's date format.
                                                                                 UcMain.txtDateReceived.Text = mail.DateReceived.ToString().Substring(0, 10);
                                                                                 // status
                                                                                 this.StatusCur = GetStatusEmail(mail);
                                                                                 // to_invoice
                                                                                 this.IsToInvoice = mail.IsToInvoice;
                                                                                 // Runs last because it reads both StatusCur and
                                                                                 // IsToInvoice, which the two lines above have just
                                                                                 // set.
                                                                                 ShowStatusEmail();
                                                                             }
                                                                         });

            this.MouseLeftButtonDownCommand = new RelayCommand<UserControl>((p) => { return true; },
                                                                           (p) =>
                                                                           {
                                                                               // A left click raises showPropertiesEvent with the
                                                                               // Email from UcMain.Tag. If Tag holds something
                                                                               // else, the as cast passes a null sender, and with
                                                                               // no subscriber nothing happens.
                                                                               if (this.showPropertiesEvent != null)
                                                                                   this.showPropertiesEvent(this.UcMain.Tag as DTO.Email, new EventArgs());
                                                                           });

            // Each remaining action command follows one pattern: raise its matching event with
            // UcMain.Tag as the Email sender, or do nothing when no handler is attached.
            this.ReDownloadCommand = new RelayCommand<UserControl>((p) => { return true; },
                                                                          (p) =>
                                                                          {
                                                                              if (this.reDownloadEvent != null)
                                                                                  this.reDownloadEvent(this.UcMain.Tag as DTO.Email, new EventArgs());
                                                                          });

            this.ReLoadInvoiceCommand = new RelayCommand<UserControl>((p) => { return true; },
                                                              (p) =>
                                                              {
                                                                  if (this.reLoadInvoiceEvent != null)
                                                                      this.reLoadInvoiceEvent(this.UcMain.Tag as DTO.Email, new EventArgs());
                                                              });

            this.ViewInvoiceCommand = new RelayCommand<UserControl>((p) => { return true; },
                                                                       (p) =>
                                                                       {
                                                                           if (this.viewInvoiceEvent != null)
                                                                               this.viewInvoiceEvent(this.UcMain.Tag as DTO.Email, new EventArgs());
                                                                       });

            this.DeleteCommand = new RelayCommand<UserControl>((p) => { return true; },
                                                                       (p) =>
                                                                       {
                                                                           if (this.deleteEvent != null)
                                                                               this.deleteEvent(this.UcMain.Tag as DTO.Email, new EventArgs());
                                                                       });

            this.ForwardCommand = new RelayCommand<UserControl>((p) => { return true; },
                                                                       (p) =>
                                                                       {
                                                                           if (this.forwardEvent != null)
                                                                               this.forwardEvent(this.UcMain.Tag as DTO.Email, new EventArgs());
                                                                       });

            this.SaveFilePdfCommand = new RelayCommand<UserControl>((p) => { return true; },
                                                                       (p) =>
                                                                       {
                                                                           if (this.saveFilePdfEvent != null)
                                                                               this.saveFilePdfEvent(this.UcMain.Tag as DTO.Email, new EventArgs());

                                                                       });

            this.SaveFileXmlCommand = new RelayCommand<UserControl>((p) => { return true; },
                                                                       (p) =>
                                                                       {
                                                                           if (this.saveFileXmlEvent != null)
                                                                               this.saveFileXmlEvent(this.UcMain.Tag as DTO.Email, new EventArgs());
                                                                       });

            this.ManualDownloadCommand = new RelayCommand<UserControl>((p) => { return true; },
                                                                       (p) =>
                                                                       {
                                                                           if (this.manualDownloadEvent != null)
                                                                               this.manualDownloadEvent(this.UcMain.Tag as DTO.Email, new EventArgs());
                                                                       });

            this.MouseRightButtonDownCommand = new RelayCommand<UserControl>((p) => { return true; },
                                                                           (p) =>
                                                                           {
                                                                               // Event handlers run synchronously, so subscribers
                                                                               // handle the properties event before the menu below
                                                                               // opens.
                                                                               if (this.showPropertiesEvent != null)
                                                                                   this.showPropertiesEvent(this.UcMain.Tag as DTO.Email, new EventArgs());

                                                                               ContextMenu cmMain = this.UcMain.mnuContextMain;
                                                                               // A ContextMenu sits outside the control's visual
                                                                               // tree and does not inherit its DataContext, so it
                                                                               // is set here to the control's Viewmodel member
                                                                               // before IsOpen shows the menu.
                                                                               cmMain.DataContext = this.UcMain.Viewmodel;
                                                                               cmMain.IsOpen = true;
                                                                           });

        }
    }
}
