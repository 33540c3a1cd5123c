/*
 * Provides text search over a patient. CanBeMatchedBy gives a yes-or-no answer, and
 * GetMatchingFields maps the translated label of each matching field to that field's value. Both
 * use the private MatchesBy, a case-insensitive, invariant-culture substring test that counts a
 * null field as no match. IsCGMModeActive checks the patient's devices for one device type id.
 */
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.Entities
{
    public static class cPatientSearchExtensions
    {
        public static bool CanBeMatchedBy(this cPatient poSelf, string ptSearchTerm)
        {
            // Stops at the first matching field. With an empty search term, any non-null first
            // name already matches, because IndexOf with an empty string returns 0. PatientTherapy
            // is read without a null check, so it must be set whenever neither name matches;
            // cPatient.Null has it null.
            return poSelf.FirstName.MatchesBy(ptSearchTerm) ||
                   poSelf.LastName.MatchesBy(ptSearchTerm) ||
                   poSelf.PatientTherapy.Insulin?.MatchesBy(ptSearchTerm) == true ||
                   poSelf.PatientTherapy.ShortActingInsulin?.MatchesBy(ptSearchTerm) == true ||
                   poSelf.PatientTherapy.LongActingInsulin?.MatchesBy(ptSearchTerm) == true ||
                   poSelf.EmailAddress?.MatchesBy(ptSearchTerm) == true ||
                   poSelf.PhoneNumber1?.MatchesBy(ptSearchTerm) == true ||
                   poSelf.PhoneNumber1?.MatchesBy(ptSearchTerm) == true ||
                   poSelf.PhoneNumber2?.MatchesBy(ptSearchTerm) == true;
        }

        public static Dictionary<string, string> GetMatchingFields(this cPatient poSelf, string ptSearchTerm)
        {
            // Each field is tested on its own and every match is added. For example, "ann" against
            // first name "Anna" and last name "Hanna" yields two entries, each keyed by its
            // translated label and holding "Anna" and "Hanna" as values.
            var loResult = new Dictionary<string, string>();

            if (poSelf.FirstName.MatchesBy(ptSearchTerm))
            {
                loResult.Add(MylifeTranslationDesigner.GetString("FirstName"), poSelf.FirstName);
            }

            if (poSelf.LastName.MatchesBy(ptSearchTerm))
            {
                loResult.Add(MylifeTranslationDesigner.GetString("LastName"), poSelf.LastName);
            }

            if (poSelf.PatientTherapy.Insulin?.MatchesBy(ptSearchTerm) == true)
            {
                loResult.Add(MylifeTranslationDesigner.GetString("Insulin"), poSelf.PatientTherapy.Insulin);
            }

            if (poSelf.PatientTherapy.ShortActingInsulin?.MatchesBy(ptSearchTerm) == true)
            {
                loResult.Add(MylifeTranslationDesigner.GetString("ShortActingInsulin"), poSelf.PatientTherapy.ShortActingInsulin);
            }

            if (poSelf.PatientTherapy.LongActingInsulin?.MatchesBy(ptSearchTerm) == true)
            {
                loResult.Add(MylifeTranslationDesigner.GetString("LongActingInsulin"), poSelf.PatientTherapy.LongActingInsulin);
            }

            if (poSelf.EmailAddress?.MatchesBy(ptSearchTerm) == true)
            {
                loResult.Add(MylifeTranslationDesigner.GetString("EmailAddress"), poSelf.EmailAddress);
            }

            if (poSelf.PhoneNumber1?.MatchesBy(ptSearchTerm) == true)
            {
                loResult.Add(MylifeTranslationDesigner.GetString("PhoneNumber1"), poSelf.PhoneNumber1);
            }

            if (poSelf.PhoneNumber2?.MatchesBy(ptSearchTerm) == true)
            {
                loResult.Add(MylifeTranslationDesigner.GetString("PhoneNumber2"), poSelf.PhoneNumber2);
            }

            if (poSelf.Notes?.MatchesBy(ptSearchTerm) == true)
            {
                // Notes appear in the result under the translated "OtherInformation" label.
                loResult.Add(MylifeTranslationDesigner.GetString("OtherInformation"), poSelf.Notes);
            }

            return loResult;
        }

        /// <summary>
        /// Works as an extension method even on a null receiver, which is why FirstName and
        /// LastName are called without "?." above: a null value returns false here. A null search
        /// term makes IndexOf throw ArgumentNullException.
        /// </summary>
        private static bool MatchesBy(this string ptFieldValue, string ptSearchTerm)
        {
            if (ptFieldValue == null)
            {
                return false;
            }

            return ptFieldValue.IndexOf(ptSearchTerm, System.StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        public static bool IsCGMModeActive(this cPatient poSelf)
        {
            // Returns false when the patient or its device list is null or the list is empty, and
            // true once any device has DeviceTypeId 140.
            return poSelf?.Devices?.Any(x => x.DeviceTypeId == 140) ?? false;
        }
    }
}
