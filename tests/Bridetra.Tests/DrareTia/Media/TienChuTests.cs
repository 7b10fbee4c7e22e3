using Bridetra.DrareTia;
using Xunit;

namespace Bridetra.Tests.DrareTia.Media
{
    /// <summary>
    /// The amount in words written into a Meta invoice's XML (TgTTTBChu).
    /// </summary>
    public class TienChuTests
    {
        [Fact]
        public void DocTienBangChu_ReadsAnInvoiceTotal()
        {
            // 1,250,000 is read as "một triệu" followed by "hai trăm năm mươi nghìn". The suffix
            // is appended as given, leading space included.
            Assert.Equal("Một triệu hai trăm năm mươi nghìn đồng", TienChu.DocTienBangChu(1250000, " đồng"));
        }

        /// <summary>
        /// Cases covered: 1 after tens from twenty reads "mốt", 4 reads "tư", and a zero tens digit
        /// reads "linh". An inner group after a higher one is read in full, starting "không trăm".
        /// </summary>
        [Theory]
        [InlineData(0, "Không đồng")]
        [InlineData(15, "Mười lăm đồng")]
        [InlineData(21, "Hai mươi mốt đồng")]
        [InlineData(24, "Hai mươi tư đồng")]
        [InlineData(105, "Một trăm linh năm đồng")]
        [InlineData(110, "Một trăm mười đồng")]
        [InlineData(1000005, "Một triệu không trăm linh năm đồng")]
        [InlineData(2001000, "Hai triệu không trăm linh một nghìn đồng")]
        [InlineData(1000000000, "Một tỷ đồng")]
        public void DocTienBangChu_FollowsTheVietnameseReadingRules(long soTien, string expected)
        {
            Assert.Equal(expected, TienChu.DocTienBangChu(soTien, " đồng"));
        }

        [Fact]
        public void DocTienBangChu_ReadsTheLargestAmount()
        {
            // long.MaxValue, 9,223,372,036,854,775,807, reads from 9 "tỷ tỷ". The suffix is empty
            // here.
            Assert.StartsWith("Chín tỷ tỷ hai trăm hai mươi ba triệu tỷ", TienChu.DocTienBangChu(long.MaxValue, ""));
        }
    }
}
