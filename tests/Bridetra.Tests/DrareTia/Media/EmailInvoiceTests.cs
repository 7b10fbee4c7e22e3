using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;
using MimeKit;
using Xunit;

namespace Bridetra.Tests.DrareTia.Media
{
    /// <summary>
    /// The invoice inbox: a received message becomes a mail record with its invoice files, its
    /// status flags, and the invoice read from the attached XML. The messages are built here.
    /// </summary>
    public class EmailInvoiceTests
    {
        /// <summary>
        /// This is a minimal invoice XML. Totals: 1,000,000 before tax + 100,000 tax = 1,100,000.
        /// </summary>
        private const string XmlInvoice =
            "<HDon><DLHDon><TTChung><KHMSHDon>1</KHMSHDon><KHHDon>C25TAA</KHHDon><SHDon>123</SHDon><NLap>2025-03-26</NLap>" +
            "<DVTTe>VND</DVTTe><TGia>1</TGia></TTChung><NDHDon><NBan><Ten>Công ty A</Ten><MST>0101234567</MST><DChi>Hà Nội</DChi></NBan>" +
            "<NMua><Ten>Công ty B</Ten><MST>0309876543</MST><DChi>TP HCM</DChi></NMua><DSHHDVu><HHDVu><STT>1</STT><THHDVu>Dịch vụ</THHDVu>" +
            "<SLuong>1</SLuong><DGia>1000000</DGia><ThTien>1000000</ThTien><TSuat>10%</TSuat></HHDVu></DSHHDVu>" +
            "<TToan><TgTCThue>1000000</TgTCThue><TgTThue>100000</TgTThue><TgTTTBSo>1100000</TgTTTBSo></TToan></NDHDon></DLHDon></HDon>";

        private static MimeMessage Message(Action<BodyBuilder> attach)
        {
            MimeMessage message = new MimeMessage();
            message.From.Add(MailboxAddress.Parse("hoadon@congtya.vn"));
            message.To.Add(MailboxAddress.Parse("congtyb@hoadon.example"));
            message.Subject = "Hóa đơn điện tử số 123";
            message.Date = new DateTimeOffset(2025, 3, 27, 8, 0, 0, TimeSpan.FromHours(7));
            BodyBuilder builder = new BodyBuilder { TextBody = "Kính gửi quý khách hóa đơn." };
            attach(builder);
            message.Body = builder.ToMessageBody();
            return message;
        }

        /// <summary>
        /// Each call gets its own folder, so tests never share the files written there.
        /// </summary>
        private static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bridetra-tests-email", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void ReadMessageToEmail_KeepsTheAttachedInvoiceFiles()
        {
            byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4 test");
            MimeMessage message = Message(b =>
            {
                b.Attachments.Add("C25TAA_123.xml", Encoding.UTF8.GetBytes(XmlInvoice));
                b.Attachments.Add("C25TAA_123.pdf", pdf);
            });

            // The id and company key are stored exactly as passed.
            Email mail = UcEmailViewModel.ReadMessageToEmail(message, "7_uid1", 7);

            Assert.Equal("7_uid1", mail.Id_Email);
            Assert.Equal(7, mail.IdKey_Company);
            Assert.Equal("hoadon@congtya.vn", mail.From_Email);
            Assert.Equal("Hóa đơn điện tử số 123", mail.Subject);
            // A mail with an invoice file attached is marked identified.
            Assert.True(mail.IsIdentify);
            Assert.True(mail.IsActive);
            Assert.Equal("C25TAA_123.xml", mail.XmlFileName);
            // Files are kept as the base64 of their exact bytes.
            Assert.Equal(XmlInvoice, Encoding.UTF8.GetString(Convert.FromBase64String(mail.XmlFileBase64)));
            Assert.Equal("C25TAA_123.pdf", mail.PdfFileName);
            Assert.Equal(pdf, Convert.FromBase64String(mail.PdfFileBase64));
        }

