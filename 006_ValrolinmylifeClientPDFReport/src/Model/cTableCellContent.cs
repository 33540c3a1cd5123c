/*
 * Pairs a label string with a value string for one table cell.
 */
namespace Valrolin.mylife.Client.PDFReport.Model
{
    internal class cTableCellContent
    {
        public string Label { get; set; }

        public string Value { get; set; }
    }
}
