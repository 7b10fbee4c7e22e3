/*
 * Manages employee rows in dbo.Gdm_Nhan_Vien for the current company: listing and id lookup
 * through USP_GetListNhanVien, a code-uniqueness check, and insert, update and delete. Writes send
 * SQL with space-separated '@' placeholders through DataProvider.ExecuteNonQuery, which fills them
 * in order from an object array, so every array below mirrors its placeholder order exactly. Date
 * fields are turned into text with the composite format in
 * PublicVariable.PubStrDateTimeFormatToSave before being sent. The usual call order is
 * GetExistsModel_ByCode first, then InsertData or UpdateData.
 */
using Bridetra.ZalneVia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.ZalneVia.Model
{
    public class NhanVienModel
    {
        private static NhanVienModel instance;
        public NhanVienModel() { }
        /// <summary>
        /// Lazily built shared instance, returned on every later access.
        /// </summary>
        public static NhanVienModel Instance
        {
            get { if (instance == null) instance = new NhanVienModel(); return NhanVienModel.instance; }
            private set { NhanVienModel.instance = value; }
        }

        #region Method..

        public List<NhanVien> GetListModel()
        {
            List<NhanVien> listItem = new List<NhanVien>();
            // Unlike the other list readers, failures are caught and logged, so the caller gets an
            // empty or partly filled list instead of an exception.
            try
            {
                string query = string.Format("EXEC USP_GetListNhanVien @IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
                DataTable data = DataProvider.Instance.ExecuteQuery(query);
                foreach (DataRow item in data.Rows)
                {
                    NhanVien temp = new NhanVien(item);
                    listItem.Add(temp);
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
            return listItem;
        }

        public NhanVien GetItemModel_ById(string id)
        {
            NhanVien item = new NhanVien();
            // The procedure argument @Id receives the bound command parameter @Id. No match
            // returns the blank NhanVien from above; with several rows, the last one is returned.
            string query = string.Format("EXEC USP_GetListNhanVien @IdKey_Company = {0} , @Id = @Id", PublicVariable.PubIdCompanyCurrent);
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, new SqlParameter[] { new SqlParameter("@Id", id ?? "") });
            foreach (DataRow row in data.Rows)
            {
                item = new NhanVien(row);
            }
            return item;
        }

        /// <summary>
        /// Returns true when the code is free, meaning no other active row of the current company
        /// carries it. Passing id excludes that record, so an edit that keeps its own code still
        /// passes. For example, with "NV01" held by active row X, the call with id X counts 0 and
        /// returns true, while the call without id counts 1 and returns false.
        /// </summary>
        public bool GetExistsModel_ByCode(string ma_Code, string id = null)
        {
            string query = "";
            object[] parameter;
            if (id == null)
            {
                query = string.Format("SELECT COUNT(*) FROM dbo.Gdm_Nhan_Vien WHERE Ma_Nhan_Vien = @Ma_Nhan_Vien AND IdKey_Company = {0} AND IsActive = 1", PublicVariable.PubIdCompanyCurrent);
                parameter = new object[] { ma_Code ?? "" };
            }
            else
            {
                query = string.Format("SELECT COUNT(*) FROM dbo.Gdm_Nhan_Vien WHERE Ma_Nhan_Vien = @Ma_Nhan_Vien AND Id <> @Id  AND IdKey_Company = {0} AND IsActive = 1", PublicVariable.PubIdCompanyCurrent);
                // id needs no null guard because this branch runs only when it is non-null. The
                // order code then id matches @Ma_Nhan_Vien before @Id.
                parameter = new object[] { ma_Code ?? "", id };
            }
            // COUNT(*) comes back as a boxed Int32; any count above zero makes the method return
            // false.
            return (Int32)DataProvider.Instance.ExecuteScalar(query, parameter) > 0 ? false : true;
        }

        public bool InsertData(NhanVien item)
        {
            // Tokens such as "(Id," in the column list do not start with '@', so only the 27 value
            // placeholders after VALUES are bound.
            string query = "INSERT [dbo].[Gdm_Nhan_Vien] (Id, Ma_Nhan_Vien, Ten_Nhan_Vien, Ten_Nhan_Vien1, Nghe_Nghiep, Id_Cvu, Id_Bphan, Gioi_Tinh, Ngay_Sinh, Noi_Sinh, Dia_Chi, Dia_Chi1, Tel, Zalo, Email, So_Cccd, Ngay_Cap_Cccd, Noi_Cap_Cccd, So_Tk_Nh, Ngay_Vao_Cty, Ngay_Ra_Cty, Ngay_Ky_Hdld, Ma_So_Thue, Id_Loai1, Id_Loai2, Id_Loai3, Ghi_Chu, CreatedBy, ModifiedBy, IdKey_Company, IsActive) VALUES";
            query = query + " ( @Id ,";
            query = query + " @Ma_Nhan_Vien ,";
            query = query + " @Ten_Nhan_Vien ,";
            query = query + " @Ten_Nhan_Vien1 ,";
            query = query + " @Nghe_Nghiep ,";
            query = query + " @Id_Cvu ,";
            query = query + " @Id_Bphan ,";
            query = query + " @Gioi_Tinh ,";
            query = query + " @Ngay_Sinh ,";
            query = query + " @Noi_Sinh ,";
            query = query + " @Dia_Chi ,";
            query = query + " @Dia_Chi1 ,";
            query = query + " @Tel ,";
            query = query + " @Zalo ,";
            query = query + " @Email ,";
            query = query + " @So_Cccd ,";
            query = query + " @Ngay_Cap_Cccd ,";
            query = query + " @Noi_Cap_Cccd ,";
            query = query + " @So_Tk_Nh ,";
            query = query + " @Ngay_Vao_Cty ,";
            query = query + " @Ngay_Ra_Cty ,";
            query = query + " @Ngay_Ky_Hdld ,";
            query = query + " @Ma_So_Thue ,";
            query = query + " @Id_Loai1 ,";
            query = query + " @Id_Loai2 ,";
            query = query + " @Id_Loai3 ,";
            query = query + " @Ghi_Chu ,";
            // The four trailing values are literals: the current user as CreatedBy, -1 as
            // ModifiedBy, the current company and IsActive 1.
            query = query + string.Format(" {0},", PublicVariable.PubIdUserCurrent);
            query = query + string.Format(" {0},", -1);
            query = query + string.Format(" {0},", PublicVariable.PubIdCompanyCurrent);
            query = query + string.Format(" {0})", 1);
            // There are 27 entries in the same order as the placeholders. Id, Ma_Nhan_Vien,
            // Ten_Nhan_Vien, Id_Cvu, Id_Bphan, Tel and Id_Loai1 to Id_Loai3 are trimmed without a
            // null guard, so they must be set, or the call throws before any SQL runs. Optional
            // text becomes "" when null, and each null date is sent as "".
            object[] parameter = new object[]
            {
                item.Id.Trim(),
                item.Ma_Nhan_Vien.Trim(),
                item.Ten_Nhan_Vien.Trim(),
                (item.Ten_Nhan_Vien1 ?? "").Trim(),
                (item.Nghe_Nghiep ?? "").Trim(),
                item.Id_Cvu.Trim(),
                item.Id_Bphan.Trim(),
                (item.Gioi_Tinh ?? "").Trim(),
                item.Ngay_Sinh == null ? "" : string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Sinh),
                (item.Noi_Sinh ?? "").Trim(),
                (item.Dia_Chi ?? "").Trim(),
                (item.Dia_Chi1 ?? "").Trim(),
                item.Tel.Trim(),
                (item.Zalo ?? "").Trim(),
                (item.Email ?? "").Trim(),
                (item.So_Cccd ?? "").Trim(),
                item.Ngay_Cap_Cccd == null ? "" : string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Cap_Cccd),
                (item.Noi_Cap_Cccd ?? "").Trim(),
                (item.So_Tk_Nh ?? "").Trim(),
                item.Ngay_Vao_Cty == null ? "" : string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Vao_Cty),
                item.Ngay_Ra_Cty == null ? "" : string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Ra_Cty),
                item.Ngay_Ky_Hdld == null ? "" : string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Ky_Hdld),
                (item.Ma_So_Thue ?? "").Trim(),
                item.Id_Loai1.Trim(),
                item.Id_Loai2.Trim(),
                item.Id_Loai3.Trim(),
                (item.Ghi_Chu ?? "").Trim()
            };
            // The text is logged here and logged again inside ExecuteNonQuery.
            BridetraLibrary.CreateLogFile(query);
            return DataProvider.Instance.ExecuteNonQuery(query, parameter) > 0 ? true : false;
        }

        public bool UpdateData(NhanVien item)
        {
            // Sets every data column and ModifiedBy, but leaves CreatedBy, IdKey_Company and
            // IsActive untouched; rows are matched by Id alone.
            string query = "UPDATE [dbo].[Gdm_Nhan_Vien] ";
            query = query + "SET Ma_Nhan_Vien = @Ma_Nhan_Vien";
            query = query + " , Ten_Nhan_Vien = @Ten_Nhan_Vien";
            query = query + " , Ten_Nhan_Vien1 = @Ten_Nhan_Vien1";
            query = query + " , Nghe_Nghiep = @Nghe_Nghiep";
            query = query + " , Id_Cvu = @Id_Cvu";
            query = query + " , Id_Bphan = @Id_Bphan";
            query = query + " , Gioi_Tinh = @Gioi_Tinh";
            query = query + " , Ngay_Sinh = @Ngay_Sinh";
            query = query + " , Noi_Sinh = @Noi_Sinh";
            query = query + " , Dia_Chi = @Dia_Chi";
            query = query + " , Dia_Chi1 = @Dia_Chi1";
            query = query + " , Tel = @Tel";
            query = query + " , Zalo = @Zalo";
            query = query + " , Email = @Email";
            query = query + " , So_Cccd = @So_Cccd";
            query = query + " , Ngay_Cap_Cccd = @Ngay_Cap_Cccd";
            query = query + " , Noi_Cap_Cccd = @Noi_Cap_Cccd";
            query = query + " , So_Tk_Nh = @So_Tk_Nh";
            query = query + " , Ngay_Vao_Cty = @Ngay_Vao_Cty";
            query = query + " , Ngay_Ra_Cty = @Ngay_Ra_Cty";
            query = query + " , Ngay_Ky_Hdld = @Ngay_Ky_Hdld";
            query = query + " , Ma_So_Thue = @Ma_So_Thue";
            query = query + " , Id_Loai1 = @Id_Loai1";
            query = query + " , Id_Loai2 = @Id_Loai2";
            query = query + " , Id_Loai3 = @Id_Loai3";
            query = query + " , Ghi_Chu = @Ghi_Chu";
            query = query + string.Format(" , ModifiedBy = {0}", PublicVariable.PubIdUserCurrent);
            query = query + " WHERE Id = @Id";
            // There are 26 SET values followed by Id, matching the placeholder order. Every text
            // field is trimmed without a null check, so all must be non-null here. Dates are
            // always formatted, even when absent, unlike InsertData's "" substitution.
            object[] parameter = new object[]
            {
                item.Ma_Nhan_Vien.Trim(),
                item.Ten_Nhan_Vien.Trim(),
                item.Ten_Nhan_Vien1.Trim(),
                item.Nghe_Nghiep.Trim(),
                item.Id_Cvu.Trim(),
                item.Id_Bphan.Trim(),
                item.Gioi_Tinh.Trim(),
                string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Sinh),
                item.Noi_Sinh.Trim(),
                item.Dia_Chi.Trim(),
                item.Dia_Chi1.Trim(),
                item.Tel.Trim(),
                item.Zalo.Trim(),
                item.Email.Trim(),
                item.So_Cccd.Trim(),
                string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Cap_Cccd),
                item.Noi_Cap_Cccd.Trim(),
                item.So_Tk_Nh.Trim(),
                string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Vao_Cty),
                string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Ra_Cty),
                string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Ky_Hdld),
                item.Ma_So_Thue.Trim(),
                item.Id_Loai1.Trim(),
                item.Id_Loai2.Trim(),
                item.Id_Loai3.Trim(),
                item.Ghi_Chu.Trim(),
                item.Id.Trim()
            };
            BridetraLibrary.CreateLogFile(query);
            return DataProvider.Instance.ExecuteNonQuery(query, parameter) > 0 ? true : false;
        }

        public bool DeleteData(string id)
        {
            // Only rows of the current company are deleted; the result is true when at least one
            // row was removed.
            string query = string.Format("DELETE FROM dbo.Gdm_Nhan_Vien WHERE Id = @Id AND IdKey_Company= {0}", PublicVariable.PubIdCompanyCurrent);
            return DataProvider.Instance.ExecuteNonQuery(query, new object[] { id ?? "" }) > 0 ? true : false;
        }

        #endregion Method..
    }
}
