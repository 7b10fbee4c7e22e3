using System;
using System.Data;

namespace Bridetra.ZalneVia.DTO
{
    /// <summary>
    /// Staff record bound to the UI. Each setter raises OnPropertyChanged. Ten_Cvu and Ten_Bphan are
    /// the job title and department names joined by the list query.
    /// </summary>
    public class NhanVien : Bridetra.BaseViewModel.BaseViewModel
    {
        private string id;
        private int idKey_Company;
        private string ma_Nhan_Vien;
        private string ten_Nhan_Vien;
        private string ten_Nhan_Vien1;
        private string nghe_Nghiep;
        private string id_Cvu;
        private string ten_Cvu;
        private string id_Bphan;
        private string ten_Bphan;
        private string gioi_Tinh;
        private DateTime? ngay_Sinh;
        private string noi_Sinh;
        private string dia_Chi;
        private string dia_Chi1;
        private string tel;
        private string zalo;
        private string email;
        private string so_Cccd;
        private DateTime? ngay_Cap_Cccd;
        private string noi_Cap_Cccd;
        private string so_Tk_Nh;
        private DateTime? ngay_Vao_Cty;
        private DateTime? ngay_Ra_Cty;
        private DateTime? ngay_Ky_Hdld;
        private string ma_So_Thue;
        private byte[] pic_Nv;
        private string id_Loai1;
        private string id_Loai2;
        private string id_Loai3;
        private string ghi_Chu;
        private int createdBy;
        private int modifiedBy;
        private bool isActive;

        /// <summary>
        /// Leaves strings, dates and Pic_Nv null and IsActive false. The DataRow constructor gives
        /// "" for empty text instead, so a "no value" check must accept both null and "".
        /// </summary>
        public NhanVien()
        {
        }

        /// <summary>
        /// Builds a staff member from a USP_GetListNhanVien row. IdKey_Company, CreatedBy and IsActive
        /// are unboxed directly and must be non-NULL; NULL dates stay null (a date saved as "" reads
        /// back as 1900-01-01, which the editor shows as empty). A NULL Pic_Nv stays null. Text columns
        /// read DBNull as "".
        /// </summary>
        public NhanVien(DataRow row)
        {
            // A NULL Id becomes "", not null.
            Id = row["Id"].ToString();
            // Unboxing needs exactly int. A bigint or smallint column throws InvalidCastException
            // just as NULL does, and the row fails to load.
            IdKey_Company = (int)row["IdKey_Company"];
            Ma_Nhan_Vien = row["Ma_Nhan_Vien"].ToString();
            Ten_Nhan_Vien = row["Ten_Nhan_Vien"].ToString();
            Ten_Nhan_Vien1 = row["Ten_Nhan_Vien1"].ToString();
            Nghe_Nghiep = row["Nghe_Nghiep"].ToString();
            // Setting Id_Cvu or Id_Bphan does not update Ten_Cvu or Ten_Bphan. The names stay as
            // read until the row is loaded again.
            Id_Cvu = row["Id_Cvu"].ToString();
            Ten_Cvu = row["Ten_Cvu"].ToString();
            Id_Bphan = row["Id_Bphan"].ToString();
            Ten_Bphan = row["Ten_Bphan"].ToString();
            Gioi_Tinh = row["Gioi_Tinh"].ToString();
            // DBNull is tested before the cast because unboxing DBNull throws. The same pattern is
            // used for every date column below.
            Ngay_Sinh = row["Ngay_Sinh"] == DBNull.Value ? (DateTime?)null : (DateTime)row["Ngay_Sinh"];
            Noi_Sinh = row["Noi_Sinh"].ToString();
            Dia_Chi = row["Dia_Chi"].ToString();
            Dia_Chi1 = row["Dia_Chi1"].ToString();
            Tel = row["Tel"].ToString();
            Zalo = row["Zalo"].ToString();
            Email = row["Email"].ToString();
            So_Cccd = row["So_Cccd"].ToString();
            Ngay_Cap_Cccd = row["Ngay_Cap_Cccd"] == DBNull.Value ? (DateTime?)null : (DateTime)row["Ngay_Cap_Cccd"];
            Noi_Cap_Cccd = row["Noi_Cap_Cccd"].ToString();
            So_Tk_Nh = row["So_Tk_Nh"].ToString();
            Ngay_Vao_Cty = row["Ngay_Vao_Cty"] == DBNull.Value ? (DateTime?)null : (DateTime)row["Ngay_Vao_Cty"];
            // Nothing here checks this date against Ngay_Vao_Cty. Any order, or null, is accepted.
            Ngay_Ra_Cty = row["Ngay_Ra_Cty"] == DBNull.Value ? (DateTime?)null : (DateTime)row["Ngay_Ra_Cty"];
            Ngay_Ky_Hdld = row["Ngay_Ky_Hdld"] == DBNull.Value ? (DateTime?)null : (DateTime)row["Ngay_Ky_Hdld"];
            Ma_So_Thue = row["Ma_So_Thue"].ToString();
            // "as" yields null both for DBNull and for a value of any other type. A wrong column
            // type therefore loses the picture silently instead of throwing like the casts around
            // it.
            Pic_Nv = row["Pic_Nv"] as byte[];
            Id_Loai1 = row["Id_Loai1"].ToString();
            Id_Loai2 = row["Id_Loai2"].ToString();
            Id_Loai3 = row["Id_Loai3"].ToString();
            Ghi_Chu = row["Ghi_Chu"].ToString();
            CreatedBy = (int)row["CreatedBy"];
            // DBNull.ToString() is empty, so a null ModifiedBy keeps its default of 0.
            if (string.IsNullOrEmpty(row["ModifiedBy"].ToString()) == false)
            {
                // A non-empty value must still be a boxed int. Any other numeric type throws here.
                ModifiedBy = (int)row["ModifiedBy"];
            }
            IsActive = (bool)row["IsActive"];
        }

