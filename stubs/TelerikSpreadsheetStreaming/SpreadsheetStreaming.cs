// Stand-in for Telerik.Documents.SpreadsheetStreaming (Telerik's streaming spreadsheet exporter), which
// is not served. Only the members 006's Excel/cLogbookReport calls, plus the factory that opens a
// workbook: rows and cells are written in order into a ClosedXML workbook, which is saved as .xlsx to
// the given stream when the workbook exporter is disposed.
using System;
using System.IO;
using ClosedXML.Excel;

namespace Telerik.Documents.SpreadsheetStreaming
{
    public enum SpreadDocumentFormat
    {
        Xlsx
    }

    public interface IWorkbookExporter : IDisposable
    {
        IWorksheetExporter CreateWorksheetExporter(string ptName);
    }

    public interface IWorksheetExporter : IDisposable
    {
        IRowExporter CreateRowExporter();
    }

    public interface IRowExporter : IDisposable
    {
        ICellExporter CreateCellExporter();
    }

    public interface ICellExporter : IDisposable
    {
        void SetValue(string ptValue);
    }

    public static class SpreadExporter
    {
        /// <summary>
        /// The format argument is ignored here, and the workbook is always saved as .xlsx.
        /// Telerik's exporter uses this argument to choose the output format, and it also supports
        /// CSV.
        /// </summary>
        public static IWorkbookExporter CreateWorkbookExporter(SpreadDocumentFormat peFormat, Stream poStream)
        {
            return new cWorkbookExporter(poStream);
        }

        private class cWorkbookExporter : IWorkbookExporter
        {
            private readonly XLWorkbook moWorkbook = new XLWorkbook();
            private readonly Stream moStream;

            public cWorkbookExporter(Stream poStream)
            {
                moStream = poStream;
            }

            public IWorksheetExporter CreateWorksheetExporter(string ptName)
            {
                return new cWorksheetExporter(moWorkbook.AddWorksheet(ptName));
            }

            public void Dispose()
            {
                moWorkbook.SaveAs(moStream);
                moWorkbook.Dispose();
            }
        }

        private class cWorksheetExporter : IWorksheetExporter
        {
            private readonly IXLWorksheet moSheet;
            private int miRow;

            public cWorksheetExporter(IXLWorksheet poSheet)
            {
                moSheet = poSheet;
            }

            public IRowExporter CreateRowExporter()
            {
                return new cRowExporter(moSheet.Row(++miRow));
            }

            public void Dispose()
            {
            }
        }

        private class cRowExporter : IRowExporter
        {
            private readonly IXLRow moRow;
            private int miColumn;

            public cRowExporter(IXLRow poRow)
            {
                moRow = poRow;
            }

            public ICellExporter CreateCellExporter()
            {
                return new cCellExporter(moRow.Cell(++miColumn));
            }

            public void Dispose()
            {
            }
        }

        private class cCellExporter : ICellExporter
        {
            private readonly IXLCell moCell;

            public cCellExporter(IXLCell poCell)
            {
                moCell = poCell;
            }

            public void SetValue(string ptValue)
            {
                moCell.Value = ptValue;
            }

            public void Dispose()
            {
            }
        }
    }
}
