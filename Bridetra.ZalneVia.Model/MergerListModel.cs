/*
 * Supports merging one master-list entry into another for the current company. GetListModel picks
 * the table, key column and display column for the chosen list kind, then asks USP_GetMergerList
 * for candidates given the old code. AcceptMerger sends the old and new key values, with the same
 * table and key column, to USP_SysMergeCode. Both methods cover the same ten list kinds with the
 * same key columns. They must stay in step, or a kind could list candidates that it cannot merge.
 */
using Bridetra.ZalneVia.DTO;

using Bridetra.Resource;

using System.Collections.Generic;
using System.Data;


using static Bridetra.Resource.PublicVariable;

namespace Bridetra.ZalneVia.Model
{
    public class MergerListModel
    {
        private static MergerListModel instance;
        public static MergerListModel Instance
        {
            get { if (instance == null) instance = new MergerListModel(); return MergerListModel.instance; }
            private set { MergerListModel.instance = value; }
        }

        public MergerListModel()
        {
        }

        /// <summary>
        /// The three names start empty and stay empty if _ListName matches no branch. In that case
        /// the procedure is still called with empty table and column names.
        /// </summary>
        public List<MergerList> GetListModel(BridetraEnumListName _ListName, string _CodeOld)
        {
            string _Table_Name = "";
            string _Field_Code = "";
            string _Field_Name = "";
            if(_ListName == BridetraEnumListName.DoiTac)
            {
                _Table_Name = "Gdm_Doi_Tac";
                _Field_Code = "Id";
                _Field_Name = "Ho_Ten";
            }
            else if(_ListName == BridetraEnumListName.ChucVu)
            {
                _Table_Name = "Gdm_Chuc_Vu";
                _Field_Code = "Id";
                _Field_Name = "Ten_Chuc_Vu";
            }
            else if (_ListName == BridetraEnumListName.BoPhan)
            {
                _Table_Name = "Gdm_Bo_Phan";
                _Field_Code = "Id";
                _Field_Name = "Ten_Bo_Phan";
            }
            else if (_ListName == BridetraEnumListName.TienTe)
            {
                // TienTe is the one list keyed by Ma_Tien_Te instead of Id, so for currencies
                // _CodeOld is a currency code.
                _Table_Name = "Gdm_Tien_Te";
                _Field_Code = "Ma_Tien_Te";
                _Field_Name = "Ten_Tien_Te";
            }
            else if (_ListName == BridetraEnumListName.NguonKhach)
            {
                _Table_Name = "Gdm_Nguon_Khach";
                _Field_Code = "Id";
                _Field_Name = "Ten_Nguon_Khach";
            }
            else if (_ListName == BridetraEnumListName.TuyenDuong)
            {
                _Table_Name = "Gdm_Tuyen_Duong";
                _Field_Code = "Id";
                _Field_Name = "Ten_Tuyen";
            }
            else if (_ListName == BridetraEnumListName.NhanVien)
            {
                _Table_Name = "Gdm_Nhan_Vien";
                _Field_Code = "Id";
                _Field_Name = "Ten_Nhan_Vien";
            }
            else if (_ListName == BridetraEnumListName.DoiTuong)
            {
                _Table_Name = "Gdm_Doi_Tuong";
                _Field_Code = "Id";
                _Field_Name = "Ten_Doi_Tuong";
            }
            else if (_ListName == BridetraEnumListName.XeGiaoHang)
            {
                _Table_Name = "Gdm_Dau_Xe";
                _Field_Code = "Id";
                _Field_Name = "Bien_So";
            }
            else if (_ListName == BridetraEnumListName.CongViec)
            {
                _Table_Name = "Gdm_Dau_Viec";
                _Field_Code = "Id";
                _Field_Name = "Ten_Dau_Viec";
            }


            List<MergerList> list = new List<MergerList>();

            // Only _CodeOld is escaped. The table and column names come from the fixed strings
            // above and are sent as quoted values.
            string sSql = string.Format("EXEC USP_GetMergerList @Table_Name = '{0}' , @IdKey_Company = {1} , @Code_Old = '{2}' , @Field_Code = '{3}' , @Field_Name = '{4}'", _Table_Name, PublicVariable.PubIdCompanyCurrent, SqlText.Escape(_CodeOld), _Field_Code, _Field_Name);
            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                MergerList itemMergerList = new MergerList(dr);
                list.Add(itemMergerList);
            }

            return list;
        }

        /// <summary>
        /// Maps each list to its master table and key column, the same as GetListModel: the lists
        /// pass a row's Id as the old value, except currencies, which pass Ma_Tien_Te.
        /// </summary>
        public void AcceptMerger(BridetraEnumListName _ListName, string oldValue, string newValue)
        {
            // Set by the branches below. A list kind with no branch leaves both names empty.
            string _Master_Table = "";
            string _Master_Field = "";
            if (_ListName == BridetraEnumListName.DoiTac)
            {
                _Master_Table = "Gdm_Doi_Tac";
                _Master_Field = "Id";
            }
            else if (_ListName == BridetraEnumListName.BoPhan)
            {
                _Master_Table = "Gdm_Bo_Phan";
                _Master_Field = "Id";
            }
            else if (_ListName == BridetraEnumListName.ChucVu)
            {
                _Master_Table = "Gdm_Chuc_Vu";
                _Master_Field = "Id";
            }
            else if (_ListName == BridetraEnumListName.TienTe)
            {
                _Master_Table = "Gdm_Tien_Te";
                _Master_Field = "Ma_Tien_Te";
            }
            else if (_ListName == BridetraEnumListName.NguonKhach)
            {
                _Master_Table = "Gdm_Nguon_Khach";
                _Master_Field = "Id";
            }
            else if (_ListName == BridetraEnumListName.NhanVien)
            {
                _Master_Table = "Gdm_Nhan_Vien";
                _Master_Field = "Id";
            }
            else if (_ListName == BridetraEnumListName.DoiTuong)
            {
                _Master_Table = "Gdm_Doi_Tuong";
                _Master_Field = "Id";
            }
            else if (_ListName == BridetraEnumListName.XeGiaoHang)
            {
                _Master_Table = "Gdm_Dau_Xe";
                _Master_Field = "Id";
            }
            else if (_ListName == BridetraEnumListName.CongViec)
            {
                _Master_Table = "Gdm_Dau_Viec";
                _Master_Field = "Id";
            }
            else if (_ListName == BridetraEnumListName.TuyenDuong)
            {
                _Master_Table = "Gdm_Tuyen_Duong";
                _Master_Field = "Id";
            }


            // The table and column names go in unquoted, which T-SQL accepts for procedure
            // arguments shaped like identifiers. The old and new values are escaped and sent as
            // N'' strings. Example: TienTe with old X and new Y sends @_Master_Table = Gdm_Tien_Te
            // , @_Master_Field = Ma_Tien_Te , @_OldValue = N'X' , @_NewValue = N'Y'.
            string sSql = string.Format("EXEC USP_SysMergeCode @_Master_Table = {0} , @_Master_Field = {1} , @_OldValue = N'{2}' , @_NewValue = N'{3}' , @_IdKey_Company = {4}" ,
                _Master_Table ,
                _Master_Field ,
                SqlText.Escape(oldValue) ,
                SqlText.Escape(newValue) ,
                PublicVariable.PubIdCompanyCurrent);

            // Sent through ExecuteQuery; the returned table is discarded and no result is reported
            // back.
            DataProvider.Instance.ExecuteQuery(sSql);

        }
    }
}
