using Bridetra.DrareTia;
using Bridetra.ZalneVia.DTO;
using Xunit;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.Tests.DrareTia.Core
{
    /// <summary>
    /// The licence rule behind DrareTia's main-window menu (DrareTiaLib.CheckLimitedFunction /
    /// CheckDisabledFunction): a function outside the current plan is refused. The rule reads the
    /// shared PubVersionCurrent, so these tests run in one collection with the other tests that set it.
    /// </summary>
    [Collection("PubVersionCurrent")]
    public class DrareTiaPlanRulesTests
    {
        [Theory]
        [InlineData(BridetraEnumVersion.BridetraStarter, false, true)]
        [InlineData(BridetraEnumVersion.BridetraStarter, true, false)]
        [InlineData(BridetraEnumVersion.BridetraBasic, false, true)]
        [InlineData(BridetraEnumVersion.BridetraProfessional, false, true)]
        [InlineData(BridetraEnumVersion.BridetraAdvance, false, true)]
        [InlineData(BridetraEnumVersion.BridetraAdvance, true, false)]
        public void A_function_is_limited_only_when_the_current_plan_does_not_include_it(BridetraEnumVersion plan, bool inPlan, bool limited)
        {
            Menu menuItem = new Menu
            {
                Key_Command = "QuanLyNguoiDungViewCommand",
                IsStarter = plan == BridetraEnumVersion.BridetraStarter && inPlan,
                IsBasic = plan == BridetraEnumVersion.BridetraBasic && inPlan,
                IsProfessional = plan == BridetraEnumVersion.BridetraProfessional && inPlan,
                IsAdvance = plan == BridetraEnumVersion.BridetraAdvance && inPlan
            };
            BridetraEnumVersion saved = PubVersionCurrent;
            try
            {
                PubVersionCurrent = plan;
                Assert.Equal(limited, DrareTiaLib.CheckLimitedFunction(menuItem));
            }
            finally
            {
                PubVersionCurrent = saved;
            }
        }

        [Fact]
        public void The_menu_opens_a_function_of_the_plan_without_a_notice()
        {
            BridetraEnumVersion saved = PubVersionCurrent;
            try
            {
                // An expired account runs on Starter: the system functions stay open to it.
                PubVersionCurrent = BridetraEnumVersion.Starter;
                Assert.False(DrareTiaLib.CheckDisabledFunction(null, new Menu { IsStarter = true }));
            }
            finally
            {
                PubVersionCurrent = saved;
            }
        }
    }
}
