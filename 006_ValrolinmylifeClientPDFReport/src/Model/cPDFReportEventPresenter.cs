/*
 * Holds the display strings for one event in the PDF report, along with its type id, user-defined
 * flag and layout. The constructor creates the three line lists empty so they start non-null,
 * while every string property stays null until set.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.PDFReport.Helper;

namespace Valrolin.mylife.Client.PDFReport.Model
{
    public class cPDFReportEventPresenter
    {
        public cPDFReportEventPresenter()
        {
            InformationAsLines = new List<string>();
            ValueAsLines = new List<string>();
            LabelAsLines = new List<string>();
        }

        public int EventTypeID { get; set; }

        public bool IsUserDefined { get; set; }

        public string DayOfWeek { get; set; }

        public string Date { get; set; }

        public string Time { get; set; }

        public string Label { get; set; }

        public string Value { get; set; }

        public string Unit { get; set; }

        public string InformationAsLargeString { get; set; }

        public string IconPath { get; set; }

        public List<string> InformationAsLines { get; set; }

        public List<string> LabelAsLines { get; set; }

        public List<string> ValueAsLines { get; set; }

        public IPageLayoutElement Layout { get; set; }
        public string UserComment { get; set; }
    }
}
