using Bridetra.Resource;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Bridetra.Lib
{
    /// <summary>
    /// Shared helpers of both products: log file, the per-user XML settings file, date and number
    /// formats, e-mail checks and sending, encryption of stored credentials and the language
    /// string table.
    /// </summary>
    public static class BridetraLibrary
    {
        #region Fields

        private static readonly object lockLog = new object();
        private static readonly object lockXml = new object();

        /// <summary>
        /// Per-user settings file: one Item element per key, e.g.
        /// &lt;Item Key="SelectedPath" Value="D:\Invoice" /&gt;. Keys may be any text (company
        /// Ids, "IsShowLaterBasic", ...), so they are kept in an attribute.
        /// </summary>
        public static string PathFileXmlSetting = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Bridetra", "BridetraSetting.xml");

        /// <summary>
        /// Log folder beside the program; one file per day unless the caller names one.
        /// </summary>
        private static readonly string PathFolderLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");

        /// <summary>
        /// The language string tables, a ResourceDictionary per culture (keys MSG_Title_Notification,
        /// MSG_Erro_AddNew, ...). A culture without its own table uses the default one.
        /// </summary>
        private const string StrUriLanguageCulture = "pack://application:,,,/Bridetra.Resource;component/Language/StringResources.{0}.xaml";
        private const string StrUriLanguageDefault = "pack://application:,,,/Bridetra.Resource;component/Language/StringResources.xaml";

        // Key material of the stored credentials. The same input always gives the same stored
        // form, because accounts are looked up by the encrypted user name.
        private const string StrKeyCrypto = "Bridetra.Lib.BridetraLibrary";
        private static readonly byte[] SaltCrypto = Encoding.UTF8.GetBytes("Bridetra-Ten_Dang_Nhap-Mat_Khau");
        private static readonly byte[] KeyIvCrypto = Rfc2898DeriveBytes.Pbkdf2(StrKeyCrypto, SaltCrypto, 10000, HashAlgorithmName.SHA256, 48);

        #endregion Fields

        #region Log file

        /// <summary>
        /// Appends a time-stamped line to the log. fileName empty: Log\Log_yyyyMMdd.txt.
        /// Writing the log never throws: it is called from catch blocks.
        /// </summary>
        public static void CreateLogFile(string strLog, string fileName = "")
        {
            try
            {
                lock (lockLog)
                {
                    Directory.CreateDirectory(PathFolderLog);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = string.Format("Log_{0}.txt", DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
                    }
                    File.AppendAllText(Path.Combine(PathFolderLog, fileName),
                        string.Format("{0} {1}{2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), strLog, Environment.NewLine));
                }
            }
            catch
            {
            }
        }

        #endregion Log file

        #region XML settings file

        public static string ReadValueFromXmlFile(string key)
        {
            return ReadValueFromXmlFile(PathFileXmlSetting, key);
        }

        public static void SaveValueToXmlFile(string key, string value)
        {
            lock (lockXml)
            {
                XDocument doc = File.Exists(PathFileXmlSetting) ? XDocument.Load(PathFileXmlSetting) : new XDocument(new XElement("Settings"));
                XElement item = doc.Root.Elements("Item").FirstOrDefault(x => (string)x.Attribute("Key") == key);
                if (item == null)
                {
                    item = new XElement("Item", new XAttribute("Key", key));
                    doc.Root.Add(item);
                }
                item.SetAttributeValue("Value", value ?? "");
                Directory.CreateDirectory(Path.GetDirectoryName(PathFileXmlSetting));
                doc.Save(PathFileXmlSetting);
            }
        }

        /// <summary>
        /// Reads one account of the company's accounts file (same layout as the settings file,
        /// keys tktm, tkcn, tkdt, tkgv, tkvt). No file: "".
        /// </summary>
        public static string GetTaiKhoan(string pathFile, string key)
        {
            return ReadValueFromXmlFile(pathFile, key);
        }

        private static string ReadValueFromXmlFile(string pathFile, string key)
        {
            lock (lockXml)
            {
                if (string.IsNullOrEmpty(pathFile) || !File.Exists(pathFile))
                {
                    return "";
                }
                XElement item = XDocument.Load(pathFile).Root.Elements("Item").FirstOrDefault(x => (string)x.Attribute("Key") == key);
                return item == null ? "" : (string)item.Attribute("Value") ?? "";
            }
        }

        #endregion XML settings file

        #region Date time

        public static DateTime GetDatetimeUtc()
        {
            return DateTime.UtcNow;
        }

        /// <summary>
        /// The UTC clock shown in the machine's local time.
        /// </summary>
        public static DateTime GetDatetime_UtcLocal()
        {
            return DateTime.UtcNow.ToLocalTime();
        }

        /// <summary>
        /// The day of date with the time of day of time.
        /// </summary>
        public static DateTime MyDateTime(DateTime date, DateTime time)
        {
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
        }

        /// <summary>
        /// Bounds of a period of LOAI_THOIGIAN_LOC, both days included: 1 this week (from Monday),
        /// 2 this month, 3 this quarter, each up to today; 4 this year (1 January to 31 December);
        /// any other value (0 none, 10 free range) today. sType is "Tu_Ngay" or "Den_Ngay".
        /// </summary>
        public static DateTime GetDateTimeToFilter(int loaiThoiGian, string sType)
        {
            DateTime today = GetDatetime_UtcLocal().Date;
            DateTime tuNgay = today;
            DateTime denNgay = today;
            switch (loaiThoiGian)
            {
                case 1:
                    int iPos = (int)today.DayOfWeek;
                    if (iPos == 0)
                        iPos = 7;
                    tuNgay = today.AddDays(1 - iPos);
                    break;
                case 2:
                    tuNgay = new DateTime(today.Year, today.Month, 1);
                    break;
                case 3:
                    tuNgay = new DateTime(today.Year, (today.Month - 1) / 3 * 3 + 1, 1);
                    break;
                case 4:
                    tuNgay = new DateTime(today.Year, 1, 1);
                    denNgay = new DateTime(today.Year, 12, 31);
                    break;
            }
            return sType.Equals("Tu_Ngay") ? tuNgay : denNgay;
        }

        /// <summary>
        /// dd/MM/yyyy, with HH:mm:ss unless bOnlyDate.
        /// </summary>
        public static string DateTimeToString(this DateTime date, bool bOnlyDate)
        {
            return date.ToString(bOnlyDate ? "dd/MM/yyyy" : "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string DateTimeToShortString(DateTime date)
        {
            return date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The date line of a printed invoice: "Ngày 05 tháng 03 năm 2021".
        /// </summary>
        public static string DateTimeToFullString(this DateTime date)
        {
            return string.Format("Ngày {0} tháng {1} năm {2}", date.ToString("dd", CultureInfo.InvariantCulture),
                date.ToString("MM", CultureInfo.InvariantCulture), date.ToString("yyyy", CultureInfo.InvariantCulture));
        }

        #endregion Date time

        #region Number

        /// <summary>
        /// A number as SQL takes it: "." for decimals and no group separator, whatever the culture.
        /// format empty: every digit of the value.
        /// </summary>
        public static string NumberFormatToSaveSQL(decimal value, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }
            return FormatDecimalWithoutComma(value, format);
        }

        /// <summary>
        /// value.ToString(format) with "." for decimals and the thousands commas removed, e.g.
        /// 1234.5 with "N2" gives "1234.50".
        /// </summary>
        public static string FormatDecimalWithoutComma(decimal value, string format)
        {
            return value.ToString(format, CultureInfo.InvariantCulture).Replace(",", "");
        }

        /// <summary>
        /// ISO code of the currency of the current culture, e.g. "VND" for vi-VN.
        /// </summary>
        public static string SetCurrencyByCulture()
        {
            return new RegionInfo(Thread.CurrentThread.CurrentCulture.Name).ISOCurrencySymbol;
        }

        #endregion Number

        #region E-mail

        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return false;
            }
            return Regex.IsMatch(email.Trim(), @"^[A-Za-z0-9._%+\-]+@[A-Za-z0-9\-]+(\.[A-Za-z0-9\-]+)*\.[A-Za-z]{2,}$");
        }

        /// <summary>
        /// A company's e-mail is only the mailbox name; its address is that name at
        /// PubDomainEmailReceivedEmail.
        /// </summary>
        public static bool IsValidEmailBridetra(string email)
        {
            return IsValidEmail(string.Format("{0}@{1}", email, PublicVariable.PubDomainEmailReceivedEmail));
        }

        /// <summary>
        /// Sends a plain-text mail over SMTP. Server and account come from the settings file:
        /// smtp_server, smtp_port (587 when empty), smtp_user (also the sender) and smtp_password
        /// (stored with EncryptString). A failure is written to the log.
        /// </summary>
        public static void BridetraSendEmail(string emailTo, string subject, string body)
        {
            try
            {
                string server = ReadValueFromXmlFile("smtp_server");
                string port = ReadValueFromXmlFile("smtp_port");
                string user = ReadValueFromXmlFile("smtp_user");
                string password = DecryptString(ReadValueFromXmlFile("smtp_password"));

                MimeMessage message = new MimeMessage();
                message.From.Add(MailboxAddress.Parse(user));
                message.To.Add(MailboxAddress.Parse(emailTo));
                message.Subject = subject;
                message.Body = new TextPart("plain") { Text = body };

                using (SmtpClient client = new SmtpClient())
                {
                    client.Connect(server, string.IsNullOrEmpty(port) ? 587 : int.Parse(port), SecureSocketOptions.Auto);
                    client.Authenticate(user, password);
                    client.Send(message);
                    client.Disconnect(true);
                }
            }
            catch (Exception ex)
            {
                CreateLogFile("BridetraSendEmail: " + ex.ToString());
            }
        }

        #endregion E-mail

        #region Encryption

        /// <summary>
        /// AES of the text, in Base64. Deterministic: a fixed key and IV, so equal texts give
        /// equal stored forms.
        /// </summary>
        public static string EncryptString(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return "";
            }
            using (Aes aes = CreateAes())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(aes.EncryptCbc(bytes, aes.IV));
            }
        }

        public static string DecryptString(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return "";
            }
            using (Aes aes = CreateAes())
            {
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), aes.IV));
            }
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Key = KeyIvCrypto.Take(32).ToArray();
            aes.IV = KeyIvCrypto.Skip(32).ToArray();
            return aes;
        }

        #endregion Encryption

        #region Language

        /// <summary>
        /// Text of key in the language table now in force (see GetResourceLanguage); the key
        /// itself when the table has no such entry.
        /// </summary>
        public static string GetStringFromCurrentResource(string key)
        {
            object value = null;
            if (Application.Current != null)
            {
                value = Application.Current.TryFindResource(key);
            }
            return value == null ? key : value.ToString();
        }

        /// <summary>
        /// Puts the language of cultureName in force for the window (and the application): the
        /// thread culture, and the language table merged into the resources, replacing the one
        /// merged before. cultureName null: PubCultureForLanguageDefault.
        /// </summary>
        public static void GetResourceLanguage(Window window, string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
            {
                cultureName = PublicVariable.PubCultureForLanguageDefault;
            }
            if (string.IsNullOrEmpty(cultureName))
            {
                cultureName = Thread.CurrentThread.CurrentCulture.Name;
            }
            CultureInfo culture = new CultureInfo(cultureName);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            ResourceDictionary dictionary;
            try
            {
                dictionary = new ResourceDictionary() { Source = new Uri(string.Format(StrUriLanguageCulture, cultureName)) };
            }
            catch (IOException)
            {
                dictionary = new ResourceDictionary() { Source = new Uri(StrUriLanguageDefault) };
            }
            SetLanguageDictionary(window.Resources, dictionary);
            if (Application.Current != null)
            {
                SetLanguageDictionary(Application.Current.Resources, dictionary);
            }
        }

        private static void SetLanguageDictionary(ResourceDictionary resources, ResourceDictionary dictionary)
        {
            ResourceDictionary old = resources.MergedDictionaries.FirstOrDefault(x => x.Source != null && x.Source.OriginalString.Contains("/Language/StringResources"));
            if (old != null)
            {
                resources.MergedDictionaries.Remove(old);
            }
            resources.MergedDictionaries.Add(dictionary);
        }

        #endregion Language

        #region Window and grid

        public static Window GetWindowParent(DependencyObject child)
        {
            return Window.GetWindow(child);
        }

        /// <summary>
        /// Selects row index (the first row when index is outside the list), brings it into view
        /// and gives it the focus. An empty grid is left as it is.
        /// </summary>
        public static void SelectFirstRowDataGrid(DataGrid grid, int index = 0)
        {
            if (grid.Items.Count == 0)
            {
                return;
            }
            if (index < 0 || index >= grid.Items.Count)
            {
                index = 0;
            }
            grid.SelectedIndex = index;
            grid.UpdateLayout();
            grid.ScrollIntoView(grid.Items[index]);
            DataGridRow row = grid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
            if (row != null)
            {
                row.Focus();
            }
        }

        /// <summary>
        /// Name of the lookup table stored as text (VariableList.TableNameType); EMPTY when the
        /// text names none.
        /// </summary>
        public static PublicVariable.BridetraEnumListName GetEnumTableLookupByString(string tableName)
        {
            PublicVariable.BridetraEnumListName result;
            if (Enum.TryParse(tableName, out result))
            {
                return result;
            }
            return PublicVariable.BridetraEnumListName.EMPTY;
        }

        #endregion Window and grid

        #region Files and programs

        /// <summary>
        /// File name (without folder) of the first PDF in folder; "" when there is none.
        /// </summary>
        public static string GetPdfFileNameExitst(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return "";
            }
            string file = Directory.GetFiles(folder, "*.pdf").OrderBy(x => x).FirstOrDefault();
            return file == null ? "" : Path.GetFileName(file);
        }

        public static void OpenFolder(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        public static void OpenMyFilePdf(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// Browser profile folder of a Facebook nick (under the profile manager's folder).
        /// </summary>
        public static string GetProfileNameFaceById(string id)
        {
            return string.Format("Face_{0}", id);
        }

        /// <summary>
        /// Browser profile folder of a Gemini account (callers put it under "Fb_Profiles").
        /// </summary>
        public static string GetProfileNameGeminiById(string id)
        {
            return string.Format("Gemini_{0}", id);
        }

        /// <summary>
        /// Physical address of the first network card that is up, other than loopback.
        /// </summary>
        public static string GetMACAddress()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return nic == null ? "" : nic.GetPhysicalAddress().ToString();
        }

        /// <summary>
        /// True when the current account's licence has run out (its end date is past), so the
        /// menu items marked IsDisabled are closed.
        /// </summary>
        public static bool DisabledPrograms()
        {
            return PublicVariable.PubAccountCurrent == null
                || PublicVariable.PubAccountCurrent.Ngay_Het_Han.Date < GetDatetime_UtcLocal().Date;
        }

        #endregion Files and programs
    }
}
