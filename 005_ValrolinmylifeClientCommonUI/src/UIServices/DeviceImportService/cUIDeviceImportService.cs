/*
 * A UI-side service that starts readouts of meters and pumps through the import API and connects
 * that API's events to the UI. It builds and caches the meter list from the driver configuration.
 * Imports are refused while a cloud sync is reported as running, and patient changes are disabled
 * while an import is in progress. For each import it creates an action handler inside a using
 * block, so that handler answers only that import's requests. Import state changes drive a waiting
 * view model sent through MVVM Light's Messenger, message-box requests are shown through the
 * message service, and driver host-window requests are forwarded through the Messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.DeviceImport;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.DeviceImport.QuarovoPump;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Core.ToggleSwitch;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using System.IO;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.CommonUI.UIServices.DeviceImportService
{
    public  class cUIDeviceImportService : iUIDeviceImportService
    {
        #region Member variables

        private iDeviceImportAPI moDeviceImportApi;

        private iUIPatientService moUIPatientService;
        private iMessageService moMessageService;
        private iFormatting moFormatting;
        private cDateTimeService moDateTimeService;

        private iApplicationService moApplicationService;

        iDeviceService moDeviceService;
        IExecutionContext moExecutionContext;
        iUISynchService moUISyncService;
        private cQuarovoPumpDiscoverer moQuarovoPumpDiscoverer;
        /// <summary>
        /// Static, so every instance of the service shares one lock. It is set by the sync events
        /// of any instance that subscribed.
        /// </summary>
        private static bool LOCK_IMPORT;
        private iDeviceImportStateNotifier moDeviceImportStateNotifier;
        /// <summary>
        /// Null until GetAllBGMeter first runs. An empty list also causes it to be rebuilt on the
        /// next call.
        /// </summary>
        private List<cBGDeviceModel> mcolDorbetiaDevices;
        private cWaitingForDeviceReadOutToComplete moWaitingForImportToComplete;
        private string DorbetiaDeviceImageFolderPath;
        #endregion Member variables

        #region Construction and Destruction

        public cUIDeviceImportService(iDeviceImportAPI poDeviceImportApi, iUIPatientService poUIPatientService, iMessageService poMessageService, iFormatting poFormatting, cDateTimeService poDateTimeService, iDeviceService poDeviceService, iDeviceImportStateNotifier poDeviceImportStateNotifier, iApplicationService poApplicationService, iApplicationSettings poApplicationSettings,IExecutionContext poExecutionContext, iUISynchService poUISyncService)
        {
            moDeviceImportApi = poDeviceImportApi;
            moUIPatientService = poUIPatientService;
            moMessageService = poMessageService;
            moUISyncService = poUISyncService;
            moFormatting = poFormatting;
            moDateTimeService = poDateTimeService;
            moDeviceService = poDeviceService;
            moApplicationService = poApplicationService;
            moExecutionContext = poExecutionContext;
            moQuarovoPumpDiscoverer = new cQuarovoPumpDiscoverer(poApplicationSettings);
            // The constructor wires four event sources: patient sync, message-box requests, driver
            // host-window requests and import state changes.
            moUISyncService.PatientSyncCompleted += MoUISyncService_PatientSyncCompleted;
            moDeviceImportApi.ProcessMessageBoxRequestEvent += OnProcessMessageBoxRequestEvent;
            moDeviceImportApi.DeviceImportDorbetiaDriverHostWindowEvent += OnDeviceImportDorbetiaDriverHostWindowEvent;
            moDeviceImportStateNotifier = poDeviceImportStateNotifier;
            moDeviceImportStateNotifier.ImportStateChangedEvent += OnImportStateChangedEvent;
        }

        private void MoUISyncService_PatientSyncCompleted(eCloudSyncState peCloudSyncState)
        {
            // Only IsSynchronizing locks imports. Every other sync state, including failures,
            // unlocks them.
            if (peCloudSyncState == eCloudSyncState.IsSynchronizing)
            {
               LOCK_IMPORT = true;
               return;
            }

            LOCK_IMPORT = false;
        }

        private void OnImportStateChangedEvent(object poSender, EventArgs poArgs)
        {
            var loState = moDeviceImportStateNotifier.CurrentImportState;
            
            switch (moDeviceImportStateNotifier.CurrentImportState)
            {
                case eImportState.Importing:
                    // Each Importing state creates a new waiting object, and its cancel callback
                    // stops the running import procedure.
                    moWaitingForImportToComplete = new cWaitingForDeviceReadOutToComplete(() => { moDeviceImportApi.StopImportProcedure(); });
                    Messenger.Default.Send(moWaitingForImportToComplete, cWaitingForDeviceReadOutToComplete.MESSEGENER_TOKEN_WAITING_FOR_IMPORT);
                    break;
                
                case eImportState.DataHasBeenRead:
                    if (moWaitingForImportToComplete != null)
                    {
                        // The cancel button is shown only after the device data has been read.
                        moWaitingForImportToComplete.CancelButtonVisible = true;
                    }
                    break;

                case eImportState.ImportEnded:

                    if (moWaitingForImportToComplete != null)
                    {
                        moWaitingForImportToComplete = null;
                        // After the field is cleared, null is sent under the same token. This
                        // happens only if a waiting object was sent earlier.
                        Messenger.Default.Send(moWaitingForImportToComplete, cWaitingForDeviceReadOutToComplete.MESSEGENER_TOKEN_WAITING_FOR_IMPORT);
                    }
                                
                    break;
  
                default:
                    
                    break;
            }
        }

        #endregion Construction and Destruction

        /// <summary>
        /// Maps a mylife device type to a meter model through the type's SIDiary mapping string.
        /// For example, the string "123" is parsed to 123 and matched against DorbetiaGUID. An
        /// unknown type id or a non-numeric mapping is logged and returns null.
        /// </summary>
        public cBGDeviceModel GetDeviceModelForMylifeDeviceTypeId(int piMylifeDeviceTypeId)
        {
            var loDeviceType = moDeviceService.GetDeviceTypes().TypeDefinitions.Where(x => x.DeviceTypeId == piMylifeDeviceTypeId).FirstOrDefault();
            if (loDeviceType == null)
            {
                aLogger.LogInfo(this, piMylifeDeviceTypeId.ToString() + " not known DeviceTypeId");
                return null;
            }
            int liSiDiaryDeviceTypeId;
            if(int.TryParse(loDeviceType.SIDiaryDeviceTypeMappingId,out liSiDiaryDeviceTypeId))
            {
                //find device model
                return GetBGDeviceModelForSiDiaryDeviceID(liSiDiaryDeviceTypeId);
                
            }
            else
            {
                aLogger.LogInfo(this, "could not parse " + loDeviceType.SIDiaryDeviceTypeMappingId + " to SiDiary ID");
                return null;
            }
        }

        /// <summary>
        /// The list is built synchronously before the await, so the returned task is already
        /// complete.
        /// </summary>
        public async Task<List<cBGDeviceModel>> GetAllBGMeter()
        {
            if (mcolDorbetiaDevices == null || !mcolDorbetiaDevices.Any())
            {
                InitializeDorbetiaDevices();
            }
            return await Task.FromResult(mcolDorbetiaDevices);
        }

        public event DeviceImportStartedDelegate ImportStarted;
        public event DeviceImportCompletedDelegate ImportCompleted;

        /// <summary>
        /// Builds the meter list from the driver config under the Device folder. Omnipod entries
        /// are skipped, the rest are sorted by name, and Valrolin meters are put first.
        /// </summary>
        protected void InitializeDorbetiaDevices()
        {
            // A temporary file that deletes itself is handed to the driver, together with the path
            // to Device/cfg/MeterDriver.ini and the Device folder.
            var lsTmpFile = moApplicationService.GetTempFileNameWithAutoDeletion();
            var lsDeviceFolder = "Device";
            var lsPathDorbetiaDriverFolder = Path.Combine(moApplicationService.GetApplicationExecutionPath(), lsDeviceFolder);
            var lsCfgFolder = "cfg";
            var lsImageFolder = "gic";
            var lsCfgFile = "MeterDriver.ini";
            var loDorbetiaDriver = new cDeviceImportDorbetia(moApplicationService, moExecutionContext, lsTmpFile, Path.Combine(lsPathDorbetiaDriverFolder, lsCfgFolder, lsCfgFile), lsPathDorbetiaDriverFolder);
            var lsExecutableFolder = Path.Combine(moApplicationService.GetApplicationExecutionPath(), lsDeviceFolder, lsImageFolder);
            var lcolDorbetiaDevices = new List<cBGDeviceModel>();
            var lcolValrolinDevices = new List<cBGDeviceModel>();
            for (var i = 0; i < loDorbetiaDriver.NumberOfDevices; i++)
            {
                var loDorbetiaDriverDevice = loDorbetiaDriver.DeviceArr(i);
                // The image path is Device/gic/ followed by the device GUID and "l.gic".
                var lsPathToBluePic = Path.Combine(lsExecutableFolder, loDorbetiaDriverDevice.GUID.ToString() + "l.gic");
                var loBGDeviceModel = new cBGDeviceModel(loDorbetiaDriverDevice.DisplayName, lsPathToBluePic, loDorbetiaDriverDevice.GUID, IsPortSelectionNeeded(loDorbetiaDriverDevice));
                loBGDeviceModel.cDeviceImportDorbetiaDevice = loDorbetiaDriverDevice;
                //remove omnipods from list
                if(loBGDeviceModel.Name.ToLower().Contains("omnipod"))
                    continue;

                if (loBGDeviceModel.Name.ToLower().Contains("valrolin") )
                {
                    // Valrolin meters are left out completely when the DisableBGMeter toggle is
                    // set.
                    if (!cToggleSwitchService.Instance.DisableBGMeter)
                    {
                        lcolValrolinDevices.Add(loBGDeviceModel);
                    }
                }
                else
                {
                    lcolDorbetiaDevices.Add(loBGDeviceModel);
                }
            }
            //sort by devicename
            // -> call the comparison delegate with a lambda expression
            lcolDorbetiaDevices.Sort((item1, item2) => String.Compare(item1.Name, item2.Name));
            
            //add to seperate list so that valrolin is on first place
            lcolDorbetiaDevices.InsertRange(0, lcolValrolinDevices);
            mcolDorbetiaDevices = lcolDorbetiaDevices;
        }

        public bool StartQuarovoPumpDiscovery()
        {
            aLogger.LogDebug(this, "StartQuarovoPumpDiscovery started ");
            return moQuarovoPumpDiscoverer.StartDiscovery();
        }


        public cBGDeviceModel GetBGDeviceModelForSiDiaryDeviceID(int piSiDiaryID)
        {
            //make sure devices arer initialized
            GetAllBGMeter();

            //find device with id
            return mcolDorbetiaDevices.Where(loDevice => loDevice.DorbetiaGUID == piSiDiaryID).FirstOrDefault();
        }

        public void StopQuarovoPumpDiscovery()
        {
            aLogger.LogDebug(this, "StopQuarovoPumpDiscovery started ");
            moQuarovoPumpDiscoverer.StopDiscovery();
        }

        public async Task ReadOutBGMeter(cBGDeviceModel poBGMeter)
        {
            // While a sync is running, the user is told so and the method returns before
            // ImportStarted is raised.
            if (LOCK_IMPORT)
            {
                moMessageService.DisplayMessage(MylifeTranslationDesigner.GetString("Information"), MylifeTranslationDesigner.GetString("Err_SyncIsRunning"),
                    TypeOfMessage.None);
                return;
            }
            try
            {
                // ImportStarted is raised and patient changes are disabled before the handler
                // subscribes. The finally block raises ImportCompleted and re-enables patient
                // changes even if the import throws. Here the exception then propagates to the
                // caller.
                ImportStarted?.Invoke();
                moUIPatientService.SetPatientChangeAvailability(false);
                using (new cBGMDeviceImportUIActionHandler(poBGMeter, moDeviceImportApi, moUIPatientService, moMessageService, moDeviceService, moApplicationService, moFormatting, moDateTimeService))
                {
                    await moDeviceImportApi.ExecuteImportProcedure(moUIPatientService.GetActivePatient().PatientId, eImportKind.OtherDevices);
                }
            }
            finally
            {
                ImportCompleted?.Invoke();
                moUIPatientService.SetPatientChangeAvailability(true);
            }
        }

        /// <summary>
        /// Null-safe at every step, giving Guid.Empty when there is no active patient.
        /// </summary>
        Guid CurrentPatientId => moUIPatientService?.GetActivePatient()?.Patient?.Id ?? Guid.Empty;

        public async Task ReadOutQuarovoPump(cQuarovoPumpModel poPump, bool pbAldreadyDiscovered)
        {
            if (LOCK_IMPORT)
            {
                moMessageService.DisplayMessage(MylifeTranslationDesigner.GetString("Information"),
                    MylifeTranslationDesigner.GetString("Err_SyncIsRunning"),
                    TypeOfMessage.None);
                return;
            }
            // The patient id is captured before discovery is stopped. Discovery is not restarted
            // by this method.
            var loActivePatientId = CurrentPatientId;
            StopQuarovoPumpDiscovery();
            try
            {
                ImportStarted?.Invoke();
                moUIPatientService.SetPatientChangeAvailability(false);
                // The pump handler receives the serial number, the MAC address and whether the
                // pump was already discovered.
                using (new cQuarovoPumpDeviceImportUIActionHandler(poPump.SerialNumber, poPump.MacAddress, pbAldreadyDiscovered, moDeviceImportApi, moUIPatientService, moMessageService, moDeviceService, moApplicationService, moFormatting, moDateTimeService))
                {
                    await moDeviceImportApi.ExecuteImportProcedure(loActivePatientId, eImportKind.QuarovoPump);
                }
            }
            catch(Exception e)
            {
                // Unlike the meter readout, exceptions here are logged and swallowed, so the
                // caller sees the task complete normally.
                aLogger.LogException(this, e);
            }
            finally
            {
                ImportCompleted?.Invoke();
                moUIPatientService.SetPatientChangeAvailability(true);
            }
        }

        private void OnProcessMessageBoxRequestEvent(object poSender, cDialogMessageEventArgs poDialogMessageEventArgs)
        {
            TypeOfMessage loTypeOfMessage;

            switch (poDialogMessageEventArgs.Image)
            {
                // Each image maps to the message type of the same name, and any other image maps
                // to None.
                case eMessageBoxImage.Error:
                    loTypeOfMessage = TypeOfMessage.Error;
                    break;

                case eMessageBoxImage.Question:
                    loTypeOfMessage = TypeOfMessage.Question;
                    break;

                case eMessageBoxImage.Warning:
                    loTypeOfMessage = TypeOfMessage.Warning;
                    break;

                case eMessageBoxImage.Information:
                    loTypeOfMessage = TypeOfMessage.Information;
                    break;

                default:
                    loTypeOfMessage = TypeOfMessage.None;
                    break;
            }

            // Any button set other than OK alone is shown as a yes/no question.
            var lbButtonYesNo = (eMessageBoxButton.OK != poDialogMessageEventArgs.Button);

            // A positive answer is reported as OK and anything else as Cancel, so a "yes" reaches
            // the API as OK.
            if (moMessageService.DisplayMessage(poDialogMessageEventArgs.Caption, poDialogMessageEventArgs.Content, loTypeOfMessage, lbButtonYesNo))
            {
                poDialogMessageEventArgs.Result = eMessageBoxResult.OK;
            }
            else
            {
                poDialogMessageEventArgs.Result = eMessageBoxResult.Cancel;
            }
        }

        private void OnDeviceImportDorbetiaDriverHostWindowEvent(object poSender, cDorbetiaDriverHostWindowEventArgs poArgs)
        {
           // Forwarded with Messenger's default token, unlike the waiting messages above.
           Messenger.Default.Send(poArgs);
        }

        private bool IsPortSelectionNeeded(cDeviceImportDorbetiaDevice poSelectedBGM)
        {
            // Only ComPort and USB connections need a port to be chosen.
            return poSelectedBGM.ConnectionType == cDeviceImportDorbetiaDevice.eSDConnectionType.ComPort || poSelectedBGM.ConnectionType == cDeviceImportDorbetiaDevice.eSDConnectionType.USB;
        }
    }
}
