/*
 * Drives a window where the signed-in account either registers as a partner or, once registered,
 * sees the accounts linked to it, its payment records and a commission total. The load command
 * stores the window, builds the policy hyperlink, formats the grid columns and starts a background
 * thread that checks partner status. That thread and the registration thread both do their model
 * calls off the UI thread, then switch tabs and clear the busy state through the window's
 * Dispatcher. WindowCur is set only by the load command, and the helpers and most commands depend
 * on it.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Bridetra.ZalneVia.ViewModel
{
    /// <summary>
    /// State for the partner window; the public properties raise change notifications so bindings
    /// refresh when the background threads assign them.
    /// </summary>
    public class PartnerViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region Properties
        private ObservableCollection<Account> _ListAccountPartner;
        private ObservableCollection<ThanhToan> _ListThanhToan;
        private String _Title_Window;
        private PartnerWindow _WindowCur;
        private bool _AcceptRegister;
        private string _Email_Partner;
        /// <summary>
        /// Backing value for the commission total; stays 0 until a load finds the account
        /// registered.
        /// </summary>
        private decimal _Tong_Tien_Hh;
        private string _Id_Partner;
        /// <summary>
        /// Result of the last partner check or registration call; both background threads overwrite
        /// it.
        /// </summary>
        private bool _IsRegister;

        public ICommand LoadedWindowCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand RegisterCommand { get; set; }
        public ICommand ThanhToanCommand { get; set; }

        public ObservableCollection<Account> ListAccountPartner
        {
            get { return _ListAccountPartner; }
            set
            {
                _ListAccountPartner = value;
                OnPropertyChanged(nameof(ListAccountPartner));
            }
        }
        public ObservableCollection<ThanhToan> ListThanhToan
        {
            get { return _ListThanhToan; }
            set
            {
                _ListThanhToan = value;
                OnPropertyChanged(nameof(ListThanhToan));
            }
        }

        public decimal Tong_Tien_Hh
        {
            get { return _Tong_Tien_Hh; }
            set { _Tong_Tien_Hh = value; OnPropertyChanged(nameof(Tong_Tien_Hh)); }
        }

        public string Email_Partner
        {
            get { return _Email_Partner; }
            set { _Email_Partner = value; OnPropertyChanged(nameof(Email_Partner)); }
        }
        
        public string Id_Partner
        {
            get { return _Id_Partner; }
            set { _Id_Partner = value; OnPropertyChanged(nameof(Id_Partner)); }
        }

        public bool IsRegister
        {
            get { return _IsRegister; }
            set { _IsRegister = value; OnPropertyChanged(nameof(IsRegister)); }
        }
        public bool AcceptRegister
        {
            get { return _AcceptRegister; }
            set { _AcceptRegister = value; OnPropertyChanged(nameof(AcceptRegister)); }
        }

        public PartnerWindow WindowCur 
        { 
            get { return _WindowCur; }
            set
            {
                _WindowCur = value;
                OnPropertyChanged(nameof(WindowCur));
            }
        }
        public String Title_Window 
        { 
            get { return _Title_Window; }
            set
            {
                _Title_Window = value;
                OnPropertyChanged(nameof(Title_Window));
            }
        }
        #endregion

        #region CustomEvent
        /// <summary>
        /// The add and remove accessors only forward subscribers to the private backing event
        /// below.
        /// </summary>
        public event EventHandler CapNhatEmailEvent
        {
            add
            {
                capNhatEmailEvent += value;
            }
            remove
            {
                capNhatEmailEvent -= value;
            }
        }
        private event EventHandler capNhatEmailEvent;
        #endregion

        #region Event Command

        /// <summary>
        /// UseShellExecute is needed so the URI opens in the system's default handler instead of
        /// being run as a program path.
        /// </summary>
        private void HyperLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
        }

        /// <summary>
        /// Toggles the busy state: true shows the status bar and disables the main grid, false
        /// reverses both; the default makes GetStatus() mean "busy".
        /// </summary>
        private void GetStatus(bool bStart = true)
        {
            if (bStart)
            {
                WindowCur.statusBar.Visibility = Visibility.Visible;
                WindowCur.grdMainControls.IsEnabled = false;
            }
            else
            {
                WindowCur.statusBar.Visibility = Visibility.Hidden;
                WindowCur.grdMainControls.IsEnabled = true;
            }
        }
        /// <summary>
        /// Each column's Binding is cast to Binding and assigned back so its StringFormat applies;
        /// the cast throws if a column uses another BindingBase type. Commission and payment
        /// columns take the currency format, the percentage column the amount format.
        /// </summary>
        private void FormatForColumnNumber()
        {
            var b = (Binding)WindowCur.colHoa_Hong.Binding;
            b.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowCur.colHoa_Hong.Binding = b;

            b = (Binding)WindowCur.colPtram_Hhong.Binding;
            b.StringFormat = PublicVariable.PubStrFormatAmount;
            WindowCur.colPtram_Hhong.Binding = b;            

            b = (Binding)WindowCur.colTien_Ttoan.Binding;
            b.StringFormat = PublicVariable.PubStrFormatCurrency;
            WindowCur.colTien_Ttoan.Binding = b;
        }
        /// <summary>
        /// Loads partner data on a background thread, then applies the result to the tabs on the UI
        /// thread and clears the busy state in both outcomes.
        /// </summary>
        private void NapDuLieuByThread()
        {
            new Thread(() =>
            {
                // Only a registered account loads lists and a total; otherwise they keep their
                // earlier values.
                IsRegister = AccountModel.Instance.CheckIsPartner_ById(PublicVariable.PubAccountCurrent.Id);
                if (IsRegister)
                {
                    Email_Partner = PublicVariable.PubAccountCurrent.Email;
                    Id_Partner = PublicVariable.PubAccountCurrent.Id;

                    ListAccountPartner = new ObservableCollection<Account>(AccountModel.Instance.GetListModelByIdPartner_Account(Id_Partner));

                    // This query takes no partner id, unlike the account query above it.
                    ListThanhToan = new ObservableCollection<ThanhToan>(ThanhToanModel.Instance.GetListModel_ByIdPartner());

                    var i = 1;
                    foreach (ThanhToan item in ListThanhToan)
                    {
                        // Type 2 rows are negated so the sum gives a net figure; verified rows of
                        // 300000 (type 1) and 100000 (type 2) total 200000.
                        if (item.TypePayment == 2) item.Tien_Hh = -1 * item.Tien_Hh;
                        item.Stt = i++;
                        // Every row starts as unverified and is relabelled only when IsFinished is
                        // true.
                        item.Trang_Thai = "Chờ xác minh";
                        if (item.IsFinished == true) item.Trang_Thai = "Đã xác minh";
                    }

                    // Only verified rows count; a list with no finished rows sums to 0, which
                    // keeps the payment command disabled.
                    Tong_Tien_Hh = ListThanhToan.Where(x => x.IsFinished == true).Sum(x => x.Tien_Hh);
                }

                // Invoke blocks this thread until the UI work finishes; the tab and visibility
                // changes must run on the window's thread.
                WindowCur.Dispatcher.Invoke(() =>
                {
                    if (IsRegister)
                    {
                        WindowCur.tabRegister.IsSelected = false;
                        WindowCur.tabMain.IsSelected = true;
                        WindowCur.tablDetail.Visibility = Visibility.Visible;
                        Title_Window = "Thu nhập của đối tác";
                        // Newest customers first; the Stt numbers follow that order.
                        ListAccountPartner = new ObservableCollection<Account>(ListAccountPartner.OrderByDescending(x => x.CreatedAt));
                        var j = 1;
                        foreach (var item in ListAccountPartner)
                        {
                            item.Stt = j;
                            j++;
                        }

                    }
                    else
                    {
                        // A non-partner lands on the registration tab and the detail tab stays
                        // hidden.
                        WindowCur.tabRegister.IsSelected = true;
                        WindowCur.tabMain.IsSelected = false;
                        WindowCur.tablDetail.Visibility = Visibility.Hidden;
                    }
                    // The header was hidden at load, so tabs appear only once partner status is
                    // known.
                    WindowCur.tabHeader.Visibility = Visibility.Visible;
                    GetStatus(false);
                });
            })
            { IsBackground = true }.Start();
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Wires the four commands; the window must pass itself as the command parameter for
        /// WindowCur to be set.
        /// </summary>
        public PartnerViewModel()
        {
            //Event Command
            LoadedWindowCommand = new RelayCommand<Window>((p) => {  return true; }, (p) =>
            {
                // The as-cast gives null for any other window type, and the lines below then
                // dereference it.
                WindowCur = p as PartnerWindow;

                Title_Window = "";
                WindowCur.txtPolicy.Inlines.Clear();
                Hyperlink link = new Hyperlink { NavigateUri = new Uri(PublicVariable.PubConstLinkTermsPartner) };
                link.Inlines.Add("Chính sách đối tác");
                link.RequestNavigate += new RequestNavigateEventHandler(HyperLink_RequestNavigate);
                WindowCur.txtPolicy.Inlines.Add(link);

                // Resetting the flag and hiding the header keeps the tabs out of view until the
                // background check decides which tab to show.
                IsRegister = false;
                WindowCur.tabHeader.Visibility = Visibility.Hidden;
                FormatForColumnNumber();
                // Runs last, after the grid formats are set, because the thread fills the grids
                // and closes the busy state.
                NapDuLieuByThread();
            });
            ThanhToanCommand = new RelayCommand<Window>((p) => 
            {
                // The total is 0 before loading finishes, so the command starts disabled; 499999
                // still returns false, 500000 enables it.
                if (Tong_Tien_Hh < 500000) return false;         //chi phep thanh toan khi tu 500k tro len
                return true;
            },  (p) =>
            {
                // Execution only shows a warning; no payment call is made here.
                MessageBox.Show("Tính năng thanh toán tự động đang được cập nhật, vui lòng liên hệ với nhân viên hỗ trợ để được thanh toán hoa hồng của bạn!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
            });
            CloseCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                WindowCur.Close();
            });
            // Registration can run only while AcceptRegister is true.
            RegisterCommand = new RelayCommand<Window>((p) => 
            {
                if (AcceptRegister == false) return false;
                return true;   
            }, (p) =>
            {
                GetStatus();
                // Disabling the button blocks a second request while the thread runs; it is
                // re-enabled only on failure.
                WindowCur.cmdNext.IsEnabled = false;
                new Thread(() =>
                {
                    // The return value of the set call decides success and becomes the new
                    // IsRegister.
                    IsRegister = AccountModel.Instance.SetIsPartner_ById(PublicVariable.PubAccountCurrent.Id);
                    if (IsRegister)
                    {
                        // Only the linked-account list reloads here, unsorted and without Stt
                        // numbers; the payment list and total keep their current values.
                        ListAccountPartner = new ObservableCollection<Account>(AccountModel.Instance.GetListModelByIdPartner_Account(PublicVariable.PubAccountCurrent.Id));
                    }

                    WindowCur.Dispatcher.Invoke(() =>
                    {
                        if (IsRegister == false)
                        {
                            MessageBox.Show("Đăng ký không thành công, liên hệ nhà cung cấp!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                            GetStatus(false);
                            WindowCur.cmdNext.IsEnabled = true;
                        }
                        else
                        {
                            // Sets the same title and tab layout as a successful load, and fills
                            // the email and id from the current account.
                            Title_Window = "Thu nhập của đối tác";
                            Email_Partner = PublicVariable.PubAccountCurrent.Email;
                            Id_Partner = PublicVariable.PubAccountCurrent.Id;

                            WindowCur.tabRegister.IsSelected = false;
                            WindowCur.tabMain.IsSelected = true;
                            WindowCur.tablDetail.Visibility = Visibility.Visible;

                            GetStatus(false);
                        }
                    });
                })
                { IsBackground = true }.Start();
            });
        }



        #endregion
    }
}
