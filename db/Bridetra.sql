/*
    Bridetra Solution - database script (SQL Server, T-SQL)

    Creates, in the one database that both products name (ZalneVia, the catalogue of the built-in
    connection string in Bridetra.ZalneVia.Model/DataProvider.cs), every table, view and stored
    procedure the code calls, and the seed rows the code depends on.

    Run it once, on an instance whose ZalneVia database (if any) holds none of these objects, and
    whose collation is case-insensitive (the code passes @code_Doan and @Code_Doan alike):
        sqlcmd -S "(local)\BRIDETRA" -E -i db/Bridetra.sql
    Then create the SQL login and user the connection string names (user id=zalnevia) with
    DEFAULT_LANGUAGE = us_english: the code writes dates as 'yyyy-MM-dd HH:mm:ss' literals into
    datetime columns, which a dmy language (Vietnamese, French, British) reads day and month swapped.

    Conventions the code imposes:
      * Id = GUID text written by the program; IdKey = int identity read by the DTO readers.
      * Every company-scoped row carries IdKey_Company; updates filter on Id only.
      * Timestamp rowversion columns serve DataProvider.GetTimestamp (optimistic concurrency).
      * A "no date" is written as '' and stored by datetime as 1900-01-01.
      * Licence data (So_Hoa_Don, EndDate, IsProMax) is seeded for no account: an account gets it
        only through the program's own flows.
*/

IF DB_ID(N'ZalneVia') IS NULL
    CREATE DATABASE ZalneVia;
GO
USE ZalneVia;
GO

/* ============================================================================================
   1. System tables: languages, menus, roles, rights, settings, event log, categories
   ============================================================================================ */

CREATE TABLE dbo.Ght_Language (
    IdKey        int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Culture      nvarchar(20)  NOT NULL UNIQUE,
    DisplayName  nvarchar(100) NOT NULL,
    IsActive     bit NOT NULL DEFAULT 1
);
GO

-- Panel and context-menu definitions of the main window. IdKey is fixed (the menu group with
-- IdKey 7 receives the language and exit items) and is the object key of Ght_UserRights.
CREATE TABLE dbo.Ght_Menu (
    IdKey            int NOT NULL PRIMARY KEY,
    Id               nvarchar(50)  NOT NULL UNIQUE,
    Id_Parent_Menu   nvarchar(50)  NOT NULL DEFAULT N'',
    Id_Parent_Panel  nvarchar(50)  NOT NULL DEFAULT N'',
    Key_Command      nvarchar(100) NOT NULL DEFAULT N'',
    Title_Short      nvarchar(255) NOT NULL,
    IsMenu           bit NOT NULL DEFAULT 0,
    IsPanel          bit NOT NULL DEFAULT 0,
    IsParent         bit NOT NULL DEFAULT 0,
    IsOpen           bit NOT NULL DEFAULT 0,
    IsItem           bit NOT NULL DEFAULT 0,
    IsItemReport     bit NOT NULL DEFAULT 0,
    IsStarter        bit NOT NULL DEFAULT 0,
    IsBasic          bit NOT NULL DEFAULT 0,
    IsProfessional   bit NOT NULL DEFAULT 0,
    IsAdvance        bit NOT NULL DEFAULT 0,
    IsDisabled       bit NOT NULL DEFAULT 0,
    Stt_Sap_Xep      int NOT NULL DEFAULT 0,
    Stt_Sap_Xep_Menu int NOT NULL DEFAULT 0
);
GO

-- Id is the numeric text compared with (int)BridetraEnumRole (1 = administrator).
CREATE TABLE dbo.Ght_Role (
    IdKey       int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id          nvarchar(10)  NOT NULL UNIQUE,
    Ten_Role    nvarchar(100) NOT NULL,
    Ghi_Chu     nvarchar(max) NULL,
    CreatedBy   int NOT NULL DEFAULT -1,
    ModifiedBy  int NULL,
    IsActive    bit NOT NULL DEFAULT 1
);
GO

-- MENU rights are stored as deny rows only (granting deletes the row).
CREATE TABLE dbo.Ght_UserRights (
    IdKey         int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id_Account    nvarchar(50)  NOT NULL,
    IdKey_Object  int NOT NULL,
    ObjectType    nvarchar(20)  NOT NULL,
    IsAccess      bit NOT NULL DEFAULT 0,
    RoleAction    nvarchar(50)  NULL DEFAULT N'',
    ObjectOrder   int NOT NULL DEFAULT 0,
    ObjectName    nvarchar(255) NULL DEFAULT N'',
    IsMyReadOnly  bit NOT NULL DEFAULT 0
);
GO

-- Settings of one company. Key_Command is the name of a PublicVariable property, applied by
-- reflection; ObjValue is its value as text.
CREATE TABLE dbo.Ght_VariableList (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdKey_Company  int NOT NULL,
    Id             nvarchar(10)  NOT NULL,
    Id_Parent      nvarchar(10)  NOT NULL,
    Key_Command    nvarchar(100) NOT NULL DEFAULT N'',
    ObjValue       nvarchar(max) NULL,
    Key_Order      int NOT NULL DEFAULT 0,
    Title          nvarchar(255) NULL,
    Description    nvarchar(max) NULL,
    IsParent       bit NOT NULL DEFAULT 0,
    IsActive       bit NOT NULL DEFAULT 1,
    PicNormal      nvarchar(255) NULL,
    PicActive      nvarchar(255) NULL,
    ObjFormat      nvarchar(100) NULL,
    FieldDisplay   nvarchar(100) NULL,
    TableNameType  nvarchar(100) NULL,
    ObjType        nvarchar(50)  NULL,
    SelectedName   nvarchar(100) NULL,
    UNIQUE (IdKey_Company, Id)
);
GO

-- Program-wide settings (IsSystem = 1) and the template copied to each new company
-- (IsSystem = 0). No IdKey_Company column: the reset query's "IdKey_Company = n" binds to the
-- outer Ght_VariableList row.
CREATE TABLE dbo.Gtm_VariableList (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id             nvarchar(10)  NOT NULL UNIQUE,
    Id_Parent      nvarchar(10)  NOT NULL,
    Key_Command    nvarchar(100) NOT NULL DEFAULT N'',
    ObjValue       nvarchar(max) NULL,
    Key_Order      int NOT NULL DEFAULT 0,
    Title          nvarchar(255) NULL,
    Description    nvarchar(max) NULL,
    IsParent       bit NOT NULL DEFAULT 0,
    IsActive       bit NOT NULL DEFAULT 1,
    IsSystem       bit NOT NULL DEFAULT 0,
    PicNormal      nvarchar(255) NULL,
    PicActive      nvarchar(255) NULL,
    ObjFormat      nvarchar(100) NULL,
    FieldDisplay   nvarchar(100) NULL,
    TableNameType  nvarchar(100) NULL,
    ObjType        nvarchar(50)  NULL,
    SelectedName   nvarchar(100) NULL
);
GO

CREATE TABLE dbo.Ght_EventLog (
    IdKey            int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdKey_Company    int NOT NULL,
    TableName        nvarchar(255) NULL,
    ColumnName       nvarchar(255) NULL,
    RowId            int NOT NULL DEFAULT -1,
    Command          nvarchar(50)  NOT NULL,
    LastValue        nvarchar(max) NULL,
    LastWriteBy      int NOT NULL DEFAULT -1,
    LastWriteAt      datetime NOT NULL DEFAULT GETDATE(),
    WorkstationName  nvarchar(255) NULL,
    WorkstationUser  nvarchar(255) NULL,
    ApplicationName  nvarchar(255) NULL
);
GO

-- Categories, global (no company), grouped by Ma_Nhom_Phan_Loai. Ids repeat across groups.
CREATE TABLE dbo.Gdm_Phan_Loai (
    IdKey              int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id                 nvarchar(50)  NOT NULL,
    Ma_Nhom_Phan_Loai  nvarchar(50)  NOT NULL,
    Ten_Loai           nvarchar(255) NOT NULL,
    Stt_Sap_Xep        int NOT NULL DEFAULT 0,
    Ghi_Chu            nvarchar(max) NULL,
    IsTimerOption      bit NOT NULL DEFAULT 0,
    IsDetailByHour     bit NOT NULL DEFAULT 0,
    IsUserDeclare      bit NOT NULL DEFAULT 0,
    CreatedBy          int NOT NULL DEFAULT -1,
    ModifiedBy         int NULL,
    IsActive           bit NOT NULL DEFAULT 1,
    UNIQUE (Ma_Nhom_Phan_Loai, Id)
);
GO

/* ============================================================================================
   2. Master lists of a company (ZalneVia)
   ============================================================================================ */

CREATE TABLE dbo.Gdm_Bo_Phan (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id             nvarchar(50)  NOT NULL UNIQUE,
    IdKey_Company  int NOT NULL,
    Ten_Bo_Phan    nvarchar(255) NOT NULL DEFAULT N'',
    Id_Loai1       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai2       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai3       nvarchar(50)  NULL DEFAULT N'',
    Ghi_Chu        nvarchar(max) NULL,
    CreatedBy      int NOT NULL,
    ModifiedBy     int NULL,
    IsActive       bit NOT NULL DEFAULT 1,
    [Timestamp]    rowversion
);
GO

CREATE TABLE dbo.Gdm_Chuc_Vu (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id             nvarchar(50)  NOT NULL UNIQUE,
    IdKey_Company  int NOT NULL,
    Ten_Chuc_Vu    nvarchar(255) NOT NULL DEFAULT N'',
    Id_Loai1       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai2       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai3       nvarchar(50)  NULL DEFAULT N'',
    Ghi_Chu        nvarchar(max) NULL,
    CreatedBy      int NOT NULL,
    ModifiedBy     int NULL,
    IsActive       bit NOT NULL DEFAULT 1,
    [Timestamp]    rowversion
);
GO

CREATE TABLE dbo.Gdm_Dau_Viec (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id             nvarchar(50)  NOT NULL UNIQUE,
    IdKey_Company  int NOT NULL,
    Ten_Dau_Viec   nvarchar(255) NOT NULL DEFAULT N'',
    Id_Loai_Dviec  nvarchar(50)  NULL DEFAULT N'',   -- category of group LOAI_DAU_VIEC
    Id_Loai1       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai2       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai3       nvarchar(50)  NULL DEFAULT N'',
    Ghi_Chu        nvarchar(max) NULL,
    CreatedBy      int NOT NULL,
    ModifiedBy     int NULL,
    IsActive       bit NOT NULL DEFAULT 1,
    [Timestamp]    rowversion
);
GO

CREATE TABLE dbo.Gdm_Dau_Xe (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id             nvarchar(50)  NOT NULL UNIQUE,
    IdKey_Company  int NOT NULL,
    Bien_So        nvarchar(20)  NOT NULL,
    Ten_Xe         nvarchar(255) NOT NULL,
    So_Nghe        int NOT NULL DEFAULT 0,
    Chung_Loai     nvarchar(100) NULL DEFAULT N'',
    Id_Lai_Xe      nvarchar(50)  NULL DEFAULT N'',   -- driver: Gdm_Nhan_Vien.Id
    Id_Loai1       nvarchar(50)  NULL DEFAULT N'',   -- category of group LOAI_XENHA_CTV
    Id_Loai2       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai3       nvarchar(50)  NULL DEFAULT N'',
    Ghi_Chu        nvarchar(max) NULL,
    CreatedBy      int NOT NULL,
    ModifiedBy     int NULL,
    IsActive       bit NOT NULL DEFAULT 1,
    [Timestamp]    rowversion
);
GO

CREATE TABLE dbo.Gdm_Doi_Tac (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id             nvarchar(50)  NOT NULL UNIQUE,
    IdKey_Company  int NOT NULL,
    Ho_Ten         nvarchar(255) NOT NULL DEFAULT N'',
    Dia_Chi        nvarchar(500) NULL,
    Dia_Chi1       nvarchar(500) NULL,
    Link_Face      nvarchar(500) NULL,
    Zalo           nvarchar(100) NULL,
    Tel            nvarchar(50)  NULL,
    Email          nvarchar(255) NULL,
    Id_Cvu         nvarchar(50)  NULL DEFAULT N'',   -- Gdm_Chuc_Vu.Id
    Id_Dtuong      nvarchar(50)  NULL DEFAULT N'',   -- Gdm_Doi_Tuong.Id
    Id_Loai1       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai2       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai3       nvarchar(50)  NULL DEFAULT N'',
    Ghi_Chu        nvarchar(max) NULL,
    CreatedBy      int NOT NULL,
    ModifiedBy     int NULL,
    IsActive       bit NOT NULL DEFAULT 1,
    [Timestamp]    rowversion
);
GO

