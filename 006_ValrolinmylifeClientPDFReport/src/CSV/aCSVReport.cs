using System;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.PDFReport.Pages;
using Valrolin.mylife.Client.Services;
using Environment = System.Environment;

namespace Valrolin.mylife.Client.PDFReport.CSV
{
    /// <summary>
    /// Base for CSV exports; derived classes override GetCSVReport and use GetEscapedString for
    /// every field.
    /// </summary>
    public class aCSVReport
    {
        protected IPDFReportData moReportData;

        public aCSVReport(IPDFReportData poReportData)
        {
            moReportData = poReportData;
        }

        /// <summary>
        /// Throws unless a derived class overrides it.
        /// </summary>
        public virtual string GetCSVReport()
        {
            //has to be implemented in every child class
            throw new NotImplementedException("CSV report not implemented for this page");
        }

        /// <summary>
        /// Null, empty or whitespace-only input gives an empty field with no quotes. Otherwise the
        /// value is wrapped in double quotes, each inner quote is doubled, and
        /// Environment.NewLine sequences are removed so a record stays on one line. Example: say
        /// "hi" becomes "say ""hi""".
        /// </summary>
        public string GetEscapedString(string ptString)
        {
            string tsString = "";
            if (!string.IsNullOrWhiteSpace(ptString))
            {

                tsString = "\"" + ptString.Replace("\"", "\"\"") + "\"";
                //Remove new line seperator
                tsString = tsString.Replace(Environment.NewLine,"");
            }
            return tsString;
        }

    }
}
