/*
 * Declares storage for patients keyed by Guid: adding, reading, updating and deleting patient
 * records, plus profile, therapy and bolus calculator settings, a directory per patient and zipped
 * patient content. Several methods take pbUseCache, which defaults to true, and Flush takes only a
 * patient id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.DataSource
{
    public interface IPatientDataSource
    {
        /// <summary>
        /// Follows the Try pattern: the bool result reports success and poDirectory carries the
        /// directory.
        /// </summary>
        bool TryCreatePatientDirectory(Guid poPatientId, out DirectoryInfo poDirectory);

        cPatientDTO AddPatient(cPatientDTO poPatient, bool pbUseCache = true);
        
        void DeletePatientById(Guid poPatientId, bool pbUseCache = true);

        cPatientDTO GetPatientById(Guid poPatientId, bool pbUseCache = true);

        cPatientDTO[] GetPatients();

        IEnumerable<cPatientDTO> GetPatients(Predicate<cPatientDTO> poFilter);

        IEnumerable<cPatientDTO> GetPatients(IEnumerable<Guid> poPatientIds);

        IEnumerable<Guid> GetPatientIds();

        cPatientDTO UpdatePatient(cPatientDTO poPatient, bool pbUseCache = true);

        cPatientProfileDTO UpdateProfile(cPatientProfileDTO poProfile);

        cPatientTherapyDTO UpdateTherapy(cPatientTherapyDTO poTherapy);
        
        void Flush(Guid poPatientId);
        
        /// <summary>
        /// ptVersion comes after the out parameter, so positional callers pass it after paContent.
        /// </summary>
        bool TryGetPatientZipFileContent(Guid poPatientId, out byte[] paContent, string ptVersion, bool pbUseCache = true);
        
        cBoluscalcSettingsDTO GetBoluscalcSettings(Guid poPatientId);

        cBoluscalcSettingsDTO UpdateBoluscalcSettings(Guid poPatientId, cBoluscalcSettingsDTO poBoluscalcSettings, bool pbUseCache = true);
    }
}