CREATE TABLE dbo.Gdm_Doi_Tuong (
    IdKey            int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id               nvarchar(50)  NOT NULL UNIQUE,
    IdKey_Company    int NOT NULL,
    Ma_Doi_Tuong     nvarchar(50)  NOT NULL DEFAULT N'',
    Ten_Doi_Tuong    nvarchar(255) NOT NULL DEFAULT N'',
    Ten_Doi_Tuong1   nvarchar(255) NULL,
    Dia_Chi          nvarchar(500) NULL,
    Ma_So_Thue       nvarchar(20)  NULL,
    Email            nvarchar(255) NULL,
    Website          nvarchar(255) NULL,
    Zalo             nvarchar(255) NULL,
    Tel              nvarchar(255) NULL,
    Link_Zalo        nvarchar(255) NULL,
    Tk_Ngan_Hang     nvarchar(255) NULL,
    Ngay_Bdau_Qhe    datetime NULL,
    Id_Loai1         nvarchar(50)  NULL DEFAULT N'',   -- category of group LOAI_KHACHHANG
    Id_Loai2         nvarchar(50)  NULL DEFAULT N'',
    Id_Loai3         nvarchar(50)  NULL DEFAULT N'',
    Id_Nvien_Kdoanh  nvarchar(50)  NULL DEFAULT N'',   -- Gdm_Nhan_Vien.Id
    Ghi_Chu          nvarchar(max) NULL,
    CreatedBy        int NOT NULL,
    ModifiedBy       int NULL,
    IsActive         bit NOT NULL DEFAULT 1,
    [Timestamp]      rowversion
);
GO

CREATE TABLE dbo.Gdm_Nguon_Khach (
    IdKey            int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id               nvarchar(50)  NOT NULL UNIQUE,
    IdKey_Company    int NOT NULL,
    Ten_Nguon_Khach  nvarchar(255) NOT NULL DEFAULT N'',
    Id_Loai1         nvarchar(50)  NULL DEFAULT N'',
    Id_Loai2         nvarchar(50)  NULL DEFAULT N'',
    Id_Loai3         nvarchar(50)  NULL DEFAULT N'',
    Ghi_Chu          nvarchar(max) NULL,
    CreatedBy        int NOT NULL,
    ModifiedBy       int NULL,
    IsActive         bit NOT NULL DEFAULT 1,
    [Timestamp]      rowversion
);
GO

CREATE TABLE dbo.Gdm_Nhan_Vien (
    IdKey           int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id              nvarchar(50)  NOT NULL UNIQUE,
    IdKey_Company   int NOT NULL,
    Ma_Nhan_Vien    nvarchar(50)  NOT NULL DEFAULT N'',
    Ten_Nhan_Vien   nvarchar(255) NOT NULL DEFAULT N'',
    Ten_Nhan_Vien1  nvarchar(255) NULL,
    Nghe_Nghiep     nvarchar(255) NULL,
    Id_Cvu          nvarchar(50)  NULL DEFAULT N'',   -- Gdm_Chuc_Vu.Id
    Id_Bphan        nvarchar(50)  NULL DEFAULT N'',   -- Gdm_Bo_Phan.Id
    Gioi_Tinh       nvarchar(20)  NULL,
    Ngay_Sinh       datetime NULL,
    Noi_Sinh        nvarchar(500) NULL,
    Dia_Chi         nvarchar(500) NULL,
    Dia_Chi1        nvarchar(500) NULL,
    Tel             nvarchar(255) NULL,
    Zalo            nvarchar(255) NULL,
    Email           nvarchar(255) NULL,
    So_Cccd         nvarchar(255) NULL,
    Ngay_Cap_Cccd   datetime NULL,
    Noi_Cap_Cccd    nvarchar(500) NULL,
    So_Tk_Nh        nvarchar(255) NULL,
    Ngay_Vao_Cty    datetime NULL,
    Ngay_Ra_Cty     datetime NULL,
    Ngay_Ky_Hdld    datetime NULL,
    Ma_So_Thue      nvarchar(255) NULL,
    Pic_Nv          varbinary(max) NULL,
    Id_Loai1        nvarchar(50)  NULL DEFAULT N'',
    Id_Loai2        nvarchar(50)  NULL DEFAULT N'',
    Id_Loai3        nvarchar(50)  NULL DEFAULT N'',
    Ghi_Chu         nvarchar(max) NULL,
    CreatedBy       int NOT NULL,
    ModifiedBy      int NULL,
    IsActive        bit NOT NULL DEFAULT 1,
    [Timestamp]     rowversion
);
GO

-- Currencies of a company; rows with IdKey_Company = 0 are the template offered to a new company.
CREATE TABLE dbo.Gdm_Tien_Te (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id             nvarchar(50)  NOT NULL UNIQUE,
    IdKey_Company  int NOT NULL,
    Ma_Tien_Te     nvarchar(10)  NOT NULL,
    Ten_Tien_Te    nvarchar(100) NOT NULL DEFAULT N'',
    Ty_Gia         decimal(18,4) NOT NULL DEFAULT 1,
    Id_Loai1       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai2       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai3       nvarchar(50)  NULL DEFAULT N'',
    Ghi_Chu        nvarchar(max) NULL,
    CreatedBy      int NOT NULL,
    ModifiedBy     int NULL,
    IsActive       bit NOT NULL DEFAULT 1,
    [Timestamp]    rowversion
);
GO

CREATE TABLE dbo.Gdm_Tuyen_Duong (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id             nvarchar(50)  NOT NULL UNIQUE,
    IdKey_Company  int NOT NULL,
    Ma_Tuyen       nvarchar(50)  NOT NULL DEFAULT N'',   -- stored in Gps_Tour.Ma_Tuyen
    Ten_Tuyen      nvarchar(255) NOT NULL DEFAULT N'',
    Id_Loai1       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai2       nvarchar(50)  NULL DEFAULT N'',
    Id_Loai3       nvarchar(50)  NULL DEFAULT N'',
    Ghi_Chu        nvarchar(max) NULL,
    CreatedBy      int NOT NULL,
    ModifiedBy     int NULL,
    IsActive       bit NOT NULL DEFAULT 1,
    [Timestamp]    rowversion
);
GO

-- One row per tour line; the header fields (Code_Doan .. Dat_Coc) repeat on every line.
CREATE TABLE dbo.Gps_Tour (
    IdKey           int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id              nvarchar(50)  NOT NULL UNIQUE,
    IdKey_Company   int NOT NULL,
    Code_Doan       nvarchar(50)  NOT NULL,
    Ten_Code        nvarchar(255) NULL,
    Ong_Ba          nvarchar(255) NULL,
    Dia_Chi         nvarchar(500) NULL,
    Tel             nvarchar(50)  NULL,
    Id_Nvien_Dhanh  nvarchar(50)  NULL DEFAULT N'',   -- Gdm_Nhan_Vien.Id
    Id_Dtuong       nvarchar(50)  NULL DEFAULT N'',   -- Gdm_Doi_Tuong.Id
    Ngay_Out        datetime NOT NULL,
    Dat_Coc         decimal(18,2) NOT NULL DEFAULT 0,
    Ma_Tuyen        nvarchar(50)  NULL DEFAULT N'',   -- Gdm_Tuyen_Duong.Ma_Tuyen
    Ten_Tuyen       nvarchar(255) NULL,
    Chot_Tour       bit NOT NULL DEFAULT 0,
    Huy_Tour        bit NOT NULL DEFAULT 0,
    Tra_Bill        bit NOT NULL DEFAULT 0,
    Lxe_Thu         decimal(18,2) NOT NULL DEFAULT 0,
    Sluong_Xe       int NOT NULL DEFAULT 0,
    Luu_Dem         decimal(18,2) NOT NULL DEFAULT 0,
    Tang_Giam       decimal(18,2) NOT NULL DEFAULT 0,
    Tien_Vat        decimal(18,2) NOT NULL DEFAULT 0,
    So_Km           decimal(18,2) NOT NULL DEFAULT 0,
    Don_Gia         decimal(18,2) NOT NULL DEFAULT 0,
    Thanh_Tien      decimal(18,2) NOT NULL DEFAULT 0,
    Sluong_Knuoc    int NOT NULL DEFAULT 0,
    Tien_Knuoc      decimal(18,2) NOT NULL DEFAULT 0,
    IsVat           bit NOT NULL DEFAULT 0,
    Pax             int NOT NULL DEFAULT 0,
    Id_Loai_Xe      nvarchar(50)  NULL DEFAULT N'',   -- category of group LOAI_XE
    Ngay_Thien      datetime NOT NULL,
    Ngay_In         datetime NOT NULL,
    Ghi_Chu         nvarchar(max) NULL,
    Id_Loai1        nvarchar(50)  NULL DEFAULT N'',
    Id_Loai2        nvarchar(50)  NULL DEFAULT N'',
    Id_Loai3        nvarchar(50)  NULL DEFAULT N'',
    -- Total of a line: the amount plus its extras.
    Tong_Tien       AS (Thanh_Tien + Luu_Dem + Tang_Giam + Tien_Vat + Tien_Knuoc) PERSISTED,
    CreatedBy       int NULL,
    ModifiedBy      int NULL,
    IsActive        bit NOT NULL DEFAULT 1,
    [Timestamp]     rowversion
);
GO

-- One row per tour (company, Code_Doan), for the tour-code uniqueness check.
CREATE VIEW dbo.View_Tour
AS
SELECT IdKey_Company, Code_Doan, MAX(Id) AS Id, CAST(MAX(CAST(IsActive AS int)) AS bit) AS IsActive
FROM dbo.Gps_Tour
GROUP BY IdKey_Company, Code_Doan;
GO

/* ============================================================================================
   3. Catalogues printed by the list reports (Bridetra.Report Rep_BaoCaoDanhMuc_Vm)
   ============================================================================================ */

CREATE TABLE dbo.Gdm_Khu_Vuc (
    IdKey int IDENTITY(1,1) NOT NULL PRIMARY KEY, IdKey_Company int NOT NULL,
    Ma_Khu_Vuc nvarchar(50) NOT NULL, Ten_Khu_Vuc nvarchar(255) NULL, Ghi_Chu nvarchar(max) NULL,
    IsActive bit NOT NULL DEFAULT 1
);
CREATE TABLE dbo.Gdm_Loai_Phong (
    IdKey int IDENTITY(1,1) NOT NULL PRIMARY KEY, IdKey_Company int NOT NULL,
    Ma_Loai_Phong nvarchar(50) NOT NULL, Ten_Loai_Phong nvarchar(255) NULL, Ghi_Chu nvarchar(max) NULL,
    IsActive bit NOT NULL DEFAULT 1
);
CREATE TABLE dbo.Gdm_Phong (
    IdKey int IDENTITY(1,1) NOT NULL PRIMARY KEY, IdKey_Company int NOT NULL,
    Ma_Phong nvarchar(50) NOT NULL, Ten_Phong nvarchar(255) NULL,
    Ma_Khu_Vuc nvarchar(50) NULL, Ma_Loai_Phong nvarchar(50) NULL, Ghi_Chu nvarchar(max) NULL,
    IsActive bit NOT NULL DEFAULT 1
);
-- Id_Loai_Vat_Tu is a category of group LOAI_VATTU.
CREATE TABLE dbo.Gdm_Vat_Tu (
    IdKey int IDENTITY(1,1) NOT NULL PRIMARY KEY, IdKey_Company int NOT NULL,
    Ma_Vat_Tu nvarchar(50) NOT NULL, Ten_Vat_Tu nvarchar(255) NULL, Dvt nvarchar(50) NULL,
    Id_Loai_Vat_Tu nvarchar(50) NULL, Ghi_Chu nvarchar(max) NULL,
    IsActive bit NOT NULL DEFAULT 1
);
CREATE TABLE dbo.Gdm_Nghiep_Vu (
    IdKey int IDENTITY(1,1) NOT NULL PRIMARY KEY, IdKey_Company int NOT NULL,
    Ma_Nghiep_Vu nvarchar(50) NOT NULL, Ten_Nghiep_Vu nvarchar(255) NULL, Ghi_Chu nvarchar(max) NULL,
    IsActive bit NOT NULL DEFAULT 1
);
CREATE TABLE dbo.Gdm_Kho (
    IdKey int IDENTITY(1,1) NOT NULL PRIMARY KEY, IdKey_Company int NOT NULL,
    Ma_Kho nvarchar(50) NOT NULL, Ten_Kho nvarchar(255) NULL, Ghi_Chu nvarchar(max) NULL,
    IsActive bit NOT NULL DEFAULT 1
);
CREATE TABLE dbo.Gdm_Ca (
    IdKey int IDENTITY(1,1) NOT NULL PRIMARY KEY, IdKey_Company int NOT NULL,
    Ma_Ca nvarchar(50) NOT NULL, Ten_Ca nvarchar(255) NULL, Ghi_Chu nvarchar(max) NULL,
    IsActive bit NOT NULL DEFAULT 1
);
GO

