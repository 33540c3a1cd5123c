using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.WebService.Data.Models;
using NodaTime;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump
{
    /// <summary>
    /// The QuarovoPump importer.
    /// </summary>
    public class cQuarovoPumpImporterBLE : aQuarovoPumpImporter
    {
        /// <summary>
        /// Regex to check the master SW version.
        /// </summary>
        private const string YPSOPUMP_10_MASTER_VERSIONS = @"^[a-zA-Z]?01\.0[01]\.[0-9][0-9]$";

        /// <summary>
        /// The selected mac address to import from.
        /// </summary>
        private readonly string mtSelectedMacAddress;

        /// <summary>
        /// The serial number.
        /// </summary>
        private string mtSerialNo;

        /// <summary>
        /// Initializes the BLE communication.
        /// </summary>
        [DllImport("BLE.dll")]
        static extern int initQuarovoPump([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Releases BLE communication.
        /// </summary>
        [DllImport("BLE.dll")]
        static extern int releaseQuarovoPump();

        /// <summary>
        /// Sets the authorization password.
        /// </summary>
        [DllImport("BLE.dll")]
        static extern int setAuthorizationPassword();

        /// <summary>
        /// Sets the setting identification.
        /// </summary>
        /// <param name="settingId">The setting identifier.</param>
        [DllImport("BLE.dll")]
        static extern int setSettingId(int settingId);

        /// <summary>
        /// Gets the pairing passkey.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getPairingPasskey([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Gets the master software version.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getMasterSoftwareVersion([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Gets the pump base service version.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getPumpBaseServiceVersion([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Gets the history service version.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getHistoryServiceVersion([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Gets the settings service version.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getSettingsServiceVersion([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Gets the supervisor software version.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getSupervisorSoftwareVersion([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);
        
        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getSerialNumber([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Gets the alarm entry count.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getAlarmEntryCount([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Gets the index of the alarm entry.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getAlarmEntryIndex([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Sets the alarm entry index.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="bufferLen">The length.</param>
        [DllImport("BLE.dll")]
        static extern int setAlarmEntryIndex([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int bufferLen);

        /// <summary>
        /// Gets the alarm entry value.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getAlarmEntryValue([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Gets the event entry count.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getEventEntryCount([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Gets the index of the event entry.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getEventEntryIndex([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Sets the event entry index.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="bufferLen">The length.</param>
        [DllImport("BLE.dll")]
        static extern int setEventEntryIndex([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int bufferLen);

        /// <summary>
        /// Gets the event entry value.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getEventEntryValue([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Gets the setting identifier.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getSettingId([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Gets the setting value.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getSettingValue([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Sets the setting value.
        /// </summary>
        /// <param name="buffer">The value.</param>
        /// <param name="bufferLen">The length.</param>
        [DllImport("BLE.dll", EntryPoint = "seSettingValue")]
        static extern int seSettingValue([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int bufferLen);

        /// <summary>
        /// Gets the system date.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getSystemDate([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Sets the system date.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="bufferLen">The length.</param>
        [DllImport("BLE.dll")]
        static extern int setSystemDate([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int bufferLen);

        /// <summary>
        /// Gets the system time.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getSystemTime([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Sets the system time.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="bufferLen">The length.</param>
        [DllImport("BLE.dll")]
        static extern int setSystemTime([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int bufferLen);

        /// <summary>
        /// Sets the QuarovoPump version.
        /// </summary>
        /// <param name="quarovoPumpVersion">The QuarovoPump version.</param>
        [DllImport("BLE.dll")]
        static extern void setQuarovoPumpVersion(int quarovoPumpVersion);

        /// <summary>
        /// Gets the system entry count.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getSystemEntryCount([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Sets the system entry index.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="bufferLen">The length.</param>
        [DllImport("BLE.dll")]
        static extern int setSystemEntryIndex([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int bufferLen);

        /// <summary>
        /// Gets the system entry value.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        [DllImport("BLE.dll")]
        static extern int getSystemEntryValue([MarshalAs(UnmanagedType.LPArray)] byte[] buffer);

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        private bool IsConnected { get; set; }

        /// <summary>
        /// The communication buffer.
        /// </summary>
        private readonly byte[] maBuffer = new byte[8096];

        /// <summary>
        /// Initializes a new instance of the <see cref="cQuarovoPumpImporterBLE"/> class.
        /// </summary>
        /// <param name="poSelectedPatientId">The selected patient identifier.</param>
        /// <param name="poDeviceService">The device service.</param>
        /// <param name="poDateTimeService">The date time service.</param>
        /// <param name="poEventFactory">The event factory.</param>
        /// <param name="poEventTypes">The eventtypes.</param>
        /// <param name="poFormatting">The integration tool box.</param>
        /// <param name="poUserActionNeeded">The user action needed.</param>
        /// <param name="poProcessMessageBoxRequest">The process message box request.</param>
        /// <param name="poQuarovoPumpDeviceToUse">The selected devices to use for import.</param>
        public cQuarovoPumpImporterBLE(
            Guid poSelectedPatientId,
            iDeviceService poDeviceService,
            cDateTimeService poDateTimeService,
            cEventFactory poEventFactory,
            cGenericTypeCollection<cEventType> poEventTypes,
            iFormatting poFormatting,
            Action<cDeviceImportUiActionEventArgs> poUserActionNeeded,
            Action<cDialogMessageEventArgs> poProcessMessageBoxRequest,
            Tuple<string, int> poQuarovoPumpDeviceToUse,
            IAuditLogService poAuditLogService,
            IPatientService poPatientService,
            iApplicationService poApplicationService)
            : base(poSelectedPatientId, poDeviceService, poDateTimeService, poEventFactory, poEventTypes, poFormatting, poUserActionNeeded, poProcessMessageBoxRequest, poAuditLogService, poPatientService, poApplicationService)
        {
            // Item1 is the device address. Connect writes it into the communication buffer as
            // ASCII.
            mtSelectedMacAddress = poQuarovoPumpDeviceToUse.Item1;
            // Item2 is the serial number. It is stored as text because the ownership check
            // compares it as a string.
            DeviceSerialNumber = poQuarovoPumpDeviceToUse.Item2.ToString();
            IsConnected = false;
        }

        /// <summary>
        /// Every native call in this class goes through this check. A negative return value is
        /// treated as an error code, and the thrown message names the current readout step. Zero
        /// and positive values are passed on, and nothing else in them is checked here.
        /// </summary>
        private void CheckDllCallReturnValue(int piValue)
        {
            // negative values are error codes!
            if (piValue < 0)
                throw new cDeviceReadException($"Error when {CurrentImportState.GetTranslation()}.");
        }

        /// <summary>
        /// Imports the device data.
        /// </summary>
        /// <param name="poCancellationTokenSource">The cancellation token source.</param>
        /// <param name="poResultDataSet">The result dataset to write data to during processing.</param>
        /// <param name="poDeviceImportStateNotifier">The state notifier for device import.</param>
        /// <param name="poPatients">The patients.</param>
        /// <returns>true if readout was successful.</returns>
        protected override async Task<bool> ImportDeviceData(CancellationTokenSource poCancellationTokenSource, cDeviceImportData poResultDataSet, iDeviceImportStateNotifier poDeviceImportStateNotifier, List<cMylifePatient> poPatients = null)
        {
            // Connect either completes every step, from init through versions and authorization,
            // or throws. So when the cancellation check below runs, the pump is always connected.
            Connect();

            if (poCancellationTokenSource.IsCancellationRequested)
                return false;

            // The pump time is read before the PC time is taken so the two timestamps are as close
            // together as possible. Both are stored with the import so later steps can compare the
            // device clock with the PC clock.
            poResultDataSet.DeviceDateTimeOnReadout = moDateTimeService.ConvertToInstant(ReadDeviceDateTime());
            poResultDataSet.PcDateTimeOnReadout = moDateTimeService.NowWithMillisTrimmed;

            // A keep-alive task runs only while the ownership check is in progress. That check may
            // wait on the user, and the task keeps the link busy during the wait.
            var loCancelKeepAliveTokenSource = new CancellationTokenSource();
            var loTask = KeepAliveAsync(loCancelKeepAliveTokenSource.Token);

            // The serial number checked here comes from the device tuple passed to the
            // constructor. It is not read from the pump in this method.
            var llOwnerChecked = EnsureCurrentPatientOwnsConnectedDevice(DeviceSerialNumber, GetDeviceType().DeviceTypeId, poPatients);
            if (!llOwnerChecked)
            {
                // If the current patient does not own the device, the readout is stopped and no
                // history data is read.
                loCancelKeepAliveTokenSource.Cancel();
                await loTask;
                StopDeviceReadout();
                return false;
            }

            // The keep-alive task must be cancelled and awaited before data reading starts.
            // Otherwise its calls would run alongside the reads on the same native connection and
            // the same shared buffer.
            loCancelKeepAliveTokenSource.Cancel();
            await loTask;

            poDeviceImportStateNotifier.CurrentImportState = eImportState.ReadingData;
            await ExecuteReadDataFromDeviceAsync(poResultDataSet, poCancellationTokenSource.Token);

            return true;
        }

        /// <summary>
        /// Closes the device connection.
        /// </summary>
        protected override void CloseDeviceConnection()
        {
            Disconnect();
        }

        /// <summary>
        /// Reads the device date time.
        /// </summary>
        /// <returns></returns>
        protected override LocalDateTime ReadDeviceDateTime()
        {
            // This method may be called before any connection exists, so it connects on demand.
            // When called from ImportDeviceData, Connect has already run and is not repeated.
            if (!IsConnected)
            {
                Connect();
            }

            return GetDeviceDateTime();
        }

        /// <summary>
        /// Connects to the quarovo pump using BLE.
        /// </summary>
        private void Connect()
        {
            CurrentImportState = eDeviceReadoutStep.Connecting;
            try
            {
                // Initializes the QuarovoPump in its "recently reconnected" state
                Encoding.ASCII.GetBytes(mtSelectedMacAddress).CopyTo(maBuffer, 0);
                // The native layer needs a pump version before init, but the real one is only
                // known after the versions are read. Version 2 is set as a starting value and
                // replaced once CheckVersions has run.
                SetQuarovoPumpVersion(2);  // initial setting only; version is determined later on during device check! (QuarovoPumpVersion can not be determined yet)
                CheckDllCallReturnValue(initQuarovoPump(maBuffer));

                // Request the versions of all available services and finally of the Quarovo control. 
                // QuarovoPumpVersion is immediately determined; based on MasterVersionNo.
                CurrentImportState = eDeviceReadoutStep.ReadingVersions;
                // The result of CheckVersions decides two things: the version handed to the native
                // layer, and whether the service versions are read below.
                var liVersion = CheckVersions();
                SetQuarovoPumpVersion(liVersion);

                // may be necessary to authorize reading (e.g. for 10.00 devices)
                CurrentImportState = eDeviceReadoutStep.Authorizing;
                // Authorization runs after the real pump version has been set, so the native layer
                // uses the version-specific procedure for it.
                CheckDllCallReturnValue(setAuthorizationPassword());

                // NOTE: the missing version entry in the pump base history stops devices with old SW (e.g. 8.00, 08.0020-04.02, 10.00) from reading the version service (required also for devices with a very new version)
                // => read all service version numbers only for devices with a newer version. 
                if (liVersion != 1)
                {
                    // Service versions are read only when the detected version is not 1. Version 1
                    // devices skip this step.
                    SetServiceVersions();
                }

                // IsConnected is set only after every step above has succeeded. If any step
                // throws, the flag stays false, and the next ReadDeviceDateTime will try to
                // connect again from the start.
                IsConnected = true;
            }
            catch (DllNotFoundException)
            {
                // Only a missing native library is turned into a readable import error here.
                // cDeviceReadException from CheckDllCallReturnValue passes through this catch
                // unchanged.
                throw new cDeviceReadException($"DLL to import QuarovoPump data was not found.");
            }
        }

        /// <summary>
        /// Disconnects from the quarovo pump.
        /// </summary>
        private void Disconnect()
        {
            // release is called only when the readout state shows a connection was at least
            // attempted. This also makes calling Disconnect more than once harmless.
            if (CurrentImportState != eDeviceReadoutStep.NotConnected)
            {
                CurrentImportState = eDeviceReadoutStep.Disconnecting;
                // The return value of release is not checked, so a failure while disconnecting
                // never throws from here.
                releaseQuarovoPump();
            }
        }

        /// <summary>
        /// Gets the serial number of the quarovo pump.
        /// </summary>
        /// <returns></returns>
        private string GetSerialNumber()
        {
            CurrentImportState = eDeviceReadoutStep.GettingSerialNo;
            CheckDllCallReturnValue(getSerialNumber(maBuffer));

            // The serial number is read from the first four bytes of the buffer as a number and
            // returned as its decimal text.
            return GetCharValueAsNumber(maBuffer, 4).ToString();
        }

        /// <summary>
        /// Gets the system date of the QuarovoPump.
        /// </summary>
        /// <returns>The communication buffer</returns>
        protected override byte[] GetSystemDate()
        {
            // Every getter in this class fills and returns the same shared buffer. Callers must
            // finish reading the result before the next native call, because that call overwrites
            // it.
            CheckDllCallReturnValue(getSystemDate(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Gets the system time of the QuarovoPump
        /// </summary>
        /// <returns>The communication buffer</returns>
        protected override byte[] GetSystemTime()
        {
            CheckDllCallReturnValue(getSystemTime(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Sets the QuarovoPump version.
        /// </summary>
        protected void SetQuarovoPumpVersion(int piQuarovoPumpVersion)
        {
            setQuarovoPumpVersion(piQuarovoPumpVersion);
        }

        /// <summary>
        /// Sets the setting identifier 
        /// </summary>
        protected override void SetSettingId(int piIndex)
        {
            CheckDllCallReturnValue(setSettingId(piIndex));
        }

        /// <summary>
        /// Gets the value of the selected setting
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetSettingValue()
        {
            // The value returned here belongs to the setting id that was last passed to
            // SetSettingId.
            CheckDllCallReturnValue(getSettingValue(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Gets the amount of alarm entries in the quarovo pump. 
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetAlarmEntryCount()
        {
            CheckDllCallReturnValue(getAlarmEntryCount(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Gets the actual set alarm entry. (See SetAlarmEntryIndex)
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetAlarmEntry()
        {
            // The entry returned here is the one selected by the last call to SetAlarmEntryIndex.
            CheckDllCallReturnValue(getAlarmEntryValue(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Sets the alarm entry index. Since there is no predefined order on the Quarovo-Pump head,
        /// an index has to be set before reading an entry.
        /// </summary>
        /// <param name="piIndex">The index to set</param>
        protected override void SetAlarmEntryIndex(int piIndex)
        {
            // The index is sent as two bytes with the low byte first. For example, 300 becomes
            // 0x2C, 0x01. Only the low 16 bits are sent, so any index above 65535 is reduced to
            // those bits.
            maBuffer[0] = (byte)piIndex;
            maBuffer[1] = (byte)(piIndex >> 8);
            CheckDllCallReturnValue(setAlarmEntryIndex(maBuffer, 2));
        }

        protected override void SetAlarmEntryIndexSafeVar(int piIndex)
        {
            cQuarovoPumpImporterBLED112.CreateGLB_SAFE_VAR(piIndex, maBuffer);
            CheckDllCallReturnValue(setAlarmEntryIndex(maBuffer, 8));
        }

        /// <summary>
        /// Gets the amount of event entries in the quarovo pump. 
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetEventEntryCount()
        {
            CheckDllCallReturnValue(getEventEntryCount(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Gets the actual set event entry. (See SetEventEntryIndex)
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetEventEntry()
        {
            // The entry returned here is the one selected by the last call to SetEventEntryIndex.
            CheckDllCallReturnValue(getEventEntryValue(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Sets the event entry index. Since there is no predefined order on the Quarovo-Pump head,
        /// an index has to be set before reading an entry.
        /// </summary>
        /// <param name="piIndex">The index to set</param>
        protected override void SetEventEntryIndex(int piIndex)
        {
            // Same two-byte layout as the alarm index: the low byte comes first, and only the low
            // 16 bits are sent.
            maBuffer[0] = (byte)piIndex;
            maBuffer[1] = (byte)(piIndex >> 8);
            CheckDllCallReturnValue(setEventEntryIndex(maBuffer, 2));
        }

        protected override void SetEventEntryIndexSafeVar(int piIndex)
        {
            cQuarovoPumpImporterBLED112.CreateGLB_SAFE_VAR(piIndex, maBuffer);
            CheckDllCallReturnValue(setEventEntryIndex(maBuffer, 8));
        }

        /// <summary>
        /// Gets the amount of system entries in the quarovo pump. 
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetSystemEntryCount()
        {
            CheckDllCallReturnValue(getSystemEntryCount(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Gets the actual set system entry. (See SetSystemEntryIndex)
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetSystemEntry()
        {
            // The entry returned here is the one selected by the last call to SetSystemEntryIndex.
            CheckDllCallReturnValue(getSystemEntryValue(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Sets the system entry index. Since there is no predefined order on the Quarovo-Pump head,
        /// an index has to be set before reading an entry.
        /// </summary>
        /// <param name="piIndex">The index to set</param>
        protected override void SetSystemEntryIndex(int piIndex)
        {
            // Same two-byte layout as the alarm index: the low byte comes first, and only the low
            // 16 bits are sent.
            maBuffer[0] = (byte)piIndex;
            maBuffer[1] = (byte)(piIndex >> 8);
            CheckDllCallReturnValue(setSystemEntryIndex(maBuffer, 2));
        }

        protected override void SetSystemEntryIndexSafeVar(int piIndex)
        {
            cQuarovoPumpImporterBLED112.CreateGLB_SAFE_VAR(piIndex, maBuffer);
            CheckDllCallReturnValue(setSystemEntryIndex(maBuffer, 8));
        }

        /// <summary>
        /// Gets the master software version.
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetMasterSoftwareVersion()
        {
            CheckDllCallReturnValue(getMasterSoftwareVersion(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Gets the pump base service version.
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetPumpBaseServiceVersion()
        {
            CheckDllCallReturnValue(getPumpBaseServiceVersion(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Gets the history service version.
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetHistoryServiceVersion()
        {
            CheckDllCallReturnValue(getHistoryServiceVersion(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Gets the settings service version.
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetSettingsServiceVersion()
        {
            CheckDllCallReturnValue(getSettingsServiceVersion(maBuffer));
            return maBuffer;
        }

        /// <summary>
        /// Gets the supervisor software version.
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetSupervisorSoftwareVersion()
        {
            CheckDllCallReturnValue(getSupervisorSoftwareVersion(maBuffer));
            return maBuffer;
        }
    }
}
