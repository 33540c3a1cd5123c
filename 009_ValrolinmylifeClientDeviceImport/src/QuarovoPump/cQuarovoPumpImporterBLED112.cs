/*
 * Reads a pump's data through a BLED112 Bluetooth dongle by way of the native `cBLED112Wrapper`.
 * Every device session goes through `OpenConnectionAndRunTask`, which runs these steps in order:
 * open the port, connect by serial number, wait for status callbacks, encrypt (possibly with a
 * passkey dialog and a bonding deletion), check versions, prepare services and set the
 * authorization password. Only then does it run the caller's task, and afterwards it disconnects
 * and closes the port. `ImportDeviceData` repeats that whole session after asking the user when a
 * passkey or bonding error occurs. The read and write overrides are thin wrappers that turn a
 * native failure into a `cBLED112CommandException` or a `cBLED112WriteException` tagged with an
 * error subject.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Valrolin.mylife.Client.DeviceImport.Models;

using Valrolin.mylife.Client.DeviceImport.QuarovoPump.BLED112;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.Handles;
using NodaTime;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.WebService.Data.Models;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump
{
    public class cQuarovoPumpImporterBLED112 : aQuarovoPumpImporter
    {
        /// <summary>
        /// Used in the shown code only by `EncryptConnection`, to ask the user for the Bluetooth
        /// passkey.
        /// </summary>
        private readonly iMessageService moMessageService;

        /// <summary>
        /// Parsed once in the constructor and passed to `ConnectDevice` on every session opened by
        /// the one-argument `OpenConnectionAndRunTask` overload.
        /// </summary>
        protected int DeviceSerialNumberInt { get; private set; }

        /// <summary>
        /// `HandleDeleteBonding` compares this with the error code of an `ENCRYPT_CONNECTION`
        /// failure to choose `DeleteOtherBonding` instead of `DeleteBonding`.
        /// </summary>
        private const int NO_BONDING_SPACE = 395;           // Error return code defined in DLL/Common/WiCommand.h
        /// <summary>
        /// The disconnect in the inner finally of `OpenConnectionAndRunTask` accepts only this
        /// status; any other value becomes a `DISCONNECT` error.
        /// </summary>
        private const int DISCONNECT_LOCAL_TERMINATED = 534; // Last value of liDisconnectStatus if you have disconnected yourself

        /// <summary>
        /// The serial number is kept twice: as the string in the base class and as an int for the
        /// dongle. `Int32.Parse` throws on non-numeric or out-of-range text, so a bad serial fails
        /// here before any port is opened. Leading zeros are dropped, for example "00123" becomes
        /// 123.
        /// </summary>
        public cQuarovoPumpImporterBLED112(Guid poSelectedPatientId, iDeviceService poDeviceService, cDateTimeService poDateTimeService,
            cEventFactory poEventFactory, cGenericTypeCollection<cEventType> poEventTypes, iFormatting poFormatting,
            Action<cDeviceImportUiActionEventArgs> poUserActionNeeded, Action<cDialogMessageEventArgs> poProcessMessageBoxRequest, string ptSerialNumberToConnectTo,
            IAuditLogService poAuditLogService,
            IPatientService poPatientService,
            iApplicationService poApplicationService,
            iMessageService poMessageService)
            : base(poSelectedPatientId, poDeviceService, poDateTimeService,
                poEventFactory, poEventTypes, poFormatting, poUserActionNeeded, poProcessMessageBoxRequest, poAuditLogService, poPatientService, poApplicationService)
        {
            this.moMessageService = poMessageService;
            base.DeviceSerialNumber = ptSerialNumberToConnectTo;
            DeviceSerialNumberInt = Int32.Parse(ptSerialNumberToConnectTo);
        }

        /// <summary>
        /// Passed as the task to `OpenConnectionAndRunTask`, so it runs only after the connection
        /// is encrypted and authorized. Its result becomes the return value of `ImportDeviceData`.
        /// </summary>
        protected async Task<bool> ImportDeviceDataConnected(CancellationTokenSource poCancellationTokenSource, cDeviceImportData poResultDataSet, iDeviceImportStateNotifier poDeviceImportStateNotifier)
        {
            // Cancellation before any device access gives false, without reading the clock or
            // checking ownership.
            if (poCancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }

            //Get date time from device and extrapolate PC date time
            poResultDataSet.DeviceDateTimeOnReadout = moDateTimeService.ConvertToInstant(GetDeviceDateTime());
            // The PC time is taken right after the device clock is read, so both timestamps
            // describe nearly the same moment of the readout.
            poResultDataSet.PcDateTimeOnReadout = moDateTimeService.NowWithMillisTrimmed;

            // The keep-alive task runs only while the ownership check is in progress, and is
            // stopped on both outcomes of that check.
            var loKeepAliveCanceller = new CancellationTokenSource();
            var loTask = KeepAliveAsync(loKeepAliveCanceller.Token);
            if (!EnsureCurrentPatientOwnsConnectedDevice(DeviceSerialNumber, GetDeviceType().DeviceTypeId, null))
            {
                // When ownership is refused, the keep-alive is cancelled and awaited before the
                // readout stops, so it makes no native calls after the connection is closed.
                loKeepAliveCanceller.Cancel();
                await loTask;
                StopDeviceReadout();
                return false;
            }
            // Cancelling and awaiting before reading data ensures the keep-alive has finished
            // before the readout starts its own device calls.
            loKeepAliveCanceller.Cancel();
            await loTask;

            poDeviceImportStateNotifier.CurrentImportState = eImportState.ReadingData;
            // Exceptions from the readout pass up through `OpenConnectionAndRunTask`, which logs
            // them and still disconnects; true is returned only when the readout completes.
            await ExecuteReadDataFromDeviceAsync(poResultDataSet, poCancellationTokenSource.Token);
            return true;
        }

        /// <summary>
        /// Groups the error subjects after which deleting the bonding and pairing again is worth
        /// trying. `ImportDeviceData` uses it to offer a retry, and the encryption step uses it to
        /// try deleting the bonding once before failing.
        /// </summary>
        protected bool IsDeleteBondingRequiredException(cBLED112CommandException poEx)
        {
            return poEx.ErrorSubject.In(eBLED112ErrorSubject.DELETE_BONDING_REQUIRED,
                eBLED112ErrorSubject.WAIT_FOR_ENCRYPT_CONNECTION,
                eBLED112ErrorSubject.WAIT_FOR_PASSKEYREQUEST_OR_CONNECTIONSTATUSCHANGED,
                eBLED112ErrorSubject.ENCRYPT_CONNECTION);
        }

        /// <summary>
        /// Each loop pass opens a complete new connection. `lbDeleteBonding` survives across
        /// passes, and once set it stays true, so every later pass deletes the bonding right after
        /// the unencrypted connection is up. The loop ends only by a return or by a rethrown
        /// exception.
        /// </summary>
        protected override async Task<bool> ImportDeviceData(CancellationTokenSource poCancellationTokenSource, cDeviceImportData poResultDataSet, iDeviceImportStateNotifier poDeviceImportStateNotifier, List<cMylifePatient> poPatients = null)
        {
            var lbDeleteBonding = false;
            while (true)
            {
                try
                {
                    return await OpenConnectionAndRunTask(() => ImportDeviceDataConnected(poCancellationTokenSource, poResultDataSet, poDeviceImportStateNotifier), lbDeleteBonding);
                }
                catch (cBLED112CommandException ex)
                {
                    // A cancelled passkey dialog ends the import with false and shows no further
                    // message.
                    if (ex.ErrorSubject == eBLED112ErrorSubject.PASSKEY_CANCELLED)
                    {
                        return false;
                    }

                    // An invalid passkey, for example text that is not a number, shows an error
                    // dialog. A true answer retries with the same bonding flag, and any other
                    // answer, including null, returns false.
                    if (ex.ErrorSubject == eBLED112ErrorSubject.PASSKEY_INVALID)
                    {
                        var loResult = base.GetApplicationService().GetDialogService()
                            .ShowDialog(MylifeTranslation.Error,
                                MylifeTranslation.Error_BluetoothPasskeyInvalid, true,
                                TypeOfMessage.Error, null);

                        // `is true` treats a null dialog result the same as a refusal.
                        if (loResult is true) continue;

                        return false;
                    }

                    // Bonding and encryption failures get one retry with bonding deletion.
                    if (IsDeleteBondingRequiredException(ex))
                    {
                        // If bonding was already deleted on this pass and the failure repeats, the
                        // exception propagates instead of asking again, which keeps the loop from
                        // repeating without end.
                        if (lbDeleteBonding) throw;
                        var loResult = GetApplicationService().GetDialogService()
                            .ShowDialog(MylifeTranslation.Error,
                                MylifeTranslation.Error_BluetoothPasskeyInvalid, true,
                                TypeOfMessage.Error, null);
                        if (loResult is true)
                        {
                            // The flag makes the next pass call `HandleDeleteBonding(null)` after
                            // the plain connection is established.
                            lbDeleteBonding = true;
                            continue;
                        }

                        return false;
                    }

                    // Every other error, including passkey timeout, port and connect errors,
                    // propagates to the caller unchanged.
                    throw;
                }
            }
        }

        /// <summary>
        /// Disconnect and port close are done by the finally blocks of `OpenConnectionAndRunTask`
        /// at the end of every session.
        /// </summary>
        protected override void CloseDeviceConnection()
        {
            // ignored, since we have already closed the connection
        }
        protected override LocalDateTime ReadDeviceDateTime()
        {
            // Opens a full session of its own just to read the clock, and blocks the calling
            // thread until it is closed again.
            return OpenConnectionAndRun(GetDeviceDateTime);
        }

        /// <summary>
        /// Wraps a synchronous function as a task and runs the whole session on the thread pool,
        /// then blocks on `Wait`. `Task.Wait` rethrows failures wrapped in an `AggregateException`,
        /// so a `cBLED112CommandException` does not reach the caller directly. Bonding deletion is
        /// never requested on this path.
        /// </summary>
        protected T OpenConnectionAndRun<T>(Func<T> poF)
        {
            async Task<T> LoFunc() => await Task.Run(poF);
            var loTask = Task.Run(async () => await OpenConnectionAndRunTask(LoFunc));
            loTask.Wait();
            return loTask.Result;
        }

        public async Task<T> OpenConnectionAndRunTask<T>(Func<Task<T>> poTask, bool pbDeleteBonding = false)
        {
            // Uses the serial number parsed in the constructor.
            return await OpenConnectionAndRunTask(DeviceSerialNumberInt, poTask, pbDeleteBonding);
        }

        /// <summary>
        /// Runs `poTask` only on a connection that has passed every setup step in order. The inner
        /// finally always attempts to disconnect once `ConnectDevice` has succeeded, and the outer
        /// finally closes the port once it has been opened. Any failure before `poTask` throws a
        /// BLED112 exception whose subject names the step that failed.
        /// </summary>
        public async Task<T> OpenConnectionAndRunTask<T>(int piSerialNumber, Func<Task<T>> poTask, bool pbDeleteBonding = false)
        {
            // Dongle presence is checked before the port is touched, so a missing dongle gives
            // `NOT_CONNECTED` and nothing needs closing.
            if (!cBLED112Wrapper.IsBLED112Connected())
            {
                // BLED112 dongle not found in list with port names and serial numbers
                throw new cBLED112CommandException(eBLED112ErrorSubject.NOT_CONNECTED);
            }

            // A nonzero return is a native error code, carried in the exception; only 0 means
            // success.
            var liErrCode = cBLED112Wrapper.OpenPortAndPrepareDongleThreadSafe();
            if (liErrCode != 0)
            {
                // Error while opening port
                throw new cBLED112CommandException(eBLED112ErrorSubject.OPEN_PORT, liErrCode);
            }

            // Tells the inner finally whether an exception is already propagating, so that a
            // failing disconnect does not replace the earlier error.
            var lbError = false;

            // These handles collect values delivered by native callbacks. Their using scope is the
            // whole method, so they are disposed only after both finally blocks have run.
            using var loConnectionStatusChangedHandle = new cCallbackWaitHandle<int>();
            using var loDisconnectDeviceEvtHandle = new cCallbackWaitHandle<int>();

            try
            {
                // Written from the disconnect callback and read by the premature-disconnect checks
                // below.
                var liDeviceDisconnectedCode = 0;
                var lbDeviceDisconnectedPrematurely = false;

                void HandleUnencryptedConnectStatus(int liV)
                {
                    aLogger.LogInfo(this, "connect status: " + liV);
                }

                void HandleUnencryptedDisconnectStatus(int liV)
                {
                    aLogger.LogInfo(this, "disconnect status: " + liV);
                }

                loConnectionStatusChangedHandle.HandlerCalled += HandleUnencryptedConnectStatus;
                loDisconnectDeviceEvtHandle.HandlerCalled += HandleUnencryptedDisconnectStatus;

                // Any disconnect callback sets the flag. It is checked only before encryption and
                // after service preparation, so the intentional disconnect in the finally does not
                // trip it.
                void LoDeviceDisconnectedEvent(int piValue)
                {
                    liDeviceDisconnectedCode = piValue;
                    lbDeviceDisconnectedPrematurely = true;
                }

                // The same delegate instances are registered with the wrapper and then passed to
                // `ConnectDevice`.
                var loConnectionStatusChangedHandler = new cBLED112DLLInterface.ConnectionStatusCallback(
                    loConnectionStatusChangedHandle.Handler);
                cBLED112Wrapper.AddCallBackHandle(loConnectionStatusChangedHandler);
                var loDisconnectDeviceEvtHandler =
                    new cBLED112DLLInterface.DisconnectDeviceEvtCallback(loDisconnectDeviceEvtHandle.Handler);
                cBLED112Wrapper.AddCallBackHandle(loDisconnectDeviceEvtHandler);

                loDisconnectDeviceEvtHandle.HandlerCalled += LoDeviceDisconnectedEvent;

                // A nonzero code here means the connect request itself failed, before any callback
                // is awaited.
                liErrCode = cBLED112Wrapper.ConnectDevice(piSerialNumber, loConnectionStatusChangedHandler,
                    loDisconnectDeviceEvtHandler);
                if (liErrCode != 0)
                {
                    // Error while trying to connect
                    throw new cBLED112CommandException(eBLED112ErrorSubject.CONNECT, liErrCode);
                }

                // From here on, every exit path goes through the disconnect in the inner finally.
                try
                {
                    // A false result from `Wait` means no connection status arrived; the handle is
                    // attached to the exception.
                    if (!loConnectionStatusChangedHandle.Wait())
                    {
                        throw new
                            cBLED112WaitException(eBLED112ErrorSubject.WAIT_FOR_UNENCRYPTED_CONNECTION_STATUS,
                                loConnectionStatusChangedHandle);
                    }

                    var liConnectStatus = loConnectionStatusChangedHandle.PopLastValue();
                    // Only status 5 is accepted at this point; for example, a status of 4 throws
                    // `UNENCRYPTED_CONNECTION_STATUS` carrying 4.
                    if (liConnectStatus != 5)
                    {
                        throw new cBLED112CommandException(eBLED112ErrorSubject.UNENCRYPTED_CONNECTION_STATUS,
                            liConnectStatus);
                    }

                    // On a retry after bonding errors, the bonding is deleted on the plain link
                    // before encryption. With a null argument, `HandleDeleteBonding` always takes
                    // the `DeleteBonding` branch.
                    if (pbDeleteBonding)
                    {
                        HandleDeleteBonding(null);
                    }

                    if (lbDeviceDisconnectedPrematurely)
                    {
                        throw new cBLED112CommandException(eBLED112ErrorSubject.DISCONNECT_PREMATURELY,
                            liDeviceDisconnectedCode);
                    }

                    // A bonding-related encryption failure gets one deletion and one more
                    // encryption attempt within this session. A failure of that second attempt
                    // propagates with no further retry here.
                    try
                    {
                        EncryptConnection(loConnectionStatusChangedHandle, loDisconnectDeviceEvtHandle);
                    }
                    catch (cBLED112CommandException ex)
                    {
                        aLogger.LogException(this, ex);
                        if (IsDeleteBondingRequiredException(ex))
                        {
                            bool lbSecondAttemptSucceeded;
                            try
                            {
                                HandleDeleteBonding(ex);
                                lbSecondAttemptSucceeded = true;
                            }
                            catch
                            {
                                // If the deletion fails, the `throw` below rethrows the original
                                // encryption exception, and the deletion error is discarded.
                                lbSecondAttemptSucceeded = false;
                            }

                            if (lbSecondAttemptSucceeded)
                            {
                                EncryptConnection(loConnectionStatusChangedHandle, loDisconnectDeviceEvtHandle);
                            }
                            else
                            {
                                throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }

                    // The version is handed to the wrapper before services are prepared. Version 1
                    // also skips `SetServiceVersions` further down.
                    var liVersion = CheckVersions();
                    cBLED112Wrapper.SetQuarovoPumpVersion(liVersion);

                    liErrCode = cBLED112Wrapper.PrepareServicesAndCharacteristics();
                    if (liErrCode != 0)
                    {
                        // Error while prepare services and characteristics
                        throw new cBLED112CommandException(eBLED112ErrorSubject.PREPARE_SERVICES, liErrCode);
                    }

                    // A second check catches a disconnect that happened during encryption or
                    // service preparation.
                    if (lbDeviceDisconnectedPrematurely)
                    {
                        throw new cBLED112CommandException(eBLED112ErrorSubject.DISCONNECT_PREMATURELY,
                            liDeviceDisconnectedCode);
                    }

                    // Write commands report a status object rather than an int code, so success is
                    // judged by `IsSuccess`.
                    var loStatus = cBLED112Wrapper.SetAuthorizationPassword();
                    if (!loStatus.IsSuccess())
                    {
                        throw new cBLED112WriteException(eBLED112ErrorSubject.SET_AUTHORIZATION_PASSWORD, loStatus);
                    }

                    if (liVersion != 1)
                    {
                        SetServiceVersions();
                    }

                    // The caller's task runs only after all setup steps succeeded. Its exceptions
                    // pass through the same logging catches and the disconnect.
                    return await poTask();
                }
                catch (cBLED112CommandException loCmdEx)
                {
                    lbError = true;
                    IsDeleteBondingRequiredException(loCmdEx);
                    aLogger.LogException(this, loCmdEx);
                    throw;
                }
                catch (Exception loEx)
                {
                    // Non-BLED112 exceptions are logged and rethrown the same way, and also mark
                    // the session as failed for the disconnect logic.
                    lbError = true;
                    aLogger.LogException(this, loEx);
                    throw;
                }
                finally
                {
                    // The disconnect is attempted only if the dongle is still present.
                    aLogger.LogInfo(this, "start inner finally (disconnect)");
                    if (cBLED112Wrapper.IsBLED112Connected())
                    {
                        try
                        {
                            cBLED112Wrapper.DisconnectDevice();

                            // Waits for the disconnect callback; its last value must be the
                            // locally-terminated status.
                            if (!loDisconnectDeviceEvtHandle.Wait())
                            {
                                throw new cBLED112WaitException(eBLED112ErrorSubject.WAIT_FOR_DISCONNECT_DEVICE,
                                    loDisconnectDeviceEvtHandle);
                            }

                            var liStatus = loDisconnectDeviceEvtHandle.PopLastValue();
                            if (liStatus != DISCONNECT_LOCAL_TERMINATED)
                            {
                                throw new cBLED112CommandException(eBLED112ErrorSubject.DISCONNECT, liStatus);
                            }
                        }
                        catch
                        {
                            // When no earlier error occurred, a failing disconnect propagates. In
                            // that case the caller gets an exception even though `poTask`
                            // completed.
                            if (!lbError)
                            {
                                // Ignore Disconnect exception in case that there has already been another exception thrown
                                throw;
                            }
                        }
                    }

                    aLogger.LogInfo(this, "finished inner finally (disconnect)");
                }
            }
            finally
            {
                aLogger.LogInfo(this, "start outer finally (close port) ");
                // Runs even when the disconnect threw, so the port is released on every path after
                // a successful open.
                cBLED112Wrapper.ClosePortAndReleaseThreadSafe(false);
                aLogger.LogInfo(this, "finished outer finally (close port)");
            }
        }

        /// <summary>
        /// Chooses the deletion kind from the failure. An `ENCRYPT_CONNECTION` error with code 395
        /// calls `DeleteOtherBonding`. Anything else, including other codes, other subjects or
        /// null, calls `DeleteBonding`. A nonzero native result is thrown as its own subject.
        /// </summary>
        private void HandleDeleteBonding(cBLED112CommandException loEx)
        {
            if (loEx is { ErrorSubject: eBLED112ErrorSubject.ENCRYPT_CONNECTION, ErrorCode: NO_BONDING_SPACE })
            {
                var liErr = cBLED112Wrapper.DeleteOtherBonding();
                if (liErr != 0)
                {
                    throw new cBLED112CommandException(eBLED112ErrorSubject.DELETE_OTHER_BONDING, liErr);
                }
            }
            else
            {
                var liErr = cBLED112Wrapper.DeleteBonding();
                if (liErr != 0)
                {
                    throw new cBLED112CommandException(eBLED112ErrorSubject.DELETE_BONDING, liErr);
                }
            }
        }

        /// <summary>
        /// Merges three callback sources into one wait handle as (type, value) pairs: 1 for a
        /// passkey request, 2 for a connection status, 3 for a disconnect. A single `Wait` then
        /// returns on whichever event arrives first.
        /// </summary>
        private void EncryptConnection(cCallbackWaitHandle<int> poCallbackWaiterConnStatus, cCallbackWaitHandle<int> poCallbackWaiterDisconnect)
        {
            // Pair 0: Type(1 = Passkey, 2 = ConnectionStatus, 3 = DisconnectStatus), Value
            using var loPasskeyWaitHandle = new cCallbackWaitHandle<Tuple<int, int>>();
            void LoCallback()
            {
                loPasskeyWaitHandle.Handler(new Tuple<int, int>(1, 0));
            }

            // The passkey callback is registered with the wrapper and handed to the native
            // `EncryptConnection` call.
            var loPasskeyRequestHandler = new cBLED112DLLInterface.PasskeyRequestCallback(LoCallback);
            cBLED112Wrapper.AddCallBackHandle(loPasskeyRequestHandler);
            void LoConnectionStatusCallback(int liStatus)
            {
                loPasskeyWaitHandle.Handler(new Tuple<int, int>(2, liStatus));
            }

            void LoDisconnectCallback(int liStatus)
            {
                loPasskeyWaitHandle.Handler(new Tuple<int, int>(3, liStatus));
            }

            // These subscriptions on the outer handles are removed in the finally. Without that, a
            // second call in the same session would leave stale handlers feeding an already
            // disposed handle.
            poCallbackWaiterConnStatus.HandlerCalled += LoConnectionStatusCallback;
            poCallbackWaiterDisconnect.HandlerCalled += LoDisconnectCallback;

            try
            {
                var liErrCode = cBLED112Wrapper.EncryptConnection(loPasskeyRequestHandler);
                if (liErrCode != 0)
                {
                    // Error while Encrypting Connection
                    throw new cBLED112CommandException(eBLED112ErrorSubject.ENCRYPT_CONNECTION, liErrCode);
                }

                // The first merged event decides the path: a passkey prompt, a direct status, or a
                // disconnect.
                if (!loPasskeyWaitHandle.Wait())
                {
                    throw new cBLED112WaitException(eBLED112ErrorSubject.WAIT_FOR_PASSKEYREQUEST_OR_CONNECTIONSTATUSCHANGED, (int?)null);
                }

                var loV = loPasskeyWaitHandle.PopLastValue();
                if (loV.Item1 == 1)
                {
                    // The dialog receives the disconnect waiter; its timeout and cancel outcomes
                    // map to separate error subjects.
                    moMessageService.ShowBluetoothPasskeyDialog(out var tPasskey, out var lbCancel, out var lbTimeout, poCallbackWaiterDisconnect);
                    if (lbTimeout)
                    {
                        throw new cBLED112CommandException(eBLED112ErrorSubject.PASSKEY_TIMEOUT);
                    }

                    if (lbCancel)
                    {
                        throw new cBLED112CommandException(eBLED112ErrorSubject.PASSKEY_CANCELLED);
                    }

                    // Non-numeric input such as "12a4" becomes `PASSKEY_INVALID`, which
                    // `ImportDeviceData` turns into a retry prompt.
                    if (!Int32.TryParse(tPasskey, out var liPasskey))
                    {
                        throw new cBLED112CommandException(eBLED112ErrorSubject.PASSKEY_INVALID);
                    }

                    // Clears the consumed passkey request, so the next `Wait` blocks until a new
                    // event follows the passkey entry.
                    loPasskeyWaitHandle.Reset();

                    cBLED112Wrapper.PasskeyEntry(liPasskey);

                    if (!loPasskeyWaitHandle.Wait())
                    {
                        // On timeout, the second value of the last event, if there is one, is
                        // attached to the exception.
                        int? liMaybeNull = loPasskeyWaitHandle.GetLastValue()?.Item2;
                        throw new cBLED112WaitException(eBLED112ErrorSubject.WAIT_FOR_PASSKEY_ENTRY, liMaybeNull);
                    }

                    var loResult = loPasskeyWaitHandle.PopLastValue();
                    // Success after a passkey requires a connection status event with value 3. A
                    // disconnect (type 3) or any other status is reported as `PASSKEY_INVALID`.
                    if (loResult.Item1 != 2 || loResult.Item2 != 3)
                    {
                        throw new cBLED112CommandException(eBLED112ErrorSubject.PASSKEY_INVALID);
                    }
                }
                else if (loV.Item1 == 2)
                {
                    // Without a passkey request, for example when the device is already bonded,
                    // the status must also be 3; otherwise the status value is carried in the
                    // exception.
                    var liConnectStatus = loV.Item2;
                    if (liConnectStatus != 3)
                    {
                        throw new cBLED112CommandException(eBLED112ErrorSubject.ENCRYPTED_CONNECTION_STATUS, liConnectStatus);
                    }
                }
                else if (loV.Item1 == 3)
                {
                    var liConnectStatus = loV.Item2;
                    // A disconnect during encryption is one of the subjects that
                    // `IsDeleteBondingRequiredException` does not include, so it is not retried
                    // with bonding deletion.
                    throw new cBLED112CommandException(eBLED112ErrorSubject.ENCRYPT_DISCONNECT, liConnectStatus);
                }
                else
                {
                    throw new Exception("Error in EncryptConnection: " + loV.Item1 + "/" + loV.Item2);
                }
            }
            finally
            {
                poCallbackWaiterConnStatus.HandlerCalled -= LoConnectionStatusCallback;
                poCallbackWaiterDisconnect.HandlerCalled -= LoDisconnectCallback;
            }
        }

        /// <summary>
        /// Calls a native read that fills an out buffer. A nonzero return throws with the given
        /// subject; on 0 the buffer is returned as delivered.
        /// </summary>
        private byte[] ExecuteRead(ReadDelegate poReadFunc, eBLED112ErrorSubject peBLED112ErrorSubject)
        {
            var liErr = poReadFunc(out var loBuffer);
            if (liErr != 0)
            {
                throw new cBLED112CommandException(peBLED112ErrorSubject, liErr);
            }

            return loBuffer;
        }

        /// <summary>
        /// Runs a native write with one parameter and throws a `cBLED112WriteException` with the
        /// given subject when the returned status is not a success.
        /// </summary>
        private void ExecuteWrite<T>(Func<T, cBLED112Wrapper.cWriteCommandStatus> poWriteFunc, T poParam, eBLED112ErrorSubject peBLED112ErrorSubject)
        {
            var loStatus = poWriteFunc(poParam);
            if (!loStatus.IsSuccess())
            {
                throw new cBLED112WriteException(peBLED112ErrorSubject, loStatus);
            }
        }

        /// <summary>
        /// The overrides below each map one native read or write to a fixed error subject, so a
        /// failure reports which step of the readout broke.
        /// </summary>
        protected override byte[] GetSystemDate()
        {
            return ExecuteRead(cBLED112Wrapper.GetSystemDate, eBLED112ErrorSubject.GET_SYSTEM_DATE);
        }

        protected override byte[] GetSystemTime()
        {
            return ExecuteRead(cBLED112Wrapper.GetSystemTime, eBLED112ErrorSubject.GET_SYSTEM_TIME);
        }

        protected override void SetSettingId(int piIndex)
        {
            ExecuteWrite(cBLED112Wrapper.SetSettingId, piIndex, eBLED112ErrorSubject.SET_SETTING_ID);
        }

        protected override byte[] GetSettingValue()
        {
            return ExecuteRead(cBLED112Wrapper.GetSettingValue, eBLED112ErrorSubject.GET_SETTING_VALUE);
        }

        protected override byte[] GetAlarmEntryCount()
        {
            return ExecuteRead(cBLED112Wrapper.GetAlarmEntryCount, eBLED112ErrorSubject.GET_ALARM_ENTRY_COUNT);
        }

        protected override byte[] GetAlarmEntry()
        {
            return ExecuteRead(cBLED112Wrapper.GetAlarmEntryValue, eBLED112ErrorSubject.GET_ALARM_ENTRY_VALUE);
        }

        protected override void SetAlarmEntryIndex(int piIndex)
        {
            // Packs the index little-endian into two bytes; for example, 300 becomes { 0x2C, 0x01
            // }. Bits above 16 are dropped, so 65536 becomes { 0, 0 }.
            var loData = new byte[2] { (byte)piIndex, (byte)(piIndex >> 8) };
            ExecuteWrite(cBLED112Wrapper.SetAlarmEntryIndex, loData, eBLED112ErrorSubject.SET_ALARM_ENTRY_INDEX);
        }
        protected override void SetAlarmEntryIndexSafeVar(int piIndex)
        {
            // Same command as the two-byte form, but with the eight-byte value built by
            // `CreateGLB_SAFE_VAR`.
            var loData = new byte[8] { 0,0,0,0,0,0,0,0 };
            CreateGLB_SAFE_VAR(piIndex, loData);
            ExecuteWrite(cBLED112Wrapper.SetAlarmEntryIndex, loData, eBLED112ErrorSubject.SET_ALARM_ENTRY_INDEX);
        }

        protected override byte[] GetEventEntryCount()
        {
            return ExecuteRead(cBLED112Wrapper.GetEventEntryCount, eBLED112ErrorSubject.GET_EVENT_ENTRY_COUNT);
        }

        protected override byte[] GetEventEntry()
        {
            return ExecuteRead(cBLED112Wrapper.GetEventEntryValue, eBLED112ErrorSubject.GET_EVENT_ENTRY_VALUE);
        }

        protected override void SetEventEntryIndex(int piIndex)
        {
            // Same two-byte little-endian packing as `SetAlarmEntryIndex`.
            var loData = new byte[2] { (byte)piIndex, (byte)(piIndex >> 8) };
            ExecuteWrite(cBLED112Wrapper.SetEventEntryIndex, loData, eBLED112ErrorSubject.SET_EVENT_ENTRY_INDEX);
        }

        protected override void SetEventEntryIndexSafeVar(int piIndex)
        {
            // Eight-byte variant of `SetEventEntryIndex`, encoded by `CreateGLB_SAFE_VAR`.
            var loData = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };
            CreateGLB_SAFE_VAR(piIndex, loData);
            ExecuteWrite(cBLED112Wrapper.SetEventEntryIndex, loData, eBLED112ErrorSubject.SET_EVENT_ENTRY_INDEX);
        }

        protected override byte[] GetSystemEntryCount()
        {
            return ExecuteRead(cBLED112Wrapper.GetSystemEntryCount, eBLED112ErrorSubject.GET_SYSTEM_ENTRY_COUNT);
        }

        protected override byte[] GetSystemEntry()
        {
            return ExecuteRead(cBLED112Wrapper.GetSystemEntryValue, eBLED112ErrorSubject.GET_SYSTEM_ENTRY_VALUE);
        }

        protected override void SetSystemEntryIndex(int piIndex)
        {
            // Same two-byte little-endian packing as the alarm and event index setters.
            var loData = new byte[2] { (byte)piIndex, (byte)(piIndex >> 8) };
            ExecuteWrite(cBLED112Wrapper.SetSystemEntryIndex, loData, eBLED112ErrorSubject.SET_SYSTEM_ENTRY_INDEX);
        }
        protected override void SetSystemEntryIndexSafeVar(int piIndex)
        {
            // Eight-byte variant of `SetSystemEntryIndex`, encoded by `CreateGLB_SAFE_VAR`.
            var loData = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };
            CreateGLB_SAFE_VAR(piIndex, loData);
            ExecuteWrite(cBLED112Wrapper.SetSystemEntryIndex, loData, eBLED112ErrorSubject.SET_SYSTEM_ENTRY_INDEX);
        }

        protected override byte[] GetMasterSoftwareVersion()
        {
            return ExecuteRead(cBLED112Wrapper.GetMasterSoftwareVersion, eBLED112ErrorSubject.GET_MASTER_SW_VERSION);
        }

        protected override byte[] GetPumpBaseServiceVersion()
        {
            return ExecuteRead(cBLED112Wrapper.GetPumpBaseServiceVersion, eBLED112ErrorSubject.WAIT_FOR_GET_PUMP_BASE_SERVICE_VERSION);
        }

        protected override byte[] GetHistoryServiceVersion()
        {
            return ExecuteRead(cBLED112Wrapper.GetHistoryServiceVersion, eBLED112ErrorSubject.WAIT_FOR_GET_HISTORY_SERVICE_VERSION);
        }

        protected override byte[] GetSettingsServiceVersion()
        {
            return ExecuteRead(cBLED112Wrapper.GetSettingsServiceVersion, eBLED112ErrorSubject.WAIT_FOR_GET_SETTINGS_SERVICE_VERSION);
        }

        protected override byte[] GetSupervisorSoftwareVersion()
        {
            return ExecuteRead(cBLED112Wrapper.GetSupervisorSoftwareVersion, eBLED112ErrorSubject.GET_SUPERVISOR_SW_VERSION);
        }

        /// <summary>
        /// Writes the int as four little-endian bytes followed by the bitwise complement of each,
        /// so the buffer needs at least 8 bytes. For example, 300 gives 2C 01 00 00 D3 FE FF FF.
        /// Right shifts keep the sign, so -1 gives FF FF FF FF 00 00 00 00.
        /// </summary>
        public static void CreateGLB_SAFE_VAR(int piValue, byte[] pbyBuffer)
        {
            pbyBuffer[0] = (byte)piValue;
            piValue >>= 8;
            pbyBuffer[1] = (byte)piValue;
            piValue >>= 8;
            pbyBuffer[2] = (byte)piValue;
            piValue >>= 8;
            pbyBuffer[3] = (byte)piValue;
            pbyBuffer[4] = (byte)~pbyBuffer[0];
            pbyBuffer[5] = (byte)~pbyBuffer[1];
            pbyBuffer[6] = (byte)~pbyBuffer[2];
            pbyBuffer[7] = (byte)~pbyBuffer[3];
        }

        /// <summary>
        /// Matches the wrapper's read functions: they fill an out buffer and return 0 on success or
        /// a native error code.
        /// </summary>
        private delegate int ReadDelegate(out byte[] paBuffer);
    }
}
