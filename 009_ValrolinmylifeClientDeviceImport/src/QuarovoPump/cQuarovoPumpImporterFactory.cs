/*
 * Lets the user pick a pump through the UI callback, confirms that a pump with that serial number
 * shows up in a Bluetooth discovery within a timeout, and then builds an importer for the adapter
 * type the discoverer reports. GetDeviceImporter runs the steps in order: SelectPump, then
 * IsPumpAvailable unless the UI says the pump was already discovered, then GetQuarovoPumpImporter.
 * All of these steps share one discoverer instance, and discovery is stopped before an importer is
 * created. A cancelled selection, or a pump that is not found, yields null instead of an importer.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.DeviceImport.Models.Messages;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump
{
    public class cQuarovoPumpImporterFactory : iDeviceImporterFactory
    {
        /// <summary>
        /// Timeout in milliseconds for pump discovery.
        /// </summary>
        public const int PUMP_DISCOVERY_TIMEOUT = 10000;

        // constructors
        //
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="cQuarovoPumpImporterFactory"/> class.
        /// </summary>
        public cQuarovoPumpImporterFactory(iApplicationSettings poApplicationSettings, iApplicationService poApplicationService,
            iMessageService poMessageService)
        {
            this.moApplicationSettings = poApplicationSettings;
            // One discoverer is created per factory and reused by every import request, so its
            // adapter type and running state carry over from one call to the next.
            this.moDeviceDiscovery = new cQuarovoPumpDiscoverer(this.moApplicationSettings);
            this.moApplicationService = poApplicationService;
            moMessageService = poMessageService;
        }

        // methods
        //
        /// <summary>
        /// Gets an instance suitable to communicate with a QuarovoPump.
        /// </summary>
        public async Task<cDeviceImporter> GetDeviceImporter(Guid poSelectedPatientId, iDeviceService poDeviceService,
            cDateTimeService poDateTimeService, cGenericTypeCollection<cEventType> poEventTypes, cEventFactory poEventFactory, iFormatting poFormatting,
            Action<cDeviceImportUiActionEventArgs> poOnUserActionNeededEvent, Action<cDialogMessageEventArgs> poProcessMessageBoxRequest,
            IPatientService poPatientService, IAuditLogService poAuditLogService, string ptSourceFile = null)
        {
            var loPumpSelection = this.SelectPump(poOnUserActionNeededEvent);

            // The check short-circuits. A failed selection starts no discovery, and a pump the UI
            // already discovered skips the wait of up to PUMP_DISCOVERY_TIMEOUT (10 s).
            bool lbPumpDiscovered = loPumpSelection.Success
                                    && (loPumpSelection.AlreadyDiscovered
                                        || await this.IsPumpAvailable(loPumpSelection.SerialNumber, PUMP_DISCOVERY_TIMEOUT));

            if (lbPumpDiscovered)
            {
                // Item1 is the MAC address and Item2 the serial number. The BLED112 importer
                // receives only the serial as text, while the BLE importer receives the whole
                // tuple.
                var loQuarovoPumpDeviceData = new Tuple<string, int>(loPumpSelection.MacAddress, loPumpSelection.SerialNumber);

                return GetQuarovoPumpImporter(poSelectedPatientId, poDeviceService,
                    poDateTimeService, poEventFactory, poEventTypes, poFormatting,
                    poOnUserActionNeededEvent, poProcessMessageBoxRequest, loQuarovoPumpDeviceData, poAuditLogService, poPatientService, this.moApplicationService, moMessageService);
            }
            // Null means the user cancelled or the pump was not reached. In the second case
            // IsPumpAvailable has already shown a message to the user.
            return null;
        }

        private cDeviceImporter GetQuarovoPumpImporter(Guid poSelectedPatientId, iDeviceService poDeviceService,
            cDateTimeService poDateTimeService, cEventFactory poEventFactory, cGenericTypeCollection<cEventType> poEventTypes, iFormatting poFormatting,
            Action<cDeviceImportUiActionEventArgs> poOnUserActionNeededEvent, Action<cDialogMessageEventArgs> poProcessMessageBoxRequest,
            Tuple<string, int> poQuarovoPumpDeviceToUse, IAuditLogService poAuditLogService, IPatientService poPatientService, iApplicationService poApplicationService, iMessageService poMessageService)
        {
            // Ensure pump discoverer is stopped
            moDeviceDiscovery.StopDiscovery();

            // The importer class is chosen from the adapter type the discoverer recorded. Any
            // other value throws instead of returning an importer.
            switch (this.moDeviceDiscovery.LastUsedBlueToothAdapterType)
            {
                case eQuarovoPumpBlueToothAdapterType.BLED112:
                    return new cQuarovoPumpImporterBLED112(poSelectedPatientId, poDeviceService,
                        poDateTimeService, poEventFactory, poEventTypes, poFormatting, poOnUserActionNeededEvent,
                        poProcessMessageBoxRequest, poQuarovoPumpDeviceToUse.Item2.ToString(), poAuditLogService, poPatientService, this.moApplicationService, poMessageService);

                case eQuarovoPumpBlueToothAdapterType.WindowsBlueToothLeApi:
                    return new cQuarovoPumpImporterBLE(poSelectedPatientId, poDeviceService,
                        poDateTimeService, poEventFactory, poEventTypes, poFormatting, poOnUserActionNeededEvent,
                        poProcessMessageBoxRequest, poQuarovoPumpDeviceToUse, poAuditLogService, poPatientService, poApplicationService);

                default:
                    throw new InvalidOperationException(
                        "unsupported device query type: " + moDeviceDiscovery.LastUsedBlueToothAdapterType);
            }
        }

        private sSelectPumpResult SelectPump(Action<cDeviceImportUiActionEventArgs> poOnUserActionNeededEvent)
        {
            // UserCanceledAction starts as true, so a handler that returns without filling in the
            // args counts as a cancel. Data passes this factory to the UI.
            var loImportUiArgs = new cDeviceImportUiActionEventArgs
            {
                UserCanceledAction = true,
                ActionKind = cDeviceImportUiActionEventArgs.eActionKind.SelectQuarovoPump,
                Data = this,
            };

            // This is a synchronous call, so the handler must fill in the serial number, MAC
            // address and flags before it returns.
            poOnUserActionNeededEvent(loImportUiArgs); //UI module requests user to select the pump

            bool lbSuccess;
            int liSerialNumber;

            try
            {
                lbSuccess = !loImportUiArgs.UserCanceledAction;
                // Convert.ToInt32 returns 0 for null. Text that is not a number, or is out of int
                // range, throws and lands in the catch, which marks the selection as failed.
                liSerialNumber = Convert.ToInt32(loImportUiArgs.DeviceSerialNo);
            }
            catch
            {
                /* No valid serial number read back. */
                lbSuccess = false;
                liSerialNumber = 0;
            }

            // The MAC address and the already-discovered flag are passed through even on failure.
            // The caller reads them only when Success is true.
            return new sSelectPumpResult(lbSuccess, liSerialNumber, loImportUiArgs.DeviceMacAddress, loImportUiArgs.DeviceAlreadyDiscovered);
        }

        private async Task<bool> IsPumpAvailable(int piSerialNumber, int piTimeout)
        {
            // The token is cancelled in the finally block, so the delay stops once the call has
            // finished.
            var loCancellationTokenSource = new CancellationTokenSource();
            var loWaitForPumpDiscoveredTask = new TaskCompletionSource<bool>();
            Task loTimeoutTask = Task.Delay(piTimeout, loCancellationTokenSource.Token);

            // Only a message whose serial matches completes the wait. TrySetResult ignores further
            // messages for the same pump.
            Action<cQuarovoPumpDiscoveryMessage> loAction = poMessage =>
            {
                if (poMessage.DeviceSerialNumber == piSerialNumber)
                {
                    loWaitForPumpDiscoveredTask.TrySetResult(true);
                }
            };
            // The handler is registered before discovery starts, so a discovery message that
            // arrives right away is not missed.
            Messenger.Default.Register(this, loAction);

            var lbDiscoverySuccessful = false;
            try
            {
                // Start discovery
                lbDiscoverySuccessful = moDeviceDiscovery.StartDiscovery();
                // check if bluetooth connection is available
                if (!lbDiscoverySuccessful)
                {
                    // Discovery could not start, so the user is told Bluetooth is unavailable.
                    // Because lbDiscoverySuccessful is false, the finally block does not call
                    // StopDiscovery.
                    moMessageService.NoBlueToothConnectionDialog();
                    return false;
                }
                // Whichever task finishes first wins. If no matching message arrives within
                // piTimeout (10000 ms from GetDeviceImporter), the timeout task wins and the
                // not-reachable error is shown.
                if (await Task.WhenAny(loWaitForPumpDiscoveredTask.Task, loTimeoutTask) ==loWaitForPumpDiscoveredTask.Task)
                {
                    return true;
                }

                moMessageService.DisplayMessage(MylifeTranslationDesigner.GetString("Error"),
                    MylifeTranslationDesigner.GetString("Error_PumpNotReachable_ProbablyNotPaired"), TypeOfMessage.Error, false);
                return false;
            }
            finally
            {
                // Discovery is stopped only if it was actually started here.
                if (lbDiscoverySuccessful)
                {
                    moDeviceDiscovery.StopDiscovery();
                }
                // Unregistering means later discovery messages no longer reach this call's
                // handler.
                Messenger.Default.Unregister(this, loAction);
                loCancellationTokenSource.Cancel();
                // If the wait already completed with true, TrySetCanceled has no effect, so it is
                // harmless on the success path.
                loWaitForPumpDiscoveredTask.TrySetCanceled();
            }
        }

        private readonly iApplicationSettings moApplicationSettings;
        private readonly iApplicationService moApplicationService;
        private readonly iMessageService moMessageService;
        private cQuarovoPumpDiscoverer moDeviceDiscovery;
        private readonly object moDeviceDiscoveryLock = new object();

        /// <summary>
        /// Holds the outcome of SelectPump. SerialNumber is 0 when the UI returned a value that
        /// could not be converted.
        /// </summary>
        private struct sSelectPumpResult
        {
            public sSelectPumpResult(bool pbSuccess, int piSerialNumber, string ptMacAddress, bool pbAlreadyDiscovered)
            {
                this.Success = pbSuccess;
                this.SerialNumber = piSerialNumber;
                this.MacAddress = ptMacAddress;
                this.AlreadyDiscovered = pbAlreadyDiscovered;
            }
            public bool Success { get; }
            public int SerialNumber { get; }
            public string MacAddress { get; }
            public bool AlreadyDiscovered { get; }
        }
    }
}