/* ============================================================================================
   4. Accounts, companies and products (the shell and both products)
   ============================================================================================ */

-- Ten_Dang_Nhap and Mat_Khau hold the program's encrypted text. So_Hoa_Don (invoice allowance),
-- CompanyNumber (company limit) and IsProMax are licence data: no row is seeded.
CREATE TABLE dbo.Ght_Account (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id             nvarchar(50)  NOT NULL UNIQUE,
    Id_Role        nvarchar(10)  NOT NULL,            -- Ght_Role.Id
    Ten_Dang_Nhap  nvarchar(255) NOT NULL,
    Mat_Khau       nvarchar(255) NOT NULL,
    Ten_Hien_Thi   nvarchar(255) NULL,
    Dien_Thoai     nvarchar(50)  NULL,
    Email          nvarchar(255) NULL,
    Dia_Chi        nvarchar(500) NULL,
    Ghi_Chu        nvarchar(max) NULL,
    Mac_Address    nvarchar(100) NULL,
    So_Hoa_Don     int NOT NULL DEFAULT 0,
    CompanyNumber  int NOT NULL DEFAULT 0,
    IsAccount      bit NOT NULL DEFAULT 0,
    IsStaff        bit NOT NULL DEFAULT 0,
    IsProMax       bit NOT NULL DEFAULT 0,
    IsVerified     bit NULL DEFAULT 0,
    IsPartner      bit NOT NULL DEFAULT 0,
    Id_Partner     nvarchar(50)  NULL DEFAULT N'',    -- account that referred this one
    Id_Admin       nvarchar(50)  NULL DEFAULT N'',    -- admin account of a staff account
    Id_Quan_Ly     nvarchar(50)  NULL DEFAULT N'',    -- manager account
    CreatedBy      int NOT NULL,
    ModifiedBy     int NOT NULL DEFAULT -1,
    CreatedAt      datetime NOT NULL DEFAULT GETDATE(),
    IsActive       bit NOT NULL DEFAULT 1,
    [Timestamp]    rowversion
);
GO

CREATE TABLE dbo.Ght_Company (
    IdKey        int IDENTITY(1,1) NOT NULL PRIMARY KEY,   -- at most 32767 (read with short.Parse)
    Id           nvarchar(50)  NOT NULL UNIQUE,
    Ten_Cong_Ty  nvarchar(255) NOT NULL,
    Dia_Chi      nvarchar(500) NULL,
    Ma_So_Thue   nvarchar(20)  NULL,
    Dien_Thoai   nvarchar(50)  NULL,
    Email        nvarchar(255) NULL,                       -- mailbox name for received invoices
    Website      nvarchar(255) NULL,
    Ma_Tien_Te   nvarchar(10)  NULL,                       -- Gdm_Tien_Te.Ma_Tien_Te
    Culture      nvarchar(20)  NULL,                       -- Ght_Language.Culture
    Mac_Address  nvarchar(100) NULL,
    Id_Loai_Tk   nvarchar(10)  NULL,
    Ghi_Chu      nvarchar(max) NULL,
    IsFinished   bit NOT NULL DEFAULT 0,
    CreatedBy    int NOT NULL,
    ModifiedBy   int NULL,
    CreatedAt    datetime NOT NULL DEFAULT GETDATE(),
    IsActive     bit NOT NULL DEFAULT 1
);
GO

-- Id_Role: 1 for the owner of the company (BridetraEnumRole.MeterRole), 0 for a granted user.
CREATE TABLE dbo.Ght_AccountCompany (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id_Account     nvarchar(50) NOT NULL,   -- Ght_Account.Id
    IdKey_Company  int NOT NULL,            -- Ght_Company.IdKey
    Id_Role        int NOT NULL DEFAULT 0,
    IsDefault      bit NOT NULL DEFAULT 0,
    UNIQUE (Id_Account, IdKey_Company)
);
GO

-- The products offered after log-in, with the database each product's data lives in. The
-- connection columns are copied onto an account's product link; Password is a placeholder to
-- set on installation.
CREATE TABLE dbo.Ght_SanPham (
    IdKey         int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id            nvarchar(50)  NOT NULL UNIQUE,
    Ten_San_Pham  nvarchar(255) NOT NULL,
    Mo_Ta         nvarchar(max) NULL,
    Image_Cover   nvarchar(255) NULL,      -- file under Bridetra.Login;component/Pictures/
    Link_Video    nvarchar(500) NULL,
    ServerName    nvarchar(255) NOT NULL,
    DbName        nvarchar(255) NOT NULL,
    [User]        nvarchar(255) NOT NULL,
    [Password]    nvarchar(255) NOT NULL,
    InSecurity    nvarchar(10)  NOT NULL DEFAULT N'false',
    Stt_Sap_Xep   int NOT NULL DEFAULT 0,
    IsActive      bit NOT NULL DEFAULT 1
);
GO

-- An account's link to a product: its database and its paid period (StartDate .. EndDate).
CREATE TABLE dbo.Ght_AccountSanPham (
    IdKey        int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id_Account   nvarchar(50)  NOT NULL,   -- Ght_Account.Id
    Id_San_Pham  nvarchar(50)  NOT NULL,   -- Ght_SanPham.Id
    ServerName   nvarchar(255) NOT NULL,
    DbName       nvarchar(255) NOT NULL,
    [User]       nvarchar(255) NOT NULL,
    [Password]   nvarchar(255) NOT NULL,
    InSecurity   nvarchar(10)  NOT NULL DEFAULT N'false',
    StartDate    datetime NOT NULL DEFAULT GETDATE(),
    EndDate      datetime NOT NULL DEFAULT GETDATE(),
    IsUsed       bit NOT NULL DEFAULT 0,
    IsDefault    bit NOT NULL DEFAULT 0,
    UNIQUE (Id_Account, Id_San_Pham)
);
GO

-- Commission payments of a partner (TypePayment 2 = a payout).
CREATE TABLE dbo.Ght_ThanhToan (
    IdKey        int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id_Partner   nvarchar(50)  NOT NULL,   -- Ght_Account.Id of the partner
    TypePayment  int NOT NULL DEFAULT 1,
    Tien_Ttoan   decimal(18,2) NOT NULL DEFAULT 0,
    Ptram_Hhong  decimal(9,2)  NOT NULL DEFAULT 0,
    Tien_Hh      decimal(18,2) NOT NULL DEFAULT 0,
    IsFinished   bit NOT NULL DEFAULT 0,
    CreatedAt    datetime NOT NULL DEFAULT GETDATE()
);
GO

-- Error reports sent from the error window, one per failing class.
CREATE TABLE dbo.Ght_Faq (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdKey_Company  int NOT NULL,
    IdKey_Parent   int NOT NULL DEFAULT -1,
    FunctionName   nvarchar(255) NOT NULL,
    Content        nvarchar(max) NULL,
    IdKey_Type     int NOT NULL DEFAULT 1,
    Picture        varbinary(max) NULL,
    Note           nvarchar(max) NULL,
    CreatedBy      int NOT NULL,
    ModifiedBy     int NULL,
    CreatedAt      datetime NOT NULL DEFAULT GETDATE()
);
GO

/* ============================================================================================
   5. Report catalogue (Bridetra.Report)
   ============================================================================================ */

CREATE TABLE dbo.Ght_ReportGroup (
    IdKey                   int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Stt_Nhom                int NOT NULL UNIQUE,   -- the group number (0-9) a report list opens with
    Ten_Nhom                nvarchar(255) NOT NULL,
    Ten_Nhom_Ngan           nvarchar(100) NULL,
    Ten_Nhom_English        nvarchar(255) NULL,
    Ten_Nhom_Ngan_English   nvarchar(100) NULL,
    Ten_Nhom_French         nvarchar(255) NULL,
    Ten_Nhom_Ngan_French    nvarchar(100) NULL,
    Ten_Nhom_Thailand       nvarchar(255) NULL,
    Ten_Nhom_Ngan_Thailand  nvarchar(100) NULL,
    Ten_Nhom_Chinese        nvarchar(255) NULL,
    Ten_Nhom_Ngan_Chinese   nvarchar(100) NULL,
    Ghi_Chu                 nvarchar(max) NULL,
    CreatedBy               int NOT NULL DEFAULT -1,
    ModifiedBy              int NULL,
    IsActive                bit NOT NULL DEFAULT 1
);
GO

-- Str_Key selects the report's query (Rep_BaoCaoDanhMuc_Vm); Str_Key = PubSeparatorReportName
-- is a separator line.
CREATE TABLE dbo.Ght_Report (
    IdKey     int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Stt_Nhom  int NOT NULL,                -- Ght_ReportGroup.Stt_Nhom
    Str_Key   nvarchar(100) NOT NULL,
    Ten_Bc    nvarchar(255) NOT NULL,
    Tieu_De   nvarchar(255) NULL,
    IsActive  bit NOT NULL DEFAULT 1
);
GO

-- Signers and favourite flag of a report, per company.
CREATE TABLE dbo.Ght_ReportByCom (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdKey_Report   int NOT NULL,           -- Ght_Report.IdKey
    IdKey_Company  int NOT NULL,
    Chuc_Danh1     nvarchar(255) NULL,
    Ten_Nguoi_Ky1  nvarchar(255) NULL,
    Chuc_Danh2     nvarchar(255) NULL,
    Ten_Nguoi_Ky2  nvarchar(255) NULL,
    Chuc_Danh3     nvarchar(255) NULL,
    Ten_Nguoi_Ky3  nvarchar(255) NULL,
    IsFavorite     bit NOT NULL DEFAULT 0,
    CreatedBy      int NOT NULL,
    ModifiedBy     int NULL,
    UNIQUE (IdKey_Report, IdKey_Company)
);
GO

/* ============================================================================================
   6. Invoice product (DrareTia)
   ============================================================================================ */

-- A received mail and its invoice attachments.
CREATE TABLE dbo.Email (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id_Email       nvarchar(255) NOT NULL UNIQUE,
    IdKey_Company  int NOT NULL,
    DateReceived   datetime NOT NULL,
    Subject        nvarchar(1000) NULL,
    From_Email     nvarchar(255) NULL,
    IsActive       bit NOT NULL DEFAULT 1,
    IsChecked      bit NOT NULL DEFAULT 0,
    IsCheck_Nmua   bit NOT NULL DEFAULT 0,
    IsDownload     bit NOT NULL DEFAULT 0,
    IsDuplicate    bit NOT NULL DEFAULT 0,
    IsIdentify     bit NOT NULL DEFAULT 0,
    IsToInvoice    bit NOT NULL DEFAULT 0,
    IsManual       bit NOT NULL DEFAULT 0,
    XmlFileName    nvarchar(500) NULL,
    PdfFileName    nvarchar(500) NULL,
    XmlFileBase64  nvarchar(max) NULL,
    PdfFileBase64  nvarchar(max) NULL
);
GO

-- An invoice kept from the tax portal, identified by seller tax code, series and number; Json
-- holds the whole invoice.
CREATE TABLE dbo.Invoice (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdKey_Company  int NOT NULL,
    Id_Email       nvarchar(255) NULL,     -- Email.Id_Email
    Loai_Hoa_Don   int NOT NULL DEFAULT 0,
    Nguon_Hoa_Don  int NOT NULL DEFAULT 0,
    Mst_Nban       nvarchar(20)  NOT NULL,
    Mau_So         nvarchar(20)  NULL,
    So_Seri        nvarchar(20)  NOT NULL,
    So_Hoa_Don     nvarchar(50)  NOT NULL,
    Ngay_Hoa_Don   datetime NOT NULL,
    Json           nvarchar(max) NULL,
    CreatedBy      int NOT NULL,
    CreatedAt      datetime NOT NULL DEFAULT GETDATE(),
    UNIQUE (IdKey_Company, Mst_Nban, So_Seri, So_Hoa_Don)
);
GO

-- Invoices of foreign suppliers (LOAI_THUE_NHA_THAU: 1 Facebook, 2 TikTok) as JSON.
CREATE TABLE dbo.InvoiceNTNNJson (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdKey_Company  int NOT NULL,
    Loai_Hd        nvarchar(10) NOT NULL,
    So_Hoa_Don     nvarchar(50) NOT NULL,
    Ngay_Hoa_Don   datetime NOT NULL,
    Json           nvarchar(max) NULL,
    IsActive       bit NOT NULL DEFAULT 1,
    CreatedAt      datetime NOT NULL DEFAULT GETDATE()
);
GO

