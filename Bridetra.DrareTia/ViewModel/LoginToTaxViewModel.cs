/*
 * Hosts a UcLoginToTax control inside the login window and relays its result. When the window
 * loads, the control is added to grdMain and its LoginEvent is subscribed. When that event fires,
 * the window closes and this view model re-raises LoginEvent, passing the boolean outcome as the
 * sender.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Dynamic;
using System.Windows;
using System.Windows.Input;

namespace Bridetra.DrareTia.ViewModel
{
   public class LoginToTaxViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        public ICommand LoadedWindowCommand { get; set; }

        public LoginHddtGdtWindow _FormLogin;
        
        /// <summary>
        /// The inner control passes its result as the sender. Anything that is not a boolean counts
        /// as a failed login, and the window closes either way.
        /// </summary>
        void Viewmodel_LoginEvent(object sender, EventArgs e)
        {
            bool blnResult = false;
            try
            {
                blnResult = (bool)sender;
            }
            catch { }
            FormLogin.Close();

            loginEvent?.Invoke(blnResult, new EventArgs());
        }

        private event EventHandler loginEvent;
        public event EventHandler LoginEvent
        {
            add { loginEvent += value; }
            remove { loginEvent -= value; }
        }

        public LoginHddtGdtWindow FormLogin
        {
            get => _FormLogin;
            set
            {
                _FormLogin = value;
                OnPropertyChanged("FormLogin");
            }
        }
        public bool IsAppActive
        {
            get { return _isAppActive; }
            set
            {
                _isAppActive = value;
                OnPropertyChanged("IsAppActive");
            }
        }
        private bool _isAppActive = true;
        public LoginToTaxViewModel()
        {
            Application.Current.Activated += (s, e) => { IsAppActive = true; };
            Application.Current.Deactivated += (s, e) => { IsAppActive = false; };
            LoadedWindowCommand = new RelayCommand<Window>((p) => { return true; }, (p) =>
            {
                FormLogin = p as LoginHddtGdtWindow;

                UcLoginToTax uc = new UcLoginToTax();
                // Subscribing before the control is added means no result raised by the hosted
                // control can be missed.
                uc.Viewmodel.LoginEvent += Viewmodel_LoginEvent;
                FormLogin.grdMain.Children.Add(uc);
            });            
        }
        
    }
}
