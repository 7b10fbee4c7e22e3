/*
 * Stores one record that repeats most of Tour's fields and adds a third date Ngay_Thien, Ma_Tuyen
 * and Ten_Tuyen, Sluong_Xe, So_Km, Don_Gia, Loai_Xe id and name, Pax, Chot_Tour, Tra_Bill and
 * IsVat flags, and a Sluong_Knuoc count. It has no Tien_Ctv or Tien_Cphi. It does not inherit from
 * Tour; every field is declared again here, and each setter stores the value and calls the
 * inherited OnPropertyChanged with its own name. The positional and DataRow constructors fill
 * every field except SlTuyenDuong. No member computes one amount from the others.
 */
using Bridetra.BaseViewModel;
using System;
using System.Data;

namespace Bridetra.ZalneVia.DTO
{
    public class TourCt : BaseViewModel.BaseViewModel
    {
        private string id;

        private int idKey_Company = 0;

        private int idKey = 0;

        private string code_Doan;

        private string ten_Code;

        private DateTime ngay_In;

        private DateTime ngay_Out;

        private DateTime ngay_Thien;

        private string id_Dtuong;

        private string ten_Dtuong;

        private bool huy_Tour = false;

        private decimal lxe_Thu = 0;

        private string id_Loai1;

        private string id_Loai2;

        private string id_Loai3;

        private string ghi_Chu;

        private int createdBy = 0;

        private int modifiedBy = 0;

        private bool isActive = false;

        private string ma_Tuyen;

        private string ten_Tuyen;

        /// <summary>
        /// sluong_Xe has no initializer, but as an int field it still starts at 0 like the others.
        /// </summary>
        private int sluong_Xe;

        private decimal so_Km = 0;

        private decimal don_Gia = 0;

        private decimal thanh_Tien = 0;

        private bool chot_Tour = false;

        private bool isVat = false;

        private decimal tien_Vat = 0;

        private decimal luu_Dem = 0;

        private decimal tang_Giam = 0;

        private decimal tien_Knuoc = 0;

        private int sluong_Knuoc = 0;

        /// <summary>
        /// Tong_Tien is not derived from Thanh_Tien, Tien_Vat, Luu_Dem, Tang_Giam or Tien_Knuoc; it
        /// holds whatever was last assigned.
        /// </summary>
        private decimal tong_Tien = 0;

        private int pax = 0;

        private string id_Loai_Xe;

        private string ten_Loai_Xe;

        private bool tra_Bill = false;

        private string ong_Ba;

        private string dia_Chi;

        private string tel;

        private decimal dat_Coc = 0;

        private string ma_Dtuong;

        private string id_Nvien_Dhanh;

        private string ten_Nvien_Dhanh;

        /// <summary>
        /// An object reference kept beside the Ma_Tuyen and Ten_Tuyen strings. Neither filling
        /// constructor sets it, so it is null until assigned.
        /// </summary>
        private TuyenDuong slTuyenDuong;

        public TourCt()
        {
        }