-- Sign-in profiles of the ad platforms (Type_Nick: BridetraEnumNickType).
CREATE TABLE dbo.Nick (
    Id             nvarchar(50)  NOT NULL PRIMARY KEY,
    Id_Account     nvarchar(50)  NULL,
    IdKey_Company  int NOT NULL,
    Key_Nick       nvarchar(255) NULL,
    UserName       nvarchar(255) NULL,
    Password       nvarchar(255) NULL,
    Profile        nvarchar(500) NULL,
    Ten_Hien_Thi   nvarchar(255) NULL,
    Type_Nick      int NOT NULL DEFAULT 0,
    Ten_Loai       nvarchar(100) NULL,
    IsActive       bit NOT NULL DEFAULT 1,
    Ghi_Chu        nvarchar(max) NULL,
    CreatedBy      int NOT NULL,
    ModifiedBy     int NULL
);
GO

-- Ad accounts seen under a nick, with the billing company read from the platform.
CREATE TABLE dbo.AccountAds (
    Key_Nick     nvarchar(255) NOT NULL,
    Id_Acc_Ads   nvarchar(100) NOT NULL,
    Ten_Cong_Ty  nvarchar(255) NULL,
    Dc_Cong_Ty   nvarchar(500) NULL,
    Ma_So_Thue   nvarchar(20)  NULL,
    THHDVu       nvarchar(500) NULL,
    PRIMARY KEY (Key_Nick, Id_Acc_Ads)
);
GO

-- AI (Gemini) accounts of a user.
CREATE TABLE dbo.AccountAi (
    Id             nvarchar(50)  NOT NULL PRIMARY KEY,
    Id_Acc         nvarchar(50)  NOT NULL,   -- Ght_Account.Id
    Ten_Tai_Khoan  nvarchar(255) NULL,
    Trang_Thai     nvarchar(100) NULL,
    Email          nvarchar(255) NULL,
    Phan_Loai      int NOT NULL DEFAULT 0,
    IsActive       bit NOT NULL DEFAULT 1,
    Ghi_Chu        nvarchar(max) NULL
);
GO

-- Taxpayers looked up on the tax-code site.
CREATE TABLE dbo.TaxCus (
    IdKey          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Id             nvarchar(50)  NOT NULL UNIQUE,
    Ten_Doi_Tuong  nvarchar(500) NULL,
    Dia_Chi        nvarchar(500) NULL,
    Dien_Thoai     nvarchar(50)  NULL,
    Email          nvarchar(255) NULL,
    Ma_So_Thue     nvarchar(20)  NOT NULL UNIQUE,
    Ghi_Chu        nvarchar(max) NULL,
    CreatedBy      int NOT NULL,
    ModifiedBy     int NULL,
    IsActive       bit NOT NULL DEFAULT 1,
    Ccuc_Qly       nvarchar(255) NULL,
    Ngay_Ktra      datetime NOT NULL DEFAULT GETDATE(),
    Tinh_Trang     nvarchar(255) NULL
);
GO

-- Businesses the tax authority lists as having left their address (reference data).
CREATE TABLE dbo.EscapeCompany (
    IdKey             int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Ma_Cqt            nvarchar(20)  NULL,
    Ten_Cqt           nvarchar(255) NULL,
    Ma_So_Thue        nvarchar(20)  NOT NULL,
    Ten_Doanh_Nghiep  nvarchar(500) NULL,
    Van_Ban           nvarchar(500) NULL,
    Ghi_Chu           nvarchar(max) NULL,
    CreatedBy         int NOT NULL DEFAULT -1,
    ModifiedBy        int NULL,
    IsActive          bit NOT NULL DEFAULT 1
);
GO

/* ============================================================================================
   7. Stored procedures (ZalneVia lists)
   The list procedures return the company's rows, or the one row whose Id is @Id (an empty @Id
   matches nothing).
   ============================================================================================ */

CREATE PROCEDURE dbo.USP_GetListBoPhan
    @IdKey_Company int,
    @Id nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT IdKey, Id, IdKey_Company, Ten_Bo_Phan, Id_Loai1, Id_Loai2, Id_Loai3, Ghi_Chu,
           CreatedBy, ModifiedBy, IsActive
    FROM dbo.Gdm_Bo_Phan
    WHERE IdKey_Company = @IdKey_Company AND (@Id IS NULL OR Id = @Id)
    ORDER BY Ten_Bo_Phan;
END
GO

CREATE PROCEDURE dbo.USP_GetListChucVu
    @IdKey_Company int,
    @Id nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT IdKey, Id, IdKey_Company, Ten_Chuc_Vu, Id_Loai1, Id_Loai2, Id_Loai3, Ghi_Chu,
           CreatedBy, ModifiedBy, IsActive
    FROM dbo.Gdm_Chuc_Vu
    WHERE IdKey_Company = @IdKey_Company AND (@Id IS NULL OR Id = @Id)
    ORDER BY Ten_Chuc_Vu;
END
GO

CREATE PROCEDURE dbo.USP_GetListDauViec
    @IdKey_Company int,
    @Id nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT dv.IdKey, dv.Id, dv.IdKey_Company, dv.Ten_Dau_Viec, dv.Id_Loai_Dviec,
           ISNULL(pl.Ten_Loai, N'') AS Ten_Loai_Dviec,
           dv.Id_Loai1, dv.Id_Loai2, dv.Id_Loai3, dv.Ghi_Chu, dv.CreatedBy, dv.ModifiedBy, dv.IsActive
    FROM dbo.Gdm_Dau_Viec AS dv
    LEFT JOIN dbo.Gdm_Phan_Loai AS pl ON pl.Ma_Nhom_Phan_Loai = N'LOAI_DAU_VIEC' AND pl.Id = dv.Id_Loai_Dviec
    WHERE dv.IdKey_Company = @IdKey_Company AND (@Id IS NULL OR dv.Id = @Id)
    ORDER BY dv.Ten_Dau_Viec;
END
GO

CREATE PROCEDURE dbo.USP_GetListDauXe
    @IdKey_Company int,
    @Id nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT xe.IdKey, xe.Id, xe.IdKey_Company, xe.Bien_So, xe.Ten_Xe, xe.So_Nghe, xe.Chung_Loai,
           xe.Id_Lai_Xe, ISNULL(nv.Ten_Nhan_Vien, N'') AS Ten_Lai_Xe,
           xe.Id_Loai1, xe.Id_Loai2, xe.Id_Loai3,
           ISNULL(pl.Ten_Loai, N'') AS Ten_Loai1, N'' AS Ten_Loai2, N'' AS Ten_Loai3,
           xe.Ghi_Chu, xe.CreatedBy, xe.ModifiedBy, xe.IsActive
    FROM dbo.Gdm_Dau_Xe AS xe
    LEFT JOIN dbo.Gdm_Nhan_Vien AS nv ON nv.Id = xe.Id_Lai_Xe
    LEFT JOIN dbo.Gdm_Phan_Loai AS pl ON pl.Ma_Nhom_Phan_Loai = N'LOAI_XENHA_CTV' AND pl.Id = xe.Id_Loai1
    WHERE xe.IdKey_Company = @IdKey_Company AND (@Id IS NULL OR xe.Id = @Id)
    ORDER BY xe.Bien_So;
END
GO

CREATE PROCEDURE dbo.USP_GetListDoiTac
    @IdKey_Company int,
    @Id nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT dt.IdKey, dt.Id, dt.IdKey_Company, dt.Ho_Ten, dt.Dia_Chi, dt.Dia_Chi1, dt.Email, dt.Tel,
           dt.Zalo, dt.Link_Face, dt.Id_Cvu, dt.Id_Dtuong,
           ISNULL(cv.Ten_Chuc_Vu, N'') AS Ten_Cvu, ISNULL(kh.Ten_Doi_Tuong, N'') AS Ten_Dtuong,
           dt.Id_Loai1, dt.Id_Loai2, dt.Id_Loai3, N'' AS Ten_Loai1, N'' AS Ten_Loai2, N'' AS Ten_Loai3,
           dt.Ghi_Chu, dt.CreatedBy, dt.ModifiedBy, dt.IsActive
    FROM dbo.Gdm_Doi_Tac AS dt
    LEFT JOIN dbo.Gdm_Chuc_Vu AS cv ON cv.Id = dt.Id_Cvu
    LEFT JOIN dbo.Gdm_Doi_Tuong AS kh ON kh.Id = dt.Id_Dtuong
    WHERE dt.IdKey_Company = @IdKey_Company AND (@Id IS NULL OR dt.Id = @Id)
    ORDER BY dt.Ho_Ten;
END
GO

CREATE PROCEDURE dbo.USP_GetListDoiTuong
    @IdKey_Company int,
    @Id nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT kh.IdKey, kh.Id, kh.IdKey_Company, kh.Ma_Doi_Tuong, kh.Ten_Doi_Tuong, kh.Ten_Doi_Tuong1,
           kh.Dia_Chi, kh.Ma_So_Thue, kh.Email, kh.Website, kh.Zalo, kh.Tel, kh.Link_Zalo,
           kh.Tk_Ngan_Hang, kh.Ngay_Bdau_Qhe,
           kh.Id_Loai1, kh.Id_Loai2, kh.Id_Loai3,
           ISNULL(pl.Ten_Loai, N'') AS Ten_Loai1, N'' AS Ten_Loai2, N'' AS Ten_Loai3,
           kh.Id_Nvien_Kdoanh, ISNULL(nv.Ten_Nhan_Vien, N'') AS Ten_Nvien_Kdoanh,
           kh.Ghi_Chu, kh.CreatedBy, kh.ModifiedBy, kh.IsActive
    FROM dbo.Gdm_Doi_Tuong AS kh
    LEFT JOIN dbo.Gdm_Phan_Loai AS pl ON pl.Ma_Nhom_Phan_Loai = N'LOAI_KHACHHANG' AND pl.Id = kh.Id_Loai1
    LEFT JOIN dbo.Gdm_Nhan_Vien AS nv ON nv.Id = kh.Id_Nvien_Kdoanh
    WHERE kh.IdKey_Company = @IdKey_Company AND (@Id IS NULL OR kh.Id = @Id)
    ORDER BY kh.Ma_Doi_Tuong;
END
GO

CREATE PROCEDURE dbo.USP_GetListNguonKhach
    @IdKey_Company int,
    @Id nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT IdKey, Id, IdKey_Company, Ten_Nguon_Khach, Id_Loai1, Id_Loai2, Id_Loai3, Ghi_Chu,
           CreatedBy, ModifiedBy, IsActive
    FROM dbo.Gdm_Nguon_Khach
    WHERE IdKey_Company = @IdKey_Company AND (@Id IS NULL OR Id = @Id)
    ORDER BY Ten_Nguon_Khach;
END
GO

CREATE PROCEDURE dbo.USP_GetListNhanVien
    @IdKey_Company int,
    @Id nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT nv.IdKey, nv.Id, nv.IdKey_Company, nv.Ma_Nhan_Vien, nv.Ten_Nhan_Vien, nv.Ten_Nhan_Vien1,
           nv.Nghe_Nghiep, nv.Id_Cvu, ISNULL(cv.Ten_Chuc_Vu, N'') AS Ten_Cvu,
           nv.Id_Bphan, ISNULL(bp.Ten_Bo_Phan, N'') AS Ten_Bphan,
           nv.Gioi_Tinh, nv.Ngay_Sinh, nv.Noi_Sinh, nv.Dia_Chi, nv.Dia_Chi1, nv.Tel, nv.Zalo, nv.Email,
           nv.So_Cccd, nv.Ngay_Cap_Cccd, nv.Noi_Cap_Cccd, nv.So_Tk_Nh, nv.Ngay_Vao_Cty, nv.Ngay_Ra_Cty,
           nv.Ngay_Ky_Hdld, nv.Ma_So_Thue, nv.Pic_Nv, nv.Id_Loai1, nv.Id_Loai2, nv.Id_Loai3,
           nv.Ghi_Chu, nv.CreatedBy, nv.ModifiedBy, nv.IsActive
    FROM dbo.Gdm_Nhan_Vien AS nv
    LEFT JOIN dbo.Gdm_Chuc_Vu AS cv ON cv.Id = nv.Id_Cvu
    LEFT JOIN dbo.Gdm_Bo_Phan AS bp ON bp.Id = nv.Id_Bphan
    WHERE nv.IdKey_Company = @IdKey_Company AND (@Id IS NULL OR nv.Id = @Id)
    ORDER BY nv.Ma_Nhan_Vien;
END
GO

-- Three forms: the company's currencies, one currency of the company, or (@IsTemplate = 1) the
-- template currencies offered when a company is created.
CREATE PROCEDURE dbo.USP_GetListTienTe
    @IdKey_Company int = NULL,
    @Ma_Tien_Te nvarchar(10) = NULL,
    @IsTemplate bit = 0,
    @CultureName nvarchar(20) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    IF @IsTemplate = 1
        SET @IdKey_Company = 0;
    SELECT IdKey, Id, IdKey_Company, Ma_Tien_Te, Ten_Tien_Te, Ty_Gia, Id_Loai1, Id_Loai2, Id_Loai3,
           Ghi_Chu, CreatedBy, ModifiedBy, IsActive
    FROM dbo.Gdm_Tien_Te
    WHERE IdKey_Company = @IdKey_Company AND (@Ma_Tien_Te IS NULL OR Ma_Tien_Te = @Ma_Tien_Te)
    ORDER BY Ma_Tien_Te;
