/*
 * Drives one product card. The load command copies the name, description, cover image and
 * used/default states from the card's SanPham into bound properties. The other commands either
 * open the product's video link or raise AccessProductEvent or SetDefaultEvent, leaving the
 * handling to subscribers. The load command sets ItemSanPhamCur, which the video command later
 * reads, so the load command has to run first.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Bridetra.Login.ViewModel
{
    public class UcSelectProductsModel : BaseViewModel.BaseViewModel
    {
        private UcSelectProducts _UcMain;
        private SanPham _ItemSanPhamCur;
        private string _Ten_San_Pham;
        private string _Mo_Ta;
        private string _ImageDefault;
        private string _ImageUsed;
        private string _ToolTipUsed;

        public ICommand LoadedWindowCommand { get; set; }
        public ICommand AccessProductCommand { get; set; }
        public ICommand VideoGuideCommand { get; set; }
        public ICommand SetDefaultCommand { get; set; }

        private bool _isAppActive = true;
        /// <summary>
        /// Starts true and is set to false by the Deactivated handler below whenever the
        /// application loses activation.
        /// </summary>
        public bool IsAppActive
        {
            get { return _isAppActive; }
            // Each setter stores the value, then raises OnPropertyChanged with the name as a
            // literal string. That string must match the property name for bindings to refresh.
            set { _isAppActive = value; OnPropertyChanged("IsAppActive"); }
        }

        public UcSelectProducts UcMain
        {
            get { return _UcMain; }
            set { _UcMain = value; OnPropertyChanged("UcMain"); }
        }

        public SanPham ItemSanPhamCur
        {
            get { return _ItemSanPhamCur; }
            set { _ItemSanPhamCur = value; OnPropertyChanged("ItemSanPhamCur"); }
        }

        public string Ten_San_Pham
        {
            get { return _Ten_San_Pham; }
            set { _Ten_San_Pham = value; OnPropertyChanged("Ten_San_Pham"); }
        }

        public string Mo_Ta
        {
            get { return _Mo_Ta; }
            set { _Mo_Ta = value; OnPropertyChanged("Mo_Ta"); }
        }

        public string ImageDefault
        {
            get { return _ImageDefault; }
            set { _ImageDefault = value; OnPropertyChanged("ImageDefault"); }
        }

        public string ImageUsed
        {
            get { return _ImageUsed; }
            set { _ImageUsed = value; OnPropertyChanged("ImageUsed"); }
        }

        public string ToolTipUsed
        {
            get { return _ToolTipUsed; }
            set { _ToolTipUsed = value; OnPropertyChanged("ToolTipUsed"); }
        }

        public event EventHandler ProcessWorkEvent;

        public event EventHandler AccessProductEvent;
        public event EventHandler SetDefaultEvent;

        public UcSelectProductsModel()
        {
            // Subscribes to the application-wide Deactivated event once for each view model
            // instance, so every card adds its own handler.
            Application.Current.Deactivated += (s, e) =>
            {
                IsAppActive = false;
            };
            // Every command here returns true from its can-execute delegate, so it is always
            // enabled. Its parameter is the card control.
            LoadedWindowCommand = new RelayCommand<UserControl>
           (
               (p) => { return true; },
               (p) =>
               {
                   // The as cast yields null for any other control type, and the next line then
                   // throws NullReferenceException.
                   UcMain = p as UcSelectProducts;
                   ItemSanPhamCur = UcMain.ItemSanPham;
                   Ten_San_Pham = ItemSanPhamCur.Ten_San_Pham;
                   Mo_Ta = ItemSanPhamCur.Mo_Ta;
                   UcMain.imgCover.Source = new BitmapImage(new Uri("pack://application:,,,/Bridetra.Login;component/Pictures/" + ItemSanPhamCur.Image_Cover));

                   // The defaults are assigned first and replaced only when the flag is true. Each
                   // run therefore resets both values from the current item.
                   ImageUsed = "HeartOutline";
                   ToolTipUsed = "Chưa từng sử dụng";
                   if (ItemSanPhamCur.IsUsed)
                   {
                       ImageUsed = "Heart";
                       ToolTipUsed = "Đang sử dụng";
                   }

                   // ImageDefault is set only in this command, so it reflects IsDefault as of the
                   // last load.
                   ImageDefault = "FlagVariantOutline";
                   if (ItemSanPhamCur.IsDefault)
                   {
                       ImageDefault = "FlagVariant";
                   }

               }
           );

            AccessProductCommand = new RelayCommand<UserControl>
            (
                (p) => { return true; },
                (p) =>
                {
                    // The sender is the card control, not this view model. SelectProductsViewModel
                    // subscribes and opens the card's product.
                    AccessProductEvent?.Invoke(p, new EventArgs());
                }
            );

            VideoGuideCommand = new RelayCommand<UserControl>
            (
                (p) => { return true; },
                (p) =>
                {
                    // Needs ItemSanPhamCur from the load command; before that it is null and this
                    // throws. A null or empty link shows a warning titled from the
                    // MSG_Title_Notification resource and launches nothing.
                    if (String.IsNullOrEmpty(ItemSanPhamCur.Link_Video))
                    {
                        MessageBox.Show("Hiện video này không tồn tại!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // The shell opens the URL in its registered handler (on .NET, Process.Start
                    // uses the shell only when asked).
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(ItemSanPhamCur.Link_Video) { UseShellExecute = true });
                }
            );

            SetDefaultCommand = new RelayCommand<UserControl>
            (
                (p) => { return true; },
                (p) =>
                {
                    // Like AccessProductEvent, this sends the card control as the sender. The view
                    // model changes no state here, so the flag icon updates only when the load
                    // command runs again.
                    SetDefaultEvent?.Invoke(p, new EventArgs());
                }
            );
        }
    }
}
