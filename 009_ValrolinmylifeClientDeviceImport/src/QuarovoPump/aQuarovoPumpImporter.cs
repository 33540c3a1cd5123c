/*
 * Reads a pump's logs, basal programs and settings through abstract byte-level transport calls and
 * fills a device import data set. Subclasses supply the raw reads and the index or setting-ID
 * setters; this base decodes replies as little-endian integers and checks complement-protected
 * counters. The expected order is CheckVersions and SetServiceVersions first, then
 * ExecuteReadDataFromDeviceAsync, which picks a load path by the detected version. The load paths
 * read only log entries newer than the previous upload's stored numbers, and they write the new
 * highest numbers back into the import settings for the next run. The miQuarovoPumpVersion field
 * set by CheckVersions steers every later version-dependent step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using NodaTime;
using Valrolin.mylife.Core.Logging;
using System.Text.RegularExpressions;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump
{
    /// <summary>
    /// Base for the pump importers: it holds the shared decoding and the load logic, and leaves the
    /// transport to the subclass through the abstract members below.
    /// </summary>
    public abstract class aQuarovoPumpImporter
        : cDeviceImporter
    {
        /// <summary>
        /// Setting IDs passed to SetSettingId through GetSettingValue(int); each reply is decoded
        /// as a four-byte little-endian value.
        /// </summary>
        protected const int BASAL_PROFILE_SELECTION = 1;
        protected const int BOLUS_INC_STEP_SELECTION = 3;
        protected const int REMAINING_LIFETIME = 5;
        protected const int BOLUS_AMOUNT_CAP = 112;
        protected const int BASAL_RATE_CAP = 113;
        /// <summary>
        /// Inclusive setting ID ranges for the two basal programs, 24 IDs each, one per hour: ID 14
        /// is 00:00 and 37 is 23:00 of program A, and 38 to 61 cover program B the same way, so
        /// together they give the 48 entries that ReadEntryCounts assumes.
        /// </summary>
        protected const int BASAL_PROGRAM_1_LOWER = 14;
        protected const int BASAL_PROGRAM_1_UPPER = 37;
        protected const int BASAL_PROGRAM_2_LOWER = 38;
        protected const int BASAL_PROGRAM_2_UPPER = 61;
        /// <summary>
        /// Program names, and the raw values of the BASAL_PROFILE_SELECTION setting that
        /// ReadPumpSettings maps to them; any other raw value gives an empty active program name.
        /// </summary>
        protected const string BASAL_PROGRAM_A = "A";
        protected const int BASAL_PROGRAM_A_VALUE = 3;
        protected const string BASAL_PROGRAM_B = "B";
        protected const int BASAL_PROGRAM_B_VALUE = 10;
        protected readonly iFormatting moFormatting;
        protected readonly string mtSerialNumberToConnectTo;
        protected readonly cEventFactory moEventFactory;
        protected readonly cGenericTypeCollection<cEventType> moEventTypes;
        /// <summary>
        /// Resolved once in the constructor and returned by GetDeviceType, so CreateNewDevice never
        /// repeats the lookup.
        /// </summary>
        private readonly cDeviceType moQuarovoPumpDeviceType;

        /// <summary>
        /// Codes returned by GetVersion and stored in miQuarovoPumpVersion. The field's default of
        /// 0 matches none of them, so ExecuteReadDataFromDeviceAsync and ReadEntryCounts throw
        /// until CheckVersions has succeeded.
        /// </summary>
        protected const int YPSOPUMP_VERSION_10 = 1;
        protected const int YPSOPUMP_VERSION_15 = 2;
        protected const int YPSOPUMP_VERSION_DOSE = 3;
        private int             miQuarovoPumpVersion;
        private LocalDateTime   moDateTimeOnPump;
        private cDateTimeService moDateTimeService;

        /// <summary>
        /// Transport primitives supplied by the subclass. Each Set call selects the record index or
        /// setting ID that the following Get call returns, so a Set and its Get must run in that
        /// order with no other Set between them. The SafeVar setters are the ones used on the dose
        /// branch.
        /// </summary>
        protected abstract byte[] GetSystemDate();
        protected abstract byte[] GetSystemTime();
        protected abstract byte[] GetAlarmEntryCount();
        protected abstract byte[] GetAlarmEntry();
        protected abstract void SetAlarmEntryIndex(int piEventNo);
        protected abstract void SetAlarmEntryIndexSafeVar(int piEventNo);
        protected abstract byte[] GetEventEntryCount();
        protected abstract byte[] GetEventEntry();
        protected abstract void SetEventEntryIndex(int piEventNo);
        protected abstract void SetEventEntryIndexSafeVar(int piEventNo);
        protected abstract byte[] GetSystemEntryCount();
        protected abstract byte[] GetSystemEntry();
        protected abstract void SetSystemEntryIndex(int piEventNo);
        protected abstract void SetSystemEntryIndexSafeVar(int piEventNo);
        protected abstract void SetSettingId(int piIndex);
        protected abstract byte[] GetSettingValue();
        protected abstract byte[] GetMasterSoftwareVersion();
        protected abstract byte[] GetSupervisorSoftwareVersion();
        protected abstract byte[] GetPumpBaseServiceVersion();
        protected abstract byte[] GetHistoryServiceVersion();
        protected abstract byte[] GetSettingsServiceVersion();     
        
        /// <summary>
        /// Stores the collaborators and resolves the device type; the base class receives the
        /// shared services, while the event factory, event types and formatting stay here for the
        /// entry factory and the data processor.
        /// </summary>
        public aQuarovoPumpImporter
            (Guid poSelectedPatientId
            ,iDeviceService poDeviceService
            ,cDateTimeService poDateTimeService
            ,cEventFactory poEventFactory
            ,cGenericTypeCollection<cEventType> poEventTypes
            ,iFormatting poFormatting
            ,Action<cDeviceImportUiActionEventArgs> poUserActionNeeded
            ,Action<cDialogMessageEventArgs> poProcessMessageBoxRequest
             , IAuditLogService poAuditLogService
             , IPatientService poPatientService
             , iApplicationService poApplicationService
            )
            : base(poSelectedPatientId
                  ,poDeviceService
                  ,poDateTimeService
                  ,poUserActionNeeded
                  ,poProcessMessageBoxRequest
                  ,poAuditLogService
                  , poPatientService
                  , poApplicationService
                  )
        {
            moDateTimeService = poDateTimeService;
            // The debug text calls ToString on several parameters, so the block is wrapped to make
            // a failure while building it only a logged exception instead of a failed
            // construction.
            try {
                aLogger.LogDebug(GetType(), "public aQuarovoPumpImporter( ...  poSelectedPatientId : " + poSelectedPatientId.ToString() + "poDeviceService : " + poDeviceService.ToString() + "poDateTimeService : " + poDateTimeService.ToString() + "poEventFactory : " + poEventFactory.ToString() + "poEventTypes TypeDefinitions.Count  : " + poEventTypes.TypeDefinitions.Count.ToString() + "poDeviceService : " + poDeviceService.ToString() + " iFormatting poFormatting,  Action<cDeviceImportUiActionEventArgs> poUserActionNeeded,  Action<cDialogMessageEventArgs> poProcessMessageBoxRequest,  I AuditLogService poAuditLogService,  IPatientService poPatientService,  iApplicationService poApplicationService ");
            }
            catch (Exception loEx) {
                aLogger.LogException(this, loEx);
            }

            moEventFactory = poEventFactory;
            moEventTypes = poEventTypes;
            moFormatting = poFormatting;
            // First throws InvalidOperationException when the device service returns no type with
            // id 1, so construction fails in that case.
            moQuarovoPumpDeviceType = poDeviceService.GetDeviceTypes().TypeDefinitions.Where(loItem => loItem.DeviceTypeId == 1).First();
            aLogger.LogDebug(GetType(), "public aQuarovoPumpImporter( ... ) end of the method. } ");
        }

        /// <summary>
        /// Builds a new processor on every access, sharing the event factory and the date service.
        /// </summary>
        public override cDeviceImportDataProcessor DeviceImportDataProcessor => new cQuarovoPumpDataProcessor(moEventFactory, moDateTimeService);

        /// <summary>
        /// Entry totals set by ReadEntryCounts; the load methods use them both for the progress
        /// total and as the number of records to read from each log.
        /// </summary>
        public int AlertEntryCount { get; set; }
        public int BasalEntryCount { get; set; }
        public int EventEntryCount { get; set; }
        public int SystemEntryCount { get; set; }
        public int PumpSettingsCount { get; set; }

        protected override cDeviceType GetDeviceType()
        {
            return moQuarovoPumpDeviceType;
        }

        protected override string DeviceSerialNumber { get; set; }
        protected override string DeviceVersion { get; set; }
        protected override string PumpBaseServiceVersion { get; set; }
        protected override string HistoryServiceVersion { get; set; }
        protected override string SettingsServiceVersion { get; set; }

        /// <summary>
        /// Creates the device record with an empty ID; serial number, version and the three service
        /// versions are whatever CheckVersions and SetServiceVersions stored, or null when those
        /// did not run or got no zero-terminated reply.
        /// </summary>
        protected override cDevice CreateNewDevice()
        {
            return new cDevice
            {
                DeviceId = Guid.Empty,
                DeviceTypeId = GetDeviceType().DeviceTypeId,
                SerialNumber = DeviceSerialNumber,
                Version = DeviceVersion,
                HistoryServiceVersion = HistoryServiceVersion,
                SettingsServiceVersion = SettingsServiceVersion,
                PumpBaseServiceVersion = PumpBaseServiceVersion,
            };
        }

        protected override void BeforeImport(iDeviceImportStateNotifier poDeviceImportStateNotifier)
        {
            // Only advances the notifier's state; no pump access happens here.
            poDeviceImportStateNotifier.CurrentImportState = eImportState.InitializeReadingData;
        }

        protected async Task ExecuteReadDataFromDeviceAsync
            (cDeviceImportData poResultDataSet
            ,CancellationToken poCancellationToken)
        {
            // miQuarovoPumpVersion is set only by CheckVersions. That must run first, or the default
            // branch throws.
            switch(miQuarovoPumpVersion){
                case (YPSOPUMP_VERSION_10):{
                    // LoadDataAsync10 later casts the data set's settings to
                    // cQuarovoPumpSettings11, so this initialization must come first and leave an
                    // object of that type.
                    poResultDataSet.DeviceDataSet.InitializeYpsopumpSettingsByVersion(eQuarovoPumpVersion.QuarovoPump);
                    await LoadDataAsync10(poResultDataSet, poCancellationToken);
                    break;
                }
                case (YPSOPUMP_VERSION_15):{
                    poResultDataSet.DeviceDataSet.InitializeYpsopumpSettingsByVersion(eQuarovoPumpVersion.QuarovoPump15);
                    // LoadDataAsync15 casts the settings to cQuarovoPumpSettings15 after reading,
                    // so the initialization must produce that type on both the 1.5 branch and the
                    // dose branch.
                    await LoadDataAsync15(poResultDataSet, poCancellationToken, SetEventEntryIndex, SetAlarmEntryIndex, SetSystemEntryIndex, eQuarovoPumpVersion.QuarovoPump15);
                    break;
                }
                case (YPSOPUMP_VERSION_DOSE):{
                    poResultDataSet.DeviceDataSet.InitializeYpsopumpSettingsByVersion(eQuarovoPumpVersion.QuarovoPumpDose);
                    // The dose branch shares LoadDataAsync15 with the 1.5 branch and differs only
                    // in the SafeVar index setters and the version value passed on to the entry
                    // reader.
                    await LoadDataAsync15(poResultDataSet, poCancellationToken, SetEventEntryIndexSafeVar, SetAlarmEntryIndexSafeVar, SetSystemEntryIndexSafeVar, eQuarovoPumpVersion.QuarovoPumpDose);
                    break;
                }
                default:{
                    throw new InvalidOperationException("ypsoump version not supported");
                }
            }
        }

        protected LocalDateTime GetDeviceDateTime()
        {
            aLogger.LogDebug(this, "GetSytemDate in GetDeviceDateTime");
            // The date reply holds the year as two little-endian bytes at offsets 0 and 1, the
            // month at 2 and the day at 3; the time reply holds hours, minutes and seconds at 0, 1
            // and 2.
            byte[] laBuffer = GetSystemDate();
            int liYear   = GetCharValueAsNumber(laBuffer, 0, 2);
            int liMonth  = GetCharValueAsNumber(laBuffer, 2, 1);
            int liDay    = GetCharValueAsNumber(laBuffer, 3, 1);
            aLogger.LogDebug(this, "GetSystemTime in GetDeviceDateTime");
            laBuffer = GetSystemTime();
            int liHours   = GetCharValueAsNumber(laBuffer, 0, 1);
            int liMinutes = GetCharValueAsNumber(laBuffer, 1, 1);
            int liSeconds = GetCharValueAsNumber(laBuffer, 2, 1);
            // The NodaTime constructor throws ArgumentOutOfRangeException for an impossible field,
            // such as month 0; the result is also kept in moDateTimeOnPump.
            moDateTimeOnPump = new LocalDateTime(liYear, liMonth, liDay, liHours, liMinutes, liSeconds);
            return moDateTimeOnPump;
        }

        /// <summary>
        /// Returns a pump version:
        /// ypsopump version 1.0 - 1.5 (1)
        /// ypsopump 1.5 or higher (2)
        /// ypsodose version 5.00.01 x (3)
        /// unknown (null)
        /// </summary>
        /// <param name="ptVersion"></param>
        /// <returns></returns>
        private int? GetVersion(string ptVersion)
        {
            // The three patterns cannot overlap: the first needs "01.0" after the leading letter,
            // and the other two differ in their third character, 2 to 4 against 5. Examples:
            // "A01.00.12" gives the 1.0 code, "V03.10.05" gives the 1.5 code, "X05.00.01" gives
            // the dose code, and "V07.00.00" gives null.
            if (Regex.IsMatch(ptVersion, @"^[a-zA-Z]01\.0[01]\.[0-9][0-9]$")) {
                return YPSOPUMP_VERSION_10;
            }

            if (Regex.IsMatch(ptVersion, @"^[vVxX][069][2-4]\.\d\d\.\d\d$")) {
                return YPSOPUMP_VERSION_15;
            }

            if (Regex.IsMatch(ptVersion, @"^[vVxX][069][5]\.\d\d\.\d\d$")) {
                return YPSOPUMP_VERSION_DOSE;
            }

            return null;
        }


        /// <summary>
        /// Treats the reply as a zero-terminated ASCII string, and the bytes before the first 0
        /// become the result. Example: bytes 'A', 'B', 0, 'C' give "AB". A null reply, or one with
        /// no 0 byte, gives false and null; a reply starting with 0 gives true and an empty string.
        /// </summary>
        protected bool ToAsciiString(byte[] paSrc, out string ptDest)
        {
            if (paSrc != null)
            {
                int liIndex = Array.IndexOf(paSrc, (byte)0);
                if (liIndex >= 0)
                {
                    ptDest = System.Text.Encoding.ASCII.GetString(paSrc, 0, liIndex);
                    return true;
                }

            }

            ptDest = null;
            return false;
        }

        //returns pump version
        protected int CheckVersions()
        {
            aLogger.LogDebug(this, "GetMasterSoftwareVersion in CheckVersions");
            string ltVersion;
            // DeviceVersion is assigned before validation, so it holds the raw string, or null,
            // even when this method throws. On success miQuarovoPumpVersion is set for every later
            // version switch. A missing terminator or an unmatched pattern ends in
            // cDeviceReadException with the string in its message.
            bool lbGotVersion = ToAsciiString(GetMasterSoftwareVersion(), out ltVersion);
            DeviceVersion = ltVersion;
            if (lbGotVersion)
            {
                int? liVersion = GetVersion(ltVersion);
                if (liVersion != null)
                {
                    miQuarovoPumpVersion = (int) liVersion;
                    return (int)liVersion;
                }

            }

            throw new cDeviceReadException(string.Format(MylifeTranslation.Error_YpsopumpImport_MasterSoftwareVersionNotSupported, (ltVersion)));
        }


        protected void SetServiceVersions()
        {
            // Each property is overwritten only when its reply is zero-terminated; otherwise it
            // keeps its earlier value. ReadPumpSettings compares SettingsServiceVersion to decide
            // whether to read the caps, so this must run before the load.
            if (ToAsciiString(GetPumpBaseServiceVersion(), out string ltPumpBaseServiceVersion))
            {
                this.PumpBaseServiceVersion = ltPumpBaseServiceVersion;
            }

            if (ToAsciiString(GetHistoryServiceVersion(), out string ltHistoryServiceVersion))
            {
                this.HistoryServiceVersion = ltHistoryServiceVersion;
            }

            if (ToAsciiString(GetSettingsServiceVersion(), out string ltSettingsServiceVersion))
            {
                this.SettingsServiceVersion = ltSettingsServiceVersion;
            }

        }

        private async Task LoadDataAsync15(
            cDeviceImportData poDeviceImportData,
            CancellationToken poCancellationToken,
            Action<int> poSetEventEntryIndex,
            Action<int> poSetAlarmEntryIndex,
            Action<int> poSetSystemEntryIndex,
            eQuarovoPumpVersion pePumpVersion
            )
        {
            // Incremental load for the 1.5 and dose branches. The previous upload's settings give
            // the counts and highest sequence numbers of the last import, and ReadC19Entries
            // receives the stored number with the current count. Afterwards the new highest
            // numbers and the counts are written into this import's settings.
            uint? liHighestFinishedEventSequenceNumber;
            uint? liHighestAlertSequenceNumber;
            uint? liHighestSystemSequenceNumber;

            // The lookup of the last upload is started before the counts are read and awaited only
            // afterwards, so that request and the pump reads overlap.
            var loLastDeviceUploadTask = GetLastDeviceUploadAsync(this.moDevice.LastDeviceImportId, this.moSelectedPatientId);

            ReadEntryCounts();

            var loBasalProgramA = new cBasalProgram { BasalProgramName = BASAL_PROGRAM_A };
            var loBasalProgramB = new cBasalProgram { BasalProgramName = BASAL_PROGRAM_B };

            var loEntryFactory = new cQuarovoPumpEntryFactory(this.moEventTypes, moDateTimeService, moFormatting);

            int liLastAlertCount = 0;
            int liLastEventCount = 0;
            int liLastSystemCount = 0;

            uint liLastEventSequenceNumber = 0;
            uint liLastAlertSequenceNumber = 0;
            uint liLastSystemSequenceNumber = 0;

            // If the previous settings are not the 1.5 type, for example when they were written by
            // the 1.0 path, the upload is dropped and every baseline stays 0, so progress uses the
            // full counts and reading starts from sequence number 0.
            var loLastDeviceUpload = await loLastDeviceUploadTask;
            cQuarovoPumpSettings15 loLastSettings = null;
            if (loLastDeviceUpload != null)
            {
                loLastSettings = loLastDeviceUpload.YpsopumpSettings as cQuarovoPumpSettings15;
                if (loLastSettings != null)
                {
                    liLastAlertCount = loLastSettings.LastAlertCount;
                    liLastEventCount = loLastSettings.LastEventCount;
                    liLastSystemCount = loLastSettings.LastSystemCount;
                    liLastEventSequenceNumber = loLastSettings.LastEventSequenceNumber;
                    liLastAlertSequenceNumber = loLastSettings.LastAlertSequenceNumber;
                    liLastSystemSequenceNumber = loLastSettings.LastSystemSequenceNumber;
                }
                else
                {
                    loLastDeviceUpload = null;
                }

            }


            // Only log entries newer than the last import count toward the total. Example: 48
            // basal entries, alerts 30 - 20, events 100 - 90, system 5 - 5, and 3 settings give 48
            // + 10 + 10 + 0 + 3 = 71 steps.
            InitializeProgressReport(BasalEntryCount + (AlertEntryCount - liLastAlertCount) + (EventEntryCount - liLastEventCount) + (SystemEntryCount - liLastSystemCount) + PumpSettingsCount);

            // Null means this run found no new number; the write-back after the read then keeps
            // the previous import's value.
            liHighestFinishedEventSequenceNumber = null;
            liHighestAlertSequenceNumber = null;
            liHighestSystemSequenceNumber = null;

            // All device I/O runs on a pool thread in strict sequence. The highest numbers
            // captured here are written inside the lambda and read only after the await has
            // completed.
            await Task.Run(() =>
            {
                // Program A must finish before program B starts, because each setting read is a
                // SetSettingId and GetSettingValue pair.
                ReadBasalProgram(loBasalProgramA, loEntryFactory, BASAL_PROGRAM_1_LOWER, BASAL_PROGRAM_1_UPPER, poCancellationToken);
                ReadBasalProgram(loBasalProgramB, loEntryFactory, BASAL_PROGRAM_2_LOWER, BASAL_PROGRAM_2_UPPER, poCancellationToken);

                poDeviceImportData.DeviceDataSet.BasalPrograms.Add(loBasalProgramA);
                poDeviceImportData.DeviceDataSet.BasalPrograms.Add(loBasalProgramB);

                var laNewFileEntries = new List<cDeviceImportEntry>();
                Valrolin.mylife.Client.DeviceImport.QuarovoPump.cQuarovoPumpImporter15 loImporter = new cQuarovoPumpImporter15(this, this.moDateTimeService);
                if (EventEntryCount > 0)
                {
                    this.CurrentImportState = eDeviceReadoutStep.ReadEvents;
                    aLogger.LogDebug(this, "SetEventEntryIndex(0) in LoadDataAsync15");
                    // The index is reset to 0 before each log is read, and the reader pulls
                    // records through the delegate starting from that position.
                    poSetEventEntryIndex(0);
                    var laNewEventEntries = loImporter.ReadC19Entries(liLastEventSequenceNumber, EventEntryCount, () => this.GetEventEntry(), loEntryFactory, poCancellationToken, pePumpVersion);

                    //save highest event sequence number (events might start right after eachother so we cannot use the index of an event as SequenceNumber)
                    foreach (cQuarovoPumpImportEntry loE in laNewEventEntries.Reverse<cQuarovoPumpImportEntry>())
                    {
                        //the first event entry read is the newest, we look for the first one in reverse list with isRunning = false
                        if (loE.IsRunning)
                        {
                            // Walking from the oldest end, each finished entry raises the stored
                            // number until the first running one appears. Example: read order #12
                            // finished, #11 running, #10 and #9 finished; reversed, #9 and then
                            // #10 are taken and #11 ends the loop, so 10 is stored and #11 and #12
                            // lie after it. If the oldest entry is running, nothing is stored.
                            break;
                        }

                        //when we reach here, we found the index of the Event that marks the beginning of a new Basalphase
                        liHighestFinishedEventSequenceNumber = loE.IndexOnDevice;
                    }

                    // Running entries are still passed on; only the stored sequence number stops
                    // before them.
                    laNewFileEntries.AddRange(laNewEventEntries);
                }

                if (AlertEntryCount > 0)
                {
                    this.CurrentImportState = eDeviceReadoutStep.ReadAlerts;
                    aLogger.LogDebug(this, "SetAlarmEntryIndex(0) in LoadDataAsync15");
                    poSetAlarmEntryIndex(0);
                    var laNewAlertEntries = loImporter.ReadC19Entries(liLastAlertSequenceNumber, AlertEntryCount, () => this.GetAlarmEntry(), loEntryFactory, poCancellationToken, pePumpVersion);

                    // The first entry returned gives the stored alert number. FirstOrDefault on
                    // the nullable projection yields null when no new alert came back, so the
                    // previous number is kept.
                    liHighestAlertSequenceNumber = laNewAlertEntries.Select(loE => (uint?)loE.IndexOnDevice).FirstOrDefault();

                    laNewFileEntries.AddRange(laNewAlertEntries);
                }

                if (SystemEntryCount > 0)
                {
                    this.CurrentImportState = eDeviceReadoutStep.ReadSystemEntries;
                    aLogger.LogDebug(this, "SetSystemEntryIndex(0) in LoadDataAsync15");
                    poSetSystemEntryIndex(0);
                    var laNewAlertEntries = loImporter.ReadC19Entries(liLastSystemSequenceNumber, SystemEntryCount, () => this.GetSystemEntry(), loEntryFactory, poCancellationToken, pePumpVersion);

                    // The same first-entry rule as for alerts, applied to the system log.
                    liHighestSystemSequenceNumber = laNewAlertEntries.Select(loE => (uint?)loE.IndexOnDevice).FirstOrDefault();

                    laNewFileEntries.AddRange(laNewAlertEntries);
                }

                // Event, alert and system entries are handed over together in one list, in that
                // order.
                poDeviceImportData.LoadImportEntries(laNewFileEntries);

                // Settings are read last, after all logs, still on the pool thread.
                ReadPumpSettings(poDeviceImportData);
            });

            // A direct cast, so a settings object of another type throws InvalidCastException
            // here.
            var loImportSettings = (cQuarovoPumpSettings15)poDeviceImportData.DeviceDataSet.YpsopumpSettings;

            //always write last sequence number
            if (liHighestFinishedEventSequenceNumber != null)
            {
                // When neither a new number nor previous settings exist, the property keeps
                // whatever value the settings object was created with.
                loImportSettings.LastEventSequenceNumber = (uint)liHighestFinishedEventSequenceNumber;
            }

            else if (loLastSettings != null)
            {
                loImportSettings.LastEventSequenceNumber = loLastSettings.LastEventSequenceNumber;
            }


            if (liHighestAlertSequenceNumber != null)
            {
                loImportSettings.LastAlertSequenceNumber = (uint)liHighestAlertSequenceNumber;
            }

            else if (loLastSettings != null)
            {
                loImportSettings.LastAlertSequenceNumber = loLastSettings.LastAlertSequenceNumber;
            }


            if (liHighestSystemSequenceNumber != null)
            {
                loImportSettings.LastSystemSequenceNumber = (uint)liHighestSystemSequenceNumber;
            }

            else if (loLastSettings != null)
            {
                loImportSettings.LastSystemSequenceNumber = loLastSettings.LastSystemSequenceNumber;
            }


            // The raw device counts are stored, not the number of entries read, so the next run's
            // progress total can subtract them.
            loImportSettings.LastEventCount = this.EventEntryCount;
            loImportSettings.LastAlertCount = this.AlertEntryCount;
            loImportSettings.LastSystemCount = this.SystemEntryCount;

            // Null when there was no previous upload or its settings were of another type.
            poDeviceImportData.LastDeviceUpload = loLastDeviceUpload;
        }

        private async Task LoadDataAsync10(cDeviceImportData poDeviceImportData, CancellationToken poCancellationToken)
        {
            // The same flow as LoadDataAsync15, for the 1.0 branch: 16-bit counter numbers instead
            // of sequence numbers, no system log, the plain index setters, and no version argument
            // to the entry reader.
            var loLastDeviceUploadTask = GetLastDeviceUploadAsync(this.moDevice.LastDeviceImportId, this.moSelectedPatientId);

            ReadEntryCounts();

            var loBasalProgramA = new cBasalProgram { BasalProgramName = BASAL_PROGRAM_A };
            var loBasalProgramB = new cBasalProgram { BasalProgramName = BASAL_PROGRAM_B };

            var loEntryFactory = new cQuarovoPumpEntryFactory(this.moEventTypes, this.moDateTimeService, this.moFormatting);

            int liLastAlertCount = 0;
            int liLastEventCount = 0;
            ushort liLastEventCounterNumber = 0;
            ushort liLastAlertCounterNumber = 0;

            var loLastDeviceUpload = await loLastDeviceUploadTask;
            cQuarovoPumpSettings11 loLastSettings = null;
            if (loLastDeviceUpload != null)
            {
                // Only cQuarovoPumpSettings11 counts as a usable baseline here; any other type
                // drops the previous upload.
                loLastSettings = loLastDeviceUpload.YpsopumpSettings as cQuarovoPumpSettings11;
                if (loLastSettings != null)
                {
                    liLastAlertCount = loLastSettings.LastAlertCount;
                    liLastEventCount = loLastSettings.LastEventCount;
                    liLastEventCounterNumber = loLastSettings.LastEventCounterNumber;
                    liLastAlertCounterNumber = loLastSettings.LastAlertCounterNumber;
                }
                else
                {
                    loLastDeviceUpload = null;
                }

            }


            // There is no system term, since ReadEntryCounts sets SystemEntryCount to 0 on this
            // branch.
            InitializeProgressReport(BasalEntryCount + (AlertEntryCount - liLastAlertCount) + (EventEntryCount - liLastEventCount) + PumpSettingsCount);

            ushort? liHighestFinishedEventCounterNumber = 0;
            ushort? liHighestAlertCounterNumber = 0;

            await Task.Run(() =>
            {
                ReadBasalProgram(loBasalProgramA, loEntryFactory, BASAL_PROGRAM_1_LOWER, BASAL_PROGRAM_1_UPPER, poCancellationToken);
                ReadBasalProgram(loBasalProgramB, loEntryFactory, BASAL_PROGRAM_2_LOWER, BASAL_PROGRAM_2_UPPER, poCancellationToken);

                poDeviceImportData.DeviceDataSet.BasalPrograms.Add(loBasalProgramA);
                poDeviceImportData.DeviceDataSet.BasalPrograms.Add(loBasalProgramB);

                var laNewFileEntries = new List<cDeviceImportEntry>();
                var loImporter = new cQuarovoPumpImporter10(this, this.moDateTimeService);
                if (EventEntryCount > 0)
                {
                    aLogger.LogDebug(this, "SetEventEntryIndex(0) in LoadDataAsync10");
                    this.SetEventEntryIndex(0);
                    var laNewEventEntries = loImporter.ReadC19Entries(liLastEventCounterNumber, EventEntryCount, () => this.GetEventEntry(), loEntryFactory, poCancellationToken);

                    //save highest event counter number
                    liHighestFinishedEventCounterNumber = laNewEventEntries.Where(loE => !loE.IsRunning).Select(loE => (ushort?)(ushort)loE.IndexOnDevice).FirstOrDefault();

                    // The stored event number came from the first entry in read order that is not
                    // running, with no stop at running entries as the 1.5 path has; all entries
                    // are still added.
                    laNewFileEntries.AddRange(laNewEventEntries);
                }

                if (AlertEntryCount > 0)
                {
                    aLogger.LogDebug(this, "SetAlarmEntryIndex(0) in LoadDataAsync10");
                    this.SetAlarmEntryIndex(0);
                    var laNewAlertEntries = loImporter.ReadC19Entries(liLastAlertCounterNumber, AlertEntryCount, () => this.GetAlarmEntry(), loEntryFactory, poCancellationToken);

                    // The first alert returned gives the stored counter number.
                    liHighestAlertCounterNumber = laNewAlertEntries.Select(loE => (ushort?)(ushort)loE.IndexOnDevice).FirstOrDefault();

                    laNewFileEntries.AddRange(laNewAlertEntries);
                }

                poDeviceImportData.LoadImportEntries(laNewFileEntries);

                ReadPumpSettings(poDeviceImportData);
            });

            // A direct cast; it relies on the 1.0 initialization in
            // ExecuteReadDataFromDeviceAsync.
            var loImportSettings = (cQuarovoPumpSettings11)poDeviceImportData.DeviceDataSet.YpsopumpSettings;

            //always write last counter number
            if (liHighestFinishedEventCounterNumber != null)
            {
                loImportSettings.LastEventCounterNumber = (ushort)liHighestFinishedEventCounterNumber;
            }

            else if (loLastSettings != null)
            {
                loImportSettings.LastEventCounterNumber = loLastSettings.LastEventCounterNumber;
            }


            if (liHighestAlertCounterNumber != null)
            {
                loImportSettings.LastAlertCounterNumber = (ushort)liHighestAlertCounterNumber;
            }

            else if (loLastSettings != null)
            {
                loImportSettings.LastAlertCounterNumber = loLastSettings.LastAlertCounterNumber;
            }


            // The raw counts feed the next run's progress baseline.
            loImportSettings.LastEventCount = this.EventEntryCount;
            loImportSettings.LastAlertCount = this.AlertEntryCount;

            poDeviceImportData.LastDeviceUpload = loLastDeviceUpload;
        }

        protected byte[] GetSettingValue(int piIndex)
        {
            // Every setting and basal value in this class is read through this pair; the ID set
            // here decides what the parameterless read returns.
            aLogger.LogDebug(this, "SetSettingId(" + piIndex.ToString() + ")");
            this.SetSettingId(piIndex);
            aLogger.LogDebug(this, "GetSettingValue()");
            return this.GetSettingValue();
        }

        protected void ReadPumpSettings(cDeviceImportData poDeviceImportData)
        {
            // A raw value of 10 selects program B and 3 selects program A.
            var liBasalProfileSelection = GetCharValueAsNumber(GetSettingValue(BASAL_PROFILE_SELECTION), 0, 4);
            string tBasalProgramName;
            switch (liBasalProfileSelection)
            {
                case BASAL_PROGRAM_B_VALUE:
                    tBasalProgramName = BASAL_PROGRAM_B;
                    break;
                case BASAL_PROGRAM_A_VALUE:
                    tBasalProgramName = BASAL_PROGRAM_A;
                    break;
                default:
                    tBasalProgramName = "";
                    break;
            }

            poDeviceImportData.DeviceDataSet.ActiveBasalProgramName = tBasalProgramName;
            // Each of the three basic settings reports one progress step, matching
            // PumpSettingsCount of 3.
            OnEntryReadProgressReport();


            var liConventionalMealBolusIncStepVolume = GetCharValueAsNumber(GetSettingValue(BOLUS_INC_STEP_SELECTION), 0, 4);
            // Stored as hundredths: raw 10 gives 0.10 and raw 50 gives 0.50.
            poDeviceImportData.DeviceDataSet.YpsopumpSettings.BolusIncStep = (liConventionalMealBolusIncStepVolume / 100m);
            OnEntryReadProgressReport();

            int liRemainingLifetime = GetCharValueAsNumber(GetSettingValue(REMAINING_LIFETIME), 0, 4);
            // Used as read, with no scaling.
            poDeviceImportData.DeviceDataSet.YpsopumpSettings.RemainingLifetime = liRemainingLifetime;
            OnEntryReadProgressReport();

            // Both caps are read only outside the 1.0 branch, and only when the settings service
            // version string equals SETTINGS_SERVICE_VERSION151 exactly; otherwise the cap
            // properties are left as they were. These two reads report no progress.
            if (miQuarovoPumpVersion != YPSOPUMP_VERSION_10 && this.SettingsServiceVersion == cQuarovoPumpServiceVersions.SETTINGS_SERVICE_VERSION151) {
                var liBolusAmountCap = GetCharValueAsNumber(GetSettingValue(BOLUS_AMOUNT_CAP), 0, 4);
                // Hundredths again: raw 2500 gives 25.00.
                poDeviceImportData.DeviceDataSet.YpsopumpSettings.BolusAmountCap = (liBolusAmountCap / 100m);

                var lfBasalRateCap = GetCharValueAsNumber(GetSettingValue(BASAL_RATE_CAP), 0, 4);

                poDeviceImportData.DeviceDataSet.YpsopumpSettings.BasalRateCap = (lfBasalRateCap / 100m);
            }

        }

        protected void ReadEntryCounts()
        {
            // The basal and settings counts are fixed values that only feed the progress total;
            // the log counts come from the pump.
            this.BasalEntryCount = 48; /* there are always 48 basal entries */
            this.PumpSettingsCount = 3; /* also the same here - reading only three settings */

            aLogger.LogDebug(this, "GetAlarmEntryCount()");
            // Each count arrives as an eight-byte protected value, and a corrupted value throws
            // instead of giving a wrong count.
            this.AlertEntryCount = GetValueFromeGLB_SAFE_VAR(this.GetAlarmEntryCount());

            aLogger.LogDebug(this, "GetEventEntryCount()");
            this.EventEntryCount = GetValueFromeGLB_SAFE_VAR(this.GetEventEntryCount());

            // Switching on the version means CheckVersions must have succeeded first; the 1.0
            // branch makes no system-count request.
            switch (miQuarovoPumpVersion){
                case YPSOPUMP_VERSION_10:{
                    this.SystemEntryCount = 0; //YP 1.0 did't have system entries
                    break;
                }
                
                case YPSOPUMP_VERSION_15:
                case YPSOPUMP_VERSION_DOSE:{
                    aLogger.LogDebug(this, "GetSystemEntryCount()");
                    this.SystemEntryCount = GetValueFromeGLB_SAFE_VAR(this.GetSystemEntryCount());
                    break;
                }

                default:{
                    throw new InvalidOperationException("ypsoump version not supported");
                }
            }
        }

        protected void ReadBasalProgram(cBasalProgram poBasalProgram, iQuarovoPumpEntryFactory poEntryFactory, int piInclusiveLowerRange, int piInclusiveUpperRange, CancellationToken poCancellationToken)
        {
            // Reads one setting per hour, from the lower to the upper ID inclusive. Example: with
            // the range 38 to 61, ID 40 becomes the 02:00 entry.
            this.CurrentImportState = eDeviceReadoutStep.ReadBasalProgram;

            for (int i = piInclusiveLowerRange ; i <= piInclusiveUpperRange; i++)
            {
                // Cancellation stops the loop without throwing and leaves a partial program, which
                // the load methods still add to the data set.
                if (poCancellationToken.IsCancellationRequested) break;

                var loTime = LocalTime.FromHourMinuteSecondTick(i - piInclusiveLowerRange, 0, 0, 0);
                // The raw four-byte value is passed to the factory unscaled.
                int hundreds = GetCharValueAsNumber(GetSettingValue(i), 0, 4);

                var loEntry = poEntryFactory.GetBasalProgramEntry(loTime, hundreds);
                poBasalProgram.AddBasalProgramEntry(loEntry);

                OnEntryReadProgressReport();
            }

        }

        protected async Task KeepAliveAsync(CancellationToken poToken)
        {
            // Reads the system date every 10 seconds until cancelled and discards the reply. An
            // exception from GetSystemDate is not caught and ends the loop.
            while (!poToken.IsCancellationRequested)
            {
                aLogger.LogDebug(this, "GetSytemDate() in KeepAliveAsync");
                this.GetSystemDate();
                try
                {
                    // Passing the token makes cancellation end the wait at once; the resulting
                    // TaskCanceledException is caught and turned into a normal exit.
                    await Task.Delay(10000, poToken);
                }

                catch (TaskCanceledException)
                {
                    break;
                }

            }

        }


        protected static int GetValueFromeGLB_SAFE_VAR(byte[] paBuffer)
        {
            // Expects at least 8 bytes: a little-endian value in bytes 0 to 3 and its bitwise
            // complement in bytes 4 to 7, with byte i + 4 equal to ~byte i. Example: 05 00 00 00
            // FA FF FF FF passes and gives 5; any mismatch throws cDeviceReadException.
            if (
                (~paBuffer[7] & 0xff) != (paBuffer[3] & 0xff)
             || (~paBuffer[6] & 0xff) != (paBuffer[2] & 0xff)
             || (~paBuffer[5] & 0xff) != (paBuffer[1] & 0xff)
             || (~paBuffer[4] & 0xff) != (paBuffer[0] & 0xff)) {
                throw new cDeviceReadException("Invalid GLB_SAFE_VAR byte array:" + paBuffer?.ToString());
            }

            return GetCharValueAsNumber(paBuffer, 0, 4);
        }


        /// <summary>
        /// Holt einen Block Bytes aus einem byte[] aus und 
        /// rechnet diesen in eine Integerzahl um.
        /// </summary>
        /// <param name="paBuffer">byte[], aus dem die Daten kommen</param>
        /// <param name="piLength">int, Länge der herauszulesenden Zahl in Byte</param>
        /// <returns>Gets the specified integer value out of the received byte array</returns>
        public static int GetCharValueAsNumber(byte[] paBuffer, int piLength)
        {
            // The start offset is fixed at 0, so the value is taken from the first piLength bytes.
            return GetCharValueAsNumber(paBuffer, 0, piLength);
        }


        /// <summary>
        /// Holt einen Block Bytes aus einem byte[] aus und 
        /// rechnet diesen in eine Integerzahl um.
        /// </summary>
        /// <param name="paBuffer">byte[], aus dem die Daten kommen</param>
        /// <param name="piLength">int, Länge der herauszulesenden Zahl in Byte</param>
        /// <returns>Gets the specified integer value out of the received byte array</returns>
        public static int GetCharValueAsNumber(byte[] paBuffer, int piStart, int piLength)
        {
            int liValue = 0;

            // Little-endian: the loop starts at the highest byte, so that byte ends up most
            // significant. Example: bytes 0x34 0x12 with length 2 give 0x1234 = 4660. With length
            // 4, a top byte of 0x80 or more gives a negative int, and lengths over 4 shift the
            // earlier bytes out.
            for (int i = piLength - 1; i > -1; i--)
            {
                liValue <<= 8;
                liValue |= (paBuffer[i + piStart] & 0xff);
            }

            return liValue;
        }


        /// <summary>
        /// Prüft die Prüfsumme eines Eventbytearrays
        /// </summary>
        /// <param name="paBuffer">byte[], Bytearray des Events</param>
        /// <returns></returns>
        internal static void CheckCRC(byte[] paBuffer)
        {
            // Prüfsumme im Event auslesen und als Int berechnen
            var liChecksum = GetCharValueAsNumber(paBuffer, 17, 2);
            // Neue Prüfsumme mit umgedrehten Bytes und ohne Checksumme berechnen 
            if ((cCRC32_YspopumpImport.ComputeChecksum(new byte[] { paBuffer[3], paBuffer[2], paBuffer[1], paBuffer[0], paBuffer[7], paBuffer[6], paBuffer[5], paBuffer[4], paBuffer[11], paBuffer[10], paBuffer[9], paBuffer[8], paBuffer[15], paBuffer[14], paBuffer[13], paBuffer[12], 0x00, 0x00, 0x00, paBuffer[16] }) & 0xffff) != liChecksum)
            {
                // Prüfsummen stimmen nicht überein
                throw new cDeviceReadException(MylifeTranslation.Error_YpsopumpImport_CRC32Failed);
            }

        }
    }
}