        /// <summary>
        /// The order here differs from Tour's: ma_Dtuong sits far from id_Dtuong and ten_Dtuong,
        /// and dat_Coc comes after the contact fields rather than among the amounts. With 44
        /// positional parameters, runs of same-typed values compile in any order. Examples are the
        /// three dates and the chot_Tour, tra_Bill, isVat flags, so call sites must follow this
        /// list exactly. SlTuyenDuong is not among the parameters.
        /// </summary>
        public TourCt(string id, int idKey, int idKey_Company, string code_Doan, string ten_Code, DateTime ngay_In, DateTime ngay_Out, DateTime ngay_Thien, string id_Dtuong, string ten_Dtuong, bool huy_Tour, decimal lxe_Thu, string ma_Tuyen, string ten_Tuyen, int sluong_Xe, decimal so_Km, decimal don_Gia, decimal thanh_Tien, bool chot_Tour, bool tra_Bill, bool isVat, decimal tien_Vat, decimal luu_Dem, decimal tang_Giam, decimal tien_Knuoc, int sluong_Knuoc, decimal tong_Tien, int pax, string id_Loai_Xe, string ten_Loai_Xe, string ong_Ba, string dia_Chi, string tel, decimal dat_Coc, string ma_Dtuong, string id_Nvien_Dhanh, string ten_Nvien_Dhanh, string ghi_Chu, string id_Loai1, string id_Loai2, string id_Loai3, int createdBy, int modifiedBy, bool isActive)
        {
            Id = id;
            IdKey_Company = idKey_Company;
            IdKey = idKey;
            Code_Doan = code_Doan;
            Ten_Code = ten_Code;
            Ngay_In = ngay_In;
            Ngay_Out = ngay_Out;
            Ngay_Thien = ngay_Thien;
            Id_Dtuong = id_Dtuong;
            Ten_Dtuong = ten_Dtuong;
            Huy_Tour = huy_Tour;
            Lxe_Thu = lxe_Thu;
            Chot_Tour = chot_Tour;
            Tra_Bill = tra_Bill;
            Ma_Tuyen = ma_Tuyen;
            Ten_Tuyen = ten_Tuyen;
            Sluong_Xe = sluong_Xe;
            So_Km = so_Km;
            Don_Gia = don_Gia;
            Thanh_Tien = thanh_Tien;
            IsVat = isVat;
            Tien_Vat = tien_Vat;
            Luu_Dem = luu_Dem;
            Tang_Giam = tang_Giam;
            Tien_Knuoc = tien_Knuoc;
            Sluong_Knuoc = sluong_Knuoc;
            Tong_Tien = tong_Tien;
            Pax = pax;
            Id_Loai_Xe = id_Loai_Xe;
            Ten_Loai_Xe = ten_Loai_Xe;
            Ong_Ba = ong_Ba;
            Dia_Chi = dia_Chi;
            Tel = tel;
            Dat_Coc = dat_Coc;
            Ma_Dtuong = ma_Dtuong;
            Id_Nvien_Dhanh = id_Nvien_Dhanh;
            Ten_Nvien_Dhanh = ten_Nvien_Dhanh;
            Id_Loai1 = id_Loai1;
            Id_Loai2 = id_Loai2;
            Id_Loai3 = id_Loai3;
            Ghi_Chu = ghi_Chu;
            CreatedBy = createdBy;
            ModifiedBy = modifiedBy;
            IsActive = isActive;
        }

