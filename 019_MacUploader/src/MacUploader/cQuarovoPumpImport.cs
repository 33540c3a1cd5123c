/*
 * Reads a pump over native Bluetooth functions linked into the app and uploads what it reads. It
 * opens the dongle port and discovers serial numbers, then connects and encrypts. It reads
 * versions, the device clock, settings and the alarm, system and event logs, and sends them to a
 * web service. Each native call gets function pointers to static handlers, and those handlers only
 * store results in static fields. Callers preset a field to -1, make the call and poll it in 1 ms
 * sleeps, where 0 means success and a positive code means failure. All state is static, so later
 * steps rely on values left by earlier ones, starting with the delegates bound in getAllDevices.
 */
using Foundation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MacUploader.QuarovoPump.Exceptions;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.Entities;

namespace MacUploader
{
    public class cQuarovoPumpImport
    {
        #region Callback Delegates
        /// <summary>
        /// Signatures for the native callbacks, marshalled as stdcall function pointers. The
        /// single-int ones carry a status or result code. The ones with an IntPtr carry a byte
        /// count in value and a pointer to that many bytes, which the handlers copy out with
        /// Marshal.Copy.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void ConnectDeviceRspCallback(int value);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void ConnectionStatusCallback(int value);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void DeleteBondingRspCallback(int value);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void DisconnectDeviceEvtCallback(int value);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void DisconnectDeviceRspCallback(int value);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void DiscoveryEvtCallback(int value);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void DiscoveryRspCallback(int value);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void EncryptStartCallback(int value);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void GetEntryCountCallback(int value, IntPtr dataPtr);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void GetEntryValueCallback(int value, IntPtr dataPtr);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void GetSettingValueCallback(int value, IntPtr dataPtr);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void GetSystemDateCallback(int value, IntPtr dataPtr);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void GetSystemTimeCallback(int value, IntPtr dataPtr);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void OpenPortAndPrepareDongleCallback(int value);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void PasskeyRequestCallback();
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void PrepareServicesAndCharacteristicsCallback(int value);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void ReadHistoryServiceVersionCallback(int value, IntPtr dataPtr);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void ReadMasterSoftwareVersionCallback(int value, IntPtr dataPtr);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void ReadPumpBaseServiceVersionCallback(int value, IntPtr dataPtr);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void ReadSettingsServiceVersionCallback(int value, IntPtr dataPtr);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void ReadSupervisorSoftwareVersionCallback(int value, IntPtr dataPtr);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void ReadValueEvtCallback(int value, IntPtr dataPtr);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void ReadValueRspCallback(int value);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void WriteValueEvtCallback(int value);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void WriteValueRspCallback(int value);
        #endregion

        /// <summary>
        /// Pump generation derived from the master software version by
        /// ConvertMasterSoftwareVersion; Unknown results only from a null version string.
        /// </summary>
        public enum eQuarovoPumpVersion
        {
            Unknown = 0,
            QuarovoPump_10 = 1,
            QuarovoPump_15 = 2
        }


        /// <summary>
        /// Matches an optional leading letter, then 01.00 or 01.01, then a dot and two digits. For
        /// example "01.01.07" and "B01.00.12" match, while "01.02.07" does not.
        /// </summary>
        private const string YPSOPUMP_10_MASTER_VERSIONS = @"^[a-zA-Z]?01\.0[01]\.[0-9][0-9]$";
        /// <summary>
        /// Accepts an optional letter, one of six two-digit major numbers, then ".00." and two more
        /// digits, such as "03.00.41".
        /// </summary>
        private const string YPSOPUMP_15_MASTER_VERSIONS = @"^[a-zA-Z]?(?:02|60|61|92|93|03)\.00\.[0-9][0-9]$";
        /// <summary>
        /// The service-version patterns match the whole string. The pump-base one accepts only
        /// "1.0", and the history and settings ones accept "1.0" or "1.1".
        /// </summary>
        public const string YPSOPUMP_15_PUMPBASE_SERVICE_VERSION = @"^1\.(?:0)$";
        public const string YPSOPUMP_15_HISTORY_SERVICE_VERSION = @"^1\.(?:0|1)$";
        public const string YPSOPUMP_15_SETTINGS_SERVICE_VERSION = @"^1\.(?:0|1)$";
        /// <summary>
        /// Matches exactly "1.1". When the settings service version read by
        /// CheckSettingsServiceVersion matches it, ReadPumpSettings also reads ids 112 and 113, and
        /// importYpsopumpData sends the DTO that includes the service versions.
        /// </summary>
        public const string YPSOPUMP_15_ADDITIONAL_SETTINGS = @"^1\.(?:1)$";
        public static bool mbUserActionExceededTime;

        /// <summary>
        /// Convert masterSoftwareVersion into pump base version.
        /// </summary>
        /// <param name="pbReturn11IfEmpty">If <b>true</b> and master version is empty return pump 1.x version. If <b>false</b> an empty master software version is treated as a pump 1.5 version.</param>
        /// <returns>Pump base version as enum type.</returns>
        public static eQuarovoPumpVersion ConvertMasterSoftwareVersion(string ptVersion, bool pbReturn11IfEmpty)
        {
            // Is it a version 1.0 Pump? Version number = "01.00" or "01.01"
            if (ptVersion != null)
            {
                // A null version gives Unknown. A 1.0 pattern match gives 1.0, and so does an
                // empty string when pbReturn11IfEmpty is true. Every other string gives 1.5,
                // including an empty one when the flag is false. For example, both "02.00.15" and
                // "xyz" end as QuarovoPump_15.
                if (Regex.IsMatch(ptVersion, YPSOPUMP_10_MASTER_VERSIONS) ||
                    (pbReturn11IfEmpty && String.IsNullOrEmpty(ptVersion)))
                {
                    // Side effect: each non-null call records "10" or "15" in the static
                    // mtPumpVersion read by getPumpVersion. A call made only to compare versions
                    // updates it too.
                    setPumpVersion("10");
                    return eQuarovoPumpVersion.QuarovoPump_10;
                }
                else
                {
                    setPumpVersion("15");
                    return eQuarovoPumpVersion.QuarovoPump_15;
                }
            }
            else
            {
                return eQuarovoPumpVersion.Unknown;
            }
        }

        /// <summary>
        /// Last status codes from the shared read-response, write-response and write-event
        /// callbacks. Callers set them to -1 before a request. The handlers then store 0 on success
        /// or a positive code on failure, and the poll loops test for exactly those values.
        /// </summary>
        private static int lastReadRspResult = 0;
        private static int lastWriteRspResult = 0;
        private static int lastWriteEvtResult = 0;
        /// <summary>
        /// Raw value from the connection-status callback, used here only for logging in
        /// connectYpsopump.
        /// </summary>
        private static int connectionStatus = 0;

        /// <summary>
        /// Byte counts reported by the version callbacks. They are set to -1 before a request, so
        /// any value above -1 shows that the data callback has run.
        /// </summary>
        private static int readMasterSoftwareVersionCallbackValue = 0;
        private static int readPumpBaseServiceVersionCallbackValue = 0;
        private static int readSettingsServiceVersionCallbackValue = 0;
        private static int readHistoryServiceVersionCallbackValue = 0;
        private static int readSupervisorSoftwareVersionCallbackValue = 0;

        /// <summary>
        /// Shared 256-byte landing area for entry-value replies. GetEntryValueCallbackHandler
        /// clears and refills it, and the entry readers copy 19 bytes out of it before the next
        /// request overwrites it.
        /// </summary>
        private static byte[] callbackBuffer = new byte[256];

