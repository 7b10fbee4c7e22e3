using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using System;
using Xunit;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.Tests.ZalneVia
{
    /// <summary>
    /// The expiry rule of MainCrmWindow's panel and menu (J1/J26): an entry marked IsDisabled in
    /// Ght_Menu is greyed (MainCrmViewModel.CreatePanel) and refused (ZalneViaLib
    /// CheckExpirationDateFunction) once BridetraLibrary.DisabledPrograms says the signed-in
    /// account's licence has run out.
    /// </summary>
    public class LicenceExpiryTests
    {
        [Fact]
        public void Disabled_entries_close_when_the_licence_end_date_is_past_or_no_one_is_signed_in()
        {
            Account saved = PubAccountCurrent;
            try
            {
                DateTime today = BridetraLibrary.GetDatetime_UtcLocal().Date;

                PubAccountCurrent = new Account { Ngay_Het_Han = today.AddDays(1) };
                Assert.False(BridetraLibrary.DisabledPrograms());

                PubAccountCurrent = new Account { Ngay_Het_Han = today.AddDays(-1) };
                Assert.True(BridetraLibrary.DisabledPrograms());

                PubAccountCurrent = null;
                Assert.True(BridetraLibrary.DisabledPrograms());
            }
            finally
            {
                PubAccountCurrent = saved;
            }
        }
    }
}