END
GO

CREATE PROCEDURE dbo.USP_GetListTuyenDuong
    @IdKey_Company int,
    @Id nvarchar(50) = NULL,
    @Ma_Tuyen nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT IdKey, Id, IdKey_Company, Ma_Tuyen, Ten_Tuyen, Id_Loai1, Id_Loai2, Id_Loai3, Ghi_Chu,
           CreatedBy, ModifiedBy, IsActive
    FROM dbo.Gdm_Tuyen_Duong
    WHERE IdKey_Company = @IdKey_Company AND (@Id IS NULL OR Id = @Id)
      AND (@Ma_Tuyen IS NULL OR Ma_Tuyen = @Ma_Tuyen)
    ORDER BY Ma_Tuyen;
END
GO

-- Tour lines of the company. The text filters treat '' as "all"; the dates ('' = no bound) limit
-- Ngay_Out, the tour's date.
CREATE PROCEDURE dbo.USP_GetListTourCt
    @IdKey_Company int,
    @Tu_Ngay nvarchar(30) = NULL,
    @Den_Ngay nvarchar(30) = NULL,
    @id_Dtuong nvarchar(50) = N'',
    @id_Nvien_Dhanh nvarchar(50) = N'',
    @Code_Doan nvarchar(50) = N'',
    @Id nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT t.IdKey, t.Id, t.IdKey_Company, t.Code_Doan, t.Ten_Code, t.Ngay_In, t.Ngay_Out, t.Ngay_Thien,
           t.Id_Dtuong, ISNULL(kh.Ten_Doi_Tuong, N'') AS Ten_Dtuong, ISNULL(kh.Ma_Doi_Tuong, N'') AS Ma_Dtuong,
           t.Huy_Tour, t.Chot_Tour, t.Tra_Bill, t.Lxe_Thu, t.Ma_Tuyen, t.Ten_Tuyen, t.Sluong_Xe, t.So_Km,
           t.Don_Gia, t.Thanh_Tien, t.IsVat, t.Tien_Vat, t.Luu_Dem, t.Tang_Giam, t.Tien_Knuoc,
           t.Sluong_Knuoc, t.Tong_Tien, t.Pax, t.Id_Loai_Xe, ISNULL(pl.Ten_Loai, N'') AS Ten_Loai_Xe,
           t.Ong_Ba, t.Dia_Chi, t.Tel, t.Dat_Coc,
           t.Id_Nvien_Dhanh, ISNULL(nv.Ten_Nhan_Vien, N'') AS Ten_Nvien_Dhanh,
           t.Id_Loai1, t.Id_Loai2, t.Id_Loai3, t.Ghi_Chu, t.CreatedBy, t.ModifiedBy, t.IsActive
    FROM dbo.Gps_Tour AS t
    LEFT JOIN dbo.Gdm_Doi_Tuong AS kh ON kh.Id = t.Id_Dtuong
    LEFT JOIN dbo.Gdm_Nhan_Vien AS nv ON nv.Id = t.Id_Nvien_Dhanh
    LEFT JOIN dbo.Gdm_Phan_Loai AS pl ON pl.Ma_Nhom_Phan_Loai = N'LOAI_XE' AND pl.Id = t.Id_Loai_Xe
    WHERE t.IdKey_Company = @IdKey_Company
      AND (ISNULL(@Tu_Ngay, N'') = N'' OR t.Ngay_Out >= CONVERT(datetime, @Tu_Ngay, 120))
      AND (ISNULL(@Den_Ngay, N'') = N'' OR t.Ngay_Out <= CONVERT(datetime, @Den_Ngay, 120))
      AND (ISNULL(@id_Dtuong, N'') = N'' OR t.Id_Dtuong = @id_Dtuong)
      AND (ISNULL(@id_Nvien_Dhanh, N'') = N'' OR t.Id_Nvien_Dhanh = @id_Nvien_Dhanh)
      AND (ISNULL(@Code_Doan, N'') = N'' OR t.Code_Doan = @Code_Doan)
      AND (@Id IS NULL OR t.Id = @Id)
    ORDER BY t.Ngay_Out DESC, t.Code_Doan, t.Ngay_Thien, t.IdKey;
END
GO

-- One row per tour, its lines summed.
CREATE PROCEDURE dbo.USP_GetListTour
    @IdKey_Company int,
    @Code_Doan nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT MAX(t.IdKey) AS IdKey, MAX(t.Id) AS Id, t.IdKey_Company, t.Code_Doan, MAX(t.Ten_Code) AS Ten_Code,
           MAX(t.Ngay_In) AS Ngay_In, MAX(t.Ngay_Out) AS Ngay_Out,
           MAX(t.Id_Dtuong) AS Id_Dtuong, ISNULL(MAX(kh.Ten_Doi_Tuong), N'') AS Ten_Dtuong,
           ISNULL(MAX(kh.Ma_Doi_Tuong), N'') AS Ma_Dtuong,
           MAX(t.Ong_Ba) AS Ong_Ba, MAX(t.Dia_Chi) AS Dia_Chi, MAX(t.Tel) AS Tel,
           MAX(t.Id_Nvien_Dhanh) AS Id_Nvien_Dhanh, ISNULL(MAX(nv.Ten_Nhan_Vien), N'') AS Ten_Nvien_Dhanh,
           CAST(MAX(CAST(t.Huy_Tour AS int)) AS bit) AS Huy_Tour,
           SUM(t.Lxe_Thu) AS Lxe_Thu, SUM(t.Thanh_Tien) AS Thanh_Tien, SUM(t.Dat_Coc) AS Dat_Coc,
           SUM(t.Luu_Dem) AS Luu_Dem, SUM(t.Tang_Giam) AS Tang_Giam, SUM(t.Tien_Knuoc) AS Tien_Knuoc,
           SUM(t.Tien_Vat) AS Tien_Vat, CAST(0 AS decimal(18,2)) AS Tien_Cphi,
           CAST(0 AS decimal(18,2)) AS Tien_Ctv, SUM(t.Tong_Tien) AS Tong_Tien,
           MAX(t.Id_Loai1) AS Id_Loai1, MAX(t.Id_Loai2) AS Id_Loai2, MAX(t.Id_Loai3) AS Id_Loai3,
           MAX(t.Ghi_Chu) AS Ghi_Chu, MAX(t.CreatedBy) AS CreatedBy, MAX(t.ModifiedBy) AS ModifiedBy,
           CAST(MAX(CAST(t.IsActive AS int)) AS bit) AS IsActive
    FROM dbo.Gps_Tour AS t
    LEFT JOIN dbo.Gdm_Doi_Tuong AS kh ON kh.Id = t.Id_Dtuong
    LEFT JOIN dbo.Gdm_Nhan_Vien AS nv ON nv.Id = t.Id_Nvien_Dhanh
    WHERE t.IdKey_Company = @IdKey_Company AND (@Code_Doan IS NULL OR t.Code_Doan = @Code_Doan)
    GROUP BY t.IdKey_Company, t.Code_Doan
    ORDER BY MAX(t.Ngay_Out) DESC;
END
GO

/* ============================================================================================
   8. Stored procedures (system)
   ============================================================================================ */

-- Categories of a group, or the one category @Id of the group (an empty @Id matches nothing).
-- Names are stored in one language, so @CultureName does not change them.
CREATE PROCEDURE dbo.USP_GetListPhanLoai
    @Ma_Nhom nvarchar(50),
    @CultureName nvarchar(20) = NULL,
    @Id nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT Id, Ten_Loai, Ma_Nhom_Phan_Loai, Ghi_Chu, CreatedBy, ModifiedBy, IsActive,
           IsTimerOption, IsDetailByHour, IsUserDeclare
    FROM dbo.Gdm_Phan_Loai
    WHERE Ma_Nhom_Phan_Loai = @Ma_Nhom AND IsActive = 1 AND (@Id IS NULL OR Id = @Id)
    ORDER BY Stt_Sap_Xep, IdKey;
END
GO

-- Event log of the company between two 'yyyy-MM-dd HH:mm:ss' bounds ('' = no bound). By hour the
-- bounds are taken as given; otherwise whole days are compared.
CREATE PROCEDURE dbo.USP_GetEventLog
    @IdKey_Company int,
    @CultureName nvarchar(20) = NULL,
    @Tu_Ngay nvarchar(30) = N'',
    @Den_Ngay nvarchar(30) = N'',
    @IsByHour bit = 0
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @Tu datetime = NULL, @Den datetime = NULL;
    IF ISNULL(@Tu_Ngay, N'') <> N'' SET @Tu = CONVERT(datetime, @Tu_Ngay, 120);
    IF ISNULL(@Den_Ngay, N'') <> N'' SET @Den = CONVERT(datetime, @Den_Ngay, 120);
    IF @IsByHour = 0
    BEGIN
        SET @Tu = CAST(CAST(@Tu AS date) AS datetime);
        SET @Den = CAST(CAST(@Den AS date) AS datetime);
    END
    SELECT IdKey, IdKey_Company, TableName, ColumnName, RowId, Command, LastValue, LastWriteBy,
           LastWriteAt, WorkstationName, WorkstationUser, ApplicationName
    FROM dbo.Ght_EventLog
    WHERE IdKey_Company = @IdKey_Company
      AND (@Tu IS NULL OR LastWriteAt >= @Tu)
      AND (@Den IS NULL OR LastWriteAt < @Den)
    ORDER BY LastWriteAt DESC, IdKey DESC;
END
GO

-- Rights of @Id_Account as its administrator (@IdKey_AccAdmin, the signed-in user) sees them.
-- MENU: one row per function of the menus the administrator is not denied; IsAccess = 0 where
-- a deny row exists for the account. COMPANY: one row per company of the administrator;
-- IsAccess = 1 where the account is linked to it.
CREATE PROCEDURE dbo.USP_GetUserRights
    @IdKey_AccAdmin int,
    @Id_Account nvarchar(50),
    @ObjectType varchar(20),
    @CultureName nvarchar(20) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @Id_Admin nvarchar(50) = (SELECT Id FROM dbo.Ght_Account WHERE IdKey = @IdKey_AccAdmin);
    IF @ObjectType = 'MENU'
        SELECT ISNULL(r.IdKey, 0) AS IdKey, @Id_Account AS Id_Account, m.IdKey AS IdKey_Object,
               N'MENU' AS ObjectType, ISNULL(r.RoleAction, N'') AS RoleAction,
               CAST(CASE WHEN r.IdKey IS NULL THEN 1 ELSE 0 END AS bit) AS IsAccess,
               m.Stt_Sap_Xep_Menu AS ObjectOrder, m.Title_Short AS ObjectName,
               CAST(ISNULL(r.IsMyReadOnly, 0) AS bit) AS IsMyReadOnly
        FROM dbo.Ght_Menu AS m
        LEFT JOIN dbo.Ght_UserRights AS r
               ON r.IdKey_Object = m.IdKey AND r.Id_Account = @Id_Account AND r.ObjectType = 'MENU'
        WHERE m.IsParent = 0 AND m.Key_Command <> N''
          AND NOT EXISTS (SELECT 1 FROM dbo.Ght_UserRights AS d
                          WHERE d.IdKey_Object = m.IdKey AND d.Id_Account = @Id_Admin AND d.ObjectType = 'MENU')
        ORDER BY m.Stt_Sap_Xep_Menu, m.IdKey;
    ELSE
        SELECT ISNULL(ua.IdKey, 0) AS IdKey, @Id_Account AS Id_Account, c.IdKey AS IdKey_Object,
               N'COMPANY' AS ObjectType, N'' AS RoleAction,
               CAST(CASE WHEN ua.IdKey IS NULL THEN 0 ELSE 1 END AS bit) AS IsAccess,
               c.IdKey AS ObjectOrder, c.Ten_Cong_Ty AS ObjectName, CAST(0 AS bit) AS IsMyReadOnly
        FROM dbo.Ght_AccountCompany AS aa
        INNER JOIN dbo.Ght_Company AS c ON c.IdKey = aa.IdKey_Company
        LEFT JOIN dbo.Ght_AccountCompany AS ua ON ua.IdKey_Company = c.IdKey AND ua.Id_Account = @Id_Account
        WHERE aa.Id_Account = @Id_Admin
        ORDER BY c.IdKey;
END
GO

