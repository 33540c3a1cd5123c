/*
 * Runs one device import from start to end. ExecuteImportProcedure picks an importer factory by
 * import kind and gets an importer for the selected patient. It reads the device, lets the user
 * correct clock-related times through UserActionNeededEvent, and has the importer's data processor
 * process the result; the device mapping, the upload record and its events and alarms are then
 * saved. A lock-guarded flag lets only one import run at a time, and StopImportProcedure passes a
 * stop to the running importer only while it is not disposed. Each state change is reported
 * through ImportStateChangedEvent, and the outcome is shown through ProcessMessageBoxRequestEvent
 * when the method finishes.
 */
using Valrolin.mylife.Client.DeviceImport;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.WebService.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Valrolin.mylife.Client.DesktopUI.DeviceImport
{
    #region Methods
    /// <summary>
    /// Desktop implementation of the device import api
    /// </summary>
    public class cDesktopDeviceImportApi : iDeviceImportAPI, iDeviceImportStateNotifier
    {
        #region Fields

        private readonly iDeviceService moDeviceService;
        private readonly iEventService moEventService;
        private readonly cDateTimeService moDateTimeService;
        private readonly iFormatting moFormatting;
        private readonly cEventFactory moEventFactory;
        private readonly iApplicationService moApplicationService;
        private readonly IExecutionContext moExecutionContext;
        private readonly iApplicationSettings moApplicationSettings;
        /// <summary>
        /// Wrapped once at construction and handed to every importer created here and to each
        /// cImportDataAnalyzer.
        /// </summary>
        private readonly cGenericTypeCollection<cEventType> moManufacturerEventTypes;
        /// <summary>
        /// Taken where mbIsImporting, moDeviceImporter and mbDeviceImporterDisposed are checked or
        /// changed together, so ExecuteImportProcedure and StopImportProcedure see a consistent
        /// importer.
        /// </summary>
        private readonly object moImportLock = new object();
        /// <summary>
        /// True while an import runs; a second ExecuteImportProcedure call made while it is set
        /// returns at once.
        /// </summary>
        private bool mbIsImporting;
        private eImportState meCurrentImportState;
        /// <summary>
        /// The upload record of the current import, created again at each start and passed in as
        /// DeviceDataSet of the import data; its Events and Alarms are what SaveDeviceDataUpload
        /// stores.
        /// </summary>
        private cDeviceUpload moCurrentDeviceDataSet;
        private cDeviceImporter moDeviceImporter;
        /// <summary>
        /// Set once the importer is disposed, so StopImportProcedure does not call into it
        /// afterwards; it is cleared at each start.
        /// </summary>
        private bool mbDeviceImporterDisposed;
        private IPatientService moPatientService;
        private IAuditLogService moAuditLogService;
        private iMessageService moMessageService;
        #endregion

        #region Construction

        public cDesktopDeviceImportApi(
            iDeviceService poDeviceService,
            iEventService poEventService,
            cDateTimeService poDateTimeService,
            iFormatting poFormatting,
            cEventFactory poEventFactory,
            cManufacturerEventTypes poManufacturerEventTypes,
            iApplicationService poApplicationService,
            IExecutionContext poExecutionContext,
            iApplicationSettings poApplicationSettings,
            IPatientService poPatientService,
            IAuditLogService poAuditLogService,
            iMessageService poMessageService)
        {
            moDeviceService = poDeviceService;
            moEventService = poEventService;
            moDateTimeService = poDateTimeService;
            moFormatting = poFormatting;
            moEventFactory = poEventFactory;
            moApplicationService = poApplicationService;
            moExecutionContext = poExecutionContext;
            moApplicationSettings = poApplicationSettings;
            moPatientService = poPatientService;
            moAuditLogService = poAuditLogService;
            moMessageService = poMessageService;
            moManufacturerEventTypes =
                new cGenericTypeCollection<cEventType>(poManufacturerEventTypes.GetManufacturerEventTypes());

            // The setter raises ImportStateChangedEvent here too, but no handler can be attached
            // while the constructor is still running.
            this.CurrentImportState = eImportState.None;
        }

        #endregion

        #region Properties
        public eImportState CurrentImportState
        {
            get { return meCurrentImportState; }
            // Every assignment raises the event, even when the value is unchanged, so handlers see
            // each step: Importing, ImportVerificationDone and ImportEnded.
            set
            {
                meCurrentImportState = value;
                OnImportStateChangeEvent();
            }
        }
        #endregion

        #region Event handling
        /// <summary>
        /// eine Benachrichtigung, dass der Import-Status gewechselt hat
        /// </summary>
        public event EventHandler ImportStateChangedEvent;
        #endregion

        #region Event handling
        /// <summary>
        /// Indiziert, dass eine erneute Benutzerinteraktion benötigt wird
        /// </summary>
        public event EventHandler<cDeviceImportUiActionEventArgs> UserActionNeededEvent;

        /// <summary>
        /// Öffnet einen Message Dialog
        /// </summary>
        public event EventHandler<cDialogMessageEventArgs> ProcessMessageBoxRequestEvent;

        /// <summary>
        /// Event zum Vorbereiten des DorbetiaDrivers
        /// </summary>
        public event EventHandler<cDorbetiaDriverHostWindowEventArgs> DeviceImportDorbetiaDriverHostWindowEvent;
        #endregion
        #region MyRegion
        public cDeviceImportDataProcessor DeviceImportDataProcessor { get; set; }
        #endregion


        #region Public methods



        public bool GetIsLastImportSuccessfull()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Once past the lock, every exit goes through the outer finally, which clears the busy
        /// flag, sets ImportEnded and shows whichever message the path prepared: abort, completion
        /// or the caught exception's text. A return taken before any message is prepared, such as
        /// for a null importer, ends without a dialog.
        /// </summary>
        public async Task ExecuteImportProcedure(Guid poSelectedPatientId, eImportKind peImportKind, List<cMylifePatient> poPatients = null)
        {

            cDialogMessageEventArgs loMessageEventArgs = null;

            // Logging errors are caught and logged, so they cannot stop the import.
            try
            {
                aLogger.LogDebug(this.GetType(), "public async Task ExecuteImportProcedure (Guid poSelectedPatientId : '" + poSelectedPatientId.ToString() + "', eImportKind peImportKind : '" + peImportKind.ToString() + "', List<cMylifePatient> poPatients '" + ((poPatients == null) ? "NULL" : poPatients.Count.ToString()) + "' ) ");
            }

            catch (Exception ex)
            {
                Core.Logging.aLogger.LogException(this, ex);
            }

            // The busy flag is checked and set under the lock, so only one caller gets through. A
            // rejected caller returns before the try, leaving the flag and state as the running
            // import set them.
            lock (moImportLock)
            {
                if (mbIsImporting)
                {
                    return;
                }

                mbIsImporting = true;
                this.CurrentImportState = eImportState.Importing;
                // Cleared so StopImportProcedure cannot reach the importer of a previous run
                // before the new one is assigned.
                moDeviceImporter = null;
                mbDeviceImporterDisposed = false;
            }

            try
            {
                // A fresh Id is created here, and it later becomes the device's
                // LastDeviceImportId.
                moCurrentDeviceDataSet = new cDeviceUpload(Guid.Empty) { Id = Guid.NewGuid() };
                cDeviceImportData loDeviceImportData = new cDeviceImportData() { DeviceDataSet = moCurrentDeviceDataSet };

                // An unknown import kind throws here, and the outer catch turns that into an error
                // dialog.
                var loDeviceImporterFactory = GetDeviceImporterFactory(peImportKind);



                try
                {
                    aLogger.LogDebug(this.GetType(), "Task ExecuteImportProcedure -> GetDeviceImporterFactory , " + peImportKind.ToString());
                }

                catch (Exception ex)
                {
                    aLogger.LogException(this, ex);
                }

                if (loDeviceImporterFactory == null)
                {
                    aLogger.LogDebug(this.GetType(), "moDeviceImporter is null  returns ... ");
                    return;
                }

                cDeviceImportDataProcessor loImportDataProcessor = null;
                bool lbSuccess;

                try
                {
                    // The importer gets OnUserActionNeededEvent and OnMessageBoxNeededEvent as
                    // callbacks, so any dialog it needs during the readout goes out through this
                    // class's events.
                    this.moDeviceImporter = await loDeviceImporterFactory.GetDeviceImporter(poSelectedPatientId,
                                                                                            moDeviceService, moDateTimeService,
                                                                                            this.moManufacturerEventTypes,
                                                                                            moEventFactory, moFormatting,
                                                                                            OnUserActionNeededEvent,
                                                                                            OnMessageBoxNeededEvent,
        moPatientService,
        moAuditLogService,
        null);



                    // A null importer ends the import without a message; the outer finally still
                    // resets the flag and the state.
                    if (this.moDeviceImporter == null)
                    {
                        return;
                    }

                    // A false result leads to the abort message below, as does a cancelled
                    // correction.
                    lbSuccess = await this.moDeviceImporter.ReadDataFromDeviceAsync(loDeviceImportData, this);

                    aLogger.LogDebug(this.GetType(), " loImportDataProcessor = moDeviceImporter.DeviceImportDataProcessor  ");

                    //Vorsicht, leider abhängig von der Reihenfolge, der muss vor loDeviceImportData.Device = moDeviceImporter.Device; 
                    loImportDataProcessor = moDeviceImporter.DeviceImportDataProcessor;

                    loDeviceImportData.Device = moDeviceImporter.Device;
                }

                finally
                {
                    // Disposal runs even if the readout throws. It runs under the lock, so
                    // StopImportProcedure either passes its stop on before disposal or sees the
                    // flag and does nothing.
                    lock (moImportLock)
                    {
                        if (this.moDeviceImporter != null)
                        {
                            this.moDeviceImporter.Dispose();
                            this.mbDeviceImporterDisposed = true;
                        }
                    }
                }

                // DataFromDeviceIsCorrect is evaluated only when the readout succeeded. It may
                // raise UserActionNeededEvent and apply the times the user chose.
                if (!lbSuccess || !DataFromDeviceIsCorrect(loDeviceImportData))
                {
                    this.moDeviceImporter.AddReadOutActivity(eActivities.ReadOutEndedWithError);
                    this.CurrentImportState = eImportState.ImportEnded;
                    this.mbIsImporting = false;
                    // The message is only prepared here; the outer finally shows it after the
                    // return.
                    loMessageEventArgs = new cDialogMessageEventArgs
                    {
                        Button = eMessageBoxButton.OK,
                        Caption = MylifeTranslationDesigner.GetString("Information"),
                        Content = MylifeTranslationDesigner.GetString("DorbetiaDeviceAbort"),
                        Image = eMessageBoxImage.Information,
                    };

                    return;
                }

                bool lbSuccessDataProcessing = false;

                try
                {
                    // The steps run in this order: processing, then the device gets this upload's
                    // Id as its last import, then the state change, then the device and the upload
                    // with its events are saved, and finally AfterImport runs.
                    loImportDataProcessor.ProcessImportData(loDeviceImportData);
                    moDeviceImporter.Device.LastDeviceImportId = moCurrentDeviceDataSet.Id;
                    // This is reported before the saves, so handlers see ImportVerificationDone
                    // while the data is being stored.
                    this.CurrentImportState = eImportState.ImportVerificationDone;
                    this.SaveDeviceMapping(moDeviceImporter.Device);
                    this.SaveDeviceDataUpload(loDeviceImportData);
                    loImportDataProcessor.AfterImport();
                    lbSuccessDataProcessing = true;
                }

                finally
                {
                    // If processing or saving throws, the flag stays false and an error activity
                    // is recorded. The exception then reaches the outer catch, and the completion
                    // message below is never set.
                    if (lbSuccessDataProcessing)
                    {
                        this.moDeviceImporter.AddReadOutActivity(eActivities.ReadOutEndedWithSuccess);
                        aLogger.LogDebug(this.GetType(), "-> lbSuccess Success  (ImportDataProcessor) ");

                    }
                    else
                    {
                        this.moDeviceImporter.AddReadOutActivity(eActivities.ReadOutEndedWithError);
                        aLogger.LogDebug(this.GetType(), "->lbSuccess  - NOT Success  (Not ImportDataProcessor) ");
                    }
                }

                this.CurrentImportState = eImportState.ImportEnded;
                this.mbIsImporting = false;
                loMessageEventArgs = new cDialogMessageEventArgs
                {
                    Button = eMessageBoxButton.OK,
                    Caption = MylifeTranslationDesigner.GetString("Information"),
                    Content = MylifeTranslationDesigner.GetString("ImportCompleted"),
                    Image = eMessageBoxImage.None,
                };

            }

            catch (Exception ex)
            {
                aLogger.LogException(this, ex);
                // The error dialog shows the exception's own message as its content.
                loMessageEventArgs = new cDialogMessageEventArgs
                {
                    Button = eMessageBoxButton.OK,
                    Caption = MylifeTranslationDesigner.GetString("Error"),
                    Content = ex.Message,
                    Image = eMessageBoxImage.Error,
                };
            }

            finally
            {
                // This runs on every exit after the lock, including the early returns inside the
                // try.
                this.mbIsImporting = false;
                this.CurrentImportState = eImportState.ImportEnded;

                if (loMessageEventArgs != null)
                {
                    OnMessageBoxNeededEvent(loMessageEventArgs);
                }
            }

            aLogger.LogDebug(this.GetType(), " End of the Method for -> ExecuteImportProcedure  ( Patient,  ImportKind, List<Patient> Patients)  _ !! Finished , ");
        }


        /// <summary>
        /// Does nothing when no importer exists yet or when it is already disposed. It takes the
        /// same lock that guards disposal.
        /// </summary>
        public void StopImportProcedure()
        {
            lock (moImportLock)
            {
                if (this.moDeviceImporter != null && !this.mbDeviceImporterDisposed)
                {
                    this.moDeviceImporter.StopImportProcedure();
                }
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Öffnet einen Dialog, falls Fehler bei den Daten festgestellt wurden
        /// </summary>
        /// <param name="e">Informationen zur benötigten Benutzeraktion</param>
        private void OnUserActionNeededEvent(cDeviceImportUiActionEventArgs e)
        {
            // The handler is copied first, so an unsubscribe between the check and the call cannot
            // cause a null reference.
            EventHandler<cDeviceImportUiActionEventArgs> loHandler = UserActionNeededEvent;

            if (loHandler != null)
            {
                loHandler(this, e);
            }
        }

        /// <summary>
        /// Öffnet einen Dialog, falls Fehler bei den Daten festgestellt wurden
        /// </summary>
        /// <param name="poDeviceImportData">die importierten Daten</param>
        private bool DataFromDeviceIsCorrect(cDeviceImportData poDeviceImportData)
        {
            if (!DataCorrectionByUserIsNeeded(poDeviceImportData))
            {
                return true;
            }

            // UserCanceledAction starts as true, so the import counts as cancelled when no handler
            // is attached or the handler leaves the flag set.
            var e = new cDeviceImportUiActionEventArgs
            {
                DeviceImportData = poDeviceImportData,
                ActionKind = cDeviceImportUiActionEventArgs.eActionKind.CorrectImportEventData,
                UserCanceledAction = true
            };
            // Handlers run synchronously, so the check below reads whatever they set on e.
            this.OnUserActionNeededEvent(e);

            if (e.UserCanceledAction)
            {
                return false;
            }

            // The suggested times are applied only after the user confirms.
            this.PerformDataCorrection(poDeviceImportData);
            return true;
        }

        private void PerformDataCorrection(cDeviceImportData poDeviceImportData)
        {
            foreach (var loEntry in poDeviceImportData.DeviceReadoutEntries)
            {
                // Only entries the user marked take the suggested time; all others keep the time
                // read from the device.
                if (loEntry.UseSuggestedDateTimeValue)
                {
                    loEntry.EventDateTime = loEntry.SuggestedDateTime;
                }
            }
        }

        /// <summary>
        /// A new factory is made for each import. QuarovoPump and OtherDevices are the only kinds
        /// handled, and any other value throws. The OtherDevices factory gets the
        /// DeviceImportDorbetiaDriverHostWindowEvent delegate as it stands at this moment, so
        /// handlers attached later are not seen by it.
        /// </summary>
        private iDeviceImporterFactory GetDeviceImporterFactory(eImportKind peImportKind)
        {
            switch (peImportKind)
            {
                case eImportKind.QuarovoPump:
                    return new Valrolin.mylife.Client.DeviceImport.QuarovoPump.cQuarovoPumpImporterFactory(moApplicationSettings, moApplicationService, moMessageService);

                case eImportKind.OtherDevices:
                    return new Valrolin.mylife.Client.DeviceImport.OtherDevices.cOtherDeviceImporterFactory(moApplicationService, moExecutionContext, moEventService, DeviceImportDorbetiaDriverHostWindowEvent);

                default:
                    throw new ArgumentOutOfRangeException("peImportKind", peImportKind, null);
            }
        }

        /// <summary>
        /// Ermittelt die Suggested Dates und ermittelt, ob User etwas selektieren muss.
        /// </summary>
        /// <param name="poDeviceImportData"></param>
        private bool DataCorrectionByUserIsNeeded(cDeviceImportData poDeviceImportData)
        {
            // A new analyzer is made for each call. It fills each entry's SuggestedDateTime and
            // sets DataCorrectionByUserIsNeeded on the data, which is read back on the next line.
            cImportDataAnalyzer loAnalyzer = new cImportDataAnalyzer(this.moDateTimeService, this.moFormatting, this.moManufacturerEventTypes);
            loAnalyzer.Analyze(poDeviceImportData);
            return poDeviceImportData.DataCorrectionByUserIsNeeded;
        }

        private void SaveDeviceMapping(cDevice poDevice)
        {
            // The device is written only when it reports changes.
            if (poDevice.IsDirty)
            {
                this.moDeviceService.UpdateDevice(poDevice);
            }
        }

        private void SaveDeviceDataUpload(cDeviceImportData poDeviceImportData)
        {
            aLogger.LogDebug(this.GetType(), "->  SaveDeviceDataUpload () ");

            // The upload record is added before its events. When there is no earlier upload, the
            // current UTC time is used as the cut-off for deleting running events.
            this.moDeviceService.AddDeviceUpload(this.moCurrentDeviceDataSet);

            // Get me the time of the last import of this device
            NodaTime.Instant ldtLastDeviceUpload = poDeviceImportData.LastDeviceUpload == null
                ? NodaTime.Instant.FromDateTimeUtc(DateTime.UtcNow)
                : poDeviceImportData.LastDeviceUpload.UploadDateTime;

            // Check that the Patient is not empty
            if (this.moDeviceImporter is object && this.moDeviceImporter.Device is object && this.moDeviceImporter.Device.MappedPatientId != Guid.Empty)
            {
                // Delete all Running events with end date is empty and AddedToApplAt older than the end date
                // Do this only before we add new events so that we do not delete newly added running events
                var loPatId = this.moDeviceImporter.Device.MappedPatientId;

                // Only the new events marked as running are passed, together with the mapped
                // patient and the cut-off, and this happens before any new event is added.
                var laFinishedEvents = this.moCurrentDeviceDataSet.Events.Where(loEvent => loEvent.IsRunning);
                this.moEventService.DeleteRunningEvents(loPatId, ldtLastDeviceUpload, laFinishedEvents);
            }

            // Events and alarms are both stored through AddEvents, with the same true argument,
            // after the deletion above.
            this.moEventService.AddEvents(this.moCurrentDeviceDataSet.Events, true);

            this.moEventService.AddEvents(this.moCurrentDeviceDataSet.Alarms, true);
        }

        /// <summary>
        /// Eine Benachrichtigung, wenn der Import-Status gewechselt hat
        /// </summary>
        private void OnImportStateChangeEvent()
        {
            // The args are empty, so handlers read CurrentImportState to get the new value.
            EventHandler loHandler = this.ImportStateChangedEvent;

            if (loHandler != null)
            {
                loHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Öffnet einen Message Dialog
        /// </summary>
        /// <param name="poEventArgs">Informationen zur Message Box </param>
        private void OnMessageBoxNeededEvent(cDialogMessageEventArgs poEventArgs)
        {
            aLogger.LogDebug(this.GetType(), "-> void OnMessageBoxNeededEvent (cDialogMessageEventArgs poEventArgs) ");

            // Used both for the final dialog and by the importer during the readout, through the
            // delegate passed to GetDeviceImporter.
            EventHandler<cDialogMessageEventArgs> loHandler = this.ProcessMessageBoxRequestEvent;
            if (loHandler != null)
            {
                loHandler(this, poEventArgs);
            }
        }

        /// <summary>
        /// Event zum Vorbereiten des DorbetiaDrivers
        /// </summary>
        private void OnDeviceImportDorbetiaDriverHostWindowEvent(cDorbetiaDriverHostWindowEventArgs e)
        {
            EventHandler<cDorbetiaDriverHostWindowEventArgs> loHandler = this.DeviceImportDorbetiaDriverHostWindowEvent;
            if (loHandler != null)
            {
                loHandler(this, e);
            }
        }
        #endregion
    }
    #endregion
}
