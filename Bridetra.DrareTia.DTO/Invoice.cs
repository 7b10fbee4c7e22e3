using System;

namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// One invoice line as the screens, the exports and the reports use it: the header fields (numbers,
    /// dates, seller and buyer, totals) repeated on each line, then the goods line under its GDT tag
    /// names (MHHDVu, THHDVu, DVTinh, SLuong, DGia, ThTien, TSuat, STCKhau), then the check and warning
    /// state of the screens. It travels as JSON, so every member is a plain public property.
    /// </summary>
    public class Invoice : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Value-type fields start at their defaults: dates at DateTime.MinValue, amounts and rates
        /// at 0, flags false; none of the dates can hold null.
        /// </summary>
        public Invoice()
        {
        }

        private string id_Email;

        public string Id_Email
        {
            get { return id_Email; }
            // Setters never compare old and new values, so assigning the same value again still
            // calls OnPropertyChanged; every property in this class works this way.
            set { id_Email = value; OnPropertyChanged("Id_Email"); }
        }

        private int idKey_Company;

        public int IdKey_Company
        {
            get { return idKey_Company; }
            set { idKey_Company = value; OnPropertyChanged("IdKey_Company"); }
        }

        /// <summary>
        /// Loai_Hoa_Don and Nguon_Hoa_Don are int codes defaulting to 0; no range is enforced, so
        /// any integer is accepted.
        /// </summary>
        private int loai_Hoa_Don;

        public int Loai_Hoa_Don
        {
            get { return loai_Hoa_Don; }
            set { loai_Hoa_Don = value; OnPropertyChanged("Loai_Hoa_Don"); }
        }

        private int nguon_Hoa_Don;

        public int Nguon_Hoa_Don
        {
            get { return nguon_Hoa_Don; }
            set { nguon_Hoa_Don = value; OnPropertyChanged("Nguon_Hoa_Don"); }
        }

        private string mau_So;

        public string Mau_So
        {
            get { return mau_So; }
            set { mau_So = value; OnPropertyChanged("Mau_So"); }
        }

        private string so_Seri;

        public string So_Seri
        {
            get { return so_Seri; }
            set { so_Seri = value; OnPropertyChanged("So_Seri"); }
        }

        private string so_Hoa_Don;

        public string So_Hoa_Don
        {
            get { return so_Hoa_Don; }
            set { so_Hoa_Don = value; OnPropertyChanged("So_Hoa_Don"); }
        }

        /// <summary>
        /// Ngay_Hoa_Don, Ngay_Ky and Ngay_Cap_Ma are non-nullable, so an absent date can only show
        /// as DateTime.MinValue.
        /// </summary>
        private DateTime ngay_Hoa_Don;

        public DateTime Ngay_Hoa_Don
        {
            get { return ngay_Hoa_Don; }
            set { ngay_Hoa_Don = value; OnPropertyChanged("Ngay_Hoa_Don"); }
        }

        private DateTime ngay_Ky;

        public DateTime Ngay_Ky
        {
            get { return ngay_Ky; }
            set { ngay_Ky = value; OnPropertyChanged("Ngay_Ky"); }
        }

        private DateTime ngay_Cap_Ma;

        public DateTime Ngay_Cap_Ma
        {
            get { return ngay_Cap_Ma; }
            set { ngay_Cap_Ma = value; OnPropertyChanged("Ngay_Cap_Ma"); }
        }

        private string ma_Cqt;

        public string Ma_Cqt
        {
            get { return ma_Cqt; }
            set { ma_Cqt = value; OnPropertyChanged("Ma_Cqt"); }
        }

        private string trang_Thai;

        public string Trang_Thai
        {
            get { return trang_Thai; }
            set { trang_Thai = value; OnPropertyChanged("Trang_Thai"); }
        }

        private string tThai_Xly;

        public string TThai_Xly
        {
            get { return tThai_Xly; }
            set { tThai_Xly = value; OnPropertyChanged("TThai_Xly"); }
        }

        private string httt;

        public string Httt
        {
            get { return httt; }
            set { httt = value; OnPropertyChanged("Httt"); }
        }

        private string ma_Tte;

        public string Ma_Tte
        {
            get { return ma_Tte; }
            set { ma_Tte = value; OnPropertyChanged("Ma_Tte"); }
        }

        /// <summary>
        /// Defaults to 0, not 1, so an invoice whose rate was never set carries a zero rate.
        /// </summary>
        private decimal ty_Gia;

        public decimal Ty_Gia
        {
            get { return ty_Gia; }
            set { ty_Gia = value; OnPropertyChanged("Ty_Gia"); }
        }

        private string mst_Nban;

        public string Mst_Nban
        {
            get { return mst_Nban; }
            set { mst_Nban = value; OnPropertyChanged("Mst_Nban"); }
        }

        private string ten_Nban;

        public string Ten_Nban
        {
            get { return ten_Nban; }
            set { ten_Nban = value; OnPropertyChanged("Ten_Nban"); }
        }

        private string dchi_Nban;

        public string Dchi_Nban
        {
            get { return dchi_Nban; }
            set { dchi_Nban = value; OnPropertyChanged("Dchi_Nban"); }
        }

        private string cks_Nban;

        public string Cks_Nban
        {
            get { return cks_Nban; }
            set { cks_Nban = value; OnPropertyChanged("Cks_Nban"); }
        }

        private string ccuc_Nban;

        public string Ccuc_Nban
        {
            get { return ccuc_Nban; }
            set { ccuc_Nban = value; OnPropertyChanged("Ccuc_Nban"); }
        }

        private string ttrang_Nban;

        public string Ttrang_Nban
        {
            get { return ttrang_Nban; }
            set { ttrang_Nban = value; OnPropertyChanged("Ttrang_Nban"); }
        }

        /// <summary>
        /// Set independently of DateCheck_Nban; this class does not keep the flag and its check
        /// date consistent.
        /// </summary>
        private bool isKtra_Nban;

        public bool IsKtra_Nban
        {
            get { return isKtra_Nban; }
            set { isKtra_Nban = value; OnPropertyChanged("IsKtra_Nban"); }
        }

        private bool isActive_Nban;

        public bool IsActive_Nban
        {
            get { return isActive_Nban; }
            set { isActive_Nban = value; OnPropertyChanged("IsActive_Nban"); }
        }

        private DateTime dateCheck_Nban;

        public DateTime DateCheck_Nban
        {
            get { return dateCheck_Nban; }
            set { dateCheck_Nban = value; OnPropertyChanged("DateCheck_Nban"); }
        }

        private string mst_Nmua;

        public string Mst_Nmua
        {
            get { return mst_Nmua; }
            set { mst_Nmua = value; OnPropertyChanged("Mst_Nmua"); }
        }

        private string ten_Nmua;

        public string Ten_Nmua
        {
            get { return ten_Nmua; }
            set { ten_Nmua = value; OnPropertyChanged("Ten_Nmua"); }
        }

        private string ong_Ba_Mua;

        public string Ong_Ba_Mua
        {
            get { return ong_Ba_Mua; }
            set { ong_Ba_Mua = value; OnPropertyChanged("Ong_Ba_Mua"); }
        }

        private string dchi_Nmua;

        public string Dchi_Nmua
        {
            get { return dchi_Nmua; }
            set { dchi_Nmua = value; OnPropertyChanged("Dchi_Nmua"); }
        }

        /// <summary>
        /// IsCheckTen_Nmua, IsCheckDc_Nmua and DateCheck_Nmua are likewise separate; a flag can be
        /// true while the date remains DateTime.MinValue.
        /// </summary>
        private bool isCheckTen_Nmua;

        public bool IsCheckTen_Nmua
        {
            get { return isCheckTen_Nmua; }
            set { isCheckTen_Nmua = value; OnPropertyChanged("IsCheckTen_Nmua"); }
        }

        private bool isCheckDc_Nmua;

        public bool IsCheckDc_Nmua
        {
            get { return isCheckDc_Nmua; }
            set { isCheckDc_Nmua = value; OnPropertyChanged("IsCheckDc_Nmua"); }
        }

        private DateTime dateCheck_Nmua;

        public DateTime DateCheck_Nmua
        {
            get { return dateCheck_Nmua; }
            set { dateCheck_Nmua = value; OnPropertyChanged("DateCheck_Nmua"); }
        }

        private string infoInvoiceBan;

        public string InfoInvoiceBan
        {
            get { return infoInvoiceBan; }
            set { infoInvoiceBan = value; OnPropertyChanged("InfoInvoiceBan"); }
        }

        private string infoInvoiceMua;

        public string InfoInvoiceMua
        {
            get { return infoInvoiceMua; }
            set { infoInvoiceMua = value; OnPropertyChanged("InfoInvoiceMua"); }
        }

        private string mNCCap;

        public string MNCCap
        {
            get { return mNCCap; }
            set { mNCCap = value; OnPropertyChanged("MNCCap"); }
        }

        private string mKHang;

        public string MKHang
        {
            get { return mKHang; }
            set { mKHang = value; OnPropertyChanged("MKHang"); }
        }

        /// <summary>
        /// A plain int with no uniqueness or ordering check; duplicates and gaps are accepted.
        /// </summary>
        private int sTT;

        public int STT
        {
            get { return sTT; }
            set { sTT = value; OnPropertyChanged("STT"); }
        }

        private string mHHDVu;

        public string MHHDVu
        {
            get { return mHHDVu; }
            set { mHHDVu = value; OnPropertyChanged("MHHDVu"); }
        }

        private string tHHDVu;

        public string THHDVu
        {
            get { return tHHDVu; }
            set { tHHDVu = value; OnPropertyChanged("THHDVu"); }
        }

        private string dVTinh;

        public string DVTinh
        {
            get { return dVTinh; }
            set { dVTinh = value; OnPropertyChanged("DVTinh"); }
        }

        /// <summary>
        /// SLuong, DGia and ThTien are independent: setting SLuong to 3 and DGia to 1500 leaves
        /// ThTien unchanged, so the 4500 line amount has to be assigned separately.
        /// </summary>
        private decimal sLuong;

        public decimal SLuong
        {
            get { return sLuong; }
            set { sLuong = value; OnPropertyChanged("SLuong"); }
        }

        private decimal dGia;

        public decimal DGia
        {
            get { return dGia; }
            set { dGia = value; OnPropertyChanged("DGia"); }
        }

        private decimal thTien;

        public decimal ThTien
        {
            get { return thTien; }
            set { thTien = value; OnPropertyChanged("ThTien"); }
        }

        /// <summary>
        /// Kept as text while the amounts are decimal, so the rate must be parsed before it can
        /// enter arithmetic.
        /// </summary>
        private string tSuat;

        public string TSuat
        {
            get { return tSuat; }
            set { tSuat = value; OnPropertyChanged("TSuat"); }
        }

        /// <summary>
        /// Another independent decimal; it is not subtracted from or added to any other amount
        /// here.
        /// </summary>
        private decimal sTCKhau;

        public decimal STCKhau
        {
            get { return sTCKhau; }
            set { sTCKhau = value; OnPropertyChanged("STCKhau"); }
        }

        private decimal tien_Ckkm;

        public decimal Tien_Ckkm
        {
            get { return tien_Ckkm; }
            set { tien_Ckkm = value; OnPropertyChanged("Tien_Ckkm"); }
        }

        private decimal tien_Phi;

        public decimal Tien_Phi
        {
            get { return tien_Phi; }
            set { tien_Phi = value; OnPropertyChanged("Tien_Phi"); }
        }

        private decimal tien_Tthue;

        public decimal Tien_Tthue
        {
            get { return tien_Tthue; }
            set { tien_Tthue = value; OnPropertyChanged("Tien_Tthue"); }
        }

        private decimal tien_Thue;

        public decimal Tien_Thue
        {
            get { return tien_Thue; }
            set { tien_Thue = value; OnPropertyChanged("Tien_Thue"); }
        }

        private decimal tThue_Dong;

        public decimal TThue_Dong
        {
            get { return tThue_Dong; }
            set { tThue_Dong = value; OnPropertyChanged("TThue_Dong"); }
        }

        /// <summary>
        /// Not derived from the other amounts; Tien_Tthue, Tien_Thue, TThue_Dong and Tong_Tien are
        /// each set on their own and notify only for themselves.
        /// </summary>
        private decimal tong_Tien;

        public decimal Tong_Tien
        {
            get { return tong_Tien; }
            set { tong_Tien = value; OnPropertyChanged("Tong_Tien"); }
        }

        private string tkVt;

        public string TkVt
        {
            get { return tkVt; }
            set { tkVt = value; OnPropertyChanged("TkVt"); }
        }

        private string tkDt;

        public string TkDt
        {
            get { return tkDt; }
            set { tkDt = value; OnPropertyChanged("TkDt"); }
        }

        private string tkGv;

        public string TkGv
        {
            get { return tkGv; }
            set { tkGv = value; OnPropertyChanged("TkGv"); }
        }

        /// <summary>
        /// Mau_So_Goc, So_Seri_Goc and So_Hd_Goc stay null, and Ngay_Lap_Goc stays at
        /// DateTime.MinValue, unless assigned.
        /// </summary>
        private string mau_So_Goc;

        public string Mau_So_Goc
        {
            get { return mau_So_Goc; }
            set { mau_So_Goc = value; OnPropertyChanged("Mau_So_Goc"); }
        }

        private string so_Seri_Goc;

        public string So_Seri_Goc
        {
            get { return so_Seri_Goc; }
            set { so_Seri_Goc = value; OnPropertyChanged("So_Seri_Goc"); }
        }

        private string so_Hd_Goc;

        public string So_Hd_Goc
        {
            get { return so_Hd_Goc; }
            set { so_Hd_Goc = value; OnPropertyChanged("So_Hd_Goc"); }
        }

        private DateTime ngay_Lap_Goc;

        public DateTime Ngay_Lap_Goc
        {
            get { return ngay_Lap_Goc; }
            set { ngay_Lap_Goc = value; OnPropertyChanged("Ngay_Lap_Goc"); }
        }

        /// <summary>
        /// As a public property it goes into JSON with the invoice data unless the serializer is
        /// set to skip it, so selection state travels too.
        /// </summary>
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        private bool isKtra_Thue;

        public bool IsKtra_Thue
        {
            get { return isKtra_Thue; }
            set { isKtra_Thue = value; OnPropertyChanged("IsKtra_Thue"); }
        }

        private bool isExistsOnTax;

        public bool IsExistsOnTax
        {
            get { return isExistsOnTax; }
            set { isExistsOnTax = value; OnPropertyChanged("IsExistsOnTax"); }
        }

        private bool isExistsPdf;

        public bool IsExistsPdf
        {
            get { return isExistsPdf; }
            set { isExistsPdf = value; OnPropertyChanged("IsExistsPdf"); }
        }

        /// <summary>
        /// IsWarning and MsgWarning are set separately; nothing keeps them in step, so the flag can
        /// be true with a null message.
        /// </summary>
        private bool isWarning;

        public bool IsWarning
        {
            get { return isWarning; }
            set { isWarning = value; OnPropertyChanged("IsWarning"); }
        }

        private string msgWarning;

        public string MsgWarning
        {
            get { return msgWarning; }
            set { msgWarning = value; OnPropertyChanged("MsgWarning"); }
        }

        /// <summary>
        /// File names only; nothing here checks that the files exist or keeps them in step with
        /// IsExistsPdf.
        /// </summary>
        private string pdfFileName;

        public string PdfFileName
        {
            get { return pdfFileName; }
            set { pdfFileName = value; OnPropertyChanged("PdfFileName"); }
        }

        private string xmlFileName;

        public string XmlFileName
        {
            get { return xmlFileName; }
            set { xmlFileName = value; OnPropertyChanged("XmlFileName"); }
        }

        /// <summary>
        /// Holds text only: setting it does not fill the other properties, and changing them does
        /// not rewrite it.
        /// </summary>
        private string jsonInvoice;

        public string JsonInvoice
        {
            get { return jsonInvoice; }
            set { jsonInvoice = value; OnPropertyChanged("JsonInvoice"); }
        }

        private string thongTu;

        public string ThongTu
        {
            get { return thongTu; }
            set { thongTu = value; OnPropertyChanged("ThongTu"); }
        }

        private string ghi_Chu;

        public string Ghi_Chu
        {
            get { return ghi_Chu; }
            set { ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); }
        }
    }
}
