/*
 * Walks the readout entries in order and computes a suggested time for each. It uses a
 * cTimeCorrector that starts from the PC and device clocks at readout and is told of every date or
 * time change the device recorded. When an entry lies earlier than the one before it and is not
 * itself a date or time set, a device reset is assumed and a new corrector starts from that
 * entry's time. The analysis then sets DataCorrectionByUserIsNeeded if any corrector saw more than
 * the allowed time difference.
 */
using Valrolin.mylife.Client.DeviceImport;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Client.Entities;
using NodaTime;



namespace Valrolin.mylife.Client.DesktopUI.DeviceImport
{
    /// <summary>
    /// Ermittelt die Suggested Local Times und ermittelt, ob User etwas selektieren muss.
    /// </summary>
    internal class cImportDataAnalyzer
    {
        private readonly cDateTimeService moDateTimeService;
        private readonly iFormatting moFormattingService;
        private readonly cGenericTypeCollection<cEventType> moManufacturerEventTypes;
        /// <summary>
        /// Held so that InitializeTimeFixer can fold each replaced corrector's flag into the data;
        /// Analyze sets it before the first call.
        /// </summary>
        private cDeviceImportData moDeviceImportData;

        public cImportDataAnalyzer(cDateTimeService poDateTimeService, iFormatting poFormattingService, cGenericTypeCollection<cEventType> poManufacturerEventTypes)
        {
            moDateTimeService = poDateTimeService;
            moFormattingService = poFormattingService;
            moManufacturerEventTypes = poManufacturerEventTypes;
        }

        public void Analyze(cDeviceImportData poDeviceImportData)
        {
            moDeviceImportData = poDeviceImportData;

            Instant? ldtEarlierEventDateTime = null;

            // The flag is cleared first and afterwards only OR-ed with each corrector's result, so
            // a single corrector over the limit is enough to set it.
            moDeviceImportData.DataCorrectionByUserIsNeeded = false;
            cTimeCorrector loTimeFixer = null;

            this.InitializeTimeFixer(ref loTimeFixer, moDeviceImportData.PcDateTimeOnReadout, moDeviceImportData.DeviceDateTimeOnReadout);

            foreach (var loDeviceImportEntry in moDeviceImportData.DeviceReadoutEntries)
            {
                // Example: entries at 10:00, 11:00 and 09:00. The third lies before 11:00, so
                // unless it is a date or time set it starts a new corrector with 09:00 as both
                // reference times.
                if (this.DeviceResetHasOccurred(loDeviceImportEntry.EventDateTime, ldtEarlierEventDateTime, loDeviceImportEntry.EventTypeId))
                {
                    this.InitializeTimeFixer(ref loTimeFixer, loDeviceImportEntry.EventDateTime, loDeviceImportEntry.EventDateTime);
                }

                switch (loDeviceImportEntry.EventTypeId)
                {
                    case (int)eManufacturerEventTypes.DeviceDateSet:
                        this.ProcessDateChange(loDeviceImportEntry, loTimeFixer);
                        break;

                    case (int)eManufacturerEventTypes.DeviceTimeSet:
                        this.ProcessTimeChange(loDeviceImportEntry, loTimeFixer);
                        break;

                    default:
                        loDeviceImportEntry.SuggestedDateTime = loTimeFixer.GetCorrection(loDeviceImportEntry.EventDateTime);
                        break;
                }

                // The raw device time, not the suggested one, is kept for the next comparison.
                ldtEarlierEventDateTime = loDeviceImportEntry.EventDateTime;
            }

            // This folds in the last corrector, which InitializeTimeFixer never replaced.
            poDeviceImportData.DataCorrectionByUserIsNeeded |= loTimeFixer.HasHadMoreThanAllowedTimeDifference;
        }

        private void InitializeTimeFixer(ref cTimeCorrector poCurrentTimeFixer, NodaTime.Instant pdtPcDateTime, NodaTime.Instant pdtDeviceDateTime)
        {
            if (poCurrentTimeFixer != null)
            {
                moDeviceImportData.DataCorrectionByUserIsNeeded |= poCurrentTimeFixer.HasHadMoreThanAllowedTimeDifference;
            }

            // After a reset, both arguments are the entry's own time.
            poCurrentTimeFixer = new cTimeCorrector(pdtPcDateTime, pdtDeviceDateTime);
        }

        /// <summary>
        /// The names are swapped: the first argument is the current entry's time and the second is
        /// the previous one; a reset is the current entry lying before the previous one. On the
        /// first entry the previous time is null, so the lifted comparison is false.
        /// </summary>
        private bool DeviceResetHasOccurred(NodaTime.Instant pdtEarlierEventDateTime, NodaTime.Instant? ldtLaterEventDataTime, int piEventTypeId)
        {
            return pdtEarlierEventDateTime < ldtLaterEventDataTime &&
                piEventTypeId != (int)eManufacturerEventTypes.DeviceDateSet &&
                piEventTypeId != (int)eManufacturerEventTypes.DeviceTimeSet;
        }

        private void ProcessDateChange(cDeviceImportEntry poEntry, cTimeCorrector poTimeFixer)
        {
            var ldtSourceTime = this.moDateTimeService.GetAsLocalDateTime(poEntry.EventDateTime);

            var ldatDate = poEntry.DateAfterChange;
            // Example: an entry at local 14:30:05 gives the DateAfterChange day at 14:30:05; any
            // fraction of a second is dropped.
            var ldtDeviceTime = new LocalDateTime(ldatDate.Year, ldatDate.Month, ldatDate.Day,
                ldtSourceTime.Hour, ldtSourceTime.Minute, ldtSourceTime.Second);
            var ldatSuggestedTime = this.moDateTimeService.ConvertToInstant(ldtDeviceTime);
            // The corrector is told of the change before the entry's own suggestion is taken, so
            // that suggestion already reflects the change.
            poTimeFixer.OnDeviceTimeChanged(poEntry.EventDateTime, ldatSuggestedTime);
            poEntry.SuggestedDateTime = poTimeFixer.GetCorrection(poEntry.EventDateTime);
        }

        private void ProcessTimeChange(cDeviceImportEntry poEntry, cTimeCorrector poTimeFixer)
        {
            var ldtSourceTime = this.moDateTimeService.GetAsLocalDateTime(poEntry.EventDateTime);

            var ltm = poEntry.TimeAfterChange;
           
            // Keeps the entry's local date and takes the hour, minute and second from
            // TimeAfterChange.
            var ldtDeviceTime = new LocalDateTime(ldtSourceTime.Year, ldtSourceTime.Month, ldtSourceTime.Day,
                ltm.Hour, ltm.Minute, ltm.Second);
            var ldatSuggestedTime = (this.moDateTimeService.ConvertToInstant(ldtDeviceTime));
            poTimeFixer.OnDeviceTimeChanged(poEntry.EventDateTime, ldatSuggestedTime);
            poEntry.SuggestedDateTime = poTimeFixer.GetCorrection(poEntry.EventDateTime);
        }


    }
}
