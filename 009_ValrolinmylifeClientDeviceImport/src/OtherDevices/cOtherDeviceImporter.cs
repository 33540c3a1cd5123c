/*
 * Imports data from a device that is read through the cDeviceImportDorbetia driver.
 * ImportDeviceData asks the UI for a host panel, downloads the records, checks that the selected
 * patient owns the device, stores the prepared data and loads one import entry per record.
 * CreateNewDevice and DeviceImportDataProcessor later read the serial number and prepared data it
 * keeps, so they need a successful import first. The device time on readout is the PC's current
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NodaTime;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.WebService.Data.Models;

namespace Valrolin.mylife.Client.DeviceImport.OtherDevices
{
    /// <summary>
    /// Reads one meter (or Omnipod/Unio) through its driver program and turns the transfer file
    /// into import entries. A meter reports no clock of its own, so the PC time stands for it.
    /// </summary>
    public class cOtherDeviceImporter : cDeviceImporter
    {
        #region Fields
        private readonly cGenericTypeCollection<cEventType> moEventTypes;
        private readonly cEventFactory moEventFactory;
        private readonly iFormatting moFormatting;
        private readonly IExecutionContext moExecutionContext;
        private readonly iEventService moEventService;
        private readonly EventHandler<cDorbetiaDriverHostWindowEventArgs> moDriverHostWindowEvent;
        private readonly cDeviceImportDorbetia moDorbetia;
        private readonly cDeviceImportDorbetiaDevice moMeter;
        private readonly int miPortNo;
        private readonly string mtSourceFile;
        /// <summary>
        /// This is the only field not set in the constructor; it stays null until ImportDeviceData
        /// passes the ownership check.
        /// </summary>
        private cOtherDevicePrepareData moPreparedData;
        #endregion

        public cOtherDeviceImporter(Guid poSelectedPatientId, iDeviceService poDeviceService, cDateTimeService poDateTimeService,
            cGenericTypeCollection<cEventType> poEventTypes, cEventFactory poEventFactory, iFormatting poFormatting,
            Action<cDeviceImportUiActionEventArgs> poUserActionNeeded, Action<cDialogMessageEventArgs> poProcessMessageBoxRequest,
            IPatientService poPatientService, IAuditLogService poAuditLogService, iApplicationService poApplicationService,
            IExecutionContext poExecutionContext, iEventService poEventService, EventHandler<cDorbetiaDriverHostWindowEventArgs> poDriverHostWindowEvent,
            cDeviceImportDorbetia poDorbetia, cDeviceImportDorbetiaDevice poMeter, int piPortNo, string ptSourceFile)
            : base(poSelectedPatientId, poDeviceService, poDateTimeService, poUserActionNeeded, poProcessMessageBoxRequest, poAuditLogService, poPatientService, poApplicationService)
        {
            moEventTypes = poEventTypes;
            moEventFactory = poEventFactory;
            moFormatting = poFormatting;
            moExecutionContext = poExecutionContext;
            moEventService = poEventService;
            moDriverHostWindowEvent = poDriverHostWindowEvent;
            moDorbetia = poDorbetia;
            moMeter = poMeter;
            miPortNo = piPortNo;
            mtSourceFile = ptSourceFile;
        }

        #region cDeviceImporter
        /// <summary>
        /// A new processor is built on each read with the field's current value, so reading it
        /// before a successful import passes null prepared data.
        /// </summary>
        public override cDeviceImportDataProcessor DeviceImportDataProcessor => new cOtherDeviceDataProcessor(moEventFactory, moDateTimeService, moEventService, moPreparedData);

        /// <summary>
        /// Set from the driver's output in ImportDeviceData; this class does not set the version
        /// properties.
        /// </summary>
        protected override string DeviceSerialNumber { get; set; }
        protected override string DeviceVersion { get; set; }
        protected override string PumpBaseServiceVersion { get; set; }
        protected override string HistoryServiceVersion { get; set; }
        protected override string SettingsServiceVersion { get; set; }

        protected override void BeforeImport(iDeviceImportStateNotifier poDeviceImportStateNotifier)
        {
            poDeviceImportStateNotifier.CurrentImportState = eImportState.InitializeReadingData;
        }

        protected override void CloseDeviceConnection()
        {
        }

        protected override cDevice CreateNewDevice()
        {
            // The id is Guid.Empty, and the serial is the one the last download reported, which is
            // null before any download.
            return new cDevice { DeviceId = Guid.Empty, DeviceTypeId = GetDeviceType().DeviceTypeId, SerialNumber = DeviceSerialNumber };
        }

        /// <summary>
        /// The device type whose SiDiary mapping id is the driver GUID of the chosen meter.
        /// </summary>
        protected override cDeviceType GetDeviceType()
        {
            // First throws InvalidOperationException when no type matches, for example when the
            // meter's GUID is missing from the device type list.
            return moDeviceService.GetDeviceTypes().TypeDefinitions.First(loType => loType.SIDiaryDeviceTypeMappingId == moMeter.GUID.ToString());
        }

        protected override Task<bool> ImportDeviceData(CancellationTokenSource poCancellationTokenSource, cDeviceImportData poResultDataSet, iDeviceImportStateNotifier poDeviceImportStateNotifier, List<cMylifePatient> poPatients = null)
        {
            // The driver may show its own window inside a host panel the UI provides.
            var loHostWindow = new cDorbetiaDriverHostWindowEventArgs { DriverHostWindowNeeded = true };
            // A handler may set DriverHostPanelHandle on the args; with no handler, the handle
            // stays at its default and that value is passed to the driver.
            moDriverHostWindowEvent?.Invoke(this, loHostWindow);

            poDeviceImportStateNotifier.CurrentImportState = eImportState.ReadingData;
            // The port number is cast to byte, so only values from 0 to 255 pass unchanged; for
            // example, 3 from COM3 stays 3.
            if (!moDorbetia.DownloadData(loHostWindow.DriverHostPanelHandle, moMeter.GUID, false, (byte)miPortNo, mtSourceFile,
                    out string ltSerialNumber, out int liNumRecords, out cDeviceImportMeterData[] laData, out string ltPumpSettings, out string ltMylifeData))
            {
                // A failed download ends the import with false and leaves the serial and the
                // prepared data as they were.
                return Task.FromResult(false);
            }

            DeviceSerialNumber = ltSerialNumber;
            // Both times come from the same clock, since ReadDeviceDateTime returns the PC time;
            // the device time only goes through a conversion to local time and back.
            poResultDataSet.PcDateTimeOnReadout = moDateTimeService.NowWithMillisTrimmed;
            poResultDataSet.DeviceDateTimeOnReadout = moDateTimeService.ConvertToInstant(ReadDeviceDateTime());
            // Checked after the serial is known but before any data is prepared, so a device that
            // belongs to another patient yields false with no entries loaded.
            if (!EnsureCurrentPatientOwnsConnectedDevice(DeviceSerialNumber, GetDeviceType().DeviceTypeId, poPatients))
            {
                return Task.FromResult(false);
            }

            // Kept in the field so that the processor built later works on the same prepared data
            // as the entries.
            moPreparedData = new cOtherDevicePrepareData(laData, ltMylifeData, moDateTimeService, moMeter.GUID, moExecutionContext.LanguageService.CurrentLanguage);
            var loEntryFactory = new cOtherDeviceImportEntryFactory(moEventTypes, moDateTimeService, moFormatting, moPreparedData);
            // Creates one entry per meter record, in the order the driver returned them.
            poResultDataSet.LoadImportEntries(laData.Select(loEntryFactory.GetEntry));
            return Task.FromResult(true);
        }

        protected override LocalDateTime ReadDeviceDateTime()
        {
            // Returns the trimmed PC time converted to local time; the meter's own clock is not
            // read.
            return moDateTimeService.GetAsLocalDateTime(moDateTimeService.NowWithMillisTrimmed);
        }
        #endregion
    }
}