        public string Id
        {
            get { return id; }
            // Every setter notifies on each assignment, even when the value is unchanged. Loading
            // a row therefore raises one notification per column.
            set { id = value; OnPropertyChanged(nameof(Id)); }
        }

        public int IdKey_Company
        {
            get { return idKey_Company; }
            set { idKey_Company = value; OnPropertyChanged(nameof(IdKey_Company)); }
        }

        public string Ma_Nhan_Vien
        {
            get { return ma_Nhan_Vien; }
            set { ma_Nhan_Vien = value; OnPropertyChanged(nameof(Ma_Nhan_Vien)); }
        }

        public string Ten_Nhan_Vien
        {
            get { return ten_Nhan_Vien; }
            set { ten_Nhan_Vien = value; OnPropertyChanged(nameof(Ten_Nhan_Vien)); }
        }

        public string Ten_Nhan_Vien1
        {
            get { return ten_Nhan_Vien1; }
            set { ten_Nhan_Vien1 = value; OnPropertyChanged(nameof(Ten_Nhan_Vien1)); }
        }

        public string Nghe_Nghiep
        {
            get { return nghe_Nghiep; }
            set { nghe_Nghiep = value; OnPropertyChanged(nameof(Nghe_Nghiep)); }
        }

        public string Id_Cvu
        {
            get { return id_Cvu; }
            set { id_Cvu = value; OnPropertyChanged(nameof(Id_Cvu)); }
        }

        public string Ten_Cvu
        {
            get { return ten_Cvu; }
            set { ten_Cvu = value; OnPropertyChanged(nameof(Ten_Cvu)); }
        }

        public string Id_Bphan
        {
            get { return id_Bphan; }
            set { id_Bphan = value; OnPropertyChanged(nameof(Id_Bphan)); }
        }

        public string Ten_Bphan
        {
            get { return ten_Bphan; }
            set { ten_Bphan = value; OnPropertyChanged(nameof(Ten_Bphan)); }
        }

        public string Gioi_Tinh
        {
            get { return gioi_Tinh; }
            set { gioi_Tinh = value; OnPropertyChanged(nameof(Gioi_Tinh)); }
        }

        public DateTime? Ngay_Sinh
        {
            get { return ngay_Sinh; }
            set { ngay_Sinh = value; OnPropertyChanged(nameof(Ngay_Sinh)); }
        }

