/*
 * Builds a report from the injected report data as a PDF, a CSV, or both, then calls a zip step.
 * The PDF is laid out in two passes: first each selected view is created and its start page and
 * page count are worked out from a running last-page counter, then each view draws its pages into
 * one SkiaSharp document and is given that final counter. PDF metadata comes from one of two
 * metadata classes, chosen by a toggle switch. Opening files, showing errors and zipping are
 * virtual members for a derived class to supply.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SkiaSharp;
using Valrolin.mylife.Client.PDFReport.CSV;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.PDFReport.Model.Information;
using Valrolin.mylife.Client.PDFReport.Pages;
using Valrolin.mylife.Client.PDFReport.PDF;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.PDFReport;

/// <summary>
/// Creates the report
/// </summary>
public abstract class aPDFReport : iPDFReport
{
    /// <summary>
    /// Shared input for every step: report types, selected pages, order mode and target path; every
    /// view is built from this same object.
    /// </summary>
    protected IPDFReportData moPdfReportData;

    /// <summary>
    /// The file extension for the final pdf report
    /// </summary>
    public const string PDF_FILEXTENSION = ".pdf";

    /// <summary>
    /// The file extension for the cs reports.
    /// </summary>
    public const string CSV_FILEXTENSION = ".csv";

    /// <summary>
    /// The file extension for the zip file
    /// </summary>
    public const string ZIP_FILE_EXTENSION = ".zip";


    public aPDFReport(IPDFReportData poPdfReportData)
    {
        // Null data is rejected here, so no other member checks moPdfReportData before using it.
        moPdfReportData = poPdfReportData ?? throw new ArgumentException("poPdfReportData may not be null");
    }

    /// <summary>
    /// Creates the final report.
    /// </summary>
    public void Create()
    {
        // PDF failures are caught and shown, so the CSV and zip steps still run; exceptions raised
        // by the CSV step outside CreateTextFile are not caught here.
        if (moPdfReportData.ReportTypes.Contains(eReportType.PDF))
        {
            try
            {
                CreatePDFReport();
            }
            catch (Exception loEx)
            {
                DisplayAndLogException(loEx);
            }
        }

        if (moPdfReportData.ReportTypes.Contains(eReportType.CSV))
        {
            CreateCSVReport();
        }

        // Runs whatever report types were chosen; the returned string is ignored.
        CreateZipFileWithReports();
    }

    /// <summary>
    /// Creates the PDF report
    /// </summary>
    protected void CreatePDFReport()
    {
        //Get lang specific meta data for PDF document
        iPDFMetaDataInformation loMetaInfo = GetPDFMetaInfoForRegion();

        // Creation and Modified each read the local clock separately.
        var loDocumentType = new SKDocumentPdfMetadata
        {
            Author = loMetaInfo.Author,
            Creation = DateTime.Now,
            Creator = loMetaInfo.Creator,
            Keywords = loMetaInfo.Keywords,
            Modified = DateTime.Now,
            Producer = loMetaInfo.Producer,
            Subject = loMetaInfo.Subject,
            Title = loMetaInfo.Title
        };

        // The base path is trimmed of trailing separators and whitespace before the extension is
        // added, e.g. "report\" becomes "report.pdf".
        string lcPath = TrimEnding(moPdfReportData.PathAndNameToCreateFile) + PDF_FILEXTENSION;

        // The document sits inside the stream's using block, so it is disposed before the stream,
        // and the file is opened only after both blocks have closed.
        using (SKFileWStream wstream = new SKFileWStream(lcPath))
        {
            using (SKDocument document = SKDocument.CreatePdf(wstream,
                                                              loDocumentType))
            {

                // Standard order renders only AGP, pump settings and the two insulin views; any
                // other selected pages are left out.
                if (moPdfReportData.StandardReportOrder)
                {
                    PrepareStandardReportOrder(document);
                }
                else
                {
                    PrepareAllOrSelectedReportOrders(document);
                }
            }
        }

        OpenFile(lcPath);
    }

    /// <summary>
    /// Lays out every selected view in a fixed order (overall, standard day, AGP, logbook, daily
    /// summary, distribution, weekly insulin, day-by-day insulin, trends, pump settings). Each
    /// view's first page is the previous last page plus one. Example: overall with 1 page gives
    /// start 1 and counter 1; standard day with 2 pages gives start 2 and counter 3; AGP then
    /// starts at 4.
    /// </summary>
    private void PrepareAllOrSelectedReportOrders(SKDocument ptDocument)
    {
        int lnCounter = 0, lnOverallViewCounter = 0, lnLogbookChronologicalViewCounter = 0,
            lnLogbookLogbookViewCounter = 0, lnTotalAmountAGPViewPage = 0, lnTotalAmountTrendsPage = 0,
            lnTotalAmountPumpsettingPages = 0, lnTotalAmountDistributionPage = 0,
            lnTotalAmountStandardViewPage = 0, lnTotalAmountOverallPage = 0, lnTotalAmountInsulinDayPage = 0, lnTotalAmountInsulinWeekPage = 0;
        // Start values are read only when the matching page is selected, because the second pass
        // repeats the same Pages check; -1 and 0 are only initial values.
        int  lnStartOverall = -1, lnStartAGP = -1, lnStartLogbookChronological = -1, lnStartLogbookLogbook = -1,
             lnStartDistribution = -1, lnStartPumpsetting = -1, lnStartTrends = -1, lnStartStandardView = -1, lnStartInsulinDayReport=0, lnStartInsulinWeekReport=0;

        cOverallView? loOverallViewReport = null;
        cLogbookChronologicalView? loLogbookChronologicalViewReport = null;
        cLogbookLogbookView? loLogbookLogbookViewReport = null;
        cDistributionView? loDistributionViewReport = null;
        cStandardDayView? loStandardViewReport = null;
        cAGPView? loAGPViewReport = null;
        cTrendReportView? loTrendViewReport = null;
        cPumpsettingsReport? loPumpsettingsReport = null;
        cInsulinReportDayByDayView? loInsulinDayReport=null;
        cInsulinReportWeeklyView? loInsulinWeekReport=null;


        //Overall view is on page 1
        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.OverallView))
        {
            // The overall view is always first; when it is not selected lnCounter stays 0, so the
            // next selected view starts at page 1.
            lnStartOverall = 1;
            loOverallViewReport = new cOverallView(moPdfReportData, ePageFormat.DinA4Quer);
            lnTotalAmountOverallPage = loOverallViewReport.GetMaxAmountOfPagesForView();
            // Counter holds the last page used so far: start + count - 1.
            lnCounter = lnStartOverall + lnTotalAmountOverallPage - 1;
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.StandardDayView))
        {
            loStandardViewReport = new cStandardDayView(moPdfReportData, ePageFormat.DinA4Quer);
            
            lnStartStandardView = lnCounter + 1;
            lnTotalAmountStandardViewPage += loStandardViewReport.GetMaxAmountOfPagesForView();
            
            lnCounter = lnStartStandardView + lnTotalAmountStandardViewPage - 1;
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.AGPView))
        {
            lnStartAGP = lnCounter + 1;
            // lnCounter is an out argument, so the helper overwrites it with the AGP view's last
            // page.
            lnTotalAmountAGPViewPage = PrepareAGPReportPage(out lnCounter,
                                                            lnTotalAmountAGPViewPage,
                                                            lnStartAGP,
                                                            out loAGPViewReport);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.LogbookPage))
        {
            lnStartLogbookChronological = lnCounter + 1;
            loLogbookChronologicalViewReport =
                new cLogbookChronologicalView(moPdfReportData, ePageFormat.DinA4);
            // These views are given their start page before their page count is read, so data
            // preparation happens first.
            loLogbookChronologicalViewReport.PrepareDataForReport(lnStartLogbookChronological);
            lnLogbookChronologicalViewCounter =
                loLogbookChronologicalViewReport.GetMaxAmountOfPagesForView();
            lnCounter = lnStartLogbookChronological + lnLogbookChronologicalViewCounter - 1;
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.DailySummary))
        {
            lnStartLogbookLogbook = lnCounter + 1;
            loLogbookLogbookViewReport = new cLogbookLogbookView(moPdfReportData, ePageFormat.DinA4);
            loLogbookLogbookViewReport.PrepareDataForReport(lnStartLogbookLogbook);
            lnLogbookLogbookViewCounter = loLogbookLogbookViewReport.GetMaxAmountOfPagesForView();
            lnCounter = lnStartLogbookLogbook + lnLogbookLogbookViewCounter - 1;
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.DistributionView))
        {
            loDistributionViewReport = new cDistributionView(moPdfReportData, ePageFormat.DinA4Quer);
            lnStartDistribution = lnCounter + 1;
            lnTotalAmountDistributionPage += loDistributionViewReport.GetMaxAmountOfPagesForView();
            lnCounter = lnStartDistribution + lnTotalAmountDistributionPage - 1;
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.InsulinReport))
        {
            loInsulinWeekReport = new cInsulinReportWeeklyView(moPdfReportData, ePageFormat.DinA4Quer);
            lnStartInsulinWeekReport = lnCounter + 1;
            lnTotalAmountInsulinWeekPage += loInsulinWeekReport.GetMaxAmountOfPagesForView();
            lnCounter = lnStartInsulinWeekReport + lnTotalAmountInsulinWeekPage - 1;
        }
        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.InsulinDayByDayReport))
        {
            loInsulinDayReport = new cInsulinReportDayByDayView(moPdfReportData, ePageFormat.DinA4);
            lnStartInsulinDayReport = lnCounter +1;
            loInsulinDayReport.PrepareDataForReport(lnStartInsulinDayReport);
            lnTotalAmountInsulinDayPage = loInsulinDayReport.GetMaxAmountOfPagesForView();
            lnCounter = lnStartInsulinDayReport + lnTotalAmountInsulinDayPage - 1;
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.TrendReport))
        {
            loTrendViewReport = new cTrendReportView(moPdfReportData, ePageFormat.DinA4Quer);
            lnStartTrends = lnCounter + 1;
            
            lnTotalAmountTrendsPage += loTrendViewReport.GetMaxAmountOfPagesForView();
            
            lnCounter = lnStartTrends + lnTotalAmountTrendsPage - 1;
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.PumpSettings))
        {
            // The helper returns the new last page and hands back the start page, count and view
            // through out parameters.
            lnCounter = PreparePumpSettingsReportPage(lnCounter,
                                                      out lnTotalAmountPumpsettingPages,
                                                      out lnStartPumpsetting,
                                                      out loPumpsettingsReport);
        }
        
        // Second pass: views draw in the same order as the first pass, so pages are added in
        // ascending number. Each view gets its own start page and the final lnCounter, which is
        // the total page count.
        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.OverallView))
        {
            loOverallViewReport.CreatePage(ptDocument, lnStartOverall, lnCounter);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.StandardDayView))
        {
            loStandardViewReport.CreatePages(ptDocument, lnStartStandardView, lnCounter);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.AGPView))
        {
            loAGPViewReport.CreatePages(ptDocument, lnStartAGP, lnCounter);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.LogbookPage))
        {
            loLogbookChronologicalViewReport.CreatePages(ptDocument,
                                                         lnStartLogbookChronological,
                                                         lnCounter);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.DailySummary))
        {
            loLogbookLogbookViewReport.CreatePages(ptDocument, lnStartLogbookLogbook, lnCounter);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.DistributionView))
        {
            loDistributionViewReport.CreatePages(ptDocument, lnStartDistribution, lnCounter);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.InsulinReport))
        {
            loInsulinWeekReport.CreatePages(ptDocument,lnStartInsulinWeekReport,lnCounter);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.InsulinDayByDayReport))
        {
            loInsulinDayReport.CreatePages(ptDocument, lnStartInsulinDayReport, lnCounter);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.TrendReport))
        {
            loTrendViewReport.CreatePages(ptDocument, lnStartTrends, lnCounter);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.PumpSettings))
        {
            // Pump settings is the last view in this order, so its pages end at lnCounter.
            loPumpsettingsReport.CreatePage(ptDocument, lnStartPumpsetting, lnCounter);
        }
    }

    /// <summary>
    /// Lays out AGP, pump settings, weekly insulin and day-by-day insulin in that order, using the
    /// same start/counter scheme as the other ordering. Example: AGP with 2 pages covers pages 1–2,
    /// and pump settings with 1 page starts at 3, leaving counter at 3.
    /// </summary>
    internal void PrepareStandardReportOrder(SKDocument ptDocument)
    {
        int lnCounter = 0, lnTotalAmountAGPViewPage = 0, lnTotalAmountTrendsPage = 0,
            lnTotalAmountPumpsettingPages = 0;
        int lnStartAGP = -1, lnStartTrends = -1, lnStartPumpsetting = -1;
        cAGPView? loAGPViewReport = null;
        cPumpsettingsReport? loPumpsettingsReport = null;

        //change the order here to change the order of the final report
        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.AGPView))
        {
            // AGP opens the report at page 1; when it is not selected lnCounter stays 0.
            lnStartAGP = 1;
            lnTotalAmountAGPViewPage = PrepareAGPReportPage(out lnCounter,
                                                            lnTotalAmountAGPViewPage,
                                                            lnStartAGP,
                                                            out loAGPViewReport);
        }

        if(moPdfReportData.Pages.Any( x => x.Page is ePDFReportPage.PumpSettings))
        {
             lnCounter = PreparePumpSettingsReportPage(lnCounter,
                                                      out lnTotalAmountPumpsettingPages,
                                                      out lnStartPumpsetting,
                                                      out loPumpsettingsReport);
        }

        // These variables are declared here, but the insulin views still follow the same two-pass
        // pattern.
        cInsulinReportWeeklyView? loInsulinWeekReport = null;
        int lnStartInsulinWeekReport=0;
        int lnTotalAmountInsulinWeekPage = 0;
        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.InsulinReport))
        {
            loInsulinWeekReport = new cInsulinReportWeeklyView(moPdfReportData, ePageFormat.DinA4Quer);
            lnStartInsulinWeekReport = lnCounter + 1;
            lnTotalAmountInsulinWeekPage += loInsulinWeekReport.GetMaxAmountOfPagesForView();
            lnCounter = lnStartInsulinWeekReport + lnTotalAmountInsulinWeekPage - 1;
        }

        cInsulinReportDayByDayView? loInsulinDayReport=null;
        int lnStartInsulinDayReport = 0;
        int lnTotalAmountInsulinDayPage = 0;
        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.InsulinDayByDayReport))
        {
            loInsulinDayReport = new cInsulinReportDayByDayView(moPdfReportData, ePageFormat.DinA4);
            lnStartInsulinDayReport = lnCounter + 1;
            loInsulinDayReport.PrepareDataForReport(lnStartInsulinDayReport);
            lnTotalAmountInsulinDayPage = loInsulinDayReport.GetMaxAmountOfPagesForView();
            lnCounter = lnStartInsulinDayReport + lnTotalAmountInsulinDayPage - 1;
        }

        // All views are laid out before any drawing starts, so each draw call receives the final
        // total as lnCounter.
        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.AGPView))
        {
            loAGPViewReport.CreatePages(ptDocument, lnStartAGP, lnCounter);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.PumpSettings))
        {
            loPumpsettingsReport.CreatePage(ptDocument, lnStartPumpsetting, lnCounter);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.InsulinReport))
        {
            loInsulinWeekReport.CreatePages(ptDocument, lnStartInsulinWeekReport, lnCounter);
        }

        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.InsulinDayByDayReport))
        {
            loInsulinDayReport.CreatePages(ptDocument, lnStartInsulinDayReport, lnCounter);
        }
    }

    /// <summary>
    /// Builds the pump settings view in A4, sets its start to the current last page + 1 and returns
    /// its new last page. Example: current 5 with 2 pages gives start 6 and returns 7.
    /// </summary>
    private int PreparePumpSettingsReportPage(int ptCurrentCounter, out int ptTotalAmountPumpsettingPages, out int ptStartPumpSettings, out cPumpsettingsReport ptPumpSettingsReport)
    {
        ptPumpSettingsReport = new cPumpsettingsReport(moPdfReportData, ePageFormat.DinA4);
        ptStartPumpSettings = ptCurrentCounter + 1;
     
        ptTotalAmountPumpsettingPages = ptPumpSettingsReport.GetMaxAmountOfPagesForView();

        ptCurrentCounter = ptStartPumpSettings + ptTotalAmountPumpsettingPages - 1;
        return ptCurrentCounter;
    }

    /// <summary>
    /// Builds the AGP view in US Letter, adds its page count to the incoming total and sets the out
    /// counter to start + total - 1. Both callers pass 0 as the total, so the return value is the
    /// AGP page count. Example: start 4 with 3 pages gives counter 6 and returns 3.
    /// </summary>
    internal int PrepareAGPReportPage(out int ptCurrentCounter,
                                      int ptTotalAmountAGPViewPage,
                                      int ptStartAGP,
                                      out cAGPView ptAGPViewReport)
    {
        ptAGPViewReport = new cAGPView(moPdfReportData, ePageFormat.USLetter);
        ptTotalAmountAGPViewPage +=  ptAGPViewReport.GetMaxAmountOfPagesForView();
       
        ptCurrentCounter = ptStartAGP + ptTotalAmountAGPViewPage - 1;
        
        return ptTotalAmountAGPViewPage;
    }

    private iPDFMetaDataInformation GetPDFMetaInfoForRegion()
    {
        // The toggle switch decides which of the two metadata classes supplies the author, title
        // and other PDF metadata fields.
        if (Core.ToggleSwitch.cToggleSwitchService.Instance.IsNonMylifeBrand)
        {
            return new cPDFMetaDataInformationCa();
        }
        
        return new cPDFMetaDataInformationEu();
    }

    /// <summary>
    /// creates the csv report
    /// </summary>
    protected void CreateCSVReport()
    {
        //Sequence is sensitive, first create csv report, then open csv report
        if (moPdfReportData.Pages.Any(x => x.Page is ePDFReportPage.LogbookPage))
        {
            // A CSV is produced only when the logbook page is selected; other selections write no
            // CSV.
            string lcReport = new cLogbookReport(moPdfReportData).GetCSVReport();
            string lcPath = TrimEnding(moPdfReportData.PathAndNameToCreateFile) + CSV_FILEXTENSION;

            // The file is opened only if writing succeeded; a failed write has already been shown
            // and logged.
            if (!CreateTextFile(lcPath, lcReport))
                return;

            OpenFile(lcPath);
        }
    }

    /// <summary>
    /// Writes the text as UTF-8 bytes without a byte-order mark. FileMode.Create replaces an
    /// existing file. Any exception is logged and shown, and false is returned instead of throwing.
    /// </summary>
    private bool CreateTextFile(string ptPath, string ptContent)
    {
        try
        {
            using (FileStream loFs = new FileStream(ptPath, FileMode.Create))
            {
                // The string is encoded twice: once to get the bytes and once to get their count.
                loFs.Write(Encoding.UTF8.GetBytes(ptContent), 0, Encoding.UTF8.GetByteCount(ptContent));
            }
        }
        catch (Exception e)
        {
            DisplayAndLogException(e);
            return false;
        }

        return true;
    }

    /// <summary>
    /// gets rid of ending
    /// </summary>
    /// <param name="ptPathToTrim"></param>
    /// <returns></returns>
    protected string TrimEnding(string ptPathToTrim)
    {
        // Each TrimEnd strips only its own character, in this order, so "a/\" becomes "a/", and
        // "a/ " also keeps its slash because whitespace is trimmed last. A null path throws here.
        ptPathToTrim = ptPathToTrim.TrimEnd('/');
        ptPathToTrim = ptPathToTrim.TrimEnd('\\');
        ptPathToTrim = ptPathToTrim.TrimEnd();

        return ptPathToTrim;
    }

    /// <summary>
    /// Displays and logs exception
    /// </summary>
    /// <param name="poException">The exception to be dsiplayed and logged</param>
    protected void DisplayAndLogException(Exception poException)
    {
        // Logging runs before display, so the exception is recorded even if DisplayException
        // throws, as the base version does.
        aLogger.LogException(this, poException);

        DisplayException(poException);
    }

    #region native methods

    /// <summary>
    /// Base version creates nothing and returns an empty string; Create calls it on every run.
    /// </summary>
    public virtual string CreateZipFileWithReports()
    {
        return string.Empty;
    }
    /// <summary>
    /// Base version throws, so showing an error requires a derived override.
    /// </summary>
    public virtual void DisplayException(Exception ptMessage)
    {
        throw new NotImplementedException("DisplayException");
    }

    /// <summary>
    /// Opens the file with default app
    /// </summary>
    /// <param name="ptPathToFileToBeOpened">The file to be opened</param>
    /// <returns></returns>
    public virtual bool OpenFile(string ptPathToFileToBeOpened)
    {
        // Both the PDF and CSV steps call this after writing, so a derived class has to override
        // it for those steps to finish without an exception.
        throw new NotImplementedException("OpenFile");
    }
   
    #endregion
}
