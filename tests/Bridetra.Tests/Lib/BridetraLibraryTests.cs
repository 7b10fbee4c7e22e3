using System;
using System.Globalization;
using System.Threading;
using Bridetra.Lib;
using Bridetra.Resource;
using Xunit;

namespace Bridetra.Tests.Lib
{
    public class BridetraLibraryTests
    {
        /// <summary>
        /// The thread culture is restored in finally, even when the action throws, so later tests
        /// on the thread see the old culture.
        /// </summary>
        private static T WithCulture<T>(string cultureName, Func<T> action)
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureName);
            try
            {
                return action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        [Fact]
        public void StoredUserNameDecryptsBackAndIsTheSameForTheSameName()
        {
            // Log-in and the account checks look accounts up by the stored (encrypted) user name.
            string stored = BridetraLibrary.EncryptString("nguyenvan.an");

            // A one-letter change in the name gives a different stored value.
            Assert.NotEqual("nguyenvan.an", stored);
            Assert.Equal(stored, BridetraLibrary.EncryptString("nguyenvan.an"));
            Assert.NotEqual(stored, BridetraLibrary.EncryptString("nguyenvan.ab"));
            Assert.Equal("nguyenvan.an", BridetraLibrary.DecryptString(stored));
        }

        [Fact]
        public void PasswordWithVietnameseLettersDecryptsBack()
        {
            // Vietnamese letters and symbols must survive the round trip unchanged.
            string stored = BridetraLibrary.EncryptString("Mật khẩu đúng 123!");

            Assert.Equal("Mật khẩu đúng 123!", BridetraLibrary.DecryptString(stored));
        }

        [Fact]
        public void NumbersWrittenIntoSqlUseAPointAndNoGroupingWhateverTheCulture()
        {
            // vi-VN writes 1.234.567,5: SQL would read that as another number or fail.
            Assert.Equal("1234567.50", WithCulture("vi-VN", () => BridetraLibrary.FormatDecimalWithoutComma(1234567.5m, "N2")));
            // "N2" still gives two decimals with no group separator, and the minus sign is kept.
            Assert.Equal("-1234.00", WithCulture("vi-VN", () => BridetraLibrary.FormatDecimalWithoutComma(-1234m, "N2")));
            // An empty format writes the decimals as they are. de-DE, with its decimal comma,
            // still gets a point.
            Assert.Equal("23150.25", WithCulture("vi-VN", () => BridetraLibrary.NumberFormatToSaveSQL(23150.25m, "")));
            Assert.Equal("0.0001", WithCulture("de-DE", () => BridetraLibrary.NumberFormatToSaveSQL(0.0001m, "")));
        }

        [Fact]
        public void DatesWrittenIntoSqlAreYearMonthDayAndReadBackExactly()
        {
            // The models write dates with PubStrDateTimeFormatToSave; the "show later" settings are
            // read back with ParseExact("yyyy-MM-dd HH:mm:ss").
            DateTime date = new DateTime(2025, 3, 26, 14, 5, 9);
            string text = WithCulture("vi-VN", () => string.Format(PublicVariable.PubStrDateTimeFormatToSave, date));

            Assert.Equal("2025-03-26 14:05:09", text);
            Assert.Equal(date, DateTime.ParseExact(text, PublicVariable.PubStrParseToDateTime, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void DatesShownKeepDayMonthYearWithSlashesWhateverTheCulture()
        {
            DateTime date = new DateTime(2025, 3, 26, 14, 5, 9);

            // true shows the date only. de-DE would otherwise write dots.
            Assert.Equal("26/03/2025", WithCulture("de-DE", () => BridetraLibrary.DateTimeToString(date, true)));
            Assert.Equal("26/03/2025 14:05:09", WithCulture("en-US", () => date.DateTimeToString(false)));
            Assert.Equal("Ngày 26 tháng 03 năm 2025", date.DateTimeToFullString());
        }

        [Fact]
        public void FilterPeriodsStartOnTheirFirstDayAndEndToday()
        {
            DateTime today = DateTime.Now.Date;

            // Code 1 starts the week on Monday, at most 6 days back. Code 2 is the month and code
            // 3 the quarter: for August, (8 − 1) / 3 × 3 + 1 = 7, July. Code 4 ends on 31
            // December, and an unknown code gives today.
            DateTime weekStart = BridetraLibrary.GetDateTimeToFilter(1, "Tu_Ngay");
            Assert.Equal(DayOfWeek.Monday, weekStart.DayOfWeek);
            Assert.InRange((today - weekStart).Days, 0, 6);
            Assert.Equal(new DateTime(today.Year, today.Month, 1), BridetraLibrary.GetDateTimeToFilter(2, "Tu_Ngay"));
            Assert.Equal(new DateTime(today.Year, (today.Month - 1) / 3 * 3 + 1, 1), BridetraLibrary.GetDateTimeToFilter(3, "Tu_Ngay"));
            Assert.Equal(today, BridetraLibrary.GetDateTimeToFilter(3, "Den_Ngay"));
            Assert.Equal(new DateTime(today.Year, 12, 31), BridetraLibrary.GetDateTimeToFilter(4, "Den_Ngay"));
            Assert.Equal(today, BridetraLibrary.GetDateTimeToFilter(10, "Tu_Ngay"));
        }

        [Theory]
        [InlineData("ketoan@congty.vn", true)]
        [InlineData("an.nguyen+hd@mail.com.vn", true)]
        [InlineData("ketoan@congty", false)]
        [InlineData("ketoan congty@mail.vn", false)]
        [InlineData("ketoan@@mail.vn", false)]
        [InlineData("", false)]
        public void EmailAddressCheck(string email, bool valid)
        {
            // The address needs one @, no spaces and a dotted domain.
            Assert.Equal(valid, BridetraLibrary.IsValidEmail(email));
        }
    }
}
