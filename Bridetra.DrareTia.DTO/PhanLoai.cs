/*
 * Holds one classification record as a bindable object whose setters store the field and call
 * OnPropertyChanged with the property name. It is built empty, from nine positional values, or
 * from a DataRow, and ToString returns Ten_Loai so the record formats as that text.
 */
namespace Bridetra.DrareTia.DTO
{
    using Bridetra.BaseViewModel;

    public class PhanLoai : BaseViewModel
    {
        private string id;

        private string ten_Loai;

        private string ma_Nhom_Phan_Loai;

        private string ghi_Chu;

        private int createdBy;

        private int modifiedBy;

        private bool isActive;

        private bool isTimerOption;

        private bool isDetailByHour;



        public PhanLoai()
        {
        }

        /// <summary>
        /// All nine values are assigned through the properties, so each one raises a change
        /// notification. The three bools come last and must be passed in the order isActive,
        /// isTimerOption, isDetailByHour; swapping them still compiles.
        /// </summary>
        public PhanLoai(string id, string ten_Loai, string ma_Nhom_Phan_Loai, string ghi_Chu, int createdBy, int modifiedBy, bool isActive, bool isTimerOption, bool isDetailByHour)
        {
            this.Id = id;
            this.Ten_Loai = ten_Loai;
            this.Ma_Nhom_Phan_Loai = ma_Nhom_Phan_Loai;
            this.Ghi_Chu = ghi_Chu;
            this.CreatedBy = createdBy;
            this.ModifiedBy = modifiedBy;
            this.IsActive = isActive;
            this.IsTimerOption = isTimerOption;
            this.IsDetailByHour = isDetailByHour;
        }

        /// <summary>
        /// String columns read as empty text on NULL through ToString, and a missing column name
        /// throws ArgumentException from the row indexer.
        /// </summary>
        public PhanLoai(System.Data.DataRow row)
        {
            this.Id = row["id"].ToString();
            this.Ten_Loai = row["ten_Loai"].ToString();
            this.Ma_Nhom_Phan_Loai = row["ma_Nhom_Phan_Loai"].ToString();
            this.Ghi_Chu = row["ghi_Chu"].ToString();
            // A direct unboxing cast: the column must be a non-NULL 32-bit int. A short or long
            // column throws InvalidCastException here, unlike the int.Parse route used in the
            // other classes.
            this.CreatedBy = (int)row["createdBy"];

            // modifiedBy may be NULL: DBNull.ToString() is empty, so the cast is skipped and
            // ModifiedBy keeps 0, which reads the same as a stored 0. A non-NULL value still has
            // to be a 32-bit int to unbox, as with createdBy.
            if (!string.IsNullOrEmpty(row["modifiedBy"].ToString()))
            {
                this.ModifiedBy = (int)row["modifiedBy"];
            }

            // The three bool columns are unboxed directly, so a NULL in any of them throws
            // InvalidCastException.
            this.IsActive = (bool)row["isActive"];
            this.IsTimerOption = (bool)row["isTimerOption"];
            this.IsDetailByHour = (bool)row["isDetailByHour"];
        }

        public bool IsTimerOption
        {

            get { return this.isTimerOption; }

            set

            {

                this.isTimerOption = value;

                this.OnPropertyChanged("IsTimerOption");

            }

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



        public string Ten_Loai
        {

            get { return this.ten_Loai; }

            set

            {

                this.ten_Loai = value;

                this.OnPropertyChanged("Ten_Loai");

            }

        }



        public string Ma_Nhom_Phan_Loai
        {

            get { return this.ma_Nhom_Phan_Loai; }

            set

            {

                this.ma_Nhom_Phan_Loai = value;

                this.OnPropertyChanged("Ma_Nhom_Phan_Loai");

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



        public bool IsActive
        {

            get { return this.isActive; }

            set

            {

                this.isActive = value;

                this.OnPropertyChanged("IsActive");

            }

        }



        public bool IsDetailByHour
        {

            get { return this.isDetailByHour; }

            set

            {

                this.isDetailByHour = value;

                this.OnPropertyChanged("IsDetailByHour");

            }

        }



        /// <summary>
        /// Returns null when the object was made by the parameterless constructor and Ten_Loai was
        /// never set.
        /// </summary>
        public override string ToString()
        {
            return this.Ten_Loai;
        }
    }
}
