/*
 * Holds one change-log row as a bindable object: a table and column name, a row id, a command
 * text, a last value, a writer id and write time, and workstation and application names. Each
 * property setter stores the field and calls OnPropertyChanged with its own name. Instances are
 * built empty, from twelve positional values, or from a DataRow with matching column names.
 */
namespace Bridetra.DrareTia.DTO
{
    using Bridetra.BaseViewModel;
    using System;

    public class EventLog : BaseViewModel
    {
        private int idKey;

        private int idKey_Company;

        private string tableName;

        private string columnName;

        private int rowId;

        private string command;

        private string lastValue;

        private int lastWriteBy;

        private DateTime lastWriteAt;

        private string workstationName;

        private string workstationUser;

        private string applicationName;

        /// <summary>
        /// Set by neither constructor and fed by no column, so it stays null until a caller assigns
        /// it through Ten_Nguoi_Dung.
        /// </summary>
        private string ten_Nguoi_Dung;

        public EventLog()
        {
        }

        /// <summary>
        /// Two pairs of string parameters, tableName/columnName and
        /// workstationName/workstationUser, sit side by side with the same type, so swapped
        /// arguments compile and land in the wrong properties.
        /// </summary>
        public EventLog(int idKey, int idKey_Company, string tableName, string columnName, int rowId, string command, string lastValue, int lastWriteBy, DateTime lastWriteAt, string workstationName, string workstationUser, string applicationName)
        {
            this.IdKey = idKey;
            this.IdKey_Company = idKey_Company;
            this.TableName = tableName;
            this.ColumnName = columnName;
            this.RowId = rowId;
            this.Command = command;
            this.LastValue = lastValue;
            this.LastWriteBy = lastWriteBy;
            this.LastWriteAt = lastWriteAt;
            this.WorkstationName = workstationName;
            this.WorkstationUser = workstationUser;
            this.ApplicationName = applicationName;
        }

        /// <summary>
        /// Looks up columns by name, so a missing column throws ArgumentException. String columns
        /// become empty text on NULL through ToString, while LastWriteAt is unboxed directly, so a
        /// NULL or non-date value there throws InvalidCastException.
        /// </summary>
        public EventLog(System.Data.DataRow row)
        {
            // A NULL in IdKey, idKey_Company, RowId or LastWriteBy throws FormatException.
            this.IdKey = int.Parse(row["IdKey"].ToString());
            this.IdKey_Company = int.Parse(row["idKey_Company"].ToString());
            this.ColumnName = row["ColumnName"].ToString();
            this.TableName = row["TableName"].ToString();
            // RowId must fit in an int: a bigint value beyond int.MaxValue passes ToString but
            // makes int.Parse throw OverflowException.
            this.RowId = int.Parse(row["RowId"].ToString());
            this.Command = row["Command"].ToString();
            this.LastValue = row["LastValue"].ToString();
            this.LastWriteBy = int.Parse(row["LastWriteBy"].ToString());
            this.LastWriteAt = (DateTime)row["LastWriteAt"];
            this.WorkstationName = row["WorkstationName"].ToString();
            // workstationUser is looked up with a lower-case first letter while its neighbours are
            // capitalised; DataColumnCollection falls back to a case-insensitive match, so either
            // spelling reaches the same column when only one such column exists.
            this.WorkstationUser = row["workstationUser"].ToString();
            this.ApplicationName = row["ApplicationName"].ToString();
        }



        public string Ten_Nguoi_Dung
        {

            get { return this.ten_Nguoi_Dung; }

            set

            {

                this.ten_Nguoi_Dung = value;

                this.OnPropertyChanged("Ten_Nguoi_Dung");

            }

        }

        public int IdKey_Company
        {

            get { return this.idKey_Company; }

            set

            {

                this.idKey_Company = value;

                this.OnPropertyChanged("IdKey_Company");

            }

        }

        public int IdKey
        {

            get { return this.idKey; }

            set

            {

                this.idKey = value;

                this.OnPropertyChanged("IdKey");

            }

        }



        public string ColumnName
        {

            get { return this.columnName; }

            set

            {

                this.columnName = value;

                this.OnPropertyChanged("ColumnName");

            }

        }



        public int RowId
        {

            get { return this.rowId; }

            set

            {

                this.rowId = value;

                this.OnPropertyChanged("RowId");

            }

        }



        public string Command
        {

            get { return this.command; }

            set

            {

                this.command = value;

                this.OnPropertyChanged("Command");

            }

        }



        public string LastValue
        {

            get { return this.lastValue; }

            set

            {

                this.lastValue = value;

                this.OnPropertyChanged("LastValue");

            }

        }



        public int LastWriteBy
        {

            get { return this.lastWriteBy; }

            set

            {

                this.lastWriteBy = value;

                this.OnPropertyChanged("LastWriteBy");

            }

        }



        public DateTime LastWriteAt
        {

            get { return this.lastWriteAt; }

            set

            {

                this.lastWriteAt = value;

                this.OnPropertyChanged("LastWriteAt");

            }

        }



        public string WorkstationName
        {

            get { return this.workstationName; }

            set

            {

                this.workstationName = value;

                this.OnPropertyChanged("WorkstationName");

            }

        }



        public string WorkstationUser
        {

            get { return this.workstationUser; }

            set

            {

                this.workstationUser = value;

                this.OnPropertyChanged("WorkstationUser");

            }

        }



        public string ApplicationName
        {

            get { return this.applicationName; }

            set

            {

                this.applicationName = value;

                this.OnPropertyChanged("ApplicationName");

            }

        }



        public string TableName
        {

            get { return this.tableName; }

            set

            {

                this.tableName = value;

                this.OnPropertyChanged("TableName");

            }

        }
    }
}
