using Bridetra.DrareTia.DTO;
using System;

namespace Bridetra.Resource
{
    /// <summary>
    /// The program-wide state shared by both products: the signed-in account, the current company
    /// and product, the licence level, and the settings read from Ght_VariableList.
    /// The members are static properties. The class is still instantiable and exposes Instance,
    /// because MainCrmViewModel copies each Ght_VariableList row onto the property named by its
    /// Key_Command through reflection (GetProperty + SetValue(Instance, Convert.ChangeType(...))).
    /// A setting must therefore be a public property of a type Convert.ChangeType makes from text.
    /// </summary>
    public class PublicVariable
    {
        private static PublicVariable instance;
        public static PublicVariable Instance
        {
            get { if (instance == null) instance = new PublicVariable(); return PublicVariable.instance; }
            private set { PublicVariable.instance = value; }
        }

        public PublicVariable()
        {
        }

        #region Account, company, product (set by the log-in, product choice and company change)
        public static Account PubAccountCurrent { get; set; }
        /// <summary>Account.IdKey of the signed-in user; written to CreatedBy/ModifiedBy.</summary>
        public static int PubIdUserCurrent { get; set; }
        public static BridetraEnumRole PubUserRoleCurrent { get; set; }
        /// <summary>-1 marks that no company is chosen yet.</summary>
        public static int PubIdCompanyCurrent { get; set; } = -1;
        public static Company PubCompanyCurrent { get; set; }
        public static string PubCompanyNameCur { get; set; } = "";
        public static string PubCompanyAddressCur { get; set; }
        public static string PubDefaultCurrency { get; set; } = "";
        public static string PubEmailRecevedInvoice { get; set; }
        public static SanPham PubSanPhamCurrent { get; set; }
        /// <summary>Connection string of the chosen product's database; empty means DataProvider's own.</summary>
        public static string PubConnectionSTRSql { get; set; }
        #endregion

        #region Licence
        public static BridetraEnumVersion PubVersionCurrent { get; set; }
        public static int PubSoNgayConSuDung { get; set; }
        public static int PubInvoiceNumberFreeVerifiedAccount { get; set; }
        #endregion

        #region Session
        public static int PubSoPhutChayChuongTrinh { get; set; }
        public static DateTime PubNgayGioOnline_KhiChayChuongTrinh { get; set; }
        public static DateTime PubTimerCheckIn { get; set; }
        public static DateTime PubTimerCheckOut { get; set; }
        #endregion

        #region Settings (Ght_VariableList, loaded by reflection)
        public static string PubCultureDefault { get; set; } = "vi-VN";
        public static string PubCultureForLanguageDefault { get; set; }

        /// <summary>
        /// Composite format for dates written to SQL and to the settings file. MainCrmViewModel
        /// reads such a text back with ParseExact("yyyy-MM-dd HH:mm:ss").
        /// </summary>
        public static string PubStrDateTimeFormatToSave { get; set; } = "{0:yyyy-MM-dd HH:mm:ss}";
        /// <summary>Exact format of a stored date-time setting (the text PubStrDateTimeFormatToSave makes).</summary>
        public static string PubStrParseToDateTime { get; set; } = "yyyy-MM-dd HH:mm:ss";

        public static string PubStrFormatAmount { get; set; }
        public static string PubStrFormatCurrency { get; set; }
        public static string PubStrFormatForeignCurrency { get; set; }
        public static string PubStrFormatExchangeRate { get; set; }
        public static string PubStrNumberFormat { get; set; }
        public static string PubStrNumberFormatVnd { get; set; }
        public static string PubStrNumberFormatOther { get; set; }
        public static decimal PubLamTronTienNguyenTe { get; set; }
        public static decimal PubLamTronTienNguyenTeVnd { get; set; }
        public static decimal PubLamTronTienNguyenTeOther { get; set; }

        public static DateTime PubTimerCheckIn_UserDeclare { get; set; }
        public static DateTime PubTimerCheckOut_UserDeclare { get; set; }

        public static string PubDomainEmailReceivedEmail { get; set; }
        /// <summary>Title_Short / Str_Key of the rows that stand for a separator in menus and report lists.</summary>
        public static string PubSeparatorReportName { get; set; } = "Separator";

        public static string PubColorGridSelectedRow { get; set; }
        public static string PubColorPanelGroupEnable { get; set; }
        public static string PubColorPanelItemEnable { get; set; }
        public static string PubColorPanelDisable { get; set; }
        public static string PubBackColorEmailValid { get; set; }
        public static string PubForeColorEmailValid { get; set; }
        public static string PubBackColorNotXmlFile { get; set; }
        public static string PubForeColorNotXmlFile { get; set; }
        public static string PubBackColorEmailNotIdentity { get; set; }
        public static string PubForeColorEmailNotIdentity { get; set; }
        public static string PubBackColorInvoiceNotValid { get; set; }
        public static string PubForeColorInvoiceNotValid { get; set; }
        public static string PubBackColorEmailNotSearch { get; set; }
        public static string PubForeColorEmailNotSearch { get; set; }

