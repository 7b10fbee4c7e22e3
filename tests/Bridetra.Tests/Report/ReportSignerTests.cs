using Bridetra.DrareTia.DTO;
using CrystalDecisions.CrystalReports.Engine;
using Xunit;

namespace Bridetra.Tests.Report
{
    /// <summary>
    /// The signers saved for a report (ReportByCom) are printed under it through
    /// Layout.ShowReportSigner (006 Layout.cs).
    /// </summary>
    public class ReportSignerTests
    {
        [Fact]
        public void SignerNamePrintsOnlyUnderATitle()
        {
            ReportByCom signers = new ReportByCom
            {
                Chuc_Danh1 = "Người lập biểu",
                Ten_Nguoi_Ky1 = "Nguyễn Văn An",
                Chuc_Danh2 = "",
                Ten_Nguoi_Ky2 = "Trần Thị Bình",
                Chuc_Danh3 = null,
                Ten_Nguoi_Ky3 = "Lê Văn Cường"
            };
            ReportDocument report = new ReportDocument();

            Bridetra.Report.Layout.ShowReportSigner(signers, report);

            Assert.Equal("Người lập biểu", report.GetParameterValue("Chuc_Danh1"));
            Assert.Equal("Nguyễn Văn An", report.GetParameterValue("Ten_Nguoi_Ky1"));
            Assert.Equal("", report.GetParameterValue("Chuc_Danh2"));
            Assert.Equal("", report.GetParameterValue("Ten_Nguoi_Ky2"));
            Assert.Equal("", report.GetParameterValue("Chuc_Danh3"));
            Assert.Equal("", report.GetParameterValue("Ten_Nguoi_Ky3"));
        }
    }
}
