/*
 * Holds one page of the chronological chart: its page number and the event presenter rows placed
 * on it. The row list starts empty, so rows can be added without a null check.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Valrolin.mylife.Client.PDFReport.Model.ChronologicalChart
{
    [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "Constructor of base class will NOT call overrided method.")]
    internal class cChronologicalPage
    {
        public cChronologicalPage()
        {
            Rows = new List<cPDFReportEventPresenter>();
        }
        public int PageNumber { get; set; }
        public List<cPDFReportEventPresenter> Rows { get; set; }
    }
}