-- Number of rows of the company that use the value: an Id of a list (department, job title,
-- customer, staff, ...), a currency code or a route code. More than 0 blocks a delete.
CREATE PROCEDURE dbo.USP_SysCheckExistsData
    @_Master_Field nvarchar(128),
    @_Value_Field nvarchar(255),
    @_IdKey_Company int
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @n int = 0, @v nvarchar(255) = @_Value_Field, @c int = @_IdKey_Company;
    IF ISNULL(@v, N'') = N''
    BEGIN
        SELECT @n AS CountData;
        RETURN;
    END
    IF @_Master_Field = N'Id'
        SET @n = (SELECT COUNT(*) FROM dbo.Gdm_Nhan_Vien WHERE IdKey_Company = @c AND (Id_Bphan = @v OR Id_Cvu = @v))
               + (SELECT COUNT(*) FROM dbo.Gdm_Doi_Tac WHERE IdKey_Company = @c AND (Id_Cvu = @v OR Id_Dtuong = @v))
               + (SELECT COUNT(*) FROM dbo.Gdm_Dau_Xe WHERE IdKey_Company = @c AND Id_Lai_Xe = @v)
               + (SELECT COUNT(*) FROM dbo.Gdm_Doi_Tuong WHERE IdKey_Company = @c AND Id_Nvien_Kdoanh = @v)
               + (SELECT COUNT(*) FROM dbo.Gps_Tour WHERE IdKey_Company = @c AND (Id_Dtuong = @v OR Id_Nvien_Dhanh = @v))
               -- a route is kept on tour lines by its code
               + (SELECT COUNT(*) FROM dbo.Gps_Tour AS t INNER JOIN dbo.Gdm_Tuyen_Duong AS r
                    ON r.IdKey_Company = t.IdKey_Company AND r.Ma_Tuyen = t.Ma_Tuyen
                  WHERE t.IdKey_Company = @c AND r.Id = @v);
    ELSE IF @_Master_Field = N'Ma_Tien_Te'
        SET @n = (SELECT COUNT(*) FROM dbo.Ght_Company WHERE IdKey = @c AND Ma_Tien_Te = @v);
    ELSE IF @_Master_Field = N'Ma_Tuyen'
        SET @n = (SELECT COUNT(*) FROM dbo.Gps_Tour WHERE IdKey_Company = @c AND Ma_Tuyen = @v);
    SELECT @n AS CountData;
END
GO

