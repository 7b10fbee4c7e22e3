using System;
using System.Data;

namespace Bridetra.ZalneVia.DTO
{
    /// <summary>
    /// A panel or menu entry of the main window (table Ght_Menu). Key_Command names the view model
    /// command it runs; Title_Short is its caption, a resource key when it starts with "DR_". The
    /// Is<plan> flags say in which plans it is available.
    /// </summary>
    public class Menu : Bridetra.BaseViewModel.BaseViewModel
    {
        private int idKey;
        private string id;
        private string id_Parent_Menu;
        private string id_Parent_Panel;
        private string key_Command;
        private string title_Short;
        private bool isMenu;
        private bool isPanel;
        private bool isOpen;
        private bool isItem;
        private bool isItemReport;
        private bool isStarter;
        private bool isBasic;
        private bool isProfessional;
        private bool isAdvance;
        private bool isDisabled;

        /// <summary>
        /// Leaves the strings null and every flag false. The DataRow constructor yields "" for
        /// empty text instead, so the two ways of building an entry differ on empty parents.
        /// </summary>
        public Menu()
        {
        }

        /// <summary>
        /// Builds an entry from a Ght_Menu row. The int and bit columns are unboxed directly, so they
        /// must be non-NULL and of exactly those types. Text columns read DBNull as "".
        /// </summary>
        public Menu(DataRow row)
        {
            IdKey = (int)row["IdKey"];
            Id = row["Id"].ToString();
            // A NULL parent reads as "", so a top-level entry holds "" here, not null. Test it
            // with string.IsNullOrEmpty rather than against null.
            Id_Parent_Menu = row["Id_Parent_Menu"].ToString();
            Id_Parent_Panel = row["Id_Parent_Panel"].ToString();
            Key_Command = row["Key_Command"].ToString();
            Title_Short = row["Title_Short"].ToString();
            // Each flag is unboxed as bool, so a NULL bit makes the row throw rather than default
            // to false.
            IsMenu = (bool)row["IsMenu"];
            IsPanel = (bool)row["IsPanel"];
            IsOpen = (bool)row["IsOpen"];
            IsItem = (bool)row["IsItem"];
            IsItemReport = (bool)row["IsItemReport"];
            // The plan flags are read independently. Nothing here requires any particular
            // combination of them to be set.
            IsStarter = (bool)row["IsStarter"];
            IsBasic = (bool)row["IsBasic"];
            IsProfessional = (bool)row["IsProfessional"];
            IsAdvance = (bool)row["IsAdvance"];
            IsDisabled = (bool)row["IsDisabled"];
        }

        public int IdKey
        {
            get { return idKey; }
            set { idKey = value; OnPropertyChanged(nameof(IdKey)); }
        }

        public string Id
        {
            get { return id; }
            // Like every setter here, this notifies on each assignment even when the value is
            // unchanged.
            set { id = value; OnPropertyChanged(nameof(Id)); }
        }

        public string Id_Parent_Menu
        {
            get { return id_Parent_Menu; }
            set { id_Parent_Menu = value; OnPropertyChanged(nameof(Id_Parent_Menu)); }
        }

        public string Id_Parent_Panel
        {
            get { return id_Parent_Panel; }
            set { id_Parent_Panel = value; OnPropertyChanged(nameof(Id_Parent_Panel)); }
        }

        public string Key_Command
        {
            get { return key_Command; }
            set { key_Command = value; OnPropertyChanged(nameof(Key_Command)); }
        }

        public string Title_Short
        {
            get { return title_Short; }
            set { title_Short = value; OnPropertyChanged(nameof(Title_Short)); }
        }

        public bool IsMenu
        {
            get { return isMenu; }
            set { isMenu = value; OnPropertyChanged(nameof(IsMenu)); }
        }

        public bool IsPanel
        {
            get { return isPanel; }
            set { isPanel = value; OnPropertyChanged(nameof(IsPanel)); }
        }

        public bool IsOpen
        {
            get { return isOpen; }
            set { isOpen = value; OnPropertyChanged(nameof(IsOpen)); }
        }

        public bool IsItem
        {
            get { return isItem; }
            set { isItem = value; OnPropertyChanged(nameof(IsItem)); }
        }

        public bool IsItemReport
        {
            get { return isItemReport; }
            set { isItemReport = value; OnPropertyChanged(nameof(IsItemReport)); }
        }

        public bool IsStarter
        {
            get { return isStarter; }
            set { isStarter = value; OnPropertyChanged(nameof(IsStarter)); }
        }

        public bool IsBasic
        {
            get { return isBasic; }
            set { isBasic = value; OnPropertyChanged(nameof(IsBasic)); }
        }

        public bool IsProfessional
        {
            get { return isProfessional; }
            set { isProfessional = value; OnPropertyChanged(nameof(IsProfessional)); }
        }

        public bool IsAdvance
        {
            get { return isAdvance; }
            set { isAdvance = value; OnPropertyChanged(nameof(IsAdvance)); }
        }

        public bool IsDisabled
        {
            get { return isDisabled; }
            set { isDisabled = value; OnPropertyChanged(nameof(IsDisabled)); }
        }
    }
}
