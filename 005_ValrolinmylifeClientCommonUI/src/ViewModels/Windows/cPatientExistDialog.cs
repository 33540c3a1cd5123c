/*
 * Builds the message shown when a patient already exists. The translated PatientExist text serves
 * as the format string and receives first name, last name and short-formatted date of birth as
 * arguments 0, 1 and 2.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class cPatientExistDialog
    {
        public string PatientText { get; set; }

        public cPatientExistDialog(cPatient poPatient, iFormatting poFormattingService)
        {
            var dateOfBirth = poFormattingService.GetShortDate(poPatient.DateOfBirth);

            PatientText = string.Format($"{MylifeTranslationDesigner.GetString("PatientExist")}",
                poPatient.FirstName, poPatient.LastName, dateOfBirth);
        }
    }
}
