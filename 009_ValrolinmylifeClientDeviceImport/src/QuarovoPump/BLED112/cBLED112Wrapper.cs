/*
 * Wraps the BLED112 native interface as blocking static calls. Each operation registers callback
 * delegates that feed cCallbackWaitHandle objects, calls the native function, waits on the handles
 * and returns the reported status, throwing cBLED112WaitException when a wait fails. Port and
 * discovery state are shared process-wide statics, each guarded by its own lock. The device query
 * uses IsBLED112Connected, OpenPortAndPrepareDongleThreadSafe and StartDiscovery to begin, and
 * StopDiscovery with ClosePortAndReleaseThreadSafe to finish. Closing with a system reset delays
 * later connection checks and unlocked port opens by up to PORT_REOPEN_INTERVAL.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Valrolin.mylife.Client.DeviceImport.Models.Messages;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.Handles;
using static Valrolin.mylife.Client.DeviceImport.QuarovoPump.BLED112.cBLED112DLLInterface;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump.BLED112
{
  public static class cBLED112Wrapper
  {
    /// <summary>
    /// Milliseconds that must pass after a close with system reset before the dongle is checked or
    /// the port reopened; WaitForCloseInterval enforces this.
    /// </summary>
    public const int PORT_REOPEN_INTERVAL = 3000;

    /// <summary>
    /// Serializes StartDiscovery and StopDiscovery, so the discovery callback field is checked and
    /// set as one step.
    /// </summary>
    private static object soDiscoveryLock = new object();
    /// <summary>
    /// Guards sbPortAlreadyOpen together with the native open and close calls, so two threads
    /// cannot both open the port or both close it.
    /// </summary>
    private static object soPortOpenLock = new object();
    /// <summary>
    /// True from a thread-safe open that returned 0 until the next thread-safe close.
    /// </summary>
    private static bool sbPortAlreadyOpen = false;

    /// <summary>
    /// Holds every callback delegate handed to the native interface, so none is garbage-collected
    /// while it can still be invoked. It is emptied only when the port closes, so it grows with
    /// each call until then.
    /// </summary>
    private static List<object> moAllCallbacks = new List<object>();
    /// <summary>
    /// Non-null while discovery is active. The field also keeps the discovery event delegate
    /// reachable, because that delegate is not added to moAllCallbacks.
    /// </summary>
    private static DiscoveryEvtCallback soDiscoveryEventCallBack;
    /// <summary>
    /// Time of the last close with system reset. It is null until the first such close and is never
    /// cleared afterwards.
    /// </summary>
    private static DateTime? sdtPortCloseWithSystemResetTime = null;

    private delegate void ReadMethod(ReadValueEvtCallback poData, ReadValueRspCallback poStatus);

    /// <summary>
    /// Runs a native read that reports a status through the response callback and the value through
    /// the event callback, then blocks until both arrive. The data wait is skipped when the status
    /// wait fails. Either failure throws with the status handle attached. Returns the status and
    /// hands out the last value taken from the data handle.
    /// </summary>
    private static int ReadValue(out byte[] paResult, ReadMethod poMethod, eBLED112ErrorSubject peWaitSubject)
    {
      using (var loCallbackWaitHandleStatus = new cCallbackWaitHandle<int>())
      using (var loCallbackWaitHandleData = new cCallbackWaitHandle<byte[]>())
      {
        var loReadValueRspCallback = new ReadValueRspCallback(loCallbackWaitHandleStatus.Handler);
        AddCallBackHandle(loReadValueRspCallback);
        // The native side passes a length and a pointer, and the bytes are copied into a managed
        // array inside the callback. For example, liLen 4 yields a 4-byte array, which is then
        // handed to the data handle.
        var loReadValueEvtCallback = new ReadValueEvtCallback(delegate (int liLen, IntPtr laData)
        {
          var laValue = new Byte[liLen];
          Marshal.Copy(laData, laValue, 0, liLen);
          loCallbackWaitHandleData.Handler(laValue);
        });
        AddCallBackHandle(loReadValueEvtCallback);
        poMethod(loReadValueEvtCallback, loReadValueRspCallback);

        if (!loCallbackWaitHandleStatus.Wait() || !loCallbackWaitHandleData.Wait())
        {
          throw new cBLED112WaitException(peWaitSubject, loCallbackWaitHandleStatus);
        }
        paResult = loCallbackWaitHandleData.PopLastValue();
        return loCallbackWaitHandleStatus.PopLastValue();
      }

    }

    /// <summary>
    /// Pairs the status from the write response callback (CommandStatus) with the status from the
    /// write event callback (DataStatus); IsSuccess requires both to be 0.
    /// </summary>
    public class cWriteCommandStatus
    {
      public int CommandStatus { get; private set; }
      public int DataStatus { get; private set; }
      public cWriteCommandStatus(int piCommandStatus, int piDataStatus)
      {
        CommandStatus = piCommandStatus;
        DataStatus = piDataStatus;
      }

      public bool IsSuccess() => CommandStatus == 0 && DataStatus == 0;
    }

    private delegate void WriteMethod(WriteValueEvtCallback poData, WriteValueRspCallback poStatus);

    /// <summary>
    /// Works like ReadValue, but both callbacks carry int statuses. Each handle is waited on
    /// separately, status first, so the thrown exception carries the handle that failed.
    /// </summary>
    private static cWriteCommandStatus WriteValue(WriteMethod poMethod, eBLED112ErrorSubject peWaitSubject)
    {
      using (var loCallbackWaitHandleStatus = new cCallbackWaitHandle<int>())
      using (var loCallbackWaitHandleData = new cCallbackWaitHandle<int>())
      {
        var loWriteValueRspCallback = new WriteValueRspCallback(loCallbackWaitHandleStatus.Handler);
        AddCallBackHandle(loWriteValueRspCallback);
        var loWriteValueEvtCallback = new WriteValueEvtCallback(loCallbackWaitHandleData.Handler);
        AddCallBackHandle(loWriteValueEvtCallback);
        poMethod(loWriteValueEvtCallback, loWriteValueRspCallback);

        if (!loCallbackWaitHandleStatus.Wait())
        {
          throw new cBLED112WaitException(peWaitSubject, loCallbackWaitHandleStatus);
        }

        if (!loCallbackWaitHandleData.Wait())
        {
          throw new cBLED112WaitException(peWaitSubject, loCallbackWaitHandleData);
        }

        return new cWriteCommandStatus(loCallbackWaitHandleStatus.PopLastValue(), loCallbackWaitHandleData.PopLastValue());
      }

    }

    public static void AddCallBackHandle(object poHandle)
    {
      moAllCallbacks.Add(poHandle);
    }

    /// <summary>
    /// Throws PORT_ALREADY_OPEN if an earlier open succeeded without a matching thread-safe close.
    /// The flag is set only for result 0, so after a failed open it stays false and a later close
    /// has no effect.
    /// </summary>
    public static int OpenPortAndPrepareDongleThreadSafe()
    {
      lock (soPortOpenLock)
      {
        if (sbPortAlreadyOpen)
        {
          throw new cBLED112CommandException(eBLED112ErrorSubject.PORT_ALREADY_OPEN);
        }
        var liOpenPortAndPrepareDongleAsStringValue = OpenPortAndPrepareDongle();
        sbPortAlreadyOpen = liOpenPortAndPrepareDongleAsStringValue == 0;
        return liOpenPortAndPrepareDongleAsStringValue;
      }
    }

    /// <summary>
    /// Has no effect unless a thread-safe open succeeded, so a repeated or unmatched close does
    /// nothing. Passing true records the reset time, which delays the next connection check and
    /// unlocked open.
    /// </summary>
    public static void ClosePortAndReleaseThreadSafe(bool pbSystemReset = false)
    {
      lock (soPortOpenLock)
      {
        if (!sbPortAlreadyOpen)
        {
          return;
        }
        ClosePortAndRelease(pbSystemReset);
        sbPortAlreadyOpen = false;
      }
    }

    /// <summary>
    /// Waits out any remaining post-reset interval first. A native result of 1 counts as connected
    /// and any other value as not connected.
    /// </summary>
    public static bool IsBLED112Connected()
    {
      WaitForCloseInterval();
      return isBLED112Connected() == 1;
    }

    /// <summary>
    /// A negative immediate return from the native call throws DELETE_BONDING_NO_MAC_ADDRESS
    /// without waiting for the callback. Otherwise the callback's status is returned.
    /// </summary>
    public static int DeleteBonding()
    {
      using (var loCallbackWaitHandle = new cCallbackWaitHandle<int>())
      {
        var loDeleteBondingRspCallback = new DeleteBondingRspCallback(loCallbackWaitHandle.Handler);
        AddCallBackHandle(loDeleteBondingRspCallback);
        var liDeleteBondingAsStringValue = deleteBonding(loDeleteBondingRspCallback);
        if (liDeleteBondingAsStringValue < 0)
        {
          throw new cBLED112CommandException(eBLED112ErrorSubject.DELETE_BONDING_NO_MAC_ADDRESS, liDeleteBondingAsStringValue);
        }

        if (!loCallbackWaitHandle.Wait())
        {
          throw new cBLED112WaitException(eBLED112ErrorSubject.WAIT_FOR_DELETE_BONDING, loCallbackWaitHandle);
        }

        return loCallbackWaitHandle.PopLastValue();
      }
    }

    /// <summary>
    /// Follows the DeleteBonding pattern with its own error subjects.
    /// </summary>
    public static int DeleteOtherBonding()
    {
      using (var loCallbackWaitHandle = new cCallbackWaitHandle<int>())
      {
        var loDeleteBondingRspCallback = new DeleteBondingRspCallback(loCallbackWaitHandle.Handler);
        AddCallBackHandle(loDeleteBondingRspCallback);
        var liDeleteOtherBondingAsStringValue = deleteOtherBonding(loDeleteBondingRspCallback);
        if (liDeleteOtherBondingAsStringValue < 0)
        {
          throw new cBLED112CommandException(eBLED112ErrorSubject.DELETE_OTHER_BONDING, liDeleteOtherBondingAsStringValue);
        }

        if (!loCallbackWaitHandle.Wait())
        {
          throw new cBLED112WaitException(eBLED112ErrorSubject.WAIT_FOR_DELETE_OTHER_BONDING, loCallbackWaitHandle);
        }

        return loCallbackWaitHandle.PopLastValue();
      }
    }

    /// <summary>
    /// Does not check or set sbPortAlreadyOpen; only OpenPortAndPrepareDongleThreadSafe maintains
    /// that flag, so calling this directly bypasses the double-open check.
    /// </summary>
    public static int OpenPortAndPrepareDongle()
    {
      WaitForCloseInterval();
      using (var loCallbackWaitHandle = new cCallbackWaitHandle<int>())
      {
        var loOpenPortAndPrepareDongleCallback = new OpenPortAndPrepareDongleCallback(loCallbackWaitHandle.Handler);
        AddCallBackHandle(loOpenPortAndPrepareDongleCallback);
        openPortAndPrepareDongle(loOpenPortAndPrepareDongleCallback);

        if (!loCallbackWaitHandle.Wait())
        {
          throw new cBLED112WaitException(eBLED112ErrorSubject.WAIT_FOR_OPEN_PORT, loCallbackWaitHandle);
        }
        return loCallbackWaitHandle.PopLastValue();
      }
    }

    /// <summary>
    /// Sleeps for whatever remains of PORT_REOPEN_INTERVAL since the last reset close. A close 1200
    /// ms ago gives an 1800 ms sleep, and one 5000 ms ago gives 0. A negative elapsed time, as
    /// after a clock change, is clamped to 0 and gives the full 3000 ms. Nothing happens if no
    /// reset close has occurred.
    /// </summary>
    private static void WaitForCloseInterval()
    {
      if (sdtPortCloseWithSystemResetTime.HasValue)
      {
        double lfTimeFromLastPortCloseAndReset = (DateTime.Now - sdtPortCloseWithSystemResetTime.Value).TotalMilliseconds;
        int liInterval = lfTimeFromLastPortCloseAndReset > PORT_REOPEN_INTERVAL ? 0 : PORT_REOPEN_INTERVAL - (int)Math.Max(0d, lfTimeFromLastPortCloseAndReset);
        Thread.Sleep(liInterval);
      }
    }

    /// <summary>
    /// Throws if discovery is already active, because a set event callback field marks an active
    /// discovery; StopDiscovery must run in between. Each discovered serial number is broadcast
    /// through the MVVM Light default messenger as a cQuarovoPumpDiscoveryMessage carrying the
    /// literal address text shown.
    /// </summary>
    public static int StartDiscovery()
    {
      lock (soDiscoveryLock)
      {
        if (soDiscoveryEventCallBack != null)
        {
          throw new InvalidOperationException("StartDiscovery must not be started multiple times");
        }

        // Unlike the other calls, this handle is built with a condition that accepts statuses up
        // to PORT_ERROR_OK.
        using (var loCallbackWaitHandle = new cCallbackWaitHandle<int>(liStatus => liStatus <= (int)ePORTError.PORT_ERROR_OK))
        {
          var loDiscoveryRspCallback = new DiscoveryRspCallback(loCallbackWaitHandle.Handler);
          AddCallBackHandle(loDiscoveryRspCallback);

          soDiscoveryEventCallBack = new DiscoveryEvtCallback((int liSerialNum) =>
                                                              {
                var loMessage = new cQuarovoPumpDiscoveryMessage("noMacAddress", liSerialNum);
                Messenger.Default.Send(loMessage);
              });
          startDiscovery(loDiscoveryRspCallback, soDiscoveryEventCallBack);

          // If the wait fails and this throws, the event callback stays set, so StopDiscovery is
          // needed before discovery can start again.
          if (!loCallbackWaitHandle.Wait())
          {
            throw new cBLED112WaitException(eBLED112ErrorSubject.WAIT_FOR_START_DISCOVERY, loCallbackWaitHandle);
          }
          return loCallbackWaitHandle.PopLastValue();
        }
      }
    }

    /// <summary>
    /// The field is cleared in finally, so a failing native stop still lets a later StartDiscovery
    /// proceed.
    /// </summary>
    public static void StopDiscovery()
    {
      lock (soDiscoveryLock)
      {
        try
        {
          stopDiscovery();
        }
        finally
        {
          soDiscoveryEventCallBack = null;
        }
      }
    }

    /// <summary>
    /// Clearing moAllCallbacks after the native close drops all callback references gathered since
    /// the port was opened. The discovery callback field is not touched here.
    /// </summary>
    private static void ClosePortAndRelease(bool pbSystemReset)
    {
      closePortAndRelease(pbSystemReset);
      if (pbSystemReset)
      {
        sdtPortCloseWithSystemResetTime = DateTime.Now;
      }
      moAllCallbacks.Clear();
    }

    /// <summary>
    /// Enables native log writing before the version is passed on.
    /// </summary>
    public static void SetQuarovoPumpVersion(int piPumpVersion)
    {
      setWriteLogs(true);
      setQuarovoPumpVersion(piPumpVersion);
    }

    public static int DisconnectDevice()
    {
      using (var loCallbackWaitHandle = new cCallbackWaitHandle<int>())
      {
        var loDisconnectDeviceRspCallback = new DisconnectDeviceRspCallback(loCallbackWaitHandle.Handler);
        AddCallBackHandle(loDisconnectDeviceRspCallback);
        disconnectDevice(loDisconnectDeviceRspCallback);

        if (!loCallbackWaitHandle.Wait())
        {
          throw new cBLED112WaitException(eBLED112ErrorSubject.WAIT_FOR_DISCONNECT_DEVICE, loCallbackWaitHandle);
        }
        return loCallbackWaitHandle.PopLastValue();
      }
    }

    /// <summary>
    /// The caller's connection status and disconnect delegates go to the native side without being
    /// added to moAllCallbacks, so the caller must keep them referenced.
    /// </summary>
    public static int ConnectDevice(int piSerialNo, ConnectionStatusCallback poConnectionStatusCallback, DisconnectDeviceEvtCallback poDisconnectDeviceEvtCallback)
    {
      using (var loCallbackWaitHandle = new cCallbackWaitHandle<int>())
      {
        var loConnectDeviceRspCallback = new ConnectDeviceRspCallback(loCallbackWaitHandle.Handler);
        AddCallBackHandle(loConnectDeviceRspCallback);
        connectDevice(piSerialNo, loConnectDeviceRspCallback, poConnectionStatusCallback, poDisconnectDeviceEvtCallback);

        if (!loCallbackWaitHandle.Wait())
        {
          throw new cBLED112WaitException(eBLED112ErrorSubject.WAIT_FOR_CONNECT_DEVICE, loCallbackWaitHandle);
        }
        return loCallbackWaitHandle.PopLastValue();
      }
    }

    /// <summary>
    /// As with ConnectDevice, the caller's passkey request delegate is not added to moAllCallbacks
    /// and must be kept referenced by the caller.
    /// </summary>
    public static int EncryptConnection(PasskeyRequestCallback poPasskeyRequestCallback)
    {
      using (var loCallbackWaitHandle = new cCallbackWaitHandle<int>())
      {
        var loEncrypStartCallback = new EncryptStartCallback(loCallbackWaitHandle.Handler);
        AddCallBackHandle(loEncrypStartCallback);
        encryptConnection(loEncrypStartCallback, poPasskeyRequestCallback);

        if (!loCallbackWaitHandle.Wait())
        {
          throw new cBLED112WaitException(eBLED112ErrorSubject.WAIT_FOR_ENCRYPT_CONNECTION, loCallbackWaitHandle);
        }
        return loCallbackWaitHandle.PopLastValue();
      }
    }

    /// <summary>
    /// Returns at once; nothing is registered or waited on.
    /// </summary>
    public static void PasskeyEntry(int piPasskey)
    {
      passkeyEntry(piPasskey);
    }

    public static int PrepareServicesAndCharacteristics()
    {
      using (var loCallbackWaitHandle = new cCallbackWaitHandle<int>())
      {
        var loPrepareServicesAndCharacteristicsCallback = new PrepareServicesAndCharacteristicsCallback(loCallbackWaitHandle.Handler);
        AddCallBackHandle(loPrepareServicesAndCharacteristicsCallback);
        prepareServicesAndCharacteristics(loPrepareServicesAndCharacteristicsCallback);

        if (!loCallbackWaitHandle.Wait())
        {
          throw new cBLED112WaitException(eBLED112ErrorSubject.WAIT_FOR_PREPARE_SERVICES, loCallbackWaitHandle);
        }
        return loCallbackWaitHandle.PopLastValue();
      }
    }

    /// <summary>
    /// Each getter below hands a native read function to ReadValue with its own wait error subject.
    /// The returned int is the response status, and paResult holds the bytes read.
    /// </summary>
    public static int GetSupervisorSoftwareVersion(out byte[] paResult) => ReadValue(out paResult, getSupervisorSoftwareVersion, eBLED112ErrorSubject.WAIT_FOR_GET_SUPERVISOR_SW_VERSION);

    public static int GetMasterSoftwareVersion(out byte[] paResult) => ReadValue(out paResult, getMasterSoftwareVersion, eBLED112ErrorSubject.WAIT_FOR_GET_MASTER_SW_VERSION);

    public static int GetPumpBaseServiceVersion(out byte[] paResult) => ReadValue(out paResult, getPumpBaseServiceVersion, eBLED112ErrorSubject.WAIT_FOR_GET_PUMP_BASE_SERVICE_VERSION);

    public static int GetHistoryServiceVersion(out byte[] paResult) => ReadValue(out paResult, getHistoryServiceVersion, eBLED112ErrorSubject.WAIT_FOR_GET_PUMP_BASE_SERVICE_VERSION);

    public static int GetSettingsServiceVersion(out byte[] paResult) => ReadValue(out paResult, getSettingsServiceVersion, eBLED112ErrorSubject.WAIT_FOR_GET_SETTINGS_SERVICE_VERSION);

    public static int GetSystemDate(out byte[] paResult) => ReadValue(out paResult, getSystemDate, eBLED112ErrorSubject.WAIT_FOR_GET_SYSTEM_DATE);

    public static int GetSystemTime(out byte[] paResult) => ReadValue(out paResult, getSystemTime, eBLED112ErrorSubject.WAIT_FOR_GET_SYSTEM_TIME);

    public static int GetSettingValue(out byte[] paResult) => ReadValue(out paResult, getSettingValue, eBLED112ErrorSubject.WAIT_FOR_GET_SETTING_VALUE);

    public static int GetAlarmEntryCount(out byte[] paResult) => ReadValue(out paResult, getAlarmEntryCount, eBLED112ErrorSubject.WAIT_FOR_GET_ALARM_ENTRY_COUNT);

    public static int GetAlarmEntryValue(out byte[] paResult) => ReadValue(out paResult, getAlarmEntryValue, eBLED112ErrorSubject.WAIT_FOR_GET_ALARM_ENTRY_VALUE);

    public static int GetSystemEntryCount(out byte[] paResult) => ReadValue(out paResult, getSystemEntryCount, eBLED112ErrorSubject.WAIT_FOR_GET_SYSTEM_ENTRY_COUNT);

    public static int GetSystemEntryValue(out byte[] paResult) => ReadValue(out paResult, getSystemEntryValue, eBLED112ErrorSubject.WAIT_FOR_GET_SYSTEM_ENTRY_VALUE);

    public static int GetEventEntryCount(out byte[] paResult) => ReadValue(out paResult, getEventEntryCount, eBLED112ErrorSubject.WAIT_FOR_GET_EVENT_ENTRY_COUNT);

    public static int GetEventEntryValue(out byte[] paResult) => ReadValue(out paResult, getEventEntryValue, eBLED112ErrorSubject.WAIT_FOR_GET_EVENT_ENTRY_VALUE);

    public static int GetPairingPasskey(out byte[] paResult) => ReadValue(out paResult, getPairingPasskey, eBLED112ErrorSubject.WAIT_FOR_GET_PAIRING_PASSKEY);

    /// <summary>
    /// Each setter wraps its native write in a WriteMethod delegate, so WriteValue can supply the
    /// callbacks. The array variants pass the array length along, so a null array throws inside
    /// WriteValue after the callbacks have been registered.
    /// </summary>
    public static cWriteCommandStatus SetAuthorizationPassword() => WriteValue(delegate (WriteValueEvtCallback loCallbackData, WriteValueRspCallback loCallbackStatus) { setAuthorizationPassword(loCallbackData, loCallbackStatus); }, eBLED112ErrorSubject.WAIT_FOR_SET_AUTHORIZATION_PASSWORD);

    public static cWriteCommandStatus SetAlarmEntryIndex(byte[] paData) => WriteValue(delegate (WriteValueEvtCallback loCallbackData, WriteValueRspCallback loCallbackStatus) { setAlarmEntryIndex(paData, paData.Length, loCallbackData, loCallbackStatus); }, eBLED112ErrorSubject.WAIT_FOR_SET_ALARM_ENTRY_INDEX);

    public static cWriteCommandStatus SetSystemEntryIndex(byte[] paData) => WriteValue(delegate (WriteValueEvtCallback loCallbackData, WriteValueRspCallback loCallbackStatus) { setSystemEntryIndex(paData, paData.Length, loCallbackData, loCallbackStatus); }, eBLED112ErrorSubject.WAIT_FOR_SET_SYSTEM_ENTRY_INDEX);

    public static cWriteCommandStatus SetSettingId(int piSettingId) => WriteValue(delegate (WriteValueEvtCallback loCallbackData, WriteValueRspCallback loCallbackStatus) { setSettingId(piSettingId, loCallbackData, loCallbackStatus); }, eBLED112ErrorSubject.WAIT_FOR_SET_SETTING_ID);

    public static cWriteCommandStatus SetEventEntryIndex(byte[] paData) => WriteValue(delegate (WriteValueEvtCallback loCallbackData, WriteValueRspCallback loCallbackStatus) { setEventEntryIndex(paData, paData.Length, loCallbackData, loCallbackStatus); }, eBLED112ErrorSubject.WAIT_FOR_SET_EVENT_ENTRY_INDEX);
  }
}
