using System;
using System.Data;

namespace Bridetra.ZalneVia.DTO
{
    /// <summary>
    /// Customer (contact company) record bound to the UI. Each setter raises OnPropertyChanged.
    /// Ten_Loai1 is the name of the Id_Loai1 category, joined by the list query.
    /// </summary>
    public class DoiTuong : Bridetra.BaseViewModel.BaseViewModel
    {
        private string id;
        private int idKey_Company;
        private string ma_Doi_Tuong;
        private string ten_Doi_Tuong;
        private string ten_Doi_Tuong1;
        private string dia_Chi;
        private string ma_So_Thue;
        private string email;
        private string website;
        private string zalo;
        private string tel;
        private string link_Zalo;
        private string tk_Ngan_Hang;
        private DateTime? ngay_Bdau_Qhe;
        private string id_Loai1;
        private string id_Loai2;
        private string id_Loai3;
        private string ten_Loai1;
        private string id_Nvien_Kdoanh;
        private string ghi_Chu;
        private int createdBy;
        private int modifiedBy;
        private bool isActive;

        /// <summary>
        /// Leaves every string null, the ints 0, IsActive false and the date null. The DataRow
        /// constructor gives "" for empty text instead, so a check for "no value" must accept both
        /// null and "".
        /// </summary>
        public DoiTuong()
        {
        }

        /// <summary>
        /// Builds a customer from a USP_GetListDoiTuong row. IdKey_Company, CreatedBy and IsActive are
        /// unboxed directly and must be non-NULL; a NULL Ngay_Bdau_Qhe stays null. Text columns read
        /// DBNull as "".
        /// </summary>
        public DoiTuong(DataRow row)
        {
            // Id is read as text whatever the column type. A NULL Id becomes "", not null.
            Id = row["Id"].ToString();
            // Unboxing needs the stored type to be exactly int. A NULL, bigint or smallint column
            // throws InvalidCastException, and the whole row fails to load.
            IdKey_Company = (int)row["IdKey_Company"];
            Ma_Doi_Tuong = row["Ma_Doi_Tuong"].ToString();
            Ten_Doi_Tuong = row["Ten_Doi_Tuong"].ToString();
            Ten_Doi_Tuong1 = row["Ten_Doi_Tuong1"].ToString();
            Dia_Chi = row["Dia_Chi"].ToString();
            Ma_So_Thue = row["Ma_So_Thue"].ToString();
            Email = row["Email"].ToString();
            Website = row["Website"].ToString();
            Zalo = row["Zalo"].ToString();
            Tel = row["Tel"].ToString();
            Link_Zalo = row["Link_Zalo"].ToString();
            Tk_Ngan_Hang = row["Tk_Ngan_Hang"].ToString();
            // DBNull is tested before the cast because unboxing DBNull throws. The (DateTime?)
            // cast gives both branches one type, so null can be stored.
            Ngay_Bdau_Qhe = row["Ngay_Bdau_Qhe"] == DBNull.Value ? (DateTime?)null : (DateTime)row["Ngay_Bdau_Qhe"];
            Id_Loai1 = row["Id_Loai1"].ToString();
            Id_Loai2 = row["Id_Loai2"].ToString();
            Id_Loai3 = row["Id_Loai3"].ToString();
            Ten_Loai1 = row["Ten_Loai1"].ToString();
            Id_Nvien_Kdoanh = row["Id_Nvien_Kdoanh"].ToString();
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
            // Every setter notifies on each assignment, even when the value is unchanged. The
            // DataRow constructor therefore raises one notification per column.
            set { id = value; OnPropertyChanged(nameof(Id)); }
        }

        public int IdKey_Company
        {
            get { return idKey_Company; }
            set { idKey_Company = value; OnPropertyChanged(nameof(IdKey_Company)); }
        }

        public string Ma_Doi_Tuong
        {
            get { return ma_Doi_Tuong; }
            set { ma_Doi_Tuong = value; OnPropertyChanged(nameof(Ma_Doi_Tuong)); }
        }

        public string Ten_Doi_Tuong
        {
            get { return ten_Doi_Tuong; }
            set { ten_Doi_Tuong = value; OnPropertyChanged(nameof(Ten_Doi_Tuong)); }
        }

        public string Ten_Doi_Tuong1
        {
            get { return ten_Doi_Tuong1; }
            set { ten_Doi_Tuong1 = value; OnPropertyChanged(nameof(Ten_Doi_Tuong1)); }
        }

        public string Dia_Chi
        {
            get { return dia_Chi; }
            set { dia_Chi = value; OnPropertyChanged(nameof(Dia_Chi)); }
        }

        public string Ma_So_Thue
        {
            get { return ma_So_Thue; }
            set { ma_So_Thue = value; OnPropertyChanged(nameof(Ma_So_Thue)); }
        }

        public string Email
        {
            get { return email; }
            set { email = value; OnPropertyChanged(nameof(Email)); }
        }

        public string Website
        {
            get { return website; }
            set { website = value; OnPropertyChanged(nameof(Website)); }
        }

        public string Zalo
        {
            get { return zalo; }
            set { zalo = value; OnPropertyChanged(nameof(Zalo)); }
        }

        public string Tel
        {
            get { return tel; }
            set { tel = value; OnPropertyChanged(nameof(Tel)); }
        }

        public string Link_Zalo
        {
            get { return link_Zalo; }
            set { link_Zalo = value; OnPropertyChanged(nameof(Link_Zalo)); }
        }

        public string Tk_Ngan_Hang
        {
            get { return tk_Ngan_Hang; }
            set { tk_Ngan_Hang = value; OnPropertyChanged(nameof(Tk_Ngan_Hang)); }
        }

        public DateTime? Ngay_Bdau_Qhe
        {
            get { return ngay_Bdau_Qhe; }
            set { ngay_Bdau_Qhe = value; OnPropertyChanged(nameof(Ngay_Bdau_Qhe)); }
        }

        /// <summary>
        /// Setting Id_Loai1 does not update Ten_Loai1. The name stays as read until the row is
        /// loaded again.
        /// </summary>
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

        public string Ten_Loai1
        {
            get { return ten_Loai1; }
            set { ten_Loai1 = value; OnPropertyChanged(nameof(Ten_Loai1)); }
        }

        public string Id_Nvien_Kdoanh
        {
            get { return id_Nvien_Kdoanh; }
            set { id_Nvien_Kdoanh = value; OnPropertyChanged(nameof(Id_Nvien_Kdoanh)); }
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
            // Null for an instance made by the parameterless constructor until Ten_Doi_Tuong is
            // set.
            return Ten_Doi_Tuong;
        }
    }
}
