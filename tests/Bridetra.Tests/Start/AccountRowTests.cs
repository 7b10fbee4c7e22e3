using Bridetra.DrareTia.DTO;
using System;
using System.Data;
using Xunit;

namespace Bridetra.Tests.Start
{
    /// <summary>
    /// The log-in takes the signed-in account from an Ght_Account row (Account(DataRow)); its
    /// IdKey becomes PubIdUserCurrent.
    /// </summary>
    public class AccountRowTests
    {
        /// <summary>
        /// 40000 and 40001 lie above 32767, the largest short, so this row loads only if Account
        /// reads idKey and createdBy into a wider type.
        /// </summary>
        [Fact]
        public void Account_row_with_an_id_above_the_short_range_loads()
        {
            DataTable table = new DataTable();
            foreach (string name in new[] { "idKey", "id", "ten_Role", "id_Role", "ten_Dang_Nhap", "mat_Khau", "ten_Hien_Thi", "dien_Thoai", "email", "dia_Chi", "ghi_Chu",
                "so_Ngay_Sdung", "so_Ngay_Hhan", "so_Hoa_Don", "createdBy", "modifiedBy", "mac_Address", "companyNumber", "Id_Partner", "Id_Quan_Ly" })
            {
                table.Columns.Add(name, typeof(string));
            }
            foreach (string name in new[] { "isActive", "IsAccount", "IsStaff", "IsProMax", "isVerified", "IsPartner" })
            {
                table.Columns.Add(name, typeof(bool));
            }
            table.Columns.Add("ngay_Het_Han", typeof(DateTime));
            table.Columns.Add("createdAt", typeof(DateTime));

            DataRow row = table.NewRow();
            foreach (DataColumn column in table.Columns)
            {
                // Every column gets a value of its own type, so Account(DataRow) meets no DBNull.
                // The string columns hold "1".
                row[column] = column.DataType == typeof(bool) ? (object)true : column.DataType == typeof(DateTime) ? (object)new DateTime(2025, 1, 1) : "1";
            }
            // The ids are stored as text, so Account must convert them to numbers.
            row["idKey"] = "40000";
            row["createdBy"] = "40001";

            Account account = new Account(row);

            Assert.Equal(40000, account.IdKey);
            Assert.Equal(40001, account.CreatedBy);
        }
    }
}