        // The addresses are set from Ght_VariableList; until then they point at this machine, so
        // the notices that build a Uri from them still open.
        public static string PubConstLinkUpgrade { get; set; } = "http://localhost/";
        public static string PubConstLinkSupport { get; set; } = "http://localhost/";
        public static string PubConstLinkZalo { get; set; } = "http://localhost/";
        public static string PubConstDataPolicy { get; set; } = "http://localhost/";
        public static string PubConstLinkTermsPartner { get; set; } = "http://localhost/";
        /// <summary>Base address of the server API that keeps the invoices' accept flags (InvoiceServerModel).</summary>
        public static string PubConstLinkServer { get; set; } = "http://localhost/";
        #endregion

        #region Enums
        // Several callers spell one value differently from the code that tests it (a list opened
        // as "nguonKhach" is tested as "NguonKhach"); such spellings are aliases of equal value.

        /// <summary>Names of the lists (tables) that windows, combo boxes and merges work on.</summary>
        public enum BridetraEnumListName
        {
            None = 0,
            EMPTY = None,

            TienTe = 1,
            bienDong = TienTe,
            TIEN_TE = TienTe,
            BridetraTienTe = TienTe,
            BridetraTienTeList = TienTe,
            CompaTienTe = TienTe,
            CurrencyListName = TienTe,

            DoiTuong = 2,
            doiTuong = DoiTuong,
            DOI_TUONG = DoiTuong,
            DOITUONG = DoiTuong,
            Gdm_Doi_Tuong = DoiTuong,
            BridetraDoiTuong = DoiTuong,
            Khach_Sent = DoiTuong,
            CustomerList = DoiTuong,

            DoiTac = 3,
            khachHang = DoiTac,
            Gdm_Doi_Tac = DoiTac,

            ChucVu = 4,
            chucVu = ChucVu,
            Chuc_Vu = ChucVu,
            Gdm_Chuc_Vu = ChucVu,

            BoPhan = 5,
            boPhan = BoPhan,
            Bo_Phan = BoPhan,
            Gdm_Bo_Phan = BoPhan,

            NguonKhach = 6,
            nguonKhach = NguonKhach,
            StaffList = NguonKhach,

            TuyenDuong = 7,
            tuyenDuong = TuyenDuong,
            Gams_Ctuyen = TuyenDuong,

            DauXe = 8,
            dauXe = DauXe,
            DAU_XE = DauXe,
            XeGiaoHang = DauXe,

            NhanVien = 9,
            nhanVien = NhanVien,
            Nhan_Vien = NhanVien,
            NHAN_VIEN = NhanVien,
            TAPHOA_NHANVIEN = NhanVien,
            Gams_Staff_DH = NhanVien,

            DauViec = 10,
            dauViec = DauViec,
            DAU_VIEC = DauViec,
            CongViec = DauViec,

            QuanLyNguoiDung = 11,
            quanLyNguoiDung = QuanLyNguoiDung,
            AccountList = QuanLyNguoiDung,
            UserList = QuanLyNguoiDung,

            QuanLyCongTy = 12,
            danhSachCongTy = QuanLyCongTy,
            CompanyList = QuanLyCongTy,

            Role = 13,
            ROLE = Role,
            RoleList = Role,
            BridetraRole = Role,

            Language = 14,
            language = Language,
            HeThongNgoaiNgu = Language,
            BridetraLanguage = Language,

            PhanLoai = 15,
            PHAN_LOAI = PhanLoai,
            BridetraPhanLoai = PhanLoai,
            DoiTuong_Loai = PhanLoai,
            DauXe_Loai = PhanLoai,
            DauViec_Loai = PhanLoai,
            LOAI_DVIEC = PhanLoai,

            PHANLOAI_FORMATNUMBER,
            LOAI_THOIGIAN_LOC,
            Loai_Xe,

            // Merge dialogs (new-code combo box)
            MergerList,
            MergerListNew,
            GOP_MA,
            BridetraGopMaList,
            Common_Merger_NewList,
            Static_MergerList,
            Gdm_Bo_Phan_GopMa_New,
            Gdm_Nguon_Khach,
            DAU_XE_GOP,
            MERGER_DAU_VIEC,

