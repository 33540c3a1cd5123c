/*
 * Contract for a page type drawn into a SkiaSharp PDF document. It has a fixed format, size and
 * resolution, and prepares its data from a start page number. It draws one or several pages, given
 * its first page number and the document's total.
 */
using Valrolin.mylife.Client.PDFReport.Model;
using SkiaSharp;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.PDFReport.Pages
{
    interface iPDFPage
    {
        ePageFormat PageFormat { get; }
        int Width { get; }
        int Height { get; }
        int Dpi { get; }
        void CreatePage(SKDocument poPDFDocument, int piStartPage, int piTotalPages);
        void CreatePages(SKDocument poPDFDocument, int piStartPage, int piTotalPages);
        int GetMaxAmountOfPagesForView();
        void PrepareDataForReport(int piCurrentStartPageNumber);
    }
}
