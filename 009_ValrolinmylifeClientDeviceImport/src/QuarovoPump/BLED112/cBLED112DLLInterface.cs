using System;
using System.Runtime.InteropServices;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump.BLED112
{
    /// <summary>
    /// Static P/Invoke surface over the BLED112 native library. Every callback delegate is stdcall
    /// and is handed over as a raw function pointer. The marshaller keeps such a delegate alive
    /// only for the duration of the call that receives it. The native side calls back later, after
    /// startDiscovery, connectDevice, encryptConnection or a read or write has already returned.
    /// The caller must therefore hold each delegate instance in a field until its last callback has
    /// fired, or the garbage collector may collect it while native code still calls through the
    /// pointer. Callbacks may run on a thread other than the one that started the procedure.
    /// </summary>
    public static class cBLED112DLLInterface
    {
        /// <summary>
        /// The file name is resolved by the Windows DLL search order at the first call, not at load
        /// time of this class. A missing file or a 32/64-bit mismatch with the process surfaces as
        /// DllNotFoundException or BadImageFormatException on whichever import is called first.
        /// Entry point names must match the native exports exactly.
        /// </summary>
        public const string DDL_FILE = "BLED112.dll";

        #region Callback functions

        //Openning of serial port and preparing BLED112 dongle
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void OpenPortAndPrepareDongleCallback(int value);

        //system reset of the BLED112 dongle
        [DllImport(DDL_FILE, EntryPoint = "systemReset")]
        public static extern void systemReset();

        //Delete all bonding known by BLED112
        //int value: 1=OK, see cError (BLED112DLL.dll) for other return values
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void DeleteBondingRspCallback(int value);

        //int 'result': 1=OK, see cError (BLED112DLL.dll) for other return values
        [DllImport(DDL_FILE, EntryPoint = "deleteBonding", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 deleteBonding([MarshalAs(UnmanagedType.FunctionPtr)]DeleteBondingRspCallback deleteBondingRspCallback);
        /// <summary>
        /// Uses the same DeleteBondingRspCallback type and the same result convention as
        /// deleteBonding. The immediate Int32 return and the later callback value are both 1 on
        /// success. The delegate must stay referenced until the callback has arrived.
        /// </summary>
        [DllImport(DDL_FILE, EntryPoint = "deleteOtherBonding", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 deleteOtherBonding([MarshalAs(UnmanagedType.FunctionPtr)]DeleteBondingRspCallback deleteBondingRspCallback);

        //result of start_discovery command earlier
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void DiscoveryRspCallback(int value);

        //one pump discovered (can be called repeatedly); int value = serial number of device
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void DiscoveryEvtCallback(int value);

        //start discovery
        //called after delPortAndPrepareDongle callback (readyState==2)
        //Call repeatedly to check if there is a new pump
        //At most 1 new pump with same serial number per second (i.e. older with same serial number deleted)
        [DllImport(DDL_FILE, EntryPoint = "startDiscovery", CallingConvention = CallingConvention.StdCall)]
        public static extern void startDiscovery(
            [MarshalAs(UnmanagedType.FunctionPtr)]DiscoveryRspCallback discoveryRspCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]DiscoveryEvtCallback discoveryEvtCallback);

        //stop discovery
        [DllImport(DDL_FILE, EntryPoint = "stopDiscovery", CallingConvention = CallingConvention.StdCall)]
        public static extern void stopDiscovery();

        //open serial port and prep BLED112 (either after BLED112 plugged in or updated)
        [DllImport(DDL_FILE, EntryPoint = "openPortAndPrepareDongle", CallingConvention = CallingConvention.StdCall)]
        public static extern void openPortAndPrepareDongle([MarshalAs(UnmanagedType.FunctionPtr)]OpenPortAndPrepareDongleCallback callbackPointer);

        //close port and release dongle (i.e. after dongle unplugged or in dongle update)
        [DllImport(DDL_FILE, EntryPoint = "closePortAndRelease", CallingConvention = CallingConvention.StdCall)]
        public static extern void closePortAndRelease([MarshalAs(UnmanagedType.Bool)] bool pbSystemReset);

        //result of func_disconnect_device command earlier
        //called int 'result' is 1=OK, see cError (BLED112DLL.dll) for other return values
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void DisconnectDeviceRspCallback(int value);

        //disconnect device
        //disconnect causes disconnectEvtDeviceCallback see below
        [DllImport(DDL_FILE, EntryPoint = "disconnectDevice", CallingConvention = CallingConvention.StdCall)]
        public static extern void disconnectDevice(
            [MarshalAs(UnmanagedType.FunctionPtr)]DisconnectDeviceRspCallback disconnectRspDeviceCallbackRef);


        //result of func_connect command earlier
        //called int 'value' is: 1=OK, see cError (BLED112DLL.dll) for other return values
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ConnectDeviceRspCallback(int value);

        //connection status of device changed (typ. on loss of connection)
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ConnectionStatusCallback(int value);

        //disconnect device
        //called int 'value' is: 1=OK, see cError (BLED112DLL.dll) for other return values
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void DisconnectDeviceEvtCallback(int value);

        //Start connectDevice procedure
        //serialNr: serial number of pump
        [DllImport(DDL_FILE, EntryPoint = "connectDevice", CallingConvention = CallingConvention.StdCall)]
        public static extern void connectDevice(
            [MarshalAs(UnmanagedType.I4)] Int32 serialNr,
            [MarshalAs(UnmanagedType.FunctionPtr)]ConnectDeviceRspCallback connectDeviceRspCallback,
            [MarshalAs(UnmanagedType.FunctionPtr)]ConnectionStatusCallback connectionStatusCallback,
            [MarshalAs(UnmanagedType.FunctionPtr)]DisconnectDeviceEvtCallback disconnectEvtDeviceCallback);

        //start encryptConnectionNoPasskey procedure (called after successfull connect to device)
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void EncryptStartCallback(int value);

        //passkey request of device for pairing
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void PasskeyRequestCallback();

        //encrypt connection for existing bonding - see EncryptStartCallback and PasskeyRequestCallback
        [DllImport(DDL_FILE, EntryPoint = "encryptConnection", CallingConvention = CallingConvention.StdCall)]
        public static extern void encryptConnection(
            [MarshalAs(UnmanagedType.FunctionPtr)]EncryptStartCallback encryptStartCallback,
            [MarshalAs(UnmanagedType.FunctionPtr)]PasskeyRequestCallback passkeyRequestCallback);

        //passkey entered (e.g. after passkeyRequestCallback and entered on rightly connected device)
        [DllImport(DDL_FILE, EntryPoint = "passkeyEntry", CallingConvention = CallingConvention.StdCall)]
        public static extern void passkeyEntry(
            [MarshalAs(UnmanagedType.I4)] Int32 passkey);

        //Start prepareServicesAndCharacteristics procedure
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void PrepareServicesAndCharacteristicsCallback(int len);

        //result of prepare_services_and_characteristics_values command earlier
        [DllImport(DDL_FILE, EntryPoint = "prepareServicesAndCharacteristics", CallingConvention = CallingConvention.StdCall)]
        public static extern void prepareServicesAndCharacteristics([MarshalAs(UnmanagedType.FunctionPtr)]PrepareServicesAndCharacteristicsCallback prepareServicesAndCharacteristicsCallback);


        //called int 'value' is: 1=OK, see cError (BLED112DLL.dll) for other returned values
        //result in 'data'
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ReadValueEvtCallback(int value, IntPtr data);

        //result of read_value command earlier
        //called int 'value' is: 1=OK, see cError (BLED112DLL.dll) for other returned values
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ReadValueRspCallback(int value);

        //result of write_value command earlier
        //called int 'value' is: 1=OK, see cError (BLED112DLL.dll) for other returned values
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void WriteValueEvtCallback(int value);

        //result of write_value command earlier
        //called int 'value' is: 1=OK, see cError (BLED112DLL.dll) for other returned values
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void WriteValueRspCallback(int value);

        //Sets the logging to explicitly treu/false.
        [DllImport(DDL_FILE, EntryPoint = "setWriteLogs", CallingConvention = CallingConvention.StdCall)]
        public static extern void setWriteLogs([MarshalAs(UnmanagedType.Bool)] bool writeLogsIntoFile);


        #endregion

        #region Action functions

        //start getPumpSupervisorSWVersion procedure
        //see ReadValueEvtCallback for callback use
        [DllImport(DDL_FILE, EntryPoint = "getSupervisorSoftwareVersion", CallingConvention = CallingConvention.StdCall)]
        public static extern void getSupervisorSoftwareVersion([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);


        //start getMasterSoftwareVersion procedure
        //see ReadValueEvtCallback for callback use (same as getSupervisorSoftwareVersion)
        [DllImport(DDL_FILE, EntryPoint = "getMasterSoftwareVersion", CallingConvention = CallingConvention.StdCall)]
        public static extern void getMasterSoftwareVersion([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
           , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);

        //start getPumpBaseServiceVersion procedure
        //see ReadValueEvtCallback for callback use (same as getSupervisorSoftwareVersion)
        [DllImport(DDL_FILE, EntryPoint = "getPumpBaseServiceVersion", CallingConvention = CallingConvention.StdCall)]
        public static extern void getPumpBaseServiceVersion([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
           , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);

        //start getHistoryServiceVersion procedure
        //see ReadValueEvtCallback for callback use (same as getSupervisorSoftwareVersion)
        [DllImport(DDL_FILE, EntryPoint = "getHistoryServiceVersion", CallingConvention = CallingConvention.StdCall)]
        public static extern void getHistoryServiceVersion([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);

        //start getSettingsServiceVersion procedure
        //see ReadValueEvtCallback for callback use (same as getSupervisorSoftwareVersion)
        [DllImport(DDL_FILE, EntryPoint = "getSettingsServiceVersion", CallingConvention = CallingConvention.StdCall)]
        public static extern void getSettingsServiceVersion([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);

        //start setAuthorizationPassword procedure
        [DllImport(DDL_FILE, EntryPoint = "setAuthorizationPassword", CallingConvention = CallingConvention.StdCall)]
        public static extern void setAuthorizationPassword([MarshalAs(UnmanagedType.FunctionPtr)]WriteValueEvtCallback writeValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueRspCallback writeValueRspCallback);

        //start getSystemDate procedure
        //see ReadValueRspCallback for callback use (same as getSupervisorSoftwareVersion)
        [DllImport(DDL_FILE, EntryPoint = "getSystemDate", CallingConvention = CallingConvention.StdCall)]
        public static extern void getSystemDate([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);


        //start getSystemTime procedure
        //see ReadValueRspCallback for callback use (same as getSupervisorSoftwareVersion)
        [DllImport(DDL_FILE, EntryPoint = "getSystemTime", CallingConvention = CallingConvention.StdCall)]
        public static extern void getSystemTime([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);

        //start getSettingValue procedure
        //see ReadValueRspCallback for callback use (same as getSupervisorSoftwareVersion)
        [DllImport(DDL_FILE, EntryPoint = "getSettingValue", CallingConvention = CallingConvention.StdCall)]
        public static extern void getSettingValue([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);

        //start set_setting_id
        //write id first, getSettingValue then uses the id written before
        [DllImport(DDL_FILE, EntryPoint = "setSettingId", CallingConvention = CallingConvention.StdCall)]
        public static extern void setSettingId(
            [MarshalAs(UnmanagedType.I4)] Int32 settingId
            , [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueEvtCallback writeValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueRspCallback writeValueRspCallback);

        //start getAlarmEntryCount procedure
        //see ReadValueRspCallback for callback use (same as getSupervisorSoftwareVersion)
        [DllImport(DDL_FILE, EntryPoint = "getAlarmEntryCount", CallingConvention = CallingConvention.StdCall)]
        public static extern void getAlarmEntryCount([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);

        //set index value of ALARM_ENTRY_INDEXi characteristic
        [DllImport(DDL_FILE, EntryPoint = "setAlarmEntryIndex", CallingConvention = CallingConvention.StdCall)]
        public static extern void setAlarmEntryIndex(
          [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]byte[] buffer, [MarshalAs(UnmanagedType.I4)] Int32 bufferLen
            , [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueEvtCallback writeValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueRspCallback writeValueRspCallback);


        //start getAlarmEntryValue procedure
        //see ReadValueRspCallback for callback use (same as getSupervisorSoftwareVersion)
        [DllImport(DDL_FILE, EntryPoint = "getAlarmEntryValue", CallingConvention = CallingConvention.StdCall)]
        public static extern void getAlarmEntryValue([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);

        //start getEventEntryCount procedure
        //see ReadValueRspCallback for callback use (same as getSupervisorSoftwareVersion)
        [DllImport(DDL_FILE, EntryPoint = "getEventEntryCount", CallingConvention = CallingConvention.StdCall)]
        public static extern void getEventEntryCount([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);

        //  Set Event Entry Index
        //  buffer: value of EVENT_ENTRY_INDEXi characteristic
        [DllImport(DDL_FILE, EntryPoint = "setEventEntryIndex", CallingConvention = CallingConvention.StdCall)]
        public static extern void setEventEntryIndex(
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]byte[] buffer, [MarshalAs(UnmanagedType.I4)] Int32 bufferLen
            , [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueEvtCallback writeValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueRspCallback writeValueRspCallback);

        //start getEventEntryValue procedure
        [DllImport(DDL_FILE, EntryPoint = "getEventEntryValue", CallingConvention = CallingConvention.StdCall)]
        public static extern void getEventEntryValue([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);

        //start getPairingPasskey procedure
        //see ReadValueRspCallback for callback use (same as getSupervisorSoftwareVersion)
        [DllImport(DDL_FILE, EntryPoint = "getPairingPasskey", CallingConvention = CallingConvention.StdCall)]
        public static extern void getPairingPasskey([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);

        //if BLED is quivalent to 'readyState == 2'
        [DllImport(DDL_FILE, EntryPoint = "isBLED112Connected", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 isBLED112Connected();

        //Sets the QuarovoPump version of this tool
        [DllImport(DDL_FILE, EntryPoint = "setQuarovoPumpVersion", CallingConvention = CallingConvention.StdCall)]
        public static extern void setQuarovoPumpVersion([MarshalAs(UnmanagedType.I4)] Int32 version);

        //start getSystemEntryCount procedure
        //see ReadValueRspCallback for callback use (same as getSupervisorSoftwareVersion)
        [DllImport(DDL_FILE, EntryPoint = "getSystemEntryCount", CallingConvention = CallingConvention.StdCall)]
        public static extern void getSystemEntryCount([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);

        //set index value of SYSTEM_ENTRY_INDEXi characteristic
        [DllImport(DDL_FILE, EntryPoint = "setSystemEntryIndex", CallingConvention = CallingConvention.StdCall)]
        public static extern void setSystemEntryIndex(
          [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]byte[] buffer, [MarshalAs(UnmanagedType.I4)] Int32 bufferLen
            , [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueEvtCallback writeValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]WriteValueRspCallback writeValueRspCallback);

        //start getSystemEntryValue procedure
        [DllImport(DDL_FILE, EntryPoint = "getSystemEntryValue", CallingConvention = CallingConvention.StdCall)]
        public static extern void getSystemEntryValue([MarshalAs(UnmanagedType.FunctionPtr)]ReadValueEvtCallback readValueEvtCallback
            , [MarshalAs(UnmanagedType.FunctionPtr)]ReadValueRspCallback readValueRspCallback);


        #endregion

    }
}
