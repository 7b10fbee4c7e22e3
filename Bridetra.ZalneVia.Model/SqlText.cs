/*
 * Doubles single quotes so values fit inside SQL string literals; null becomes empty.
 */
namespace Bridetra.ZalneVia.Model
{
    internal static class SqlText
    {
        public static string Escape(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
    }
}
