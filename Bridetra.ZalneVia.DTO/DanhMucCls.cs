/*
 * Defines view-model classes for catalog-style records, all derived from BaseViewModel:
 * ReportGroup, DauXe, PhanLoai, Role, TienTe, UserRights and VariableList. Each class keeps its
 * values in private fields and exposes them through properties. Each setter stores the value and
 * then calls OnPropertyChanged with the property's own name as a string. Every class can be built
 * three ways: an empty constructor that leaves strings null and numbers zero or false, a
 * positional constructor that assigns through the setters, and a DataRow constructor that reads
 * named columns. The DataRow constructors mix direct unboxing casts, int.Parse on text and plain
 * ToString, so the column types each one accepts, and its handling of DBNull, depend on which of
 * these it uses for each column.
 */
using System;
using System.Data;
using Bridetra.BaseViewModel;

namespace Bridetra.ZalneVia.DTO
{
    /// <summary>
    /// Holds one report group: an integer IdKey, a Stt_Nhom number, Ten_Nhom and Ten_Nhom_Ngan
    /// texts with variants suffixed English, French, Thailand and Chinese, a Ghi_Chu note,
    /// CreatedBy and ModifiedBy user keys, and an IsActive flag.
    /// </summary>
    public class ReportGroup : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// The DataRow constructor reads this with an (int) unboxing cast, so the idKey column must
        /// hold a non-null Int32 value, not a long, short or decimal.
        /// </summary>
        private int idKey;

        private int stt_Nhom;

        private string ten_Nhom;

        private string ten_Nhom_Ngan;

        private string ten_Nhom_English;

        private string ten_Nhom_Ngan_English;

        private string ten_Nhom_French;

        private string ten_Nhom_Ngan_French;

        private string ten_Nhom_Thailand;

        private string ten_Nhom_Ngan_Thailand;

        private string ten_Nhom_Chinese;

        private string ten_Nhom_Ngan_Chinese;

        private string ghi_Chu;

        private int createdBy;

        /// <summary>
        /// Stays 0 when the DataRow constructor finds a null or empty modifiedBy cell, because that
        /// assignment is skipped rather than set to a marker value.
        /// </summary>
        private int modifiedBy;

        private bool isActive;

        /// <summary>
        /// Leaves every string null, every int 0 and IsActive false, so ToString returns null until
        /// Ten_Nhom_Ngan is assigned.
        /// </summary>
        public ReportGroup()
        {
        }

        /// <summary>
        /// Arguments must follow the declared order exactly. Eleven of the parameters are strings,
        /// so two swapped language variants still compile and are stored silently under the wrong
        /// properties.
        /// </summary>
        public ReportGroup(int idKey, int stt_Nhom, string ten_Nhom, string ten_Nhom_Ngan, string ten_Nhom_English
            , string ten_Nhom_Ngan_English, string ten_Nhom_French, string ten_Nhom_Ngan_French, string ten_Nhom_Thailand
            , string ten_Nhom_Ngan_Thailand, string ten_Nhom_Chinese, string ten_Nhom_Ngan_Chinese, string ghi_Chu, int createdBy
            , int modifiedBy, bool isActive)
        {
            // Assigning through the properties rather than the fields means each of the sixteen
            // values also passes through OnPropertyChanged.
            IdKey = idKey;
            Stt_Nhom = stt_Nhom;
            Ten_Nhom = ten_Nhom;
            Ten_Nhom_Ngan = ten_Nhom_Ngan;
            Ten_Nhom_English = ten_Nhom_English;
            Ten_Nhom_Ngan_English = ten_Nhom_Ngan_English;
            Ten_Nhom_French = ten_Nhom_French;
            Ten_Nhom_Ngan_French = ten_Nhom_Ngan_French;
            Ten_Nhom_Thailand = ten_Nhom_Thailand;
            Ten_Nhom_Ngan_Thailand = ten_Nhom_Ngan_Thailand;
            Ten_Nhom_Chinese = ten_Nhom_Chinese;
            Ten_Nhom_Ngan_Chinese = ten_Nhom_Ngan_Chinese;
            Ghi_Chu = ghi_Chu;
            CreatedBy = createdBy;
            ModifiedBy = modifiedBy;
            IsActive = isActive;
        }

        /// <summary>
        /// Maps one DataRow into the object. If a named column is absent from the row's table, the
        /// indexer throws ArgumentException before the object is returned.
        /// </summary>
        public ReportGroup(DataRow row)
        {
            // Unboxing only succeeds when the cell holds a boxed Int32. A DBNull cell or any other
            // numeric type throws InvalidCastException.
            IdKey = (int)row["idKey"];
            Stt_Nhom = (int)row["stt_Nhom"];
            // ToString on a DBNull cell yields an empty string, so a null text column becomes ""
            // rather than null in these properties.
            Ten_Nhom = row["Ten_Nhom"].ToString();
            Ten_Nhom_Ngan = row["Ten_Nhom_Ngan"].ToString();
            Ten_Nhom_English = row["Ten_Nhom_English"].ToString();
            Ten_Nhom_Ngan_English = row["Ten_Nhom_Ngan_English"].ToString();
            Ten_Nhom_French = row["Ten_Nhom_French"].ToString();
            Ten_Nhom_Ngan_French = row["Ten_Nhom_Ngan_French"].ToString();
            Ten_Nhom_Thailand = row["Ten_Nhom_Thailand"].ToString();
            Ten_Nhom_Ngan_Thailand = row["Ten_Nhom_Ngan_Thailand"].ToString();
            Ten_Nhom_Chinese = row["Ten_Nhom_Chinese"].ToString();
            Ten_Nhom_Ngan_Chinese = row["Ten_Nhom_Ngan_Chinese"].ToString();
            Ghi_Chu = row["ghi_Chu"].ToString();
            CreatedBy = (int)row["createdBy"];
            // DBNull.ToString() is "", so a null modifiedBy skips the cast below; without this
            // guard the unboxing would throw for such rows. Example: DBNull gives "", so
            // ModifiedBy keeps 0; a boxed 7 gives "7", then ModifiedBy is set to 7.
            if (!string.IsNullOrEmpty(row["modifiedBy"].ToString()))
            {
                ModifiedBy = (int)row["modifiedBy"];
            }
            // There is no null guard here as there is for modifiedBy, so a DBNull isActive cell
            // throws InvalidCastException.
            IsActive = (bool)row["isActive"];
        }