            // Filter dialogs (field combo box)
            FieldFilter,
            FiledList,
            LocField,
            TRUONG_LOC,
            Common_ClauseFilter,
            LIST_FIELD_DAU_VIEC,
            DAU_XE_LOC,
            Gdm_LocDuLieu,
            Static_Chuc_Vu,
            Bridetra_Cau_Lenh_Tim_Kiem,
            BridetraLocList,
            ACCOUNT,

            // Lists that show the account part
            Account,
            Bridetra_Account,
            Gdm_Account,
            KHACH_HANG,
            TAIKHOAN,
            Nhan_Vien_Account,
            HeThongCongTy,
            BridetraUserList,
            Tk_QuanLy_NhaNghi,
            Static_NhomUserGroup,
            USERS
        }

        /// <summary>
        /// Control kinds. The system-settings screens compare ToString() with Ght_VariableList.ObjType,
        /// so every name here has its own value.
        /// </summary>
        public enum BridetraEnumControlType
        {
            TextBox,
            TextBoxArea,
            TextBoxCode,
            TextBoxNumber,
            TextBoxDateTime,
            TextBoxTime,
            ComboBoxSearch,
            CheckBox,
            PasswordBox,
            ComboBox,
            Combobox,
            DateTimePicker,
            TimePicker,
            NumericTextBox,
            NumricTextBox,
            NumberTextBox,
            CodeTextBox,
            ButtonColor,
            ColorPicker,
            Multiline,
            Date,
            Time
        }

        /// <summary>Whether an editor adds a new row or edits the selected one.</summary>
        public enum BridetraEnumDataAction
        {
            Add = 1,
            ADD = Add,
            AddNew = Add,
            New = Add,
            NEW = Add,
            newMode = Add,
            Insert = Add,
            INSERT = Add,
            InsertData = Add,
            DataAddNew = Add,
            CREATED_DATA = Add,
            Thêm = Add,

            Edit = 2,
            EDIT = Edit,
            editMode = Edit,
            Update = Edit,
            UPDATE = Edit,
            UpdateData = Edit,
            DataUpdate = Edit,
            MODIFIED_DATA = Edit,
            Sửa = Edit
        }

        /// <summary>How a list window is opened: to manage the list, to pick a row for a lookup, or to pick the company.</summary>
        public enum BridetraEnumBrowserListType
        {
            General = 0,
            Normal = General,
            Browser = General,
            ManagementList = General,
            DataApp = General,
            DataBrowserList = General,
            OnUserWindow = General,

            Lookup = 1,
            LookUp = Lookup,
            LOOKUP = Lookup,
            LOOKUP_EDIT = Lookup,
            LookupData = Lookup,
            LookUpList = Lookup,
            OnLookUp = Lookup,
            CallFromView = Lookup,
            SelectValueBrowserList = Lookup,
            BrowserDialog = Lookup,
            window = Lookup,

            SelectItem = 2,
            ChangeCompany = SelectItem
        }

        public enum BridetraEnumStatusEmail
        {
            Process,
            Valid,
            NotXmlFile,
            EmailNotIdentity,
            InvoiceNotValid,
            EmailNotSearch,
            InvoiceDuplicate
        }

        /// <summary>
        /// Licence level. ZalneVia spells the tiers Starter..Advance, DrareTia BridetraStarter..
        /// BridetraAdvance; Free is the tier for which DrareTia shows the Starter notice. Starter
        /// and Standar are shown with ToString(), so each is declared before its aliases.
        /// </summary>
        public enum BridetraEnumVersion
        {
            Starter = 0,
            BridetraStarter = Starter,
            Free = Starter,

            Basic = 1,
            BridetraBasic = Basic,

            Professional = 2,
            BridetraProfessional = Professional,

            Advance = 3,
            BridetraAdvance = Advance,

            Standar = 4,
            Diamond = 5
        }

        /// <summary>
        /// Role ids (Ght_Role.Id, Account.Id_Role). Id 1 is the administrator, the owner of the
        /// account's companies (AccountCompany role 1).
        /// </summary>
        public enum BridetraEnumRole
        {
            Administrator = 1,
            AdminRole = Administrator,
            AMIN_NETWORK = Administrator,
            BridetraAdmin = Administrator,
            UserAdministrator = Administrator,
            MeterRole = Administrator
        }

        public enum BridetraEnumTypeNumberConvert
        {
            Int,
            Money,
            Foregin
        }

        public enum BridetraEnumAccountType
        {
            BusinessAccount = 1
        }

        /// <summary>The values are the LOAI_THUE_NHA_THAU ids stored in Nick.Type_Nick.</summary>
        public enum BridetraEnumNickType
        {
            FaceBook = 1,
            TikTok = 2
        }
        #endregion
    }
}
