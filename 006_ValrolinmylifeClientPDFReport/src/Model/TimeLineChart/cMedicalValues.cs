/*
 * Defines two holders for timeline values. cMedicalValue<T> is an abstract base whose value,
 * timestamp and optional note only subclasses may set, with Value open to override.
 * cPrintableValue<T> fixes value, average flag, timestamp and marker index at construction and
 * leaves note index, note and the BG list settable.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.PDFReport.Model.TimeLineChart
{
    internal abstract class cMedicalValue<T>
    {

        public string Note { get; protected set; }

        public DateTime Timestamp { get; protected set; }

        public virtual T Value { get; protected set; }

        protected cMedicalValue(T poValue, DateTime pdtTimestamp, string ptNote = null)
        {
            this.Value = poValue;
            this.Timestamp = pdtTimestamp;
            this.Note = ptNote;
        }
    }

    internal class cPrintableValue<T>
    {
        public cPrintableValue(T poValue,
                               bool pbIsAverage,
                               DateTime pdtTimeStamp,
                               int piNotesIndex,
                               int piMarkerIndex
                               )
        {
            this.Value = poValue;
            this.IsAverage = pbIsAverage;
            this.Timestamp = pdtTimeStamp;
            this.NotesIndex = piNotesIndex;
            this.MarkerIndex = piMarkerIndex;
            // Note starts as an empty string and Markers as an empty list, so neither is null
            // after construction; Markers cannot be replaced, but its contents can change.
            this.Note = "";
            this.Markers = new List<ISet<cImageData>>();

            BGValuesToCreateNote = new List<cEventBg>();
        }

        public bool IsAverage { get; }

        public T Value { get; }

        public DateTime Timestamp { get; }

        public int MarkerIndex { get; }

        public int NotesIndex { get; set; }

        public string Note { get; set; }

        public List<cEventBg> BGValuesToCreateNote { get; set; }

        public IList<ISet<cImageData>> Markers { get; }
    }
}
