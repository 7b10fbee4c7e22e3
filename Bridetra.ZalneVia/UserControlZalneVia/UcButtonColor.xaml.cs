/*
 * Shows a colour as editable text next to a button painted in that colour, and lets the user pick
 * the colour with the Windows Forms colour dialog. TextPro, the text box and the button background
 * are kept in step, and ContentChanged is raised on every edit of the text box.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace Bridetra.ZalneVia.UserControlZalneVia
{
    /// <summary>
    /// Interaction logic for UcButtonColor.xaml
    /// </summary>
    public partial class UcButtonColor : UserControl
    {
        #region ========== VARIABLE DECLARE ==========

        private string _TextPro;
        private string _HintTextPro;

        #endregion *****

        #region ========== EVENT DECLARE ==========

        private event EventHandler contentChanged;
        /// <summary>
        /// Subscribers are stored in the private contentChanged field, which txtContent_TextChanged
        /// raises directly.
        /// </summary>
        public event EventHandler ContentChanged
        {
            add => this.contentChanged += value;
            remove => this.contentChanged -= value;
        }

        #endregion ***** 

        #region ========== PROPERTY DECLARE ==========

        public string TextPro
        {
            get => _TextPro;
            // The value must be text that BrushConverter can parse, such as a colour name or
            // "#FF00FF00". Setting the text box also runs txtContent_TextChanged, which stores the
            // value again and raises ContentChanged.
            set
            {
                _TextPro = value;
                txtContent.Text = _TextPro;
                btnColor.Background = new BrushConverter().ConvertFromString(_TextPro) as SolidColorBrush;
            }
        }
        public string HintTextPro
        {
            get => _HintTextPro;
            set
            {
                _HintTextPro = value;
                txtTitle.Text = _HintTextPro;
            }
        }

        #endregion *****

        #region ========== CONSTRUCTOR USERCONTROL ==========

        public UcButtonColor(string textPro, string hintTextPro)
        {
            InitializeComponent();
            TextPro = textPro;
            HintTextPro = hintTextPro;
        }

        #endregion *****

        #region ========== VIEWMODEL ACTIVE ==========

        private void btnColor_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The dialog returns a System.Drawing colour, so its channels are copied into a
                // WPF Color. ToString then gives the "#AARRGGBB" form, for example "#FFFF0000" for
                // opaque red.
                System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(dlg.Color.A, dlg.Color.R, dlg.Color.G, dlg.Color.B);
                btnColor.Background = new System.Windows.Media.SolidColorBrush(color);
                txtContent.Text = color.ToString();
                TextPro = color.ToString();
            }
        }
        private void txtContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                btnColor.Background = new BrushConverter().ConvertFromString(txtContent.Text) as SolidColorBrush;
                _TextPro = txtContent.Text;
            }
            catch (Exception)
            {
                // Text that is not yet a complete colour keeps the previous colour and background.
            }
            // Raised even when the text could not be parsed, with the text box as sender.
            if (this.contentChanged != null)
                this.contentChanged(sender, new EventArgs());
        }

        #endregion *****
    }
}
