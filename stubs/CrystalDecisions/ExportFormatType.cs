// Stand-in for CrystalDecisions.Shared.ExportFormatType (SAP Crystal Reports runtime): the export
// format the code names.
namespace CrystalDecisions.Shared
{
    public enum ExportFormatType
    {
        PortableDocFormat
    }
}