        public string Noi_Sinh
        {
            get { return noi_Sinh; }
            set { noi_Sinh = value; OnPropertyChanged(nameof(Noi_Sinh)); }
        }

        public string Dia_Chi
        {
            get { return dia_Chi; }
            set { dia_Chi = value; OnPropertyChanged(nameof(Dia_Chi)); }
        }

        public string Dia_Chi1
        {
            get { return dia_Chi1; }
            set { dia_Chi1 = value; OnPropertyChanged(nameof(Dia_Chi1)); }
        }

        public string Tel
        {
            get { return tel; }
            set { tel = value; OnPropertyChanged(nameof(Tel)); }
        }

        public string Zalo
        {
            get { return zalo; }
            set { zalo = value; OnPropertyChanged(nameof(Zalo)); }
        }

        public string Email
        {
            get { return email; }
            set { email = value; OnPropertyChanged(nameof(Email)); }
        }

        public string So_Cccd
        {
            get { return so_Cccd; }
            set { so_Cccd = value; OnPropertyChanged(nameof(So_Cccd)); }
        }

        public DateTime? Ngay_Cap_Cccd
        {
            get { return ngay_Cap_Cccd; }
            set { ngay_Cap_Cccd = value; OnPropertyChanged(nameof(Ngay_Cap_Cccd)); }
        }

        public string Noi_Cap_Cccd
        {
            get { return noi_Cap_Cccd; }
            set { noi_Cap_Cccd = value; OnPropertyChanged(nameof(Noi_Cap_Cccd)); }
        }

        public string So_Tk_Nh
        {
            get { return so_Tk_Nh; }
            set { so_Tk_Nh = value; OnPropertyChanged(nameof(So_Tk_Nh)); }
        }

        public DateTime? Ngay_Vao_Cty
        {
            get { return ngay_Vao_Cty; }
            set { ngay_Vao_Cty = value; OnPropertyChanged(nameof(Ngay_Vao_Cty)); }
        }

        public DateTime? Ngay_Ra_Cty
        {
            get { return ngay_Ra_Cty; }
            set { ngay_Ra_Cty = value; OnPropertyChanged(nameof(Ngay_Ra_Cty)); }
        }

        public DateTime? Ngay_Ky_Hdld
        {
            get { return ngay_Ky_Hdld; }
            set { ngay_Ky_Hdld = value; OnPropertyChanged(nameof(Ngay_Ky_Hdld)); }
        }

        public string Ma_So_Thue
        {
            get { return ma_So_Thue; }
            set { ma_So_Thue = value; OnPropertyChanged(nameof(Ma_So_Thue)); }
        }

        public byte[] Pic_Nv
        {
            get { return pic_Nv; }
            // The setter keeps the caller's array reference. Changing bytes inside the array
            // raises no notification; only assigning a new array does.
            set { pic_Nv = value; OnPropertyChanged(nameof(Pic_Nv)); }
        }

        public string Id_Loai1
        {
            get { return id_Loai1; }
            set { id_Loai1 = value; OnPropertyChanged(nameof(Id_Loai1)); }
        }

        public string Id_Loai2
        {
            get { return id_Loai2; }
            set { id_Loai2 = value; OnPropertyChanged(nameof(Id_Loai2)); }
        }

        public string Id_Loai3
        {
            get { return id_Loai3; }
            set { id_Loai3 = value; OnPropertyChanged(nameof(Id_Loai3)); }
        }

        public string Ghi_Chu
        {
            get { return ghi_Chu; }
            set { ghi_Chu = value; OnPropertyChanged(nameof(Ghi_Chu)); }
        }

        public int CreatedBy
        {
            get { return createdBy; }
            set { createdBy = value; OnPropertyChanged(nameof(CreatedBy)); }
        }

        public int ModifiedBy
        {
            get { return modifiedBy; }
            set { modifiedBy = value; OnPropertyChanged(nameof(ModifiedBy)); }
        }

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; OnPropertyChanged(nameof(IsActive)); }
        }

        public override string ToString()
        {
            // Null for an instance made by the parameterless constructor until Ten_Nhan_Vien is
            // set.
            return Ten_Nhan_Vien;
        }
    }
}
