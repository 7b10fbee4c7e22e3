/*
 * Pulls individual fields out of the plain text of a Vietnamese e-invoice PDF: invoice number,
 * serial, date, payment method, party names, tax codes, address, amounts and lookup code.
 * PdfToString produces the text, and every extractor then scans that same string independently, so
 * they can be called in any order. Most extractors hand a bilingual label to
 * GetValueStringFromPdfContent, which returns the rest of that label's line and optionally the
 * next line. Extractors try several label spellings in turn and keep the first non-empty hit.
 * Amounts and dates then pass through StringPdfToNumber and StringPdfToDate.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

namespace Bridetra.Lib
{
    public static class ExtraPdfInvoice
    {
        /// <summary>
        /// Finds the first line that begins with one of four labels, tried in a fixed order, and
        /// strips the label part to leave the number. With Multiline, the lazy (.*?)$ stops at the
        /// first line end even though Singleline lets the dot cross newlines. Spaces are removed
        /// from the result.
        /// </summary>
        public static string So_Hoa_Don(string contentPdf, bool bWraptext = false)
        {
            string stringListNumberInvo = "";
            string strNoteNumberInvo = "Số hóa đơn";
            string pattern = String.Format(@"^{0}(.*?)$", strNoteNumberInvo);
            // Only the first match is kept; later matches are iterated but ignored because the
            // guard below is already false.
            foreach (Match m in Regex.Matches(contentPdf, pattern, RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                string item = m.ToString();
                if (string.IsNullOrEmpty(stringListNumberInvo))
                {
                    stringListNumberInvo = item;
                }
            }
            if (string.IsNullOrEmpty(stringListNumberInvo))
            {
                // The label is inserted into a regex, so \D matches any single non-digit character
                // between "số " and "no".
                strNoteNumberInvo = "số \\Dno";
                pattern = String.Format(@"^{0}(.*?)$", strNoteNumberInvo);
                foreach (Match m in Regex.Matches(contentPdf, pattern, RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    string item = m.ToString();
                    if (string.IsNullOrEmpty(stringListNumberInvo))
                    {
                        stringListNumberInvo = item;
                    }
                }
            }
            if (string.IsNullOrEmpty(stringListNumberInvo))
            {
                strNoteNumberInvo = "số \\Din";
                pattern = String.Format(@"^{0}(.*?)$", strNoteNumberInvo);
                foreach (Match m in Regex.Matches(contentPdf, pattern, RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    string item = m.ToString();
                    if (string.IsNullOrEmpty(stringListNumberInvo))
                    {
                        stringListNumberInvo = item;
                    }
                }
            }
            if (string.IsNullOrEmpty(stringListNumberInvo))
            {
                strNoteNumberInvo = "số:";
                pattern = String.Format(@"^{0}(.*?)$", strNoteNumberInvo);
                foreach (Match m in Regex.Matches(contentPdf, pattern, RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    string item = m.ToString();
                    if (string.IsNullOrEmpty(stringListNumberInvo))
                    {
                        stringListNumberInvo = item;
                    }
                }
            }
            // Remembers the original-case text up to and including the first colon, so it can
            // later be used as a label for GetValueStringFromPdfContent if the line itself yields
            // nothing.
            string note = "";
            if (stringListNumberInvo.IndexOf(":") > 0)
            {
                note = stringListNumberInvo.Substring(0, stringListNumberInvo.IndexOf(":") + 1);
            }

            // Example: "Số hóa đơn (Invoice No.): 0000123" gives note "Số hóa đơn (Invoice No.):",
            // then the text after the colon, " 0000123", and finally "0000123" once spaces are
            // removed.
            stringListNumberInvo = stringListNumberInvo.ToLower().Replace("  ", " ");
            if (stringListNumberInvo.IndexOf(":") > 0)
            {
                stringListNumberInvo = stringListNumberInvo.Substring(stringListNumberInvo.IndexOf(":") + 1);
            }
            // Drops everything up to a closing parenthesis so an English gloss such as "(no.)"
            // that remains after the colon step is not returned as part of the number.
            if (stringListNumberInvo.IndexOf(")") > 0)
            {
                stringListNumberInvo = stringListNumberInvo.Substring(stringListNumberInvo.IndexOf(")") + 1);
            }
            // Removes the label when it is still at the start, which happens when the line had no
            // colon or parenthesis to cut at.
            if (Regex.IsMatch(stringListNumberInvo, "^" + strNoteNumberInvo, RegexOptions.IgnoreCase))
            {
                stringListNumberInvo = Regex.Replace(stringListNumberInvo, "^" + strNoteNumberInvo, "", RegexOptions.IgnoreCase);
            }
            // When the label's own line is empty after stripping, wrapped lookup reads the
            // following line as well. If no colon was found, note is empty and
            // GetValueStringFromPdfContent finds it at index 0, which it treats as not found and
            // answers with "".
            if (string.IsNullOrEmpty(stringListNumberInvo))
            {
                stringListNumberInvo = GetValueStringFromPdfContent(contentPdf, note, true);
            }
            return stringListNumberInvo.Replace(" ", "").Trim();
        }
        /// <summary>
        /// Unlike So_Hoa_Don, the "ký hiệu" pattern is not anchored, so the label may appear
        /// anywhere on a line. The result is upper-cased with spaces removed.
        /// </summary>
        public static string So_Seri(string contentPdf, bool bWraptext = false)
        {
            string stringListNumberInvo = "";
            string strNoteNumberInvo = "ký hiệu";
            string pattern = String.Format(@"{0}(.*?)$", strNoteNumberInvo);
            foreach (Match m in Regex.Matches(contentPdf, pattern, RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                string item = m.ToString();
                if (string.IsNullOrEmpty(stringListNumberInvo))
                {
                    stringListNumberInvo = item;
                }
            }
            string note = "";
            if (stringListNumberInvo.IndexOf(":") > 0)
            {
                note = stringListNumberInvo.Substring(0, stringListNumberInvo.IndexOf(":") + 1);
            }

            stringListNumberInvo = stringListNumberInvo.ToLower().Replace("  ", " ");
            if (stringListNumberInvo.IndexOf(":") > 0)
            {
                stringListNumberInvo = stringListNumberInvo.Substring(stringListNumberInvo.IndexOf(":") + 1);
            }
            if (stringListNumberInvo.IndexOf(")") > 0)
            {
                stringListNumberInvo = stringListNumberInvo.Substring(stringListNumberInvo.IndexOf(")") + 1);
            }
            // After lower-casing, the text may still hold the label. The first seven characters
            // are then dropped, which is the length of "ký hiệu".
            if (stringListNumberInvo.Contains(strNoteNumberInvo))
            {
                stringListNumberInvo = stringListNumberInvo.Substring(7);
            }
            if (string.IsNullOrEmpty(stringListNumberInvo))
            {
                stringListNumberInvo = GetValueStringFromPdfContent(contentPdf, note, true);
            }
            return stringListNumberInvo.Replace(" ", "").ToUpper().Trim();
        }
        /// <summary>
        /// Returns 1900-01-01 when no usable date line is found or when the built string fails to
        /// parse.
        /// </summary>
        public static DateTime Ngay_Hoa_Don(string contentPdf, bool bWraptext = false)
        {
            DateTime ngay_hoa_don = new DateTime(1900, 1, 1);
            string ngay = "";
            string pattern = @"^ngày (.*?)$";
            // Every line starting with "ngày" that also contains "tháng" or "ngày (date)" is
            // converted, and each one overwrites ngay, so the last qualifying line wins.
            foreach (Match m in Regex.Matches(contentPdf, pattern, RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                string item = m.ToString();
                if (item.ToLower().Contains("tháng") || item.ToLower().Contains("ngày (date)"))
                {
                    ngay = StringPdfToDate(item);
                }
            }
            if (!string.IsNullOrEmpty(ngay))
            {
                try
                {
                    // StringPdfToDate emits "yyyy-MM-dd 00:00:00". A parse failure is swallowed
                    // and the 1900 default stays.
                    ngay_hoa_don = DateTime.ParseExact(ngay, "yyyy-MM-dd 00:00:00", System.Globalization.CultureInfo.CurrentCulture);
                }
                catch
                {
                }
            }
            return ngay_hoa_don;
        }
        /// <summary>
        /// Normalises the payment-method text. The full Vietnamese phrases are checked first, and
        /// the abbreviations "tm" and "ck" only when neither phrase is present. The abbreviation
        /// checks are plain substring tests on the lower-cased text. If nothing matches, the
        /// extracted text is returned unchanged, which is "" when the label is absent.
        /// </summary>
        public static string Httt(string contentPdf, bool bWraptext = false)
        {
            string result = GetValueStringFromPdfContent(contentPdf, "Hình thức thanh toán (Payment method):", false);
            if (result.ToLower().Contains("tiền mặt") && result.ToLower().Contains("chuyển khoản"))
            {
                result = "Tiền mặt / Chuyển khoản";
            }
            else if (result.ToLower().Contains("tiền mặt") && !result.ToLower().Contains("chuyển khoản"))
            {
                result = "Tiền mặt";
            }
            else if (!result.ToLower().Contains("tiền mặt") && result.ToLower().Contains("chuyển khoản"))
            {
                result = "Chuyển khoản";
            }
            else if (result.ToLower().Contains("tm") && result.ToLower().Contains("ck"))
            {
                result = "Tiền mặt / Chuyển khoản";
            }
            else if (result.ToLower().Contains("tm") && !result.ToLower().Contains("ck"))
            {
                result = "TM";
            }
            else if (!result.ToLower().Contains("tm") && result.ToLower().Contains("ck"))
            {
                result = "CK";
            }
            return result;
        }
        /// <summary>
        /// Same strip-and-clean steps as So_Hoa_Don, with the labels "mst" and then "mã số thuế"
        /// anchored at line start. There is no wrapped-line fallback, so an empty remainder returns
        /// "".
        /// </summary>
        public static string Mst_Nban(string contentPdf, bool bWraptext = false)
        {
            string stringListNumberInvo = "";
            string strNoteNumberInvo = "mst";
            string pattern = String.Format(@"^{0}(.*?)$", strNoteNumberInvo);
            foreach (Match m in Regex.Matches(contentPdf, pattern, RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                string item = m.ToString();
                if (string.IsNullOrEmpty(stringListNumberInvo))
                {
                    stringListNumberInvo = item;
                }
            }
            if (string.IsNullOrEmpty(stringListNumberInvo))
            {
                strNoteNumberInvo = "mã số thuế";
                pattern = String.Format(@"^{0}(.*?)$", strNoteNumberInvo);
                foreach (Match m in Regex.Matches(contentPdf, pattern, RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    string item = m.ToString();
                    if (string.IsNullOrEmpty(stringListNumberInvo))
                    {
                        stringListNumberInvo = item;
                    }
                }
            }
            stringListNumberInvo = stringListNumberInvo.ToLower().Replace("  ", " ");
            if (stringListNumberInvo.IndexOf(":") > 0)
            {
                stringListNumberInvo = stringListNumberInvo.Substring(stringListNumberInvo.IndexOf(":") + 1);
            }
            if (stringListNumberInvo.IndexOf(")") > 0)
            {
                stringListNumberInvo = stringListNumberInvo.Substring(stringListNumberInvo.IndexOf(")") + 1);
            }
            // The label is already lower-case and the text was lower-cased above, so an ordinal
            // prefix check is enough to remove a leftover label.
            if (stringListNumberInvo.StartsWith(strNoteNumberInvo, StringComparison.Ordinal))
            {
                stringListNumberInvo = stringListNumberInvo.Substring(strNoteNumberInvo.Length);
            }
            return stringListNumberInvo.Replace(" ", "").Trim();
        }
        /// <summary>
        /// Tên người mua
        /// </summary>
        /// <param name="contentPdf"></param>
        /// <returns></returns>
        public static string Ten_Nmua(string contentPdf, bool bWraptext = false)
        {
            // Cuts the content just after the first "(Tax code)", or failing that after "Mã số
            // thuế". The following label search then skips any earlier occurrence. A match at
            // index 0 is treated as absent and the content is left whole.
            string strAfterNote = "(Tax code)";
            if (contentPdf.ToLower().IndexOf(strAfterNote.ToLower()) > 0)
            {
                contentPdf = contentPdf.Substring(contentPdf.ToLower().IndexOf(strAfterNote.ToLower()) + strAfterNote.Length);
            }
            else
            {
                strAfterNote = "Mã số thuế";
                if (contentPdf.ToLower().IndexOf(strAfterNote.ToLower()) > 0)
                {
                    contentPdf = contentPdf.Substring(contentPdf.ToLower().IndexOf(strAfterNote.ToLower()) + strAfterNote.Length);
                }
            }
            string ket_qua = "";
            // The second label differs only by the apostrophe-s variant of the English gloss.
            ket_qua = GetValueStringFromPdfContent(contentPdf, "Tên đơn vị (Company name):", bWraptext);
            if (string.IsNullOrEmpty(ket_qua))
            {
                ket_qua = GetValueStringFromPdfContent(contentPdf, "Tên đơn vị (Company's name):", bWraptext);
            }
            return ket_qua;
        }
        /// <summary>
        /// Mã số thuế người mua
        /// </summary>
        /// <param name="contentPdf"></param>
        /// <returns></returns>
        public static string Mst_Nmua(string contentPdf, bool bWraptext = false)
        {
            // Cuts past the first tax-code label for the same reason as in Ten_Nmua, so the
            // following search finds a later tax-code label rather than the first one.
            string strAfterNote = "(Tax code)";
            if (contentPdf.ToLower().IndexOf(strAfterNote.ToLower()) > 0)
            {
                contentPdf = contentPdf.Substring(contentPdf.ToLower().IndexOf(strAfterNote.ToLower()) + strAfterNote.Length);
            }
            else
            {
                strAfterNote = "Mã số thuế";
                if (contentPdf.ToLower().IndexOf(strAfterNote.ToLower()) > 0)
                {
                    contentPdf = contentPdf.Substring(contentPdf.ToLower().IndexOf(strAfterNote.ToLower()) + strAfterNote.Length);
                }
            }
            string ket_qua = GetValueStringFromPdfContent(contentPdf, "Mã số thuế (Tax code):", bWraptext);
            if (string.IsNullOrEmpty(ket_qua))
            {
                ket_qua = GetValueStringFromPdfContent(contentPdf, "Mã số thuế / VAT code", bWraptext);
            }
            return ket_qua;
        }

        /// <summary>
        /// Địa chỉ người mua
        /// </summary>
        /// <param name="contentPdf"></param>
        /// <returns></returns>
        public static string Dchi_Nmua(string contentPdf, bool bWraptext = false)
        {
            // Same content cut as Ten_Nmua, so the address found is the first "Địa chỉ (Address):"
            // after the first tax-code label.
            string strAfterNote = "(Tax code)";
            if (contentPdf.ToLower().IndexOf(strAfterNote.ToLower()) > 0)
            {
                contentPdf = contentPdf.Substring(contentPdf.ToLower().IndexOf(strAfterNote.ToLower()) + strAfterNote.Length);
            }
            else
            {
                strAfterNote = "Mã số thuế";
                if (contentPdf.ToLower().IndexOf(strAfterNote.ToLower()) > 0)
                {
                    contentPdf = contentPdf.Substring(contentPdf.ToLower().IndexOf(strAfterNote.ToLower()) + strAfterNote.Length);
                }
            }
            return GetValueStringFromPdfContent(contentPdf, "Địa chỉ (Address):", bWraptext);
        }
        /// <summary>
        /// Số tiền bằng chữ
        /// </summary>
        /// <param name="contentPdf"></param>
        /// <returns></returns>
        public static string Tien_Chu(string contentPdf, bool bWraptext = false)
        {
            // Matches only the English gloss with its colon, so any Vietnamese prefix before it is
            // irrelevant.
            return GetValueStringFromPdfContent(contentPdf, "(Amount in words):", bWraptext);
        }
        /// <summary>
        /// Tổng tiền trước thuế VAT
        /// </summary>
        /// <param name="contentPdf"></param>
        /// <returns></returns>
        public static decimal Tien_Tthue(string contentPdf, bool bWraptext = false)
        {
            // Labels are tried from most to least specific, and the first non-empty result wins.
            // Some attempts force bWraptext to false so a short label such as "(Total):" does not
            // pull in the next line.
            string strValue = GetValueStringFromPdfContent(contentPdf, "Cộng tiền hàng (Total amount):", bWraptext);
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "Cộng tiền hàng (Total charge):", bWraptext).Trim();
            }
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "Cộng tiền hàng (Total):", false).Trim();
            }
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "(Total amount excl. VAT):", bWraptext);
            }
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "(Sub Total Amount):", bWraptext);
            }
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "Total before VAT", bWraptext).Trim();
            }
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "(Total amount):", false).Trim();
            }
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "(Sub total):", bWraptext);
            }
            if (string.IsNullOrEmpty(strValue))
            {
                // The bare "Cộng tiền hàng" label comes last because it also occurs inside the
                // longer labels above.
                strValue = GetValueStringFromPdfContent(contentPdf, "Cộng tiền hàng", false).Trim();
            }
            // Converts whatever text follows the label, and returns 0 when every label missed.
            return StringPdfToNumber(strValue);
        }

        /// <summary>
        /// Tổng tiền thuế VAT
        /// </summary>
        /// <param name="contentPdf"></param>
        /// <returns></returns>
        public static decimal Tien_Thue(string contentPdf, bool bWraptext = false)
        {
            // The first attempt always reads the following line too, whatever bWraptext is, so an
            // amount wrapped onto the next line is still picked up.
            string strValue = GetValueStringFromPdfContent(contentPdf, "(VAT amount):", true);
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "VAT Amount", bWraptext);
            }
            return StringPdfToNumber(strValue);
        }

        /// <summary>
        /// Tổng tiền cần thanh toán
        /// </summary>
        /// <param name="contentPdf"></param>
        /// <returns></returns>
        public static decimal Tong_Tien(string contentPdf, bool bWraptext = false)
        {
            // Every label is tried with wrapping on. The caller's bWraptext is not used for these
            // lookups.
            string strValue = GetValueStringFromPdfContent(contentPdf, "Tổng tiền thanh toán (Total payment):", true);
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "Tổng tiền thanh toán (Total amount):", true);
            }
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "Tổng cộng tiền thanh toán (Total payment):", true);
            }
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "TỔNG CỘNG TIỀN THANH TOÁN (TOTAL AMOUNT):", true);
            }
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "Tổng cộng (Equivalent amount paid):", true);
            }
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "(Grand Total Amount):", true);
            }
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = GetValueStringFromPdfContent(contentPdf, "/Total Amoun:t", true);
            }
            return StringPdfToNumber(strValue);
        }
        /// <summary>
        /// Tiền chiết khấu khuyến mãi
        /// </summary>
        /// <returns></returns>
        public static decimal Tien_Ckkm(string contentPdf, bool bWraptext = false)
        {
            return 0;
        }

        /// <summary>
        /// Mã tra cứu hóa đơn
        /// </summary>
        /// <param name="contentPdf"></param>
        /// <returns></returns>
        public static string Ma_Tra_Cuu(string contentPdf, bool bWraptext = false)
        {
            // Three label spellings are tried, always on a single line, and the first non-empty
            // result is returned.
            string result = GetValueStringFromPdfContent(contentPdf, "Mã tra cứu hóa đơn (Invoice code):", 
                false);
            if (string.IsNullOrEmpty(result))
            {
                result = GetValueStringFromPdfContent(contentPdf, "Mã tra cứu hóa đơn:",
                false);
            }
            if (string.IsNullOrEmpty(result))
            {
                result = GetValueStringFromPdfContent(contentPdf, "Mã tra cứu nhanh:",
                false);
            }
            
            return result;
        }

        /// <summary>
        /// Returns "" for a missing file. Otherwise it concatenates the extracted text of every
        /// page in order, with pages numbered from 1 and nothing inserted between pages. Line
        /// breaks inside the text are what the regex and newline logic in the extractors rely on.
        /// </summary>
        public static string PdfToString(string path)
        {
            if (!File.Exists(path)) return "";
            iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(path);
            string strText = String.Empty;
            for (int page = 1; page <= reader.NumberOfPages; page++)
            {
                strText += iTextSharp.text.pdf.parser.PdfTextExtractor.GetTextFromPage(reader, page);
            }
            reader.Close();
            return strText;
        }
        /// <summary>
        /// Keeps only the first run of digits after removing thousand dots, converting the decimal
        /// comma to a dot and removing VAT-rate tokens. Example: "1.234.567,89 đ" becomes
        /// "1234567.89 đ", the digit run stops at the dot, and the result is 1234567. Empty input
        /// or input without digits returns 0.
        /// </summary>
        public static Decimal StringPdfToNumber(string sNumber)
        {
            if (string.IsNullOrEmpty(sNumber))
            {
                return 0;
            }
            sNumber = sNumber.Replace(".", "").Trim();
            sNumber = sNumber.Replace(",", ".").Trim();
            // "10%" is removed before "0%". Reversing that order would turn "10%" into a stray "1"
            // that would be read as the amount.
            sNumber = sNumber.Replace("8%", "").Trim();
            sNumber = sNumber.Replace("10%", "").Trim();
            sNumber = sNumber.Replace("5%", "").Trim();
            sNumber = sNumber.Replace("0%", "").Trim();
            sNumber = sNumber.Trim();
            bool bTask = false;
            int vi_tri = 0;
            // vi_tri never moves here, so each pass drops one leading non-digit character until a
            // digit comes first or the string is empty.
            while (!bTask && sNumber.Length > 0)
            {
                if (!IsNumber(sNumber.Substring(vi_tri, 1)))
                {
                    sNumber = sNumber.Substring(vi_tri + 1);
                }
                else
                {
                    bTask = true;
                }
            }
            sNumber = sNumber.Trim();
            if (sNumber.Length == 0)
            {
                return 0;
            }
            string ketqua = "";
            bTask = false;
            vi_tri = 0;
            // The string is known to start with a digit at this point. The loop copies consecutive
            // digits and stops at the first non-digit or at the end of the string.
            while (!bTask)
            {
                if (IsNumber(sNumber.Substring(vi_tri, 1)))
                {
                    ketqua = ketqua + sNumber.Substring(vi_tri, 1);
                    if (sNumber.Length > (vi_tri + 1))
                    {
                        vi_tri = vi_tri + 1;
                    }
                    else
                    {
                        bTask = true;
                    }
                }
                else
                {
                    bTask = true;
                }
            }
            sNumber = ketqua;
            try
            {
                // An overlong digit run that overflows decimal makes Parse throw, and the catch
                // turns that into 0.
                if (IsNumber(sNumber))
                {
                    return Decimal.Parse(sNumber);
                }
            }
            catch
            {
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Returns true only if every character is an ASCII digit. An empty string also returns
        /// true because the loop never runs.
        /// </summary>
        private static bool IsNumber(string s)
        {
            int i;
            bool isValid = true;
            for (i = 0; i < s.Length; i++)
            {
                if (s[i] >= '0' && s[i] <= '9')
                { isValid = true; }
                else
                {
                    isValid = false;
                    break;
                }
            }
            return isValid;
        }
        /// <summary>
        /// Turns a date line into "yyyy-MM-dd 00:00:00", or "" on failure. All spaces are removed
        /// first, so labels are matched in their space-free forms.
        /// </summary>
        private static string StringPdfToDate(string sDate)
        {
            sDate = sDate.ToLower().Trim();
            sDate = sDate.Replace("  ", " ");
            sDate = sDate.Replace(" ", "");
            string result = "";
            // Slash form: the text is cut from two characters before the first slash and read as
            // dd/MM/yyyy by position. Fewer than ten characters from there leaves the result
            // empty.
            if (sDate.IndexOf("/") > 0)
            {
                sDate = sDate.Substring(sDate.IndexOf("/") - 2);
                if (sDate.Length >= 10)
                {
                    result = string.Format("{0}-{1}-{2} 00:00:00", sDate.Substring(6, 4), sDate.Substring(3, 2), sDate.Substring(0, 2));
                }
                return result;
            }
            else if (sDate.ToLower().Contains("ngày(date)"))
            {
                try
                {
                    sDate = sDate.Trim();
                    string RmID = "ngày(date)".Trim().ToLower();
                    sDate = sDate.Substring(sDate.IndexOf(RmID) + RmID.Length).Trim();
                    // Because spaces were removed, a single-digit day followed by the month label
                    // yields a day string such as "5t", which later fails ParseExact in
                    // Ngay_Hoa_Don.
                    string ngay = sDate.Substring(0, 2);

                    string RmID1 = "tháng(month)".Trim().ToLower();
                    sDate = sDate.Substring(sDate.IndexOf(RmID1) + RmID1.Length).Trim();
                    string thang = sDate.Substring(0, 2);

                    string RmID2 = "năm(year)".Trim().ToLower();
                    sDate = sDate.Substring(sDate.IndexOf(RmID2) + RmID2.Length).Trim();
                    string nam = sDate.Trim();

                    result = string.Format("{0}-{1}-{2} 00:00:00", nam, thang, ngay);
                }
                catch
                {
                }
            }
            else
            {


                // Same positional parse with the Vietnamese-only labels. The year is everything
                // after "năm" to the end of the line.
                try
                {
                    sDate = sDate.Trim();
                    string RmID = "ngày".Trim().ToLower();
                    sDate = sDate.Substring(sDate.IndexOf(RmID) + RmID.Length).Trim();
                    string ngay = sDate.Substring(0, 2);

                    string RmID1 = "tháng".Trim().ToLower();
                    sDate = sDate.Substring(sDate.IndexOf(RmID1) + RmID1.Length).Trim();
                    string thang = sDate.Substring(0, 2);

                    string RmID2 = "năm".Trim().ToLower();
                    sDate = sDate.Substring(sDate.IndexOf(RmID2) + RmID2.Length).Trim();
                    string nam = sDate.Trim();

                    result = string.Format("{0}-{1}-{2} 00:00:00", nam, thang, ngay);
                }
                catch
                {
                }
            }
            return result;
        }
        /// <summary>
        /// Finds the first case-insensitive occurrence of note and returns the rest of that line,
        /// trimmed. With bWraptext it also appends the next line unless that line looks like
        /// another label. Returns "" when note is not found.
        /// </summary>
        public static string GetValueStringFromPdfContent(string content, string note, bool bWraptext = false)
        {
            // A single pass of replacing double spaces with one shortens every run of spaces
            // without fully collapsing long runs. Labels containing single spaces then still match
            // text that had doubled spaces.
            content = content.Replace("  ", " ");
            string result = "";
            int v_B = content.ToLower().IndexOf(note.ToLower());
            // The comparison is "> 0", so a label at the very start of the content counts as not
            // found.
            if (v_B > 0)
            {
                v_B = v_B + note.Length;
                string rng = content.Substring(v_B);
                // If the label's line has no newline after it (sot is -1), the same-line part
                // stays empty.
                int sot = rng.IndexOf("\n");
                if (sot > 0)
                {
                    result = rng.Substring(0, sot);
                }
                string result1 = "";
                if (bWraptext)
                {
                    // When sot is -1, Substring(0) takes the whole remainder, which is then cut at
                    // its first newline.
                    result1 = rng.Substring(sot + 1);
                    int ot = result1.IndexOf("\n");
                    if (ot >= 0)
                    {
                        result1 = result1.Substring(0, ot);
                    }
                    // A continuation line with a colon after its first character is assumed to be
                    // the next labelled field, so it is dropped.
                    if (result1.IndexOf(":") > 0)
                    {
                        result1 = "";
                    }
                }
                result += result1;
            }
            return result.Trim();
        }
    }
}
