namespace Bridetra.Resource
{
    /// <summary>
    /// One field of a list's filter dialog: Ma is the bound property (the column's binding path),
    /// Ten the column header shown in the combo box. A clause kept in ListClauseFilter also holds
    /// the value filtered on and the grid it was applied to.
    /// </summary>
    public class FieldFilter
    {
        public FieldFilter(string ma, string ten, string gia_Tri = "", object nguon = null)
        {
            Ma = ma;
            Ten = ten;
            Gia_Tri = gia_Tri;
            Nguon = nguon;
        }

        public string Ma { get; set; }
        public string Ten { get; set; }
        public string Gia_Tri { get; set; }
        public object Nguon { get; set; }

        /// <summary>The combo box matches its text against ToString(), so this is the header.</summary>
        public override string ToString()
        {
            return Ten;
        }
    }
}
