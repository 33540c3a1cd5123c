/*
 * Pairs one report page kind with the SVG markup of the charts drawn on that page; both values
 * come from the constructor and can only be changed from inside the assembly.
 */
using Valrolin.mylife.Client.PDFReport.Model;

namespace Valrolin.mylife.Client.PDFReport
{
    public class cPDFPageData
    {
        public cPDFPageData(ePDFReportPage peReportPage, string[] ptChartsAsSvg)
        {
            Page = peReportPage;
            ChartImagesAsSvg = ptChartsAsSvg;
        }

        public ePDFReportPage Page { get; internal set; }

        public string[] ChartImagesAsSvg { get; internal set; }
    }
}
