/*
 * Lists the kinds of audit log activity with fixed numbers and maps each one to its translated
 * display text. Because activities are stored by number, changing a member's number changes the
 * meaning of stored entries.
 */
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Entries of the audit log; stored as int with each activity.
    /// </summary>
    public enum eActivities
    {
        AddedPatient = 0,
        EditedPatient = 1,
        DeletedPatient = 2,
        SelectedPatient = 3,
        Add = 4,
        Change = 5,
        Device = 6,
        /// <summary>
        /// Shown with the glucose range text of the patient profile.
        /// </summary>
        PctActivityFlag = 7,
        ReadOutEndedWithSuccess = 8,
        ReadOutEndedWithError = 9,
        DeviceImporterPatientInformationMatched = 10
    }

    public static class cActivitiesExtensions
    {
        public static string GetTranslation(this eActivities peActivity)
        {
            // Each of the eleven members has a case; the translation keys differ from the member
            // names, for example Device looks up ActivitiesDevice.
            switch (peActivity)
            {
                case eActivities.AddedPatient:
                    return MylifeTranslationDesigner.GetString("PatientProfileAddedActivity");
                case eActivities.EditedPatient:
                    return MylifeTranslationDesigner.GetString("PatientProfileEditedActivity");
                case eActivities.DeletedPatient:
                    return MylifeTranslationDesigner.GetString("PatientRemovedActivity");
                case eActivities.SelectedPatient:
                    return MylifeTranslationDesigner.GetString("PatientSelectedActivity");
                case eActivities.Add:
                    return MylifeTranslationDesigner.GetString("PatientEventAddedActivity");
                case eActivities.Change:
                    return MylifeTranslationDesigner.GetString("PatientEventEditedActivity");
                case eActivities.Device:
                    return MylifeTranslationDesigner.GetString("ActivitiesDevice");
                case eActivities.PctActivityFlag:
                    return MylifeTranslationDesigner.GetString("PatientProfileGlucoseRangeActivity");
                case eActivities.ReadOutEndedWithSuccess:
                    return MylifeTranslationDesigner.GetString("DeviceReadOutSuccessfulActivity");
                case eActivities.ReadOutEndedWithError:
                    return MylifeTranslationDesigner.GetString("DeviceReadOutNotPerformedActivity");
                // Maps to the key DeviceReadOutActivity, not to a key with the member's own name.
                case eActivities.DeviceImporterPatientInformationMatched:
                    return MylifeTranslationDesigner.GetString("DeviceReadOutActivity");
                // A stored number outside 0 to 10, cast to the enum, gives an empty string rather
                // than an exception.
                default:
                    return string.Empty;
            }
        }
    }
}
