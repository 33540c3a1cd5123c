/*
 * Holds the report data and a Telerik streaming workbook exporter, both set once by the
 * constructor as protected fields, for derived Excel reports that override the virtual
 * CreateExcelReport.
 */
using Telerik.Documents.SpreadsheetStreaming;

namespace Valrolin.mylife.Client.PDFReport.Excel
{
    public class aExcelReport : iExcelReport
    {
        protected IPDFReportData moPdfReportData;
        protected IWorkbookExporter	moWorkbook;

        public aExcelReport(IPDFReportData poPDFPageData, IWorkbookExporter	poWorkbook)
        {
            moPdfReportData = poPDFPageData;
            moWorkbook = poWorkbook;
        }

        public virtual bool CreateExcelReport()
        {
            throw new System.NotImplementedException("CreateExcelReport not yet implemented");
        }
    }
}
