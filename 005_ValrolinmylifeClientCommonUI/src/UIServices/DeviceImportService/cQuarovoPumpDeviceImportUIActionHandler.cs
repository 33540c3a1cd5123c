using System;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Services;
using cDateTimeService = Valrolin.mylife.Client.Services.cDateTimeService;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.UIServices.DeviceImportService
{
    /// <summary>
    /// Supplies fixed answers to the import's action requests for one Quarovo pump, using the serial
    /// number, MAC address and discovery flag captured at construction.
    /// </summary>
    public class cQuarovoPumpDeviceImportUIActionHandler : aDeviceImportUIActionHandler
    {
        private int miSerialNumber;
        private string mtMacAddress;
        private bool mbAldreadyDiscovered;

        public cQuarovoPumpDeviceImportUIActionHandler(int piSerialNumber, string ptMacAddress, bool pbAdreadyDiscovered, Client.DeviceImport.Models.iDeviceImportAPI poDeviceImportApi, iUIPatientService poUIPatientService, Valrolin.mylife.Client.Services.iMessageService poMessageService, iDeviceService poDeviceService, iApplicationService poApplicationService, iFormatting poFormatting, cDateTimeService poDateTimeService) : base(poDeviceImportApi, poUIPatientService, poMessageService, poDeviceService, poApplicationService, poFormatting, poDateTimeService)
        {
            miSerialNumber = piSerialNumber;
            mtMacAddress = ptMacAddress;
            mbAldreadyDiscovered = pbAdreadyDiscovered;
        }

        protected override void OnActionRequiredSelectQuarovoPump(cDeviceImportUiActionEventArgs poEventArgs)
        {
            // The serial number is held as an int and handed on as its decimal text.
            poEventArgs.DeviceSerialNo = miSerialNumber.ToString();
            poEventArgs.DeviceMacAddress = mtMacAddress;
            poEventArgs.DeviceAlreadyDiscovered = mbAldreadyDiscovered;
            // Always answers as if the user confirmed, so this handler never cancels the import at
            // this step.
            poEventArgs.UserCanceledAction = false;
        }

        /// <summary>
        /// This handler serves only the Quarovo pump path. Any request to pick another import type
        /// fails at once with an ArgumentException naming poEventArgs.
        /// </summary>
        protected override void OnActionRequiredSelectOtherDeviceImportType(cDeviceImportUiActionEventArgs poEventArgs)
        {
            throw new ArgumentException("unsupported ActionKind for QuarovoPump import", nameof(poEventArgs));
        }
    }
}
