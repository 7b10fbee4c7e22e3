/*
 * Stores one record as bindable properties: string id, int keys, Code_Doan and Ten_Code, in and
 * out dates, Dtuong id, code and name, Ong_Ba, address and phone, a Huy_Tour flag, ten decimal
 * amounts, Nvien_Dhanh id and name, three Loai codes, a note, audit ids and an active flag. Each
 * setter stores its value and calls the inherited OnPropertyChanged with its own name, without
 * comparing old and new values. Values arrive through the 33-parameter constructor or a DataRow,
 * and both assign through the setters. No member derives one amount from another, so totals are
 * only what the caller or the row supplies.
 */
using Bridetra.BaseViewModel;
using System;
using System.Data;

namespace Bridetra.ZalneVia.DTO
{
   public class Tour : BaseViewModel.BaseViewModel
    {
        private string id;

        private int idKey_Company = 0;

        private int idKey = 0;

        private string code_Doan;

        private string ten_Code;

        /// <summary>
        /// DateTime fields start as DateTime.MinValue in an instance built with the parameterless
        /// constructor.
        /// </summary>
        private DateTime ngay_In;

        private DateTime ngay_Out;

        private string id_Dtuong;

        private string ten_Dtuong;
        private string ma_Dtuong;

        private string ong_Ba;

        private string dia_Chi;

        private string tel;

        private bool huy_Tour = false;

        private decimal lxe_Thu = 0;

        private decimal thanh_Tien = 0;

        private decimal dat_Coc = 0;

        private decimal luu_Dem = 0;

        private decimal tang_Giam = 0;

        private decimal tien_Knuoc = 0;

        private decimal tien_Ctv = 0;

        private decimal tien_Vat = 0;

        private decimal tien_Cphi = 0;

        private decimal tong_Tien = 0;

        private string id_Loai1;
        private string id_Loai2;
        private string id_Loai3;

        private string ghi_Chu;

        private int createdBy = 0;

        private int modifiedBy = 0;

        private bool isActive = false;

        private string id_Nvien_Dhanh;

        private string ten_Nvien_Dhanh;

        public Tour()
        {
        }

