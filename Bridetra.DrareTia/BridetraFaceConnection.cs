/*
 * Drives a logged-in browser profile through the Facebook web pages to log in, check the session,
 * find the user's ad accounts, read billing company details and collect ad invoices. Every public
 * operation is a static method that builds its own ProfileBrowserManager, opens a page for the
 * given profile and proxy, and closes that profile's browser in a finally block or at the end.
 * GetInvoiceAdsAsync is the main flow: it merges cached account ids with ids scraped by
 * GetFacebookAdAccountIdsAsync, lets the user pick one, and checks its tax code through
 * GetInfoCompanyAdsAsync against the current company. It then streams invoice-table JSON to a
 * callback. The per-invoice helpers fetch detail amounts or download the PDF, so the profile's
 * browser is opened and closed several times in sequence.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PuppeteerSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Holds no per-instance state used by the static methods. Each call owns its own
    /// ProfileBrowserManager and browser session for the duration of that call.
    /// </summary>
    public class BridetraFaceConnection
    {
        private static BridetraFaceConnection instance = null;
        /// <summary>
        /// Lazily creates one shared instance on first read and returns the same object afterwards.
        /// </summary>
        public static BridetraFaceConnection Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BridetraFaceConnection();
                }
                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        public BridetraFaceConnection()
        {
        }

        /// <summary>
        /// Asks a short-lived manager whether the profile folder exists. No browser is opened for
        /// this check.
        /// </summary>
        public static bool FolderProfileExists(string profileId)
        {
            ProfileBrowserManager manager = new ProfileBrowserManager(null, null, false);
            return manager.FolderProfileExists(profileId);
        }

        /// <summary>
        /// Opens a visible profile browser on Facebook and polls every 1.5 s for the c_user cookie
        /// until the user finishes logging in. It gives up when the page is closed or after 5
        /// minutes. On success it also captures the home page HTML, and it always closes the
        /// profile's browser before returning.
        /// </summary>
        public static async Task<LoginFaceBookResult> LoginManualAsync(string profileId, string proxy = null)
        {
            string faceUrl = "https://www.facebook.com/";
            LoginFaceBookResult result = new LoginFaceBookResult();
            var manager = new ProfileBrowserManager(null, null, false);
            
            // Tạo browser bình thường cho login thủ công
            var page = await manager.CreatePageAsync("", profileId, proxy);
            // The URL is a fixed literal, so it is embedded directly into the JavaScript string
            // without escaping.
            await page.EvaluateExpressionAsync($"window.location.href='{faceUrl}'");
            var start = DateTime.Now;
            // Each pass waits first, then checks closure, then timeout, then the cookie. A login
            // completed just before the 5-minute mark is still detected on the next pass.
            while (true)
            {
                await Task.Delay(1500);

                if (page.IsClosed)
                {
                    result.Success = false;
                    result.Error = "User đã tắt Chrome.";
                    break;
                }

                // Elapsed time is measured from before the first delay, so the limit includes the
                // 1.5 s polling gaps.
                if ((DateTime.Now - start).TotalMinutes > 5)
                {
                    result.Success = false;
                    result.Error = "Timeout chờ login.";
                    break;
                }

                // Null or empty means not logged in yet, and the loop keeps polling. Text starting
                // with "ERROR" comes from GetCUserAsync's catch block.
                var cUser = await GetCUserAsync(page);

                if (!string.IsNullOrEmpty(cUser))
                {
                    // The check is case-insensitive because the prefix is compared after ToLower.
                    // Example: "ERROR: Target closed" ends the loop with Success false and that
                    // message appended.
                    if (cUser.ToLower().StartsWith("error"))
                    {
                        result.Success = false;
                        result.Error = "Lỗi không lấy được cUser" + "\n" + cUser;
                        break;
                    }
                    result.Success = true;
                    result.CUser = cUser;
                    
                    // Reuses the profile's already-running browser and opens a fresh tab. This
                    // keeps the login page's cookies, and the captured HTML comes from a clean
                    // navigation.
                    var browser1 = await manager.CreateOrGetBrowserAsync("", profileId, proxy);

                    var homePage = await browser1.Browser.NewPageAsync();
                    
                    try
                    {
                        await homePage.EvaluateExpressionAsync($"window.location.href='{faceUrl}'");
                        
                        IElementHandle searchInput = null;
                        // Placeholders are tried in order, Vietnamese first, then English. Each
                        // one may wait up to 10 s, so a page without a search box can take about
                        // 40 s here.
                        string[] searchPlaceholders = new[] { "Tìm kiếm trên Facebook", "Search Facebook", "Tìm kiếm", "Search" };
                        
                        foreach (var placeholder in searchPlaceholders)
                        {
                            try
                            {
                                // WaitForXPathAsync throws on timeout. The catch moves on to the
                                // next placeholder instead of failing the login.
                                searchInput = await homePage.WaitForXPathAsync($"//input[@placeholder='{placeholder}']", new WaitForSelectorOptions { Timeout = 10000 });
                                if (searchInput != null)
                                    break;
                            }
                            catch { continue; }
                        }

                        // The HTML is captured whether or not a search box appeared. The
                        // placeholder search only serves as a wait for the page to render.
                        if (searchInput != null)
                        {
                            result.Html = await homePage.GetContentAsync();
                        }
                        else
                        {
                            result.Html = await homePage.GetContentAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Result stays Success true with the cUser set. Only the Html field
                        // carries the failure text.
                        result.Html = $"<html><body>Không lấy được HTML: {ex.Message}</body></html>";
                    }
                    
                    break;
                }
            }

            // Runs on every exit path of the loop, including close, timeout, cookie error and
            // success.
            await manager.CloseBrowserAsync(profileId);

            return result;
        }

        /// <summary>
        /// Returns the c_user cookie value when present and not expired. It returns null when
        /// absent or expired, and "ERROR: " plus the message if reading cookies throws.
        /// </summary>
        static async Task<string> GetCUserAsync(IPage page)
        {
            try
            {
                // Cookies are requested for both the desktop and mobile origins, because the
                // session cookie may be scoped to either.
                var cookies = await page.GetCookiesAsync(new[]
                {
                    "https://www.facebook.com",
                    "https://m.facebook.com"
                });
                var cUser = cookies
                    .FirstOrDefault(c => c.Name == "c_user");

                // A cookie with no Expires is a session cookie and counts as valid. Otherwise
                // Expires is compared in Unix seconds. Example: Expires 1700000000 against a
                // current time of 1700000500 is treated as expired.
                if (cUser != null &&
                    (!cUser.Expires.HasValue ||
                     cUser.Expires > DateTimeOffset.UtcNow.ToUnixTimeSeconds()))
                {
                    return cUser.Value;
                }
            }
            catch (Exception ex)
            {
                // The prefix lets the caller tell an exception apart from a real numeric user id.
                return "ERROR: " + ex.Message;
            }

            // Null tells LoginManualAsync to keep polling.
            return null;
        }

        /// <summary>
        /// Polls the page's frames until it finds a listbox combobox whose visible text contains
        /// actId, or until timeoutMs runs out. It returns the element handle, or null on timeout,
        /// and reports each step through the optional log callback.
        /// </summary>
        public static async Task<IElementHandle> FindAdsAccountComboboxAsync(
    IPage page,
    string actId,
    Action<string> log,
    int timeoutMs = 60000
)
        {
            void Log(string msg)
            {
                log?.Invoke(msg);
            }

            Log("▶ Start FindAdsAccountComboboxAsync");
            Log("▶ actId backend: " + actId);

            var start = DateTime.Now;

            // Frames are rescanned on every pass because the ads manager iframes and their
            // comboboxes may appear late.
            while ((DateTime.Now - start).TotalMilliseconds < timeoutMs)
            {
                foreach (var frame in page.Frames)
                {
                    if (string.IsNullOrEmpty(frame.Url))
                        continue;

                    // Only frames whose URL contains the ads manager host are searched;
                    // page.Frames includes the main frame, so the top-level page qualifies too.
                    if (!frame.Url.Contains("adsmanager.facebook.com"))
                        continue;

                    Log("▶ Found candidate frame: " + frame.Url);

                    IElementHandle[] combos;
                    try
                    {
                        // A query failure skips only this frame for this pass. Other frames and
                        // later passes still run.
                        combos = await frame.QuerySelectorAllAsync(
                            "div[role='combobox'][aria-haspopup='listbox']"
                        );
                    }
                    catch (Exception ex)
                    {
                        Log("❌ QuerySelectorAllAsync error: " + ex.Message);
                        continue;
                    }

                    if (combos == null || combos.Length == 0)
                    {
                        Log("⚠ Frame không có combobox");
                        continue;
                    }

                    for (int i = 0; i < combos.Length; i++)
                    {
                        var comboItem = combos[i];
                        string text = "";

                        try
                        {
                            // Reads innerText in the page. An unreadable combobox is skipped and
                            // does not abort the scan.
                            text = await frame.EvaluateFunctionAsync<string>(
                                "el => el.innerText || ''",
                                comboItem
                            );
                        }
                        catch (Exception ex)
                        {
                            Log($"❌ Read innerText COMBO[{i}] error: {ex.Message}");
                            continue;
                        }

                        Log($"▶ COMBO[{i}] TEXT:");
                        Log(text);
                        Log("\u200B"); // dòng trắng logic

                        // Substring match: the combobox text only needs to contain the id
                        // somewhere. Example: actId "1234567890" matches text "My account
                        // (1234567890)".
                        if (!string.IsNullOrEmpty(text) && text.Contains(actId))
                        {
                            Log("✅ MATCH Ads Account combobox");
                            return comboItem;
                        }
                    }

                    Log("⚠ Frame có combobox nhưng không match Ads Account");
                }

                // Half-second pause between full scans, so a 60 000 ms timeout allows roughly 120
                // passes minus the time spent querying.
                await Task.Delay(500);
            }

            Log("❌ TIMEOUT: Không tìm thấy Ads Account combobox");
            return null;
        }

        /// <summary>
        /// Opens the billing payment-settings page and reads the company name, address, tax code
        /// and currency from the page text. It returns a string dictionary boxed as object, or null
        /// if any step throws. The browser is closed in all cases.
        /// </summary>
        public static async Task<object> GetInfoCompanyAdsAsync(string sUrl, string profileId, string proxy = null)
        {
            ProfileBrowserManager manager = new ProfileBrowserManager(null, null, true);
            IPage page = null;
            try
            {
                page = await manager.CreatePageAsync("", profileId, proxy);

                // SerializeObject turns the URL into a quoted, escaped JavaScript string literal.
                // Quotes in sUrl therefore cannot break the assignment expression.
                await page.EvaluateExpressionAsync("window.location.href=" + JsonConvert.SerializeObject(sUrl));
                BridetraLibrary.CreateLogFile("loaded", "");

                // đợi body có text thật
                await page.WaitForFunctionAsync(
                    "() => document.body && document.body.innerText.length > 200",
                    new WaitForFunctionOptions { Timeout = 40000 }
                );

                // Brings the tab to the foreground and waits 2 s before scrolling. The scroll then
                // steps 12 viewport heights with 800 ms pauses and returns to the top, so lazily
                // rendered sections exist in the DOM.
                await page.BringToFrontAsync();
                await Task.Delay(2000);

                // cuộn hết trang để React render đủ nội dung
                await page.EvaluateFunctionAsync(@"async () => {
            for (let i = 0; i < 12; i++) {
                window.scrollBy(0, window.innerHeight);
                await new Promise(r => setTimeout(r, 800));
            }
            window.scrollTo(0, 0);
        }");

                // đợi phần thông tin doanh nghiệp xuất hiện
                await page.WaitForFunctionAsync(
                    @"() => {
            const t = (document.body?.innerText || '').toLowerCase();
            return ['thông tin doanh nghiệp','business info','mã số thuế','tax id',
                    'tên doanh nghiệp','legal business name'].some(k => t.includes(k));
        }",
                    new WaitForFunctionOptions { Timeout = 90000 }
                );
                // Extra settle time after the first keyword appears, so the rest of the section
                // can render.
                await Task.Delay(1500);

                // Splits the body text into non-empty trimmed lines. For each field it returns the
                // first value found, either on the line after a bare label or after "label:" on
                // the same line. Example: lines "Mã số thuế", "0101234567" give tax_code
                // "0101234567". A candidate line that is itself a known label is skipped, and up
                // to three following lines are checked.
                var info = await page.EvaluateFunctionAsync<Dictionary<string, string>>(@"
        () => {
            const norm = t => (t || '').replace(/\s+/g, ' ').replace(/[:：]\s*$/, '').trim().toLowerCase();

            const fields = {
                company_name: ['tên doanh nghiệp', 'tên pháp lý của doanh nghiệp', 'legal business name', 'business name'],
                address:      ['địa chỉ', 'địa chỉ doanh nghiệp', 'business address', 'address'],
                tax_code:     ['mã số thuế', 'mã số thuế doanh nghiệp', 'tax id', 'tax identification number', 'vat number'],
                currency:     ['đơn vị tiền tệ', 'tiền tệ', 'currency']
            };
            const allLabels = new Set(Object.values(fields).flat().map(norm));

            const lines = document.body.innerText
                .split('\n').map(x => x.trim()).filter(x => x.length > 0);

            function find(labels) {
                const ls = labels.map(norm);
                for (let i = 0; i < lines.length; i++) {
                    const line = norm(lines[i]);
                    // 1) dòng đúng bằng nhãn -> giá trị là dòng kế tiếp
                    if (ls.includes(line)) {
                        for (let j = i + 1; j < Math.min(i + 4, lines.length); j++) {
                            if (!allLabels.has(norm(lines[j]))) return lines[j];
                        }
                    }
                    // 2) dạng 'Nhãn: giá trị' trên cùng 1 dòng
                    for (const l of ls) {
                        if (line.startsWith(l + ':') || line.startsWith(l + ' :')) {
                            return lines[i].substring(lines[i].indexOf(':') + 1).trim();
                        }
                    }
                }
                return '';
            }

            const out = {};
            for (const k in fields) out[k] = find(fields[k]);
            return out;
        }");

                // All four keys are always present because the script assigns every field, with ''
                // when nothing is found. The indexing here cannot throw a missing-key error.
                BridetraLibrary.CreateLogFile("RESULT | name=[" + info["company_name"] + "] | tax=[" + info["tax_code"] + "] | addr=[" + info["address"] + "] | cur=[" + info["currency"] + "]", "");

                // Only when every field is blank are a screenshot and text dump written, to show
                // what the page actually contained.
                if (info.Values.All(string.IsNullOrWhiteSpace))
                {
                    await DumpDebugAsync(page, profileId);
                }

                // Returned as object, so GetInvoiceAdsAsync reads it through dynamic indexing.
                return info;
            }
            catch (Exception ex)
            {
                // Any failure, including a WaitForFunction timeout after 40 s or 90 s, is logged
                // with its full stack. It then tries a debug dump; a failure of that dump is
                // swallowed so the method still returns null.
                BridetraLibrary.CreateLogFile("ERROR: " + ex, "");
                if (page != null)
                {
                    try
                    {
                        await DumpDebugAsync(page, profileId);
                    }
                    catch { }
                }
                return null;
            }
            finally
            {
                // Closes the profile's browser even when the dump or extraction threw.
                await manager.CloseBrowserAsync(profileId);
            }
        }
        
        /// <summary>
        /// Writes a full-page PNG and the body's innerText into a "debug" folder under the
        /// application base directory. Both files share one base name.
        /// </summary>
        private static async Task DumpDebugAsync(IPage page, string profileId)
        {
            // 1. screenshot
            var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "debug");
            Directory.CreateDirectory(dir);

            // The timestamp has one-second resolution, so two dumps for the same profile in the
            // same second overwrite each other.
            var name = $"{profileId}_{DateTime.Now:yyyyMMdd_HHmmss}";

            // screenshot
            await page.ScreenshotAsync(Path.Combine(dir, $"{name}.png"), new ScreenshotOptions
            {
                FullPage = true
            });

            // Read after the screenshot so both files reflect roughly the same page state.
            var bodyText = await page.EvaluateExpressionAsync<string>("document.body.innerText");

            // 2. dump innerText toàn body
            File.WriteAllText(Path.Combine(dir, $"{name}.txt"), bodyText );

            BridetraLibrary.CreateLogFile($"dumped debug: {name} | url={page.Url}","");
        }

        /// <summary>
        /// Opens the ads manager accounts page and reads the act id from the redirected URL. It
        /// opens the ad-account combobox and collects every ad account id from the popup list. It
        /// returns (ids, actId), with ids null when the act id is missing or any step throws.
        /// </summary>
        public static async Task<(List<string> Ids, string ActId)> GetFacebookAdAccountIdsAsync(string profileId, string proxy = null)
        {
            LoginFaceBookResult result = new LoginFaceBookResult();
            var manager = new ProfileBrowserManager(null, null, true);
            string actId = "";
            try
            {
                var page = await manager.CreatePageAsync("", profileId, proxy);
                // Ads manager is expected to redirect to a URL carrying act=<id>. The id is read
                // from location.href after the body has text.
                string adsUrl = "https://adsmanager.facebook.com/adsmanager/manage/accounts?nav_source=no_referre";
                await page.EvaluateExpressionAsync($"window.location.href='{adsUrl}'");
                BridetraLibrary.CreateLogFile("domcontentloaded", "");

                // đợi body có text thật
                BridetraLibrary.CreateLogFile("wait body text", "");
                // Waits up to 40 s for the body to hold more than 200 characters, a sign the app
                // has rendered beyond a blank shell.
                await page.WaitForFunctionAsync(
                    "() => document.body && document.body.innerText.length > 200",
                    new WaitForFunctionOptions { Timeout = 40000 }
                );
                BridetraLibrary.CreateLogFile("body has text", "");

                // 1. Lấy ACT ID
                actId = await page.EvaluateExpressionAsync<string>(@"
                (function () {
                    var m = location.href.match(/act=(\d{10,})/);
                    return m ? m[1] : '';
                })();
                ");

                // No act parameter of 10 or more digits means no active ad account context.
                // Callers treat the empty actId as "no ad account".
                if (string.IsNullOrEmpty(actId))
                {
                    return (null, actId);
                }

                // sError gathers the combobox search log through the callback below. It is not
                // returned to callers.
                string sError = "";
                sError += "\nactId: " + actId;

                // 2. Tìm Ads Account combobox và bật popup
                var combo = await FindAdsAccountComboboxAsync(
                    page,
                    actId,
                    msg => { sError += msg + "\n"; },
                    60000
                );

                // The throw is caught by the method's own catch, which turns it into (null,
                // actId).
                if (combo == null)
                    throw new Exception("❌ Không xác định được Ads Account combobox");

                // Focuses the combobox, then Tab and Shift+Tab move focus away and back onto it
                // before Enter opens the list. Random pauses of 1200 to 2499 ms (Next's upper
                // bound is exclusive) separate the steps.
                await combo.FocusAsync();
                // ⏳ delay random
                var rnd = new Random();
                int delayMs = rnd.Next(1200, 2500);
                await Task.Delay(delayMs);
                await page.Keyboard.PressAsync("Tab");
                await page.Keyboard.DownAsync("Shift");
                await page.Keyboard.PressAsync("Tab");
                await page.Keyboard.UpAsync("Shift");
                await page.Keyboard.PressAsync("Enter");
                // Gives the popup list time to appear before the script looks for its layer root.
                await Task.Delay(rnd.Next(1200, 2500));

                // 3. DỌ TUẦN TỰ TRÊN MAIN PAGE (giống hệt cách JS console)
                var json = await page.EvaluateExpressionAsync<string>(@"
                (async function () {

                    const logs = [];
                    const root = document.querySelector('div[data-testid=""ContextualLayerRoot""]');

                    if (!root) {
                        return JSON.stringify({ ids: [], logs: ['NO_ROOT_MAIN'] });
                    }

                    logs.push('Root OK (MAIN PAGE)');

                    const ids = [];
                    let lastCount = 0;
                    let stableRounds = 0;
                    const start = Date.now();

                    while (Date.now() - start < 20000) {
                        // ép React render
                        root.scrollTop = root.scrollHeight;
                        await new Promise(r => setTimeout(r, 400));
                        root.scrollTop = 0;
                        await new Promise(r => setTimeout(r, 400));

                        const nodes = document.querySelectorAll('div[data-surface*=""ad_account""]');
                        logs.push('Node count=' + nodes.length);

                        nodes.forEach((n, i) => {
                            const ds = n.getAttribute('data-surface') || '';
                            const m = ds.match(/ad_account:(\d{10,})/);
                            if (m && !ids.includes(m[1])) {
                                ids.push(m[1]);
                                logs.push('FOUND=' + m[1]);
                            }
                        });

                        // =========================
                        // LOGIC BREAK CHUẨN
                        // =========================
                        if (ids.length > 0) {
                            if (ids.length === lastCount) {
                                stableRounds++;
                                logs.push('Stable round=' + stableRounds);
                            } else {
                                stableRounds = 0;
                                lastCount = ids.length;
                            }

                            // sau 2 vòng không đổi → dừng
                            if (stableRounds >= 2) {
                                logs.push('BREAK: ids stable');
                                break;
                            }
                        }

                        await new Promise(r => setTimeout(r, 600));
                    }

                    return JSON.stringify({ ids, logs });

                })()
                ");

                // The script scrolls the popup layer up and down for at most 20 s. It collects ids
                // from any element whose data-surface holds "ad_account:<10+ digits>", searched
                // across the whole document. It stops once a non-zero count stays the same for two
                // extra rounds. Example: counts 3, 3, 3 set stableRounds to 0, 1, 2 and then stop.
                var resultObj = JObject.Parse(json);
                // A missing "ids" property becomes an empty list. A "NO_ROOT_MAIN" result
                // therefore returns an empty list, not null.
                var ids = resultObj["ids"]?.ToObject<List<string>>() ?? new List<string>();
                var logs = resultObj["logs"]?.ToObject<List<string>>() ?? new List<string>();

                // Ids are distinct and in first-seen order, because the script skips ids it has
                // already pushed.
                return (ids, actId);
            }
            catch 
            {
                // Any exception, including the combobox timeout, yields null ids. actId keeps
                // whatever was read before the failure.
                return (null, actId);
            }
            finally
            {
                // The browser closes before GetInvoiceAdsAsync opens the same profile again.
                await manager.CloseBrowserAsync(profileId);
            }
        }

        /// <summary>
        /// Selects an ad account from the cache or from Facebook. It resolves that account's tax
        /// code, rejects accounts whose tax code differs from the current company's, then pages
        /// through the payment-activity table. The callback receives both status strings prefixed
        /// "msg: " and JSON snapshots of the invoice table.
        /// </summary>
        public static async Task<LoginFaceBookResult> GetInvoiceAdsAsync(Action<string> onUpdateJson, string sToFromDate, string key_Nick, string profileId, string proxy = null)
        {
            LoginFaceBookResult result = new LoginFaceBookResult();
            string asset_id = "";
            string cMst = "";
            try
            {

                //Lay AccAds trong cache
                List<dynamic> lstAccAds = new List<dynamic>();
                onUpdateJson?.Invoke("msg: Đang lấy danh sách tài khoản quảng cáo từ Server...");
                try
                {
                    // A cache read failure is only logged. The list stays empty, which forces a
                    // fetch from Facebook below.
                    lstAccAds = AccountAdsModel.Instance.GetListModel(key_Nick);
                }
                catch (Exception ex)
                {
                    BridetraLibrary.CreateLogFile(ex.ToString());
                }

                List<string> lstIdAccAds = new List<string>();
                bool bCallFromFaceBook = false;
                // With cached accounts, Facebook is not called on the first pass. The user must
                // choose the reload entry in the picker to fetch live ids.
                if (lstAccAds == null || lstAccAds.Count == 0)
                {
                    bCallFromFaceBook = true;
                }

                // Tạo vòng lặp cho phép Load lại ListAccAds
                while (true)
                {
                    //Gọi Api Lấy AccAds tại Facebook
                    if (bCallFromFaceBook)
                    {
                        onUpdateJson?.Invoke("msg: Đang lấy danh sách tài khoản quảng cáo từ Facebook...");
                        // Runs the full browser flow that opens ads manager and scrapes the
                        // account popup. This can take over a minute when the combobox is slow to
                        // appear.
                        var (Ids, ActId) = await GetFacebookAdAccountIdsAsync(profileId, proxy);
                        List <string> ids = Ids;
                        string actId = ActId;
                        // An empty actId is checked before the ids, so "account not found" wins
                        // over "no ids" when both are missing.
                        if (string.IsNullOrEmpty(actId))
                        {
                            result.Success = false;
                            result.Error = "Không tìm thấy tài khoản quảng cáo";
                            break;
                        }
                        if (ids == null || ids.Count == 0)
                        {
                            result.Success = false;
                            result.Error = "0. Không tìm thấy Id tài khoản quảng cáo";
                            break;
                        }
                        // Replaces the list with Facebook ids. On the first pass with a cache this
                        // line is skipped, and the list stays empty until merged.
                        lstIdAccAds = ids;
                    }

                    // Gộp id trong cache với id lấy từ Facebook
                    if (lstAccAds != null && lstAccAds.Count > 0)
                    {
                        // Tạo danh sách mới chứa Key (Facebook) + Value (Cache DB)
                        List<string> combinedIds = lstIdAccAds != null ? lstIdAccAds.ToList() : new List<string>();
                        // Cached entries come first, each formatted with its tax code when known.
                        // The Facebook ids (combinedIds) are then appended after them.
                        lstIdAccAds = new List<string>();

                        // Các ID đã có trong cache
                        var existingFacebookIds = new HashSet<string>();

                        foreach (var item in lstAccAds)
                        {
                            string id = item.Id_Acc_Ads;
                            string mst = item.Ma_So_Thue;

                            // Example: Id_Acc_Ads "1234567890" with Ma_So_Thue "0101234567" shows
                            // as "1234567890 (Mst: 0101234567)". With no tax code it shows as just
                            // "1234567890".
                            string display = id + (!string.IsNullOrEmpty(mst) ? $" (Mst: {mst})" : "");
                            lstIdAccAds.Add(display);
                            existingFacebookIds.Add(id);
                        }

                        // Đưa nốt ID từ Facebook chưa có trong DB vào sau
                        foreach (var fbIdLine in combinedIds)
                        {
                            // A Facebook id is skipped when it contains any cached id as a
                            // substring, not only on exact equality.
                            if (!existingFacebookIds.Any(id => fbIdLine.Contains(id)))
                            {
                                lstIdAccAds.Add(fbIdLine);
                            }
                        }
                    }

                    // --- LƯU MỚI / CẬP NHẬT VÀO KEY_NICK
                    foreach (string s in lstIdAccAds)
                    {
                        try
                        {
                            // Takes the text before the first '(' so display entries store only
                            // the bare id. Per-id insert failures, for example an id already
                            // stored, are ignored.
                            string id = s.Split('(')[0].Trim();
                            AccountAdsModel.Instance.InsertData(key_Nick, id);
                        }
                        catch { }

                    }

                    // Reached with an empty list only when both the cache and the Facebook result
                    // are empty.
                    if (lstIdAccAds == null || lstIdAccAds.Count == 0)
                    {
                        result.Success = false;
                        result.Error = "1. Không tìm thấy Id tài khoản quảng cáo";
                        break;
                    }

                    // Chọn tài khoản: nếu có ≥ 2 thì hiện popup, ngược lại lấy cái đầu tiên
                    asset_id = lstIdAccAds.FirstOrDefault();
                    if (lstIdAccAds.Count > 1)
                    {
                        var picker = new DrareTia.UserControlDrareTia.BridetraAccAdsPickerService();
                        asset_id = picker.BridetraPickAccAds(lstIdAccAds);
                    }

                    // An empty choice ends the flow with the cancel message as Error.
                    if (string.IsNullOrEmpty(asset_id))
                    {
                        result.Success = false;
                        result.Error = "Hủy tra cứu hóa đơn quảng cáo";
                        break; // Phá vòng lặp nếu bấm Cancel
                    }

                    // Nếu người dùng nhấn "Tải lại", đoạn mã dưới sẽ KHÔNG chạy được
                    // và vòng lặp while(true) quay lại đầu với bCallFromFaceBook = true
                    if (asset_id.Contains("reload"))
                    {
                        // Any choice containing "reload" loops back with a forced Facebook fetch.
                        // The next pass merges fresh ids with the same cache list read at the
                        // start.
                        bCallFromFaceBook = true;
                        continue;
                    }

                    // Nếu chọn ID thành công, vòng lặp sẽ kết thúc tại đây
                    break;

                }
                // Every break path except a successful pick sets Error, so a non-empty Error means
                // stop here.
                if (!string.IsNullOrEmpty(result.Error))
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Covers failures in cache handling, the picker, and the Facebook fetch beyond
                // what that helper already catches.
                result.Success = false;
                result.Error = ex.Message;
                return result;
            }


            // Entries without a cached tax code go through the billing settings page. The scraped
            // company data is then written back to the cache for later runs.
            if (!asset_id.ToLower().Contains("mst:"))
            {
                //Lay thong tin cong ty
                onUpdateJson?.Invoke("msg: Bắt đầu lấy thông tin doanh nghiệp...");
                // The helper returns null on failure. Indexing through dynamic with ?. then yields
                // null for every field rather than throwing.
                dynamic infoObject = await GetInfoCompanyAdsAsync($"https://business.facebook.com/billing_hub/payment_settings/?placement=ads_manager&asset_id={asset_id}", profileId);
                string sCom = infoObject?["company_name"];
                string sAdd = infoObject?["address"];
                string sMst = infoObject?["tax_code"];
                // Strips hyphens and the "verified" text that can follow the number on that page.
                // Example: "0101-234567" becomes "0101234567".
                sMst = sMst?.Replace("-", "").Replace("đã được xác minh", "").Trim();
                cMst = sMst;
                BridetraLibrary.CreateLogFile(sCom + "\n" + sAdd + "\n" + sMst);
                try
                {
                    // Null parts concatenate as empty, so the cache is updated only when at least
                    // one field was found.
                    if (!string.IsNullOrEmpty(sCom + sAdd + sMst))
                    {
                        AccountAdsModel.Instance.UpdateData(key_Nick, asset_id, sCom, sAdd, sMst);
                    }
                }
                catch
                {

                }
            }
            else
            {
                // Example: "1234567890 (Mst: 0101234567)" gives id "1234567890". After lowercasing
                // and splitting on "mst:", the second piece " 0101234567)" loses its ")" and
                // spaces, giving "0101234567".
                string sIdAcc = asset_id.Split('(')[0].Trim();
                cMst = asset_id.ToLower().Split(new[] { "mst:" }, StringSplitOptions.None)[1].Replace(")", "").Trim();
                asset_id = sIdAcc;
            }


            // No tax code means the buyer company cannot be checked, so no invoices are read.
            if (string.IsNullOrEmpty(cMst))
            {
                result.Success = false;
                result.Error = "Không tìm thấy thông tin doanh nghiệp mua hàng!"; 
                return result;
            }

            // Exact, case-sensitive comparison with the current company's trimmed tax code. A
            // difference in formatting such as leftover spaces inside the number fails the check.
            if (!cMst.Equals(Bridetra.Resource.PublicVariable.PubCompanyCurrent.Ma_So_Thue.Trim()))
            {
                result.Success = false;
                result.Error = "Mã số thuế " + cMst + " không không phải của công ty hiện thời (" + Bridetra.Resource.PublicVariable.PubCompanyCurrent.Ten_Cong_Ty + ")";
                return result;
            }

            // A new manager and browser session for the invoice pages, because the helpers above
            // closed theirs.
            ProfileBrowserManager manager = new ProfileBrowserManager(null, null, true);
            try
            {
                onUpdateJson?.Invoke("msg: Bắt đầu lấy danh sách hóa đơn...");
                var page = await manager.CreatePageAsync("", profileId, proxy);
                // The chosen account id is used for both asset_id and payment_account_id.
                // sToFromDate is passed unchanged as the date query value.
                string adsUrl = $"https://adsmanager.facebook.com/adsmanager/billing_hub/payment_activity/?asset_id={asset_id}&payment_account_id={asset_id}&date={sToFromDate}";
                BridetraLibrary.CreateLogFile(adsUrl);
                await page.EvaluateExpressionAsync("window.location.href=" + JsonConvert.SerializeObject(adsUrl));

                // Chờ bảng xuất hiện
                await page.WaitForSelectorAsync("table[aria-label='Giao dịch']", new WaitForSelectorOptions { Timeout = 20000 });

                // Vòng lặp dò nút Xem thêm
                int demKhongThayNut = 0;
                // The loop ends after 3 consecutive rounds with no "Xem thêm" button or after 50
                // rounds in total, whichever comes first. Clicking a button resets the miss
                // counter.
                int maxKhongThay = 3; // Nếu thấy 3 vòng liên tục không có nút thì mới thoát

                int lanLap = 0;       // Đếm số lần loop tổng thể
                int maxLap = 50;      // Giới hạn cứng 50 lần loop 
                while (demKhongThayNut < maxKhongThay && lanLap < maxLap)
                {
                    lanLap++; // Đếm lần lặp hiện tại

                    // Cuộn chậm từng bước 900px
                    await page.EvaluateExpressionAsync("window.scrollBy(0, 900)");
                    // Each round scrolls 900 px and waits 1.2 s before reading, so rows loaded on
                    // scroll are included.
                    await Task.Delay(1200);

                    // Đọc bảng hiện tại
                    var currentJson = await page.EvaluateExpressionAsync<string>(JsReadInvoiceTableJson);
                    // The table script returns every row currently in the table as a JSON array,
                    // or "[]" if the table is gone. Each callback therefore gets a full snapshot,
                    // and rows repeat across calls. Rows with fewer than 7 cells are skipped.
                    onUpdateJson?.Invoke(currentJson);

                    // Tìm và click nút "Xem thêm"
                    var showMoreBtn = await page.XPathAsync("//div[text()='Xem thêm']");
                    // The XPath needs the div's own text to equal the label exactly, so a
                    // differently worded or translated button is not found.
                    if (showMoreBtn.Length != 0)
                    {
                        // --- TRƯỜNG HỢP: CÓ NÚT ---
                        demKhongThayNut = 0;
                        // Clicks the first match, waits 2.5 s, then sends a second snapshot that
                        // includes the newly loaded rows.
                        await showMoreBtn[0].ClickAsync();
                        await Task.Delay(2500); // Đợi dữ liệu mới load xong

                        var updatedJson = await page.EvaluateExpressionAsync<string>(JsReadInvoiceTableJson);
                        onUpdateJson?.Invoke(updatedJson);
                        // Vòng lặp sẽ quay lại, cuộn tiếp và check nút tiếp theo
                    }
                    else
                    {
                        // --- TRƯỜNG HỢP: KHÔNG CÓ NÚT ---
                        demKhongThayNut++; // Tăng bộ đếm lên 1
                    }
                }
                // Success reflects completion of the paging loop. The invoice data itself has
                // already been delivered through the callback.
                result.Success = true;
                result.Html = "";
                result.Error = "";
                return result;
            }
            catch (Exception ex)
            {
                // Includes the 20 s timeout waiting for the table whose aria-label is "Giao dịch".
                // A page in another language times out here.
                result.Success = false;
                result.Error = ex.Message;
                return result;
            }
            finally
            {
                // Closes the invoice browser whether paging finished or failed.
                await manager.CloseBrowserAsync(profileId);
            }
        }

        // Hằng số giúp tránh lỗi ngoặc có thể giảm thao tác lỗi
        private static readonly string JsReadInvoiceTableJson = @"
                (() => {
                    const table = document.querySelector('table[aria-label=""Giao dịch""]');
                    if(!table) return JSON.stringify([]);
                    const rows = table.querySelectorAll('tr[role=""row""]');
                    const result = [];
                    rows.forEach(row => {
                        const cells = row.querySelectorAll('td');
                        if(cells.length < 7) return; // phải đủ 7 cột

                        const transactionId = cells[0]?.innerText?.trim() || '';
                            
                        let linkDetail = '';
                        const detailLink = cells[0]?.querySelector('a[href]');
                        if(detailLink) linkDetail = detailLink.href;

                        const date = cells[1]?.innerText?.trim() || '';
                        const amount = cells[2]?.innerText?.trim() || '';
                        const paymentMethod = cells[3]?.innerText?.trim() || '';
                        const paymentStatus = cells[4]?.innerText?.trim() || '';
                        const vatId = cells[5]?.innerText?.trim() || '';

                        // Cột 6: link PDF
                        let invoiceUrl = '';
                        const pdfLink = cells[6]?.querySelector('a[href*=""invoice""], a[href*=""pdf""]');
                        if(pdfLink) invoiceUrl = pdfLink.href;

                        result.push({
                            transactionId,
                            linkDetail,
                            date,
                            amount,
                            paymentMethod,
                            paymentStatus,
                            vatId,
                            invoiceUrl
                        });
                    });
                    return JSON.stringify(result);
                })()
            ";

        /// <summary>
        /// Opens an invoice URL with pathSaveFile passed to CreatePageAsync, then polls that folder
        /// for a .pdf. It returns the first PDF whose size is unchanged across 400 ms, or "" on
        /// timeout or error.
        /// </summary>
        public static async Task<string> DownloadPdfInvoiceAdsAsync(string sUrl, string pathSaveFile, string profileId, string proxy = null)
        {
            ProfileBrowserManager manager = new ProfileBrowserManager(null, null, true);
            try
            {
                // The same folder passed here is the one polled below for the downloaded file.
                var page = await manager.CreatePageAsync(pathSaveFile, profileId, proxy);
                await page.EvaluateExpressionAsync("window.location.href=" + JsonConvert.SerializeObject(sUrl));

                // ✅ KỸ THUẬT MẠNH NHẤT: Chờ và tự động dò file .pdf trong thư mục
                // Vòng lặp dò tìm file .pdf trong thư mục (tối đa 10 giây)
                for (int i = 0; i < 10; i++)
                {
                    // Any .pdf already in the folder also matches, and files[0] is taken in the
                    // order GetFiles returns them.
                    string[] files = Directory.GetFiles(pathSaveFile, "*.pdf");
                    if (files.Length > 0)
                    {
                        string filePath = files[0];
                        // ✅ Kiểm tra kích thước 2 lần liên tiếp để chắc chắn file đã tải xong hoàn toàn
                        long size1 = new FileInfo(filePath).Length;
                        await Task.Delay(400);
                        long size2 = new FileInfo(filePath).Length;

                        // Equal sizes 400 ms apart are treated as a finished download. A growing
                        // file is checked again on the next round.
                        if (size1 == size2)
                        {
                            return filePath; // Trả ngay đường dẫn file mà không cần ép kiểu byte JSON
                        }
                    }
                    // Ten rounds with 800 ms pauses, plus 400 ms for each round that found a file,
                    // bound the wait.
                    await Task.Delay(800);
                }
            }
            catch(Exception ex)
            {
                // Errors are only logged, and the method falls through to return "".
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
            finally
            {
                await manager.CloseBrowserAsync(profileId);
            }

            // Empty string is the failure value for both a timeout and an exception.
            return "";
        }

        /// <summary>
        /// Reads the subtotal, tax and service period for one invoice from its transaction details
        /// page and writes them into invItem. It always returns the same invItem, unchanged if the
        /// link, the ids or the page cannot be read.
        /// </summary>
        public static async Task<Invoice> GetDetailInvoiceAdsAsync(Invoice invItem, string profileId, string proxy = null)
        {
            ProfileBrowserManager manager = new ProfileBrowserManager(null, null, true);
            try
            {
                var page = await manager.CreatePageAsync("", profileId, proxy);
                // JsonInvoice must hold a "linkDetail" key. Missing JSON or a missing key throws,
                // and the outer catch only logs it.
                var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(invItem.JsonInvoice);
                string linkDetail = dict["linkDetail"];
                if (string.IsNullOrEmpty(linkDetail)) return invItem;

                // Dùng Regex để bóc asset_id và payment_account_id từ linkDetail chi tiết
                var regex = new Regex(@"[?&](asset_id|payment_account_id)=(\d+)");
                // Collects asset_id and payment_account_id from the query string. If a name
                // appears more than once, the last occurrence wins.
                var matches = regex.Matches(linkDetail);

                var queryParams = new Dictionary<string, string>();
                foreach (Match match in matches)
                {
                    queryParams[match.Groups[1].Value] = match.Groups[2].Value;
                }

                string assetId = queryParams.ContainsKey("asset_id") ? queryParams["asset_id"] : null;
                string paymentAccountId = queryParams.ContainsKey("payment_account_id") ? queryParams["payment_account_id"] : null;

                // One id alone is enough to continue. The other is then inserted into the details
                // URL as an empty value.
                if (string.IsNullOrEmpty(assetId) && string.IsNullOrEmpty(paymentAccountId)) return invItem;

                // ✅ 1. Tạo cái tab tạm để cào dữ liệu chi tiết
                // Cấu trúc lại URL đúng định dạng thanh địa chỉ Facebook yêu cầu
                try
                {
                    // Id_Email is used as the transaction_id. The navigation wait below is started
                    // together with the location change, so the DOMContentLoaded event is not
                    // missed before the wait subscribes.
                    string detailUrl = $"https://business.facebook.com/billing_hub/payment_activity/transaction_details?asset_id={assetId}&placement=ads_manager&payment_account_id={paymentAccountId}&transaction_id={invItem.Id_Email}";

                    // ⚡ ÉP ĐỢI: Phải chờ Navigation (Chuyển trang) xong thì biến mới được lấy kết quả, chặn đứng lỗi false ở lần chạy đầu
                    await Task.WhenAll(
                        page.WaitForNavigationAsync(new NavigationOptions
                        {
                            WaitUntil = new[] { WaitUntilNavigation.DOMContentLoaded },
                            Timeout = 10000
                        }),
                        page.EvaluateExpressionAsync("window.location.href=" + JsonConvert.SerializeObject(detailUrl))
                    );
                    BridetraLibrary.CreateLogFile($"xong buoc doi","");

                    // ✅ Thay vì sleep bừa, ta đợi hẳn object chứa tổng tiền và thuế xuất hiện
                    await page.WaitForFunctionAsync(@"function() {
                        var divs = document.querySelectorAll('div');
                        for(var i = 0; i < divs.length; i++) {
                            var text = divs[i].innerText;
                            if(text && (text.includes('Tổng phụ') || text.includes('Thuế') || text.includes('Chi tiết giao dịch'))) {
                                return true;
                            }
                        }
                        return false;
                    }", new WaitForFunctionOptions { Timeout = 10000 });

                    // ✅ Dùng lệnh lấy văn bản phẳng "document.body.innerText" để loại bỏ hoàn toàn lỗi tìm sai thẻ div (%) hoặc icon rác
                    string bodyText = await page.EvaluateExpressionAsync<string>("document.body.innerText");
                    // The whole page text is logged, and later parsing runs on this flat text
                    // rather than on individual elements.
                    BridetraLibrary.CreateLogFile(bodyText,"");
                    await Task.Delay(800);

                    // These defaults stay in place for any value the regexes below do not find, so
                    // a missing subtotal is stored as 0.
                    long totalPhu = 0, thuePhiThat = 0;
                    string fromToDate = "";

                    if (!string.IsNullOrEmpty(bodyText))
                    {
                        // 1. Lấy Tổng phụ
                        try
                        {
                            // Dots are thousands separators and are removed before parsing.
                            // Example: "Tổng phụ: 1.234.567" becomes 1234567. A comma or other
                            // currency format fails TryParse and leaves 0.
                            var matchTongPhu = Regex.Match(bodyText, @"Tổng phụ:\s*([\d\.]+)", RegexOptions.Multiline);
                            if (matchTongPhu.Success) long.TryParse(matchTongPhu.Groups[1].Value.Replace(".", ""), out totalPhu);
                        }
                        catch (Exception ex) { BridetraLibrary.CreateLogFile("READ TONG PHU ERROR: " + ex); }

                        // 2. Lấy Thuế
                        try
                        {
                            // Same format as the subtotal. Example: "Thuế: 123.457" gives 123457.
                            var matchThue = Regex.Match(bodyText, @"Thuế:\s*([\d\.]+)", RegexOptions.Multiline);
                            if (matchThue.Success) long.TryParse(matchThue.Groups[1].Value.Replace(".", ""), out thuePhiThat);
                        }
                        catch (Exception ex) { BridetraLibrary.CreateLogFile("READ THUE ERROR: " + ex); }

                        // 3. Lấy Từ ngày
                        try
                        {
                            // Captures the text from "Từ <time>" through "đến <time>" up to the
                            // first four-digit year after it. Because . does not cross newlines,
                            // the range must sit on one line.
                            var matchTuNgay = Regex.Match(bodyText, @"Từ\s+\d{1,2}:\d{2}.*?đến\s+\d{1,2}:\d{2}.*?\d{4}", RegexOptions.Multiline);
                            if (matchTuNgay.Success) fromToDate = matchTuNgay.Value.Trim();
                        }
                        catch (Exception ex) { BridetraLibrary.CreateLogFile("READ TU NGAY ERROR: " + ex); }
                    }

                    BridetraLibrary.CreateLogFile($"xong buoc parse", "");
                    // Cập nhật lại còng item
                    invItem.Tien_Tthue = totalPhu;
                    // The fields are written only after the page loaded and was read. A navigation
                    // or wait timeout leaves them untouched.
                    invItem.Tien_Thue = thuePhiThat;
                    invItem.THHDVu = fromToDate;
                    BridetraLibrary.CreateLogFile("Tien_Tthue: " + totalPhu.ToString());
                    BridetraLibrary.CreateLogFile("Tien_Thue: " + thuePhiThat.ToString());
                    BridetraLibrary.CreateLogFile("THHDVu: " + fromToDate);
                }
                catch (Exception ex)
                {
                    // Inner failures such as a navigation or content wait timeout return the item
                    // as it came in.
                    BridetraLibrary.CreateLogFile(ex.ToString());
                    return invItem;
                }
            }
            catch (Exception ex) { BridetraLibrary.CreateLogFile(ex.ToString()); }
            finally
            {
                // Closes the browser on every path, including the early returns inside the try.
                await manager.CloseBrowserAsync(profileId);
            }

            return invItem;
        }

        /// <summary>
        /// Opens Facebook and reports Success true if any known search-box placeholder appears
        /// within 3 s. Otherwise it reports Success false with an empty Error, or with the
        /// exception message if something threw.
        /// </summary>
        public static async Task<LoginFaceBookResult> CheckLoginAsync(string profileId, string proxy = null)
        {
            string faceUrl = "https://www.facebook.com/";
            LoginFaceBookResult result = new LoginFaceBookResult();
            var manager = new ProfileBrowserManager(null, null, true);
            try
            {
                var page = await manager.CreatePageAsync("", profileId, proxy);
                await page.EvaluateExpressionAsync($"window.location.href='{faceUrl}'");

                string[] searchPlaceholders = new[] { "Tìm kiếm trên Facebook", "Search Facebook", "Tìm kiếm", "Search" };

                foreach (var placeholder in searchPlaceholders)
                {
                    try
                    {
                        // Worst case is about 12 s for four placeholders, since each wait throws
                        // on timeout and the loop moves on.
                        var searchInput = await page.WaitForXPathAsync($"//input[@placeholder='{placeholder}']", new WaitForSelectorOptions { Timeout = 3000 });
                        if (searchInput != null)
                        {
                            result.Success = true; // Hiện Thanh tìm kiếm -> Đã đăng nhập
                            return result;
                        }

                    }
                    catch { continue; }
                }

                // An empty Error distinguishes "not logged in" from a failure, which carries the
                // exception message.
                result.Success = false; // Không Thanh tìm kiếm -> Chưa Đăng nhập
                result.Error = "";
                return result;
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
                result.Success = false; 
                result.Error = ex.Message;
                return result;
            }
            finally
            {
                await manager.CloseBrowserAsync(profileId);
            }
        }

        /// <summary>
        /// Extracts the c_user id and the matching display name from HTML text. It returns empty
        /// strings for whichever part is not found.
        /// </summary>
        public static (string id, string name) GetProfileFromHtml(string sHtml)
        {
            string cUserId = "";
            //CUserId
            string pattern = @"c_user=(\d+)";
            // Takes the first "c_user=<digits>" occurrence. Example: "...c_user=100012345; xs=..."
            // gives "100012345".
            var match = Regex.Match(
            sHtml,
            pattern,
            RegexOptions.Singleline);
            if (match.Success)
            {
                cUserId = match.Groups[1].Value;
            }


            //NAME
            string name = "";
            if (!string.IsNullOrEmpty(cUserId) && sHtml.Contains(cUserId))
            {
                // Matches a JSON fragment where some key maps to the id and is directly followed
                // by a "NAME" key. Example: "USER_ID":"100012345","NAME":"An" gives "An". The id
                // is regex-escaped.
                pattern = "\"[^\"]+\"\\s*:\\s*\"" + Regex.Escape(cUserId) + @"\""\s*,\s*\""NAME\""\s*:\s*\""([^\""]+)\""";

                match = Regex.Match(sHtml, pattern);
                if (match.Success)
                {
                    name = match.Groups[1].Value;
                    name = JsonConvert.DeserializeObject<string>("\"" + name + "\"");
                }
            }

            // Name is only searched when an id was found, so an HTML page with no c_user returns
            // ("", "").
            return (cUserId, name);
        }
    }
}