-- Rows of @Table_Name (the company's) a list row can be merged into: every row but @Code_Old, as
-- Ma (the @Field_Code value) and Ten (the @Field_Name value). An unknown table or column gives
-- no row.
CREATE PROCEDURE dbo.USP_GetMergerList
    @Table_Name sysname,
    @IdKey_Company int,
    @Code_Old nvarchar(255),
    @Field_Code sysname,
    @Field_Name sysname
AS
BEGIN
    SET NOCOUNT ON;
    CREATE TABLE #Merger (Ma nvarchar(255), Ten nvarchar(255));
    IF OBJECT_ID(N'dbo.' + QUOTENAME(@Table_Name), N'U') IS NOT NULL
       AND COL_LENGTH(N'dbo.' + QUOTENAME(@Table_Name), @Field_Code) IS NOT NULL
       AND COL_LENGTH(N'dbo.' + QUOTENAME(@Table_Name), @Field_Name) IS NOT NULL
    BEGIN
        DECLARE @sql nvarchar(max) = N'SELECT ' + QUOTENAME(@Field_Code) + N', ' + QUOTENAME(@Field_Name)
            + N' FROM dbo.' + QUOTENAME(@Table_Name)
            + N' WHERE IdKey_Company = @c AND ' + QUOTENAME(@Field_Code) + N' <> @old';
        INSERT #Merger (Ma, Ten)
        EXEC sp_executesql @sql, N'@c int, @old nvarchar(255)', @c = @IdKey_Company, @old = @Code_Old;
    END
    SELECT Ma, Ten FROM #Merger ORDER BY Ten;
END
GO

-- Moves every reference of the company from one list row to another before the old row is
-- deleted. Each value may be given as the row's Id or as its @_Master_Field value (a code).
CREATE PROCEDURE dbo.USP_SysMergeCode
    @_Master_Table sysname,
    @_Master_Field sysname,
    @_OldValue nvarchar(255),
    @_NewValue nvarchar(255),
    @_IdKey_Company int
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @c int = @_IdKey_Company, @old nvarchar(255), @new nvarchar(255), @newName nvarchar(255);
    IF @_Master_Table = N'Gdm_Bo_Phan'
    BEGIN
        SELECT @old = Id FROM dbo.Gdm_Bo_Phan WHERE IdKey_Company = @c AND Id = @_OldValue;
        SELECT @new = Id FROM dbo.Gdm_Bo_Phan WHERE IdKey_Company = @c AND Id = @_NewValue;
        UPDATE dbo.Gdm_Nhan_Vien SET Id_Bphan = @new WHERE IdKey_Company = @c AND Id_Bphan = @old AND @new IS NOT NULL;
    END
    ELSE IF @_Master_Table = N'Gdm_Chuc_Vu'
    BEGIN
        SELECT @old = Id FROM dbo.Gdm_Chuc_Vu WHERE IdKey_Company = @c AND Id = @_OldValue;
        SELECT @new = Id FROM dbo.Gdm_Chuc_Vu WHERE IdKey_Company = @c AND Id = @_NewValue;
        UPDATE dbo.Gdm_Nhan_Vien SET Id_Cvu = @new WHERE IdKey_Company = @c AND Id_Cvu = @old AND @new IS NOT NULL;
        UPDATE dbo.Gdm_Doi_Tac SET Id_Cvu = @new WHERE IdKey_Company = @c AND Id_Cvu = @old AND @new IS NOT NULL;
    END
    ELSE IF @_Master_Table = N'Gdm_Doi_Tuong'
    BEGIN
        SELECT @old = Id FROM dbo.Gdm_Doi_Tuong WHERE IdKey_Company = @c AND (Id = @_OldValue OR Ma_Doi_Tuong = @_OldValue);
        SELECT @new = Id FROM dbo.Gdm_Doi_Tuong WHERE IdKey_Company = @c AND (Id = @_NewValue OR Ma_Doi_Tuong = @_NewValue);
        UPDATE dbo.Gdm_Doi_Tac SET Id_Dtuong = @new WHERE IdKey_Company = @c AND Id_Dtuong = @old AND @new IS NOT NULL;
        UPDATE dbo.Gps_Tour SET Id_Dtuong = @new WHERE IdKey_Company = @c AND Id_Dtuong = @old AND @new IS NOT NULL;
    END
    ELSE IF @_Master_Table = N'Gdm_Nhan_Vien'
    BEGIN
        SELECT @old = Id FROM dbo.Gdm_Nhan_Vien WHERE IdKey_Company = @c AND (Id = @_OldValue OR Ma_Nhan_Vien = @_OldValue);
        SELECT @new = Id FROM dbo.Gdm_Nhan_Vien WHERE IdKey_Company = @c AND (Id = @_NewValue OR Ma_Nhan_Vien = @_NewValue);
        UPDATE dbo.Gdm_Dau_Xe SET Id_Lai_Xe = @new WHERE IdKey_Company = @c AND Id_Lai_Xe = @old AND @new IS NOT NULL;
        UPDATE dbo.Gdm_Doi_Tuong SET Id_Nvien_Kdoanh = @new WHERE IdKey_Company = @c AND Id_Nvien_Kdoanh = @old AND @new IS NOT NULL;
        UPDATE dbo.Gps_Tour SET Id_Nvien_Dhanh = @new WHERE IdKey_Company = @c AND Id_Nvien_Dhanh = @old AND @new IS NOT NULL;
    END
    ELSE IF @_Master_Table = N'Gdm_Tuyen_Duong'
    BEGIN
        SELECT @old = Ma_Tuyen FROM dbo.Gdm_Tuyen_Duong WHERE IdKey_Company = @c AND (Id = @_OldValue OR Ma_Tuyen = @_OldValue);
        SELECT @new = Ma_Tuyen, @newName = Ten_Tuyen FROM dbo.Gdm_Tuyen_Duong WHERE IdKey_Company = @c AND (Id = @_NewValue OR Ma_Tuyen = @_NewValue);
        UPDATE dbo.Gps_Tour SET Ma_Tuyen = @new, Ten_Tuyen = @newName WHERE IdKey_Company = @c AND Ma_Tuyen = @old AND @new IS NOT NULL;
    END
    ELSE IF @_Master_Table = N'Gdm_Tien_Te'
    BEGIN
        SELECT @old = Ma_Tien_Te FROM dbo.Gdm_Tien_Te WHERE IdKey_Company = @c AND (Id = @_OldValue OR Ma_Tien_Te = @_OldValue);
        SELECT @new = Ma_Tien_Te FROM dbo.Gdm_Tien_Te WHERE IdKey_Company = @c AND (Id = @_NewValue OR Ma_Tien_Te = @_NewValue);
        UPDATE dbo.Ght_Company SET Ma_Tien_Te = @new WHERE IdKey = @c AND Ma_Tien_Te = @old AND @new IS NOT NULL;
    END
    -- Partner contacts, customer sources, vehicles and task types are referenced by no other row.
END
GO

-- Gives a new company its defaults: the template currencies and the template settings
-- (Gtm_VariableList, IsSystem = 0). Rows the company already has are kept, so it can run twice.
-- Returns the number of rows added (NOCOUNT stays off: the caller reads ExecuteNonQuery).
CREATE PROCEDURE dbo.USP_GetDataListDefault
    @IdKey_Company int,
    @IdKey_Account int,
    @StrCulture nvarchar(20) = NULL
AS
BEGIN
    INSERT dbo.Gdm_Tien_Te (Id, IdKey_Company, Ma_Tien_Te, Ten_Tien_Te, Ty_Gia, Ghi_Chu, CreatedBy, ModifiedBy, IsActive)
    SELECT CAST(NEWID() AS nvarchar(50)), @IdKey_Company, t.Ma_Tien_Te, t.Ten_Tien_Te, t.Ty_Gia, t.Ghi_Chu, @IdKey_Account, -1, 1
    FROM dbo.Gdm_Tien_Te AS t
    WHERE t.IdKey_Company = 0 AND @IdKey_Company > 0
      AND NOT EXISTS (SELECT 1 FROM dbo.Gdm_Tien_Te AS x WHERE x.IdKey_Company = @IdKey_Company AND x.Ma_Tien_Te = t.Ma_Tien_Te);

    INSERT dbo.Ght_VariableList (IdKey_Company, Id, Id_Parent, Key_Command, ObjValue, Key_Order, Title, Description,
                                 IsParent, IsActive, PicNormal, PicActive, ObjFormat, FieldDisplay, TableNameType, ObjType, SelectedName)
    SELECT @IdKey_Company, g.Id, g.Id_Parent, g.Key_Command, g.ObjValue, g.Key_Order, g.Title, g.Description,
           g.IsParent, g.IsActive, g.PicNormal, g.PicActive, g.ObjFormat, g.FieldDisplay, g.TableNameType, g.ObjType, g.SelectedName
    FROM dbo.Gtm_VariableList AS g
    WHERE g.IsSystem = 0 AND @IdKey_Company > 0
      AND NOT EXISTS (SELECT 1 FROM dbo.Ght_VariableList AS x WHERE x.IdKey_Company = @IdKey_Company AND x.Id = g.Id);
END
GO

/* ============================================================================================
   9. Seed rows the code depends on
   ============================================================================================ */

INSERT dbo.Ght_Language (Culture, DisplayName) VALUES
    (N'vi-VN', N'Tiếng Việt'),
    (N'en-US', N'English');

-- Ids are the values of BridetraEnumRole: 1 = administrator.
INSERT dbo.Ght_Role (Id, Ten_Role, Ghi_Chu) VALUES
    (N'1', N'Quản trị', N'Quản trị hệ thống, người dùng và công ty'),
    (N'2', N'Người dùng', N'Sử dụng các chức năng được phân quyền');

-- Categories. LOAI_THOIGIAN_LOC Ids are numbers the period filters compute with (1 week,
-- 2 month, 3 quarter, 4 year, 9 everything, 10 free range). The Id of a PHANLOAI_FORMATNUMBER or
-- PHANLOAI_NUMBERTOSTRING row is the format itself, stored in the settings.
INSERT dbo.Gdm_Phan_Loai (Ma_Nhom_Phan_Loai, Id, Ten_Loai, Stt_Sap_Xep, IsTimerOption) VALUES
    (N'LOAI_THOIGIAN_LOC', N'1', N'Tuần này', 1, 0),
    (N'LOAI_THOIGIAN_LOC', N'2', N'Tháng này', 2, 0),
    (N'LOAI_THOIGIAN_LOC', N'3', N'Quý này', 3, 0),
    (N'LOAI_THOIGIAN_LOC', N'4', N'Năm nay', 4, 0),
    (N'LOAI_THOIGIAN_LOC', N'9', N'Tất cả', 9, 0),
    (N'LOAI_THOIGIAN_LOC', N'10', N'Tùy chọn', 10, 1),
    (N'LOAI_KHACHHANG', N'1', N'Khách lẻ', 1, 0),
    (N'LOAI_KHACHHANG', N'2', N'Doanh nghiệp', 2, 0),
    (N'LOAI_KHACHHANG', N'3', N'Đại lý du lịch', 3, 0),
    (N'LOAI_DAU_VIEC', N'1', N'Công việc nội bộ', 1, 0),
    (N'LOAI_DAU_VIEC', N'2', N'Chăm sóc khách hàng', 2, 0),
    (N'LOAI_XE', N'4', N'Xe 4 chỗ', 1, 0),
    (N'LOAI_XE', N'7', N'Xe 7 chỗ', 2, 0),
    (N'LOAI_XE', N'16', N'Xe 16 chỗ', 3, 0),
    (N'LOAI_XE', N'29', N'Xe 29 chỗ', 4, 0),
    (N'LOAI_XE', N'45', N'Xe 45 chỗ', 5, 0),
    (N'LOAI_XENHA_CTV', N'1', N'Xe công ty', 1, 0),
    (N'LOAI_XENHA_CTV', N'2', N'Xe cộng tác viên', 2, 0),
    (N'PHANLOAI_FORMATNUMBER', N'{0:#,##0}', N'1,234', 1, 0),
    (N'PHANLOAI_FORMATNUMBER', N'{0:#,##0.0}', N'1,234.5', 2, 0),
    (N'PHANLOAI_FORMATNUMBER', N'{0:#,##0.00}', N'1,234.56', 3, 0),
    (N'PHANLOAI_FORMATNUMBER', N'{0:#,##0.000}', N'1,234.567', 4, 0),
    (N'PHANLOAI_NUMBERTOSTRING', N'{0:N0}', N'Số nguyên (1,234)', 1, 0),
    (N'PHANLOAI_NUMBERTOSTRING', N'{0:N2}', N'Hai số lẻ (1,234.56)', 2, 0),
    (N'LOAI_THUE_NHA_THAU', N'1', N'Facebook', 1, 0),
    (N'LOAI_THUE_NHA_THAU', N'2', N'TikTok', 2, 0),
    (N'LOAI_HOA_DON', N'1', N'Hóa đơn mua vào', 1, 0),
    (N'LOAI_HOA_DON', N'2', N'Hóa đơn bán ra', 2, 0),
    (N'LOAI_XUAT_PMKT', N'1', N'Bảng kê chi tiết chứng từ', 1, 0),
    (N'LOAI_THONG_TU', N'200', N'Thông tư 200/2014/TT-BTC', 1, 0),
    (N'LOAI_THONG_TU', N'133', N'Thông tư 133/2016/TT-BTC', 2, 0),
    (N'LOAI_THONG_TU', N'99', N'Thông tư 99/2025/TT-BTC', 3, 0),
    -- Export to accounting software: LOAI_BK_EXPORT the software (Ids dispatched by
    -- ExportPmktViewModel.GetWb_Export), LOAI_BK_EXPORT_<Id> its layouts (Ids of each GetWb_*).
    (N'LOAI_BK_EXPORT', N'1', N'MISA SME', 1, 0),
    (N'LOAI_BK_EXPORT', N'2', N'Fast Accounting', 2, 0),
    (N'LOAI_BK_EXPORT', N'3', N'MISA SME 2017', 3, 0),
    (N'LOAI_BK_EXPORT', N'4', N'MISA AMIS', 4, 0),
    (N'LOAI_BK_EXPORT', N'5', N'G9 Accounting', 5, 0),
    (N'LOAI_BK_EXPORT', N'6', N'Fast Financial', 6, 0),
    (N'LOAI_BK_EXPORT', N'7', N'Bảng kê Bridetra', 7, 0),
    (N'LOAI_BK_EXPORT_1', N'0', N'Mua hàng giảm giá', 1, 0),
    (N'LOAI_BK_EXPORT_1', N'1', N'Mua dịch vụ', 2, 0),
    (N'LOAI_BK_EXPORT_1', N'2', N'Mua hàng không qua kho', 3, 0),
    (N'LOAI_BK_EXPORT_1', N'3', N'Mua hàng nhiều hóa đơn không qua kho', 4, 0),
    (N'LOAI_BK_EXPORT_1', N'4', N'Mua hàng qua kho', 5, 0),
    (N'LOAI_BK_EXPORT_1', N'5', N'Mua hàng nhiều hóa đơn qua kho', 6, 0),
    (N'LOAI_BK_EXPORT_1', N'6', N'Bán hàng', 7, 0),
    (N'LOAI_BK_EXPORT_2', N'0', N'Phiếu nhập mua hàng', 1, 0),
    (N'LOAI_BK_EXPORT_2', N'1', N'Phiếu nhập mua dịch vụ', 2, 0),
    (N'LOAI_BK_EXPORT_2', N'2', N'Hóa đơn bán hàng kiêm phiếu xuất', 3, 0),
    (N'LOAI_BK_EXPORT_2', N'3', N'Hóa đơn bán dịch vụ', 4, 0),
    (N'LOAI_BK_EXPORT_3', N'1', N'Mua hàng nhiều hóa đơn qua kho', 1, 0),
    (N'LOAI_BK_EXPORT_3', N'0', N'Mua dịch vụ', 2, 0),
    (N'LOAI_BK_EXPORT_3', N'2', N'Bán hàng', 3, 0),
    (N'LOAI_BK_EXPORT_4', N'0', N'Mua hàng qua kho', 1, 0),
    (N'LOAI_BK_EXPORT_4', N'2', N'Mua dịch vụ', 2, 0),
    (N'LOAI_BK_EXPORT_4', N'1', N'Bán hàng', 3, 0),
    (N'LOAI_BK_EXPORT_5', N'0', N'Bán hàng', 1, 0),
    (N'LOAI_BK_EXPORT_5', N'2', N'Bán dịch vụ', 2, 0),
    (N'LOAI_BK_EXPORT_5', N'3', N'Mua hàng', 3, 0),
    (N'LOAI_BK_EXPORT_5', N'4', N'Mua dịch vụ', 4, 0),
    (N'LOAI_BK_EXPORT_5', N'5', N'Phiếu thu', 5, 0),
    (N'LOAI_BK_EXPORT_5', N'6', N'Phiếu chi', 6, 0),
    (N'LOAI_BK_EXPORT_5', N'7', N'Báo có', 7, 0),
    (N'LOAI_BK_EXPORT_5', N'8', N'Báo nợ', 8, 0),
    (N'LOAI_BK_EXPORT_5', N'9', N'Chứng từ chung', 9, 0),
    (N'LOAI_BK_EXPORT_6', N'0', N'Hóa đơn', 1, 0),
    (N'LOAI_BK_EXPORT_6', N'1', N'Phiếu thu', 2, 0),
    (N'LOAI_BK_EXPORT_6', N'2', N'Phiếu chi', 3, 0),
    (N'LOAI_BK_EXPORT_6', N'3', N'Báo có', 4, 0),
    (N'LOAI_BK_EXPORT_6', N'4', N'Báo nợ', 5, 0),
    (N'LOAI_BK_EXPORT_6', N'5', N'Phiếu kế toán khác', 6, 0),
    (N'LOAI_BK_EXPORT_7', N'0', N'Bảng kê mẫu 1', 1, 0),
    (N'LOAI_BK_EXPORT_7', N'1', N'Bảng kê mẫu 2', 2, 0),
    (N'LOAI_BK_EXPORT_7', N'2', N'Phụ lục giảm thuế GTGT (NQ 101/2023/QH15)', 3, 0),
    (N'LOAI_BK_EXPORT_7', N'3', N'Phụ lục giảm thuế GTGT (NĐ 142): mua vào', 4, 0),
    (N'LOAI_BK_EXPORT_7', N'4', N'Phụ lục giảm thuế GTGT (NĐ 142): bán ra', 5, 0);

-- Template currencies (company 0), copied to each new company.
INSERT dbo.Gdm_Tien_Te (Id, IdKey_Company, Ma_Tien_Te, Ten_Tien_Te, Ty_Gia, CreatedBy) VALUES
    (N'TEMPLATE-VND', 0, N'VND', N'Việt Nam đồng', 1, -1),
    (N'TEMPLATE-USD', 0, N'USD', N'Đô la Mỹ', 1, -1),
    (N'TEMPLATE-EUR', 0, N'EUR', N'Euro', 1, -1);

-- Settings template of a company (IsSystem = 0): one group of number formats whose values are
-- Ids of the PHANLOAI_FORMATNUMBER / PHANLOAI_NUMBERTOSTRING categories. PicNormal/PicActive are
-- files under Bridetra.DrareTia;component/Pictures/.
INSERT dbo.Gtm_VariableList (Id, Id_Parent, Key_Command, ObjValue, Key_Order, Title, IsParent, IsSystem,
                             PicNormal, PicActive, FieldDisplay, TableNameType, ObjType, SelectedName) VALUES
    (N'1', N'-1', N'', NULL, 1, N'Định dạng số', 1, 0, N'setting_format.png', N'setting_format_active.png', NULL, NULL, NULL, NULL),
    (N'101', N'1', N'PubStrFormatAmount', N'{0:#,##0}', 1, N'Số lượng', 0, 0, NULL, NULL, N'Ten_Loai', N'PHANLOAI_FORMATNUMBER', N'ComboBox', N'SelectedFormatAmount'),
    (N'102', N'1', N'PubStrFormatCurrency', N'{0:#,##0}', 2, N'Số tiền', 0, 0, NULL, NULL, N'Ten_Loai', N'PHANLOAI_FORMATNUMBER', N'ComboBox', N'SelectedFormatCurrency'),
    (N'103', N'1', N'PubStrFormatForeignCurrency', N'{0:#,##0.00}', 3, N'Số tiền ngoại tệ', 0, 0, NULL, NULL, N'Ten_Loai', N'PHANLOAI_FORMATNUMBER', N'ComboBox', N'SelectedFormatForeignCurrency'),
    (N'104', N'1', N'PubStrFormatExchangeRate', N'{0:#,##0}', 4, N'Tỷ giá', 0, 0, NULL, NULL, N'Ten_Loai', N'PHANLOAI_FORMATNUMBER', N'ComboBox', N'SelectedExchangeRate'),
    (N'105', N'1', N'PubStrNumberFormatVnd', N'{0:N0}', 5, N'Hiển thị số (VND)', 0, 0, NULL, NULL, N'Ten_Loai', N'PHANLOAI_FORMATNUMBER', N'ComboBox', N'SelectedNumToStrVnd'),
    (N'106', N'1', N'PubStrNumberFormatOther', N'{0:N2}', 6, N'Hiển thị số (ngoại tệ)', 0, 0, NULL, NULL, N'Ten_Loai', N'PHANLOAI_FORMATNUMBER', N'ComboBox', N'SelectedNumToStrOther');

-- Program-wide settings (IsSystem = 1), read at start-up: colours of the panels, grids and mail
-- states, the addresses the notices open (this machine until set on installation) and the
-- mailbox domain.
INSERT dbo.Gtm_VariableList (Id, Id_Parent, Key_Command, ObjValue, Key_Order, Title, IsParent, IsSystem, ObjType) VALUES
    (N'90', N'-1', N'', NULL, 90, N'Hệ thống', 1, 1, NULL),
    (N'901', N'90', N'PubColorGridSelectedRow', N'#FFCCE8FF', 1, N'Màu dòng được chọn', 0, 1, N'ColorPicker'),
    (N'902', N'90', N'PubColorPanelGroupEnable', N'#FF1E3A5F', 2, N'Màu nhóm chức năng', 0, 1, N'ColorPicker'),
    (N'903', N'90', N'PubColorPanelItemEnable', N'#FF000000', 3, N'Màu chức năng', 0, 1, N'ColorPicker'),
    (N'904', N'90', N'PubColorPanelDisable', N'#FF9E9E9E', 4, N'Màu chức năng bị khóa', 0, 1, N'ColorPicker'),
    (N'905', N'90', N'PubBackColorEmailValid', N'#FFFFFFFF', 5, N'Nền: email hợp lệ', 0, 1, N'ColorPicker'),
    (N'906', N'90', N'PubForeColorEmailValid', N'#FF000000', 6, N'Chữ: email hợp lệ', 0, 1, N'ColorPicker'),
    (N'907', N'90', N'PubBackColorNotXmlFile', N'#FFFFF3E0', 7, N'Nền: không có tệp XML', 0, 1, N'ColorPicker'),
    (N'908', N'90', N'PubForeColorNotXmlFile', N'#FFE65100', 8, N'Chữ: không có tệp XML', 0, 1, N'ColorPicker'),
    (N'909', N'90', N'PubBackColorEmailNotIdentity', N'#FFFFEBEE', 9, N'Nền: email chưa xác định', 0, 1, N'ColorPicker'),
    (N'910', N'90', N'PubForeColorEmailNotIdentity', N'#FFC62828', 10, N'Chữ: email chưa xác định', 0, 1, N'ColorPicker'),
    (N'911', N'90', N'PubBackColorInvoiceNotValid', N'#FFFCE4EC', 11, N'Nền: hóa đơn không hợp lệ', 0, 1, N'ColorPicker'),
    (N'912', N'90', N'PubForeColorInvoiceNotValid', N'#FFAD1457', 12, N'Chữ: hóa đơn không hợp lệ', 0, 1, N'ColorPicker'),
    (N'913', N'90', N'PubBackColorEmailNotSearch', N'#FFF5F5F5', 13, N'Nền: email chưa tra cứu', 0, 1, N'ColorPicker'),
    (N'914', N'90', N'PubForeColorEmailNotSearch', N'#FF757575', 14, N'Chữ: email chưa tra cứu', 0, 1, N'ColorPicker'),
    (N'921', N'90', N'PubConstLinkUpgrade', N'http://localhost/', 21, N'Trang nâng cấp', 0, 1, N'TextBox'),
    (N'922', N'90', N'PubConstLinkSupport', N'http://localhost/', 22, N'Trang hỗ trợ', 0, 1, N'TextBox'),
    (N'923', N'90', N'PubConstLinkZalo', N'http://localhost/', 23, N'Trang Zalo', 0, 1, N'TextBox'),
    (N'924', N'90', N'PubConstDataPolicy', N'http://localhost/', 24, N'Chính sách dữ liệu', 0, 1, N'TextBox'),
    (N'925', N'90', N'PubConstLinkTermsPartner', N'http://localhost/', 25, N'Điều khoản đối tác', 0, 1, N'TextBox'),
    (N'926', N'90', N'PubConstLinkServer', N'http://localhost/', 26, N'Máy chủ hóa đơn', 0, 1, N'TextBox'),
    -- The domain of the companies' invoice mailboxes (name@domain); a placeholder until set on installation.
    (N'927', N'90', N'PubDomainEmailReceivedEmail', N'example.com', 27, N'Tên miền email nhận hóa đơn', 0, 1, N'TextBox');

-- The products offered after log-in. Both keep their data in this database; the connection
-- values are those of DataProvider's built-in string (set the password on installation).
INSERT dbo.Ght_SanPham (Id, Ten_San_Pham, Mo_Ta, Image_Cover, Link_Video, ServerName, DbName, [User], [Password], InSecurity, Stt_Sap_Xep) VALUES
    (N'DRARETIA', N'Bridetra DrareTia', N'Quản lý hóa đơn điện tử: tải, kiểm tra và kết xuất hóa đơn.', N'cover_draretia.png', N'', N'(local)\BRIDETRA', N'ZalneVia', N'zalnevia', N'<password>', N'false', 1),
    (N'ZALNEVIA', N'Bridetra ZalneVia', N'Quản lý khách hàng và tour.', N'cover_zalnevia.png', N'', N'(local)\BRIDETRA', N'ZalneVia', N'zalnevia', N'<password>', N'false', 2);

-- Report groups and the catalogue reports of this suite's lists. Group 0 holds no report of its
-- own: it lists the company's favourites (Ght_ReportByCom.IsFavorite) out of every group.
INSERT dbo.Ght_ReportGroup (Stt_Nhom, Ten_Nhom, Ten_Nhom_Ngan, Ten_Nhom_English, Ten_Nhom_Ngan_English) VALUES
    (0, N'Báo cáo yêu thích', N'Yêu thích', N'Favourite reports', N'Favourites'),
    (1, N'Báo cáo danh mục', N'Danh mục', N'Catalogue reports', N'Catalogues');
INSERT dbo.Ght_Report (Stt_Nhom, Str_Key, Ten_Bc, Tieu_De) VALUES
    (1, N'rep_DanhMucDoiTuong', N'Danh mục khách hàng', N'DANH MỤC KHÁCH HÀNG'),
    (1, N'rep_DanhMucNguonKhach', N'Danh mục nguồn khách', N'DANH MỤC NGUỒN KHÁCH'),
    (1, N'rep_DanhMucTienTe', N'Danh mục tiền tệ', N'DANH MỤC TIỀN TỆ');

-- Menus and side panel of the ZalneVia main window. Key_Command names a command of
-- MainCrmViewModel (ZalneVia) or MainViewModel (DrareTia, which checks the plan of its functions
-- by these rows). Business functions are not in the Starter plan and are disabled when the
-- licence has run out; system and account functions stay open.
INSERT dbo.Ght_Menu (IdKey, Id, Id_Parent_Menu, Id_Parent_Panel, Key_Command, Title_Short,
                     IsMenu, IsPanel, IsParent, IsOpen, IsItem, IsItemReport,
                     IsStarter, IsBasic, IsProfessional, IsAdvance, IsDisabled, Stt_Sap_Xep, Stt_Sap_Xep_Menu) VALUES
    (1, N'MNU_HETHONG', N'', N'', N'', N'Hệ thống', 1, 0, 1, 0, 0, 0, 1, 1, 1, 1, 0, 0, 1),
    (2, N'MNU_DANHMUC', N'', N'', N'', N'Danh mục', 1, 0, 1, 0, 0, 0, 0, 1, 1, 1, 1, 0, 2),
    (3, N'MNU_NGHIEPVU', N'', N'', N'', N'Nghiệp vụ', 1, 0, 1, 0, 0, 0, 0, 1, 1, 1, 1, 0, 3),
    (4, N'PNL_NGHIEPVU', N'', N'', N'', N'Nghiệp vụ', 0, 1, 1, 1, 0, 0, 0, 1, 1, 1, 1, 1, 0),
    (5, N'PNL_DANHMUC', N'', N'', N'', N'Danh mục', 0, 1, 1, 1, 0, 0, 0, 1, 1, 1, 1, 2, 0),
    (6, N'PNL_HETHONG', N'', N'', N'', N'Hệ thống', 0, 1, 1, 0, 0, 0, 1, 1, 1, 1, 0, 3, 0),
    (7, N'MNU_TROGIUP', N'', N'', N'', N'Trợ giúp', 1, 0, 1, 0, 0, 0, 1, 1, 1, 1, 0, 0, 7),
    (11, N'TOUR', N'MNU_NGHIEPVU', N'PNL_NGHIEPVU', N'TourViewCommand', N'Danh sách tour', 1, 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1),
    (21, N'DOI_TUONG', N'MNU_DANHMUC', N'PNL_DANHMUC', N'DoiTuongViewCommand', N'Khách hàng', 1, 1, 0, 0, 1, 0, 0, 1, 1, 1, 1, 21, 21),
    (22, N'DOI_TAC', N'MNU_DANHMUC', N'PNL_DANHMUC', N'DoiTacViewCommand', N'Người liên hệ', 1, 1, 0, 0, 1, 0, 0, 1, 1, 1, 1, 22, 22),
    (23, N'KHACH_HANG', N'MNU_DANHMUC', N'PNL_DANHMUC', N'KhachHangViewCommand', N'Hồ sơ khách hàng', 1, 1, 0, 0, 1, 0, 0, 1, 1, 1, 1, 23, 23),
    (24, N'NGUON_KHACH', N'MNU_DANHMUC', N'PNL_DANHMUC', N'NguonKhachViewCommand', N'Nguồn khách', 1, 1, 0, 0, 1, 0, 0, 1, 1, 1, 1, 24, 24),
    (25, N'TUYEN_DUONG', N'MNU_DANHMUC', N'PNL_DANHMUC', N'TuyenDuongViewCommand', N'Tuyến đường', 1, 1, 0, 0, 1, 0, 0, 1, 1, 1, 1, 25, 25),
    (26, N'DAU_XE', N'MNU_DANHMUC', N'PNL_DANHMUC', N'DauXeViewCommand', N'Đầu xe', 1, 1, 0, 0, 1, 0, 0, 1, 1, 1, 1, 26, 26),
    (27, N'NHAN_VIEN', N'MNU_DANHMUC', N'PNL_DANHMUC', N'NhanVienViewCommand', N'Nhân viên', 1, 1, 0, 0, 1, 0, 0, 1, 1, 1, 1, 27, 27),
    (28, N'BO_PHAN', N'MNU_DANHMUC', N'PNL_DANHMUC', N'BoPhanViewCommand', N'Bộ phận', 1, 1, 0, 0, 1, 0, 0, 1, 1, 1, 1, 28, 28),
    (29, N'CHUC_VU', N'MNU_DANHMUC', N'PNL_DANHMUC', N'ChucVuViewCommand', N'Chức vụ', 1, 1, 0, 0, 1, 0, 0, 1, 1, 1, 1, 29, 29),
    (30, N'DAU_VIEC', N'MNU_DANHMUC', N'PNL_DANHMUC', N'DauViecViewCommand', N'Đầu việc', 1, 1, 0, 0, 1, 0, 0, 1, 1, 1, 1, 30, 30),
    (31, N'TIEN_TE', N'MNU_DANHMUC', N'PNL_DANHMUC', N'TienTeViewCommand', N'Tiền tệ', 1, 1, 0, 0, 1, 0, 0, 1, 1, 1, 1, 31, 31),
    (32, N'BAO_CAO_DANH_MUC', N'MNU_DANHMUC', N'PNL_DANHMUC', N'BaoCaoViewCommand', N'Báo cáo danh mục', 1, 1, 0, 0, 0, 1, 0, 1, 1, 1, 1, 32, 32),
    (41, N'QUAN_LY_NGUOI_DUNG', N'MNU_HETHONG', N'PNL_HETHONG', N'QuanLyNguoiDungViewCommand', N'Quản lý người dùng', 1, 1, 0, 0, 0, 0, 1, 1, 1, 1, 0, 41, 41),
    (42, N'DANH_SACH_CONG_TY', N'MNU_HETHONG', N'PNL_HETHONG', N'DanhSachCongTyViewCommand', N'Danh sách công ty', 1, 1, 0, 0, 0, 0, 1, 1, 1, 1, 0, 42, 42),
    (43, N'THIET_LAP_HE_THONG', N'MNU_HETHONG', N'PNL_HETHONG', N'ThietLapHeThongViewCommand', N'Thiết lập hệ thống', 1, 1, 0, 0, 0, 0, 1, 1, 1, 1, 0, 43, 43),
    (44, N'NHAT_KY', N'MNU_HETHONG', N'PNL_HETHONG', N'EventLogViewCommand', N'Nhật ký sử dụng', 1, 1, 0, 0, 0, 0, 1, 1, 1, 1, 0, 44, 44),
    -- A DrareTia function (MainWindow's plan check finds it by Key_Command); no ZalneVia group.
    (51, N'ACCOUNT_AI', N'', N'', N'AccountAiViewCommand', N'Tài khoản AI', 1, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 51),
    (71, N'NGUOI_DUNG_HIEN_THOI', N'MNU_TROGIUP', N'', N'NguoiDungHienThoiCommand', N'Người dùng hiện thời', 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0, 71),
    (72, N'THONG_TIN_TAI_KHOAN', N'MNU_TROGIUP', N'', N'AccountDetailCommand', N'Thông tin tài khoản', 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0, 72),
    (73, N'DOI_MAT_KHAU', N'MNU_TROGIUP', N'', N'ChangePasswordCommand', N'Đổi mật khẩu', 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0, 73),
    (74, N'XAC_THUC_TAI_KHOAN', N'MNU_TROGIUP', N'', N'VerifyAccountCommand', N'Xác thực tài khoản', 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0, 74),
    (75, N'NANG_CAP', N'MNU_TROGIUP', N'', N'UpgradeCommand', N'Nâng cấp', 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0, 75),
    (76, N'DOI_TAC_BAN_HANG', N'MNU_TROGIUP', N'', N'EarningDetailCommand', N'Đối tác bán hàng', 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0, 76),
    (77, N'HUONG_DAN', N'MNU_TROGIUP', N'', N'HuongDanSuDungCommand', N'Hướng dẫn sử dụng', 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0, 78),
    (78, N'HO_TRO', N'MNU_TROGIUP', N'', N'HoTroSuDungCommand', N'Hỗ trợ sử dụng', 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0, 79),
    (79, N'ZALO', N'MNU_TROGIUP', N'', N'ZaloConnectCommand', N'Kết nối Zalo', 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0, 80),
    (80, N'DANG_XUAT', N'MNU_TROGIUP', N'', N'LogoutCommand', N'Đăng xuất', 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0, 81),
    -- Title_Short = PublicVariable.PubSeparatorReportName draws a separator.
    (90, N'SEP_TROGIUP', N'MNU_TROGIUP', N'', N'', N'Separator', 1, 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0, 77);
GO