        public string Ghi_Chu
        {
            get => ghi_Chu;

            set
            {
                ghi_Chu = value;
                // The string must match the property name exactly. Any other spelling would send a
                // notification naming a property that does not exist on this class.
                OnPropertyChanged("Ghi_Chu");
            }
        }

        public int CreatedBy
        {
            get => createdBy;

            set
            {
                createdBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        public int ModifiedBy
        {
            get => modifiedBy;

            set
            {
                modifiedBy = value;
                OnPropertyChanged("ModifiedBy");
            }
        }

        public bool IsActive
        {
            get => isActive;

            set
            {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public int IdKey
        {
            get => idKey;

            set
            {
                idKey = value;
                OnPropertyChanged("IdKey");
            }
        }

        /// <summary>
        /// Holds whatever text is given, including null or ""; nothing here checks that a language
        /// variant is filled in.
        /// </summary>
        public string Ten_Nhom
        {
            get => ten_Nhom;

            set
            {
                ten_Nhom = value;
                OnPropertyChanged("Ten_Nhom");
            }
        }

        public string Ten_Nhom_Ngan
        {
            get => ten_Nhom_Ngan;

            set
            {
                ten_Nhom_Ngan = value;
                OnPropertyChanged("Ten_Nhom_Ngan");
            }
        }

        public string Ten_Nhom_English
        {
            get => ten_Nhom_English;

            set
            {
                ten_Nhom_English = value;
                OnPropertyChanged("Ten_Nhom_English");
            }
        }

        public string Ten_Nhom_Ngan_English
        {
            get => ten_Nhom_Ngan_English;

            set
            {
                ten_Nhom_Ngan_English = value;
                OnPropertyChanged("Ten_Nhom_Ngan_English");
            }
        }

        public string Ten_Nhom_French
        {
            get => ten_Nhom_French;

            set
            {
                ten_Nhom_French = value;
                OnPropertyChanged("Ten_Nhom_French");
            }
        }

        public string Ten_Nhom_Ngan_French
        {
            // The parentheses have no effect; the field is returned as is.
            get => (ten_Nhom_Ngan_French);

            set
            {
                ten_Nhom_Ngan_French = value;
                OnPropertyChanged("Ten_Nhom_Ngan_French");
            }
        }

        public string Ten_Nhom_Thailand
        {
            get => ten_Nhom_Thailand;

            set
            {
                ten_Nhom_Thailand = value;
                OnPropertyChanged("Ten_Nhom_Thailand");
            }
        }

        public string Ten_Nhom_Ngan_Thailand
        {
            get => ten_Nhom_Ngan_Thailand;

            set
            {
                ten_Nhom_Ngan_Thailand = value;
                OnPropertyChanged("Ten_Nhom_Ngan_Thailand");
            }
        }

        public string Ten_Nhom_Chinese
        {
            get => ten_Nhom_Chinese;

            set
            {
                ten_Nhom_Chinese = value;
                OnPropertyChanged("Ten_Nhom_Chinese");
            }
        }

        public string Ten_Nhom_Ngan_Chinese
        {
            get => ten_Nhom_Ngan_Chinese;

            set
            {
                ten_Nhom_Ngan_Chinese = value;
                OnPropertyChanged("Ten_Nhom_Ngan_Chinese");
            }
        }

        /// <summary>
        /// Accepts any int, including zero or negative values. Nothing in this class enforces an
        /// order or uniqueness among groups.
        /// </summary>
        public int Stt_Nhom
        {
            get => stt_Nhom;

            set
            {
                stt_Nhom = value;
                OnPropertyChanged("Stt_Nhom");
            }
        }

        /// <summary>
        /// Returns the short Ten_Nhom_Ngan text, so converting the object to text, as string
        /// concatenation does, shows that value. It is "" when that column was DBNull and null
        /// after the empty constructor.
        /// </summary>
        public override string ToString()
        {
            return Ten_Nhom_Ngan;
        }
    }

    /// <summary>
    /// Holds one DauXe record with both a string Id and an integer IdKey, an IdKey_Company,
    /// Bien_So, Ten_Xe, So_Nghe, Chung_Loai, an Id_Lai_Xe and Ten_Lai_Xe pair, three Id_LoaiN and
    /// Ten_LoaiN pairs, a note, audit keys and an active flag.
    /// </summary>
    public class DauXe : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Text identifier held alongside the integer idKey. The DataRow constructor fills the two
        /// from separate columns, and nothing here keeps them consistent.
        /// </summary>
        private string id;
        private int idKey_Company;
        private int idKey;
        private string bien_So;
        private string ten_Xe;
        /// <summary>
        /// Read with an (int) unboxing cast, so the So_Nghe column must hold a non-null Int32.
        /// </summary>
        private int so_Nghe;
        private string id_Lai_Xe;
        private string ten_Lai_Xe;
        private string chung_Loai;
        private string ten_Loai1;
        private string ten_Loai2;
        private string ten_Loai3;
        /// <summary>
        /// Each Id_LoaiN is stored separately from its Ten_LoaiN. Changing one does not update the
        /// other, and nothing checks that they still match.
        /// </summary>
        private string id_Loai1;
        private string id_Loai2;
        private string id_Loai3;
        private string ghi_Chu;
        private int createdBy;
        private int modifiedBy;
        private bool isActive;

        public DauXe()
        {
        }

        /// <summary>
        /// Parameter order differs from field order: idKey precedes idKey_Company, ghi_Chu sits
        /// between chung_Loai and the id_Loai values, and the ten_Loai values come after the ids.
        /// Most parameters are strings, so arguments given in field order still compile but land in
        /// the wrong properties.
        /// </summary>
        public DauXe(string id, int idKey, int idKey_Company, string bien_So, string ten_Xe, int so_Nghe, string id_Lai_Xe, string ten_Lai_Xe, string chung_Loai, string ghi_Chu, string id_Loai1, string id_Loai2, string id_Loai3, string ten_Loai1, string ten_Loai2, string ten_Loai3, int createdBy, int modifiedBy, bool isActive)
        {
            // Assignment order does not affect the stored values, because each setter writes only
            // its own field and calls OnPropertyChanged once.
            Id = id;
            IdKey_Company = idKey_Company;
            IdKey = idKey;
            Bien_So = bien_So;
            Ten_Xe = ten_Xe;
            So_Nghe = so_Nghe;
            Chung_Loai = chung_Loai;
            Id_Lai_Xe = id_Lai_Xe;
            Ten_Lai_Xe = ten_Lai_Xe;
            Id_Loai1 = id_Loai1;
            Id_Loai2 = id_Loai2;
            Id_Loai3 = id_Loai3;
            Ten_Loai1 = ten_Loai1;
            Ten_Loai2 = ten_Loai2;
            Ten_Loai3 = ten_Loai3;
            Ghi_Chu = ghi_Chu;
            CreatedBy = createdBy;
            ModifiedBy = modifiedBy;
            IsActive = isActive;
        }

        /// <summary>
        /// IdKey_Company, IdKey, So_Nghe and createdBy must be non-null Int32 cells, and isActive a
        /// non-null bool. Every other column becomes text, with DBNull read as "".
        /// </summary>
        public DauXe(DataRow row)
        {
            Id = row["id"].ToString();
            // A value stored as bigint or smallint fails this cast even when the number would fit
            // in an int, because unboxing requires the exact boxed type.
            IdKey_Company = (int)row["idKey_Company"];
            IdKey = (int)row["idKey"];
            Bien_So = (row["Bien_So"]).ToString();
            Ten_Xe = (row["Ten_Xe"]).ToString();
            So_Nghe = (int)row["So_Nghe"];
            Chung_Loai = (row["Chung_Loai"]).ToString();
            // Id_Lai_Xe is kept as text, so a numeric column here becomes its digit string, e.g.
            // 15 becomes "15".
            Id_Lai_Xe = row["Id_Lai_Xe"].ToString();
            Ten_Lai_Xe = row["Ten_Lai_Xe"].ToString();
            Id_Loai1 = row["id_Loai1"].ToString();
            Id_Loai2 = row["id_Loai2"].ToString();
            Id_Loai3 = row["id_Loai3"].ToString();
            Ten_Loai1 = row["Ten_Loai1"].ToString();
            Ten_Loai2 = row["Ten_Loai2"].ToString();
            Ten_Loai3 = row["Ten_Loai3"].ToString();
            Ghi_Chu = row["ghi_Chu"].ToString();
            CreatedBy = (int)row["createdBy"];
            // Same guard as in the other DataRow constructors: a DBNull or empty modifiedBy leaves
            // ModifiedBy at 0.
            if (!string.IsNullOrEmpty(row["modifiedBy"].ToString()))
            {
                ModifiedBy = (int)row["modifiedBy"];
            }
            IsActive = (bool)row["isActive"];
        }

        public string Chung_Loai
        {
            get => chung_Loai;

            set
            {
                chung_Loai = value;
                OnPropertyChanged("Chung_Loai");
            }
        }

        /// <summary>
        /// The three Ten_LoaiN properties raise their own notifications only. Setting one does not
        /// notify its Id_LoaiN partner.
        /// </summary>
        public string Ten_Loai1
        {
            get => ten_Loai1;

            set
            {
                ten_Loai1 = value;
                OnPropertyChanged("Ten_Loai1");
            }
        }

        public string Ten_Loai2
        {
            get => ten_Loai2;

            set
            {
                ten_Loai2 = value;
                OnPropertyChanged("Ten_Loai2");
            }
        }

        public string Ten_Loai3
        {
            get => ten_Loai3;

            set
            {
                ten_Loai3 = value;
                OnPropertyChanged("Ten_Loai3");
            }
        }

        public string Id_Loai3
        {
            get => id_Loai3;

            set
            {
                id_Loai3 = value;
                OnPropertyChanged("Id_Loai3");
            }
        }

        public string Id_Loai2
        {
            get => id_Loai2;

            set
            {
                id_Loai2 = value;
                OnPropertyChanged("Id_Loai2");
            }
        }

        public string Id_Loai1
        {
            get => id_Loai1;

            set
            {
                id_Loai1 = value;
                OnPropertyChanged("Id_Loai1");
            }
        }

        /// <summary>
        /// Any text is accepted, including null; no format or uniqueness rule is applied here.
        /// </summary>
        public string Bien_So
        {
            get => bien_So;

            set
            {
                bien_So = value;
                OnPropertyChanged("Bien_So");
            }
        }

        public string Ten_Xe
        {
            get => ten_Xe;

            set
            {
                ten_Xe = value;
                OnPropertyChanged("Ten_Xe");
            }
        }

        /// <summary>
        /// Accepts any int, including zero or negative; nothing here checks the value.
        /// </summary>
        public int So_Nghe
        {
            get => (so_Nghe);

            set
            {
                so_Nghe = value;
                OnPropertyChanged("So_Nghe");
            }
        }

        public string Id_Lai_Xe
        {
            get => id_Lai_Xe;

            set
            {
                id_Lai_Xe = value;
                OnPropertyChanged("Id_Lai_Xe");
            }
        }

        public string Ten_Lai_Xe
        {
            get => ten_Lai_Xe;

            set
            {
                ten_Lai_Xe = value;
                OnPropertyChanged("Ten_Lai_Xe");
            }
        }

        /// <summary>
        /// Null after the empty constructor; "" when the DataRow column was DBNull.
        /// </summary>
        public string Id
        {
            get => id;

            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        public int IdKey
        {
            get => idKey;

            set
            {
                idKey = value;
                OnPropertyChanged("IdKey");
            }
        }

        /// <summary>
        /// Set from an unboxed Int32 in the DataRow constructor, but TienTe reads its column of the
        /// same name through int.Parse.
        /// </summary>
        public int IdKey_Company
        {
            get => idKey_Company;

            set
            {
                idKey_Company = value;
                OnPropertyChanged("IdKey_Company");
            }
        }

        public string Ghi_Chu
        {
            get => ghi_Chu;

            set
            {
                ghi_Chu = value;
                OnPropertyChanged("Ghi_Chu");
            }
        }

        public int CreatedBy
        {
            get => createdBy;

            set
            {
                createdBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        public int ModifiedBy
        {
            get => modifiedBy;

            set
            {
                modifiedBy = value;
                OnPropertyChanged("ModifiedBy");
            }
        }

        public bool IsActive
        {
            get => isActive;

            set
            {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Returns Ten_Xe as the text form of the record. This is null after the empty constructor
        /// and "" when the Ten_Xe column was DBNull.
        /// </summary>
        public override string ToString()
        {
            return Ten_Xe;
        }
    }

    /// <summary>
    /// Holds one PhanLoai record: a string Id with no integer key, Ten_Loai, a Ma_Nhom_Phan_Loai
    /// text, a note, audit keys and four flags: IsActive, IsTimerOption, IsDetailByHour and
    /// IsUserDeclare.
    /// </summary>
    public class PhanLoai : Bridetra.BaseViewModel.BaseViewModel
    {
        private string id;
        private string ten_Loai;
        private string ma_Nhom_Phan_Loai;
        private string ghi_Chu;
        private int createdBy;
        private int modifiedBy;
        private bool isActive;
        /// <summary>
        /// The option flags are independent bools; nothing in this class makes one depend on
        /// another.
        /// </summary>
        private bool isTimerOption;
        private bool isDetailByHour;
        private bool isUserDeclare;

        public PhanLoai()
        {
        }

        /// <summary>
        /// The last four parameters are all bool, in the order isActive, isTimerOption,
        /// isDetailByHour, isUserDeclare. Swapping two of them compiles and stores the wrong flags.
        /// </summary>
        public PhanLoai(string id, string ten_Loai, string ma_Nhom_Phan_Loai, string ghi_Chu, int createdBy, int modifiedBy, bool isActive, bool isTimerOption, bool isDetailByHour, bool isUserDeclare)
        {
            Id = id;
            Ten_Loai = ten_Loai;
            Ma_Nhom_Phan_Loai = ma_Nhom_Phan_Loai;
            Ghi_Chu = ghi_Chu;
            CreatedBy = createdBy;
            ModifiedBy = modifiedBy;
            IsActive = isActive;
            IsTimerOption = isTimerOption;
            IsDetailByHour = isDetailByHour;
            IsUserDeclare = isUserDeclare;
        }

        /// <summary>
        /// Four bool columns are unboxed here. Each must be a non-null bool cell, or construction
        /// throws InvalidCastException after the earlier setters have already run.
        /// </summary>
        public PhanLoai(DataRow row)
        {
            Id = row["id"].ToString();
            Ten_Loai = row["ten_Loai"].ToString();
            Ma_Nhom_Phan_Loai = row["ma_Nhom_Phan_Loai"].ToString();
            Ghi_Chu = row["ghi_Chu"].ToString();
            CreatedBy = (int)row["createdBy"];
            // A DBNull modifiedBy reads as "", so this check leaves ModifiedBy at 0 instead of
            // reaching the unboxing cast.
            if (!string.IsNullOrEmpty(row["modifiedBy"].ToString()))
            {
                ModifiedBy = (int)row["modifiedBy"];
            }
            IsActive = (bool)row["isActive"];
            IsTimerOption = (bool)row["isTimerOption"];
            IsDetailByHour = (bool)row["isDetailByHour"];
            IsUserDeclare = (bool)row["isUserDeclare"];
        }

        public bool IsUserDeclare
        {
            get => isUserDeclare;

            set
            {
                isUserDeclare = value;
                OnPropertyChanged("IsUserDeclare");
            }
        }

        public bool IsTimerOption
        {
            get => isTimerOption;

            set
            {
                isTimerOption = value;
                OnPropertyChanged("IsTimerOption");
            }
        }

        public string Id
        {
            get => id;

            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Ten_Loai
        {
            get => ten_Loai;

            set
            {
                ten_Loai = value;
                OnPropertyChanged("Ten_Loai");
            }
        }

        /// <summary>
        /// Ma_Nhom_Phan_Loai is stored as text whatever the column type, because the DataRow
        /// constructor reads it through ToString.
        /// </summary>
        public string Ma_Nhom_Phan_Loai
        {
            get => (ma_Nhom_Phan_Loai);

            set
            {
                ma_Nhom_Phan_Loai = value;
                OnPropertyChanged("Ma_Nhom_Phan_Loai");
            }
        }

        public string Ghi_Chu
        {
            get => ghi_Chu;

            set
            {
                ghi_Chu = value;
                OnPropertyChanged("Ghi_Chu");
            }
        }

        public int CreatedBy
        {
            get => createdBy;

            set
            {
                createdBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        public int ModifiedBy
        {
            get => modifiedBy;

            set
            {
                modifiedBy = value;
                OnPropertyChanged("ModifiedBy");
            }
        }

        public bool IsActive
        {
            get => isActive;

            set
            {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public bool IsDetailByHour
        {
            get => isDetailByHour;

            set
            {
                isDetailByHour = value;
                OnPropertyChanged("IsDetailByHour");
            }
        }

        /// <summary>
        /// Returns Ten_Loai as the text form of the record; null after the empty constructor.
        /// </summary>
        public override string ToString()
        {
            return Ten_Loai;
        }
    }

    /// <summary>
    /// Holds one Role record with an integer IdKey and a string Id, Ten_Role, a note, audit keys
    /// and an active flag.
    /// </summary>
    public class Role : Bridetra.BaseViewModel.BaseViewModel
    {
        private string id;
        private string ten_Role;
        private string ghi_Chu;
        private int createdBy;
        private int modifiedBy;
        private bool isActive;
        private int idKey;

        public Role()
        {

        }

        /// <summary>
        /// Here idKey comes before id, the reverse of DauXe and TienTe, so calls copied from those
        /// classes need their first two arguments swapped.
        /// </summary>
        public Role(int idKey, string id, string ten_Role, string ghi_Chu, int createdBy, int modifiedBy, bool isActive)
        {
            IdKey = idKey;
            Id = id;
            Ten_Role = ten_Role;
            Ghi_Chu = ghi_Chu;
            CreatedBy = createdBy;
            ModifiedBy = modifiedBy;
            IsActive = isActive;
        }

        /// <summary>
        /// Numeric columns here are read as text and parsed, not unboxed. This accepts any
        /// integer column type.
        /// </summary>
        public Role(DataRow row)
        {
            // The int key goes through int.Parse, so the column may have any integer type.
            IdKey = int.Parse(row["idKey"].ToString());
            // Id is read as text even when idKey holds the same number; the two columns are not
            // compared.
            Id = row["id"].ToString();
            Ten_Role = row["ten_Role"].ToString();
            Ghi_Chu = row["ghi_Chu"].ToString();
            // int.Parse reads the text form of createdBy. A value beyond int range, e.g.
            // 3000000000 from a bigint column, throws OverflowException.
            CreatedBy = int.Parse(row["createdBy"].ToString());
            // The text is checked first, so a DBNull modifiedBy leaves ModifiedBy at 0 instead of
            // passing "" to int.Parse.
            if (!string.IsNullOrEmpty(row["modifiedBy"].ToString()))
            {
                ModifiedBy = int.Parse(row["modifiedBy"].ToString());
            }
            // Unlike the numeric columns, isActive is still unboxed: it must be a non-null bool
            // cell, and a text cell holding "True" would throw InvalidCastException.
            IsActive = (bool)row["isActive"];
        }

        public int IdKey
        {
            get => idKey;

            set
            {
                idKey = value;
                OnPropertyChanged("IdKey");
            }
        }

        public string Id
        {
            get => id;

            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Ghi_Chu
        {
            get => ghi_Chu;

            set
            {
                ghi_Chu = value;
                OnPropertyChanged("Ghi_Chu");
            }
        }

        public int CreatedBy
        {
            get => createdBy;

            set
            {
                createdBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        public int ModifiedBy
        {
            get => modifiedBy;

            set
            {
                modifiedBy = value;
                OnPropertyChanged("ModifiedBy");
            }
        }

        public bool IsActive
        {
            get => isActive;

            set
            {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Holds any text, including null or "". Nothing here enforces unique role names.
        /// </summary>
        public string Ten_Role
        {
            get => ten_Role;

            set
            {
                ten_Role = value;
                OnPropertyChanged("Ten_Role");
            }
        }

        /// <summary>
        /// Returns Ten_Role as the text form of the record; null after the empty constructor.
        /// </summary>
        public override string ToString()
        {
            return Ten_Role;
        }
    }

    /// <summary>
    /// Holds one TienTe record: a string Id and integer IdKey, IdKey_Company, Ma_Tien_Te and
    /// Ten_Tien_Te texts, a decimal Ty_Gia, three Id_LoaiN texts, a note, audit keys and an active
    /// flag.
    /// </summary>
    public class TienTe : Bridetra.BaseViewModel.BaseViewModel
    {
        private int idKey_Company;
        private string id;
        private int idKey;
        private string ma_Tien_Te;
        private string ten_Tien_Te;
        private string id_Loai1;
        private string id_Loai2;
        private string id_Loai3;
        private string ghi_Chu;
        private int createdBy;
        private int modifiedBy;
        /// <summary>
        /// Stored as decimal, so a value such as 0.1 keeps its exact digits instead of being
        /// rounded as a binary double would be.
        /// </summary>
        private decimal ty_Gia;
        private bool isActive;

        public TienTe()
        {

        }

        /// <summary>
        /// Here id precedes idKey, and ty_Gia sits between ten_Tien_Te and the id_Loai values. The
        /// body then assigns in a different order, which does not change the stored values.
        /// </summary>
        public TienTe(string id, int idKey, int idKey_Company, string ma_Tien_Te, string ten_Tien_Te, decimal ty_Gia, string id_Loai1, string id_Loai2, string id_Loai3, string ghi_Chu, int createdBy, int modifiedBy, bool isActive)
        {
            IdKey = idKey;
            Id = id;
            IdKey_Company = idKey_Company;
            Ma_Tien_Te = ma_Tien_Te;
            Ten_Tien_Te = ten_Tien_Te;
            Ty_Gia = ty_Gia;
            Id_Loai1 = id_Loai1;
            Id_Loai2 = id_Loai2;
            Id_Loai3 = id_Loai3;
            Ghi_Chu = ghi_Chu;
            CreatedBy = createdBy;
            ModifiedBy = modifiedBy;
            IsActive = isActive;
        }

        /// <summary>
        /// Uses three conversions: idKey is unboxed; idKey_Company, createdBy and modifiedBy are
        /// parsed from text; and ty_Gia is converted from text to decimal.
        /// </summary>
        public TienTe(DataRow row)
        {
            Id = row["id"].ToString();
            // Only this key is unboxed, so idKey alone must be a non-null Int32 cell; the other
            // integers accept any integer column whose value fits an int.
            IdKey = (int)row["idKey"];
            // DBNull ("") throws FormatException.
            IdKey_Company = int.Parse(row["idKey_Company"].ToString());
            Ma_Tien_Te = row["ma_Tien_Te"].ToString();
            Ten_Tien_Te = row["ten_Tien_Te"].ToString();
            // Uses the current culture in both directions: a decimal 1234.5 becomes "1234.5" under
            // a culture using a dot, or "1234,5" under one using a comma, and parses back to
            // 1234.5 either way. A DBNull cell gives "", which Convert.ToDecimal rejects with
            // FormatException.
            Ty_Gia = Convert.ToDecimal(row["ty_Gia"].ToString());
            Id_Loai1 = row["id_Loai1"].ToString();
            Id_Loai2 = row["id_Loai2"].ToString();
            Id_Loai3 = row["id_Loai3"].ToString();
            Ghi_Chu = row["ghi_Chu"].ToString();
            CreatedBy = int.Parse(row["createdBy"].ToString());
            // The empty-text check keeps a DBNull modifiedBy at 0 rather than letting int.Parse
            // throw on "".
            if (!string.IsNullOrEmpty(row["modifiedBy"].ToString()))
            {
                ModifiedBy = int.Parse(row["modifiedBy"].ToString());
            }
            IsActive = (bool)row["isActive"];
        }

        public int IdKey
        {
            get => idKey;

            set
            {
                idKey = value;
                OnPropertyChanged("IdKey");
            }
        }

        public string Id_Loai3
        {
            get => id_Loai3;

            set
            {
                id_Loai3 = value;
                OnPropertyChanged("Id_Loai3");
            }
        }

        public string Id_Loai2
        {
            get => id_Loai2;

            set
            {
                id_Loai2 = value;
                OnPropertyChanged("Id_Loai2");
            }
        }

        public string Id_Loai1
        {
            get => id_Loai1;

            set
            {
                id_Loai1 = value;
                OnPropertyChanged("Id_Loai1");
            }
        }

        public string Id
        {
            get => id;

            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Ghi_Chu
        {
            get => ghi_Chu;

            set
            {
                ghi_Chu = value;
                OnPropertyChanged("Ghi_Chu");
            }
        }

        public int CreatedBy
        {
            get => createdBy;

            set
            {
                createdBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        public int ModifiedBy
        {
            get => modifiedBy;

            set
            {
                modifiedBy = value;
                OnPropertyChanged("ModifiedBy");
            }
        }

        public int IdKey_Company
        {
            get => idKey_Company;

            set
            {
                idKey_Company = value;
                OnPropertyChanged("IdKey_Company");
            }
        }

        public string Ma_Tien_Te
        {
            get => ma_Tien_Te;

            set
            {
                ma_Tien_Te = value;
                OnPropertyChanged("Ma_Tien_Te");
            }
        }

        public string Ten_Tien_Te
        {
            get => ten_Tien_Te;

            set
            {
                ten_Tien_Te = value;
                OnPropertyChanged("Ten_Tien_Te");
            }
        }

        /// <summary>
        /// Any decimal is stored as given, including zero or negative. Nothing here checks that it
        /// is positive.
        /// </summary>
        public decimal Ty_Gia
        {
            get => ty_Gia;

            set
            {
                ty_Gia = value;
                OnPropertyChanged("Ty_Gia");
            }
        }

        public bool IsActive
        {
            get => isActive;

            set
            {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Returns the Ma_Tien_Te code, not Ten_Tien_Te, as the text form of the record.
        /// </summary>
        public override string ToString()
        {
            return Ma_Tien_Te;
        }
    }

    /// <summary>
    /// Holds one rights entry linking an Id_Account text to an IdKey_Object, with ObjectType,
    /// RoleAction, ObjectOrder, ObjectName and two flags, IsAccess and IsMyReadOnly. It has no
    /// audit fields and no ToString override, so its text form is the full type name.
    /// </summary>
    public class UserRights : Bridetra.BaseViewModel.BaseViewModel
    {
        private int idKey;
        private string id_Account;
        private int idKey_Object;
        private string objectType;
        private string roleAction;
        private bool isAccess;
        private int objectOrder;
        private string objectName;
        private bool isMyReadOnly;

        public UserRights()
        {

        }

        /// <summary>
        /// All nine values are assigned through the setters, so each one also passes through
        /// OnPropertyChanged.
        /// </summary>
        public UserRights(int idKey, string id_Account, int idKey_Object, string objectType
            , string roleAction, bool isAccess, int objectOrder, string objectName, bool isMyReadOnly)
        {
            IdKey = idKey;
            Id_Account = id_Account;
            IdKey_Object = idKey_Object;
            ObjectType = objectType;
            RoleAction = roleAction;
            IsAccess = isAccess;
            ObjectOrder = objectOrder;
            ObjectName = objectName;
            IsMyReadOnly = isMyReadOnly;
        }

        /// <summary>
        /// Every int and bool column here is unboxed with no null guard: idKey, idKey_Object,
        /// objectOrder, isAccess and isMyReadOnly must each be a non-null cell of exactly Int32 or
        /// bool.
        /// </summary>
        public UserRights(DataRow row)
        {
            IdKey = (int)row["idKey"];
            Id_Account = row["id_Account"].ToString();
            IdKey_Object = (int)row["idKey_Object"];
            ObjectType = row["objectType"].ToString();
            // RoleAction and ObjectType are kept as plain text; nothing here restricts them to a
            // fixed set of values.
            RoleAction = row["roleAction"].ToString();
            IsAccess = (bool)row["isAccess"];
            // Read as is. Nothing in this class sorts entries by this value or rejects duplicates.
            ObjectOrder = (int)row["objectOrder"];
            ObjectName = row["objectName"].ToString();
            IsMyReadOnly = (bool)row["isMyReadOnly"];
        }

        public int IdKey
        {
            get => idKey;

            set
            {
                idKey = value;
                OnPropertyChanged("IdKey");
            }
        }

        public string Id_Account
        {
            get => id_Account;

            set
            {
                id_Account = value;
                OnPropertyChanged("Id_Account");
            }
        }

        public int IdKey_Object
        {
            get => idKey_Object;

            set
            {
                idKey_Object = value;
                OnPropertyChanged("IdKey_Object");
            }
        }

        public string ObjectType
        {
            get => objectType;

            set
            {
                objectType = value;
                OnPropertyChanged("ObjectType");
            }
        }

        public string RoleAction
        {
            get => roleAction;

            set
            {
                roleAction = value;
                OnPropertyChanged("RoleAction");
            }
        }

        public bool IsAccess
        {
            get => isAccess;

            set
            {
                isAccess = value;
                OnPropertyChanged("IsAccess");
            }
        }

        public int ObjectOrder
        {
            get => objectOrder;

            set
            {
                objectOrder = value;
                OnPropertyChanged("ObjectOrder");
            }
        }

        public string ObjectName
        {
            get => objectName;

            set
            {
                objectName = value;
                OnPropertyChanged("ObjectName");
            }
        }

        /// <summary>
        /// Independent of IsAccess; this class never combines the two flags or checks them against
        /// each other.
        /// </summary>
        public bool IsMyReadOnly
        {
            get => isMyReadOnly;

            set
            {
                isMyReadOnly = value;
                OnPropertyChanged("IsMyReadOnly");
            }
        }
    }

    /// <summary>
    /// Holds one VariableList entry: integer IdKey and string Id, Id_Parent and IsParent,
    /// IdKey_Company, Key_Command, ObjValue, Key_Order, Title, Description, PicNormal and
    /// PicActive, ObjFormat, FieldDisplay, TableNameType, ObjType and SelectedName.
    /// </summary>
    public class VariableList : Bridetra.BaseViewModel.BaseViewModel
    {
        private int idKey;

        /// <summary>
        /// Kept as text; nothing in this class checks that it names an existing Id or agrees with
        /// IsParent.
        /// </summary>
        private string id_Parent;

        private string id;

        private int idKey_Company;

        private string key_Command;

        /// <summary>
        /// Always text, whatever the source column's type, because the DataRow constructor stores
        /// it through ToString.
        /// </summary>
        private string objValue;

        private int key_Order;

        private string title;

        private string description;

        private bool isParent;

        private bool isActive;

        private string picNormal;

        private string picActive;

        private string objFormat;

        private string fieldDisplay;

        private string tableNameType;

        private string objType;

        private string selectedName;

        public VariableList()
        {
        }

        /// <summary>
        /// The parameter objTypem supplies ObjType. Thirteen of the eighteen parameters are
        /// strings, so their order must be followed exactly, since a swap still compiles.
        /// </summary>
        public VariableList(int idKey, string id, string id_Parent, int idKey_Company, string key_Command, string objValue, int key_Order, string title, string description, bool isParent, bool isActive, string picNormal, string picActive, string objFormat, string fieldDisplay, string tableNameType, string objTypem, string selectedName)
        {
            IdKey = idKey;
            Id = id;
            Id_Parent = id_Parent;
            IdKey_Company = idKey_Company;
            Key_Command = key_Command;
            ObjValue = objValue;
            Key_Order = key_Order;
            Title = title;
            Description = description;
            IsParent = isParent;
            IsActive = isActive;
            PicNormal = picNormal;
            PicActive = picActive;
            ObjFormat = objFormat;
            FieldDisplay = fieldDisplay;
            TableNameType = tableNameType;
            ObjType = objTypem;
            SelectedName = selectedName;
        }

        /// <summary>
        /// Every column named below must exist in the row, or the indexer throws ArgumentException.
        /// IdKey, IdKey_Company and Key_Order are parsed as int. DBNull (which reads as "") throws.
        /// </summary>
        public VariableList(DataRow row)
        {
            // Parsing text lets a bigint cell within int range still work, e.g. a boxed 42L
            // becomes "42", then 42.
            IdKey = int.Parse(row["idKey"].ToString());
            Id = row["id"].ToString();
            Id_Parent = row["id_Parent"].ToString();
            IdKey_Company = int.Parse(row["idKey_Company"].ToString());
            Key_Command = row["key_Command"].ToString();
            ObjValue = row["objValue"].ToString();
            // int.Parse accepts a leading sign, so text "-1" gives a Key_Order of -1; no range is
            // enforced here.
            Key_Order = int.Parse(row["key_Order"].ToString());
            Title = row["title"].ToString();
            Description = row["description"].ToString();
            // Both flags are unboxed, unlike the numbers above, so each must be a non-null bool
            // cell.
            IsParent = (bool)row["isParent"];
            IsActive = (bool)row["isActive"];
            PicNormal = row["picNormal"].ToString();
            PicActive = row["picActive"].ToString();
            ObjFormat = row["objFormat"].ToString();
            FieldDisplay = row["fieldDisplay"].ToString();
            TableNameType = row["tableNameType"].ToString();
            ObjType = row["objType"].ToString();
            // This is the only column name here beginning with a capital letter;
            // DataColumnCollection lookup falls back to a case-insensitive match, so it still
            // resolves when the table spells it differently in case only.
            SelectedName = row["SelectedName"].ToString();
        }

        public string Id
        {
            get => id;

            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        public int IdKey_Company
        {
            get => idKey_Company;

            set
            {
                idKey_Company = value;
                OnPropertyChanged("IdKey_Company");
            }
        }

        public int IdKey
        {
            get => idKey;

            set
            {
                idKey = value;
                OnPropertyChanged("IdKey");
            }
        }

        public string Id_Parent
        {
            get => id_Parent;

            set
            {
                id_Parent = value;
                OnPropertyChanged("Id_Parent");
            }
        }

        public string Key_Command
        {
            get => key_Command;

            set
            {
                key_Command = value;
                OnPropertyChanged("Key_Command");
            }
        }

        public string ObjValue
        {
            get => objValue;

            set
            {
                objValue = value;
                OnPropertyChanged("ObjValue");
            }
        }

        public int Key_Order
        {
            get => key_Order;

            set
            {
                key_Order = value;
                OnPropertyChanged("Key_Order");
            }
        }

        public string Title
        {
            get => title;

            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Description
        {
            get => description;

            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Set independently of Id_Parent, so a row can mark itself as a parent without any
        /// children existing.
        /// </summary>
        public bool IsParent
        {
            get => isParent;

            set
            {
                isParent = value;
                OnPropertyChanged("IsParent");
            }
        }

        public bool IsActive
        {
            get => isActive;

            set
            {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public string PicNormal
        {
            get => picNormal;

            set
            {
                picNormal = value;
                OnPropertyChanged("PicNormal");
            }
        }

        public string PicActive
        {
            get => picActive;

            set
            {
                picActive = value;
                OnPropertyChanged("PicActive");
            }
        }

        public string ObjFormat
        {
            get => objFormat;

            set
            {
                objFormat = value;
                OnPropertyChanged("ObjFormat");
            }
        }

        public string FieldDisplay
        {
            get => fieldDisplay;

            set
            {
                fieldDisplay = value;
                OnPropertyChanged("FieldDisplay");
            }
        }

        public string TableNameType
        {
            get => tableNameType;

            set
            {
                tableNameType = value;
                OnPropertyChanged("TableNameType");
            }
        }

        public string ObjType
        {
            get => objType;

            set
            {
                objType = value;
                OnPropertyChanged("ObjType");
            }
        }

        /// <summary>
        /// Plain text copied from the SelectedName column. This class does not link it to any other
        /// property.
        /// </summary>
        public string SelectedName
        {
            get => selectedName;

            set
            {
                selectedName = value;
                OnPropertyChanged("SelectedName");
            }
        }
    }
}
