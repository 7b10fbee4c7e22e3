/*
 * Shows a modal captcha prompt. The caller's image bytes are decoded into a frozen bitmap, and two
 * heading lines show the supplied title and a date range. Focus moves to the input box once the
 * window loads. The OK button stores the trimmed input in CaptchaText and closes the dialog with a
 * true result.
 */
using Bridetra.Controls;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Bridetra.DrareTia
{
    public partial class CaptchaWindow : Window
    {
        public string CaptchaText { get; private set; }

        public CaptchaWindow(string sTitle, byte[] imageBytes, DateTime dTuNgay, DateTime dDenNgay)
        {
            InitializeComponent();

            var bitmapImage = new BitmapImage();
            using (var mem = new MemoryStream(imageBytes))
            {
                bitmapImage.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the bitmap stays usable after
                // the using block disposes the memory stream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = mem;
                bitmapImage.EndInit();
            }
            // Freezing makes the bitmap read-only, so it can be used from threads other than the
            // one that created it.
            bitmapImage.Freeze();

            imgCaptcha.Source = bitmapImage;
            // Day and month are not zero-padded, so single-digit values print as one digit.
            txtTitle2.Text = $"(Từ ngày {dTuNgay.Day}/{dTuNgay.Month}/{dTuNgay.Year} đến ngày {dDenNgay.Day}/{dDenNgay.Month}/{dDenNgay.Year})";


            txtTitle1.Text = sTitle;
            this.Loaded += (s, e) => { txtCaptcha.Focus(); };
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // The text is trimmed of surrounding whitespace. Setting DialogResult closes the
            // window and makes ShowDialog return true.
            CaptchaText = txtCaptcha.Text.Trim();
            DialogResult = true;
        }
    }
}