        //---------------------ServiceCalls
        #region Service calls
        [DllImport("__Internal")]
        private static extern void startDiscovery([MarshalAs(UnmanagedType.FunctionPtr)]DiscoveryRspCallback pDiscoveryRspCallback,
                                             [MarshalAs(UnmanagedType.FunctionPtr)]DiscoveryEvtCallback pDiscoveryEvtCallback);
        /// <summary>
        /// All imports use "__Internal", which resolves the symbols from native code linked into
        /// the app's own executable. Every import that takes callbacks receives the static delegate
        /// fields assigned in getAllDevices.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void stopDiscovery();
        [DllImport("__Internal")]
        private static extern void openPortAndPrepareDongle([MarshalAs(UnmanagedType.FunctionPtr)]OpenPortAndPrepareDongleCallback callbackPointer);
        [DllImport("__Internal")]
        private static extern void closePortAndRelease();
        [DllImport("__Internal")]
        private static extern void connectDevice(int serNr,
                                                [MarshalAs(UnmanagedType.FunctionPtr)]ConnectDeviceRspCallback pConnectDeviceRspCallback,
                                                [MarshalAs(UnmanagedType.FunctionPtr)]ConnectionStatusCallback pConnectionStatusCallback,
                                                [MarshalAs(UnmanagedType.FunctionPtr)]DisconnectDeviceEvtCallback pDisconnectDeviceEvtCallback);
        [DllImport("__Internal")]
        private static extern void disconnectDevice([MarshalAs(UnmanagedType.FunctionPtr)]DisconnectDeviceRspCallback pDisconnectDeviceRspCallback);
        [DllImport("__Internal")]
        private static extern void encryptConnection([MarshalAs(UnmanagedType.FunctionPtr)]EncryptStartCallback pEncryptStartCallback,
                                                [MarshalAs(UnmanagedType.FunctionPtr)]PasskeyRequestCallback pPasskeyRequestCallback);
        [DllImport("__Internal")]
        private static extern void passkeyEntry(int value);
        [DllImport("__Internal")]
        private static extern int isBLED112Connected();
        [DllImport("__Internal")]
        private static extern void systemReset();
        [DllImport("__Internal")]
        private static extern void deleteBonding([MarshalAs(UnmanagedType.FunctionPtr)]DeleteBondingRspCallback pDeleteBondingRspCallback);
        /// <summary>
        /// Unlike deleteBonding, this returns an int; DeleteOtherBonding treats a negative return
        /// as failure.
        /// </summary>
        [DllImport("__Internal")]
        private static extern int deleteOtherBonding([MarshalAs(UnmanagedType.FunctionPtr)]DeleteBondingRspCallback pDeleteBondingRspCallback);
        [DllImport("__Internal")]
        private static extern void prepareServicesAndCharacteristics([MarshalAs(UnmanagedType.FunctionPtr)]PrepareServicesAndCharacteristicsCallback pPrepareServicesAndCharacteristicsCallback);
        [DllImport("__Internal")]
        private static extern void getSupervisorSoftwareVersion([MarshalAs(UnmanagedType.FunctionPtr)]ReadSupervisorSoftwareVersionCallback pReadValueEvtCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getMasterSoftwareVersion([MarshalAs(UnmanagedType.FunctionPtr)]ReadMasterSoftwareVersionCallback pReadMasterSoftwareVersionCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getPumpBaseServiceVersion([MarshalAs(UnmanagedType.FunctionPtr)]ReadPumpBaseServiceVersionCallback pReadPumpBaseServiceVersionCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getSettingsServiceVersion([MarshalAs(UnmanagedType.FunctionPtr)]ReadSettingsServiceVersionCallback pReadSettingsServiceVersionCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getHistoryServiceVersion([MarshalAs(UnmanagedType.FunctionPtr)]ReadHistoryServiceVersionCallback pReadHistoryServiceVersionCallback,
                                                       [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getSystemDate([MarshalAs(UnmanagedType.FunctionPtr)]GetSystemDateCallback pReadValueEvtCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getSystemTime([MarshalAs(UnmanagedType.FunctionPtr)]GetSystemTimeCallback pReadValueEvtCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getSettingValue([MarshalAs(UnmanagedType.FunctionPtr)]GetSettingValueCallback pReadValueEvtCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getAlarmEntryCount([MarshalAs(UnmanagedType.FunctionPtr)]GetEntryCountCallback pReadValueEvtCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getAlarmEntryValue([MarshalAs(UnmanagedType.FunctionPtr)]GetEntryValueCallback pReadValueEvtCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getEventEntryCount([MarshalAs(UnmanagedType.FunctionPtr)]GetEntryCountCallback pReadValueEvtCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getEventEntryValue([MarshalAs(UnmanagedType.FunctionPtr)]GetEntryValueCallback pReadValueEvtCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getPairingPasskey([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback pReadValueEvtCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void setAuthorizationPassword([MarshalAs(UnmanagedType.FunctionPtr)]WriteValueEvtCallback pWriteValueEvtCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueRspCallback pWriteValueRspCallback);
        /// <summary>
        /// The entry-index setters take a byte array and its length; every caller in this class
        /// sends a two-byte array of zeros.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void setAlarmEntryIndex([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int bufferLen,
                                                    [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueEvtCallback pWriteValueEvtCallback,
                                                    [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueRspCallback pWriteValueRspCallback);
        [DllImport("__Internal")]
        private static extern void setEventEntryIndex([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int bufferLen,
                                                    [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueEvtCallback pWriteValueEvtCallback,
                                                    [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueRspCallback pWriteValueRspCallback);
        /// <summary>
        /// The id written here selects which setting the following getSettingValue returns.
        /// readSettingId always pairs the two calls in that order.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void setSettingId(int settingId,
                                                    [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueEvtCallback pWriteValueEvtCallback,
                                                    [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueRspCallback pWriteValueRspCallback);
        /// <summary>
        /// Tells the native layer which pump generation it talks to: checkSoftwareversionYpsopump
        /// passes 1 for 1.0 and 2 for 1.5.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void setQuarovoPumpVersion(int quarovoPumpVersion);
        [DllImport("__Internal")]
        private static extern void getSystemEntryCount([MarshalAs(UnmanagedType.FunctionPtr)]GetEntryCountCallback pReadValueEvtCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        [DllImport("__Internal")]
        private static extern void setSystemEntryIndex([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int bufferLen,
                                                    [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueEvtCallback pWriteValueEvtCallback,
                                                    [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueRspCallback pWriteValueRspCallback);
        [DllImport("__Internal")]
        private static extern void getSystemEntryValue([MarshalAs(UnmanagedType.FunctionPtr)]GetEntryValueCallback pReadValueEvtCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback pReadValueRspCallback);
        #endregion

        /// <summary>
        /// Instance method reached from native code through the static passkeyRequestCallback
        /// field. It raises mbKeyRequired, so alreadyEncrypted stops waiting and reports that a
        /// passkey has to be supplied through submitPassKey.
        /// </summary>
        public void PasskeyRequestCallbackHandler()
        {
            isKeyRequired(true);
        }

        #region Callback-Handlers
        /// <summary>
        /// Stores the encryption start result; alreadyEncrypted stops polling once this turns
        /// positive.
        /// </summary>
        private static void EncryptStartCallbackHandler(int value)
        {
            encryptStartCallbackValue = value;
            Console.WriteLine("EncryptStartCallbackHandler: " + value);
        }
        /// <summary>
        /// Stores the connect response; connectYpsopump stops waiting as soon as it is positive.
        /// </summary>
        private static void ConnectDeviceRspCallbackHandler(int value)
        {
            connectDeviceRspCallbackValue = value;
            Console.WriteLine("ConnectDeviceRspCallbackHandler: " + value);
        }
        /// <summary>
        /// Any disconnect response clears isConnected, which makes every poll loop that tests the
        /// flag stop early.
        /// </summary>
        private static void DisconnectDeviceRspCallbackkHandler(int value)
        {
            Console.WriteLine("DisconnectDeviceRspCallbackkHandler: " + value);
            isConnected = false;
        }
        /// <summary>
        /// Status 5 marks the link as connected and status 3 as encrypted. Neither flag is cleared
        /// here, so both stay true until a disconnect handler or connectYpsopump resets them.
        /// </summary>
        private static void ConnectionStatusCallbackHandler(int value)
        {
            connectionStatus = value;
            if (value == 5)
                isConnected = true;
            if (value == 3)
                isEncrypted = true;
            Console.WriteLine("ConnectionStatusCallbackHandler: " + value);
        }
        /// <summary>
        /// Clears isConnected and keeps the disconnect reason. alreadyEncrypted treats reason
        /// 0x0213 as a failed encryption dialog, and GetDisconnectDeviceEvtCallbackValue exposes
        /// it.
        /// </summary>
        private static void DisconnectDeviceEvtCallbackHandler(int value)
        {
            Console.WriteLine("DisconnectDeviceEvtCallbackHandler: " + value);
            isConnected = false;
            miDisconnectDeviceEvtCallbackValue = value;
        }
        /// <summary>
        /// Called once per device reported during discovery. Serials are appended with no duplicate
        /// check, so a device reported twice appears twice in the list.
        /// </summary>
        private static void DiscoveryEvtCallbackHandler(int value)
        {
            mlstSerialNr.Add(value);

            Console.WriteLine("SerialNr: " + value);
        }
        /// <summary>
        /// A positive discovery response ends the wait in getAllDevices and makes it empty the
        /// serial list.
        /// </summary>
        private static void DiscoveryRspCallbackHandler(int value)
        {
            discoveryRspCallbackValue = value;
            Console.WriteLine(value);
        }
        /// <summary>
        /// getAllDevices presets openPortCallbackValue to 1, so any other value written here ends
        /// its wait; only 0 is accepted as success.
        /// </summary>
        private static void OpenPortAndPrepareDongleCallbackHandler(int value)
        {
            Console.WriteLine("OpenPortAndPrepareDongleCallbackHandler: " + value);
            openPortCallbackValue = value;
        }
        private static void PrepareServicesAndCharacteristicsCallbackHandler(int value)
        {
            Console.WriteLine("PrepareServicesAndCharacteristicsCallbackHandler: " + value);
            prepareServicesAndCharacteristicsCallbackValue = value;
        }
        /// <summary>
        /// Shared by every read request. Callers issue requests one after another and reset the
        /// field to -1 before each, so it reflects the latest request.
        /// </summary>
        private static void ReadValueRspCallbackHandler(int value)
        {
            lastReadRspResult = value;
            Console.WriteLine("ReadValueRspCallback: " + value);
        }
        /// <summary>
        /// A write counts as finished only when both the response and the event report 0; either
        /// one turning positive is treated as failure by the waiting loop.
        /// </summary>
        private static void WriteValueRspCallbackHandler(int value)
        {
            lastWriteRspResult = value;
        }
        private static void WriteValueEvtCallbackHandler(int value)
        {
            lastWriteEvtResult = value;
        }

        private static void DeleteBondingRspCallbackHandler(int value)
        {
            Console.WriteLine("DeleteBondingRspCallback: " + value);
        }

        /// <summary>
        /// Allocates a buffer of the reported length and stores it through the setter before
        /// filling it. The setter keeps that same array reference, so the stored bytes are the ones
        /// copied in here. The text up to the first zero byte goes to versNrPumpBase.
        /// </summary>
        private static void ReadPumpBaseServiceVersionCallbackHandler(int value, IntPtr dataPtr)
        {
            byte[] buffer = new byte[value];
            setPumpBaseServiceVersionByte(buffer);

            System.Runtime.InteropServices.Marshal.Copy(dataPtr, buffer, 0, value);

            // The reply has to contain a zero byte. For the bytes "1.0" followed by 0, the index
            // is 3 and the text is "1.0". With no zero byte, IndexOf returns -1 and GetString
            // throws ArgumentOutOfRangeException.
            int index = Array.IndexOf(buffer, (byte)0);

            versNrPumpBase = Encoding.ASCII.GetString(buffer, 0, index);
            Console.WriteLine("ReadPumpBaseServiceVersionCallback: " + Encoding.Default.GetString(buffer) + "\n");
            readPumpBaseServiceVersionCallbackValue = value;
        }
        /// <summary>
        /// Same steps as the pump-base handler. The text lands in versNrSettings, which
        /// ReadPumpSettings and importYpsopumpData match against the additional-settings pattern.
        /// </summary>
        private static void ReadSettingsServiceVersionCallbackHandler(int value, IntPtr dataPtr)
        {
            byte[] buffer = new byte[value];
            setSettingsServiceVersionByte(buffer);

            System.Runtime.InteropServices.Marshal.Copy(dataPtr, buffer, 0, value);

            int index = Array.IndexOf(buffer, (byte)0);

            versNrSettings = Encoding.ASCII.GetString(buffer, 0, index);
            Console.WriteLine("ReadSettingsServiceVersionCallback: " + Encoding.Default.GetString(buffer) + "\n");
            readSettingsServiceVersionCallbackValue = value;
        }
        /// <summary>
        /// Same steps as the pump-base handler; the text lands in versNrHistory.
        /// </summary>
        private static void ReadHistoryServiceVersionCallbackHandler(int value, IntPtr dataPtr)
        {
            byte[] buffer = new byte[value];
            setHistoryServiceVersionByte(buffer);

            System.Runtime.InteropServices.Marshal.Copy(dataPtr, buffer, 0, value);

            int index = Array.IndexOf(buffer, (byte)0);

            versNrHistory = Encoding.ASCII.GetString(buffer, 0, index);
            Console.WriteLine("ReadHistoryServiceVersionCallback: " + Encoding.Default.GetString(buffer) + "\n");
            readHistoryServiceVersionCallbackValue = value;
        }
        /// <summary>
        /// Same steps as the pump-base handler. The text lands in versNr, the string behind every
        /// pump-generation decision in this class.
        /// </summary>
        private static void ReadMasterSoftwareVersionCallbackHandler(int value, IntPtr dataPtr)
        {
            byte[] buffer = new byte[value];
            setMasterSoftwareVersionByte(buffer);

            System.Runtime.InteropServices.Marshal.Copy(dataPtr, buffer, 0, value);

            int index = Array.IndexOf(buffer, (byte)0);

            versNr = Encoding.ASCII.GetString(buffer, 0, index);
            Console.WriteLine("ReadMasterSoftwareVersionCallback: " + Encoding.Default.GetString(buffer) + "\n");
            readMasterSoftwareVersionCallbackValue = value;
        }
        /// <summary>
        /// The raw bytes are kept through setSupervisorSoftwareVersionByte and later sent as
        /// SupervisorSoftwareVersion. The stored count ends the second wait in
        /// checkSoftwareversionYpsopump.
        /// </summary>
        private static void ReadSupervisorSoftwareVersionCallbackHandler(int value, IntPtr dataPtr)
        {
            byte[] buffer = new byte[value];
            setSupervisorSoftwareVersionByte(buffer);

            System.Runtime.InteropServices.Marshal.Copy(dataPtr, buffer, 0, value);

            int index = Array.IndexOf(buffer, (byte)0);

            // The supervisor version text is kept apart from versNr, which holds the master
            // version.
            string versNrSupervisor = Encoding.ASCII.GetString(buffer, 0, index);
            Console.WriteLine("ReadSupervisorSoftwareVersionCallback: " + Encoding.Default.GetString(buffer) + "\n");
            readSupervisorSoftwareVersionCallbackValue = value;
        }

        /// <summary>
        /// Copies the reply into a local buffer and logs only its length; it is the data handler
        /// passed to getPairingPasskey.
        /// </summary>
        private static void ReadValueEvtCallbackHandler(int value, IntPtr dataPtr)
        {
            byte[] buffer = new byte[value];

            System.Runtime.InteropServices.Marshal.Copy(dataPtr, buffer, 0, value);

            Console.WriteLine("ReadValueEvtCallback: " + value);
        }
        /// <summary>
        /// Parses the string built by the date and time callbacks with the format ddMMyyyyHHmmss,
        /// so it has to run after both of them. The result is also kept in moDeviceTime. A null
        /// format provider means the current culture. A year below 1000 yields fewer than four year
        /// digits, and ParseExact then throws FormatException.
        /// </summary>
        private static DateTime CreateDeviceDateTime()
        {
            Console.WriteLine("Generated datetimstring : " + mtDateTimeString + "(Format: ddMMyyyyHHmmss)");

            moDeviceTime = DateTime.ParseExact(mtDateTimeString,
                               "ddMMyyyyHHmmss", null);

            return moDeviceTime;
        }
        /// <summary>
        /// Byte 3 is the day, byte 2 the month, and bytes 0-1 a little-endian year. Day and month
        /// are padded to two digits, but the year is not. The string is reset here, so the date
        /// reply has to arrive before the time reply, which appends to it.
        /// </summary>
        private static void GetSystemDateCallbackHandler(int value, IntPtr dataPtr)
        {
            byte[] buffer = new byte[value];

            setDeviceDateByte(buffer);

            System.Runtime.InteropServices.Marshal.Copy(dataPtr, buffer, 0, value);

            mtDateTimeString = "";
            // A day byte of 5 becomes "05". Year bytes 0x34 and 0x12 would read as 0x1234 = 4660
            // and be appended unpadded.
            mtDateTimeString += returnCharValueAsNumber(buffer, 3, 1).ToString("D2");//Day
            mtDateTimeString += returnCharValueAsNumber(buffer, 2, 1).ToString("D2");//Month
            mtDateTimeString += returnCharValueAsNumber(buffer, 0, 2).ToString();//Year

            getSystemDateCallbackValue = value;
        }
        /// <summary>
        /// Appends hours, minutes and seconds from bytes 0, 1 and 2, each padded to two digits,
        /// which completes the 14-character string. It then sets moManualReset to release the Wait
        /// in GetTimeDifferenceDeviceSystem.
        /// </summary>
        private static void GetSystemTimeCallbackHandler(int value, IntPtr dataPtr)
        {
            byte[] buffer = new byte[value];

            setDeviceTimeByte(buffer);

            System.Runtime.InteropServices.Marshal.Copy(dataPtr, buffer, 0, value);

            mtDateTimeString += returnCharValueAsNumber(buffer, 0, 1).ToString("D2");//hours
            mtDateTimeString += returnCharValueAsNumber(buffer, 1, 1).ToString("D2");//minutes
            mtDateTimeString += returnCharValueAsNumber(buffer, 2, 1).ToString("D2");//seconds

            getSystemTimeCallbackValue = value;
            // moManualReset is created by GetTimeDifferenceDeviceSystem before its date request,
            // so this handler relies on that method having started the exchange.
            moManualReset.Set();
        }
        /// <summary>
        /// Id of the setting last requested by readSettingId. GetSettingValueCallbackHandler uses
        /// it as the slot in maSettings, because the handler receives only a length and the data.
        /// </summary>
        private static int lastSettingId;
        /// <summary>
        /// Instance handler stored in a static delegate field. It stores the reply under
        /// lastSettingId and records its length. readSettingId waits for a positive length, so an
        /// empty reply keeps it polling until its loop limit.
        /// </summary>
        public void GetSettingValueCallbackHandler(int len, IntPtr dataPtr)
        {
            byte[] data = new byte[len];

            System.Runtime.InteropServices.Marshal.Copy(dataPtr, data, 0, len);
            setSettingsArray(lastSettingId, data);

            getSettingValueCallbackValue = len;
        }

        /// <summary>
        /// Clamps the copy to 0..256 bytes: a 300-byte reply copies 256, and a negative length
        /// copies nothing. Clearing first means a short reply leaves zeros after its data instead
        /// of bytes from the previous entry. The waiting loop sees the unclamped len.
        /// </summary>
        private static void GetEntryValueCallbackHandler(int len, IntPtr dataPtr)
        {
            int count = Math.Max(0, Math.Min(len, callbackBuffer.Length));
            Array.Clear(callbackBuffer, 0, callbackBuffer.Length);
            System.Runtime.InteropServices.Marshal.Copy(dataPtr, callbackBuffer, 0, count);
            getEntryValueCallbackValue = len;
        }
        /// <summary>
        /// Copies the count reply into an array of at least four bytes, so a shorter reply leaves
        /// zero high bytes. It then decodes the bytes as a little-endian 32-bit count into
        /// miEntryCount, which the following index write and value reads depend on.
        /// </summary>
        private static void GetEntryCountCallbackHandler(int len, IntPtr dataPtr)
        {
            int count = Math.Max(len, 0);
            byte[] data = new byte[Math.Max(count, 4)];

            System.Runtime.InteropServices.Marshal.Copy(dataPtr, data, 0, count);

            miEntryCount = getValueFromeGLB_SAFE_VAR(data);

            getEntryCountCallbackValue = len;
        }
        /// <summary>
        /// Little-endian assembly of bytes 0-3: {0x2C, 0x01, 0x00, 0x00} gives 0x012C = 300. A set
        /// top bit in byte 3 yields a negative int, which the callers' count &gt; 0 checks treat as
        /// no entries.
        /// </summary>
        private static int getValueFromeGLB_SAFE_VAR(byte[] buffer)
        {
            return (((buffer[3] & 0xff) << 8 | (buffer[2] & 0xff)) << 8 | (buffer[1] & 0xff)) << 8 | (buffer[0] & 0xff);
        }

        /// <summary>
        /// Asks for a disconnect and waits up to 2000 one-millisecond polls for the response. It
        /// then optionally resets and always releases the port. A positive response, logged as a
        /// timeout, forces the reset even when doReset is false. No response within the loop leaves
        /// doReset as the caller passed it.
        /// </summary>
        public void disconnectAndClose(bool doReset)
        {
            try
            {
                disconnectDeviceRspCallbackValue = -1;
                disconnectDevice(disconnectDeviceRspCallback);
                for (int i = 0; i < 2000; i++)
                {
                    if (disconnectDeviceRspCallbackValue != -1)
                        break;
                    Thread.Sleep(1);
                }
                if (disconnectDeviceRspCallbackValue > 0)
                {
                    Console.WriteLine("timeout disconnectDevice\n");
                    doReset = true;
                }

                if (doReset)
                    systemReset();

                // Reached on every path that does not throw, so the port is released after both a
                // plain and a reset disconnect.
                closePortAndRelease();
            }
            catch (cPumpException ex)
            {
                Console.WriteLine("Error : " + ex.Message);
            }
        }

        #endregion
        #region Test Implementation
        /// <summary>
        /// Test helper that writes len bytes from offset as text in the platform default encoding.
        /// </summary>
        private static void printCharValueAsString(byte[] buffer, int offset, int len)
        {
            Console.Write(Encoding.Default.GetString(buffer, offset, len));
        }
        /// <summary>
        /// Reads len bytes from offset as a little-endian number, starting with the highest byte
        /// and shifting left by 8 each step. Bytes 0x34 and 0x12 at offset 11 with len 2 give
        /// 0x1234 = 4660. The callers here use one or two bytes, so the result stays non-negative.
        /// </summary>
        private static Int32 returnCharValueAsNumber(Byte[] buffer, Int32 offset, Int32 len)
        {
            Int32 value = 0;
            for (int i = len - 1; i > -1; i--)
            {
                value = value << 8;
                value = value | (buffer[offset + i] & 0xff);
            }
            return value;
        }
        /// <summary>
        /// Same little-endian decoding as returnCharValueAsNumber, printed instead of returned.
        /// </summary>
        private static void printCharValueAsNumber(byte[] buffer, int offset, int len)
        {
            Int32 value = 0;
            for (int i = len - 1; i > -1; i--)
            {
                value = value << 8;
                value = value | (buffer[offset + i] & 0xff);
            }
            Console.Write("" + value);
        }
        /// <summary>
        /// Two-step read that writes the id with setSettingId, then requests its value, and each
        /// step polls up to 3000 times. An explicit positive write or read code returns false. A
        /// timeout or a dropped connection falls through and returns true. The value is stored by
        /// GetSettingValueCallbackHandler under lastSettingId, which is set first for that reason.
        /// </summary>
        private static bool readSettingId(int settingId)
        {
            lastSettingId = settingId;

            lastWriteRspResult = -1;
            lastWriteEvtResult = -1;
            setSettingId(lastSettingId, writeValueEvtCallback, writeValueRspCallback);
            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected || (lastWriteRspResult == 0 && lastWriteEvtResult == 0))
                    break;

                if (lastWriteRspResult > 0 || lastWriteEvtResult > 0)
                    return false;

                Thread.Sleep(1);
            }

            // The read wait ends on a 0 response together with a non-empty value; a positive
            // response ends it with false.
            lastReadRspResult = -1;
            getSettingValueCallbackValue = -1;
            getSettingValue(getSettingValueCallback, readValueRspCallback);
            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected || (lastReadRspResult == 0 && getSettingValueCallbackValue > 0))
                    break;

                if (lastReadRspResult > 0)
                    return false;

                Thread.Sleep(1);
            }
            return true;
        }

        #endregion

        #region control functions
        /// <summary>
        /// Starting point of a session. It binds every static delegate field to its handler, and it
        /// has to run before the other native calls in this class, because they pass these fields.
        /// It then opens the port and runs discovery, returning the shared serial list that
        /// DiscoveryEvtCallbackHandler fills.
        /// </summary>
        public List<int> getAllDevices()
        {
            Console.WriteLine("---getAllDevices");
            Util.WriteToFile("---getAllDevices");
            // Clears the shared list; the same list object is returned here and handed out by
            // GetSerialNrList.
            mlstSerialNr.Clear();

            openPortAndPrepareDongleCallback = OpenPortAndPrepareDongleCallbackHandler;
            discoveryEvtCallback = DiscoveryEvtCallbackHandler;
            discoveryRspCallback = DiscoveryRspCallbackHandler;
            connectDeviceRspCallback = ConnectDeviceRspCallbackHandler;
            connectionStatusCallback = ConnectionStatusCallbackHandler;
            disconnectDeviceEvtCallback = DisconnectDeviceEvtCallbackHandler;
            disconnectDeviceRspCallback = DisconnectDeviceRspCallbackkHandler;
            encryptStartCallback = EncryptStartCallbackHandler;
            // PasskeyRequestCallbackHandler and GetSettingValueCallbackHandler are instance
            // methods, but both write static fields only. The captured instance therefore does not
            // change what they record.
            passkeyRequestCallback = PasskeyRequestCallbackHandler;
            prepareServicesAndCharacteristicsCallback = PrepareServicesAndCharacteristicsCallbackHandler;
            readValueRspCallback = ReadValueRspCallbackHandler;
            writeValueRspCallback = WriteValueRspCallbackHandler;
            writeValueEvtCallback = WriteValueEvtCallbackHandler;
            deleteBondingRspCallback = DeleteBondingRspCallbackHandler;
            readValueEvtCallback = ReadValueEvtCallbackHandler;

            readMasterSoftwareVersionCallback = ReadMasterSoftwareVersionCallbackHandler;
            readPumpBaseServiceVersionCallback = ReadPumpBaseServiceVersionCallbackHandler;
            readSettingsServiceVersionCallback = ReadSettingsServiceVersionCallbackHandler;
            readHistoryServiceVersionCallback = ReadHistoryServiceVersionCallbackHandler;
            readSupervisorSoftwareVersionCallback = ReadSupervisorSoftwareVersionCallbackHandler;

            getSystemDateCallback = GetSystemDateCallbackHandler;
            getSystemTimeCallback = GetSystemTimeCallbackHandler;
            getSettingValueCallback = GetSettingValueCallbackHandler;
            getEntryValueCallback = GetEntryValueCallbackHandler;
            getEntryCountCallback = GetEntryCountCallbackHandler;

            // 1 marks "no answer yet", and the loop waits up to 10000 polls for the handler to
            // replace it. Any value other than 0 afterwards throws OPEN_PORT, including a 1 left
            // after a timeout.
            openPortCallbackValue = 1;
            openPortAndPrepareDongle(openPortAndPrepareDongleCallback);
            for (int i = 0; i < 10000; i++)
            {
                if (openPortCallbackValue != 1)
                    break;
                Thread.Sleep(1);
            }
            if (openPortCallbackValue != 0)
            {
                throw new cPumpException(cPumpException.ErrorSubject.OPEN_PORT);
            }

            // Discovery runs until a positive response or about 20000 polls, while found serials
            // accumulate, and stopDiscovery is called in both cases. A positive response discards
            // every serial. A 0 response does not end the loop, so devices are returned only when
            // the wait reaches its limit.
            discoveryRspCallbackValue = -1;
            startDiscovery(discoveryRspCallback, discoveryEvtCallback);
            for (int i = 0; i < 20000; i++)
            {
                if (discoveryRspCallbackValue > 0)
                    break;
                Thread.Sleep(1);
            }
            stopDiscovery();
            if (discoveryRspCallbackValue > 0)
                mlstSerialNr.Clear();
            return mlstSerialNr;
        }

        /// <summary>
        /// Starts encryption and waits up to 31000 polls. It returns false if the pump asks for a
        /// passkey, which the caller then has to pass to submitPassKey; otherwise it returns
        /// whether status 3 arrived. Disconnect reason 0x0213 throws ENCRYPT_DIALOG, but the catch
        /// below takes every exception, so that case also ends as a logged false.
        /// </summary>
        public bool alreadyEncrypted()
        {
            // Cleared first, so a disconnect reason left by an earlier attempt cannot trigger the
            // 0x0213 check.
            miDisconnectDeviceEvtCallbackValue = 0;
            try
            {
                Console.WriteLine("alreadyEncrypted()");
                encryptStartCallbackValue = -1;
                encryptConnection(encryptStartCallback, passkeyRequestCallback);
                for (int i = 0; i < 31000; i++)
                {
                    if (miDisconnectDeviceEvtCallbackValue == 0x0213)
                    {
                        throw new cPumpException(cPumpException.ErrorSubject.ENCRYPT_DIALOG);
                    }

                    if (isEncrypted || encryptStartCallbackValue > 0 || getKeyRequired() == true)
                        break;

                    Thread.Sleep(1);
                }

                // mbKeyRequired is not cleared in this method. Once a passkey request has been
                // seen, it stays true until isKeyRequired(false) is called.
                if (getKeyRequired() == true)
                    return false;

                return isEncrypted;

            }
            catch (Exception ex)
            {
                Util.WriteToFile("alreadyEncrypted " + ex.StackTrace + "Message = " + ex.Message);
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Lets callers distinguish the 0x0213 encryption-dialog disconnect from other reasons
        /// after alreadyEncrypted returns false.
        /// </summary>
        public int GetDisconnectDeviceEvtCallbackValue()
        {
            return miDisconnectDeviceEvtCallbackValue;
        }

        /// <summary>
        /// Needs a connected link. It reads the master and supervisor versions, which also sets the
        /// native pump generation. It then prepares services and characteristics for up to 10000
        /// polls. A non-zero result or a dropped link disconnects with reset and throws
        /// PREPARE_SERVICES. For 1.5 pumps it also reads the three service versions that later
        /// choose the extra settings and the upload DTO.
        /// </summary>
        public bool prepareServices()
        {
            Util.WriteToFile("prepareServices");
            if (!checkSoftwareversionYpsopump())
            {
                disconnectAndClose(true);
                throw new cPumpException(cPumpException.ErrorSubject.UNKNOW_VERSION);
            }
            prepareServicesAndCharacteristicsCallbackValue = -1;
            prepareServicesAndCharacteristics(prepareServicesAndCharacteristicsCallback);
            for (int i = 0; i < 10000; i++)
            {
                if (prepareServicesAndCharacteristicsCallbackValue > -1 ||
                    isConnected == false)
                    break;
                Thread.Sleep(1);
            }
            if (prepareServicesAndCharacteristicsCallbackValue != 0
                || isConnected == false)
            {
                disconnectAndClose(true);
                throw new cPumpException(cPumpException.ErrorSubject.PREPARE_SERVICES);
            }

            // The false flag makes an empty versNr count as 1.5 here, so the three service-version
            // reads run for it too.
            if (ConvertMasterSoftwareVersion(versNr, false) == eQuarovoPumpVersion.QuarovoPump_15)
            {
                if (!CheckPumpBaseServiceVersion()
                   || !CheckSettingsServiceVersion()
                   || !CheckHistoryServiceVersion())
                {
                    disconnectAndClose(true);
                    throw new cPumpException(cPumpException.ErrorSubject.PREPARE_SERVICES);
                }
            }

            Util.WriteToFile("prepareServices true");
            return true;
        }

        /// <summary>
        /// Writes the authorization password and waits up to 3000 polls for both write codes to be
        /// 0. A positive code throws ENCRYPTED_CONNECTION_STATUS, while a timeout or a lost
        /// connection returns without error.
        /// </summary>
        public void SetAuthorizationPassword()
        {
            Util.WriteToFile("SetAuthorizationPassword");
            lastWriteRspResult = -1;
            lastWriteEvtResult = -1;
            setAuthorizationPassword(writeValueEvtCallback, writeValueRspCallback);
            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected || (lastWriteRspResult == 0 && lastWriteEvtResult == 0))
                    break;

                if (lastWriteRspResult > 0 || lastWriteEvtResult > 0)
                    throw new cPumpException(cPumpException.ErrorSubject.ENCRYPTED_CONNECTION_STATUS);

                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Stores the serial as bytes for the upload, resets the connection flags and calls
        /// connectDevice. It then waits up to 5000 polls until status 5 marks the link connected or
        /// the response turns positive. It returns only true; every failure disconnects with a
        /// reset and throws CONNECT.
        /// </summary>
        public bool connectYpsopump(int piDeviceId)
        {
            Console.WriteLine("---connectYpsopump");
            Util.WriteToFile("---connectYpsopump");
            
            // BitConverter uses the machine's byte order; these bytes are later sent as
            // SerialNumber.
            setSerialNumberByte(BitConverter.GetBytes(piDeviceId));
            connectDeviceRspCallbackValue = -1;
            // Cleared so that a connection or encryption left from a previous device cannot
            // satisfy the wait below.
            isConnected = false;
            isEncrypted = false;
            disconnectDeviceEvtCallbackValue = -1;
            Console.WriteLine("trying connect do device...");
            
            connectDevice(piDeviceId, connectDeviceRspCallback, connectionStatusCallback, disconnectDeviceEvtCallback);
            for (int i = 0; i < 5000; i++)
            {
                if (connectDeviceRspCallbackValue > 0 || isConnected == true)
                    break;
                Thread.Sleep(1);
            }
            Console.WriteLine("connectionStatus: " + connectionStatus);
            if (isConnected == true)
            {
                Util.WriteToFile("isConnected = " + isConnected.ToString());
                return true;
            }

            Util.WriteToFile("Connect device error: " + connectionStatus);
            Console.WriteLine("Connect device error: " + connectionStatus);
            disconnectAndClose(true);
            throw new cPumpException(cPumpException.ErrorSubject.CONNECT);
        }

        /// <summary>
        /// Reads the pump-base service version text into versNrPumpBase. The wait ends on a
        /// disconnect, on a positive response code, or on a 0 code once the data callback has run.
        /// Every outcome except that success disconnects with reset and throws CONNECT. The text is
        /// not compared with a pattern here.
        /// </summary>
        public bool CheckPumpBaseServiceVersion()
        {
            Console.WriteLine("---CheckPumpBaseServiceVersion");
            lastReadRspResult = -1;
            readPumpBaseServiceVersionCallbackValue = -1;
            getPumpBaseServiceVersion(readPumpBaseServiceVersionCallback, readValueRspCallback);
            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected || (lastReadRspResult == 0 && readPumpBaseServiceVersionCallbackValue > -1) ||
                    lastReadRspResult > 0)
                    break;
                Thread.Sleep(1);
            }
            if (lastReadRspResult != 0
                || !isConnected
                || readPumpBaseServiceVersionCallbackValue < 0)
            {
                disconnectAndClose(true);
                throw new cPumpException(cPumpException.ErrorSubject.CONNECT);
            }

            return true;
        }

        /// <summary>
        /// Same pattern as CheckPumpBaseServiceVersion, filling versNrSettings. That string decides
        /// whether settings 112-113 are read and which upload DTO importYpsopumpData uses.
        /// </summary>
        public bool CheckSettingsServiceVersion()
        {
            Console.WriteLine("---CheckSettingsServiceVersion");
            lastReadRspResult = -1;
            readSettingsServiceVersionCallbackValue = -1;
            getSettingsServiceVersion(readSettingsServiceVersionCallback, readValueRspCallback);
            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected || (lastReadRspResult == 0 && readSettingsServiceVersionCallbackValue > -1) ||
                    lastReadRspResult > 0)
                    break;
                Thread.Sleep(1);
            }
            if (lastReadRspResult != 0
                || !isConnected
                || readSettingsServiceVersionCallbackValue < 0)
            {
                disconnectAndClose(true);
                throw new cPumpException(cPumpException.ErrorSubject.CONNECT);
            }

            return true;
        }

        /// <summary>
        /// Same pattern as CheckPumpBaseServiceVersion, filling versNrHistory.
        /// </summary>
        public bool CheckHistoryServiceVersion()
        {
            Console.WriteLine("---CheckHistoryServiceVersion");
            lastReadRspResult = -1;
            readHistoryServiceVersionCallbackValue = -1;
            getHistoryServiceVersion(readHistoryServiceVersionCallback, readValueRspCallback);
            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected || (lastReadRspResult == 0 && readHistoryServiceVersionCallbackValue > -1) ||
                    lastReadRspResult > 0)
                    break;
                Thread.Sleep(1);
            }
            if (lastReadRspResult != 0
                || !isConnected
                || readHistoryServiceVersionCallbackValue < 0)
            {
                disconnectAndClose(true);
                throw new cPumpException(cPumpException.ErrorSubject.CONNECT);
            }

            return true;
        }

        /// <summary>
        /// Reads the master version into versNr, then the supervisor version, and tells the native
        /// layer the pump generation. A failed first read throws CONNECT and a failed second read
        /// throws GET_MASTER_SW_VERSION, both after a reset disconnect. A timeout in the second
        /// wait is not checked afterwards, so the code continues with the master version alone.
        /// </summary>
        public bool checkSoftwareversionYpsopump()
        {
            Console.WriteLine("---checkSoftwareversionYpsopump");
            lastReadRspResult = -1;
            readMasterSoftwareVersionCallbackValue = -1;
            getMasterSoftwareVersion(readMasterSoftwareVersionCallback, readValueRspCallback);
            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected || (lastReadRspResult == 0 && readMasterSoftwareVersionCallbackValue > -1) ||
                    lastReadRspResult > 0)
                    break;
                Thread.Sleep(1);
            }
            if (lastReadRspResult != 0
                || !isConnected || readMasterSoftwareVersionCallbackValue < 0)
            {
                disconnectAndClose(true);
                throw new cPumpException(cPumpException.ErrorSubject.CONNECT);
            }

            lastReadRspResult = -1;
            readSupervisorSoftwareVersionCallbackValue = -1;
            getSupervisorSoftwareVersion(readSupervisorSoftwareVersionCallback, readValueRspCallback);

            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected ||
                    (lastReadRspResult == 0 && readSupervisorSoftwareVersionCallbackValue > -1))
                    break;

                if (lastReadRspResult > 0)
                {
                    disconnectAndClose(true);
                    throw new cPumpException(cPumpException.ErrorSubject.GET_MASTER_SW_VERSION);
                }
                Thread.Sleep(1);
            }
            // return11IfEmpty keeps its false initializer in this class, so an empty versNr is
            // treated as 1.5 and sends 2. The Unknown branch is reached only when versNr is null.
            if (ConvertMasterSoftwareVersion(versNr, return11IfEmpty) == eQuarovoPumpVersion.QuarovoPump_10)
            {
                setQuarovoPumpVersion(1);
            }
            else if (ConvertMasterSoftwareVersion(versNr, return11IfEmpty) == eQuarovoPumpVersion.QuarovoPump_15)
            {
                setQuarovoPumpVersion(2);
            }
            else
            {
                disconnectAndClose(true);
                throw new cPumpException(cPumpException.ErrorSubject.GET_MASTER_SW_VERSION);
            }

            return true;
        }

        /// <summary>
        /// Reads the pump's date, then its time, and returns local time minus device time in
        /// minutes, positive when the pump clock is behind. A fresh ManualResetEventSlim is created
        /// first because the time callback signals it. The date wait throws only on a positive
        /// code; after a timeout there, the time request still gets 3000 ms on the event before
        /// GET_SYSTEM_TIME is thrown.
        /// </summary>
        public double GetTimeDifferenceDeviceSystem()
        {
            Console.WriteLine("---GetTimeDifferenceDeviceSystem");
            moManualReset = new ManualResetEventSlim(false);
            lastReadRspResult = -1;
            getSystemDateCallbackValue = -1;
            getSystemDate(getSystemDateCallback, readValueRspCallback);
            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected ||
                    (lastReadRspResult == 0 && getSystemDateCallbackValue > 0))
                    break;

                if (lastReadRspResult > 0)
                {
                    disconnectAndClose(true);
                    throw new cPumpException(cPumpException.ErrorSubject.GET_SYSTEM_TIME);
                }
                Thread.Sleep(1);
            }

            lastReadRspResult = -1;
            getSystemTimeCallbackValue = -1;
            getSystemTime(getSystemTimeCallback, readValueRspCallback);

            // This blocks until the time callback fires, or until about 3 seconds pass.
            if (!moManualReset.Wait(3000))
            {
                disconnectAndClose(true);
                throw new cPumpException(cPumpException.ErrorSubject.GET_SYSTEM_TIME);
            }

            moSystemTime = DateTime.Now;

            // For example, a device time of 10:00:00 and a local time of 10:02:30 on the same day
            // give 2.5.
            TimeSpan lotimespan = moSystemTime - CreateDeviceDateTime();

            Console.WriteLine("Timedifference: " + lotimespan.TotalMinutes);

            return lotimespan.TotalMinutes;
        }


        /// <summary>
        /// Chooses the path by pump generation from versNr. For a known pump it asks the web
        /// service for the last uploaded settings, reads the pump, sends the data and waits until
        /// the send signals the event; a server error yields NOT_SUCCESSFUL. If the settings
        /// request returns false, nothing is read and the result keeps its initial SUCCESSFUL
        /// value. An Unknown pump is disconnected and reported with UNKNOW_VERSION.
        /// </summary>
        public async Task<cPumpImportResult> importYpsopumpData()
        {
            cPumpImportResult loImportResult = new cPumpImportResult(cPumpImportResult.ePumpImportResult.SUCCESSFUL, null);
            switch (ConvertMasterSoftwareVersion(versNr, false))
            {
                case eQuarovoPumpVersion.QuarovoPump_10:
                    cYpsopumpSettingsDTO11 loYpsopumpSettingsDTO11 = new cYpsopumpSettingsDTO11();

                    // readDataFromPump then reads cSyncServices.Instance.LastSettingsPump11 to
                    // stop at entries already known; when that is null, every entry is read.
                    if (await cSyncServices.Instance.GetLastSettingsFromWs(cUIPatientService.Instance.SelectedPatient.PatientId, getCurrentDeviceNr(), cSyncServices.Instance.AuthUser.AuthToken, eQuarovoPumpVersion.QuarovoPump_10))
                    {
                        Console.WriteLine("Get last settings successfull");
                        Util.WriteToFile("Get last settings successfull");
                        try
                        {
                            // readDataFromPump either returns true after disconnecting, or throws
                            // a cPumpException after its own reset disconnect.
                            if (readDataFromPump(eQuarovoPumpVersion.QuarovoPump_10))
                            {
                                // Copies the collected data into the 1.0 DTO, which takes no
                                // service versions and no system entries.
                                cQuarovoPumpImportData11DTO loQuarovoPumpImportData11DTO = new cQuarovoPumpImportData11DTO();
                                cYPImportData15WithServiceDTO loImportData11or15WithService = new cYPImportData15WithServiceDTO();
                                loImportData11or15WithService = getImportDataPump11or15WithService();

                                loQuarovoPumpImportData11DTO.Alerts = loImportData11or15WithService.Alerts;
                                loQuarovoPumpImportData11DTO.Events = loImportData11or15WithService.Events;
                                loQuarovoPumpImportData11DTO.MasterSoftwareVersion = loImportData11or15WithService.MasterSoftwareVersion;
                                loQuarovoPumpImportData11DTO.SupervisorSoftwareVersion = loImportData11or15WithService.SupervisorSoftwareVersion;
                                loQuarovoPumpImportData11DTO.SystemDate = loImportData11or15WithService.SystemDate;
                                loQuarovoPumpImportData11DTO.SystemTime = loImportData11or15WithService.SystemTime;
                                loQuarovoPumpImportData11DTO.SerialNumber = loImportData11or15WithService.SerialNumber;
                                loQuarovoPumpImportData11DTO.Settings = loImportData11or15WithService.Settings;

                                try
                                {
                                    ManualResetEventSlim waitingYpsopumpData11 = new ManualResetEventSlim(false);

                                    // Wait() has no timeout, so this thread blocks until the send
                                    // sets the event. The pump connection is already closed at
                                    // this point.
                                    cSyncServices.Instance.SendYpsopumpData11Async(cUIPatientService.Instance.SelectedPatient.PatientId, loQuarovoPumpImportData11DTO, cSyncServices.Instance.AuthUser.AuthToken, waitingYpsopumpData11);
                                    waitingYpsopumpData11.Wait();

                                    // ServerError is turned into an exception so that it reaches
                                    // the catch below, which records NOT_SUCCESSFUL.
                                    if (cSyncServices.Instance.ServerError)
                                    {
                                        throw new Exception(MylifeTranslation.DeviceReadOutNotPerformedActivity);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    loImportResult = new cPumpImportResult(cPumpImportResult.ePumpImportResult.NOT_SUCCESSFUL, ex);
                                    Util.WriteToFile("importYpsopumpData = " + ex.StackTrace + "Message = " + ex.Message);
                                }
                            }
                        }
                        catch (cPumpException ex)
                        {
                            loImportResult = new cPumpImportResult(cPumpImportResult.ePumpImportResult.NOT_SUCCESSFUL, ex);
                            Util.WriteToFile("importYpsopumpData = " + ex.StackTrace + "Message = " + ex.Message);
                        }
                        finally
                        {
                            // Runs after both success and failure. It closes the progress dialog
                            // and, when one exists, the device chooser.
                            ProgressDialogController.Instance.Dismiss();

                            if (DeviceChooserController.Instance != null)
                            {
                                DeviceChooserController.Instance.Dismiss();
                            }
                        }
                    }

                    break;
                case eQuarovoPumpVersion.QuarovoPump_15:
                    cYpsopumpSettingsDTO15 loYpsopumpSettingsDTO15 = new cYpsopumpSettingsDTO15();

                    if (await cSyncServices.Instance.GetLastSettingsFromWs(cUIPatientService.Instance.SelectedPatient.PatientId, getCurrentDeviceNr(), cSyncServices.Instance.AuthUser.AuthToken, eQuarovoPumpVersion.QuarovoPump_15))
                    {
                        Console.WriteLine("Get last settings successfull");
                        Util.WriteToFile("Get last settings successfull");
                        try
                        {
                            if (readDataFromPump(eQuarovoPumpVersion.QuarovoPump_15))
                            {
                                try
                                {
                                    ManualResetEventSlim waitingYpsopumpData15 = new ManualResetEventSlim(false);

                                    // versNrSettings was filled by CheckSettingsServiceVersion
                                    // during prepareServices. With settings service 1.1 the full
                                    // DTO, service versions included, is sent. Otherwise the
                                    // fields are copied into the plain 1.5 DTO, which adds
                                    // SystemEntries compared with the 1.0 DTO.
                                    if (Regex.IsMatch(versNrSettings, YPSOPUMP_15_ADDITIONAL_SETTINGS))
                                    {
                                        cSyncServices.Instance.SendYPImportData15WithServiceAsync(cUIPatientService.Instance.SelectedPatient.PatientId, getImportDataPump11or15WithService(), cSyncServices.Instance.AuthUser.AuthToken, waitingYpsopumpData15);
                                        waitingYpsopumpData15.Wait();

                                        if (cSyncServices.Instance.ServerError)
                                        {
                                            throw new Exception(MylifeTranslation.DeviceReadOutNotPerformedActivity);
                                        }
                                    }
                                    else
                                    {
                                        cQuarovoPumpImportData15DTO loQuarovoPumpImportData15DTO = new cQuarovoPumpImportData15DTO();
                                        cYPImportData15WithServiceDTO loImportData11or15WithService = new cYPImportData15WithServiceDTO();
                                        loImportData11or15WithService = getImportDataPump11or15WithService();
                                        loQuarovoPumpImportData15DTO.Alerts = loImportData11or15WithService.Alerts;
                                        loQuarovoPumpImportData15DTO.Events = loImportData11or15WithService.Events;
                                        loQuarovoPumpImportData15DTO.Settings = loImportData11or15WithService.Settings;
                                        loQuarovoPumpImportData15DTO.SystemEntries = loImportData11or15WithService.SystemEntries;
                                        loQuarovoPumpImportData15DTO.MasterSoftwareVersion = loImportData11or15WithService.MasterSoftwareVersion;
                                        loQuarovoPumpImportData15DTO.SupervisorSoftwareVersion = loImportData11or15WithService.SupervisorSoftwareVersion;
                                        loQuarovoPumpImportData15DTO.SystemDate = loImportData11or15WithService.SystemDate;
                                        loQuarovoPumpImportData15DTO.SystemTime = loImportData11or15WithService.SystemTime;
                                        loQuarovoPumpImportData15DTO.SerialNumber = loImportData11or15WithService.SerialNumber;

                                        cSyncServices.Instance.SendYpsopumpData15Async(cUIPatientService.Instance.SelectedPatient.PatientId, loQuarovoPumpImportData15DTO, cSyncServices.Instance.AuthUser.AuthToken, waitingYpsopumpData15);
                                        waitingYpsopumpData15.Wait();

                                        if (cSyncServices.Instance.ServerError)
                                        {
                                            throw new Exception(MylifeTranslation.DeviceReadOutNotPerformedActivity);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Util.WriteToFile("importYpsopumpData " + ex.StackTrace + "Message = " + ex.Message);
                                    loImportResult = new cPumpImportResult(cPumpImportResult.ePumpImportResult.NOT_SUCCESSFUL, ex);
                                }
                            }
                        }
                        catch (cPumpException ex)
                        {
                            loImportResult = new cPumpImportResult(cPumpImportResult.ePumpImportResult.NOT_SUCCESSFUL, ex);
                            Util.WriteToFile("importYpsopumpData " + ex.StackTrace + "Message = " + ex.Message);
                        }
                        catch (Exception ex)
                        {
                            // Unlike the 1.0 path, the 1.5 path also turns any other exception
                            // raised while reading into NOT_SUCCESSFUL, so it does not leave the
                            // method.
                            loImportResult = new cPumpImportResult(cPumpImportResult.ePumpImportResult.NOT_SUCCESSFUL, ex);
                            Console.WriteLine(ex.Message);
                            Util.WriteToFile("importYpsopumpData " + ex.StackTrace + "Message = " + ex.Message);
                        }
                        finally
                        {
                            ProgressDialogController.Instance.Dismiss();

                            if (DeviceChooserController.Instance != null)
                            {
                                DeviceChooserController.Instance.Dismiss();
                            }
                        }
                    }

                    break;
                case eQuarovoPumpVersion.Unknown:
                    Console.WriteLine("It is a unknown pump");
                    Util.WriteToFile("It is a unknown pump");
                    // Disconnects with reset before returning, because no read follows for an
                    // unknown pump.
                    disconnectAndClose(true);
                    loImportResult = new cPumpImportResult(cPumpImportResult.ePumpImportResult.NOT_SUCCESSFUL, new cPumpException(cPumpException.ErrorSubject.UNKNOW_VERSION));
                    break;
            }
            return loImportResult;
        }

        /// <summary>
        /// Reads settings, alarms, system entries (1.5 only) and events into one DTO, stores it
        /// with setImportDataPump11or15WithService and disconnects with reset. The last known
        /// numbers from the web service limit the entry reads; without them every entry is read.
        /// miEntryCount is shared, so each count has to be followed by its own index write and
        /// value reads before the next count replaces it.
        /// </summary>
        public bool readDataFromPump(eQuarovoPumpVersion pePumpVersion)
        {
            cYPImportData15WithServiceDTO loYPImportData15WithService = new cYPImportData15WithServiceDTO();

            List<byte[]> loAlerts = new List<byte[]>();

            Util.WriteToFile("readDataFromPump");

            // These start at int.MaxValue, but they are compared only for 1.0 and 1.5 pumps with
            // last settings present, and those branches overwrite them first.
            int liLastAlarmEntry = int.MaxValue;
            int liLastEventEntry = int.MaxValue;
            int liLastSystemEntry = int.MaxValue;
            bool lbThereAreLastSettings = true;

            if (pePumpVersion == eQuarovoPumpVersion.QuarovoPump_10)
            {
                if (cSyncServices.Instance.LastSettingsPump11 != null)
                {
                    liLastAlarmEntry = cSyncServices.Instance.LastSettingsPump11.LastAlertCounterNumber;
                    Console.WriteLine("Last Alarm: " + liLastAlarmEntry);
                    Util.WriteToFile("Last Alarm: " + liLastAlarmEntry);
                    liLastEventEntry = cSyncServices.Instance.LastSettingsPump11.LastEventCounterNumber;
                    Console.WriteLine("Last Event: " + liLastEventEntry);
                    Util.WriteToFile("Last Event: " + liLastEventEntry);
                }
                else
                {
                    lbThereAreLastSettings = false;
                }
            }
            else if (pePumpVersion == eQuarovoPumpVersion.QuarovoPump_15)
            {
                if (cSyncServices.Instance.LastSettingsPump15 != null)
                {
                    // The 1.5 sequence numbers are cast to int; the entry readers compare them
                    // with two-byte values read from offset 11.
                    liLastAlarmEntry = (int)cSyncServices.Instance.LastSettingsPump15.LastAlertSequenceNumber;

                    Console.WriteLine("Last Alarm: " + liLastAlarmEntry);
                    Util.WriteToFile("Last Alarm: " + liLastAlarmEntry);
                    liLastEventEntry = (int)cSyncServices.Instance.LastSettingsPump15.LastEventSequenceNumber;
                    Console.WriteLine("Last Event: " + liLastEventEntry);
                    Util.WriteToFile("Last Event: " + liLastEventEntry);
                    liLastSystemEntry = (int)cSyncServices.Instance.LastSettingsPump15.LastSystemSequenceNumber;
                    Console.WriteLine("Last System: " + liLastSystemEntry);
                    Util.WriteToFile("Last System: " + liLastSystemEntry);
                }
                else
                {
                    lbThereAreLastSettings = false;
                }
            }

            Console.WriteLine("---readDataFromPump");
            Util.WriteToFile("---readDataFromPump");
            // Checks state left by GetTimeDifferenceDeviceSystem. If the time reply already
            // arrived with a 0 code, the check passes at once; otherwise it polls up to 3000
            // times, and a positive read code throws CONNECT.
            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected ||
                    (lastReadRspResult == 0 && getSystemTimeCallbackValue > 0))
                    break;

                if (lastReadRspResult > 0)
                {
                    disconnectAndClose(true);
                    throw new cPumpException(cPumpException.ErrorSubject.CONNECT);
                }
                Thread.Sleep(1);
            }

            // Settings are read first. The alarm block comes before events, and for 1.5 pumps the
            // system entries sit between them.
            ReadPumpSettings();
            ReadAlarmCount();
            // Entries are read only when the count decoded to a positive number. Otherwise Alerts
            // stays unset in the DTO.
            if (miEntryCount > 0)
            {
                SetAlarmEntryIndex();
                loYPImportData15WithService.Alerts = ReadAlarmEntryValue(lbThereAreLastSettings, pePumpVersion, liLastAlarmEntry);
            }
            if (pePumpVersion == eQuarovoPumpVersion.QuarovoPump_15)
            {
                ReadSystemEntryCount();
                if (miEntryCount > 0)
                {
                    SetSystemEntryIndex();
                    loYPImportData15WithService.SystemEntries = ReadSystemEntryValue(lbThereAreLastSettings, liLastSystemEntry);
                }
            }
            ReadEventCount();
            if (miEntryCount > 0)
            {
                SetEventEntryIndex();
                loYPImportData15WithService.Events = ReadEventEntryValue(lbThereAreLastSettings, pePumpVersion, liLastEventEntry);
            }
            // These arrays were filled earlier. Date and time come from
            // GetTimeDifferenceDeviceSystem, the serial from connectYpsopump, and the versions
            // from the version reads. Each one is the array reference the handler allocated.
            loYPImportData15WithService.SystemDate = getDeviceDateByte();
            loYPImportData15WithService.SystemTime = getDeviceTimeByte();
            loYPImportData15WithService.SerialNumber = getSerialNumberByte();
            loYPImportData15WithService.MasterSoftwareVersion = getMasterSoftwareVersionByte();
            loYPImportData15WithService.SupervisorSoftwareVersion = getSupervisorSoftwareVersion();
            loYPImportData15WithService.Settings = getSettingsArray();
            loYPImportData15WithService.PumpBaseServiceVersion = getPumpBaseServiceVersionByte();
            loYPImportData15WithService.SettingsServiceVersion = getSettingsServiceVersionByte();
            loYPImportData15WithService.HistoryServiceVersion = getHistoryServiceVersionByte();

            setImportDataPump11or15WithService(loYPImportData15WithService);

            disconnectAndClose(true);
            return true;
        }

        /// <summary>
        /// Requests miEntryCount event entries one at a time and keeps the first 19 bytes of each.
        /// With last settings it stops before the first known entry: for 1.0 when the two-byte
        /// counter at offset 6 equals the last one, for 1.5 when the sequence number at offset 11
        /// is at or below it. For 1.5 with last 120 and replies 123, 122, 121, 120, three events
        /// are kept.
        /// </summary>
        private byte[][] ReadEventEntryValue(bool lbThereAreLastSettings, eQuarovoPumpVersion pePumpVersion, int liLastEventEntry)
        {
            List<byte[]> loEvents = new List<byte[]>();


            for (int i = 0; i < miEntryCount; i++)
            {
                getEntryValueCallbackValue = -1;
                lastReadRspResult = -1;
                getEventEntryValue(getEntryValueCallback, readValueRspCallback);
                // A positive read code disconnects and throws. A timeout leaves whatever
                // callbackBuffer holds, and that content is still compared and kept below.
                for (int j = 0; j < 3000; j++)
                {
                    if (!isConnected ||
                        (lastReadRspResult == 0 && getEntryValueCallbackValue > 0))
                        break;

                    if (lastReadRspResult > 0)
                    {
                        disconnectAndClose(true);
                        throw new cPumpException(cPumpException.ErrorSubject.GET_SYSTEM_ENTRY_VALUE);
                    }
                    Thread.Sleep(1);
                }

                if (lbThereAreLastSettings == true)
                {
                    if (pePumpVersion == eQuarovoPumpVersion.QuarovoPump_10 && returnCharValueAsNumber(callbackBuffer, 6, 2) == liLastEventEntry)
                    {
                        break;
                    }
                    if (pePumpVersion == eQuarovoPumpVersion.QuarovoPump_15 && returnCharValueAsNumber(callbackBuffer, 11, 2) <= liLastEventEntry)
                    {
                        break;
                    }
                }

                // Each entry needs its own array, because callbackBuffer is overwritten by the
                // next request.
                byte[] loEventData = new byte[19];
                Array.Copy(callbackBuffer, loEventData, 19);
                loEvents.Add(loEventData);
            }

            // Builds a jagged array with exactly the kept count. With no entries kept, it is an
            // empty array rather than null.
            byte[][] loEventEntryValue = new byte[loEvents.Count][];
            for (int i = 0; i < loEvents.Count; i++)
            {
                loEventEntryValue[i] = loEvents[i];
            }
            return loEventEntryValue;
        }

        /// <summary>
        /// Writes two zero bytes as the event entry index and waits up to 3000 polls for both write
        /// codes to be 0. A positive code disconnects and throws SET_EVENT_ENTRY_INDEX; a timeout
        /// returns silently.
        /// </summary>
        private void SetEventEntryIndex()
        {
            Console.WriteLine("EventEntryCount: " + miEntryCount);
            Util.WriteToFile("EventEntryCount: " + miEntryCount);
            byte[] buffer = new byte[2];

            lastWriteRspResult = -1;
            lastWriteEvtResult = -1;
            setEventEntryIndex(buffer, 2, writeValueEvtCallback, writeValueRspCallback);

            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected || (lastWriteRspResult == 0 && lastWriteEvtResult == 0))
                    break;
                if (lastWriteRspResult > 0 || lastWriteEvtResult > 0)
                {
                    disconnectAndClose(true);
                    throw new cPumpException(cPumpException.ErrorSubject.SET_EVENT_ENTRY_INDEX);
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Requests the event count, which the handler decodes into miEntryCount. The wait ends on
        /// a 0 code with a non-empty reply, and a positive code disconnects and throws
        /// GET_EVENT_ENTRY_COUNT. On a timeout, miEntryCount keeps whatever the previous count
        /// left.
        /// </summary>
        private void ReadEventCount()
        {
            getEntryCountCallbackValue = -1;
            lastReadRspResult = -1;
            getEventEntryCount(getEntryCountCallback, readValueRspCallback);

            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected ||
                    (lastReadRspResult == 0 && getEntryCountCallbackValue > 0))
                    break;

                if (lastReadRspResult > 0)
                {
                    disconnectAndClose(true);
                    throw new cPumpException(cPumpException.ErrorSubject.GET_EVENT_ENTRY_COUNT);
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Same loop as the event reader, used only for 1.5 pumps. With last settings, it stops at
        /// the first entry whose two-byte sequence number at offset 11 is at or below
        /// liLastSystemEntry.
        /// </summary>
        private byte[][] ReadSystemEntryValue(bool lbThereAreLastSettings, int liLastSystemEntry)
        {
            List<byte[]> lASystem = new List<byte[]>();

            for (int i = 0; i < miEntryCount; i++)
            {
                getEntryValueCallbackValue = -1;
                lastReadRspResult = -1;
                getSystemEntryValue(getEntryValueCallback, readValueRspCallback);
                for (int j = 0; j < 3000; j++)
                {
                    if (!isConnected ||
                        (lastReadRspResult == 0 && getEntryValueCallbackValue > 0))
                        break;

                    if (lastReadRspResult > 0)
                    {
                        disconnectAndClose(true);
                        throw new cPumpException(cPumpException.ErrorSubject.GET_SYSTEM_ENTRY_VALUE);
                    }
                    Thread.Sleep(1);
                }
                if (lbThereAreLastSettings == true && returnCharValueAsNumber(callbackBuffer, 11, 2) <= liLastSystemEntry)
                {
                    break;
                }
                byte[] lSystemData = new byte[19];
                Array.Copy(callbackBuffer, lSystemData, 19);
                lASystem.Add(lSystemData);
            }

            byte[][] lSystemEntryValue = new byte[lASystem.Count][];
            for (int i = 0; i < lASystem.Count; i++)
            {
                lSystemEntryValue[i] = lASystem[i];
            }
            return lSystemEntryValue;
        }

        /// <summary>
        /// Same write-and-wait as SetEventEntryIndex, applied to the system entry index.
        /// </summary>
        private void SetSystemEntryIndex()
        {
            Console.WriteLine("SystemEntryCount: " + miEntryCount);
            Util.WriteToFile("SystemEntryCount: " + miEntryCount);
            byte[] buffer = new byte[2];

            lastWriteRspResult = -1;
            lastWriteEvtResult = -1;
            setSystemEntryIndex(buffer, 2, writeValueEvtCallback, writeValueRspCallback);

            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected || (lastWriteRspResult == 0 && lastWriteEvtResult == 0))
                    break;
                if (lastWriteRspResult > 0 || lastWriteEvtResult > 0)
                {
                    disconnectAndClose(true);
                    throw new cPumpException(cPumpException.ErrorSubject.SET_SYSTEM_ENTRY_INDEX);
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Same as ReadEventCount, applied to system entries. It overwrites the alarm count in
        /// miEntryCount, so the alarms have to be fully read before this runs.
        /// </summary>
        private void ReadSystemEntryCount()
        {
            getEntryCountCallbackValue = -1;
            lastReadRspResult = -1;
            getSystemEntryCount(getEntryCountCallback, readValueRspCallback);

            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected ||
                    (lastReadRspResult == 0 && getEntryCountCallbackValue > 0))
                    break;

                if (lastReadRspResult > 0)
                {
                    disconnectAndClose(true);
                    throw new cPumpException(cPumpException.ErrorSubject.GET_SYSTEM_ENTRY_COUNT);
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Same loop as ReadEventEntryValue, applied to alarm entries. It uses the same stopping
        /// rules against liLastAlarmEntry: equality at offset 6 for 1.0, at or below at offset 11
        /// for 1.5.
        /// </summary>
        private byte[][] ReadAlarmEntryValue(bool lbThereAreLastSettings, eQuarovoPumpVersion pePumpVersion, int liLastAlarmEntry)
        {
            List<byte[]> loAlerts = new List<byte[]>();

            loAlerts.Clear();

            for (int i = 0; i < miEntryCount; i++)
            {
                getEntryValueCallbackValue = -1;
                lastReadRspResult = -1;
                getAlarmEntryValue(getEntryValueCallback, readValueRspCallback);
                for (int j = 0; j < 3000; j++)
                {
                    if (!isConnected ||
                        (lastReadRspResult == 0 && getEntryValueCallbackValue > 0))
                        break;

                    if (lastReadRspResult > 0)
                    {
                        disconnectAndClose(true);
                        throw new cPumpException(cPumpException.ErrorSubject.GET_ALARM_ENTRY_VALUE);
                    }
                    Thread.Sleep(1);
                }

                if (lbThereAreLastSettings == true)
                {
                    if (pePumpVersion == eQuarovoPumpVersion.QuarovoPump_10 && returnCharValueAsNumber(callbackBuffer, 6, 2) == liLastAlarmEntry)
                    {
                        break;
                    }
                    if (pePumpVersion == eQuarovoPumpVersion.QuarovoPump_15 && returnCharValueAsNumber(callbackBuffer, 11, 2) <= liLastAlarmEntry)
                    {
                        break;
                    }
                }
                byte[] loAlarmData = new byte[19];
                Array.Copy(callbackBuffer, loAlarmData, 19);
                loAlerts.Add(loAlarmData);
            }

            byte[][] loAlarmEntryValue = new byte[loAlerts.Count][];
            for (int i = 0; i < loAlerts.Count; i++)
            {
                loAlarmEntryValue[i] = loAlerts[i];
            }
            return loAlarmEntryValue;
        }
        /// <summary>
        /// Same write-and-wait as SetEventEntryIndex, applied to the alarm entry index; failure
        /// throws SET_ALARM_ENTRY_INDEX.
        /// </summary>
        private void SetAlarmEntryIndex()
        {
            Console.WriteLine("AlarmEntryCount: " + miEntryCount);
            Util.WriteToFile("AlarmEntryCount: " + miEntryCount);
            byte[] buffer = new byte[2];

            lastWriteRspResult = -1;
            lastWriteEvtResult = -1;
            setAlarmEntryIndex(buffer, 2, writeValueEvtCallback, writeValueRspCallback);

            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected || (lastWriteRspResult == 0 && lastWriteEvtResult == 0))
                    break;

                if (lastWriteRspResult > 0 || lastWriteEvtResult > 0)
                {
                    disconnectAndClose(true);
                    throw new cPumpException(cPumpException.ErrorSubject.SET_ALARM_ENTRY_INDEX);
                }

                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Same as ReadEventCount, applied to alarms; failure throws GET_ALARM_ENTRY_COUNT.
        /// </summary>
        private void ReadAlarmCount()
        {
            getEntryCountCallbackValue = -1;
            lastReadRspResult = -1;
            getAlarmEntryCount(getEntryCountCallback, readValueRspCallback);

            for (int i = 0; i < 3000; i++)
            {
                if (!isConnected ||
                    (lastReadRspResult == 0 && getEntryCountCallbackValue > 0))
                    break;

                if (lastReadRspResult > 0)
                {
                    disconnectAndClose(true);
                    throw new cPumpException(cPumpException.ErrorSubject.GET_ALARM_ENTRY_COUNT);
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Reads setting ids 1, 2, 3 and 5, then 14 through 61, into maSettings. For 1.5 pumps with
        /// settings service 1.1 it also reads 112 and 113. Any explicit failure disconnects with
        /// reset and throws GET_LAST_SETTINGS.
        /// </summary>
        private void ReadPumpSettings()
        {
            if (!readSettingId(1) || !readSettingId(2) || !readSettingId(3) || !readSettingId(5))
            {
                disconnectAndClose(true);
                throw new cPumpException(cPumpException.ErrorSubject.GET_LAST_SETTINGS);
            }

            // C# has no octal literals, so 014 and 061 are decimal 14 and 61, and this loop reads
            // 48 ids.
            for (int i = 014; i <= 061; i++)
            {
                if (!readSettingId(i))
                {
                    disconnectAndClose(true);
                    throw new cPumpException(cPumpException.ErrorSubject.GET_LAST_SETTINGS);
                }
            }
            // Regex.IsMatch is reached only for 1.5 pumps, where prepareServices has filled
            // versNrSettings. The && keeps a 1.0 pump's unset value from being passed to it.
            if (ConvertMasterSoftwareVersion(versNr, false) == eQuarovoPumpVersion.QuarovoPump_15
                        && Regex.IsMatch(versNrSettings, YPSOPUMP_15_ADDITIONAL_SETTINGS))
            {
                for (int i = 112; i <= 113; i++)
                {
                    if (!readSettingId(i))
                    {
                        disconnectAndClose(true);
                        throw new cPumpException(cPumpException.ErrorSubject.GET_LAST_SETTINGS);
                    }
                }
            }
        }

        /// <summary>
        /// Disconnects and releases the port without waiting for the response and without a reset,
        /// unlike disconnectAndClose.
        /// </summary>
        public void disconectdYpsopump()
        {
            Console.WriteLine("---disconectdYpsopump");
            Util.WriteToFile("---disconectdYpsopump");
            disconnectDevice(disconnectDeviceRspCallback);
            closePortAndRelease();
        }

        /// <summary>
        /// Throws DELETE_BONDING when the native call returns a negative value; the response
        /// handler itself only logs.
        /// </summary>
        public void DeleteOtherBonding()
        {
            if (deleteOtherBonding(deleteBondingRspCallback) < 0)
            {
                throw new cPumpException(cPumpException.ErrorSubject.DELETE_BONDING);
            }
        }
#endregion

        #region get,set

        /// <summary>
        /// Returns the shared static list itself, so a later getAllDevices clears and refills the
        /// list that callers already hold.
        /// </summary>
        public List<int> GetSerialNrList()
        {
            return mlstSerialNr;
        }

        public void setSystemTime(DateTime poNewTime)
        {
            moSystemTime = poNewTime;
        }
        public DateTime getSystemTime()
        {
            return moSystemTime;
        }

        public void setDeviceTime(DateTime poNewTime)
        {
            moDeviceTime = poNewTime;
        }
        public DateTime getDeviceTime()
        {
            return moDeviceTime;
        }

        /// <summary>
        /// Only stored here; submitPassKey sends the string it is given, not this value.
        /// </summary>
        public void setPassKey(int piPassKey)
        {
            miPassKey = piPassKey;
        }
        public int getPassKey()
        {
            return miPassKey;
        }

        /// <summary>
        /// Sets mbKeyRequired, which alreadyEncrypted polls. PasskeyRequestCallbackHandler passes
        /// true, and nothing in this class passes false.
        /// </summary>
        public void isKeyRequired(bool pbKeyRequired)
        {
            mbKeyRequired = pbKeyRequired;
        }

        public bool getKeyRequired()
        {
            return mbKeyRequired;
        }

        /// <summary>
        /// Parses the passkey as a decimal int and hands it to passkeyEntry. Leading zeros are
        /// lost, so "012345" is sent as 12345. Text that does not parse or overflows an int marks
        /// the link as disconnected, which ends every wait that tests isConnected.
        /// </summary>
        public void submitPassKey(string ptPassKey)
        {
            try
            {
                passkeyEntry(int.Parse(ptPassKey));
            }
            catch (Exception)
            {
                Console.WriteLine("Wrong input");
                isConnected = false;
            }
        }

        public void setCurrentDeviceNr(string ptCurrentDeviceNr)
        {
            mtCurrentDeviceNr = ptCurrentDeviceNr;
        }
        public string getCurrentDeviceNr()
        {
            return mtCurrentDeviceNr;
        }

        /// <summary>
        /// Static so that ConvertMasterSoftwareVersion can record "10" or "15" without an instance.
        /// </summary>
        public static void setPumpVersion(string ptPumpVersion)
        {
            mtPumpVersion = ptPumpVersion;
        }
        public string getPumpVersion()
        {
            return mtPumpVersion;
        }

        /// <summary>
        /// Holds the DTO built by readDataFromPump until importYpsopumpData sends it.
        /// </summary>
        public void setImportDataPump11or15WithService(cYPImportData15WithServiceDTO poImportData11or15WithService)
        {
            moImportDataPump11or15WithService = poImportData11or15WithService;
        }
        public cYPImportData15WithServiceDTO getImportDataPump11or15WithService()
        {
            return moImportDataPump11or15WithService;
        }


        public static void setDeviceDateByte(byte[] paDeviceDate)
        {
            maDeviceDate = paDeviceDate;
        }
        public byte[] getDeviceDateByte()
        {
            return maDeviceDate;
        }

        public static void setDeviceTimeByte(byte[] paDeviceTime)
        {
            maDeviceTime = paDeviceTime;
        }
        public byte[] getDeviceTimeByte()
        {
            return maDeviceTime;
        }

        public static void setSerialNumberByte(byte[] paSerialNumber)
        {
            maSerialNumber = paSerialNumber;
        }
        public byte[] getSerialNumberByte()
        {
            return maSerialNumber;
        }

        public static void setMasterSoftwareVersionByte(byte[] paMasterSoftwareVersion)
        {
            maMasterSoftwareVersion = paMasterSoftwareVersion;
        }
        public byte[] getMasterSoftwareVersionByte()
        {
            return maMasterSoftwareVersion;
        }

        public static void setPumpBaseServiceVersionByte(byte[] paPumpBaseServiceVersion)
        {
            maPumpBaseServiceVersion = paPumpBaseServiceVersion;
        }
        public byte[] getPumpBaseServiceVersionByte()
        {
            return maPumpBaseServiceVersion;
        }

        public static void setSettingsServiceVersionByte(byte[] paSettingsServiceVersion)
        {
            maSettingsServiceVersion = paSettingsServiceVersion;
        }
        public byte[] getSettingsServiceVersionByte()
        {
            return maSettingsServiceVersion;
        }

        public static void setHistoryServiceVersionByte(byte[] paHistoryServiceVersion)
        {
            maHistoryServiceVersion = paHistoryServiceVersion;
        }
        public byte[] getHistoryServiceVersionByte()
        {
            return maHistoryServiceVersion;
        }

        public static void setSupervisorSoftwareVersionByte(byte[] pbySupervisorSoftwareVersion)
        {
            maSupervisorSoftwareVersion = pbySupervisorSoftwareVersion;
        }
        public byte[] getSupervisorSoftwareVersion()
        {
            return maSupervisorSoftwareVersion;
        }

        /// <summary>
        /// Indexes by setting id into a 114-slot array, so ids 0 to 113 fit. The highest id read,
        /// 113, uses the last slot, and a larger id would throw IndexOutOfRangeException.
        /// getSettingsArray returns the shared array, with null in every slot never read.
        /// </summary>
        public void setSettingsArray(int piSettingsId, byte[] paBuffer)
        {
            maSettings[piSettingsId] = paBuffer;
        }
        public byte[][] getSettingsArray()
        {
            return maSettings;
        }

        public void setYpsopumpMode(bool pbYpsopumpMode)
        {
            mbYpsopumpMode = pbYpsopumpMode;
        }
        public bool GetYpsopumpMode()
        {
            return mbYpsopumpMode;
        }
        /// <summary>
        /// Writes each query to the log file before returning the shared flag.
        /// </summary>
        public bool GetConnectionStatus()
        {
            Util.WriteToFile(" GetConnectionStatus = " + isConnected.ToString());
            return isConnected;
        }
        #endregion

        #region Attributes
        /// <summary>
        /// Every field here is static, so all instances share one connection state and one set of
        /// results.
        /// </summary>
        private static List<int> mlstSerialNr = new List<int>();
        private static int openPortCallbackValue = 0;
        private static int discoveryRspCallbackValue = 0;
        private static int disconnectDeviceRspCallbackValue = 0;
        private static int connectDeviceRspCallbackValue = 0;
        private static int disconnectDeviceEvtCallbackValue = 0;
        /// <summary>
        /// Set only by status 5. It is cleared by the disconnect handlers, a failed passkey parse
        /// and connectYpsopump, and almost every poll loop stops when it turns false.
        /// </summary>
        private static bool isConnected = false;
        private static bool isEncrypted = false;
        private static int prepareServicesAndCharacteristicsCallbackValue = 0;
        private static int getSystemDateCallbackValue = 0;
        private static int getSystemTimeCallbackValue = 0;
        private static int getSettingValueCallbackValue = 0;
        private static int getEntryValueCallbackValue = 0;
        /// <summary>
        /// Shared by the alarm, system and event readers; each count request overwrites it.
        /// </summary>
        private static int miEntryCount = 0;
        private static int getEntryCountCallbackValue = 0;
        private static int encryptStartCallbackValue = 0;
        private static int miDisconnectDeviceEvtCallbackValue = 0;
        /// <summary>
        /// Started by the date callback and completed by the time callback in ddMMyyyyHHmmss order.
        /// </summary>
        private static string mtDateTimeString;
        private static ManualResetEventSlim moManualReset;
        private static DateTime moSystemTime;
        private static DateTime moDeviceTime;
        private static int miPassKey;
        private static bool mbKeyRequired;
        private static string mtUserPass;
        private static string mtCurrentDeviceNr;
        public static bool mbNeedExceededTimeActionDialog = true;
        /// <summary>
        /// Delegate instances passed to native code. Holding them in static fields keeps them
        /// reachable for the garbage collector after the native call returns, while native code can
        /// still invoke them.
        /// </summary>
        private static cQuarovoPumpImport.GetSettingValueCallback getSettingValueCallback;
        private static ConnectDeviceRspCallback connectDeviceRspCallback;
        private static cQuarovoPumpImport.OpenPortAndPrepareDongleCallback openPortAndPrepareDongleCallback;
        private static DisconnectDeviceRspCallback disconnectDeviceRspCallback;
        private static cQuarovoPumpImport.ConnectionStatusCallback connectionStatusCallback;
        private static cQuarovoPumpImport.DisconnectDeviceEvtCallback disconnectDeviceEvtCallback;
        private static cQuarovoPumpImport.PrepareServicesAndCharacteristicsCallback prepareServicesAndCharacteristicsCallback;
        private static cQuarovoPumpImport.PasskeyRequestCallback passkeyRequestCallback;
        private static cQuarovoPumpImport.DiscoveryRspCallback discoveryRspCallback;
        private static cQuarovoPumpImport.DiscoveryEvtCallback discoveryEvtCallback;
        private static cQuarovoPumpImport.ReadValueEvtCallback readValueEvtCallback;
        private static cQuarovoPumpImport.ReadValueRspCallback readValueRspCallback;
        private static cQuarovoPumpImport.WriteValueRspCallback writeValueRspCallback;
        private static cQuarovoPumpImport.DeleteBondingRspCallback deleteBondingRspCallback;
        private static cQuarovoPumpImport.WriteValueEvtCallback writeValueEvtCallback;
        private static cQuarovoPumpImport.GetEntryCountCallback getEntryCountCallback;
        private static cQuarovoPumpImport.GetEntryValueCallback getEntryValueCallback;
        private static cQuarovoPumpImport.EncryptStartCallback encryptStartCallback;
        private static cQuarovoPumpImport.GetSystemDateCallback getSystemDateCallback;
        private static cQuarovoPumpImport.GetSystemTimeCallback getSystemTimeCallback;

        private static cQuarovoPumpImport.ReadSupervisorSoftwareVersionCallback readSupervisorSoftwareVersionCallback;
        private static cQuarovoPumpImport.ReadMasterSoftwareVersionCallback readMasterSoftwareVersionCallback;
        private static cQuarovoPumpImport.ReadPumpBaseServiceVersionCallback readPumpBaseServiceVersionCallback;
        private static cQuarovoPumpImport.ReadSettingsServiceVersionCallback readSettingsServiceVersionCallback;
        private static cQuarovoPumpImport.ReadHistoryServiceVersionCallback readHistoryServiceVersionCallback;

        private static cYPImportData15WithServiceDTO moImportDataPump11or15WithService;
        private static byte[] maDeviceDate;
        private static byte[] maDeviceTime;
        private static byte[] maSerialNumber;
        private static byte[] maMasterSoftwareVersion;
        private static byte[] maPumpBaseServiceVersion;
        private static byte[] maSettingsServiceVersion;
        private static byte[] maHistoryServiceVersion;
        private static byte[] maSupervisorSoftwareVersion;
        /// <summary>
        /// One slot per setting id from 0 to 113.
        /// </summary>
        private static byte[][] maSettings = new byte[114][];
        private static string mtPumpVersion = "0";
        private static string versNr;
        private static string versNrPumpBase;
        private static string versNrSettings;
        private static string versNrHistory;
        private static bool mbYpsopumpMode = false;
        /// <summary>
        /// Passed by checkSoftwareversionYpsopump to ConvertMasterSoftwareVersion. Being false, it
        /// makes an empty master version count as 1.5.
        /// </summary>
        private static bool return11IfEmpty = false;
        #endregion
    }
}