        /// <summary>
        /// Many of these parameters are adjacent strings or decimals, so an argument passed in the
        /// wrong slot still compiles. The keys come as id, idKey, idKey_Company, and the Dtuong
        /// values as id, ma, ten. The ten decimals run lxe_Thu, dat_Coc, thanh_Tien, tien_Ctv,
        /// tien_Vat, tien_Cphi, tong_Tien, tang_Giam, luu_Dem, tien_Knuoc. The body assigns them in
        /// a different order, which does not affect the result.
        /// </summary>
        public Tour(string id, int idKey, int idKey_Company, string code_Doan, string ten_Code, string ong_Ba, string dia_Chi, string tel, DateTime ngay_In, DateTime ngay_Out, string id_Dtuong, string ma_Dtuong, string ten_Dtuong, bool huy_Tour, decimal lxe_Thu, decimal dat_Coc, decimal thanh_Tien, decimal tien_Ctv, decimal tien_Vat, decimal tien_Cphi, decimal tong_Tien, decimal tang_Giam, decimal luu_Dem, decimal tien_Knuoc, string id_Nvien_Dhanh, string ten_Nvien_Dhanh, string ghi_Chu, string id_Loai1, string id_Loai2, string id_Loai3, int createdBy, int modifiedBy, bool isActive)
        {
            Id = id;
            IdKey_Company = idKey_Company;
            IdKey = idKey;
            Code_Doan = code_Doan;
            Ten_Code = ten_Code;
            Ong_Ba = ong_Ba;
            Dia_Chi = dia_Chi;
            Tel = tel;
            Ngay_In = ngay_In;
            Ngay_Out = ngay_Out;
            Id_Dtuong = id_Dtuong;
            Ten_Dtuong = ten_Dtuong;
            Ma_Dtuong = ma_Dtuong;
            Huy_Tour = huy_Tour;
            Lxe_Thu = lxe_Thu;
            Thanh_Tien = thanh_Tien;
            Dat_Coc = dat_Coc;
            Luu_Dem = luu_Dem;
            Tang_Giam = tang_Giam;
            Tien_Knuoc = tien_Knuoc;
            Tien_Cphi = tien_Cphi;
            Tien_Vat = tien_Vat;
            Tien_Ctv = tien_Ctv;
            Tong_Tien = tong_Tien;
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
        /// Fills the object from one data row by column name. The keys, Huy_Tour and isActive are
        /// unboxed with direct casts, so those columns must hold exactly Int32 or Boolean and must
        /// not be DBNull; otherwise InvalidCastException is thrown. Text columns pass through
        /// ToString, which turns DBNull into an empty string.
        /// </summary>
        public Tour(DataRow row)
        {
            Id = row["id"].ToString();
            IdKey_Company = (int)row["idKey_Company"];
            IdKey = (int)row["idKey"];
            Code_Doan = row["Code_Doan"].ToString();
            Ten_Code = row["Ten_Code"].ToString();
            // Dates are rebuilt by formatting the cell with ToString and parsing the text back
            // with Convert.ToDateTime, both under the current culture. For a DateTime cell the
            // default format stops at whole seconds, so 08:15:30.750 comes back as 08:15:30. A
            // DBNull cell yields empty text, which does not parse and throws FormatException.
            Ngay_In = Convert.ToDateTime(row["Ngay_In"].ToString());
            Ngay_Out = Convert.ToDateTime(row["Ngay_Out"].ToString());
            Id_Dtuong = row["Id_Dtuong"].ToString();
            Ten_Dtuong = row["Ten_Dtuong"].ToString();
            Ma_Dtuong = row["Ma_Dtuong"].ToString();
            Ong_Ba = row["Ong_Ba"].ToString();
            Dia_Chi = row["Dia_Chi"].ToString();
            Tel = row["Tel"].ToString();
            Id_Nvien_Dhanh = row["Id_Nvien_Dhanh"].ToString();
            Ten_Nvien_Dhanh = row["Ten_Nvien_Dhanh"].ToString();
            Huy_Tour = (bool)row["Huy_Tour"];
            
            // Amounts take the same text round trip through Convert.ToDecimal. Formatting and
            // parsing share the current culture, so a cell of 1500000.50 survives whether the
            // culture writes it as 1500000.50 or 1500000,50. A DBNull amount fails the parse and
            // throws.
            Lxe_Thu = Convert.ToDecimal(row["Lxe_Thu"].ToString());
            Thanh_Tien = Convert.ToDecimal(row["Thanh_Tien"].ToString());
            Dat_Coc = Convert.ToDecimal(row["Dat_Coc"].ToString());
            Luu_Dem = Convert.ToDecimal(row["Luu_Dem"].ToString());
            Tang_Giam = Convert.ToDecimal(row["Tang_Giam"].ToString());
            Tien_Knuoc = Convert.ToDecimal(row["Tien_Knuoc"].ToString());
            Tien_Vat = Convert.ToDecimal(row["Tien_Vat"].ToString());
            Tien_Cphi = Convert.ToDecimal(row["Tien_Cphi"].ToString());
            Tien_Ctv = Convert.ToDecimal(row["Tien_Ctv"].ToString());
            Tong_Tien = Convert.ToDecimal(row["Tong_Tien"].ToString());
           
            // These column names are lower camel case while earlier lookups use Pascal case.
            // DataRow lookup by name falls back to a case-insensitive match when there is no exact
            // one, so either spelling finds a column unless two columns differ only by case.
            Id_Loai1 = row["id_Loai1"].ToString();
            Id_Loai2 = row["id_Loai2"].ToString();
            Id_Loai3 = row["id_Loai3"].ToString();
            Ghi_Chu = row["ghi_Chu"].ToString();

            // createdBy and modifiedBy may be DBNull. An empty ToString skips the cast, and the
            // property keeps its default of 0 without raising a change notification.
            if (string.IsNullOrEmpty(row["createdBy"].ToString()) == false)
            {
                CreatedBy = (int)row["createdBy"];
            }

            if (string.IsNullOrEmpty(row["modifiedBy"].ToString()) == false)
            {
                ModifiedBy = (int)row["modifiedBy"];
            }
            // isActive has no empty-value check, so a DBNull there throws even though the audit
            // columns above were tolerated.
            IsActive = (bool)row["isActive"];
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

        /// <summary>
        /// Tong_Tien is stored as given. It is not recomputed when Thanh_Tien, Tien_Vat or any
        /// other amount changes, and no other setter raises a notification for it.
        /// </summary>
        public decimal Tong_Tien
        {
            get { return tong_Tien; }
            set { tong_Tien = value; OnPropertyChanged(nameof(Tong_Tien)); }
        }

        public string Ma_Dtuong
        {
            get { return ma_Dtuong; }
            set { ma_Dtuong = value; OnPropertyChanged(nameof(Ma_Dtuong)); }
        }

        public decimal Tien_Ctv
        {
            get { return tien_Ctv; }
            set { tien_Ctv = value; OnPropertyChanged(nameof(Tien_Ctv)); }
        }

        public decimal Tien_Cphi
        {
            get { return tien_Cphi; }
            set { tien_Cphi = value; OnPropertyChanged(nameof(Tien_Cphi)); }
        }

        public decimal Tien_Vat
        {
            get { return tien_Vat; }
            set { tien_Vat = value; OnPropertyChanged(nameof(Tien_Vat)); }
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

        /// <summary>
        /// Setting Huy_Tour changes no amount and leaves IsActive as it is, because each flag is
        /// stored on its own.
        /// </summary>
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

        public decimal Dat_Coc
        {
            get { return dat_Coc; }
            set { dat_Coc = value; OnPropertyChanged(nameof(Dat_Coc)); }
        }

        public decimal Thanh_Tien
        {
            get { return thanh_Tien; }
            set { thanh_Tien = value; OnPropertyChanged(nameof(Thanh_Tien)); }
        }

        /// <summary>
        /// Id is a string and IdKey an int, and the class never derives one from the other or
        /// checks that they agree.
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

        /// <summary>
        /// IsActive defaults to false, so an instance from the parameterless constructor starts
        /// inactive until it is set.
        /// </summary>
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
        /// Text conversion of the object yields Code_Doan, which is null for an instance from the
        /// parameterless constructor.
        /// </summary>
        public override string ToString()
        {
            return Code_Doan;
        }
    }
}
