/*
 * Reads and writes tour records for the current company. Each row of the Gps_Tour table holds one
 * detail line (TourCt) together with copies of its tour header (Tour) fields. Reads call the
 * USP_GetListTour and USP_GetListTourCt procedures and turn each returned DataRow into a DTO, or
 * run COUNT queries against View_Tour and Gps_Tour. Writes are built as SQL text by string
 * formatting, with EscapeSql applied to text values, and every statement is limited to
 * PublicVariable.PubIdCompanyCurrent except the UPDATE, which matches on Id alone.
 * InsertUpdateData drives a save: it picks the lines to keep, inserts or updates each one after an
 * existence check, then deletes the tour's rows that were left out.
 */
using Bridetra.ZalneVia.DTO;
using Bridetra.Resource;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Bridetra.ZalneVia.Model
{
    /// <summary>
    /// Holds no instance state apart from the static singleton. Every method reads the current
    /// company and user from PublicVariable and goes through DataProvider.Instance, so the shared
    /// Instance and a directly constructed object behave the same.
    /// </summary>
    public class TourModel
    {
        private static TourModel instance;

        public static TourModel Instance
        {
            // Created on first read and reused after that. The private setter is the only other
            // way to replace it, and nothing in this class calls it.
            get { if (instance == null) instance = new TourModel(); return instance; }
            private set { instance = value; }
        }

        #region Model
        public TourModel() { }

        /// <summary>
        /// Doubles each apostrophe so the text can sit between the single quotes of an SQL literal,
        /// e.g. it's becomes it''s. Any object is turned into text with ToString first. Null stays
        /// null, and string.Format later renders that null as an empty string, so a null field is
        /// written as N''.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Builds one Tour per row the procedure returns, in the procedure's order. A failing query
        /// is logged and the rows read so far are returned, so callers get an empty or partial list
        /// instead of an exception.
        /// </summary>
        public List<Tour> GetListModel()
        {
            var list = new List<Tour>();
            try
            {
                // The company id is placed unquoted, so it is passed to the procedure as a bare
                // literal.
                string query = string.Format("EXEC USP_GetListTour @IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
                foreach (DataRow item in DataProvider.Instance.ExecuteQuery(query).Rows)
                {
                    var model = new Tour(item);
                    list.Add(model);
                }
            }
            catch (Exception ex)
            {
                Lib.BridetraLibrary.CreateLogFile(ex.ToString());
            }
            return list;
        }

        /// <summary>
        /// Rebuilds tour headers from detail lines already in memory and makes no database call.
        /// Lines are grouped by Code_Doan, and each group becomes one Tour.
        /// </summary>
        public List<Tour> GetListModel_ByListTourCt(ObservableCollection<TourCt> listTourCt)
        {
            // Money fields are summed over the group. Every other field takes the group's maximum
            // under the default comparer, so a boolean such as Huy_Tour is true if any line has it
            // set. Tien_Ctv and Tien_Cphi are always 0, and IdKey_Company is the current company
            // rather than a value from the lines. Example: two lines with code T1, Thanh_Tien 100
            // and 250, and Huy_Tour false and true give one Tour with Thanh_Tien 350 and Huy_Tour
            // true.
            List<Tour> list = new List<Tour>(listTourCt.GroupBy(p => p.Code_Doan).Select(g => new Tour
            {
                Code_Doan            = g.Key,
                Id                   = g.Max(p => p.Id),
                IdKey                = g.Max(p => p.IdKey),
                IdKey_Company        = PublicVariable.PubIdCompanyCurrent,
                Ten_Code             = g.Max(p => p.Ten_Code),
                Ong_Ba               = g.Max(p => p.Ong_Ba),
                Dia_Chi              = g.Max(p => p.Dia_Chi),
                Tel                  = g.Max(p => p.Tel),
                Ngay_In              = g.Max(p => p.Ngay_In),
                Ngay_Out             = g.Max(p => p.Ngay_Out),
                Id_Dtuong            = g.Max(p => p.Id_Dtuong),
                Ma_Dtuong            = g.Max(p => p.Ma_Dtuong),
                Ten_Dtuong           = g.Max(p => p.Ten_Dtuong),
                Huy_Tour             = g.Max(p => p.Huy_Tour),
                Lxe_Thu              = g.Sum(p => p.Lxe_Thu),
                Dat_Coc              = g.Sum(p => p.Dat_Coc),
                Thanh_Tien           = g.Sum(p => p.Thanh_Tien),
                Tien_Ctv             = 0,
                Tien_Vat             = g.Sum(p => p.Tien_Vat),
                Tien_Cphi            = 0,
                Tong_Tien            = g.Sum(p => p.Tong_Tien),
                Tang_Giam            = g.Sum(p => p.Tang_Giam),
                Luu_Dem              = g.Sum(p => p.Luu_Dem),
                Tien_Knuoc           = g.Sum(p => p.Tien_Knuoc),
                Id_Nvien_Dhanh       = g.Max(p => p.Id_Nvien_Dhanh),
                Ten_Nvien_Dhanh      = g.Max(p => p.Ten_Nvien_Dhanh),
                Ghi_Chu              = g.Max(p => p.Ghi_Chu),
                Id_Loai1             = g.Max(p => p.Id_Loai1),
                Id_Loai2             = g.Max(p => p.Id_Loai2),
                Id_Loai3             = g.Max(p => p.Id_Loai3),
                CreatedBy            = g.Max(p => p.CreatedBy),
                ModifiedBy           = g.Max(p => p.ModifiedBy),
                IsActive             = g.Max(p => p.IsActive),
            }).OrderByDescending(g => g.Ngay_Out).ToList()); // Sắp xếp lại theo ngày out chạy sau lên trước

            return list;
        }

        /// <summary>
        /// Returns the Tour built from the last row returned for this code. When nothing matches it
        /// returns a new empty Tour, never null. Unlike GetListModel there is no catch here, so a
        /// failing query reaches the caller.
        /// </summary>
        public Tour GetItemModel_ByCodeDoan(string code_Doan)
        {
            var model = new Tour();
            string query = string.Format("EXEC USP_GetListTour @IdKey_Company = {0} , @Code_Doan = '{1}'", PublicVariable.PubIdCompanyCurrent, EscapeSql(code_Doan));
            foreach (DataRow item in DataProvider.Instance.ExecuteQuery(query).Rows)
            {
                model = new Tour(item);
            }
            return model;
        }

        /// <summary>
        /// Calls the five-argument overload with both dates null, which selects the procedure call
        /// that has no date parameters.
        /// </summary>
        public List<TourCt> GetListCtModel(string id_Dtuong, string id_Nvien_Dhanh, string code_Doan)
        {
            return GetListCtModel(null, null, id_Dtuong, id_Nvien_Dhanh, code_Doan);
        }

        /// <summary>
        /// Loads detail lines through USP_GetListTourCt. The three text filters are always sent,
        /// escaped, as N'...' literals. Failures are logged, and whatever was read before the
        /// failure is returned.
        /// </summary>
        public List<TourCt> GetListCtModel(DateTime? tuNgay, DateTime? denNgay, string id_Dtuong, string id_Nvien_Dhanh, string code_Doan)
        {
            var list = new List<TourCt>();
            try
            {
                string query = "";
                // The date filter is dropped only when both dates are null. Passing just one still
                // takes the dated branch, where string.Format renders the missing date's
                // placeholder as empty.
                if (tuNgay == null && denNgay == null)
                {
                    query = string.Format("EXEC USP_GetListTourCt @IdKey_Company = {0} , @id_Dtuong = N'{1}' , @id_Nvien_Dhanh = N'{2}' , @code_Doan = N'{3}'",
                        PublicVariable.PubIdCompanyCurrent, EscapeSql(id_Dtuong), EscapeSql(id_Nvien_Dhanh), EscapeSql(code_Doan));
                }
                else
                {
                    query = string.Format("EXEC USP_GetListTourCt @IdKey_Company = {0} , @Tu_Ngay = N'{1}' , @Den_Ngay = N'{2}' , @id_Dtuong = N'{3}' , @id_Nvien_Dhanh = N'{4}' , @code_Doan = N'{5}'",
                        PublicVariable.PubIdCompanyCurrent, string.Format(PublicVariable.PubStrDateTimeFormatToSave, tuNgay),
                        string.Format(PublicVariable.PubStrDateTimeFormatToSave, denNgay), EscapeSql(id_Dtuong), EscapeSql(id_Nvien_Dhanh), EscapeSql(code_Doan));
                }
                foreach (DataRow item in DataProvider.Instance.ExecuteQuery(query).Rows)
                {
                    var model = new TourCt(item);
                    list.Add(model);
                }
            }
            catch (Exception ex)
            {
                Lib.BridetraLibrary.CreateLogFile(ex.ToString());
            }
            return list;
        }

        /// <summary>
        /// Looks up one detail line by Id and returns the last matching row, or a new empty TourCt
        /// when none match. Exceptions are not caught.
        /// </summary>
        public TourCt GetItemCtModel_ById(string id)
        {
            var model = new TourCt();
            string query = string.Format("EXEC USP_GetListTourCt @IdKey_Company = {0} , @Id = '{1}'", PublicVariable.PubIdCompanyCurrent, EscapeSql(id));
            foreach (DataRow item in DataProvider.Instance.ExecuteQuery(query).Rows)
            {
                model = new TourCt(item);
            }
            return model;
        }

        /// <summary>
        /// Returns every detail line of one tour in the current company. Any failure is logged, and
        /// the lines read before it are returned.
        /// </summary>
        public List<TourCt> GetListCtModel_ByCodeDoan(string code_Doan)
        {
            var list = new List<TourCt>();
            try
            {
                string query = string.Format("EXEC USP_GetListTourCt @IdKey_Company = {0} , @Code_Doan = '{1}'", PublicVariable.PubIdCompanyCurrent, EscapeSql(code_Doan));
                foreach (DataRow item in DataProvider.Instance.ExecuteQuery(query).Rows)
                {
                    var model = new TourCt(item);
                    list.Add(model);
                }
            }
            catch (Exception ex)
            {
                Lib.BridetraLibrary.CreateLogFile(ex.ToString());
            }
            return list;
        }

        /// <summary>
        /// Counts active View_Tour rows with this Code_Doan in the current company and returns true
        /// when the count is zero. Passing id leaves out the row with that Id, so a record being
        /// edited is not counted against itself. Example: if the only active row with the code has
        /// Id 5, passing id "5" makes the count 0 and the result true.
        /// </summary>
        public bool GetExistsModel_ByCode(string ma_Code, string id = null)
        {
            string query = "";
            if (id == null)
            {
                query = string.Format("SELECT COUNT(*) FROM View_Tour WHERE Code_Doan = N'{0}' AND IdKey_Company = {1} AND IsActive = 1", EscapeSql(ma_Code), PublicVariable.PubIdCompanyCurrent);
            }
            else
            {
                query = string.Format("SELECT COUNT(*) FROM View_Tour WHERE Code_Doan = N'{0}' AND Id <> N'{1}'  AND IdKey_Company = {2} AND IsActive = 1", EscapeSql(ma_Code), EscapeSql(id), PublicVariable.PubIdCompanyCurrent);
            }
            // COUNT(*) yields an int, which the cast unboxes. Note that the comparison gives true
            // for no match, the opposite of GetExistsModel_ById.
            return (int)DataProvider.Instance.ExecuteScalar(query) <= 0;
        }

        /// <summary>
        /// Checks the Gps_Tour table itself rather than the view. Returns true when an active row
        /// with both this Code_Doan and this Id exists, and InsertUpdateData uses that answer to
        /// choose between INSERT and UPDATE for each line.
        /// </summary>
        private bool GetExistsModel_ById(string ma_Code, string id)
        {
            string query = string.Format("SELECT COUNT(*) FROM dbo.Gps_Tour WHERE Code_Doan = N'{0}' AND Id = N'{1}'  AND IdKey_Company = {2} AND IsActive = 1", EscapeSql(ma_Code), EscapeSql(id), PublicVariable.PubIdCompanyCurrent);
            return (int)DataProvider.Instance.ExecuteScalar(query) > 0;
        }

        /// <summary>
        /// Saves a tour as a set of detail rows in Gps_Tour. A line is kept when Tong_Tien plus
        /// Sluong_Xe is above zero. Lines that fail that test are not written, and their existing
        /// rows are not spared by the final delete.
        /// </summary>
        public bool InsertUpdateData(Tour ItemTour, ObservableCollection<TourCt> ListTourCt)
        {
            string code_Doan = "";
            try
            {
                code_Doan = ItemTour.Code_Doan;

                // Nếu không có xe thì xoá tất
                var listChkListCtNull = ListTourCt.Where(x => x.Tong_Tien + (decimal)x.Sluong_Xe > 0).ToList();
                // Example: lines (Tong_Tien 0, Sluong_Xe 0) and (0, 2) keep only the second, since
                // 0 + 2 > 0. When no line passes and the tour has a code, all its rows in the
                // company are deleted and true is returned, whatever the delete count. With an
                // empty code, execution falls through to the loop, which writes nothing, and the
                // final delete is skipped.
                if (listChkListCtNull == null || listChkListCtNull.Count == 0)
                {
                    if (!string.IsNullOrEmpty(code_Doan))
                    {
                        string sqlDel = string.Format("DELETE FROM dbo.Gps_Tour WHERE Code_Doan = N'{0}' AND IdKey_Company = {1}",
                            EscapeSql(code_Doan), PublicVariable.PubIdCompanyCurrent);
                        DataProvider.Instance.ExecuteNonQuery(sqlDel);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in this first step is only logged. Execution still continues to the
                // write phase below.
                Lib.BridetraLibrary.CreateLogFile(ex.ToString());
            }

            int row = 1;
            try
            {
                // Kiểm tra có xe hay không? + Update
                string strListId = "";
                // Each kept line's escaped Id is collected in strListId so the delete below spares
                // its row. The existence check uses the line's own Code_Doan, while the inserted
                // or updated row takes its header columns from ItemTour.
                foreach (TourCt itemCt in ListTourCt)
                {
                    if (itemCt.Tong_Tien + (decimal)itemCt.Sluong_Xe > 0)
                    {
                        strListId += string.Format(",'{0}'", EscapeSql(itemCt.Id));

                        string sql = "";
                        if (!GetExistsModel_ById(itemCt.Code_Doan, itemCt.Id))
                        {
                            sql = QueryInsertData(ItemTour, itemCt);
                        }
                        else
                        {
                            sql = QueryUpdateData(ItemTour, itemCt);
                        }
                        int rowUpdate = DataProvider.Instance.ExecuteNonQuery(sql);
                        // Only a write that affects zero or fewer rows marks a failure. A later
                        // successful write does not reset row back to 1.
                        if (rowUpdate <= 0)
                        {
                            row = rowUpdate;
                        }
                    }
                }

                // Xoá không có trong list xe thì xoá đi
                if (!string.IsNullOrEmpty(code_Doan))
                {
                    string strSql = string.Format("DELETE FROM dbo.Gps_Tour WHERE Code_Doan = N'{0}' AND IdKey_Company = {1}",
                        EscapeSql(code_Doan), PublicVariable.PubIdCompanyCurrent);
                    if (!string.IsNullOrEmpty(strListId))
                    {
                        // Substring(1, Length - 1) strips the leading comma, so ",'A','B'" becomes
                        // "'A','B'" and the clause reads NOT IN ('A','B'). When no line was kept,
                        // the clause is left off and every row of the tour is deleted.
                        strSql += string.Format(" AND Id NOT IN ({0})", strListId.Substring(1, strListId.ToString().Length - 1));
                    }

                    int rowDelete = DataProvider.Instance.ExecuteNonQuery(strSql);
                    // Unlike the write loop, a delete that removes nothing returns 0 and does not
                    // count as a failure. Only a negative count changes row.
                    if (rowDelete < 0)
                    {
                        row = rowDelete;
                    }
                }
            }
            catch (Exception ex)
            {
                Lib.BridetraLibrary.CreateLogFile(ex.ToString());
                row = 0;
            }
            // Starts at 1, so the result stays true unless a write returned a count at or below
            // zero. An exception during the loop is logged and makes the result false.
            return row > 0;
        }

        /// <summary>
        /// Builds one INSERT that combines the header fields of item (Code_Doan through Dat_Coc)
        /// with the detail fields of itemCt. The 38 columns and 38 values pair by position, so any
        /// column added or moved must be matched in the value list. Text and dates become N'...'
        /// literals, flags become 1 or 0, and numbers are written unquoted through
        /// FormatDecimalWithoutComma with "N2". CreatedBy is the current user, ModifiedBy is -1 and
        /// IsActive is 1.
        /// </summary>
        private string QueryInsertData(Tour item, TourCt itemCt)
        {
            return                  "INSERT [dbo].[Gps_Tour] (Code_Doan, Ten_Code, Ong_Ba, Dia_Chi, Tel, Id_Nvien_Dhanh, Id_Dtuong, Ngay_Out, Dat_Coc,"
                + string.Format(" Id, Ma_Tuyen, Ten_Tuyen, Chot_Tour, Huy_Tour, Tra_Bill, Lxe_Thu, Sluong_Xe, Luu_Dem, Tang_Giam, Tien_Vat, So_Km, Don_Gia, Thanh_Tien, Sluong_Knuoc, Tien_Knuoc, IsVat, Pax, Id_Loai_Xe, Ngay_Thien, Ngay_In, ")
                + " Ghi_Chu, Id_Loai1, Id_Loai2, Id_Loai3, CreatedBy, ModifiedBy, IdKey_Company, IsActive) VALUES"
                + string.Format(" (N'{0}',", EscapeSql(item.Code_Doan))
                + string.Format(" N'{0}',", EscapeSql(item.Ten_Code))
                + string.Format(" N'{0}',", EscapeSql(item.Ong_Ba))
                + string.Format(" N'{0}',", EscapeSql(item.Dia_Chi))
                + string.Format(" N'{0}',", EscapeSql(item.Tel))
                + string.Format(" N'{0}',", EscapeSql(item.Id_Nvien_Dhanh))
                + string.Format(" N'{0}',", EscapeSql(item.Id_Dtuong))
                + string.Format(" N'{0}',", string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Out))
                + string.Format(" {0},", Lib.BridetraLibrary.FormatDecimalWithoutComma(item.Dat_Coc, "N2"))
                + string.Format(" N'{0}',", EscapeSql(itemCt.Id))
                + string.Format(" N'{0}',", EscapeSql(itemCt.Ma_Tuyen))
                + string.Format(" N'{0}',", EscapeSql(itemCt.Ten_Tuyen))
                + string.Format(" {0},", itemCt.Chot_Tour ? 1 : 0)
                + string.Format(" {0},", itemCt.Huy_Tour ? 1 : 0)
                + string.Format(" {0},", itemCt.Tra_Bill ? 1 : 0)
                + string.Format(" {0},", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Lxe_Thu, "N2"))
                + string.Format(" {0},", Lib.BridetraLibrary.FormatDecimalWithoutComma((decimal)itemCt.Sluong_Xe, "N2"))
                + string.Format(" {0},", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Luu_Dem, "N2"))
                + string.Format(" {0},", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Tang_Giam, "N2"))
                + string.Format(" {0},", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Tien_Vat, "N2"))
                + string.Format(" {0},", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.So_Km, "N2"))
                + string.Format(" {0},", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Don_Gia, "N2"))
                + string.Format(" {0},", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Thanh_Tien, "N2"))
                + string.Format(" {0},", Lib.BridetraLibrary.FormatDecimalWithoutComma((decimal)itemCt.Sluong_Knuoc, "N2"))
                + string.Format(" {0},", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Tien_Knuoc, "N2"))
                + string.Format(" {0},", itemCt.IsVat ? 1 : 0)
                + string.Format(" N'{0}',", EscapeSql(itemCt.Pax))
                + string.Format(" N'{0}',", EscapeSql(itemCt.Id_Loai_Xe))
                + string.Format(" N'{0}',", string.Format(PublicVariable.PubStrDateTimeFormatToSave, itemCt.Ngay_Thien))
                + string.Format(" N'{0}',", string.Format(PublicVariable.PubStrDateTimeFormatToSave, itemCt.Ngay_In))
                + string.Format(" N'{0}',", EscapeSql(itemCt.Ghi_Chu))
                + string.Format(" N'{0}',", EscapeSql(itemCt.Id_Loai1))
                + string.Format(" N'{0}',", EscapeSql(itemCt.Id_Loai2))
                + string.Format(" N'{0}',", EscapeSql(itemCt.Id_Loai3))
                + string.Format(" {0},", PublicVariable.PubIdUserCurrent)
                + string.Format(" {0},", -1)
                + string.Format(" {0},", PublicVariable.PubIdCompanyCurrent)
                + string.Format(" {0})", 1)
                ;
        }

        /// <summary>
        /// Builds an UPDATE for the row whose Id equals itemCt.Id. It rewrites the same header and
        /// detail columns as the insert except Id, CreatedBy, IdKey_Company and IsActive, and
        /// stamps ModifiedBy with the current user.
        /// </summary>
        private string QueryUpdateData(Tour item, TourCt itemCt)
        {
            string sql = "UPDATE [dbo].[Gps_Tour] "
            + string.Format("SET Code_Doan = N'{0}'", EscapeSql(item.Code_Doan))
            + string.Format(", Ten_Code = N'{0}'", EscapeSql(item.Ten_Code))
            + string.Format(", Ong_Ba = N'{0}'", EscapeSql(item.Ong_Ba))
            + string.Format(", Dia_Chi = N'{0}'", EscapeSql(item.Dia_Chi))
            + string.Format(", Tel = N'{0}'", EscapeSql(item.Tel))
            + string.Format(", Id_Nvien_Dhanh = N'{0}'", EscapeSql(item.Id_Nvien_Dhanh))
            + string.Format(", Id_Dtuong = N'{0}'", EscapeSql(item.Id_Dtuong))
            + string.Format(", Ngay_Out = N'{0}'", string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Out))
            + string.Format(", Dat_Coc = {0}", Lib.BridetraLibrary.FormatDecimalWithoutComma(item.Dat_Coc, "N2"))
            + string.Format(", Ma_Tuyen = N'{0}'", EscapeSql(itemCt.Ma_Tuyen))
            + string.Format(", Ten_Tuyen = N'{0}'", EscapeSql(itemCt.Ten_Tuyen))
            + string.Format(", Chot_Tour = {0}", itemCt.Chot_Tour ? 1 : 0)
            + string.Format(", Huy_Tour = {0}", itemCt.Huy_Tour ? 1 : 0)
            + string.Format(", Tra_Bill = {0}", itemCt.Tra_Bill ? 1 : 0)
            + string.Format(", Lxe_Thu = {0}", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Lxe_Thu, "N2"))
            + string.Format(", Sluong_Xe = {0}", Lib.BridetraLibrary.FormatDecimalWithoutComma((decimal)itemCt.Sluong_Xe, "N2"))
            + string.Format(", Luu_Dem = {0}", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Luu_Dem, "N2"))
            + string.Format(", Tang_Giam = {0}", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Tang_Giam, "N2"))
            + string.Format(", Tien_Vat = {0}", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Tien_Vat, "N2"))
            + string.Format(", So_Km = {0}", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.So_Km, "N2"))
            + string.Format(", Don_Gia = {0}", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Don_Gia, "N2"))
            + string.Format(", Thanh_Tien = {0}", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Thanh_Tien, "N2"))
            + string.Format(", Sluong_Knuoc = {0}", Lib.BridetraLibrary.FormatDecimalWithoutComma((decimal)itemCt.Sluong_Knuoc, "N2"))
            + string.Format(", Tien_Knuoc = {0}", Lib.BridetraLibrary.FormatDecimalWithoutComma(itemCt.Tien_Knuoc, "N2"))
            + string.Format(", IsVat = {0}", itemCt.IsVat ? 1 : 0)
            + string.Format(", Pax = N'{0}'", EscapeSql(itemCt.Pax))
            + string.Format(", Id_Loai_Xe = N'{0}'", EscapeSql(itemCt.Id_Loai_Xe))
            + string.Format(", Ngay_Thien = N'{0}'", string.Format(PublicVariable.PubStrDateTimeFormatToSave, itemCt.Ngay_Thien))
            + string.Format(", Ngay_In = N'{0}'", string.Format(PublicVariable.PubStrDateTimeFormatToSave, itemCt.Ngay_In))
            + string.Format(", Ghi_Chu = N'{0}'", EscapeSql(itemCt.Ghi_Chu))
            + string.Format(", Id_Loai1 = N'{0}'", EscapeSql(itemCt.Id_Loai1))
            + string.Format(", Id_Loai2 = N'{0}'", EscapeSql(itemCt.Id_Loai2))
            + string.Format(", Id_Loai3 = N'{0}'", EscapeSql(itemCt.Id_Loai3))
            + string.Format(", ModifiedBy = {0}", PublicVariable.PubIdUserCurrent)
            + string.Format(" WHERE Id = N'{0}'", EscapeSql(itemCt.Id));
            // The finished statement text goes to the log helper on every update before it is
            // returned.
            Lib.BridetraLibrary.CreateLogFile(sql);
            return sql;
        }

        /// <summary>
        /// Deletes every row of the tour in the current company. Returns true only if at least one
        /// row was removed, so a code with no rows gives false.
        /// </summary>
        public bool DeleteData_ByCode(string code_Doan)
        {
            string sql = string.Format("DELETE FROM dbo.Gps_Tour WHERE Code_Doan = '{0}' AND IdKey_Company= {1}", EscapeSql(code_Doan), PublicVariable.PubIdCompanyCurrent);
            return DataProvider.Instance.ExecuteNonQuery(sql) > 0;
        }

        // Tạo list mới TourCt theo list old
        public ObservableCollection<TourCt> GetNewListTourCt_FromList(ObservableCollection<TourCt> listOld)
        {
            // Copies each line into a new TourCt and keeps the old order, so changing a copy's
            // properties leaves the old items as they were. Only the listed properties are carried
            // over. Others, such as IdKey, Ma_Dtuong, Tong_Tien, CreatedBy and IsActive, keep
            // whatever a new TourCt starts with, and Tong_Tien is one of the values
            // InsertUpdateData's keep test reads.
            return new ObservableCollection<TourCt>(listOld.Select(item => new TourCt
            {
                Code_Doan       = item.Code_Doan,
                Ten_Code        = item.Ten_Code,
                Ong_Ba          = item.Ong_Ba,
                Dia_Chi         = item.Dia_Chi,
                Tel             = item.Tel,
                Id_Nvien_Dhanh  = item.Id_Nvien_Dhanh,
                Ten_Nvien_Dhanh = item.Ten_Nvien_Dhanh,
                Id_Dtuong       = item.Id_Dtuong,
                Ten_Dtuong      = item.Ten_Dtuong,
                Ngay_Out        = item.Ngay_Out,
                Dat_Coc         = item.Dat_Coc,

                Ma_Tuyen        = item.Ma_Tuyen,
                Ten_Tuyen       = item.Ten_Tuyen,
                Chot_Tour       = item.Chot_Tour,
                Huy_Tour        = item.Huy_Tour,
                Tra_Bill        = item.Tra_Bill,
                Lxe_Thu         = item.Lxe_Thu,
                Sluong_Xe       = item.Sluong_Xe,
                Luu_Dem         = item.Luu_Dem,
                Tang_Giam       = item.Tang_Giam,
                Tien_Vat        = item.Tien_Vat,

                So_Km           = item.So_Km,
                Don_Gia         = item.Don_Gia,
                Thanh_Tien      = item.Thanh_Tien,
                Sluong_Knuoc    = item.Sluong_Knuoc,
                Tien_Knuoc      = item.Tien_Knuoc,
                IsVat           = item.IsVat,
                Pax             = item.Pax,
                Id_Loai_Xe      = item.Id_Loai_Xe,
                Ten_Loai_Xe     = item.Ten_Loai_Xe,
                Ngay_Thien      = item.Ngay_Thien,
                Ngay_In         = item.Ngay_In,
                 
                Ghi_Chu         = item.Ghi_Chu,
                Id_Loai1        = item.Id_Loai1,
                Id_Loai2        = item.Id_Loai2,
                Id_Loai3        = item.Id_Loai3,
                ModifiedBy      = item.ModifiedBy,
                Id              = item.Id,
            }));
        }
        #endregion
    }
}
