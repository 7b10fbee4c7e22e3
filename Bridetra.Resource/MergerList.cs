using System.Data;

namespace Bridetra.Resource
{
    /// <summary>
    /// A candidate code for a merge, as USP_GetMergerList returns it: the code (Ma) and its name (Ten).
    /// </summary>
    public class MergerList
    {
        public MergerList(DataRow row)
        {
            Ma = row["Ma"].ToString();
            Ten = row["Ten"].ToString();
        }

        public string Ma { get; set; }
        public string Ten { get; set; }

        /// <summary>The combo box matches its text against ToString(): code and name.</summary>
        public override string ToString()
        {
            return string.Format("{0} - {1}", Ma, Ten);
        }
    }
}