        [Fact]
        public void ReadMessageToEmail_OpensAnAttachedZip()
        {
            // The third ZipArchive argument leaves zipStream open. Disposing the archive finishes
            // the zip, so ToArray must come after the using block.
            MemoryStream zipStream = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(zipStream, ZipArchiveMode.Create, true))
            {
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("hoadon/invoice.xml").Open()))
                {
                    writer.Write(XmlInvoice);
                }
            }
            MimeMessage message = Message(b => b.Attachments.Add("hoadon.zip", zipStream.ToArray()));

            Email mail = UcEmailViewModel.ReadMessageToEmail(message, "7_uid2", 7);

            // The folder inside the zip ("hoadon/") is dropped from the file name. A missing PDF
            // leaves an empty string.
            Assert.Equal("invoice.xml", mail.XmlFileName);
            Assert.Equal(XmlInvoice, Encoding.UTF8.GetString(Convert.FromBase64String(mail.XmlFileBase64)));
            Assert.Equal("", mail.PdfFileBase64);
        }

        [Fact]
        public void ReadMessageToEmail_MailWithoutFileIsNotIdentified()
        {
            // A mail without attachments is not identified, and its file names are empty strings
            // rather than null.
            Email mail = UcEmailViewModel.ReadMessageToEmail(Message(b => { }), "7_uid3", 7);

            Assert.False(mail.IsIdentify);
            Assert.Equal("", mail.XmlFileName);
            Assert.Equal("", mail.PdfFileName);
        }

        [Fact]
        public void ReadInvoiceFromEmail_ReadsTheAttachedXmlAsAPurchaseInvoice()
        {
            Email mail = UcEmailViewModel.ReadMessageToEmail(Message(b => b.Attachments.Add("hd.xml", Encoding.UTF8.GetBytes(XmlInvoice))), "7_uid4", 7);

            Invoice inv = UcEmailViewModel.ReadInvoiceFromEmail(mail, TempFolder());

            Assert.NotNull(inv);
            Assert.Equal("7_uid4", inv.Id_Email);
            // An invoice read from the inbox is a purchase invoice, type 1.
            Assert.Equal(1, inv.Loai_Hoa_Don);
            Assert.Equal("C25TAA", inv.So_Seri);
            Assert.Equal("123", inv.So_Hoa_Don);
            Assert.Equal(new DateTime(2025, 3, 26), inv.Ngay_Hoa_Don);
            Assert.Equal("0101234567", inv.Mst_Nban);
            Assert.Equal("0309876543", inv.Mst_Nmua);
            Assert.Equal(1000000m, inv.Tien_Tthue);
            Assert.Equal(100000m, inv.Tien_Thue);
            Assert.Equal(1100000m, inv.Tong_Tien);
            // The invoice keeps the name of the attachment it was read from.
            Assert.Equal("hd.xml", inv.XmlFileName);
        }

        [Fact]
        public void ReadInvoiceFromEmail_FileThatIsNoInvoiceGivesNone()
        {
            // XML that is not an HDon invoice gives null, not an exception.
            Email mail = UcEmailViewModel.ReadMessageToEmail(Message(b => b.Attachments.Add("hd.xml", Encoding.UTF8.GetBytes("<Khac><A>1</A></Khac>"))), "7_uid5", 7);

            Assert.Null(UcEmailViewModel.ReadInvoiceFromEmail(mail, TempFolder()));
        }

        /// <summary>
        /// The company tax code must equal the buyer's. Dashes and spaces are ignored
        /// ("0309-876-543 "). The seller's code and an empty code never match.
        /// </summary>
        [Theory]
        [InlineData("0309876543", true)]
        [InlineData("0309-876-543 ", true)]
        [InlineData("0101234567", false)]
        [InlineData("", false)]
        public void CheckEmail_InvoiceMustBeTheCompanys(string mstCompany, bool isCheck_Nmua)
        {
            Email mail = new Email();

            // The mail is marked checked whatever the result.
            UcEmailViewModel.CheckEmail(mail, new Invoice { Mst_Nmua = "0309876543" }, mstCompany);

            Assert.True(mail.IsChecked);
            Assert.Equal(isCheck_Nmua, mail.IsCheck_Nmua);
        }

        [Fact]
        public void CheckEmail_MailWithoutInvoiceIsNotTheCompanys()
        {
            // The flag starts true to show that a null invoice clears it rather than leaving it.
            Email mail = new Email { IsCheck_Nmua = true };

            UcEmailViewModel.CheckEmail(mail, null, "0309876543");

            Assert.True(mail.IsChecked);
            Assert.False(mail.IsCheck_Nmua);
        }

        [Fact]
        public void IsEmailToCompany_SortsASharedMailboxByRecipient()
        {
            MimeMessage message = Message(b => { });
            // The message now reaches two addresses: To congtyb and Delivered-To congtyc.
            message.Headers.Add("Delivered-To", "congtyc@hoadon.example");

            // The company's own mailbox (or none set) holds only its mails.
            Assert.True(UcEmailViewModel.IsEmailToCompany(message, "congtyx@hoadon.example", ""));
            // The two addresses are compared without regard to case.
            Assert.True(UcEmailViewModel.IsEmailToCompany(message, "congtyx@hoadon.example", "CongTyX@hoadon.example"));
            // A shared mailbox of the domain: To and Delivered-To count, other addresses do not.
            Assert.True(UcEmailViewModel.IsEmailToCompany(message, "CONGTYB@hoadon.example", "all@hoadon.example"));
            Assert.True(UcEmailViewModel.IsEmailToCompany(message, "congtyc@hoadon.example", "all@hoadon.example"));
            Assert.False(UcEmailViewModel.IsEmailToCompany(message, "congtyx@hoadon.example", "all@hoadon.example"));
        }
    }
}
