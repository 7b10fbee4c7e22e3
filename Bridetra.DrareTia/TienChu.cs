using System;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Amount in words, in Vietnamese, as an invoice prints it (TgTTTBChu): "Một triệu hai trăm
    /// nghìn đồng". The first letter is upper case; the suffix (" đồng") is added as given.
    /// </summary>
    public static class TienChu
    {
        private static readonly string[] ChuSo = { "không", "một", "hai", "ba", "bốn", "năm", "sáu", "bảy", "tám", "chín" };
        private static readonly string[] DonVi = { "", " nghìn", " triệu", " tỷ", " nghìn tỷ", " triệu tỷ", " tỷ tỷ" };

        public static string DocTienBangChu(long soTien, string strTail)
        {
            if (soTien == 0)
            {
                return "Không" + strTail;
            }
            long so = soTien;

            // Groups of three digits from the right: units, thousands, millions, ...
            int[] nhom = new int[DonVi.Length];
            int soNhom = 0;
            while (so > 0)
            {
                nhom[soNhom++] = (int)(so % 1000);
                so /= 1000;
            }

            string ketQua = "";
            for (int i = soNhom - 1; i >= 0; i--)
            {
                if (nhom[i] == 0)
                {
                    continue;
                }
                // A group after a higher one is read in full ("không trăm linh năm"), the leading
                // group as it is ("năm").
                bool isDayDu = i < soNhom - 1;
                ketQua += " " + DocBaSo(nhom[i], isDayDu) + DonVi[i];
            }

            ketQua = ketQua.Trim();
            return char.ToUpper(ketQua[0]) + ketQua.Substring(1) + strTail;
        }

        /// <summary>
        /// One group of three digits: "một trăm linh năm", "hai mươi mốt", "mười lăm".
        /// </summary>
        private static string DocBaSo(int baSo, bool isDayDu)
        {
            int tram = baSo / 100;
            int chuc = baSo % 100 / 10;
            int donvi = baSo % 10;
            string ketQua = "";

            if (tram > 0 || isDayDu)
            {
                ketQua = ChuSo[tram] + " trăm";
                if (chuc == 0 && donvi > 0)
                {
                    ketQua += " linh";
                }
            }

            if (chuc > 1)
            {
                ketQua += " " + ChuSo[chuc] + " mươi";
            }
            else if (chuc == 1)
            {
                ketQua += " mười";
            }

            if (donvi > 0)
            {
                string chuDonVi = ChuSo[donvi];
                if (donvi == 1 && chuc > 1)
                {
                    chuDonVi = "mốt";
                }
                else if (donvi == 5 && chuc > 0)
                {
                    chuDonVi = "lăm";
                }
                else if (donvi == 4 && chuc > 1)
                {
                    chuDonVi = "tư";
                }
                ketQua += " " + chuDonVi;
            }
            return ketQua.Trim();
        }
    }
}
