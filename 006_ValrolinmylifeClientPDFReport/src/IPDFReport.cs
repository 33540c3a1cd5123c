/*
 * Declares the report output kinds, PDF and CSV, and iPDFReport's single Create entry point.
 * IPDFReportData.ReportTypes holds a list of these kinds, so one run can ask for more than one
 * output.
 */
using Valrolin.mylife.Client.PDFReport.Model;
using SkiaSharp;
using Valrolin.mylife.Client.PDFReport.Model.PumpSettings;
using Valrolin.mylife.Client.PDFReport.Pages;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.PDFReport
{
    public enum eReportType
    {
        PDF,
        CSV
    }

    public interface iPDFReport
    {
        void Create();
    }
}