        /// <summary>
        /// Fills the object from one data row by column name. The keys, Sluong_Xe, sluong_Knuoc,
        /// Pax and the five flag columns are unboxed with direct casts, so they must hold exactly
        /// Int32 or Boolean and not DBNull; otherwise InvalidCastException is thrown. Text columns
        /// use ToString, which gives an empty string for DBNull.
        /// </summary>
        public TourCt(DataRow row)
        {
            Id = row["id"].ToString();
            IdKey_Company = (int)row["idKey_Company"];
            IdKey = (int)row["idKey"];
            Code_Doan = row["Code_Doan"].ToString();
            Ten_Code = row["Ten_Code"].ToString();
            Ngay_In = Convert.ToDateTime(row["Ngay_In"].ToString());
            Ngay_Out = Convert.ToDateTime(row["Ngay_Out"].ToString());
            // All three dates are formatted with ToString and parsed back with Convert.ToDateTime
            // under the current culture. For a DateTime cell, fractions of a second are dropped,
            // so 14:05:09.400 returns as 14:05:09. An empty or DBNull date, including Ngay_Thien,
            // throws FormatException, so the row must carry all three.
            Ngay_Thien = Convert.ToDateTime(row["Ngay_Thien"].ToString());
            Id_Dtuong = row["Id_Dtuong"].ToString();
            Ten_Dtuong = row["Ten_Dtuong"].ToString();
            Huy_Tour = (bool)row["Huy_Tour"];
            // Chot_Tour, Tra_Bill and later isVat are read independently, and none of them alters
            // an amount while the row is loaded.
            Chot_Tour = (bool)row["Chot_Tour"];
            Tra_Bill = (bool)row["Tra_Bill"];
            Lxe_Thu = Convert.ToDecimal(row["Lxe_Thu"].ToString());
            Ma_Tuyen = row["Ma_Tuyen"].ToString();
            Ten_Tuyen = row["Ten_Tuyen"].ToString();
            // The row's Thanh_Tien is taken as stored. With Sluong_Xe 2, So_Km 100 and Don_Gia
            // 10000, the object still holds whatever Thanh_Tien the row had, not a product of
            // those numbers.
            Sluong_Xe = (int)row["Sluong_Xe"];
            // Decimals go through text. Formatting and parsing share the current culture, so 12.5
            // round-trips whether it is written as 12.5 or 12,5, while an empty cell throws
            // FormatException.
            So_Km = Convert.ToDecimal(row["So_Km"].ToString());
            Don_Gia = Convert.ToDecimal(row["Don_Gia"].ToString());
            Thanh_Tien = Convert.ToDecimal(row["Thanh_Tien"].ToString());
            IsVat = (bool)row["isVat"];
            // From here several columns are named in lower camel case, such as tien_Vat, luu_Dem
            // and ong_Ba. DataRow lookup by name falls back to a case-insensitive match, so these
            // still resolve against Pascal-case columns, provided no two columns differ only by
            // case.
            Tien_Vat = Convert.ToDecimal(row["tien_Vat"].ToString());
            Luu_Dem = Convert.ToDecimal(row["luu_Dem"].ToString());
            Tang_Giam = Convert.ToDecimal(row["tang_Giam"].ToString());
            Tien_Knuoc = Convert.ToDecimal(row["tien_Knuoc"].ToString());
            // sluong_Knuoc is unboxed straight to int, so unlike the amounts it fails on a decimal
            // or text column instead of being converted.
            Sluong_Knuoc = (int)row["sluong_Knuoc"];
            Tong_Tien = Convert.ToDecimal(row["tong_Tien"].ToString());
            Pax = (int)row["Pax"];
            Id_Loai_Xe = row["Id_Loai_Xe"].ToString();
            Ten_Loai_Xe = row["Ten_Loai_Xe"].ToString();
            Ong_Ba = row["ong_Ba"].ToString();
            Dia_Chi = row["dia_Chi"].ToString();
            Tel = row["tel"].ToString();
            Dat_Coc = Convert.ToDecimal(row["dat_Coc"].ToString());
            Ma_Dtuong = row["Ma_Dtuong"].ToString();
            Id_Nvien_Dhanh = row["id_Nvien_Dhanh"].ToString();
            Ten_Nvien_Dhanh = row["ten_Nvien_Dhanh"].ToString();
            Id_Loai1 = row["id_Loai1"].ToString();
            Id_Loai2 = row["id_Loai2"].ToString();
            Id_Loai3 = row["id_Loai3"].ToString();
            Ghi_Chu = row["ghi_Chu"].ToString();

            // createdBy and modifiedBy are the only columns here allowed to be DBNull. The empty
            // text skips the cast, and the property stays 0 with no notification.
            if (string.IsNullOrEmpty(row["createdBy"].ToString()) == false)
            {
                CreatedBy = (int)row["createdBy"];
            }

            if (string.IsNullOrEmpty(row["modifiedBy"].ToString()) == false)
            {
                ModifiedBy = (int)row["modifiedBy"];
            }
            // isActive is cast without that check, so it must be a non-null Boolean.
            IsActive = (bool)row["isActive"];
        }

        /// <summary>
        /// Assigning this only stores the reference and notifies; Ma_Tuyen and Ten_Tuyen keep their
        /// values, and changing them does not touch this reference either.
        /// </summary>
        public TuyenDuong SlTuyenDuong
        {
            get { return slTuyenDuong; }
            set { slTuyenDuong = value; OnPropertyChanged(nameof(SlTuyenDuong)); }
        }

        public string Ten_Nvien_Dhanh
        {
            get { return ten_Nvien_Dhanh; }
            set { ten_Nvien_Dhanh = value; OnPropertyChanged(nameof(Ten_Nvien_Dhanh)); }
        }

