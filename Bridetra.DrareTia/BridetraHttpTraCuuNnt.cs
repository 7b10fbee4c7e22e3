using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Client of the tax-code lookup site (tracuunnt.gdt.gov.vn): its captcha and the lookup of a
    /// taxpayer by tax code, read from the site's HTML table.
    /// </summary>
    public static class BridetraHttpTraCuuNnt
    {
        public const string KeyUrlTraCuuNnt = "url_tracuunnt";
        public const string DefaultUrlTraCuuNnt = "https://tracuunnt.gdt.gov.vn";

        public static string UrlTraCuuNnt { get { return BridetraHttpToThue.ReadSetting(KeyUrlTraCuuNnt, DefaultUrlTraCuuNnt); } }

        /// <summary>
        /// The address of the lookup form.
        /// </summary>
        public static string UrlMstDn { get { return UrlTraCuuNnt + "/tcnnt/mstdn.jsp"; } }

        /// <summary>
        /// Opens the lookup page (for the session cookie) and fetches its captcha into
        /// folder\captcha_tracuunnt.png and client.ImgCaptchaSource. Answers the file's path, or
        /// "ERRO: ..." on failure.
        /// </summary>
        public static async Task<string> GetCaptCha_TraCuuNnt(BridetraHttpClient client, string folder)
        {
            try
            {
                await client.GetStringAsync(UrlMstDn).ConfigureAwait(false);
                byte[] data = await client.GetByteArrayAsync(UrlTraCuuNnt + "/tcnnt/captcha.png?uid=" + Guid.NewGuid().ToString("N")).ConfigureAwait(false);
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, "captcha_tracuunnt.png");
                File.WriteAllBytes(path, data);

                BitmapImage image = new BitmapImage();
                using (MemoryStream stream = new MemoryStream(data))
                {
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    image.EndInit();
                }
                // Made on a worker thread and shown on the UI thread.
                image.Freeze();
                client.ImgCaptchaSource = image;
                return path;
            }
            catch (Exception ex)
            {
                return "ERRO: Không tải được mã kiểm tra của tracuunnt.gdt.gov.vn!\n" + ex.Message;
            }
        }

        /// <summary>
        /// Posts the lookup form for one tax code with the captcha typed by the user. Answers the
        /// result page's HTML.
        /// </summary>
        public static async Task<string> PostDataTraCuuNnt(string url, string maSoThue, string captcha, BridetraHttpClient client)
        {
            Dictionary<string, string> form = new Dictionary<string, string>
            {
                { "cm", "cm" },
                { "mst", (maSoThue ?? "").Trim() },
                { "fullname", "" },
                { "address", "" },
                { "cmt", "" },
                { "captcha", (captcha ?? "").Trim() }
            };
            using (FormUrlEncodedContent content = new FormUrlEncodedContent(form))
            using (HttpResponseMessage response = await client.PostAsync(url, content).ConfigureAwait(false))
            {
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads the taxpayer from the lookup page: the first row of the table "ta_border" (index,
        /// tax code, name, address, tax office, status). isCaptchaWrong is true when the site
        /// rejected the captcha. Null when the page holds no result.
        /// </summary>
        public static TaxCus ReadTaxCusFromHtml(string html, string maSoThue, out bool isCaptchaWrong)
        {
            isCaptchaWrong = false;
            if (string.IsNullOrEmpty(html))
            {
                return null;
            }
            if (Regex.IsMatch(html, "<p style='color:red;'>Vui(.*?)</p>", RegexOptions.Singleline))
            {
                isCaptchaWrong = true;
                return null;
            }
            Match table = Regex.Match(html, "<table[^>]*class=\"ta_border\"[^>]*>(.*?)</table>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!table.Success) return null;
            Match row = Regex.Match(table.Groups[1].Value,
                @"<tr[^>]*>\s*<td>(?<stt>.*?)</td>\s*<td>(?<mst>.*?)</td>\s*<td>(?<ten>.*?)</td>\s*<td>(?<diachi>.*?)</td>\s*<td>(?<coquan>.*?)</td>\s*<td>(?<tinhtrang>.*?)</td>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!row.Success) return null;
            TaxCus cus = new TaxCus();
            cus.Id = Guid.NewGuid().ToString();
            cus.Ngay_Ktra = BridetraLibrary.GetDatetimeUtc();
            cus.IsActive = true;
            cus.Dien_Thoai = "";
            cus.Email = "";
            cus.Ghi_Chu = "";
            cus.Ma_So_Thue = string.IsNullOrEmpty(maSoThue) ? StripTags(row.Groups["mst"].Value) : maSoThue.Trim();
            cus.Ten_Doi_Tuong = StripTags(row.Groups["ten"].Value);
            cus.Dia_Chi = StripTags(row.Groups["diachi"].Value);
            cus.Ccuc_Qly = StripTags(row.Groups["coquan"].Value);
            cus.Tinh_Trang = StripTags(row.Groups["tinhtrang"].Value);
            return cus;
        }

        private static string StripTags(string value)
        {
            return System.Net.WebUtility.HtmlDecode(Regex.Replace(value ?? "", @"<.*?>", "")).Trim();
        }
    }
}
