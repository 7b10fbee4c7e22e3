using System.Data;

namespace Bridetra.Resource
{
    /// <summary>A row of Ght_Language: the culture name and the name shown for it.</summary>
    public class Language
    {
        public Language()
        {
        }

        public Language(DataRow row)
        {
            Culture = row["Culture"].ToString();
            DisplayName = row["DisplayName"].ToString();
        }

        public string Culture { get; set; }
        public string DisplayName { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