        public string Id_Nvien_Dhanh
        {
            get { return id_Nvien_Dhanh; }
            set { id_Nvien_Dhanh = value; OnPropertyChanged(nameof(Id_Nvien_Dhanh)); }
        }

        public string Ma_Dtuong
        {
            get { return ma_Dtuong; }
            set { ma_Dtuong = value; OnPropertyChanged(nameof(Ma_Dtuong)); }
        }

        public decimal Dat_Coc
        {
            get { return dat_Coc; }
            set { dat_Coc = value; OnPropertyChanged(nameof(Dat_Coc)); }
        }

        public string Tel
        {
            get { return tel; }
            set { tel = value;OnPropertyChanged(nameof(Tel)); }
        }

        public string Dia_Chi
        {
            get { return dia_Chi; }
            set { dia_Chi = value; OnPropertyChanged(nameof(Dia_Chi)); }
        }

        public string Ong_Ba
        {
            get { return ong_Ba; }
            set { ong_Ba = value; OnPropertyChanged(nameof(Ong_Ba)); }
        }

        public bool Tra_Bill
        {
            get { return tra_Bill; }
            set { tra_Bill = value; OnPropertyChanged(nameof(Tra_Bill)); }
        }

        public string Id_Loai_Xe
        {
            get { return id_Loai_Xe; }
            set { id_Loai_Xe = value; OnPropertyChanged(nameof(Id_Loai_Xe)); }
        }

        public string Ten_Loai_Xe
        {
            get { return ten_Loai_Xe; }
            set { ten_Loai_Xe = value; OnPropertyChanged(nameof(Ten_Loai_Xe)); }
        }

        /// <summary>
        /// Pax is a plain int with no range check, so zero or negative values are stored as given.
        /// </summary>
        public int Pax
        {
            get { return pax; }
            set { pax = value; OnPropertyChanged(nameof(Pax)); }
        }

        public decimal Tong_Tien
        {
            get { return tong_Tien; }
            set { tong_Tien = value; OnPropertyChanged(nameof(Tong_Tien)); }
        }

        public int Sluong_Knuoc
        {
            get { return sluong_Knuoc; }
            set { sluong_Knuoc = value; OnPropertyChanged(nameof(Sluong_Knuoc)); }
        }

        public decimal Tien_Knuoc
        {
            get { return tien_Knuoc; }
            set { tien_Knuoc = value;OnPropertyChanged(nameof(Tien_Knuoc)); }
        }

        public decimal Tang_Giam
        {
            get { return tang_Giam; }
            set { tang_Giam = value;OnPropertyChanged(nameof(Tang_Giam)); }
        }

        public decimal Luu_Dem
        {
            get { return luu_Dem; }
            set { luu_Dem = value; OnPropertyChanged(nameof(Luu_Dem)); }
        }

        public decimal Tien_Vat
        {
            get { return tien_Vat; }
            set { tien_Vat = value; OnPropertyChanged(nameof(Tien_Vat)); }
        }

        /// <summary>
        /// IsVat and Tien_Vat are independent. Turning IsVat off leaves Tien_Vat unchanged, and
        /// Tong_Tien is not adjusted either.
        /// </summary>
        public bool IsVat
        {
            get { return isVat; }
            set { isVat = value; OnPropertyChanged(nameof(IsVat)); }
        }

        /// <summary>
        /// Thanh_Tien accepts any value. It is not checked against So_Km, Don_Gia or Sluong_Xe, so
        /// a caller changing those must set it too if it should follow.
        /// </summary>
        public decimal Thanh_Tien
        {
            get { return thanh_Tien; }
            set { thanh_Tien = value; OnPropertyChanged(nameof(Thanh_Tien)); }
        }

        public decimal Don_Gia
        {
            get { return don_Gia; }
            set { don_Gia = value; OnPropertyChanged(nameof(Don_Gia)); }
        }

        public bool Chot_Tour
        {
            get { return chot_Tour; }
            set { chot_Tour = value; OnPropertyChanged(nameof(Chot_Tour)); }
        }

        public DateTime Ngay_Thien
        {
            get { return ngay_Thien; }
            set { ngay_Thien = value; OnPropertyChanged(nameof(Ngay_Thien)); }
        }

