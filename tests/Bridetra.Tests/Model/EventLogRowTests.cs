using Bridetra.DrareTia.DTO;
using System;
using System.Data;
using Xunit;

namespace Bridetra.Tests.Model
{
    /// <summary>
    /// The usage log (EventLogModel) builds each entry from a Ght_EventLog row (EventLog(DataRow));
    /// its keys are int columns.
    /// </summary>
    public class EventLogRowTests
    {
        [Fact]
        public void EventLog_row_with_keys_above_the_short_range_loads()
        {
            DataTable table = new DataTable();
            foreach (string name in new[] { "IdKey", "idKey_Company", "ColumnName", "TableName", "RowId", "Command", "LastValue", "LastWriteBy", "WorkstationName", "workstationUser", "ApplicationName" })
            {
                table.Columns.Add(name, typeof(string));
            }
            table.Columns.Add("LastWriteAt", typeof(DateTime));
            DataRow row = table.NewRow();
            foreach (DataColumn column in table.Columns)
            {
                row[column] = column.DataType == typeof(DateTime) ? (object)new DateTime(2025, 1, 1) : "1";
            }
            row["IdKey"] = "40000";
            row["RowId"] = "40001";

            EventLog item = new EventLog(row);

            Assert.Equal(40000, item.IdKey);
            Assert.Equal(40001, item.RowId);
        }
    }
}
