/*
 * Reads the current company's event log through USP_GetEventLog and writes or removes Ght_EventLog
 * rows through the shared DataProvider. InsertData records an ENTER entry for a named function,
 * with the current user, machine name and account name. DeleteListData removes a batch by calling
 * DeleteData once per entry.
 */
using Bridetra.DrareTia.DTO;

using Bridetra.Resource;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data;
using Bridetra.Lib;

namespace Bridetra.ZalneVia.Model
{
    public class EventLogModel
    {
        private static EventLogModel instance;
        public static EventLogModel Instance
        {
            get { if (instance == null) instance = new EventLogModel(); return EventLogModel.instance; }
            private set { EventLogModel.instance = value; }
        }

        public EventLogModel()
        {
        }

        public List<EventLog> GetListModel(DateTime? tuNgay, DateTime? denNgay, bool isByHour = false)
        {
            List<EventLog> list = new List<EventLog>();

            string sSql = string.Format("EXEC USP_GetEventLog @IdKey_Company = {0} , @CultureName = '{1}' , @Tu_Ngay = '{2}', @Den_Ngay = '{3}' , @IsByHour = {4}"
                , (PublicVariable.PubIdCompanyCurrent)
                , (PublicVariable.PubCultureForLanguageDefault)
                , (!tuNgay.HasValue) ? "" : (string.Format(PublicVariable.PubStrDateTimeFormatToSave, tuNgay))
                , (!denNgay.HasValue) ? "" : (string.Format(PublicVariable.PubStrDateTimeFormatToSave, denNgay))
                , (isByHour) ? 1 : 0);

            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                EventLog itemNKhach = new EventLog(dr);
                list.Add(itemNKhach);
            }

            return list;
        }

        /// <summary>
        /// The text is built first with numbered placeholders and filled by one String.Format
        /// afterwards, so the numbers {0} to {10} must follow the argument order below. TableName
        /// gets the escaped function name. ColumnName, LastValue and ApplicationName are empty,
        /// RowId is -1 and Command is ENTER. The affected-row count is ignored.
        /// </summary>
        public void InsertData(string functionName)
        {
            string sSql = "";

            sSql += string.Format("INSERT [dbo].[Ght_EventLog] (IdKey_Company, TableName, ColumnName, RowId, Command, ");
            sSql += string.Format("LastValue, LastWriteBy, LastWriteAt, WorkstationName, WorkstationUser, ApplicationName)");

            sSql += " VALUES ({0}, N'{1}', N'{2}', {3}, N'{4}', ";
            sSql += "N'{5}', {6}, '{7}', N'{8}', N'{9}', N'{10}')";

            sSql = String.Format(sSql,
                                PublicVariable.PubIdCompanyCurrent,
                                SqlText.Escape(functionName),
                                "",
                                -1,
                                "ENTER",
                                "",
                                PublicVariable.PubIdUserCurrent,
                                String.Format(PublicVariable.PubStrDateTimeFormatToSave, BridetraLibrary.GetDatetime_UtcLocal()),
                                SqlText.Escape(Environment.MachineName),
                                SqlText.Escape(Environment.UserName),
                                "");

            DataProvider.Instance.ExecuteNonQuery(sSql);
        }

        public bool DeleteData(int idKey)
        {
            // IdKey is an int but is compared as a quoted literal. The company filter means a row
            // from another company is not deleted.
            string sSql = string.Format("DELETE FROM dbo.Ght_EventLog WHERE IdKey = '{0}' AND IdKey_Company = {1}", idKey, PublicVariable.PubIdCompanyCurrent);
            return (DataProvider.Instance.ExecuteNonQuery(sSql) > 0);
        }

        /// <summary>
        /// Deletes the items one at a time, keeps going past failures, and returns true if at least
        /// one row was removed. An empty collection returns false. With three items of which one is
        /// already gone, kq ends at 2 and the result is true.
        /// </summary>
        public bool DeleteListData(ObservableCollection<EventLog> listItem)
        {
            int kq = 0;
            foreach(EventLog itemLog in listItem)
            {
                if(DeleteData(itemLog.IdKey))
                    kq += 1;
            }
            return (kq > 0);
        }
    }
}
