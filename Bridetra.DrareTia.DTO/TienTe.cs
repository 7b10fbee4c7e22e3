/*
 * Holds one record with an id, a code, a name, a note, audit ids, a company key, a decimal Ty_Gia
 * and an active flag, as a bindable object whose setters store the field and call
 * OnPropertyChanged with the property name. It is built empty, from nine positional values, or
 * from a DataRow, and ToString returns Ma_Tien_Te.
 */
namespace Bridetra.DrareTia.DTO
{
    using Bridetra.BaseViewModel;
    using System;

    public class TienTe : BaseViewModel
    {
        private int idKey_Company;

        private string id;

        private string ma_Tien_Te;

        private string ten_Tien_Te;

        private string ghi_Chu;

        private int createdBy;

        private int modifiedBy;

        private decimal ty_Gia;

        private bool isActive;



        public TienTe()
        {
        }

        /// <summary>
        /// createdBy, modifiedBy and idKey_Company are three ints in a row, so passing them in the
        /// wrong order compiles and silently stores each in another property.
        /// </summary>
        public TienTe(string id, string ma_Tien_Te, string ten_Tien_Te, string ghi_Chu, int createdBy, int modifiedBy, int idKey_Company, decimal ty_Gia, bool isActive)
        {
            this.Id = id;
            this.Ma_Tien_Te = ma_Tien_Te;
            this.Ten_Tien_Te = ten_Tien_Te;
            this.Ghi_Chu = ghi_Chu;
            this.CreatedBy = createdBy;
            this.ModifiedBy = modifiedBy;
            this.IdKey_Company = idKey_Company;
            this.Ty_Gia = ty_Gia;
            this.IsActive = isActive;
        }

        public TienTe(System.Data.DataRow row)
        {
            this.Id = row["id"].ToString();
            this.Ma_Tien_Te = row["ma_Tien_Te"].ToString();
            this.Ten_Tien_Te = row["ten_Tien_Te"].ToString();
            this.Ghi_Chu = row["ghi_Chu"].ToString();
            // A NULL idKey_Company or createdBy throws FormatException.
            this.IdKey_Company = int.Parse(row["idKey_Company"].ToString());
            this.CreatedBy = int.Parse(row["createdBy"].ToString());

            // modifiedBy may be NULL; its empty text skips the parse and leaves ModifiedBy at 0.
            if (!string.IsNullOrEmpty(row["modifiedBy"].ToString()))
            {
                this.ModifiedBy = int.Parse(row["modifiedBy"].ToString());
            }

            // Ty_Gia round-trips through text: the decimal is formatted and parsed again with the
            // current culture, so 23.5 becomes "23.5" and back to 23.5. A NULL column gives empty
            // text, and Convert.ToDecimal throws FormatException on it.
            this.Ty_Gia = Convert.ToDecimal(row["ty_Gia"].ToString());
            // isActive is unboxed directly, so a NULL throws InvalidCastException.
            this.IsActive = (bool)row["isActive"];
        }



        public string Id
        {

            get { return this.id; }

            set

            {

                this.id = value;

                this.OnPropertyChanged("Id");

            }

        }



        public string Ghi_Chu
        {

            get { return this.ghi_Chu; }

            set

            {

                this.ghi_Chu = value;

                this.OnPropertyChanged("Ghi_Chu");

            }

        }



        public int CreatedBy
        {

            get { return this.createdBy; }

            set

            {

                this.createdBy = value;

                this.OnPropertyChanged("CreatedBy");

            }

        }



        public int ModifiedBy
        {

            get { return this.modifiedBy; }

            set

            {

                this.modifiedBy = value;

                this.OnPropertyChanged("ModifiedBy");

            }

        }



        public int IdKey_Company
        {

            get { return this.idKey_Company; }

            set

            {

                this.idKey_Company = value;

                this.OnPropertyChanged("IdKey_Company");

            }

        }



        public string Ma_Tien_Te
        {

            get { return this.ma_Tien_Te; }

            set

            {

                this.ma_Tien_Te = value;

                this.OnPropertyChanged("Ma_Tien_Te");

            }

        }



        public string Ten_Tien_Te
        {

            get { return this.ten_Tien_Te; }

            set

            {

                this.ten_Tien_Te = value;

                this.OnPropertyChanged("Ten_Tien_Te");

            }

        }



        public decimal Ty_Gia
        {

            get { return this.ty_Gia; }

            set

            {

                this.ty_Gia = value;

                this.OnPropertyChanged("Ty_Gia");

            }

        }



        public bool IsActive
        {

            get { return this.isActive; }

            set

            {

                this.isActive = value;

                this.OnPropertyChanged("IsActive");

            }

        }



        /// <summary>
        /// Returns null on an object made by the parameterless constructor until Ma_Tien_Te is set.
        /// </summary>
        public override string ToString()
        {
            return this.Ma_Tien_Te;
        }
    }
}
