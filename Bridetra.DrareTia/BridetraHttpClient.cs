using System.Net.Http;
using System.Windows.Media;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// One session with a tax site (hoadondientu.gdt.gov.vn or tracuunnt.gdt.gov.vn), whose cookies
    /// its handler keeps: the key of the captcha last fetched (CKey), its image, and the token given by
    /// the log-in (TokenKey), sent as a Bearer header on every later call.
    /// </summary>
    public class BridetraHttpClient : HttpClient
    {
        private string _TokenKey = "";
        private string _CKey = "";
        private ImageSource _ImgCaptchaSource;

        public BridetraHttpClient(HttpClientHandler handler) : base(handler)
        {
        }

        public string TokenKey
        {
            get => _TokenKey;
            set
            {
                _TokenKey = value ?? "";
                DefaultRequestHeaders.Authorization = string.IsNullOrEmpty(_TokenKey) ? null : new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _TokenKey);
            }
        }
        public string CKey { get => _CKey; set => _CKey = value ?? ""; }
        public ImageSource ImgCaptchaSource { get => _ImgCaptchaSource; set => _ImgCaptchaSource = value; }
    }
}
