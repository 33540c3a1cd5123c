/*
 * Single-method contract for building an Excel report, with a success flag as the result.
 */
namespace Valrolin.mylife.Client.PDFReport.Excel
{
    interface iExcelReport
    {
        bool CreateExcelReport();
    }
}
