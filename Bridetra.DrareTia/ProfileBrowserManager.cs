using Bridetra.Lib;
using Newtonsoft.Json.Linq;
using PuppeteerSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// One browser opened on a profile: the profile's user-data folder keeps the log-in cookies
    /// between runs.
    /// </summary>
    public class ProfileBrowser
    {
        public bool Headless { get; set; }
        public IBrowser Browser { get; set; }
    }

    /// <summary>
    /// Browser profiles for PuppeteerSharp: a user-data folder per profile id under the profiles
    /// folder (Fb_Profiles beside the program), and at most one running browser per profile, shared
    /// by every manager (Chrome locks a user-data folder). The browser is the Chrome/Chromium
    /// installed on the machine: its path is the setting "ChromePath", else a usual install place;
    /// no browser is downloaded.
    /// </summary>
    public class ProfileBrowserManager
    {
        public const string KeyChromePath = "ChromePath";
        public const string FolderProfilesDefault = "Fb_Profiles";

        private static readonly Dictionary<string, ProfileBrowser> ListBrowser = new Dictionary<string, ProfileBrowser>(StringComparer.OrdinalIgnoreCase);
        private static readonly SemaphoreSlim LockBrowser = new SemaphoreSlim(1, 1);

        private static readonly string[] ListChromePathDefault =
        {
            @"C:\Program Files\Google\Chrome\Application\chrome.exe",
            @"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Google\Chrome\Application\chrome.exe")
        };

        private readonly string folderProfiles;
        private readonly string executablePath;
        private readonly bool headless;

        /// <summary>
        /// folderProfiles and executablePath null: the defaults (Fb_Profiles beside the program, the
        /// ChromePath setting). headless false opens a visible window (manual log-in).
        /// </summary>
        public ProfileBrowserManager(string folderProfiles, string executablePath, bool headless)
        {
            this.folderProfiles = string.IsNullOrEmpty(folderProfiles) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FolderProfilesDefault) : folderProfiles;
            this.executablePath = string.IsNullOrEmpty(executablePath) ? GetChromePath() : executablePath;
            this.headless = headless;
        }

        /// <summary>
        /// The browser to launch: the ChromePath setting when it names a file, else the first usual
        /// install place found; "" when none.
        /// </summary>
        public static string GetChromePath()
        {
            string path = BridetraLibrary.ReadValueFromXmlFile(KeyChromePath);
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                return path;
            }
            return ListChromePathDefault.FirstOrDefault(File.Exists) ?? "";
        }

        /// <summary>
        /// The user-data folder of a profile (a rooted profileId is used as it is).
        /// </summary>
        public string GetUserDataDir(string profileId)
        {
            return Path.Combine(folderProfiles, profileId ?? "");
        }

        /// <summary>
        /// True when the profile has been opened on this machine (its folder holds the browser's
        /// data), that is, a log-in was made here.
        /// </summary>
        public bool FolderProfileExists(string profileId)
        {
            if (string.IsNullOrEmpty(profileId))
            {
                return false;
            }
            string dir = GetUserDataDir(profileId);
            return Directory.Exists(dir) && Directory.EnumerateFileSystemEntries(dir).Any();
        }

        /// <summary>
        /// The running browser of the profile, or a new one. A browser that was closed by the user,
        /// or that runs with the other headless mode, is replaced.
        /// </summary>
        public async Task<ProfileBrowser> CreateOrGetBrowserAsync(string downloadDir, string profileId, string proxy = null)
        {
            await LockBrowser.WaitAsync().ConfigureAwait(false);
            try
            {
                if (ListBrowser.TryGetValue(profileId, out ProfileBrowser item))
                {
                    if (item.Browser != null && item.Browser.IsConnected && item.Headless == headless)
                    {
                        return item;
                    }
                    ListBrowser.Remove(profileId);
                    await CloseAsync(item).ConfigureAwait(false);
                }

                if (string.IsNullOrEmpty(executablePath) || !File.Exists(executablePath))
                {
                    throw new InvalidOperationException(string.Format("Không tìm thấy trình duyệt Chrome trên máy, hãy khai báo đường dẫn chrome.exe tại thiết lập \"{0}\"!", KeyChromePath));
                }

                string userDataDir = GetUserDataDir(profileId);
                Directory.CreateDirectory(userDataDir);
                SetPreferencesDownload(userDataDir);

                List<string> args = new List<string>
                {
                    "--no-first-run",
                    "--no-default-browser-check",
                    "--disable-notifications",
                    "--lang=vi-VN"
                };
                if (!string.IsNullOrEmpty(proxy))
                {
                    args.Add("--proxy-server=" + proxy);
                }

                IBrowser browser = await Puppeteer.LaunchAsync(new LaunchOptions
                {
                    Headless = headless,
                    ExecutablePath = executablePath,
                    UserDataDir = userDataDir,
                    DefaultViewport = null,
                    Args = args.ToArray()
                }).ConfigureAwait(false);

                item = new ProfileBrowser
                {
                    Headless = headless,
                    Browser = browser
                };
                ListBrowser[profileId] = item;
                return item;
            }
            finally
            {
                LockBrowser.Release();
            }
        }

        /// <summary>
        /// A tab of the profile's browser (the blank start tab when there is one). downloadDir, when
        /// given, receives the files the tab downloads.
        /// </summary>
        public async Task<IPage> CreatePageAsync(string downloadDir, string profileId, string proxy = null)
        {
            ProfileBrowser item = await CreateOrGetBrowserAsync(downloadDir, profileId, proxy).ConfigureAwait(false);
            IPage[] pages = await item.Browser.PagesAsync().ConfigureAwait(false);
            IPage page = pages.FirstOrDefault(x => !x.IsClosed && (x.Url == "about:blank" || string.IsNullOrEmpty(x.Url)));
            if (page == null)
            {
                page = await item.Browser.NewPageAsync().ConfigureAwait(false);
            }
            if (!string.IsNullOrEmpty(downloadDir))
            {
                Directory.CreateDirectory(downloadDir);
                await page.Client.SendAsync("Page.setDownloadBehavior", new Dictionary<string, object>
                {
                    { "behavior", "allow" },
                    { "downloadPath", Path.GetFullPath(downloadDir) }
                }).ConfigureAwait(false);
            }
            return page;
        }

        /// <summary>
        /// Makes the profile save a PDF it opens (an invoice link) into the tab's download folder
        /// instead of showing it, without asking: the keys plugins.always_open_pdf_externally and
        /// download.prompt_for_download of the profile's Default\Preferences.
        /// </summary>
        private static void SetPreferencesDownload(string userDataDir)
        {
            try
            {
                string folder = Path.Combine(userDataDir, "Default");
                string filePreferences = Path.Combine(folder, "Preferences");
                JObject preferences = File.Exists(filePreferences) ? JObject.Parse(File.ReadAllText(filePreferences)) : new JObject();
                preferences.Merge(JObject.Parse("{\"plugins\":{\"always_open_pdf_externally\":true},\"download\":{\"prompt_for_download\":false}}"));
                Directory.CreateDirectory(folder);
                File.WriteAllText(filePreferences, preferences.ToString(Newtonsoft.Json.Formatting.None));
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
        }

        /// <summary>
        /// Closes the profile's browser, when one runs.
        /// </summary>
        public async Task CloseBrowserAsync(string profileId)
        {
            ProfileBrowser item = null;
            await LockBrowser.WaitAsync().ConfigureAwait(false);
            try
            {
                if (profileId != null && ListBrowser.TryGetValue(profileId, out item))
                {
                    ListBrowser.Remove(profileId);
                }
            }
            finally
            {
                LockBrowser.Release();
            }
            await CloseAsync(item).ConfigureAwait(false);
        }

        private static async Task CloseAsync(ProfileBrowser item)
        {
            if (item?.Browser == null)
            {
                return;
            }
            try
            {
                await item.Browser.CloseAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
        }
    }
}