        public string Ma_Tuyen
        {
            get { return ma_Tuyen; }
            set { ma_Tuyen = value; OnPropertyChanged(nameof(Ma_Tuyen)); }
        }

        public string Ten_Tuyen
        {
            get { return ten_Tuyen; }
            set { ten_Tuyen = value; OnPropertyChanged(nameof(Ten_Tuyen)); }
        }

        public int Sluong_Xe
        {
            get { return sluong_Xe; }
            set { sluong_Xe = value; OnPropertyChanged(nameof(Sluong_Xe)); }
        }

        public decimal So_Km
        {
            get { return so_Km; }
            set { so_Km = value; OnPropertyChanged(nameof(So_Km)); }
        }

        public string Code_Doan
        {
            get { return code_Doan; }
            set { code_Doan = value; OnPropertyChanged(nameof(Code_Doan)); }
        }

        public string Ten_Code
        {
            get { return ten_Code; }
            set { ten_Code = value; OnPropertyChanged(nameof(Ten_Code)); }
        }

        public string Id_Loai3
        {
            get
            {
                return id_Loai3;
            }
            set
            {
                id_Loai3 = value;
                OnPropertyChanged(nameof(Id_Loai3));
            }
        }

        public string Id_Loai2
        {
            get
            {
                return id_Loai2;
            }
            set
            {
                id_Loai2 = value;
                OnPropertyChanged(nameof(Id_Loai2));
            }
        }

        public string Id_Loai1
        {
            get
            {
                return id_Loai1;
            }
            set
            {
                id_Loai1 = value;
                OnPropertyChanged(nameof(Id_Loai1));
            }
        }

        public DateTime Ngay_In
        {
            get { return ngay_In; }
            set { ngay_In = value; OnPropertyChanged(nameof(Ngay_In)); }
        }

        public DateTime Ngay_Out
        {
            get { return ngay_Out; }
            set { ngay_Out = value; OnPropertyChanged(nameof(Ngay_Out)); }
        }

        public string Id_Dtuong
        {
            get { return id_Dtuong; }
            set { id_Dtuong = value; OnPropertyChanged(nameof(Id_Dtuong)); }
        }

        public string Ten_Dtuong
        {
            get { return ten_Dtuong; }
            set { ten_Dtuong = value; OnPropertyChanged(nameof(Ten_Dtuong)); }
        }

        public bool Huy_Tour
        {
            get { return huy_Tour; }
            set { huy_Tour = value; OnPropertyChanged(nameof(Huy_Tour)); }
        }

        public decimal Lxe_Thu
        {
            get { return lxe_Thu; }
            set { lxe_Thu = value; OnPropertyChanged(nameof(Lxe_Thu)); }
        }

        /// <summary>
        /// Id, IdKey and IdKey_Company are three separate identifiers, with no link between them
        /// enforced here.
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public int IdKey
        {
            get
            {
                return idKey;
            }
            set
            {
                idKey = value;
                OnPropertyChanged(nameof(IdKey));
            }
        }

        public int IdKey_Company
        {
            get
            {
                return idKey_Company;
            }
            set
            {
                idKey_Company = value;
                OnPropertyChanged(nameof(IdKey_Company));
            }
        }

        public string Ghi_Chu
        {
            get
            {
                return ghi_Chu;
            }
            set
            {
                ghi_Chu = value;
                OnPropertyChanged(nameof(Ghi_Chu));
            }
        }

        public int CreatedBy
        {
            get
            {
                return createdBy;
            }
            set
            {
                createdBy = value;
                OnPropertyChanged(nameof(CreatedBy));
            }
        }

        public int ModifiedBy
        {
            get
            {
                return modifiedBy;
            }
            set
            {
                modifiedBy = value;
                OnPropertyChanged(nameof(ModifiedBy));
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        /// <summary>
        /// Text conversion yields Code_Doan, as in Tour, so a Tour and a TourCt with the same code
        /// render alike. The result is null for an unfilled instance.
        /// </summary>
        public override string ToString()
        {
            return Code_Doan;
        }
    }
}
