using Xunit;

// The workbook tests reach libgdiplus (ClosedXML measures column widths through System.Drawing),
// which is not safe to call from two threads at once: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
