/*
 * Supplies the UI side of the PDF report base: it opens the generated file with the shell and
 * shows exceptions through the message service.
 */
using System;
using System.Diagnostics;
using Valrolin.mylife.Client.PDFReport;
using Valrolin.mylife.Data;
using Valrolin.mylife.Data.DataSource;

namespace Valrolin.mylife.Client.CommonUI.Code
{
    public class cPDFReport : aPDFReport
    {
        private Client.Services.iMessageService moMessageService;

        public cPDFReport(cPDFReportData poPdfReportData, Client.Services.iMessageService poMessageService) : base(poPdfReportData)
        {
            moMessageService = poMessageService;
        }

        /// <summary>
        /// UseShellExecute opens the path with its associated application. On failure the exception
        /// goes to DisplayAndLogException and the method returns false.
        /// </summary>
        public override Boolean OpenFile(String ptPathToFileToBeOpened)
        {
            try
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(ptPathToFileToBeOpened) { UseShellExecute = true });
            }
            catch (Exception ex)
            {

                DisplayAndLogException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Forwards to the message service with the same true flag used elsewhere in the client.
        /// </summary>
        public override void DisplayException(Exception poException)
        {
            moMessageService.DisplayException(poException, true);
        }
    }
}
