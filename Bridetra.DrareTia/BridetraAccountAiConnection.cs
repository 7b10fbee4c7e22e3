using Bridetra.Lib;
using PuppeteerSharp;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Opens an AI (Gemini) account in a local browser through PuppeteerSharp. Each account keeps
    /// its own browser profile folder (Fb_Profiles\...), so a sign-in made once stays in that
    /// profile. The sign-in itself is done by the user in the opened browser; this class waits for
    /// it and reads the signed-in account's name and e-mail from the page.
    /// </summary>
    public static class BridetraAccountAiConnection
    {
        #region Khai báo
        /// <summary>How long the user has to finish the sign-in before it counts as failed.</summary>
        private static readonly TimeSpan LoginTimeout = TimeSpan.FromMinutes(10);
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Google's account button reads "Google Account: Name (email)" (the label text follows the
        /// UI language, the "Name (email)" part does not).
        /// </summary>
        private static readonly Regex AccountLabel = new Regex(@":\s*(?<name>[^\r\n]+?)\s*\(\s*(?<email>[^()\s]+@[^()\s]+)\s*\)", RegexOptions.Compiled);
        private const string ScriptAccountLabel =
            "(() => { const a = document.querySelector('a[aria-label*=\"@\"][href*=\"accounts.google.com\"]') || document.querySelector('[aria-label*=\"@\"]'); return a ? a.getAttribute('aria-label') : ''; })()";
        private const string ScriptRecoveryInput =
            "(() => !!document.querySelector('input[name=\"knowledgePreregisteredEmailResponse\"]'))()";
        #endregion

        #region Đăng nhập
        /// <summary>
        /// Opens entryUrl in the profile's browser and waits until the user is signed in (the
        /// account button shows a name and an e-mail) or the browser is closed, the time runs out,
        /// or the token is cancelled. When Google asks for the recovery e-mail and one is given, it
        /// is typed in. With captureSnapshot a screenshot of the last page is kept in the profile
        /// folder (login_snapshot.png).
        /// </summary>
        public static async Task<LoginGeminiResult> LoginManualAsync(string entryUrl, string profilePath, string recoveryEmail, CancellationToken cancellationToken, bool captureSnapshot)
        {
            LoginGeminiResult result = new LoginGeminiResult { Success = false };
            IBrowser browser = null;
            IPage page = null;
            try
            {
                browser = await LaunchBrowserAsync(profilePath);
                page = (await browser.PagesAsync()).FirstOrDefault() ?? await browser.NewPageAsync();
                await page.GoToAsync(entryUrl, new NavigationOptions { WaitUntil = new[] { WaitUntilNavigation.DOMContentLoaded } });

                bool recoveryTyped = false;
                DateTime deadline = DateTime.UtcNow.Add(LoginTimeout);
                while (DateTime.UtcNow < deadline)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (browser.IsClosed || page.IsClosed)
                    {
                        result.Error = "Trình duyệt đã đóng trước khi đăng nhập xong";
                        return result;
                    }
                    try
                    {
                        if (!recoveryTyped && !string.IsNullOrEmpty(recoveryEmail) && await page.EvaluateExpressionAsync<bool>(ScriptRecoveryInput))
                        {
                            await page.TypeAsync("input[name=\"knowledgePreregisteredEmailResponse\"]", recoveryEmail);
                            await page.Keyboard.PressAsync("Enter");
                            recoveryTyped = true;
                        }
                        if (IsEntryPage(page.Url, entryUrl))
                        {
                            string label = await page.EvaluateExpressionAsync<string>(ScriptAccountLabel);
                            Match m = AccountLabel.Match(label ?? "");
                            if (m.Success)
                            {
                                result.Success = true;
                                result.Name = m.Groups["name"].Value.Trim();
                                result.Email = m.Groups["email"].Value.Trim().ToLower();
                                return result;
                            }
                        }
                    }
                    catch (PuppeteerException)
                    {
                        // The page navigates while the user signs in; a script that hits a page in
                        // transition is simply tried again on the next round.
                    }
                    await Task.Delay(PollInterval, cancellationToken);
                }
                result.Error = "Hết thời gian chờ đăng nhập";
                return result;
            }
            catch (OperationCanceledException)
            {
                result.Error = "Đã hủy đăng nhập";
                return result;
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString(), "");
                result.Error = ex.Message;
                return result;
            }
            finally
            {
                if (captureSnapshot && page != null && !page.IsClosed)
                {
                    try { await page.ScreenshotAsync(Path.Combine(Path.GetFullPath(profilePath), "login_snapshot.png")); } catch { }
                }
                if (browser != null && !browser.IsClosed)
                {
                    try { await browser.CloseAsync(); } catch { }
                }
            }
        }

        /// <summary>
        /// Opens the profile's browser for the user to set it up (sign in again, change settings)
        /// and returns when the user closes it.
        /// </summary>
        public static async Task OpenProfileForSetupAsync(string profilePath)
        {
            IBrowser browser = await LaunchBrowserAsync(profilePath);
            IPage page = (await browser.PagesAsync()).FirstOrDefault() ?? await browser.NewPageAsync();
            await page.GoToAsync("https://gemini.google.com/app", new NavigationOptions { WaitUntil = new[] { WaitUntilNavigation.DOMContentLoaded } });
            TaskCompletionSource<bool> closed = new TaskCompletionSource<bool>();
            browser.Disconnected += (s, e) => closed.TrySetResult(true);
            if (!browser.IsClosed)
                await closed.Task;
        }
        #endregion

        #region Trình duyệt
        /// <summary>
        /// A visible browser on the profile folder (created when missing), with the Chrome installed
        /// on the machine (ProfileBrowserManager.GetChromePath: the ChromePath setting, else a usual
        /// install place).
        /// </summary>
        private static async Task<IBrowser> LaunchBrowserAsync(string profilePath)
        {
            string userDataDir = Path.GetFullPath(profilePath);
            Directory.CreateDirectory(userDataDir);
            string executablePath = ProfileBrowserManager.GetChromePath();
            return await Puppeteer.LaunchAsync(new LaunchOptions
            {
                Headless = false,
                ExecutablePath = executablePath,
                UserDataDir = userDataDir,
                DefaultViewport = null,
                Args = new[] { "--no-first-run", "--no-default-browser-check", "--start-maximized" }
            });
        }

        /// <summary>
        /// The user is back on the entry site (not on the Google sign-in pages).
        /// </summary>
        private static bool IsEntryPage(string currentUrl, string entryUrl)
        {
            if (!Uri.TryCreate(currentUrl, UriKind.Absolute, out Uri cur) || !Uri.TryCreate(entryUrl, UriKind.Absolute, out Uri entry))
                return false;
            return cur.Host.Equals(entry.Host, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
