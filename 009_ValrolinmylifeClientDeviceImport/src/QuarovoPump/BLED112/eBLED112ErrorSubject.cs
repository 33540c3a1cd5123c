using Valrolin.mylife.Client.DeviceImport.QuarovoPump.BLED112;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump.BLED112
{
    /// <summary>
    /// Error Subject of cBLED112DLLInterface.Error exception thrown
    /// </summary>
    public enum eBLED112ErrorSubject
    {
        /// <summary>
        /// NOT_CONNECTED is 0, the default of an unassigned eBLED112ErrorSubject, so a field that
        /// was never set reads as NOT_CONNECTED.
        /// </summary>
        NOT_CONNECTED,
        OPEN_PORT,
        CONNECT,
        DISCONNECT,
        UNENCRYPTED_CONNECTION_STATUS,
        ENCRYPTED_CONNECTION_STATUS,
        ENCRYPT_CONNECTION,
        PASSKEY_INVALID,
        PREPARE_SERVICES,
        DISCONNECT_PREMATURELY,
        SET_AUTHORIZATION_PASSWORD,
        DELETE_BONDING_REQUIRED,
        ENCRYPT_DISCONNECT,
        DELETE_BONDING,//deleteBonding fails
        DELETE_OTHER_BONDING,//deleteOtherBonding fails
        DELETE_BONDING_NO_MAC_ADDRESS,//deleteBonding/deleteOtherBonding:  no mac address for given serial number
        WAIT_FOR_DELETE_BONDING,//waiting for deleteBonding timed out
        WAIT_FOR_DELETE_OTHER_BONDING,//waiting for deleteOtherBonding timed out
        WAIT_FOR_OPEN_PORT,//waiting for openPortAndPrepareDongle timed out
        WAIT_FOR_START_DISCOVERY,//waiting for startDiscovery timed out
        WAIT_FOR_DISCONNECT_DEVICE,//waiting for disconnectDevice timed out
        WAIT_FOR_CONNECT_DEVICE,//waiting for connectDevice timed out
        WAIT_FOR_ENCRYPT_CONNECTION,//waiting for encryptConnection timed out
        WAIT_FOR_PREPARE_SERVICES,//waiting for prepareServices timed out
        WAIT_FOR_UNENCRYPTED_CONNECTION_STATUS,//waiting for UnencryptedConnectionStatus timed out
        WAIT_FOR_GET_SUPERVISOR_SW_VERSION,//wating for getSupervisorSWVersionComplete timed out
        WAIT_FOR_GET_MASTER_SW_VERSION,//wating for getMasterSWVersionComplete timed out
        WAIT_FOR_GET_PUMP_BASE_SERVICE_VERSION,//wating for getPumpBaseServiceVersionComplete timed out
        WAIT_FOR_GET_HISTORY_SERVICE_VERSION,//wating for getHistoryServiceVersionComplete timed out
        WAIT_FOR_GET_SETTINGS_SERVICE_VERSION,//wating for getSettingsServiceVersionComplete timed out
        WAIT_FOR_GET_SYSTEM_DATE,//wating for getSystemDateComplete timed out
        WAIT_FOR_GET_SYSTEM_TIME,//wating for getSystemTimeComplete timed out
        WAIT_FOR_GET_SETTING_VALUE,//wating for getActiveBasalRateProfileValueComplete/.../getCarbValueImportConfigurationValueComplete timed out
        WAIT_FOR_GET_ALARM_ENTRY_COUNT,//wating for getAlarmEntryCount timed out
        WAIT_FOR_GET_ALARM_ENTRY_VALUE,//wating for getAlarmEntryValue timed out
        WAIT_FOR_GET_EVENT_ENTRY_COUNT,//wating for getEventEntryCount timed out
        WAIT_FOR_GET_EVENT_ENTRY_VALUE,//wating for getEventEntryValueValue timed out
        WAIT_FOR_GET_PAIRING_PASSKEY,//wating for getPairingPasskeyComplete timed out
        WAIT_FOR_SET_AUTHORIZATION_PASSWORD,//wating for setAuthorizationPasswordComplete timed out
        WAIT_FOR_SET_ALARM_ENTRY_INDEX,//wating for setAlarmEntryIndexComplete timed out
        WAIT_FOR_SET_SETTING_ID,//wating for setSettingValueIDComplete timed out
        WAIT_FOR_SET_EVENT_ENTRY_INDEX,//wating for setEventEntryIndexComplete timed out
        WAIT_FOR_SET_SYSTEM_ENTRY_INDEX,//wating for setSystemEntryIndexComplete timed out
        WAIT_FOR_PASSKEYREQUEST_OR_CONNECTIONSTATUSCHANGED,//wating for passkey or connectionStatusChanged timed out
        WAIT_FOR_PASSKEY_ENTRY,//wating for passkey entry timed out
        /// <summary>
        /// Members above this line are numbered implicitly from 0, which makes
        /// WAIT_FOR_PASSKEY_ENTRY equal 44. Inserting or reordering any earlier member shifts those
        /// numbers and makes one of them collide with the explicit 45 here. Append new members at
        /// the end with explicit values instead.
        /// </summary>
        WAIT_FOR_GET_SYSTEM_ENTRY_COUNT = 45, //wating for GetSystemEntryCountComplete timed out
        WAIT_FOR_GET_SYSTEM_ENTRY_VALUE = 46, //wating for getSystemEntryValue timed out
        /// <summary>
        /// From here on the values are explicit and contiguous from 45 to 64. Subjects prefixed
        /// WAIT_FOR_ report a timeout while waiting for a callback. The unprefixed ones report a
        /// callback that arrived with a result other than 1.
        /// </summary>
        GET_EVENT_ENTRY_COUNT = 47, //error handling GetEventEntryCount
        SET_EVENT_ENTRY_INDEX = 48, //error handling SetEventEntryIndex
        GET_EVENT_ENTRY_VALUE = 49, //error handling GetEventEntryValue
        /// <summary>
        /// Raised when openPortAndPrepareDongle is called while the port is already open.
        /// closePortAndRelease must run first before the port can be reopened.
        /// </summary>
        PORT_ALREADY_OPEN = 50, //error handling of openPortAndPrepareDongle if port open already
        PASSKEY_CANCELLED = 51, //error handling of passw cancel request code=mylife0005
        PASSKEY_TIMEOUT = 52, //error handling of passw request code=mylife0005
        GET_SYSTEM_DATE = 53, //error handling GetSystemDate
        GET_SYSTEM_TIME = 54, //error handling GetSystemTime
        GET_ALARM_ENTRY_COUNT = 55, //error handling GetAlarmEntryCount
        SET_ALARM_ENTRY_INDEX = 56, //error handling SetAlarmEntryIndex
        GET_ALARM_ENTRY_VALUE = 57, //error handling GetAlarmEntryValue
        GET_SETTING_VALUE = 58, //error handling GetActiveBasalRateProfileValueValue
        SET_SETTING_ID = 59, //error handling SetSettingValueID
        GET_MASTER_SW_VERSION = 60, //error handling getMasterSWVersion
        GET_SUPERVISOR_SW_VERSION = 61, //error handling getSupervisorSWVersion
        /// <summary>
        /// These three system-entry subjects are the error counterparts of
        /// WAIT_FOR_GET_SYSTEM_ENTRY_COUNT, WAIT_FOR_SET_SYSTEM_ENTRY_INDEX and
        /// WAIT_FOR_GET_SYSTEM_ENTRY_VALUE (45, 48 and 46 are not all of them; the set-index
        /// timeout is 47 in the implicit range). They follow the same pattern as the alarm and
        /// event pairs.
        /// </summary>
        GET_SYSTEM_ENTRY_COUNT = 62, //wating for GetSystemEntryCount
        SET_SYSTEM_ENTRY_INDEX = 63,// wating for setSystemEntryIndexComplete timed out
        GET_SYSTEM_ENTRY_VALUE = 64,//wating for getSystemEntryValue timed out
    }
}
