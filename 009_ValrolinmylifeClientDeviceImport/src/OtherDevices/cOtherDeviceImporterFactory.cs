/*
 * Builds the importer for meters read through a driver list. It creates a cDeviceImportDorbetia
 * from the MeterDriver.ini path under the Device folder beside the executable and offers its
 * device list to the UI through a callback. If the user picks a device type, it combines that
 * choice and the port with the caller's services and its own constructor services into a
 * cOtherDeviceImporter. Nothing is awaited: both outcomes return an already completed task, which
 * holds null when no device was chosen.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.DeviceImport.OtherDevices
{
    /// <summary>
    /// Creates the importer for blood glucose meters, Omnipod and Unio: the meters come from the
    /// driver list in &lt;exe dir&gt;\Device\cfg\MeterDriver.ini, the user picks one through the
    /// SelectOtherDeviceTypeForDataImport action.
    /// </summary>
    public class cOtherDeviceImporterFactory : iDeviceImporterFactory
    {
        #region Fields
        /// <summary>
        /// Sub-folder of the application execution path; the driver list sits under its cfg folder
        /// and the device images under its gic folder.
        /// </summary>
        private const string DEVICE_FOLDER = "Device";
        private readonly iApplicationService moApplicationService;
        private readonly IExecutionContext moExecutionContext;
        private readonly iEventService moEventService;
        /// <summary>
        /// Only handed on to each importer this factory creates; the factory itself never raises
        /// it.
        /// </summary>
        private readonly EventHandler<cDorbetiaDriverHostWindowEventArgs> moDriverHostWindowEvent;
        #endregion

        public cOtherDeviceImporterFactory(iApplicationService poApplicationService, IExecutionContext poExecutionContext, iEventService poEventService, EventHandler<cDorbetiaDriverHostWindowEventArgs> poDriverHostWindowEvent)
        {
            moApplicationService = poApplicationService;
            moExecutionContext = poExecutionContext;
            moEventService = poEventService;
            moDriverHostWindowEvent = poDriverHostWindowEvent;
        }

        /// <summary>
        /// The patient id, services, callbacks and ptSourceFile are passed through unchanged to the
        /// importer. A null poOnUserActionNeededEvent means no handler can answer, so the result is
        /// null.
        /// </summary>
        public Task<cDeviceImporter> GetDeviceImporter(Guid poSelectedPatientId, iDeviceService poDeviceService, cDateTimeService poDateTimeService,
            cGenericTypeCollection<cEventType> poEventTypes, cEventFactory poEventFactory, iFormatting poFormatting,
            Action<cDeviceImportUiActionEventArgs> poOnUserActionNeededEvent, Action<cDialogMessageEventArgs> poProcessMessageBoxRequest,
            IPatientService poPatientService, IAuditLogService poAuditLogService, string ptSourceFile = null)
        {
            string ltDeviceFolder = Path.Combine(moApplicationService.GetApplicationExecutionPath(), DEVICE_FOLDER);
            // A new temporary file name is requested on every call. The driver list and device
            // folder are passed as absolute paths built from the execution path, so they do not
            // depend on the current directory.
            var loDorbetia = new cDeviceImportDorbetia(moApplicationService, moExecutionContext, moApplicationService.GetTempFileNameWithAutoDeletion(false),
                Path.Combine(ltDeviceFolder, "cfg", "MeterDriver.ini"), ltDeviceFolder);

            // The UI answers with the meter and port to read from; without an answer nothing is imported.
            var loEventArgs = new cDeviceImportUiActionEventArgs
            {
                ActionKind = cDeviceImportUiActionEventArgs.eActionKind.SelectOtherDeviceTypeForDataImport,
                OtherDeviceTypes = Enumerable.Range(0, loDorbetia.NumberOfDevices).Select(loDorbetia.DeviceArr).ToList(),
                OtherDeviceTypeImageDirectory = Path.Combine(ltDeviceFolder, "gic"),
                UserCanceledAction = true
            };
            poOnUserActionNeededEvent?.Invoke(loEventArgs);
            // UserCanceledAction starts as true, so a handler that returns without touching the
            // args, or no handler at all, counts as a cancel. To get an importer, a handler must
            // clear the flag and also set SelectedOtherDeviceType.
            if (loEventArgs.UserCanceledAction || loEventArgs.SelectedOtherDeviceType == null)
            {
                return Task.FromResult<cDeviceImporter>(null);
            }

            // The same cDeviceImportDorbetia instance that supplied the device list goes to the
            // importer, so the selected type comes from the list that instance reported.
            return Task.FromResult<cDeviceImporter>(new cOtherDeviceImporter(poSelectedPatientId, poDeviceService, poDateTimeService, poEventTypes, poEventFactory, poFormatting,
                poOnUserActionNeededEvent, poProcessMessageBoxRequest, poPatientService, poAuditLogService, moApplicationService, moExecutionContext, moEventService,
                moDriverHostWindowEvent, loDorbetia, loEventArgs.SelectedOtherDeviceType, loEventArgs.SelectedPortNo, ptSourceFile));
        }
    }
}
