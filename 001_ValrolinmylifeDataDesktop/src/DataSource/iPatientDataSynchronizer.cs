/*
 * Contract for fetching and synchronizing patient data by patient id and an auth token or auth
 * data, with an aChoosePatientProfileDialog passed in.
 */
using System;
using Autofac;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Core.ToggleSwitch;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.Desktop.DataSource
{
    public interface iPatientDataSynchronizer
    {
        cPatientDTO GetPatient(Guid poOnlinePatientId, Guid poPatientId, string ptAuthToken);
        /// <summary>
        /// This overload returns a Guid, while the token overload returns a cPatientDTO.
        /// </summary>
        Guid        SynchronizePatientData(Guid poPatientId, iAuthData poAuthData, aChoosePatientProfileDialog poDialog);
        cPatientDTO SynchronizePatientData(Guid poPatientId, string ptAuthToken, bool pbGetNewPatient, aChoosePatientProfileDialog poDialog);
    }
}
