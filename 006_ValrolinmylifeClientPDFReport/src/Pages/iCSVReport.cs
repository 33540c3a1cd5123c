/*
 * Contract for producing a report's whole CSV text and for escaping one field within it.
 */
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.Services.Reports;

namespace Valrolin.mylife.Client.PDFReport.Pages
{
    interface iCSVReport
    {
        string GetCSVReport();
        string GetEscapedString(string ptString);
    }
}
