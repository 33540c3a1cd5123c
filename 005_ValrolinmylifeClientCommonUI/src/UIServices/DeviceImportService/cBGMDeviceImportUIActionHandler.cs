/*
 * Meter-import variant of the action handler. It holds the meter the user chose before the readout
 * and answers the request to pick another device type with that meter's driver device and port,
 * without showing a dialog. It rejects pump-selection requests by throwing ArgumentException,
 * because a meter import has no pump to choose.
 */
using System;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.UIServices.DeviceImportService
{
    public class cBGMDeviceImportUIActionHandler : aDeviceImportUIActionHandler
    {
        private cBGDeviceModel moSelectedBGMDevice;

        public cBGMDeviceImportUIActionHandler(cBGDeviceModel poSelectedBGMDevice, iDeviceImportAPI poDeviceImportApi, iUIPatientService poUIPatientService, iMessageService poMessageService, iDeviceService poDeviceService, iApplicationService poApplicationService, iFormatting poFormatting, cDateTimeService poDateTimeService) : base(poDeviceImportApi, poUIPatientService, poMessageService, poDeviceService, poApplicationService, poFormatting, poDateTimeService)
        {
            moSelectedBGMDevice = poSelectedBGMDevice;
        }

        protected override void OnActionRequiredSelectOtherDeviceImportType(cDeviceImportUiActionEventArgs poEventArgs)
        {
            poEventArgs.UserCanceledAction = false;
            // Passes on the driver device stored in the model when the meter list was built,
            // together with the port number set on the model.
            poEventArgs.SelectedOtherDeviceType = (cDeviceImportDorbetiaDevice)moSelectedBGMDevice.cDeviceImportDorbetiaDevice;
            poEventArgs.SelectedPortNo = moSelectedBGMDevice.PortNumber;
        }

        protected override void OnActionRequiredSelectQuarovoPump(cDeviceImportUiActionEventArgs poEventArgs)
        {
            throw new ArgumentException("unsupported ActionKind for bgm  import", nameof(poEventArgs));
        }
    }
}
