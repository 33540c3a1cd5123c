/*
 * Contract for modal dialogs: asking whether to import despite an out-of-date result, showing a
 * generic message with an owner object, and handling a device not mapped to a patient.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.Services
{
    public interface iDialogService
    {
        bool? ImportDataDespiteOutOfDate(Services.eOutOfDate peOutOfDate);

        bool? ShowDialog(string ptHeader, string ptContent, bool pbCancelIsVisible, TypeOfMessage peTypeOfMessage, object poOwner);

        /// <summary>
        /// Receives every service it needs as an argument rather than holding them.
        /// </summary>
        sDeviceNotMappedResult ShowDeviceNotMapped(cDevice poDevice,
            iFormatting poFormatting,
            iDeviceService poDeviceService,
            iMessageService poMessageService,
            object poUIPatientService,
            IExecutionContext poExecutionContext,
            cLanguageService poLanguageService);
    }
}
